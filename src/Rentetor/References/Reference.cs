/*
 * An asset holds one object and notifies its listeners only when that object is replaced by a
 * different instance; an extension sets it through an asset that may be missing or destroyed.
 */
using System;

namespace Rentetor.Tools.References
{
    /// <summary>
    /// An asset pointing at one object, that tells its listeners when it points elsewhere.
    /// </summary>
    public abstract class Reference<T> : RentetorScriptableObject where T : class
    {
        private T _object;
        private Action _onChanged;

        /// <summary>
        /// A destroyed Unity object reads as null here, though the field still holds it.
        /// </summary>
        public T GetObject() => _object.Safe();

        public void SetObject(T obj)
        {
            if (ReferenceEquals(_object, obj))
                return;

            _object = obj;
            _onChanged?.Invoke();
        }

        public void Listen(UnityEngine.Object listener, Action callback, bool toggle)
        {
            if (toggle)
                _onChanged += callback;
            else
                _onChanged -= callback;
        }
    }
}

namespace Rentetor.Tools
{
    using Rentetor.Tools.References;

    public static class ReferenceExtensions
    {
        public static void SafeSetObject<T>(this Reference<T> reference, T obj) where T : class => reference.Safe()?.SetObject(obj);
    }
}
