using UnityEngine;

namespace Rentetor.Tools
{
    /// <summary>
    /// Null checks that also treat a destroyed Unity object as null.
    /// </summary>
    public static class ObjectExtensions
    {
        public static bool IsNull(this object obj) => obj == null || (obj is Object unityObject && unityObject == null);

        public static bool IsNotNull(this object obj) => !obj.IsNull();

        /// <summary>
        /// Null for a destroyed object, so that ?. can follow.
        /// </summary>
        public static T Safe<T>(this T obj) where T : class => obj.IsNull() ? null : obj;

        public static void SafeDestroyGO(this Component component)
        {
            if (component.IsNotNull())
                Object.Destroy(component.gameObject);
        }

        public static void SafeSetParent(this Transform transform, Transform parent)
        {
            if (transform.IsNotNull())
                transform.SetParent(parent, false);
        }

        /// <summary>
        /// Puts the transform back at its parent's origin with a unit scale.
        /// </summary>
        public static void ResetLocalRect(this Transform transform)
        {
            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Marks an asset to be saved by the editor; a built game has nothing to mark.
        /// </summary>
        public static void RentetorSetDirty(this Object obj)
        {
#if UNITY_EDITOR
            UnityEditor.EditorUtility.SetDirty(obj);
#endif
        }

        public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsNullOrWhitespace(this string value) => string.IsNullOrWhiteSpace(value);
    }
}
