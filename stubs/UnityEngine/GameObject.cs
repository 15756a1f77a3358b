// Stand-in for Unity's GameObject, Component, Transform, Behaviour and MonoBehaviour: the scene
// graph, activation, and the Awake/OnEnable/OnDisable/OnDestroy messages as Unity sends them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Dying;

        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Lifecycle.s_GameObjects.Add(this);
        }

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = transform; t is not null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_Dying) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            // Unity throws MissingReferenceException when a destroyed GameObject is used, while
            // this stub silently ignores SetActive on one.
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Lifecycle.Changed(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (m_Destroyed) throw new InvalidOperationException($"The GameObject '{name}' has been destroyed.");
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException($"Cannot add a component of type {type}.");
            if (type == typeof(Transform)) return transform;
            var c = (Component)Serial.Create(type);
            Attach(c);
            if (activeInHierarchy) Lifecycle.Wake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components)
            {
                if (c is T t && !c.m_Destroyed) found.Add(t);
            }
            foreach (Transform child in go.transform.m_Children) Collect(child.m_GameObject, includeInactive, found);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is EventSystems.UIBehaviour ui) Lifecycle.s_UI.Add(ui);
        }

        internal void DestroySelf()
        {
            if (m_Dying) return;
            bool was = activeInHierarchy;
            m_Dying = true;
            if (was) Lifecycle.Deactivate(this);
            transform.Unlink();
            DestroyTree(this);
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is Transform)) c.Finish();
            }
            go.transform.Finish();
            go.m_Components.Clear();
            go.m_Destroyed = true;
            Lifecycle.s_GameObjects.Remove(go);
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;

        internal override string GetName() => m_GameObject is null ? base.GetName() : m_GameObject.name;
        internal override void SetName(string value)
        {
            if (m_GameObject is null) base.SetName(value);
            else m_GameObject.name = value;
        }

        public T GetComponent<T>() => m_GameObject is null ? default : m_GameObject.GetComponent<T>();

        internal void DestroyComponent()
        {
            Finish();
            m_GameObject?.m_Components.Remove(this);
        }

        // OnDisable if it was enabled, coroutines dropped, OnDestroy if it ever woke.
        internal void Finish()
        {
            if (this is Behaviour b) Lifecycle.Disable(b);
            if (this is MonoBehaviour mb) CoroutineRunner.StopAll(mb);
            if (m_Awoken)
            {
                m_Awoken = false;
                Lifecycle.Send(this, "OnDestroy");
            }
            if (this is EventSystems.UIBehaviour ui) Lifecycle.s_UI.Remove(ui);
            m_Destroyed = true;
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => m_Parent;
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        // There is no world space here, so worldPositionStays keeps the local values either way.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == null) parent = null;
            if (ReferenceEquals(parent, m_Parent)) return;
            for (Transform t = parent; t is not null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this)) throw new InvalidOperationException("A transform cannot be parented under itself.");
            }
            bool was = m_GameObject.activeInHierarchy;
            Unlink();
            if (parent is not null) Link(parent);
            Lifecycle.Changed(m_GameObject, was);
        }

        internal void Link(Transform parent)
        {
            m_Parent = parent;
            parent.m_Children.Add(this);
        }

        internal void Unlink()
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = null;
        }

        private List<Transform> Siblings => m_Parent?.m_Children;

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetSiblingIndex(int index)
        {
            List<Transform> siblings = Siblings;
            // A root transform keeps its place in this stub, while Unity reorders it among the
            // scene's root objects.
            if (siblings == null) return;
            siblings.Remove(this);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), this);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_EnableCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || m_GameObject is null || !m_GameObject.activeInHierarchy) return;
                if (value) Lifecycle.Wake(this);
                else Lifecycle.Disable(this);
            }
        }

        // True between OnEnable and OnDisable, as in Unity (false during Awake).
        public bool isActiveAndEnabled => m_EnableCalled && !m_Destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => CoroutineRunner.Start(this, routine);
        public void StopCoroutine(Coroutine routine) => CoroutineRunner.Stop(this, routine);
    }
}
