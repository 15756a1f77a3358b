// Stands in for Unity's Localization package, namespace UnityEngine.Localization.Pseudo:
// a locale whose tables hold the pseudo-localized texts (no transformation is done here).
namespace UnityEngine.Localization.Pseudo
{
    public class PseudoLocale : Locale { }
}
