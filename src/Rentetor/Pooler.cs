using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    /// Hands out instances and takes them back.
    /// </summary>
    public abstract class Pooler<T>
    {
        public abstract T Get();
        public abstract void Free(T item);
    }

    /// <summary>
    /// Pools the clones of a prefab component: freed ones are reset through <see cref="IPoolable"/>,
    /// made inactive and handed out again before any new clone is made.
    /// </summary>
    [Serializable]
    public class BehaviourPooler<T> : Pooler<T> where T : Component
    {
        [SerializeField] private T _prefab = null;

        private Stack<T> _free;

        public BehaviourPooler(int initialCount)
        {
            _free = new Stack<T>(initialCount);
        }

        public T Prefab => _prefab;

        public override T Get()
        {
            _free ??= new Stack<T>();
            T item = null;
            // Skips clones destroyed while they waited in the pool.
            while (item.IsNull() && _free.Count > 0)
                item = _free.Pop();

            if (item.IsNull())
                item = UnityEngine.Object.Instantiate(_prefab);

            item.gameObject.SetActive(true);
            (item as IPoolable)?.Prepare();
            return item;
        }

        public override void Free(T item)
        {
            if (item.IsNull())
                return;

            (item as IPoolable)?.ResetElement();
            item.gameObject.SetActive(false);
            _free ??= new Stack<T>();
            _free.Push(item);
        }
    }
}
