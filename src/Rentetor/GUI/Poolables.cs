using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rentetor.Tools.GUI
{
    /// <summary>
    /// A selectable entry taken from a pool and given back with <see cref="Free"/>.
    /// </summary>
    public abstract class PoolableSelectable
    {
        public abstract void Free();
    }

    /// <summary>
    /// Wraps one <typeparamref name="TData"/> item; instances are shared through a pool per type.
    /// </summary>
    public abstract class PoolableSelectable<TData, TSelf> : PoolableSelectable
        where TSelf : PoolableSelectable<TData, TSelf>, new()
    {
        private static readonly Stack<TSelf> _pool = new Stack<TSelf>();

        public TData Item { get; private set; }

        public virtual string DisplayName => Item is IUniqueId uniqueId ? uniqueId.UniqueId : Item?.ToString();

        public static TSelf Get(TData item)
        {
            TSelf selectable = _pool.Count > 0 ? _pool.Pop() : new TSelf();
            selectable.Item = item;
            return selectable;
        }

        public override void Free()
        {
            Item = default;
            _pool.Push((TSelf)this);
        }
    }

    public static class PoolableSelectableExtensions
    {
        public static void FreeAndClear<T>(this List<T> selectables) where T : PoolableSelectable
        {
            foreach (T selectable in selectables)
                selectable?.Free();
            selectables.Clear();
        }
    }

    /// <summary>
    /// A pooled object placed in a list, such as a separator.
    /// </summary>
    public class PoolableTransform : MonoBehaviour { }

    [Serializable]
    public class TransformPooler : BehaviourPooler<PoolableTransform>
    {
        public TransformPooler(int initialCount) : base(initialCount) { }
    }
}
