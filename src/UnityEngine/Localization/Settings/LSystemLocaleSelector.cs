/*
 * Startup locale selector that picks the locale matching the system culture, falling back through
 * parent cultures and then to the application's system language. PostInitialization maps each
 * available locale's culture and its parents to that locale. GetStartupLocale then asks
 * FindLocaleOrFallback first with the system culture and then with the language. The lookup tries
 * an exact match, then that map, then each parent culture in turn.
 */
using System.Collections.Generic;
using System.Globalization;
using Rentetor.Tools;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization.Settings
{
    [System.Serializable]
    public class LSystemLocaleSelector : IStartupLocaleSelector, IInitialize
    {
        /// <summary>
        /// Culture to locale, including parent cultures; rebuilt by PostInitialization and not
        /// serialized.
        /// </summary>
        [System.NonSerialized] Dictionary<CultureInfo, Locale> _culturesLocale = new Dictionary<CultureInfo, Locale>();

        public void PostInitialization(LocalizationSettings settings)
        {
            ILocalesProvider locales = settings.GetAvailableLocales();
            if (locales == null)
                return;

            if(_culturesLocale == null)
                _culturesLocale = new Dictionary<CultureInfo, Locale>(16);
            else
                _culturesLocale.Clear();

            CultureInfo invariant = CultureInfo.InvariantCulture;
            foreach (Locale locale in locales.Locales)
            {
                // Pseudo locales are skipped, so they are never chosen as a fallback.
                if(locale == null || locale is Pseudo.PseudoLocale)
                    continue;

                // The walk stops at the invariant culture or at the first culture already mapped,
                // so earlier locales win. With en-US then en-GB, en-US maps en-US and en; en-GB
                // maps only en-GB, so en leads to en-US.
                for (CultureInfo culture = locale.Identifier.CultureInfo; !_culturesLocale.ContainsKey(culture) && culture != invariant; culture = culture.Parent)
                {
                    _culturesLocale[culture] = locale;
                }
            }
        }

        public Locale GetStartupLocale(ILocalesProvider availableLocales)
        {
            // Try the system locale first
            Locale found = null;

            // The CultureInfo is converted implicitly to a LocaleIdentifier.
            found = FindLocaleOrFallback(GetSystemCulture(), availableLocales);

            SystemLanguage application = GetApplicationSystemLanguage();
            // The application language is tried only when the system culture found nothing and the
            // language is known.
            if (found == null && application != SystemLanguage.Unknown)
                found = FindLocaleOrFallback(application, availableLocales);

            return found;
        }

        private Locale FindLocaleOrFallback(LocaleIdentifier localeIdentifier, ILocalesProvider availableLocales)
        {
            CultureInfo culture = localeIdentifier.CultureInfo;
            if (culture == null)
                return null;

            Locale locale = availableLocales.GetLocale(culture);
            if (locale.IsNotNull())
                return locale;

            // Covers a culture that is only a parent of available locales: asking for en with only
            // en-US available returns en-US.
            if (_culturesLocale.TryGetValue(culture, out locale))
            {
                if(locale != null)
                    UnityEngine.Debug.Log($"The Locale '{localeIdentifier}' is not available, however the parent locale '{locale.Identifier}' is available.");
                    
                return locale;
            }
            
            // Walks up the parents, trying an exact match and then the map at each level, and
            // stops before the invariant culture.
            culture = culture.Parent;

            while(culture != CultureInfo.InvariantCulture && locale == null)
            {
                locale = availableLocales.GetLocale(culture);
                if(locale.IsNotNull())
                {
                    UnityEngine.Debug.Log($"The Locale '{localeIdentifier}' is not available, however the parent locale '{locale.Identifier}' is available.");
                    return locale;
                }

                if(_culturesLocale.TryGetValue(culture, out locale))
                    return locale;
                
                culture = culture.Parent;
            }

            // Reaching the invariant culture without a match returns null.
            return locale;
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different culture or language.
        /// </summary>
        protected virtual CultureInfo GetSystemCulture() => SafeEditorUtility.GetSystemCulture();

        protected virtual SystemLanguage GetApplicationSystemLanguage() => SafeEditorUtility.GetSystemLanguage();
    }
}
