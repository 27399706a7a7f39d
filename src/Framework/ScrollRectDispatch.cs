/*
 * A ScrollRect that scrolls only when a drag starts along an axis it allows; otherwise it hands
 * the drag to an ancestor drag handler under the pointer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Framework
{
	public class ScrollRectDispatch : ScrollRect
	{
		public bool dispatchDrag = true;

		public override void OnBeginDrag (PointerEventData eventData)
		{
			if (dispatchDrag) {
				var d = eventData.delta;
				// Ties count as vertical: a first delta of (3, 3) scrolls only if vertical is
				// enabled.
				var isVertical = Mathf.Abs (d.y) >= Mathf.Abs (d.x);
				if ((isVertical && vertical) || (!isVertical && horizontal)) {
					base.OnBeginDrag (eventData);
				} else {
					var go = EventTriggerListener.GetDragGameObjectExcept (eventData, gameObject);
					eventData.pointerDrag = go;
					// The begin-drag event already went to this object, so the new target's
					// IBeginDragHandler components are called by hand.
					if (go) {
						var hs = go.GetComponents<IBeginDragHandler> ();
						for (int i = 0; i < hs.Length; i++) {
							hs [i].OnBeginDrag (eventData);
						}
					}
				}
			} else {
				base.OnBeginDrag (eventData);
			}
		}
	}
}
