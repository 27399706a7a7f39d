/*
 * Sets the EventSystem's pixelDragThreshold on init from inchDragThreshold, passed through
 * Utility2d.I2P and truncated to int.
 */
using UnityEngine.EventSystems;

namespace Framework
{
	public class EventSystemAdapter : BaseScript
	{
		public float inchDragThreshold = 0.04375f;

		protected override void Init()
		{
			base.Init ();
			var sys = GetComponent<EventSystem> ();
			sys.pixelDragThreshold = (int)Utility2d.I2P (inchDragThreshold);
		}
	}
}
