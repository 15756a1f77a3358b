namespace Rentetor
{
    /// <summary>
    /// An object found in lists by a stable string id.
    /// </summary>
    public interface IUniqueId
    {
        string UniqueId { get; }
    }

    /// <summary>
    /// State that can be reset, written to and read back from a json string.
    /// </summary>
    public interface ISaveable
    {
        void Clear();
        string Serialize();
        void Deserialize(string json);
    }

    /// <summary>
    /// An instance handed out by a pooler: Prepare runs when it is taken, ResetElement when it is given back.
    /// </summary>
    public interface IPoolable
    {
        void Prepare();
        void ResetElement();
    }

    /// <summary>
    /// Notifies its listeners that it was updated.
    /// </summary>
    public interface IUpdateable
    {
        void CallUpdateCallback();
    }

    public interface IUpdateable<T>
    {
        void RegisterUpdateCallback(T callback, bool toggle);
    }

    /// <summary>
    /// An updateable whose notification goes through <see cref="UpdateableExtensions.TryCallUpdateCallbackOrDelay{T}(T)"/>.
    /// </summary>
    public interface ILockableUpdateable
    {
        void CallUpdateCallback();
    }

    public static class UpdateableExtensions
    {
        /// <summary>
        /// Calls the update callback of <paramref name="updateable"/>; false when there is none.
        /// </summary>
        public static bool TryCallUpdateCallbackOrDelay<T>(this T updateable) where T : ILockableUpdateable
        {
            if (Rentetor.Tools.ObjectExtensions.IsNull(updateable))
                return false;

            updateable.CallUpdateCallback();
            return true;
        }
    }
}
