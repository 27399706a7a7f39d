/*
 * Keeps a transform at a position measured from an anchor point of the adapted screen, and applies
 * it once the app has started.
 */
using UnityEngine;

namespace Framework
{
	public class TransformAdapted2d : BaseScript
	{
        public Vector2 position;
        public Vector2 anchor = new Vector2(0.5f, 0.5f);

		public Vector2 Position
		{
			get
			{
				return position;
			}
			set
			{
                SetPosition(value);
			}
		}

		private void SetPosition(Vector2 p)
		{   
			position = p;
            Vector2 size = Utility2d.AdaptedScreenSize;
            // Offsets the position by the anchor's distance from the centre. For example, anchor
            // (1, 0.5) on a 1280x720 screen turns position (-100, 0) into (540, 0).
            p.x = position.x + (anchor.x - 0.5f) * size.x;
            p.y = position.y + (anchor.y - 0.5f) * size.y;
            Utility2d.SetPosition(transform, p);
		}

		private void OnAppStart(object p)
		{
			Position = position;
		}

		protected override void Init()
		{
			base.Init();
			if (App.Started)
			{
				OnAppStart(null);
			}
			else
			{
				Common.OnEvent("app_start", OnAppStart);
			}
		}
	}
}
