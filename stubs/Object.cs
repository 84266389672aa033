// Stands in for Unity's object model: Object (with its fake null), GameObject, Component, Transform,
// RectTransform, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        static bool Dead(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && Dead(this);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        /// <summary>
        /// Gives the short type name, e.g. "Cube (GameObject)", where Unity gives the namespaced
        /// one, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        /// <summary>Takes effect at the end of the frame, or after t seconds; refused in edit mode, as in Unity,
        /// where only DestroyImmediate works.</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (Application.isPlaying) Engine.ScheduleDestroy(obj, t);
            else Debug.LogError("Destroy may not be called from edit mode! Use DestroyImmediate instead.");
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        /// <summary>
        /// Marks the root of whatever hierarchy the object is in, while Unity only warns and leaves
        /// the object alone when its GameObject is not a root.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }
        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal bool m_Active = true, dontDestroy, isAsset;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Register(this);
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (var t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            bool was = activeInHierarchy;
            m_Active = value;
            if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            if (c is Transform t) transform = t; else components.Add(c);
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && transform is not RectTransform)
            {
                var old = transform; var rt = new RectTransform();
                Attach(rt);
                rt.CopyFrom(old);
                return rt;
            }
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal IEnumerable<Component> AllComponents() => components.Prepend(transform);
        public Component GetComponent(Type type) => AllComponents().FirstOrDefault(type.IsInstanceOfType);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T found) return found;
            return default;
        }
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Subtree(this, !includeInactive).SelectMany(g => g.AllComponents()).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;
        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new();
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Transform parent { get => m_Parent; set => SetParent(value); }
        public Transform root => m_Parent == null ? this : m_Parent.root;
        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        internal virtual void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition; m_LocalScale = other.m_LocalScale;
            m_Parent = other.m_Parent;
            if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(other)] = this;
            foreach (var c in other.children) { children.Add(c); c.m_Parent = this; }
        }

        /// <summary>World positions are not modelled, so the local values stay either way.</summary>
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == m_Parent) return;
            bool was = gameObject.activeInHierarchy;
            m_Parent?.children.Remove(this);
            m_Parent = p;
            p?.children.Add(this);
            if (was != gameObject.activeInHierarchy) Engine.ActiveChanged(gameObject, !was);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(Mathf.Clamp(index, 0, m_Parent.children.Count), this);
        }
        public void DetachChildren()
        {
            foreach (var c in children.ToList()) c.SetParent(null);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>Walks the children by index, as Unity does, so removing a child while walking skips the next one.</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);

        /// <summary>Shares x and y with localPosition: anchors sit at the parent's centre.</summary>
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Rect rect => new Rect(-m_SizeDelta.x / 2, -m_SizeDelta.y / 2, m_SizeDelta.x, m_SizeDelta.y);
        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r) m_SizeDelta = r.m_SizeDelta;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal bool awoken, started, enableCalled;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled != value) { m_Enabled = value; Engine.EnabledChanged(this); } }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        /// <summary>
        /// Routines are matched by the routine alone, with no check that they run on this
        /// behaviour, while Unity's StopCoroutine only stops coroutines started on the behaviour it
        /// is called on.
        /// </summary>
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(r => r.root == routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(r => r.handle == routine);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.Call(so, "Awake");
            Engine.Call(so, "OnEnable");
            return so;
        }
    }
}
