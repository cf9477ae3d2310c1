// Stand-in of Unity's scene and player loop internals (UnityEngine): objects, messages, coroutines, destroys, clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine.StandIn
{
    internal static class World
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Roots => Objects.Where(g => g.transform.m_Parent == null);

        // ---- messages ----

        static MethodInfo Message(Type type, string name)
        {
            if (s_Messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            return s_Messages[(type, name)] = m;
        }

        /// <summary>Calls a message if the behaviour declares it; an exception is logged and the loop goes on.</summary>
        internal static void Send(MonoBehaviour mb, string name)
        {
            var m = Message(mb.GetType(), name);
            if (m == null) return;
            try
            {
                var result = m.Invoke(mb, null);
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException, mb); }
        }

        // ---- components and activation ----

        internal static Component AddComponent(GameObject go, Component c, bool wake)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Behaviours.Add(mb);
                if (wake) Refresh(mb);
            }
            return c;
        }

        /// <summary>Brings a behaviour's Awake/OnEnable/OnDisable up to date with its object's state.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.gameObject == null) return;
            var active = mb.gameObject.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
                if (mb.m_Destroyed) return;
                active = mb.gameObject.activeInHierarchy;
            }
            if (!active) StopCoroutines(c => c.m_Owner == mb);
            bool live = active && mb.enabled;
            if (live == mb.m_Live) return;
            mb.m_Live = live;
            Send(mb, live ? "OnEnable" : "OnDisable");
        }

        internal static void Refresh(GameObject go)
        {
            foreach (var g in go.Hierarchy().ToList())
                foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToList()) Refresh(mb);
        }

        // ---- destroys ----

        internal static void DestroyLater(Object obj, float t)
        {
            if (!s_Destroys.Any(d => ReferenceEquals(d.obj, obj))) s_Destroys.Add((obj, Time.time + t));
        }

        internal static void DestroyDue()
        {
            var due = s_Destroys.Where(d => d.time <= Time.time).ToList();
            s_Destroys.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.Hierarchy().ToList();
                var behaviours = all.SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
                foreach (var mb in behaviours.Where(b => b.m_Live))
                {
                    mb.m_Live = false;
                    Send(mb, "OnDisable");
                }
                foreach (var mb in behaviours.Where(b => b.m_Awoken && !b.m_Destroyed)) Send(mb, "OnDestroy");
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                foreach (var g in all)
                {
                    g.m_Destroyed = true;
                    foreach (var c in g.m_Components) c.m_Destroyed = true;
                    Objects.Remove(g);
                }
                Behaviours.RemoveAll(b => b.m_Destroyed);
                StopCoroutines(c => c.m_Owner.m_Destroyed);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_Live) { mb.m_Live = false; Send(mb, "OnDisable"); }
                    if (mb.m_Awoken) Send(mb, "OnDestroy");
                    Behaviours.Remove(mb);
                    StopCoroutines(r => r.m_Owner == mb);
                }
                c.m_Destroyed = true;
                c.gameObject?.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in s_Coroutines.Where(c => match(c))) c.m_Done = true;
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        /// <summary>Resumes the coroutines whose wait is over: the end-of-frame ones, or all the others.</summary>
        internal static void TickCoroutines(bool endOfFrame)
        {
            foreach (var c in s_Coroutines.ToList())
            {
                if (c.m_Done) continue;
                bool ready = endOfFrame ? c.m_Wait is WaitForEndOfFrame
                    : !(c.m_Wait is WaitForEndOfFrame) && c.m_LastFrame != Time.frameCount && c.m_Wait switch
                    {
                        WaitForSeconds _ => Time.time >= c.m_ResumeTime,
                        Coroutine inner => inner.m_Done,
                        _ => true,
                    };
                if (ready) Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void Advance(Coroutine c)
        {
            c.m_LastFrame = Time.frameCount;
            while (!c.m_Done)
            {
                var e = c.m_Stack.Peek();
                bool moved;
                try { moved = e.MoveNext(); }
                catch (Exception ex)
                {
                    Debug.LogException(ex, c.m_Owner);
                    c.m_Done = true;
                    break;
                }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) c.m_Done = true;
                    continue;
                }
                var y = e.Current;
                if (y is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
                c.m_Wait = y;
                if (y is WaitForSeconds w) c.m_ResumeTime = Time.time + w.m_Seconds;
                return;
            }
        }

        // ---- frame ----

        internal static void Frame()
        {
            foreach (var mb in Behaviours.ToList())
                if (mb.m_Live && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            foreach (var mb in Behaviours.ToList()) if (mb.m_Live && mb.m_Started) Send(mb, "Update");
            TickCoroutines(false);
            foreach (var mb in Behaviours.ToList()) if (mb.m_Live && mb.m_Started) Send(mb, "LateUpdate");
            TickCoroutines(true);
            DestroyDue();
        }

        internal static void Clear()
        {
            // Again for objects made while destroying (a singleton asked for in an OnDestroy), a few passes at most.
            for (int pass = 0; pass < 4 && Roots.Any(); pass++)
                foreach (var go in Roots.ToList()) DestroyNow(go);
            Objects.Clear();
            Behaviours.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
        }

        // ---- paths ----

        /// <summary>The object at a path of names from a root ("Canvas/Menu/Live"), preferring active objects.</summary>
        internal static Transform FindPath(string path, bool activeOnly)
        {
            var parts = path.Trim('/').Split('/');
            IEnumerable<Transform> level = Roots.Select(g => g.transform);
            Transform found = null;
            foreach (var t in level.Where(t => t.name == parts[0]).OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1))
                if ((found = Descend(t, parts, 1)) != null) break;
            return found == null || (activeOnly && !found.gameObject.activeInHierarchy) ? null : found;
        }

        static Transform Descend(Transform t, string[] parts, int i)
        {
            if (i == parts.Length) return t;
            Transform fallback = null;
            foreach (var c in t.m_Children.Where(c => c.name == parts[i]))
            {
                var r = Descend(c, parts, i + 1);
                if (r != null && r.gameObject.activeInHierarchy) return r;
                fallback ??= r;
            }
            return fallback;
        }

        internal static string PathOf(Transform t) => t.m_Parent == null ? t.name : PathOf(t.m_Parent) + "/" + t.name;

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original is GameObject go) return CloneObject(go, parent, worldPositionStays);
            if (original is Component comp)
            {
                CloneObject(comp.gameObject, parent, worldPositionStays, out var map);
                return (Object)map[comp];
            }
            var copy = original.ShallowClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneObject(GameObject go, Transform parent, bool worldPositionStays)
            => CloneObject(go, parent, worldPositionStays, out _);

        static GameObject CloneObject(GameObject original, Transform parent, bool worldPositionStays, out Dictionary<object, object> map)
        {
            map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(original, map);
            root.name = original.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, pair.Value, map);
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            Refresh(root);
            return root;
        }

        static GameObject CopyTree(GameObject original, Dictionary<object, object> map)
        {
            var clone = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            clone.SetActiveSilently(original.activeSelf);
            map[original] = clone;
            if (original.transform is RectTransform) clone.AddComponent<RectTransform>();
            clone.transform.CopyPose(original.transform);
            map[original.transform] = clone.transform;
            foreach (var c in original.m_Components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = copy;
                AddComponent(clone, copy, false);
            }
            foreach (var child in original.transform.m_Children)
            {
                var childClone = CopyTree(child.gameObject, map);
                childClone.transform.m_Parent = clone.transform;
                clone.transform.m_Children.Add(childClone.transform);
            }
            return clone;
        }

        /// <summary>
        /// Copies the fields Unity would serialize (engine components: all of their fields), remapping references
        /// into the cloned hierarchy; lists and arrays are copied; UnityEvents start empty.
        /// </summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(World).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engine) continue;
                    if (!engine && !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.GetValue(dst), map));
                }
            }
            if (src is Behaviour b) ((Behaviour)dst).SetEnabledSilently(b.enabled);
        }

        static object CopyValue(object value, object fresh, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case UnityEventBase _: return fresh ?? Activator.CreateInstance(value.GetType());
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a:
                    var arr = (Array)a.Clone();
                    for (int i = 0; i < arr.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), null, map), i);
                    return arr;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, null, map));
                    return copy;
                default: return value;
            }
        }
    }
}
