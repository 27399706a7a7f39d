/*
 * Extension methods used across the framework. They cover loose conversion from object, type names
 * without namespaces, walking and searching Transform hierarchies, and RectTransform rectangles
 * built from parent rects up to the nearest Canvas. The rest are localized text setters using
 * Common.String and ScrollRect positioning. The deep searches use VisitTransform, a depth-first
 * walk that its callback can stop early.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Framework{
// 扩展
public static class ClassExtention {
	public static string AsString(this object self){
		return self is string ? (string)self : self.ToString();
	}

	/// <summary>
	/// Strings are parsed leniently, e.g. "12" gives 12 and "abc" gives 0; other values go through
	/// Convert.ToInt32, which rounds doubles (2.6 gives 3) and throws for types it cannot convert.
	/// </summary>
	public static int AsInt(this object self){
		if(self is string) {
			int t = 0;
			int.TryParse((string)self, out t);
			return t;
		}
		return Convert.ToInt32 (self);
	}

	/// <summary>
	/// Same rules as AsInt, but for float.
	/// </summary>
	public static float AsFloat(this object self){
		if(self is string) {
			float t = 0;
			float.TryParse((string)self, out t);
			return t;
		}
		return Convert.ToSingle (self);
	}

	// 去除Namespace
	public static string ToShortString(this System.Type self){
		// E.g. "Framework.SoundSystem" gives "SoundSystem"; a nested type keeps "Outer+Inner",
		// because '+' is not a cut point.
		string type = self.ToString ();
		if(type.LastIndexOf(".") != -1){
			type = type.Substring (type.LastIndexOf(".") + 1);
		}
		return type;
	}

	// 提取最后的数字做整数
	public static int GetIndex(this string str, string prefix = null){
		string n = null;
		if(prefix!=null){
			n = str.Substring (prefix.Length);
		}else{
			n = str.Substring (str.Length-1);
		}
		return int.Parse (n);
	}

	// 访问节点 遍历访问节点，返回true则继续查找，返回false停止访问
	public delegate bool OnVisitTransform(Transform t);
	/// <summary>
	/// Calls cb on t before its children, in child order; a false from cb stops the whole walk and
	/// returns false all the way up. A null cb visits everything.
	/// </summary>
	public static bool VisitTransform(this Transform t, OnVisitTransform cb)
	{
		if(cb!=null && !cb (t)){
			return false;
		}

		// 深度优先搜索
		int count = t.childCount;
		for (int i = 0; i < count; i++)
		{
			Transform c = t.GetChild (i);
			if (!VisitTransform (c, cb))
			{
				return false;
			}
		}

		return true;
	}

    // 移除子项
    public static void RemoveChildren(this Transform t){
        // Destroy takes effect at the end of the frame, so the children are still present right
        // after this call.
        int count = t.childCount;
        for(int i = count - 1; i >= 0; i--){
            GameObject.Destroy(t.GetChild(i).gameObject);
        }
    }

	// 取得所有孩子
	static Queue<Transform> queueTransform = new Queue<Transform> ();
	/// <summary>
	/// Direct children only; the result is never null, and empty when t has no children.
	/// </summary>
	public static Transform[] GetChildren(this Transform t)
	{
		Transform[] all = null;
		int count = t.childCount;
		if (count > 0)
		{
			all = new Transform[count];
			for (int i = 0; i < count; i++)
			{
				Transform node = t.GetChild (i);
				all [i] = node;
			}
		}
		else
		{
			all = new Transform[0];
		}
		return all;
	}

	// 取得所有孩子对象
	public static GameObject[] GetChildrenObject(this Transform t){
		GameObject[] all = null;
		int count = t.childCount;
		if (count > 0)
		{
			all = new GameObject[count];
			for (int i = 0; i < count; i++)
			{
				Transform node = t.GetChild (i);
				all [i] = node.gameObject;
			}
		}
		else
		{
			all = new GameObject[0];
		}
		return all;
	}

    // 取得节点
    public static Transform GetChild(this Transform t, string name, bool deep = false)
    {
        // The shallow search checks direct children only. The deep search goes depth-first and
        // includes t itself, returning the first match in visit order; null means none was found.
        Transform ret = null;

        if (!deep)
        {
            int n = t.childCount;
            for (int i = 0; i < n; i++)
            {
                Transform node = t.GetChild(i);
                if (node.name == name)
                {
                    return node;
                }
            }
        }
        else
        {
			VisitTransform(t, delegate(Transform node)
			{
				if(node.name==name)
				{
					ret = node;
					return false;
				}
				return true;
			});
        }
        return ret;
    }

	// 取得节点
	public static T GetChild<T>(this Transform t, string name, bool deep = false) where T:Component
	{
		// The shallow search takes the first direct child with that name and returns its T, or
		// null if that child lacks one. The deep search also covers inactive objects and t itself,
		// and matches on the GameObject name.
		T ret = null;
		if (!deep)
		{
            Transform r = GetChild(t, name);
            if (r) ret = r.GetComponent<T>();
        }
		else
		{
			T[] components = t.GetComponentsInChildren<T>(true);
            for (int i = 0; i < components.Length; i++)
            {
                T com = components[i];
                if (com.name == name)
                {
                    ret = com;
                    break;
                }
            }
		}
		return ret;
	}

	// 是否是该节点的祖先
	public static bool IsAncestorOf(this Transform t, Transform child)
	{
		// Walks up from child, so t counts as its own ancestor; a null child gives false.
		bool ret = false;
		Transform p = child;
		while (p != null)
		{
			if (p == t)
			{
				ret = true;
				break;
			}
			p = p.parent;
		}
		return ret;
	}

	// 获取整个层级
	public static void DumpHierarchy(this Transform t){
		// Logs the path from the root down to t, e.g. "Canvas/Panel/Button".
		List<string> l = new List<string> ();
		while (t)
		{
			l.Add (t.name);
			t = t.parent;
		}

		string path = string.Empty;
		for (int i = l.Count - 1; i >= 0; i--)
		{
			if(path.Length == 0){
				path = l [i];
			}else{
				path += "/" + l [i];
			}
		}
		Debug.Log (path);
	}

	// 获取矩形
	public static Rect GetRect(this RectTransform t){
		Rect rt = Rect.zero;
		if(!t) return rt;

		// Below a Canvas the rect is built from the parent's rect, anchors and offsets. E.g. with
		// a parent spanning 0..800, anchors 0.25..0.75 and offsets 10 and -10, this gives xMin 210
		// and xMax 590. The recursion stops at a Canvas or at a null parent, which counts as
		// Rect.zero.
		if(!t.GetComponent<Canvas>()){
			RectTransform p = (RectTransform)t.parent;
			Rect pRt = GetRect (p);

			rt.xMin = pRt.xMin + pRt.width * t.anchorMin.x + t.offsetMin.x;
			rt.yMin = pRt.yMin + pRt.height * t.anchorMin.y + t.offsetMin.y;
			rt.xMax = pRt.xMin + pRt.width * t.anchorMax.x + t.offsetMax.x;
			rt.yMax = pRt.yMin + pRt.height * t.anchorMax.y + t.offsetMax.y;
		}else{
			Rect rect = t.rect;
			rt.x = rect.x;
			rt.y = rect.y;
			rt.width = rect.width;
			rt.height = rect.height;
		}

		return rt;
	}

	// 设置矩形
	public static void SetRect(this RectTransform t, Rect rt){
		// Moves only the offsets by the difference, so anchors stay put, e.g. moving xMin from 210
		// to 200 subtracts 10 from offsetMin.x.
		Rect oldRt = GetRect (t);
		t.offsetMin += rt.min - oldRt.min;
		t.offsetMax += rt.max - oldRt.max;
	}

	// 获取大小
	public static Vector2 GetSize(this RectTransform t){
		Rect rt = GetRect (t);
		return rt.size;
	}

	// 设置大小
	public static void SetSize(this RectTransform t, Vector2 v){
		Rect rt = GetRect (t);
		// Adds the size difference to sizeDelta, leaving the anchors unchanged.
		t.sizeDelta += v - rt.size;
	}

	// dump
	public static void Dump(this RectTransform t){
		Debug.Log (string.Format("offset:{0}-{1}, sizeDelta:{2}", t.offsetMin, t.offsetMax, t.sizeDelta));
	}

	// 获取或者添加组件
	public static T GetAddComponent<T>(this GameObject go) where T:Component
	{
		T c = go.GetComponent<T> ();
		if (!c)
		{
			c = go.AddComponent<T> ();
		}
		return c;
	}

	public static void SetText(this Text t, string id){
		t.text = Common.String (id);
	}

	public static void SetText(this Text t, int id){
		t.text = Common.String (id);
	}

	public static void SetOffset(this ScrollRect rect, Vector2 offset)
	{
		// Sets the content's local x and y directly and keeps z.
		RectTransform content = rect.content;
		Vector3 lp = content.localPosition;
		lp.x = offset.x;
		lp.y = offset.y;
		content.localPosition = lp;
	}

	public static void MoveToMax(this ScrollRect rect)
	{
		Vector2 os = Vector2.zero;
		Rect rt = rect.viewport.rect;
		Rect rc = rect.content.rect;
		// Vertical wins over horizontal. Content 1000 tall in a 400-tall viewport gives y 600,
		// showing its end; horizontally the offset is negative. Nothing moves when the content
		// fits.
		if (rect.vertical)
		{
			if (rc.height > rt.height)
			{
				os.y = rc.height - rt.height;
			}
		}
		else if (rect.horizontal)
		{
			if (rc.width > rt.width)
			{
				os.x = rt.width - rc.width;
			}
		}
		if (os.x != 0 || os.y != 0)
		{
			rect.SetOffset (os);
		}
	}
}	// ClassExtention

}	// Framework
