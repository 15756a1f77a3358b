/*
 * Concrete selectable UI that ties option sheets, references and element views together.
 */
using Rentetor.Tools.GUI;
using UnityEngine;
namespace Rentetor.Tools.Options
{
    [AddComponentMenu("Rentetor/Options/OptionUI")]
    public class OptionUI : SelectableUI<OptionSheet, OptionReference, OptionUiElement> { }
}
