// Stand-in for the Unity player's screen and pointer (Unity UI): the typed commands screen, click, type, choose, down, up and drag.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UICommands
    {
        /// <summary>Runs one UI command; false when the verb is not one of them.</summary>
        public static bool Run(string verb, string rest)
        {
            string[] a = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string name = a.Length > 0 ? a[0] : "";
            string arg = a.Length > 1 ? a[1].Trim() : "";
            GameObject go;
            switch (verb)
            {
                case "screen":
                    foreach (GameObject r in Engine.Roots) Show(r, 0, false);
                    return true;
                case "click":
                    go = Find(name, g => EventSystem.Handler<IPointerClickHandler>(g) || EventSystem.Handler<IPointerDownHandler>(g));
                    if (go) Click(go);
                    return true;
                case "type":
                    go = Find(name, g => g.GetComponent<InputField>());
                    if (!go) return true;
                    var field = go.GetComponent<InputField>();
                    if (!field) { Engine.Println("no input field: " + name); return true; }
                    field.text = arg;
                    field.onEndEdit.Invoke(field.text);
                    return true;
                case "choose":
                    go = Find(name, g => g.GetComponent<Dropdown>());
                    if (!go) return true;
                    var dropdown = go.GetComponent<Dropdown>();
                    int n;
                    if (!dropdown) Engine.Println("no dropdown: " + name);
                    else if (!int.TryParse(arg, out n)) Engine.Println("choose takes NAME N");
                    else dropdown.value = n;
                    return true;
                case "down":
                    go = Find(name, g => EventSystem.Handler<IPointerDownHandler>(g));
                    if (go) Press(go, Pointer(go, Vector2.zero));
                    return true;
                case "up":
                    go = Find(name, g => EventSystem.Handler<IPointerUpHandler>(g));
                    if (!go) return true;
                    // Released where the last drag of that object ended.
                    PointerEventData e = Pointer(go, go == dragged ? dragEnd : Vector2.zero);
                    dragged = null;
                    // Up goes to the named object's nearest up handler, whatever took the last
                    // down; Unity sends it to the object that the down went to.
                    GameObject up = EventSystem.Handler<IPointerUpHandler>(go);
                    if (up) EventSystem.Send<IPointerUpHandler>(up, h => h.OnPointerUp(e));
                    return true;
                case "drag":
                    string[] d = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    float dx, dy;
                    if (d.Length != 2 || !float.TryParse(d[0], NumberStyles.Float, CultureInfo.InvariantCulture, out dx)
                        || !float.TryParse(d[1], NumberStyles.Float, CultureInfo.InvariantCulture, out dy))
                    {
                        Engine.Println("drag takes NAME DX DY");
                        return true;
                    }
                    go = Find(name, g => EventSystem.Handler<IDragHandler>(g));
                    if (go) Drag(go, new Vector2(dx, dy));
                    return true;
            }
            return false;
        }

        static PointerEventData Pointer(GameObject go, Vector2 delta)
        {
            // The pointer is placed at the object's world position; Unity gives screen pixels,
            // which match it only on an overlay canvas.
            Vector2 p = go.transform.position;
            return new PointerEventData(EventSystem.current) { pointerEnter = go, pressPosition = p, position = p + delta, delta = delta };
        }

        // Down goes to the object or its nearest ancestor that takes it; that object is the one pressed.
        static GameObject Press(GameObject go, PointerEventData e)
        {
            GameObject h = EventSystem.Handler<IPointerDownHandler>(go);
            if (h) EventSystem.Send<IPointerDownHandler>(h, x => x.OnPointerDown(e));
            e.pointerPress = h;
            return h;
        }

        // As the EventSystem does: down, then up to the pressed object, then click when the click
        // handler under the pointer is that same object.
        static void Click(GameObject go)
        {
            EventSystem.current.SetSelectedGameObject(go);
            PointerEventData e = Pointer(go, Vector2.zero);
            GameObject press = Press(go, e);
            if (!press) press = e.pointerPress = EventSystem.Handler<IPointerClickHandler>(go);
            if (!press) return;
            EventSystem.Send<IPointerUpHandler>(press, h => h.OnPointerUp(e));
            if (EventSystem.Handler<IPointerClickHandler>(go) == press)
                EventSystem.Send<IPointerClickHandler>(press, h => h.OnPointerClick(e));
        }

        // A handler may hand the drag to another object by setting pointerDrag.
        static GameObject dragged;
        static Vector2 dragEnd;

        /// <summary>
        /// All four drag calls come in one frame with a single move of delta and no down or up; in
        /// Unity, begin waits for the drag threshold, drag follows each move and end comes on
        /// release.
        /// </summary>
        static void Drag(GameObject go, Vector2 delta)
        {
            dragged = go;
            dragEnd = delta;
            PointerEventData e = Pointer(go, delta);
            e.pointerDrag = EventSystem.Handler<IDragHandler>(go);
            if (e.pointerDrag) EventSystem.Send<IInitializePotentialDragHandler>(e.pointerDrag, h => h.OnInitializePotentialDrag(e));
            if (e.pointerDrag) EventSystem.Send<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
            if (e.pointerDrag) EventSystem.Send<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
            if (e.pointerDrag) EventSystem.Send<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
        }

        /// <summary>The last active object named so or ending in the path a/b, preferring one that handles the command.</summary>
        // NAME[N] picks the Nth (from 0) of several objects of that name, such as list items.
        static GameObject Find(string path, Func<GameObject, bool> handles)
        {
            int nth = -1, open = path.LastIndexOf('[');
            if (open > 0 && path.EndsWith("]") && int.TryParse(path.Substring(open + 1, path.Length - open - 2), out nth))
                path = path.Substring(0, open);
            string[] parts = path.Split('/');
            GameObject last = null, handling = null;
            var all = new List<GameObject>();
            foreach (GameObject r in Engine.Roots)
                foreach (GameObject go in Active(r))
                    if (Matches(go.transform, parts))
                    {
                        last = go;
                        all.Add(go);
                        if (handles(go)) handling = go;
                    }
            GameObject found = nth >= 0 ? (nth < all.Count ? all[nth] : null) : handling ? handling : last;
            if (!found) Engine.Println("no such object: " + path);
            return found;
        }

        static bool Matches(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return true;
        }

        static IEnumerable<GameObject> Active(GameObject go)
        {
            if (!go.activeInHierarchy) yield break;
            yield return go;
            for (int i = 0; i < go.transform.childCount; i++)
                foreach (GameObject g in Active(go.transform.GetChild(i).gameObject)) yield return g;
        }

        // Windows give a header and indent what they hold; a control's own texts are its label.
        static void Show(GameObject go, int level, bool inControl)
        {
            if (!go.activeInHierarchy) return;
            string pad = new string(' ', 2 * level);
            if (IsWindow(go))
            {
                Engine.Println(pad + "-- " + go.name + " --");
                pad = new string(' ', 2 * ++level);
            }
            string line = Control(go);
            bool control = inControl || line != null;
            Text text = go.GetComponent<Text>();
            if (!control && text && text.enabled && text.text.Length > 0) line = Text.StripTags(text.text);
            if (line != null)
                foreach (string l in line.Split('\n')) Engine.Println(pad + l);
            for (int i = 0; i < go.transform.childCount; i++)
                Show(go.transform.GetChild(i).gameObject, level, control);
        }

        static string Control(GameObject go)
        {
            var input = go.GetComponent<InputField>();
            if (input) return go.name + ": " + input.text;
            var dropdown = go.GetComponent<Dropdown>();
            if (dropdown)
                return go.name + ": " + (dropdown.value < dropdown.options.Count ? dropdown.options[dropdown.value].text : "") + " (" + dropdown.value + ")";
            var toggle = go.GetComponent<Toggle>();
            if (toggle) return (toggle.isOn ? "(x) " : "( ) ") + go.name + Label(go);
            var button = go.GetComponent<Button>();
            if (button) return "[" + go.name + "]" + Label(go) + (button.IsInteractable() ? "" : " [off]");
            var audio = go.GetComponent<AudioSource>();
            if (audio && audio.clip) return "sound " + audio.clip.name + (audio.isPlaying ? " playing" : " not playing");
            return null;
        }

        static string Label(GameObject go)
        {
            string s = string.Join(" / ", go.GetComponentsInChildren<Text>()
                .Where(t => t.enabled && t.text.Length > 0).Select(t => Text.StripTags(t.text).Replace('\n', ' ')));
            return s.Length > 0 && s != go.name ? " " + s : "";
        }

        static bool IsWindow(GameObject go)
        {
            foreach (Component c in go.GetComponents<Component>())
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                    if (t.Name == "UIWindow") return true;
            return false;
        }
    }
}
