// Stand-in for Unity's player loop: the messages it sends to scripts (found by name, whatever
// their access, as Unity finds them) and its coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly ConcurrentDictionary<(Type, string), MethodInfo> s_Methods =
            new ConcurrentDictionary<(Type, string), MethodInfo>();
        internal static readonly List<UIBehaviour> s_UI = new List<UIBehaviour>();
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();

        // Calls the most-derived parameterless declaration of that name, if any.
        internal static void Send(object target, string message)
        {
            MethodInfo method = s_Methods.GetOrAdd((target.GetType(), message), key => Find(key.Item1, key.Item2));
            // An exception thrown by the message goes on to whoever called Send here. Unity
            // instead catches an exception from a script message, logs it and carries on.
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        private static MethodInfo Find(Type type, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method != null) return method;
            }
            return null;
        }

        // For a component whose GameObject is active in hierarchy: Awake once, then OnEnable.
        internal static void Wake(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_EnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_EnableCalled = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            Send(b, "OnDisable");
        }

        // After a change of activeSelf or parent: sends what the change of activeInHierarchy asks.
        internal static void Changed(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.m_Destroyed) Wake(c);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.activeInHierarchy) Activate(child.m_GameObject);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) CoroutineRunner.StopAll(mb);
                if (c is Behaviour b) Disable(b);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
            }
        }
    }

    // Handle to a running coroutine.
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_Resumed = int.MinValue;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }
    }

    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (owner == null || owner.m_GameObject is null || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner?.name}' is inactive!", owner);
                return null;
            }
            var c = new Coroutine(owner, routine);
            s_Running.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && ReferenceEquals(c.m_Owner, owner)) Drop(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner)) Drop(c);
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine c in s_Running) c.m_Done = true;
            s_Running.Clear();
        }

        private static void Drop(Coroutine c)
        {
            c.m_Done = true;
            s_Running.Remove(c);
        }

        // One frame: each coroutine running before the step goes on once.
        internal static void Step()
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done || c.m_Resumed == Time.frameCount) continue;
                Resume(c);
            }
        }

        private static void Resume(Coroutine c)
        {
            if (c.m_Owner == null || !c.m_Owner.m_GameObject.activeInHierarchy)
            {
                Drop(c);
                return;
            }
            c.m_Resumed = Time.frameCount;
            Advance(c);
        }

        // Runs up to the next wait. A yielded IEnumerator runs nested at once; its parent goes on
        // as soon as it ends. Anything else waits one frame.
        private static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                // An exception from the routine stops the coroutine and is rethrown to the caller
                // of Start or Step. Unity logs such an exception and stops the coroutine without
                // passing it on.
                try { more = top.MoveNext(); }
                catch { Drop(c); throw; }
                if (c.m_Done) return;
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        Drop(c);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                // WaitForSeconds, WaitUntil, WaitForEndOfFrame and a yielded Coroutine all mean
                // just one frame here. Unity holds the coroutine for the time or condition they
                // name, or until that Coroutine ends.
                return;
            }
        }
    }
}
