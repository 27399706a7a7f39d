/*
 * Runs one game session as a scene component that subclasses extend through the underscore hooks.
 * On Awake, Init makes this the static active instance, registers entity prefabs in a pool, and
 * finds the position markers. StartGame initialises on the first run or resets on later runs,
 * parses startParam, marks the game started, builds the level, plays music and raises "game_start"
 * on the global Common bus. GameOver stores the result, shows it, raises "game_over" and then
 * stops. Pause and resume freeze Time.timeScale and the sound players.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Framework;

namespace Framework.AlsaTia
{
	public class GameBase : BaseScript
	{
		/// <summary>
		/// Set in Init, so it points at the most recently awakened instance; GameStarted reads it.
		/// </summary>
		public static GameBase active;
		public GameObject[] prefabs;
		public Transform[] positions;
		public Transform objs;

		public GameObject[] levels;

		public bool 	pauseWhenAppPaused = true;
		public string 	bgmId = string.Empty;

		[HideInInspector]
		public string	startParam = string.Empty;
		public string 	prefabDirEntity = "res://Prefab/Game/";

		protected int score;
		protected bool inited;
		protected bool started;
		protected bool paused;

		protected string id;
		protected string mode;

		protected GameObjectPool gameObjectPool = new GameObjectPool();
		protected List<GameObject> entities = new List<GameObject>();

		public int Score {
			get { return score; }
			set { SetCurScore(value); }
		}

		public static bool GameStarted {
			// Unity's Object truth test makes this false when there is no instance or it has been
			// destroyed.
			get { return active ? active.started : false; }
		}

		public bool Started {
			get { return started; }
		}

		public bool Paused {
			get { return paused; }
		}

		public bool Over {
			// A game that was never started also counts as over, so GameOver does nothing before
			// StartGame or after a stop.
			get { return !started; }
		}

		public string Id {
			get { return id; }
			set { id = value; }
		}

		public string Mode {
			get { return mode; }
			set { mode = value; }
		}

		public string Result { get; set; }

		public void InitGame() {
			if ( !inited ) {
				_Init();
				inited = true;
			}
		}

		public void RemoveGame() {
			if ( inited ) {
				_Remove();
				inited = false;
			}
		}

		public void ResetGame() {
			_Reset();
			Common.EmitEvent( "game_reset" );
		}

		public void SetStartParam( string id, string mode = "0" ) {
			startParam = id + ";" + mode;
		}

		public void StartGame() {
			// A start while running is ignored. The first start runs InitGame; later starts run
			// ResetGame, which clears entities and zeroes the score.
			if ( !started ) {
				if ( !inited ) {
					InitGame();
				} else {
					ResetGame();
				}

				// For example, "3;1" gives id "3" and mode "1". Text with no ';' sets only id, and
				// mode falls back to "0".
				string[] parts = startParam.Split( ';' );
				id = parts.Length > 0 ? parts[0] : "0";
				mode = parts.Length > 1 ? parts[1] : "0";

				// Set before _Start so that overrides and "game_start" listeners already see
				// Started as true.
				started = true;
				_Start();
				PlayBgm();

				Common.EmitEvent( "game_start" );
			}
		}

		public void StopGame() {
			if ( started ) {
				_Stop();
				App.Sound.StopMusic();
				started = false;
			}
		}

		public void RestartGame() {
			StopGame();
			StartGame();
		}

		/// <summary>
		/// Result is set before _Over so ShowResult can pass it on. The event fires before
		/// StopGame, so listeners still see the game as started.
		/// </summary>
		public void GameOver( string result ) {
			if ( !Over ) {
				Result = result;

				_Over( result );
				Common.EmitEvent( "game_over", result );
				StopGame();
			}
		}

		public void PauseGame( bool pause = true ) {
			// Hooks run only when the state actually changes, so repeated pause calls do not
			// stack.
			if ( paused != pause ) {
				if ( pause ) {
					_Pause();
				} else {
					_Resume();
				}

				paused = pause;
			}
		}

		public GameObject CreateEntity( string name ) {
			return gameObjectPool.New( name );
		}

		/// <summary>
		/// With no name, the short type name is used as the pool key, so a prefab must be
		/// registered under that name.
		/// </summary>
		public T CreateEntity<T>( string name = "" ) {
			if ( name.Length == 0 ) {
				name = typeof( T ).ToShortString();
			}

			GameObject go = CreateEntity( name );
			return go.GetComponent<T>();
		}

		public void DestroyEntity( GameObject go ) {
			gameObjectPool.Delete( go );
		}

		/// <summary>
		/// Pool creation does not track objects; only objects passed here are found by GetEntity
		/// and cleared by ClearEntities.
		/// </summary>
		public void AddEntity( GameObject go ) {
			if ( !entities.Contains( go ) ) {
				entities.Add( go );
			}
		}

		public void RemoveEntity( GameObject go ) {
			// Unlike ClearEntities, this destroys the object outright instead of returning it to
			// the pool.
			if ( entities.Remove( go ) && go ) {
				UnityEngine.Object.Destroy( go );
			}
		}

		public GameObject GetEntity( string name ) {
			for ( int i = 0; i < entities.Count; i++ ) {
				GameObject v = entities[i];
				if ( v && v.name == name ) {
					return v;
				}
			}

			return null;
		}

		public void ClearEntities() {
			// Already-destroyed entries are skipped. Live ones go back to the pool, and then the
			// list is emptied.
			for ( int i = 0; i < entities.Count; i++ ) {
				GameObject v = entities[i];
				if ( v ) {
					DestroyEntity( v );
				}
			}

			entities.Clear();
		}

		public virtual GameObject CreateLevel( string name ) {
			return CreateEntity( name);
		}

		protected virtual void InitEntityConfig() {
			gameObjectPool.prefabDir = this.prefabDirEntity;
			// If no prefabs were set in the inspector, the children of a "prefab" child are used.
			// Each one is registered under its own name.
			if ( prefabs.Length == 0 ) {
				Transform prefabTrans = transform.FindChild( "prefab" );
				if ( prefabTrans ) {
					prefabs = prefabTrans.GetChildrenObject();
				}
			}

			for ( int i = 0; i < prefabs.Length; i++ ) {
				GameObject v = prefabs[i];
				gameObjectPool.AddPrefab( v.name, v );
			}

			if ( !objs ) {
				objs = transform.FindChild( "obj" );
			}

			if ( objs ) {
				// The container is deactivated, so pooled objects parented under it are hidden.
				objs.gameObject.SetActive( false );
				gameObjectPool.Container = objs;
			}
		}

		public static int GetScore( string mode = "0" ) {
			return BaseDataSystem.GetScore( mode );
		}

		public static void SetScore( int score, string mode = "0" ) {
			BaseDataSystem.SetScore( score, mode );
		}

		public Transform GetPosition( int i ) {
			// The index must be within positions; array indexing throws otherwise.
			return positions[i];
		}

		public Transform GetPosition( string name ) {
			for ( int i = 0; i < positions.Length; i++ ) {
				if ( positions[i].name == name ) {
					return positions[i];
				}
			}

			return null;
		}

		public void SetCurScore( int s ) {
			score = s;
			Common.EmitEvent( "game_score_set", s );
		}

		public void AddCurScore( int s ) {
			// The delta event fires before the total event. For example, at score 10,
			// AddCurScore(5) emits "game_score_add" 5 and then "game_score_set" 15.
			Common.EmitEvent( "game_score_add", s );
			SetCurScore( s + score );
		}

		public void PlayBgm() {
			if ( bgmId.Length > 0 ) {
				App.Sound.PlayMusic( bgmId, "bgm" );
			}
		}

		protected void ShowResult() {
			App.UI.Show( "UIResult", null, string.Empty, Result );
		}

		#region Workflow

		protected virtual void _Init() {
		}

		protected virtual void _Remove() {
		}

		protected virtual void _Reset() {
			ClearEntities();
			Score = 0;
		}

		protected virtual void _Start() {
			log( "game start: mode {0}, id {1}", mode, id );
			CreateLevel( id );
		}

		protected virtual void _Stop() {
		}

		protected virtual void _Pause() {
			Time.timeScale = 0f;
			App.Sound.Pause();
		}

		protected virtual void _Resume() {
			Time.timeScale = 1f;
			App.Sound.Resume();
		}

		protected virtual void _Over( string result ) {
			ShowResult();
		}

		#endregion

		protected override void Init() {
			base.Init();

			active = this;
			InitEntityConfig();
			// Must come after InitEntityConfig, which is what resolves objs. Empty positions
			// default to the children of "obj/pos".
			if ( positions.Length == 0 && objs ) {
				Transform posTrans = objs.FindChild( "pos" );
				if ( posTrans ) {
					positions = posTrans.GetChildren();
				}
			}
		}

		protected override void Remove() {
			base.Remove();
			RemoveGame();
		}

		void OnApplicationPause( bool paused ) {
			// Only raises "game_pause" for listeners while a game is running; it does not call
			// PauseGame itself.
			if ( pauseWhenAppPaused && paused ) {
				if ( started ) {
					Common.EmitEvent( "game_pause" );
				}
			}
		}
	}
}
