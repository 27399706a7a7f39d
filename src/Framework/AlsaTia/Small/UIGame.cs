/*
 * Runs one round of play from the game window, always through GameBase.active as it is at call
 * time. Showing the window hands its parameter to that game and starts it. Hiding stops and resets
 * the game, then shows the level window again when the mode is "0". Init subscribes six game event
 * handlers and Remove unsubscribes the same six, so the two lists must stay in step.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework;

namespace Framework.AlsaTia.Small
{
	public class UIGame : UIWindow
	{
		/*============================================================================================================== UI*/
		public TabCtrl tab;
		/*============================================================================================================= 逻辑*/
		public void OnBtnPause()
		{
			GameBase gb = GameBase.active;
			// The pause only applies to a started, unpaused game, so a second press while paused
			// does nothing.
			if (!gb.Paused && gb.Started)
			{
				gb.PauseGame(true);
				Framework.App.UI.Show("UIPause");
			}
		}
		/*============================================================================================================= 成员*/
		/*============================================================================================================= 框架*/
		public override void OnShow()
		{
			tab.CurSel = 0;
			GameBase gb = GameBase.active;
			gb.startParam = this.Param;
			gb.StartGame();
		}
		public override void OnHide()
		{
			GameBase gb = GameBase.active;
			gb.StopGame();
			gb.ResetGame();
			if (GameBase.active.Mode == "0")
				Framework.App.UI.Show("UILevel");
		}
		void OnGamePause(object p)
		{
			OnBtnPause();
		}
		void OnGameReplay(object p)
		{
			GameBase gb = GameBase.active;
			gb.RestartGame();
		}
		void OnGameResume(object p)
		{
			GameBase gb = GameBase.active;
			gb.PauseGame(false);
		}
		void OnGameNext(object p)
		{
			GameBase gb = GameBase.active;
			if (gb.Mode == "0")
			{
				// The level window is fetched only to read totalLevel, the upper bound for
				// advancing.
				UILevel uiLevel = (UILevel)Framework.App.UI.GetWindow("UILevel", false);
				// Id must be a numeric string; int.Parse throws otherwise. Replays instead of
				// advancing past totalLevel.
				int level = int.Parse(GameBase.active.Id) + 1;
				if (level <= uiLevel.totalLevel)
				{
					// Example: Id "3" with totalLevel 10 gives level 4, which is started with the
					// parameters "4" and "0".
					gb.SetStartParam(level.ToString(), "0");
					gb.StartGame();
				}
				else
				{
					gb.RestartGame();
				}
			}
			else
			{
				gb.RestartGame();
			}
		}
		void OnGameStart(object p)
		{
			tab.CurSel = 0;
			// Invoke finds DelayGuide by its name as a string, so renaming that method stops the
			// guide step without any compile error.
			Invoke("DelayGuide", 1.2f);
		}

		void DelayGuide()
		{
			App.Data.Guide(0);
		}

		void OnGameOver(object[] p)
		{
			string r = (string)p[0];
			if (r == "1")
			{
			}
		}
		protected override void Init()
		{
			base.Init();
			Common.OnEvent("game_pause", OnGamePause);
			Common.OnEvent("game_replay", OnGameReplay);
			Common.OnEvent("game_resume", OnGameResume);
			Common.OnEvent("game_next", OnGameNext);
			Common.OnEvent("game_start", OnGameStart);
			Common.OnEvent("game_over", OnGameOver);
		}
		protected override void Remove()
		{
			base.Remove();
			Common.OffEvent("game_pause", OnGamePause);
			Common.OffEvent("game_replay", OnGameReplay);
			Common.OffEvent("game_resume", OnGameResume);
			Common.OffEvent("game_next", OnGameNext);
			Common.OffEvent("game_start", OnGameStart);
			Common.OffEvent("game_over", OnGameOver);
		}
	}
}
