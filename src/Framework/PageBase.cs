/*
 * Turns enabling and disabling into activate and deactivate callbacks, each of which invokes its
 * UnityEvent; subclasses can override either one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Framework {
public class PageBase : BaseScript {
	public UnityEvent onActivate, onDeactivate;

	public virtual void OnActivate() {
		if(onActivate != null) {
			onActivate.Invoke();
		}
	}

	public virtual void OnDeactivate() {
		if(onDeactivate != null) {
			onDeactivate.Invoke();
		}
	}

	protected override void Enable(bool en) {
		base.Enable(en);
		if(en) {
			OnActivate();
		} else {
			OnDeactivate();
		}
	}
}
}
