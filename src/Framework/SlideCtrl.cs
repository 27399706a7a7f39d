/*
 * Detects swipes and double taps from pointer down and up, relayed by the PointerEvent added in
 * Init. A second down within doubleClickTimeout fires onDoubleClick. Otherwise, the up event
 * compares the squared travel distance with slideMinDistance2 and emits a four-way direction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Framework {
public class SlideCtrl : BaseCtrl {
    [Serializable]
    public class SlideEvent : UnityEvent<Utility2d.Direction4> {};
    /// <summary>
    /// This is a squared distance: 100 means a 10 pixel swipe.
    /// </summary>
    public float slideMinDistance2 = 100;
    public float doubleClickTimeout = 0.2f;

    public UnityEvent onDoubleClick;
    public SlideEvent onSlide;
    Vector2 startPos;
    int clickCount;

	void OnPointerDown(PointerEventData eventData) {
        startPos = eventData.position;
        // The first down schedules the count reset. A second down before the reset counts as a
        // double click.
        clickCount++;
        if(clickCount == 2) {
            if(onDoubleClick != null) {
                onDoubleClick.Invoke();
            }
            CancelInvoke("ResetClickCount");
        } else if(!IsInvoking("ResetClickCount")) {
            Invoke("ResetClickCount", doubleClickTimeout);
        }
	}

	void OnPointerUp(PointerEventData eventData) {
        // The up event after a double click is consumed and not treated as a swipe.
        if(clickCount >= 2) {
            clickCount = 0;
            return;
        }
        Vector2 endPos = eventData.position;
        Vector2 slide = endPos - startPos;
        float d = slide.sqrMagnitude;
        if(d >= slideMinDistance2) {
            // Ties count as horizontal. Example: a slide of (30,-40) has a squared length of 2500,
            // which is at least 100, and since |30| < |-40| it reports Down.
            bool horz = Mathf.Abs(slide.x) >= Mathf.Abs(slide.y);
            Utility2d.Direction4 dir = Utility2d.Direction4.None;
            if(horz) {
                dir = slide.x >= 0 ? Utility2d.Direction4.Right : Utility2d.Direction4.Left;
            } else {
                dir = slide.y >= 0 ? Utility2d.Direction4.Up : Utility2d.Direction4.Down;
            }
            if(onSlide != null) {
                onSlide.Invoke(dir);
            }
        }
	}

    void ResetClickCount() {
        clickCount = 0;
    }

	protected override void Init() {
		base.Init();
		var pointerEvent = gameObject.AddComponent<PointerEvent>();
		pointerEvent.onPointerDown = OnPointerDown;
		pointerEvent.onPointerUp = OnPointerUp;
	}
}
}
