/*
 * SelectableUIBridge specialised to option sheets, references, elements and UI, with only a
 * component menu entry added.
 */
using Rentetor.Tools.GUI;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [AddComponentMenu("Rentetor/Options/OptionBridge")]
    class OptionBridge : SelectableUIBridge<OptionSheet, OptionReference, OptionUiElement, OptionUI>
    {
    }
}
