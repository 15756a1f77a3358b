namespace Rentetor.Tools.Tables
{
    /// <summary>
    /// Turns an input, such as a stored id, into a value.
    /// </summary>
    public interface IValueProvider<TIn, TOut>
    {
        bool TryGetValue(TIn input, out TOut output);
    }
}
