/*
 * UIControllerItem specialised to option sheets, references, UI elements and UI, with only a
 * component menu entry added.
 */
using Rentetor.Tools.GUI;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [AddComponentMenu("Rentetor/Options/OptionControllerItem")]
    public class OptionControllerItem : UIControllerItem<OptionSheet, OptionReference, OptionUiElement, OptionUI>
    {
    }
}
