/*
 * A locale option backed by Unity Localization. Entries are keyed by locale asset name and loaded
 * once from _settings. The applied value is the selected locale, and applying one sets
 * LocalizationSettings.SelectedLocale. TryGetSystemLocale asks the startup selectors in order, and
 * OptionDropdownLocalLabelProvider uses it to place and label the system entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace Rentetor.Tools.Options
{
    internal class OptionLocaleSelector : OptionDropdownSelector<Locale>
    {
        [SerializeField] private LocalizationSettings _settings;

        private Dictionary<string, Locale> _locales;
        /// <summary>
        /// Built once from _settings; two locales with the same asset name throw on Add.
        /// </summary>
        public Dictionary<string, Locale> Locales
        {
            get
            {
                if (_locales is null)
                {
                    _locales = new Dictionary<string, Locale>();
                    foreach (Locale loc in _settings.GetAvailableLocales().Locales)
                    {
                        _locales.Add(loc.name, loc);
                    }
                }
                return _locales;
            }
        }

        public override string GetAppliedValue()
        {
            Locale current = LocalizationSettings.SelectedLocale;
            return GetString(current);
        }

        public override bool TryGetValue(string input, out Locale output)
        {
            // An id that is not found, including the empty default, falls back to the startup
            // locale, so an empty saved value follows the system.
            return Locales.TryGetValue(input, out output) || TryGetSystemLocale(out output);
        }

        public override string GetString(Locale value)
        {
            return value.name;
        }

        public override void ApplyValue(Locale value)
        {
            LocalizationSettings.SelectedLocale = value;
        }

        public override string GetDefaultValue()
        {
            // The empty string stands for "system locale" and is resolved by TryGetValue's
            // fallback.
            return string.Empty;
        }

        /// <summary>
        /// The first startup selector that returns a locale wins, in the configured order; if none
        /// does, locale is null and the result is false.
        /// </summary>
        public bool TryGetSystemLocale(out Locale locale)
        {
            locale = null;
            ILocalesProvider provider = LocalizationSettings.AvailableLocales;
            foreach (IStartupLocaleSelector selector in LocalizationSettings.StartupLocaleSelectors)
            {
                locale = selector.GetStartupLocale(provider);
                if (locale.IsNotNull()) { break; }
            }
            return locale.IsNotNull();
        }

        private bool TryGetLocale(LocaleIdentifier identifier, out Locale locale)
        {
            // Lookup order: an empty code goes to the system locale, then an exact match, then the
            // provider's fallback chain, and finally the system locale. A provider that is not a
            // LocalesProvider ends the search after the exact match.
            if (identifier.Code.IsNullOrEmpty() && TryGetSystemLocale(out locale)) { return true; }
            ILocalesProvider provider = LocalizationSettings.AvailableLocales;
            locale = provider.GetLocale(identifier);
            if(locale.IsNotNull()) { return true; }
            if(provider is not LocalesProvider localesProvider) { return false; }
            locale = localesProvider.FindFallbackLocale(identifier);
            if (locale.IsNotNull()) { return true; }
            return TryGetSystemLocale(out locale);
        }
    }
}
