/*
 * Keeps an ordered list of item GameObjects under container, created from prefabs indexed by an
 * integer type, with an optional per-type pool of paused items for reuse. Init wires the default
 * handlers to the four ItemEvents (play mode only), collects prefabs, and registers the
 * container's existing children. Add inserts an item at a list and sibling position, tags it
 * "UIItem" and fires the init event. Removal either pauses and pools the item under the type
 * parsed from its name, or destroys it. Data optionally holds one object per item, which the
 * default init handler hands to each ListCtrlItem.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Framework {
[ExecuteInEditMode]
[AddComponentMenu("Framework/UI/ListCtrl", 100)]
public class ListCtrl : BaseCtrl {
	public enum ListDirection {
		None, Horizontal, Vertical, Grid,
	}

	[System.Serializable]
	public class ItemEvent : UnityEvent<int, GameObject> {}

	/// item prefab  dynamic load host
	public GameObject[] itemPrefabs;
	public RectTransform container;
	public ListDirection direction;

	public bool useItemCache = true;
	public bool defaultHandleEvent = true;

	// item click event
	public ItemEvent onItemSelect;
	public ItemEvent onItemInit;
	public ItemEvent onItemUpdate;
	public ItemEvent onItemReset;  // reset pause item and put to list cache

	List<GameObject> items = new List<GameObject>();
	/// <summary>
	/// Maps a type to a stack of paused items. A key is removed once its stack empties.
	/// </summary>
	Dictionary<int, List<GameObject>> itemCaches = new Dictionary<int, List<GameObject>>();
	
	protected override void Init() {
		base.Init();
		// ExecuteInEditMode also runs Init in the editor. This check keeps edit-mode runs from
		// adding runtime listeners.
		if(defaultHandleEvent && UnityEngine.Application.isPlaying) {
			onItemSelect.AddListener(OnListSelect);
			onItemInit.AddListener(OnListInit);
			onItemUpdate.AddListener(OnListUpdate);
			onItemReset.AddListener(OnListReset);
		}
		GetPrefabs();
		UpdateChildren();
	}

	protected override void Active() {
		base.Active();
	}

	/// called every frame
	protected override void UpdateLogic() {
		base.UpdateLogic();
	}

	void GetPrefabs() {
		// When no prefabs are set, the children of a "prefab" child become the templates. That
		// child is hidden either way, so templates never show in the list.
		Transform t = transform.FindChild("prefab");
		if(itemPrefabs == null || itemPrefabs.Length == 0) {
			if(t) {
				itemPrefabs = t.GetChildrenObject();
				t.gameObject.SetActive(false);
			} else if(itemPrefabs == null) {
				// An empty array keeps the Length checks in GetPrefabs and GetPrefab from meeting
				// null.
				itemPrefabs = new GameObject[0];
			}
		}
		
		if(t) {
			t.gameObject.SetActive(false);
		}

		if(itemPrefabs != null) {
			for(int i = 0; i < itemPrefabs.Length; ++i) {
				GameObject go = itemPrefabs[i];
				AddLayoutElement(go);
			}
		}
	}

	void UpdateChildren() {
		items.Clear();
		// Existing children are appended in container order, and each one fires the init event
		// like a newly added item.
		int n = container.childCount;
		for(int i = 0; i < n; ++i) {
			var t = container.GetChild(i);
			AddLayoutElement(t.gameObject);
			Add(t.gameObject);
		}
	}

	///====Item management
	public List<GameObject> Items {
		get {return items;}}
	public int ItemCount {
		get {return items.Count;}}
	public IList<object> Data {
		get; set;}

	/// <summary>
	/// Takes a pooled or new item of the given type and returns it. Returns null, without adding,
	/// when no prefab exists for that type.
	/// </summary>
	public GameObject Add(int type = 0, int i = -1) {
		GameObject item = _AddItem(type);
		if(item) {
			Add(item, i);
		}
		return item;
	}

	public T Add<T>(int type = 0, int i = -1) where T : Component {
		GameObject item = Add(type, i);
		if(item) {
			return item.GetComponent<T>();
		}
		return null;
	}

	public ListCtrlItem AddItem(int type = 0, int i = -1) {
		return Add<ListCtrlItem>(type, i);
	}
		
	public void Add(GameObject go, int i = -1) {
		// Adding an object that is already listed does nothing.
		if(items.Contains(go)) {
			return;
		}
		// -1 appends. Any other index goes to List.Insert, which throws when the index is past the
		// end.
		if(i == -1) {
			i = items.Count;
			items.Add(go);
		} else {
			items.Insert(i, go);
		}
		// The sibling order follows the list position. For example, inserting at 1 among three
		// items makes it the second child and shifts the later ones.
		go.transform.SetSiblingIndex(i);
		// GetItemIndex walks up to this tag to find the item root from any of its descendants.
		go.tag = "UIItem";
		if(onItemInit != null)
			onItemInit.Invoke(i, go);  // call item init callback
		else if(onItemUpdate != null)
			onItemUpdate.Invoke(i, go);  // call item update callback
	}

	public void Remove(int i = -1) {
		if(i != -1) {
			GameObject item = Get(i);
			if(item) {
				Remove(item);
			}
		} else {
			// Each item is cleared from the end. With the cache on, each paused item also moves to
			// the last sibling.
			for(int j = items.Count - 1; j >= 0; --j) {
    		GameObject item = items[j];
				DestroyItem(item);
			}
			items.Clear();
		}
	}

	public void Remove(GameObject go) {
		// The item is paused while still in items, so the reset handler's Get(index) can reach it.
		DestroyItem(go);
		items.Remove(go);
	}

	public void RemoveItem(ListCtrlItem item) {
		Remove(item.gameObject);
	}

	public GameObject Get(int i) {
		if(i >= 0 && i < items.Count) {
			return items[i];
		}
		return null;
	}

	public T Get<T>(int i) where T : Component {
		if(i >= 0 && i < items.Count) {
			GameObject item = items[i];
			return item.GetComponent<T>();
		}
		return null;
	}

	public ListCtrlItem GetItem(int i) {
		return Get<ListCtrlItem>(i);
	}

	/// <summary>
	/// Returns the sibling index of the nearest tagged ancestor, or -1 if there is none. This is a
	/// child position, not an index into items.
	/// </summary>
	public int GetItemIndex(GameObject go) {
		Transform t = go.transform;
		while(t && t.tag != "UIItem") {
			t = t.parent;
		}
		if(t) {
			return t.GetSiblingIndex();
		}
		return -1;
	}

	public void OnItemSelect() {
		// The selected object may be a button inside an item, such as one wired through
		// ListCtrlItem.EmitSelect.
		var go = UISystem.CurrentSelectedGameObject;
		if(onItemSelect != null && go) {
			onItemSelect.Invoke(GetItemIndex(go), go);
		}
	}

	public void UpdateItem(int i, object data = null) {
		// New data is stored only when non-null and within Data, so Data must already be set
		// before passing data.
		if(data != null && i < Data.Count) {
			Data[i] = data;
			ListCtrlItem item = GetItem(i);
			if(item) {
				item.data = data;
			}
		}
		if(onItemUpdate != null) {
			onItemUpdate.Invoke(i, Get(i));  // call item update callback
		}
	}

	public void UpdateAll() {
		for(int i = 0; i < items.Count; ++i) {
			UpdateItem(i);
		}
	}

	/// <summary>
	/// Rebuilds the whole list: every item is removed, then one type 0 item is added per Data
	/// entry, and the init handler picks up Data[i].
	/// </summary>
	public void UpdateData(IList<object> data = null) {
		if(data != null) {
			Data = data;
		}
		Remove();
		for(int i = 0; i < Data.Count; ++i) {
			Add();
		}
	}

	///====Item operation
	GameObject _AddItem(int type) {
		GameObject item = null;
		if(useItemCache) {
			item = GetItemCache(type);
			if(item) {
				return item;
			}
		}
		
		var prefab = GetPrefab(type);
		if(prefab) {
			// The new object is created beside its prefab, then moved into container. Its name
			// becomes the type number, which AddItemCache and ListCtrlItem.ItemType parse back.
			item = GameObject.Instantiate(prefab, prefab.transform.parent);
			item.transform.SetParent(container);
			item.name = type.ToString();
			item.SetActive(true);
			return item;
		} else {
			Debug.LogError("item prefab is not set for type " + type + ".");
			return null;
		}
	}

	GameObject GetItemCache(int type) {
		if(itemCaches.ContainsKey(type)) {
			List<GameObject> itemBuffer = itemCaches[type];
			if(itemBuffer.Count > 0) {
				// The most recently pooled item is reused first.
				var item = itemBuffer[itemBuffer.Count - 1];
				itemBuffer.RemoveAt(itemBuffer.Count - 1);
				if(itemBuffer.Count == 0) {
					itemCaches.Remove(type);
				}
				PauseItem(item, false);
				return item;
			}
		}
		return null;
	}

	void AddItemCache(GameObject go) {
		// The name must be an integer type string, or int.Parse throws. Children registered from
		// the container keep their own names.
		int type = int.Parse(go.name);
		List<GameObject> itemBuffer = null;
		if(!itemCaches.ContainsKey(type)) {
			itemBuffer = new List<GameObject>();
			itemCaches[type] = itemBuffer;
		} else {
			itemBuffer = itemCaches[type];
		}
		itemBuffer.Add(go);
	}

	void DestroyItem(GameObject go) {
		if(useItemCache) {
			PauseItem(go);
			AddItemCache(go);
		} else {
			GameObject.Destroy(go);
		}
	}

	/// <summary>
	/// Pausing fires the reset event, cancels pending Invokes on active components, moves the item
	/// to the last sibling and deactivates it. Unpausing only reactivates the item.
	/// </summary>
	void PauseItem(GameObject go, bool pause = true) {
		if(pause) {
			if(onItemReset != null) {
				int i = GetItemIndex(go);
				onItemReset.Invoke(i, go);
			}
			var cbs = go.GetComponentsInChildren<MonoBehaviour>();
			if(cbs != null) {
				for(int i = 0; i < cbs.Length; ++i) {
					cbs[i].CancelInvoke();
				}
			}
			go.transform.SetAsLastSibling();
		}
		go.SetActive(!pause);
	}

	GameObject GetPrefab(int i) {
		if(i >= 0 && i < itemPrefabs.Length) {
			return itemPrefabs[i];
		}
		return null;
	}

	protected virtual void OnListSelect(int i, GameObject go) {
		GameObject item = Get(i);
		if(item) {
			ListCtrlItem li = item.GetComponent<ListCtrlItem>();
			// The item receives the sender's name. For example, a child button named Buy passes
			// "Buy".
			li.OnSelect(go.name);
		}
	}

	protected virtual void OnListInit(int i, GameObject go) {
		GameObject item = Get(i);
		if(item) {
			// A ListCtrlItem is added when missing, so plain prefabs still get list and data set.
			ListCtrlItem info = item.GetAddComponent<ListCtrlItem>();
			info.list = this;
			if(Data != null && i < Data.Count) {
				info.data = Data[i];  // call init with data
			}
			info.OnInit();
		}
	}

	protected virtual void OnListUpdate(int i, GameObject go) {
		GameObject item = Get(i);
		if(item) {
			ListCtrlItem info = item.GetComponent<ListCtrlItem>();
			info.OnUpdate();
		}
	}

	protected virtual void OnListReset(int i, GameObject go) {
		GameObject item = Get(i);
		if(item) {
			ListCtrlItem info = item.GetComponent<ListCtrlItem>();
			info.OnReset();
			// Data is cleared after OnReset, so a pooled item keeps no stale reference when it is
			// reused.
			info.data = null;
		}
	}
}
}
