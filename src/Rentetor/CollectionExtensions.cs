/*
 * Extension helpers for collections: a null-or-empty test, a guarded add, first-match lookups by
 * unique id or by dictionary value, intersection tests, in-place resynchronizing and a pooled
 * copy. A second namespace holds the equality helpers that the value lookup uses, so that null
 * values compare without throwing.
 */
using System.Collections.Generic;
using Rentetor.Tools.Extensions;

namespace Rentetor.Tools
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A null collection counts as empty.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this ICollection<T> collection) => collection == null || collection.Count == 0;

        public static bool AddNotNullNoDuplicate<T>(this ICollection<T> collection, T item)
        {
            // Null items and items the collection already contains, by its own equality, are
            // rejected with false, so each item is added at most once.
            if (item.IsNull() || collection.Contains(item))
                return false;

            collection.Add(item);
            return true;
        }

        /// <summary>
        /// A null sequence or no match gives false with match set to default; null items are
        /// skipped, and the first match in enumeration order wins.
        /// </summary>
        public static bool TryGetMatchUniqueId<T>(this IEnumerable<T> items, string uniqueId, out T match) where T : IUniqueId
        {
            if (items != null)
            {
                foreach (T item in items)
                {
                    if (item.IsNotNull() && item.UniqueId == uniqueId)
                    {
                        match = item;
                        return true;
                    }
                }
            }
            match = default;
            return false;
        }

        /// <summary>
        /// A linear scan of every pair: with duplicate values, the key returned is the first one in
        /// the dictionary's enumeration order.
        /// </summary>
        public static bool TryGetKeyWithValue<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TValue value, out TKey key)
        {
            foreach (KeyValuePair<TKey, TValue> pair in dictionary)
            {
                if (pair.Value.SafeEquals(value))
                {
                    key = pair.Key;
                    return true;
                }
            }
            key = default;
            return false;
        }

        /// <summary>
        /// Stops at the first shared item; an empty items sequence gives false.
        /// </summary>
        public static bool AnyIntersectionWith<T>(this IEnumerable<T> items, ICollection<T> other)
        {
            foreach (T item in items)
            {
                if (other.Contains(item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps only the items that <paramref name="other"/> holds.
        /// </summary>
        public static void IntersectWith<T>(this List<T> list, ICollection<T> other) => list.RemoveAll(item => !other.Contains(item));

        /// <summary>
        /// Makes <paramref name="list"/> hold the items of <paramref name="source"/>, in its order.
        /// </summary>
        public static void Synchronize<T>(this List<T> list, IEnumerable<T> source)
        {
            list.Clear();
            list.AddRange(source);
        }

        /// <summary>
        /// Lends a pooled copy of <paramref name="list"/>.
        /// </summary>
        public static PoolableList<T> Pool<T>(this List<T> list, out List<T> copy)
        {
            // The copy is taken from the pool before it is filled, and it keeps the order of list.
            PoolableList<T> pool = PoolableList<T>.Pool(out copy);
            copy.AddRange(list);
            return pool;
        }
    }
}

namespace Rentetor.Tools.Extensions
{
    using System.Collections;

    public static class EqualityExtensions
    {
        /// <summary>
        /// Uses the default comparer, which handles nulls, so a null value never throws.
        /// </summary>
        public static bool SafeEquals<T>(this T value, T other) => EqualityComparer<T>.Default.Equals(value, other);

        /// <summary>
        /// Items of other types, and typed items that IsNotNull rejects, are skipped.
        /// </summary>
        public static bool TryGetFirstOfType<T>(this IEnumerable items, out T match)
        {
            foreach (object item in items)
            {
                if (item is T typed && typed.IsNotNull())
                {
                    match = typed;
                    return true;
                }
            }
            match = default;
            return false;
        }
    }
}
