using System;
using System.Collections.Generic;

namespace Rentetor.Tools
{
    /// <summary>
    /// A list lent from a shared pool; disposing it clears the list and gives it back.
    /// </summary>
    public sealed class PoolableList<T> : IDisposable
    {
        private static readonly Stack<PoolableList<T>> _pool = new Stack<PoolableList<T>>();
        private readonly List<T> _list = new List<T>();

        public static PoolableList<T> Pool(out List<T> list)
        {
            PoolableList<T> pooled = _pool.Count > 0 ? _pool.Pop() : new PoolableList<T>();
            list = pooled._list;
            return pooled;
        }

        public void Dispose()
        {
            _list.Clear();
            _pool.Push(this);
        }
    }

    /// <summary>
    /// A hash set lent from a shared pool; disposing it clears the set and gives it back.
    /// </summary>
    public sealed class PoolableHashSet<T> : IDisposable
    {
        private static readonly Stack<PoolableHashSet<T>> _pool = new Stack<PoolableHashSet<T>>();
        private readonly HashSet<T> _set = new HashSet<T>();

        public static PoolableHashSet<T> Pool(ref HashSet<T> set)
        {
            PoolableHashSet<T> pooled = _pool.Count > 0 ? _pool.Pop() : new PoolableHashSet<T>();
            set = pooled._set;
            return pooled;
        }

        public void Dispose()
        {
            _set.Clear();
            _pool.Push(this);
        }
    }
}
