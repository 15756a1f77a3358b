// Stand-in for Odin Inspector's Sirenix.OdinInspector.ValueDropdownItem<T>: one entry (label and
// value) of an inspector dropdown.
namespace Sirenix.OdinInspector
{
    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;

        public ValueDropdownItem(string text, T value)
        {
            Text = text;
            Value = value;
        }
    }
}
