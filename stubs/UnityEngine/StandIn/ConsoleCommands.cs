// Stand-in of the person's screen and pointer (UnityEngine): the console commands that show the UI and click, select and type on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Stands in for a person at the screen: Show lists the visible UI state, and Click, Select and
    /// Type resolve a path to an active object and drive it directly. Click sends pointer events to
    /// the nearest handlers up the hierarchy.
    /// </summary>
    internal static class ConsoleCommands
    {
        static GameObject s_Hovered;

        internal static void Reset() => s_Hovered = null;

        /// <summary>Each active object with a Text, Button, Toggle, Dropdown, InputField, Image or RawImage, one line each.</summary>
        internal static void Show(TextWriter o)
        {
            foreach (var go in World.Roots.ToList().SelectMany(r => r.Hierarchy()).Where(g => g.activeInHierarchy))
            {
                var parts = new List<string>();
                foreach (var c in go.m_Components)
                {
                    if (!(c is Behaviour b) || !b.enabled) continue;
                    var off = c is Selectable s && !s.IsInteractable() ? " (not interactable)" : "";
                    switch (c)
                    {
                        case Text t: parts.Add($"Text {Quote(t.text)}"); break;
                        case Button _: parts.Add("Button" + off); break;
                        case Toggle t: parts.Add($"Toggle {(t.isOn ? "on" : "off")}{off}"); break;
                        case Dropdown d:
                            var shown = d.options.Count > 0 ? " " + Quote(d.options[Mathf.Clamp(d.value, 0, d.options.Count - 1)].text) : "";
                            parts.Add($"Dropdown {d.value}{shown} of [{string.Join(", ", d.options.Select(x => Quote(x.text)))}]{off}");
                            break;
                        case InputField f: parts.Add($"InputField {Quote(f.text)}{off}"); break;
                        case Image i: parts.Add("Image" + Size(i.mainTexture) + (i.type == Image.Type.Filled ? $" fill {i.fillAmount.ToString("0.###", CultureInfo.InvariantCulture)}" : "")); break;
                        case RawImage r: parts.Add("RawImage" + (r.texture == null ? " no texture" : Size(r.texture))); break;
                    }
                }
                if (parts.Count > 0) o.WriteLine($"{World.PathOf(go.transform)}: {string.Join(", ", parts)}");
            }
        }

        static string Size(Texture t) => t == null ? "" : $" {t.width}x{t.height}";
        static string Quote(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n") + "\"";

        /// <summary>
        /// Splits "PATH ARGS" where the path may hold spaces: the longest leading part that names an active object
        /// and leaves arguments the command accepts.
        /// </summary>
        static bool Resolve(string rest, Func<string, bool> argsOk, out GameObject go, out string args, TextWriter o)
        {
            for (int k = rest.Length; k > 0; k = rest.LastIndexOf(' ', k - 1))
            {
                args = rest.Substring(k).Trim();
                var t = World.FindPath(rest.Substring(0, k).Trim(), true);
                if (t != null && argsOk(args))
                {
                    go = t.gameObject;
                    return true;
                }
                if (k == 0) break;
            }
            go = null;
            args = null;
            o.WriteLine($"no active object at '{rest}' (or wrong arguments)");
            return false;
        }

        static bool IsFloat(string s, out float f) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f);

        /// <summary>Moves the mouse to the fraction of the object's width, then presses, releases and clicks there.</summary>
        internal static void Click(string rest, TextWriter o)
        {
            if (!Resolve(rest, a => a.Length == 0 || IsFloat(a, out _), out var go, out var args, o)) return;
            // As Unity's raycast: the pointer hits an enabled graphic that is a raycast target, here or below.
            if (!go.GetComponentsInChildren<Graphic>().Any(g => g.enabled && g.raycastTarget))
            {
                o.WriteLine($"{rest}: no graphic to click (enabled, raycast target)");
                return;
            }
            float fraction = args.Length == 0 ? 0.5f : float.Parse(args, CultureInfo.InvariantCulture);
            // Unlike a Unity raycast, an object covering this one does not block the click, and
            // the pointer position only fills the event data, because the named object is always
            // the target.
            Vector3 point = go.transform.position;
            if (go.transform is RectTransform rt)
            {
                var corners = new Vector3[4];
                rt.GetWorldCorners(corners);
                point = new Vector3(corners[0].x + fraction * (corners[2].x - corners[0].x), (corners[0].y + corners[2].y) / 2f, 0f);
            }
            Input.mousePosition = point;
            var data = new PointerEventData(EventSystem.current)
            {
                position = point, pressPosition = point, button = PointerEventData.InputButton.Left, clickCount = 1,
            };
            if (s_Hovered != go)
            {
                if (s_Hovered != null) Send<IPointerExitHandler>(s_Hovered, h => h.OnPointerExit(data));
                s_Hovered = go;
                data.pointerEnter = Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data)) ?? go;
            }
            if (go.GetComponentInParent<Selectable>() is Selectable s && !s.IsInteractable()) o.WriteLine($"{rest}: not interactable");
            data.pointerPress = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(data.pointerPress ?? go, h => h.OnPointerUp(data));
            if (Send<IPointerClickHandler>(go, h => h.OnPointerClick(data)) == null) o.WriteLine($"{rest}: nothing to click");
        }

        /// <summary>Calls the handlers of the nearest object, from go up through its parents, that has enabled ones.</summary>
        static GameObject Send<T>(GameObject go, Action<T> call) where T : class
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.m_Components.Where(c => c is T && !c.m_Destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled)).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers) call(h as T);
                return t.gameObject;
            }
            return null;
        }

        internal static void Select(string rest, TextWriter o)
        {
            if (!Resolve(rest, a => int.TryParse(a, out _), out var go, out var args, o)) return;
            var d = go.GetComponent<Dropdown>();
            if (d == null) o.WriteLine($"{rest}: no Dropdown");
            else if (!d.IsInteractable()) o.WriteLine($"{rest}: not interactable");
            else d.value = int.Parse(args);
        }

        internal static void Type(string rest, TextWriter o)
        {
            if (!Resolve(rest, a => true, out var go, out var text, o)) return;
            var f = go.GetComponent<InputField>();
            if (f == null) o.WriteLine($"{rest}: no InputField");
            else if (!f.IsInteractable() || f.readOnly) o.WriteLine($"{rest}: not interactable");
            else
            {
                // The whole text is set at once and editing then ends, rather than the text
                // arriving key by key as a person types it in Unity.
                f.text = text;
                f.EndEdit();
            }
        }
    }
}
