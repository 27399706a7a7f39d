using UnityEngine;
using UnityEngine.UI;

namespace Framework {
public class ListCtrlItem : BaseCtrl {
	[HideInInspector]
	public ListCtrl list;
	public object data;

	public JsonObject JsonData {
		get {return (JsonObject)data;}}

	// index in the list
	public int Index {
		// This equals the list position only while items occupy the container's first children.
		get {return transform.GetSiblingIndex();}}
	// item prefab type
	public int ItemType {
		// Parses the name that ListCtrl sets to the prefab type.
		get {return int.Parse(this.name);}}

	public virtual void OnSelect(string name) {}  // called when item selected, name is sender transform name, may be self name or item's child name for prefab nested

	public virtual void OnInit() {}  // called when item change to ready state
	public virtual void OnUpdate() {}  // called when item update. when item is in cache, OnUpdate will trigger OnInit

	public virtual void OnReset() {
	}

	public void EmitSelect() {
		if(list) {
			list.OnItemSelect();
		}
	}

	/// <summary>
	/// Every child Button, including inactive ones, reports selection to the owning list.
	/// </summary>
	protected override void Active() {
		base.Active();
		var btns = GetComponentsInChildren<Button>(true);
		for(int i = 0; i < btns.Length; ++i) {
			btns[i].onClick.AddListener(this.EmitSelect);
		}
	}
}
}
