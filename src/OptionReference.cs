/*
 * Reference asset pointing at an OptionSheet.
 */
using Rentetor.Tools.References;
using UnityEngine;

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionSheet.reference.asset", menuName = "Rentetor/Options/OptionReference")]
    public class OptionReference : Reference<OptionSheet>
    {
    }
}
