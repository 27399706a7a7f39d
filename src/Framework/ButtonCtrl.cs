/*
 * Turns pointer input into button presses. Init adds a PointerEvent relay, and its delegates
 * forward down, up, exit and click to this control. A press starts in OnBtnDown, either at once or
 * after checkClickTime through a named Invoke. It ends in OnBtnUp on a click, or without
 * activation in the exit handler. OnBtnCancel drops pending delayed presses and repeats. The
 * shared down flag links these steps. Activate plays a sound, signals OK or cancel to Window, then
 * runs onClick or a reflected window member.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;

namespace Framework {
/// eventData.position: current touch screen position
public delegate void UIPointerEventDelegate(PointerEventData eventData);

public class ButtonCtrl : BaseCtrl {
	[Tooltip("activate multiple times")]
	public float  activateInterval;
	[Tooltip("check for long touch")]
	public float  checkClickTime;
	/// <summary>
	/// When non-empty, the press is mirrored into CrossPlatformInputManager under this button name.
	/// </summary>
	public string virtualButton = string.Empty;
	public bool   isOK, isCancel;
	public bool   notifyUpDown;     // notify OnXXXDown, OnXXXUp for up and down events

	/// effect sound
	[Tooltip("sound id: default use sound.click, 0 means no sound")]
	public string soundId = string.Empty;
	
	public bool activateWhenUp = true;  // activate when up event

	protected bool down = false;  // mouse down or touch start flag
	public bool Down {
		get {return down;}
	}
	public bool Multiple {
		get {return activateInterval > 0;}
	}

	public UnityEvent onClick;

	protected override void Init() {
		base.Init();
		var pointerEvent = gameObject.AddComponent<PointerEvent>();
		pointerEvent.onPointerDown = OnPointerDown;
		pointerEvent.onPointerUp = OnPointerUp;
		pointerEvent.onPointerEnter = OnPointerEnter;
		pointerEvent.onPointerExit = OnPointerExit;
		pointerEvent.onPointerClick = OnPointerClick;
	}

	public virtual void OnPointerDown(PointerEventData eventData){
		if(checkClickTime > 0) {
			// Invoke and CancelInvoke find the method by this string, so renaming OnBtnDown
			// silently breaks the delay.
			Invoke("OnBtnDown", checkClickTime);
		} else {
			OnBtnDown();
		}
	}

	public virtual void OnPointerClick(PointerEventData eventData){
		if(checkClickTime > 0) {
			// The pointer up has already cancelled the delayed press. down is true only if
			// OnBtnDown actually ran, so a tap released early does nothing here.
			CancelInvoke("OnBtnDown");
		}
		if(down) {
			OnBtnUp();
		}
	}

	/// <summary>
	/// Up and exit cancel pending long-press and repeat invokes; exit also ends a press, since a
	/// release off the button gets no click.
	/// </summary>
	public virtual void OnPointerUp(PointerEventData eventData){
		OnBtnCancel();
	}

	public virtual void OnPointerEnter(PointerEventData eventData){
	}
	
	public virtual void OnPointerExit(PointerEventData eventData){
		OnBtnCancel();
		// Leaving the button releases the virtual button and sends the Up notification but skips
		// Activate, so dragging off a button aborts it.
		if(down) {
			down = false;
			if(virtualButton.Length > 0) {
				CrossPlatformInputManager.SetButtonUp(virtualButton);
			}
			if(notifyUpDown) {
				ReflectionUtility.GetMemberValue(Window, "On" + name + "Up");
			}
		}
	}

	protected override void Enable(bool en) {
		if(!en) {
			OnBtnCancel();
		}
	}

	public virtual void OnBtnDown() {
		down = true;
		// Example: with activateWhenUp false and activateInterval 0.5, Activate runs at press,
		// then at 0.5 s, 1.0 s and so on, until up, exit or disable cancels it.
		if(!activateWhenUp) {
			if(activateInterval > 0) {
				InvokeRepeating("Activate", activateInterval, activateInterval);
			}
			Activate();
		}
		if(virtualButton.Length > 0) {
			CrossPlatformInputManager.SetButtonDown(virtualButton);
		}
		if(notifyUpDown) {
			ReflectionUtility.GetMemberValue(Window, "On" + name + "Down");
		}
	}

	public virtual void OnBtnUp() {
		down = false;
		// The repeat is stopped before the release activation, so it cannot fire once more
		// afterwards.
		if(activateInterval > 0) {
			CancelInvoke("Activate");
		}
		if(activateWhenUp) {
			Activate();
		}
		if(virtualButton.Length > 0) {
			CrossPlatformInputManager.SetButtonUp(virtualButton);
		}
		if(notifyUpDown) {
			ReflectionUtility.GetMemberValue(Window, "On" + name + "Up");
		}
	}

	public virtual void OnBtnCancel() {
		if(checkClickTime > 0) {
			CancelInvoke("OnBtnDown");
		}
		if(activateInterval > 0) {
			CancelInvoke("Activate");
		}
	}
	
	public void Activate(){
		PlayEffect();
		var win = Window;
		if(isOK) {
			win.OnOK();
		}
		if(isCancel) {
			win.OnCancel();
		}
		// GetPersistentEventCount counts only listeners set in the inspector. With none, the
		// window member "On" plus the object name is looked up instead; for example, an object
		// named Start maps to OnStart.
		if( onClick != null && onClick.GetPersistentEventCount() > 0 ) {
			onClick.Invoke();
		} else
			ReflectionUtility.GetMemberValue(win, "On" + name);
	}

	private void PlayEffect(){
		// An empty soundId plays the default click, "0" plays nothing, and any other value is
		// played as an effect id.
		if(soundId.Length == 0) {
			Framework.App.Sound.Click();
		} else if(soundId != "0") {
			App.Sound.PlayEffect(soundId, null);
		}
	}
}

/// <summary>
/// Forwards EventSystem pointer callbacks to assignable delegates; a delegate left null is skipped.
/// </summary>
public class PointerEvent : MonoBehaviour,
	IPointerEnterHandler, IPointerExitHandler,
	IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {

	public UIPointerEventDelegate onPointerEnter, onPointerExit, onPointerDown, onPointerUp, onPointerClick;

	public void OnPointerEnter(PointerEventData eventData) {
		if(onPointerEnter != null) {
			onPointerEnter(eventData);
		}
	}

	public void OnPointerExit(PointerEventData eventData) {
		if(onPointerExit != null) {
			onPointerExit(eventData);
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		if(onPointerDown != null) {
			onPointerDown(eventData);
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		if(onPointerUp != null) {
			onPointerUp(eventData);
		}
	}

	public void OnPointerClick(PointerEventData eventData) {
		if(onPointerClick != null) {
			onPointerClick(eventData);
		}
	}
}
}
