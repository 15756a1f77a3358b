// Stands in for Unity's Localization package, namespace UnityEngine.Localization.Settings:
// the localization settings asset (available locales, startup selectors, selected locale, string tables).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public interface IStartupLocaleSelector
    {
        Locale GetStartupLocale(ILocalesProvider availableLocales);
    }

    public interface IInitialize
    {
        void PostInitialization(LocalizationSettings settings);
    }

    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
        Locale GetLocale(LocaleIdentifier id);
        void AddLocale(Locale locale);
    }

    [Serializable]
    public class LocalesProvider : ILocalesProvider
    {
        private List<Locale> _locales = new List<Locale>();

        public List<Locale> Locales => _locales ??= new List<Locale>();

        // Exact code match, ignoring case.
        public Locale GetLocale(LocaleIdentifier id)
        {
            foreach (Locale locale in Locales)
                if (locale != null && locale.Identifier == id) return locale;
            return null;
        }

        // Ignores null and a second locale with an identifier already listed.
        public void AddLocale(Locale locale)
        {
            if (locale == null || GetLocale(locale.Identifier) != null) return;
            Locales.Add(locale);
        }

        // The nearest available parent culture's locale (fr-CA -> fr), or null.
        public Locale FindFallbackLocale(LocaleIdentifier id)
        {
            CultureInfo culture = id.CultureInfo;
            if (culture == null) return null;
            for (culture = culture.Parent; !string.IsNullOrEmpty(culture.Name); culture = culture.Parent)
            {
                Locale locale = GetLocale(culture);
                if (locale != null) return locale;
            }
            return null;
        }
    }

    /// The string tables the host registers, looked up by collection name and locale.
    [Serializable]
    public class LocalizedStringDatabase
    {
        private List<StringTable> _tables = new List<StringTable>();
        internal LocalizationSettings Owner;

        public List<StringTable> Tables => _tables ??= new List<StringTable>();

        // A null locale means the selected one; null when nothing matches.
        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            if (locale == null)
                locale = (Owner != null ? Owner : LocalizationSettings.Instance).GetSelectedLocale();
            if (locale == null || tableReference.ReferenceType == TableReference.Type.Empty) return null;
            foreach (StringTable table in Tables)
            {
                if (table != null && table.TableCollectionName == tableReference.TableCollectionName
                    && table.LocaleIdentifier == locale.Identifier)
                    return table;
            }
            return null;
        }
    }

    /// Stands for the project's localization settings asset; the host sets Instance (or one is created).
    public class LocalizationSettings : ScriptableObject
    {
        private static LocalizationSettings s_Instance;

        private List<IStartupLocaleSelector> _startupSelectors = new List<IStartupLocaleSelector>();
        private ILocalesProvider _availableLocales = new LocalesProvider();
        private LocalizedStringDatabase _stringDatabase = new LocalizedStringDatabase();
        private Locale _selectedLocale;

        public static LocalizationSettings Instance
        {
            get
            {
                if (s_Instance == null) s_Instance = CreateInstance<LocalizationSettings>();
                return s_Instance;
            }
            set => s_Instance = value;
        }

        public static Locale SelectedLocale
        {
            get => Instance.GetSelectedLocale();
            set => Instance.SetSelectedLocale(value);
        }

        public static ILocalesProvider AvailableLocales => Instance.GetAvailableLocales();
        public static List<IStartupLocaleSelector> StartupLocaleSelectors => Instance.GetStartupLocaleSelectors();
        public static LocalizedStringDatabase StringDatabase => Instance.GetStringDatabase();

        public List<IStartupLocaleSelector> GetStartupLocaleSelectors()
            => _startupSelectors ??= new List<IStartupLocaleSelector>();

        public ILocalesProvider GetAvailableLocales() => _availableLocales ??= new LocalesProvider();

        public LocalizedStringDatabase GetStringDatabase()
        {
            _stringDatabase ??= new LocalizedStringDatabase();
            _stringDatabase.Owner = this;
            return _stringDatabase;
        }

        public Locale GetSelectedLocale() => _selectedLocale;

        public void SetSelectedLocale(Locale locale) => _selectedLocale = locale;

        // What the package does at start: lets selectors prepare, then selects the first startup
        // locale they give (in order), or else the first available locale.
        public void Initialize()
        {
            List<IStartupLocaleSelector> selectors = GetStartupLocaleSelectors();
            foreach (IStartupLocaleSelector selector in selectors)
                if (selector is IInitialize initialize) initialize.PostInitialization(this);

            ILocalesProvider available = GetAvailableLocales();
            Locale selected = null;
            foreach (IStartupLocaleSelector selector in selectors)
            {
                selected = selector?.GetStartupLocale(available);
                if (selected != null) break;
            }
            if (selected == null) selected = available.Locales.Find(l => l != null);
            SetSelectedLocale(selected);
        }
    }
}
