// Stand-in for UnityEngine's scene graph: Object, GameObject, Component, Transform, RectTransform, Behaviour, SerializeField.
// Objects live in one scene list; prefabs made by the start are assets (outside the scene) until instantiated.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        string objName = "";
        internal bool destroyed;
        public virtual string name { get => objName; set => objName = value ?? ""; }

        // Unity's "fake null": a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : (o == null && destroyed);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives the short type name, as "Cube (GameObject)", where Unity writes the full one,
        /// "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent);

        /// <summary>Acts at the end of the frame, as the engine does.</summary>
        public static void Destroy(Object obj) { if (!(obj is null)) Engine.pendingDestroy.Add(obj); }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool selfActive = true;
        internal bool isAsset;
        /// <summary>Made by the stand-in for a null serialized field: it carries the UI components looked up on it.</summary>
        internal bool autoFilled;

        public GameObject(string name)
        {
            this.name = name;
            // Each object here starts with a RectTransform, where Unity gives a plain Transform to
            // a GameObject made this way.
            components.Add(new RectTransform { go = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InScene => !destroyed && !transform.Root.gameObject.isAsset;

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            if (!value) Engine.StopCoroutinesInactive(this);
            else Engine.AwakeTree(this);
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T t) return t;
            if (autoFilled && typeof(Component).IsAssignableFrom(typeof(T)) && typeof(T).Assembly == typeof(GameObject).Assembly)
                return AddComponent(typeof(T)) as T;
            return null;
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Serialization.FillDefaults(c);
            if (c is MonoBehaviour mb && activeInHierarchy && InScene) Engine.Awake(mb);
            return c;
        }

        /// <summary>For the start: an asset object, outside the scene, that Instantiate copies.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject g = new GameObject(name);
            g.isAsset = true;
            return g;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() where T : class => go.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation;

        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        internal Transform Root => parentT == null ? this : parentT.Root;

        /// <summary>
        /// Only the parent links change and local values stay as they are, unlike Unity, whose
        /// SetParent keeps the world position by default.
        /// </summary>
        public void SetParent(Transform p)
        {
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub, so setting it calls no OnEnable or OnDisable, unlike Unity's
        /// enabled property.
        /// </summary>
        public bool enabled = true;
    }
}
