/*
 * Builds the entries and labels for a locale dropdown whose selector is an OptionLocaleSelector.
 * TryFillOptions lists the system (startup) locale first, keyed by its asset name, and then every
 * other locale from the selector. Locales with HideLocaleInOption metadata are skipped, and so are
 * ShowInDebugOnly locales unless debug is allowed and active. TryComputeLabel picks a pseudo or
 * system format for an entry, and ComputeDisplayName copies that format into the caller's handler
 * along with a smart variable holding the locale's native name. Those variables are cached per
 * locale in _nativeNames, and the returned fallback is the culture's title-cased native name.
 */
using Rentetor.Tools.IMGUI;
using Rentetor.Tools.Localization;
using Rentetor.Tools.Values;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Pseudo;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace Rentetor.Tools.Options
{
    [CreateAssetMenu(fileName = "OptionDropdownLocalLabelProvider.provider.asset", menuName = "Rentetor/Options/OptionDropdownLocalLabelProvider")]
    internal class OptionDropdownLocalLabelProvider : OptionData, IOptionDropdownLabelProvider, IOptionDropdownProvider
    {
        /// <summary>
        /// Stands in for the system entry's key when no startup locale is found, so in that case
        /// only a locale literally named this is skipped by the loop.
        /// </summary>
        public const string SYSTEM_ID = "SYSTEM";

        [SerializeField] private BoolValueRef _allowDebug;
        [SerializeField] private LocalizeVariableDescription _variableDescription;
        [SerializeField] private LocalizedStringHandler _systemFormat;
        [SerializeField] private LocalizedStringHandler _pseudoFormat;
        [SerializeField] private LocalizedStringHandler _localeNativeName;

        /// <summary>
        /// Per-locale native-name variables, created lazily by TryGetLocaleNativeVariable and kept
        /// for the asset's lifetime.
        /// </summary>
        private Dictionary<Locale, IVariable> _nativeNames;

        public bool TryFillOptions(SOptionDropdownData baseData, ICollection<SOptionDropdownData> options)
        {
            // Other selectors get no entries, but the method still returns true, so the caller's
            // collection is left unchanged.
            if (baseData.Selector is not OptionLocaleSelector selector) { return true;  }
            // Debug-only locales are listed only when the referenced flag and the admin debug mode
            // are both on.
            bool debug = _allowDebug && BaseAdminInterface.ActiveDebug;
            string system = SYSTEM_ID;
            if (selector.TryGetSystemLocale(out Locale locale))
            {
                // Taking the system locale's name means the loop below skips it, even when it was
                // hidden here, so it is never listed twice.
                system = locale.name;
                if (!locale.Metadata.HasMetadata<HideLocaleInOption>())
                {
                    if (debug || !locale.Metadata.HasMetadata<ShowInDebugOnly>())
                    {
                        options.Add(baseData.CreateNewId(system));
                    }
                }
            }
            foreach (KeyValuePair<string, Locale> keyValue in selector.Locales)
            {
                Locale current = keyValue.Value;
                if(keyValue.Key == system) { continue; }
                // Same debug rule as for the system locale: a ShowInDebugOnly locale is kept only
                // in debug.
                if(!(debug || !current.Metadata.HasMetadata<ShowInDebugOnly>())) { continue; }
                if (current.Metadata.HasMetadata<HideLocaleInOption>()) { continue; }
                options.Add(baseData.CreateNewId(keyValue.Key));
            }
            return true;
        }

        public bool TryComputeLabel(SOptionDropdownData data, ref LocalizedStringHandler handler, out string fallback)
        {
            // The raw id stays the fallback when the selector is not a locale selector.
            fallback = data.UniqueId;
            if (data.Selector is not OptionLocaleSelector selector) { return false; }
            LocalizedStringHandler format = null;
            // An id with no matching locale leaves locale null, so ComputeDisplayName uses the
            // native-name format with a null override and returns an empty fallback.
            if (selector.Locales.TryGetValue(data.UniqueId, out Locale locale))
            {
                if (locale is PseudoLocale)
                {
                    format = _pseudoFormat;
                }
                // This runs after the pseudo test, so a pseudo locale that is also the system
                // locale gets the system format.
                if (selector.TryGetSystemLocale(out Locale system) && system == locale)
                {
                    format = _systemFormat;
                }
            }
            fallback = ComputeDisplayName(format, ref handler, locale);
            return handler != null && !handler.IsEmpty;
        }

        /// <summary>
        /// Prefers the parent culture when it has a name, so a regional locale such as fr-CA shows
        /// its language's native name, for example "français" title-cased to "Français". Top-level
        /// cultures keep their own name because their parent is the invariant culture, whose name
        /// is empty.
        /// </summary>
        private string GetLocaleName(Locale locale)
        {
            if (locale.IsNull()) { return string.Empty; }
            CultureInfo cultureInfo = locale.Identifier.CultureInfo;
            // Without culture info, the locale's own LocaleName is shown unchanged.
            if (cultureInfo is null) { return locale.LocaleName; }
            CultureInfo parent = cultureInfo.Parent;
            if (!(parent is null) && !parent.Name.IsNullOrWhitespace())
            {
                cultureInfo = parent;
            }
            string name = cultureInfo.NativeName;
            name = cultureInfo.TextInfo.ToTitleCase(name);
            return name;
        }

        /// <summary>
        /// When no format is given or the format is empty, the handler is pointed at the locale
        /// itself and uses _localeNativeName, so each entry reads in its own language. A configured
        /// smart key then receives the cached native-name variable. The format reference is copied
        /// into the handler last, and the plain culture name is returned as the fallback.
        /// </summary>
        private string ComputeDisplayName(LocalizedStringHandler source, ref LocalizedStringHandler handler, Locale locale)
        {
            string key = _variableDescription.Safe()?.SmartKey;
            string name = GetLocaleName(locale);

            if (source?.IsEmpty ?? true)
            {
                handler.OverrideLocale = locale;
                source = _localeNativeName;
            }

            if (!key.IsNullOrEmpty() && locale.IsNotNull())
            {
                if (TryGetLocaleNativeVariable(locale, out IVariable variable))
                {
                    handler[key] = variable;
                }
            }

            source.CopyReferenceTo(handler);
            return name;
        }

        /// <summary>
        /// Shows a plain string. With no usable format, or with no variable key, only the name is
        /// returned and the handler is left untouched. Otherwise the name is stored as a string
        /// variable before the format is copied in.
        /// </summary>
        private string ComputeDisplayName(LocalizedStringHandler source, ref LocalizedStringHandler handler, string localName)
        {
            if (source?.IsEmpty ?? true) { return localName; }
            string key = _variableDescription.Safe()?.SmartKey;
            if (key.IsNullOrEmpty()) { return localName; }
            handler.SetOrCreateVariable<string, StringVariable>(key, localName);
            source.CopyReferenceTo(handler);
            return localName;
        }

        /// <summary>
        /// Returns the cached variable when there is one. Otherwise it builds and caches either a
        /// fixed string from GetLocaleName, when no native-name entry is configured, or a
        /// LocalizedString on that entry. The method returns true on every path.
        /// </summary>
        private bool TryGetLocaleNativeVariable(Locale locale, out IVariable variable)
        {
            if (_nativeNames is not null && _nativeNames.TryGetValue(locale, out variable)) { return true; }
            _nativeNames ??= new Dictionary<Locale, IVariable>();
            if (_localeNativeName is null || _localeNativeName.IsEmpty)
            {
                _nativeNames[locale] = variable = new StringVariable() { Value = GetLocaleName(locale) };
                return true;
            }


            LocalizedString localizedString = new LocalizedString(_localeNativeName.GetTableReference(), _localeNativeName.GetEntryReference());
            // Pinning the locale makes the variable resolve in that locale whatever the selected
            // locale is, so each entry keeps its own native name.
            localizedString.LocaleOverride = locale;
            _nativeNames[locale] = variable = localizedString;
            return true;
        }
    }
}
