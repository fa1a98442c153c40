// Stand-in for the Unity player loop: the scene list, scene loading, frames (Start, Update, scroll views, coroutines, OnGUI
// for the layout and then the repaint event, end-of-frame coroutines, Destroy), Instantiate's cloning and the inspector's
// defaults for serialized fields.
// Engine is what the start program drives; it is not part of Unity's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly object endOfFrame = new object();
        internal static SceneManagement.LoadingOperation loading;
        public static int frameCount;

        /// <summary>The start registers what each scene holds; LoadSceneAsync(n) runs it.</summary>
        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        public static void LoadScene(int index)
        {
            foreach (GameObject g in objects.ToArray())
                if (g.InScene) DestroyNow(g);
            scenes[index]();
        }

        /// <summary>The scene's objects, in creation order (for the start to read what is on screen).</summary>
        public static List<GameObject> SceneObjects() => objects.FindAll(g => g.InScene);

        /// <summary>A child as the scene would hold it: it carries the UI components the code looks up on it.</summary>
        public static GameObject Placeholder(Transform parent, string name)
        {
            GameObject g = new GameObject(name);
            g.autoFilled = true;
            g.transform.SetParent(parent);
            return g;
        }

        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> started;
            do
            {
                started = new List<MonoBehaviour>();
                foreach (MonoBehaviour mb in Behaviours())
                    if (!mb.started && mb.enabled) started.Add(mb);
                foreach (MonoBehaviour mb in started)
                {
                    if (mb.started || mb.destroyed) continue;
                    mb.started = true;
                    Invoke(mb, "Start");
                }
            } while (started.Count > 0);

            foreach (MonoBehaviour mb in Behaviours())
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Invoke(mb, "Update");

            foreach (GameObject g in objects.ToArray())
            {
                if (!g.InScene) continue;
                if (g.GetComponent<AudioSource>() is AudioSource source) source.Advance(Time.deltaTime);
                if (g.GetComponent(typeof(UI.ScrollRect)) is UI.ScrollRect view) view.Follow();
            }

            foreach (MonoBehaviour mb in Behaviours())
                foreach (Coroutine c in mb.coroutines.ToArray())
                    if (!c.done && c.lastFrame != frameCount && Ready(c)) Step(c);

            if (loading != null && loading.allowSceneActivation)
            {
                SceneManagement.LoadingOperation op = loading;
                loading = null;
                LoadScene(op.sceneIndex);
                op.Finish();
            }

            GUI.drawn.Clear();
            foreach (EventType type in new[] { EventType.Layout, EventType.Repaint })
            {
                Event.current = new Event { type = type };
                foreach (MonoBehaviour mb in Behaviours())
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Invoke(mb, "OnGUI");
            }

            foreach (MonoBehaviour mb in Behaviours())
                foreach (Coroutine c in mb.coroutines.ToArray())
                    if (!c.done && c.waitingOn == endOfFrame) { c.waitingOn = null; Step(c); }

            foreach (Object o in pendingDestroy.ToArray()) DestroyNow(o);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in objects.ToArray())
                if (g.InScene && g.activeInHierarchy)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        static void Invoke(MonoBehaviour mb, string message)
        {
            MethodInfo m = Messages.Find(mb.GetType(), message);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Invoke(mb, "Awake");
        }

        internal static void AwakeTree(GameObject g)
        {
            if (!g.activeInHierarchy || !g.InScene) return;
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb) Awake(mb);
            foreach (Transform t in g.transform.children.ToArray()) AwakeTree(t.gameObject);
        }

        internal static void StopCoroutinesInactive(GameObject g)
        {
            foreach (Component c in g.components)
                if (c is MonoBehaviour mb) { foreach (Coroutine co in mb.coroutines) co.done = true; mb.coroutines.Clear(); }
            foreach (Transform t in g.transform.children) StopCoroutinesInactive(t.gameObject);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.waitingOn)
            {
                case null: return true;
                case Coroutine other: return other.done;
                case WWW w: return w.isDone;
                case AsyncOperation op: return op.isDone;
                default: return false;
            }
        }

        /// <summary>Runs a coroutine up to its next yield; nested IEnumerators run in place.</summary>
        internal static void Step(Coroutine c)
        {
            c.lastFrame = frameCount;
            c.waitingOn = null;
            while (!c.done && c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); more = false; c.stack.Clear(); break; }
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                // Any other yielded value, such as a WaitForSeconds, leaves the coroutine waiting
                // on nothing, so it resumes on the next frame, unlike Unity, which waits the given
                // delay.
                if (y is WaitForEndOfFrame) c.waitingOn = endOfFrame;
                else if (y is Coroutine || y is WWW || y is AsyncOperation) c.waitingOn = y;
                return;
            }
            c.done = true;
            c.owner.coroutines.Remove(c);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform t in g.transform.children.ToArray()) DestroyNow(t.gameObject);
                g.transform.SetParent(null);
                StopCoroutinesInactive(g);
                foreach (Component c in g.components) c.destroyed = true;
                objects.Remove(g);
                g.destroyed = true;
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) { foreach (Coroutine co in mb.coroutines) co.done = true; mb.coroutines.Clear(); }
                c.destroyed = true;
            }
            else o.destroyed = true;
        }
    }

    /// <summary>Instantiate: copies a GameObject with its children and components; references into the copy point into the copy.</summary>
    static class Cloner
    {
        public static Object Clone(Object original, Transform parent)
        {
            GameObject src = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            // Any Object that is neither a GameObject nor a Component comes back as the same
            // instance, unlike Unity, whose Instantiate returns a new copy, for example of a
            // ScriptableObject.
            if (src == null) return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component from && !(from is Transform)) Serialization.Copy(from, (Component)pair.Value, map);
            copy.transform.SetParent(parent);
            Engine.AwakeTree(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject g = new GameObject(src.name);
            if (!src.activeSelf) g.SetActive(false);
            g.autoFilled = src.autoFilled;
            map[src] = g;
            Transform st = src.transform, gt = g.transform;
            map[st] = gt;
            gt.localPosition = st.localPosition;
            gt.localScale = st.localScale;
            gt.localRotation = st.localRotation;
            ((RectTransform)gt).sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in st.children)
                CloneTree(child.gameObject, map).transform.SetParent(gt);
            return g;
        }
    }

    /// <summary>What the inspector and serialization give: serialized fields copied by Instantiate, and defaults when a component is added.</summary>
    static class Serialization
    {
        static readonly Assembly engine = typeof(Object).Assembly;

        static IEnumerable<FieldInfo> Fields(Type type, bool serializedOnly)
        {
            for (Type t = type; t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!serializedOnly || t.Assembly == engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly))
                        yield return f;
            yield return typeof(Behaviour).GetField("enabled");
        }

        public static void Copy(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Only Behaviour components get their fields copied, so other non-Transform components
            // in the copy keep their constructor defaults, unlike Unity, which copies the
            // serialized state of every component.
            if (!(from is Behaviour)) return;
            foreach (FieldInfo f in Fields(from.GetType(), true))
                f.SetValue(to, Remap(f.GetValue(from), map));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in list) n.Add(Remap(e, map));
                return n;
            }
            return v;
        }

        /// <summary>A scene has no null serialized GameObjects, arrays, lists or strings: each null one gets a child named after the field, or an empty value.</summary>
        public static void FillDefaults(Component c)
        {
            if (c.GetType().Assembly == engine) return;
            foreach (FieldInfo f in Fields(c.GetType(), true))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(c);
                // A null GameObject field, or a null field of an engine component type, is filled
                // with a newly created child object named after the field, unlike Unity, which
                // leaves an unassigned reference null.
                if (ft == typeof(GameObject) && v == null) f.SetValue(c, Child(c, f.Name));
                else if (typeof(Component).IsAssignableFrom(ft) && ft.Assembly == engine && v == null) f.SetValue(c, Child(c, f.Name).AddComponent(ft));
                else if (ft == typeof(string) && v == null) f.SetValue(c, "");
                else if (ft.IsArray && v == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft == typeof(GameObject[]))
                {
                    GameObject[] arr = (GameObject[])v;
                    for (int i = 0; i < arr.Length; i++) if (arr[i] is null) arr[i] = Child(c, f.Name + "[" + i + "]");
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && v == null) f.SetValue(c, Activator.CreateInstance(ft));
            }
        }

        static GameObject Child(Component c, string name) => Engine.Placeholder(c.transform, name);
    }
}
