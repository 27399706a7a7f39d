/*
 * Forwards pointer click events to the onPointerClick delegate, ignoring them while it is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Framework
{
	public class PointerClick : MonoBehaviour, IPointerClickHandler
	{
		public UIPointerEventDelegate onPointerClick;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (onPointerClick != null) onPointerClick(eventData);
		}
	}
}
