/*
 * Declares callback signatures for Unity UI event handlers: axis, base and pointer events, plus
 * drag checks and drag-target lookup.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public delegate void UIAxisEventDelegate(AxisEventData eventData);
public delegate void UIBaseEventDelegate(BaseEventData eventData);
public delegate bool UICheckDragDelegate(PointerEventData eventData);
public delegate GameObject UIGetDragDelegate(PointerEventData eventData);
public delegate void UIPointerEventDelegate(PointerEventData eventData);
