/*
 * Typed dropdown selector that converts between the stored string and T through the value-provider
 * methods, then applies typed values.
 */
namespace Rentetor.Tools.Options
{
    using Rentetor.Tools.Tables;

    internal abstract class OptionDropdownSelector<T> : OptionDropdownSelector, IValueProvider<string, T>
    {
        #region IValueProvider Implementation
        public abstract bool TryGetValue(string input, out T output);
        public abstract string GetString(T value);
        #endregion

        #region Apply
        public abstract void ApplyValue(T value);
        /// <summary>
        /// Converts the string to T and applies it; ApplyValue(T) runs even when TryGetValue
        /// returns false, with whatever output it left.
        /// </summary>
        protected sealed override void ApplyValue(string value)
        {
            TryGetValue(value, out T result);
            ApplyValue(result);
        }
        #endregion
    }
}
