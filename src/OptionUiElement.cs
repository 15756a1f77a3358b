/*
 * Base for option views; subclasses override SetUp to show a sheet.
 */
using Rentetor.Tools.GUI;
using UnityEngine;
namespace Rentetor.Tools.Options
{
    [AddComponentMenu("Rentetor/Options/OptionUiElement")]
    public abstract class OptionUiElement : SelectableUiElement<OptionSheet> { }
}
