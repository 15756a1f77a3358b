/*
 * Abstract option selector with a string value, the base for dropdown selectors.
 */
namespace Rentetor.Tools.Options
{
    internal abstract class OptionDropdownSelector : OptionSelector<string>
    {
    }
}
