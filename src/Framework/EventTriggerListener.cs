/*
 * Relays each EventSystem pointer, drag, selection and navigation callback on its object to a
 * matching public delegate, and does nothing for delegates left null. Get attaches the component
 * and sets dispatchDrag. When a drag may start, the listener can hand the drag to another object.
 * By default that is an ancestor under the pointer that handles drags, so an outer control can
 * drag while this one still receives clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Framework
{
	public class EventTriggerListener : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
	IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler, IScrollHandler,
	IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
	{
		public UIPointerEventDelegate onPointerDown;
		public UIPointerEventDelegate onPointerEnter;
		public UIPointerEventDelegate onPointerExit;
		public UIPointerEventDelegate onPointerUp;
		public UIPointerEventDelegate onPointerClick;
		public UIPointerEventDelegate onScroll;

		public UICheckDragDelegate onInitializePotentialDrag;
		public UIGetDragDelegate onGetDrag;
		public UIPointerEventDelegate onBeginDrag;
		public UIPointerEventDelegate onDrag;
		public UIPointerEventDelegate onEndDrag;
		public UIPointerEventDelegate onDrop;

		public UIAxisEventDelegate onMove;
		public UIBaseEventDelegate onSubmit;
		public UIBaseEventDelegate onCancel;
		public UIBaseEventDelegate onSelect;  
		public UIBaseEventDelegate onUpdateSelected;
		public UIBaseEventDelegate onDeselect;


		/// <summary>
		/// Passing dispatch as false keeps drags on this object, which VirtualJoystick relies on to
		/// receive its own drag events.
		/// </summary>
		public static EventTriggerListener Get(GameObject go, bool dispatch = true)
		{
			var listener = go.GetAddComponent<EventTriggerListener>();
			listener.dispatchDrag = dispatch;
			return listener;
		}

		#region pointer 相关

		public void OnPointerDown(PointerEventData eventData)
		{
			if (onPointerDown != null) onPointerDown(eventData);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			if (onPointerEnter != null) onPointerEnter(eventData);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			if (onPointerExit != null) onPointerExit(eventData);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (onPointerUp != null) onPointerUp(eventData);	
		}

		public void OnPointerClick(PointerEventData eventData)
		{
			if (onPointerClick != null) onPointerClick(eventData);
		}

		public void OnScroll(PointerEventData eventData)
		{
			if (onScroll != null) onScroll(eventData);
		}

		#endregion

		#region drag 相关

		/// <summary>
		/// Decides whether a potential drag is handed off; a non-null onInitializePotentialDrag
		/// overrides it with its return value.
		/// </summary>
		public bool dispatchDrag = true;

		// 返回 except 下面第一个实现 UnityEngine.EventSystems.IDragHandler 接口的 gameObject
		public static GameObject GetDragGameObjectExcept(PointerEventData eventData, GameObject except = null)
		{
			// Walks the raycast hits from top to bottom and skips everything until except itself
			// is hit. After that it checks only hits for which IsAncestorOf(except.transform) is
			// true, returns the first one with an IDragHandler, and stops at the first hit that
			// fails the test. It returns null when except is never hit, including when except is
			// null.
			GameObject ret = null;
			// 从上到下找到第一个非 this.gameObject 的实现了 UnityEngine.EventSystems.IDragHandler 的 GameObject
			var results = new List<RaycastResult>();
			UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventData, results);
			var foundThis = false;
			for (int i = 0; i < results.Count; i++)
			{
				var go = results[i].gameObject;
				if (!foundThis)
				{
					if (go == except)
						foundThis = true;
				}
				else
				{
					if (go.transform.IsAncestorOf(except.transform))
					{
						// Any IDragHandler counts here, including a ScrollRect or another
						// EventTriggerListener, since this class implements IDragHandler too.
						if (go.GetComponent<IDragHandler>() != null)
						{
							ret = go;
							break;
						}
					}
					else
					{
						break;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// A set onGetDrag replaces the raycast search entirely, and its result, null included,
		/// becomes the drag target.
		/// </summary>
		public virtual GameObject GetDragGameObject(PointerEventData eventData)
		{
			GameObject ret = null;
			if (onGetDrag != null)
			{
				ret = onGetDrag(eventData);
			}
			else
			{
				ret = GetDragGameObjectExcept(eventData, gameObject);
			}
			return ret;
		}

		public void OnInitializePotentialDrag(PointerEventData eventData)
		{
			bool d = dispatchDrag;
			if (onInitializePotentialDrag != null)
			{
				d = onInitializePotentialDrag(eventData);
			}
			if (d)
			{
				// Replacing pointerDrag during the input module's potential-drag step sends the
				// later begin, drag and end drag events to the returned object instead of this
				// one; null leaves the drag with no receiver.
				eventData.pointerDrag = GetDragGameObject(eventData);
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (onBeginDrag != null) onBeginDrag(eventData);
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (onDrag != null) onDrag(eventData);
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (onEndDrag != null) onEndDrag(eventData);
		}

		public void OnDrop(PointerEventData eventData)
		{
			if (onDrop != null) onDrop(eventData);
		}

		#endregion

		#region 其他事件

		public void OnMove(AxisEventData eventData)
		{
			if (onMove != null) onMove (eventData);
		}

		public void OnSubmit(BaseEventData eventData)
		{
			if (onSubmit != null) onSubmit (eventData);
		}

		public void OnCancel(BaseEventData eventData)
		{
			if (onCancel != null) onCancel (eventData);
		}

		public void OnSelect(BaseEventData eventData)
		{
			if (onSelect != null) onSelect (eventData);
		}

		public void OnUpdateSelected(BaseEventData eventData)
		{
			if (onUpdateSelected != null) onUpdateSelected (eventData);
		}

		public void OnDeselect(BaseEventData eventData)
		{
			if (onDeselect != null) onDeselect (eventData);
		}
		#endregion
	}
}
