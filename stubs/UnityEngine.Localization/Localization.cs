// Stands in for Unity's Localization package, namespace UnityEngine.Localization:
// Locale, LocaleIdentifier and LocalizedString (with a small smart formatter for {name} / {name:format}).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine.Localization.Metadata;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    /// A language the game can be shown in.
    public class Locale : ScriptableObject
    {
        [SerializeField] private LocaleIdentifier m_Identifier;
        [SerializeField] private string m_LocaleName;
        private MetadataCollection _metadata = new MetadataCollection();

        public LocaleIdentifier Identifier { get => m_Identifier; set => m_Identifier = value; }

        // Defaults to the culture's English name, or the bare code for an unknown culture.
        public string LocaleName
        {
            get
            {
                if (!string.IsNullOrEmpty(m_LocaleName)) return m_LocaleName;
                CultureInfo culture = Identifier.CultureInfo;
                return culture != null ? culture.EnglishName : Identifier.Code;
            }
            set => m_LocaleName = value;
        }

        public MetadataCollection Metadata => _metadata ??= new MetadataCollection();

        public static Locale CreateLocale(LocaleIdentifier identifier)
        {
            Locale locale = CreateInstance<Locale>();
            locale.Identifier = identifier;
            locale.name = $"{locale.LocaleName} ({identifier.Code})";
            return locale;
        }
    }

    /// A locale's code (such as "fr" or "fr-CA"), and the culture it names.
    [Serializable]
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        private static readonly Dictionary<string, string> s_LanguageCodes = new Dictionary<string, string>
        {
            ["Afrikaans"] = "af", ["Arabic"] = "ar", ["Basque"] = "eu", ["Belarusian"] = "be",
            ["Bulgarian"] = "bg", ["Catalan"] = "ca", ["Chinese"] = "zh", ["ChineseSimplified"] = "zh-Hans",
            ["ChineseTraditional"] = "zh-Hant", ["Czech"] = "cs", ["Danish"] = "da", ["Dutch"] = "nl",
            ["English"] = "en", ["Estonian"] = "et", ["Faroese"] = "fo", ["Finnish"] = "fi",
            ["French"] = "fr", ["German"] = "de", ["Greek"] = "el", ["Hebrew"] = "he", ["Hindi"] = "hi",
            ["Hungarian"] = "hu", ["Icelandic"] = "is", ["Indonesian"] = "id",
            ["Italian"] = "it", ["Japanese"] = "ja", ["Korean"] = "ko", ["Latvian"] = "lv",
            ["Lithuanian"] = "lt", ["Norwegian"] = "no", ["Polish"] = "pl", ["Portuguese"] = "pt",
            ["Romanian"] = "ro", ["Russian"] = "ru", ["SerboCroatian"] = "hr", ["Slovak"] = "sk",
            ["Slovenian"] = "sl", ["Spanish"] = "es", ["Swedish"] = "sv", ["Thai"] = "th",
            ["Turkish"] = "tr", ["Ukrainian"] = "uk", ["Vietnamese"] = "vi",
        };

        [SerializeField] private string m_Code;

        public LocaleIdentifier(string code) { m_Code = code ?? string.Empty; }
        public LocaleIdentifier(CultureInfo culture) : this(culture?.Name) { }
        // Mapped by the enum member's name; Unknown and unmapped languages give an empty code.
        public LocaleIdentifier(SystemLanguage language)
            : this(s_LanguageCodes.TryGetValue(language.ToString(), out string code) ? code : string.Empty) { }

        public string Code => m_Code ?? string.Empty;

        // Null for an empty code or a name that no culture knows. With ICU, .NET invents a
        // "user custom" culture for any well-formed name (e.g. "xx-INVALID"); those without a
        // known language are treated as unknown, while e.g. "fr-XX" keeps its language (parent fr).
        public CultureInfo CultureInfo
        {
            get
            {
                if (string.IsNullOrEmpty(m_Code)) return null;
                try
                {
                    CultureInfo culture = CultureInfo.GetCultureInfo(m_Code);
                    bool invented = (culture.CultureTypes & CultureTypes.UserCustomCulture) != 0
                        && string.IsNullOrEmpty(culture.ThreeLetterISOLanguageName);
                    return invented ? null : culture;
                }
                catch (CultureNotFoundException) { return null; }
            }
        }

        public static implicit operator LocaleIdentifier(string code) => new LocaleIdentifier(code);
        public static implicit operator LocaleIdentifier(CultureInfo culture) => new LocaleIdentifier(culture);
        public static implicit operator LocaleIdentifier(SystemLanguage language) => new LocaleIdentifier(language);

        public bool Equals(LocaleIdentifier other) => string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);
        public override bool Equals(object obj) => obj is LocaleIdentifier other && Equals(other);
        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Code);
        public static bool operator ==(LocaleIdentifier a, LocaleIdentifier b) => a.Equals(b);
        public static bool operator !=(LocaleIdentifier a, LocaleIdentifier b) => !a.Equals(b);
        public override string ToString() => Code;
    }

    /// A table entry reference with local variables; resolves to the entry's formatted text.
    /// The references are serialized; the local variables are not (the engine stand-in has no SerializeReference).
    [Serializable]
    public class LocalizedString : IVariable
    {
        [SerializeField] private TableReference m_TableReference;
        [SerializeField] private TableEntryReference m_TableEntryReference;
        private readonly Dictionary<string, IVariable> _variables = new Dictionary<string, IVariable>();

        public LocalizedString() { }
        public LocalizedString(TableReference table, TableEntryReference entry)
        {
            TableReference = table;
            TableEntryReference = entry;
        }

        public TableReference TableReference { get => m_TableReference; set => m_TableReference = value; }
        public TableEntryReference TableEntryReference { get => m_TableEntryReference; set => m_TableEntryReference = value; }
        public Locale LocaleOverride { get; set; }

        // Local variables, by name.
        public IVariable this[string name]
        {
            get => _variables[name];
            set => _variables[name] = value;
        }

        public object GetSourceValue() => GetLocalizedString();

        // Looks the entry up in the override (or selected) locale's table and formats it.
        public string GetLocalizedString()
        {
            Locale locale = LocaleOverride != null ? LocaleOverride : LocalizationSettings.SelectedLocale;
            StringTable table = locale != null ? LocalizationSettings.StringDatabase.GetTable(TableReference, locale) : null;
            StringTableEntry entry = table != null ? table.GetEntry(TableEntryReference.Key) : null;
            if (entry == null)
                return $"No translation found for '{TableEntryReference.Key}' in table '{TableReference.TableCollectionName}'";
            CultureInfo culture = locale.Identifier.CultureInfo ?? CultureInfo.InvariantCulture;
            return Format(entry.LocalizedValue, culture);
        }

        // Replaces each {name} or {name:format} with that variable's value; unknown names stay as is.
        private string Format(string text, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;
            StringBuilder result = new StringBuilder(text.Length);
            int index = 0;
            while (index < text.Length)
            {
                int open = text.IndexOf('{', index);
                int close = open < 0 ? -1 : text.IndexOf('}', open + 1);
                if (close < 0) { result.Append(text, index, text.Length - index); break; }
                result.Append(text, index, open - index);
                string inner = text.Substring(open + 1, close - open - 1);
                int colon = inner.IndexOf(':');
                string name = colon < 0 ? inner : inner.Substring(0, colon);
                string format = colon < 0 ? null : inner.Substring(colon + 1);
                if (_variables.TryGetValue(name.Trim(), out IVariable variable) && variable != null)
                {
                    object value = variable.GetSourceValue();
                    result.Append(value is IFormattable formattable ? formattable.ToString(format, culture) : value?.ToString());
                }
                else
                {
                    result.Append(text, open, close - open + 1);
                }
                index = close + 1;
            }
            return result.ToString();
        }
    }
}
