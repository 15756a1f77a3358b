// Stand-in for Unity's UnityEngine.Object and ScriptableObject: names, the "fake null" of
// destroyed objects, Destroy, Instantiate (Unity's copy of a hierarchy and its serialized fields)
// and CreateInstance.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        private string m_Name = "";
        internal bool m_Destroyed;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value;

        private static bool IsDead(Object o) => o is null || o.m_Destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aDead = IsDead(a), bDead = IsDead(b);
            return aDead || bDead ? aDead && bDead : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Identity, except that a destroyed object equals null; matches the identity hash.
        public override bool Equals(object other) => other is null ? m_Destroyed : ReferenceEquals(this, other);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => m_Destroyed ? "null" : $"{name} ({GetType().FullName})";

        // Destroys at once (Unity waits for the frame's end): OnDisable, then OnDestroy.
        public static void Destroy(Object obj)
        {
            if (IsDead(obj)) return;
            switch (obj)
            {
                case GameObject go: go.DestroySelf(); break;
                case Transform t: Debug.LogError("Destroying the transform component is not allowed.", t); break;
                case Component c: c.DestroyComponent(); break;
                case ScriptableObject so: so.DestroyAsset(); break;
                default: obj.m_Destroyed = true; break;
            }
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject asset) return (T)(Object)asset.CloneAsset();
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Only a GameObject, a component or a ScriptableObject can be copied here. Unity's
            // Instantiate also copies other objects, such as materials or meshes.
            if (source is null) throw new NotSupportedException($"Cannot instantiate {original.GetType()}.");

            // Fresh objects first (field initializers run), then the serialized fields, with
            // references into the copied hierarchy pointed at the copies.
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform)) Serial.CopyFields(c, pair.Value, c.GetType(), map);
            }
            if (!IsDead(parent)) copy.transform.Link(parent);
            if (copy.activeInHierarchy) Lifecycle.Activate(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { m_ActiveSelf = source.m_ActiveSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform) continue;
                var fresh = (Component)Serial.Create(c.GetType());
                if (c is Behaviour b) ((Behaviour)fresh).m_Enabled = b.m_Enabled;
                copy.Attach(fresh);
                map[c] = fresh;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                CopyTree(child.gameObject, map).transform.Link(copy.transform);
            }
            return copy;
        }
    }

    public class ScriptableObject : Object
    {
        internal bool m_EnableCalled;

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException($"Cannot create a ScriptableObject of type {type}.");
            var asset = (ScriptableObject)Serial.Create(type);
            asset.Load();
            return asset;
        }

        private void Load()
        {
            Lifecycle.Send(this, "Awake");
            if (m_Destroyed) return;
            m_EnableCalled = true;
            Lifecycle.Send(this, "OnEnable");
        }

        internal ScriptableObject CloneAsset()
        {
            var copy = (ScriptableObject)Serial.Create(GetType());
            Serial.CopyFields(this, copy, GetType(), null);
            copy.name = name + "(Clone)";
            copy.Load();
            return copy;
        }

        internal void DestroyAsset()
        {
            if (m_EnableCalled)
            {
                m_EnableCalled = false;
                Lifecycle.Send(this, "OnDisable");
            }
            Lifecycle.Send(this, "OnDestroy");
            m_Destroyed = true;
        }
    }
}
