using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Rentetor.Tools.GUI;
using Rentetor.Tools.IMGUI;
using Rentetor.Tools.Localization;
using Rentetor.Tools.ValueTarget;
using Rentetor.Tools.Values;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Pseudo;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using Xunit;

namespace Rentetor.Tools.Options.Tests
{
    public class DropdownLocaleTests : HostTest, IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so these hold the cultures in force before the test
        /// changes them.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture, _uiCulture = CultureInfo.CurrentUICulture;
        private OptionDropdownSelectorController _controller;
        private GameObject _list;
        private OptionDropdownItemUI _selection;
        private LButton _open, _close;
        private BoolTarget _isOpen;
        private OptionList _needApply;

        /// <summary>
        /// Puts back the cultures and switches debug display off, so later tests start from the
        /// same state.
        /// </summary>
        public void Dispose()
        {
            CultureInfo.CurrentCulture = _culture;
            CultureInfo.CurrentUICulture = _uiCulture;
            BaseAdminInterface.ActiveDebug = false;
        }

        // The entry prefab's and the selection's views: display name, then label (localized or fallback).
        private static OptionDropdownItemUI View(GameObject go)
        {
            var name = StandIn.Add<OptionDropdownItemDisplayNameView>(go, "_target", StandIn.Add<StringTarget>(go));
            var label = StandIn.Add<OptionDropdownLabelView>(go, "_target", StandIn.Add<LocalizeStringValueTarget>(go), "_fallback", StandIn.Add<StringTarget>(go));
            return StandIn.Add<OptionDropdownItemUI>(go, "_elements", new List<OptionDropdownItemView> { name, label });
        }

        // "name:label" as the view shows them; "?" unless exactly one of the label's targets is on.
        private static string Shown(OptionDropdownItemUI ui)
        {
            var name = StandIn.Get<StringTarget>(ui.GetComponent<OptionDropdownItemDisplayNameView>(), "_target");
            var label = ui.GetComponent<OptionDropdownLabelView>();
            var localized = StandIn.Get<LocalizeStringValueTarget>(label, "_target");
            var fallback = StandIn.Get<StringTarget>(label, "_fallback");
            // Exactly one of the localized and fallback label targets should be on; "?" makes any
            // other case fail visibly.
            if (localized.enabled == fallback.enabled) return "?";
            return name.GetValue() + ":" + (localized.enabled ? localized.GetValue().GetLocalizedString() : fallback.GetValue());
        }

        // A dropdown controller as its prefab holds it, then handed the sheet as a list does.
        private void Rig(OptionSheet sheet)
        {
            // The entry prefab stays inactive; it serves only as the template the pooler copies.
            GameObject prefab = Go("Entry");
            prefab.SetActive(false);
            StandIn.Add<OptionDropdownItemsSelectorItem>(prefab, "_ui", View(prefab), "_button", StandIn.Add<LButton>(prefab));
            // The pooler type is private and nested, so StandIn.New<T> is built by reflection. Its
            // params array is passed as the single element of the Invoke argument array.
            Type poolerType = typeof(OptionDropdownItemsSelector).GetNestedType("OptionDropdownSelectorItemPooler", BindingFlags.NonPublic);
            object pooler = typeof(StandIn).GetMethod(nameof(StandIn.New)).MakeGenericMethod(poolerType)
                .Invoke(null, new object[] { new object[] { "_prefab", prefab.GetComponent<OptionDropdownItemsSelectorItem>() } });

            GameObject root = Go("Dropdown");
            _list = Go("List", root.transform);
            _needApply = StandIn.Asset<OptionList>("NeedApply");
            _controller = StandIn.Add<OptionDropdownSelectorController>(root, "_needApply", _needApply,
                "_selectionView", _selection = View(Go("Selection", root.transform)),
                "_dropdownSelector", StandIn.Add<OptionDropdownItemsSelector>(_list, "_pooler", pooler),
                "_dropdownOpenButton", _open = StandIn.Add<LButton>(Go("Open", root.transform)),
                "_dropdownCloseButton", _close = StandIn.Add<LButton>(Go("Close", root.transform)),
                "_dropdownIsOpen", _isOpen = StandIn.Add<BoolTarget>(root));
            // The sheet is handed over after every part of the controller is filled in.
            _controller.SetSheet(sheet);
        }

        /// <summary>
        /// The pooled entries in hierarchy order, which is the order the tests index and compare.
        /// </summary>
        private OptionDropdownItemsSelectorItem[] Items => _list.GetComponentsInChildren<OptionDropdownItemsSelectorItem>();
        private string[] Entries() => Items.Select(i => Shown(i.GetComponent<OptionDropdownItemUI>())).ToArray();
        private void Click(int index) => Items[index].GetComponent<LButton>().onClick.Invoke();
        /// <summary>
        /// Switching the object off and on runs OnDisable and OnEnable again, so the tests can
        /// check what the controller shows after state has changed behind it.
        /// </summary>
        private void Reenable() { _controller.gameObject.SetActive(false); _controller.gameObject.SetActive(true); }

        private static Locale Loc(string code, params UnityEngine.Localization.Metadata.IMetadata[] metadata) => Loc<Locale>(code, code, metadata);
        /// <summary>
        /// Name and identifier can differ, so a pseudo locale can be named "pseudo" while its code
        /// is en-XA.
        /// </summary>
        private static Locale Loc<T>(string name, string code, params UnityEngine.Localization.Metadata.IMetadata[] metadata) where T : Locale
        {
            T locale = StandIn.Asset<T>(name);
            locale.Identifier = code;
            foreach (var m in metadata) locale.Metadata.AddMetadata(m);
            return locale;
        }

        // The project's localization settings, with the system selector at startup.
        private static LocalizationSettings Settings(params Locale[] locales)
        {
            // Installs the settings as the global instance, so every later localization lookup in
            // the test goes through them.
            var settings = StandIn.Asset<LocalizationSettings>("Settings", "_startupSelectors", new List<IStartupLocaleSelector> { new LSystemLocaleSelector() });
            foreach (Locale locale in locales) settings.GetAvailableLocales().AddLocale(locale);
            return LocalizationSettings.Instance = settings;
        }

        // The "Options" table of a locale: key, text, key, text...
        private static void Table(Locale locale, params string[] entries)
        {
            // The table joins the string database under the collection name that Entry and the key
            // provider refer to.
            var table = ScriptableObject.CreateInstance<StringTable>();
            table.LocaleIdentifier = locale.Identifier;
            table.SharedData = ScriptableObject.CreateInstance<SharedTableData>();
            table.SharedData.TableCollectionName = "Options";
            for (int i = 0; i < entries.Length; i += 2) table.AddEntry(entries[i], entries[i + 1]);
            LocalizationSettings.StringDatabase.Tables.Add(table);
        }

        /// <summary>
        /// A localized string reference to a key in the "Options" table.
        /// </summary>
        private static LocalizedStringHandler Entry(string key)
        {
            var handler = new LocalizedStringHandler();
            handler.Set("Options", key);
            return handler;
        }

        /// <summary>
        /// Three presets 0.5, 1 and 1.5 with a default of 1. The format entry gets each value
        /// through the smart variable "factor".
        /// </summary>
        private static OptionFloatDropdownSelector Presets(FloatValue[] targets, string format = "scale")
            => StandIn.Asset<OptionFloatDropdownSelector>("Preset", "_default", new FloatValueRef(1f),
                "_values", new List<FloatValueRef> { new FloatValueRef(0.5f), new FloatValueRef(1f), new FloatValueRef(1.5f) },
                "_targets", targets.ToList(), "_valueFormat", Entry(format),
                "_variable", StandIn.Asset<LocalizeVariableDescription>("Factor", "_smartKey", "factor"));

        /// <summary>
        /// "display/{0}" turns value 1.5 into key display/1.5. That key has no text, so the label
        /// shows the key itself.
        /// </summary>
        [Fact]
        public void DropdownOpensShowsLabelsAndSelectsTheClickedEntry()
        {
            Locale en = Loc("en");
            Settings(en).Initialize();
            Table(en, "display/0.5", "Half", "display/1", "Normal");
            var keys = StandIn.Asset<OptionDropdownLabelKeyProvider>("Keys", "_table", (TableReference)"Options", "_keyFormat", "display/{0}");
            OptionSheet sheet = Sheet("Scale", keys, Presets(new FloatValue[0]));
            Rig(sheet);

            Assert.Equal(new[] { "0.5:Half", "1:Normal", "1.5:display/1.5" }, Entries());
            // Before any click, the selection shows the default preset of 1.
            Assert.Equal("1:Normal", Shown(_selection));
            _open.onClick.Invoke();
            Assert.True(_isOpen.GetValue());
            _close.onClick.Invoke();
            Assert.False(_isOpen.GetValue());

            _open.onClick.Invoke();
            // Picking an entry updates the selection, closes the list and marks the sheet pending.
            Click(2);
            Assert.Equal("1.5:display/1.5", Shown(_selection));
            Assert.False(_isOpen.GetValue());
            Assert.Equal(new[] { sheet }, _needApply.GetValue);
            Click(0);
            Assert.Equal("0.5:Half", Shown(_selection));
        }

        [Fact]
        public void FloatPresetsAreInvariantLabelledAndAppliedToEveryTarget()
        {
            // A French culture would write 0.5 as "0,5"; the assertions expect invariant
            // formatting regardless.
            CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Locale en = Loc("en");
            Settings(en).Initialize();
            Table(en, "scale", "x{factor}");
            FloatValue[] targets = { StandIn.Asset<FloatValue>("A"), StandIn.Asset<FloatValue>("B") };
            OptionFloatDropdownSelector presets = Presets(targets);
            OptionSheet sheet = Sheet("Scale", presets);
            Rig(sheet);

            // Each label is the "x{factor}" text with the preset value filled in.
            Assert.Equal(new[] { "0.5:x0.5", "1:x1", "1.5:x1.5" }, Entries());
            Click(2);
            Assert.True(presets.PerformApply(sheet));
            // One apply sets the chosen value on both targets.
            Assert.All(targets, t => Assert.Equal(1.5f, t.GetValue));
        }

        /// <summary>
        /// No localization settings are set up here, so labels fall back to the value text.
        /// </summary>
        [Fact]
        public void ValuesWithoutAnEntryFallBack()
        {
            FloatValue target = StandIn.Asset<FloatValue>("A");
            OptionFloatDropdownSelector presets = Presets(new[] { target });
            // The stored value is 1.5, but the target is later set to 2, which matches no preset.
            presets.Deserialize("{\"value\":\"1.5\",\"useDefault\":false}");
            Rig(Sheet("Scale", presets));

            target.SetValue(2f);
            Reenable();
            // After re-enabling, the selection shows the first preset, with the plain fallback
            // label.
            Assert.Equal("0.5:0.5", Shown(_selection));
            // Text that does not parse gives false and leaves the default of 1 in the out value.
            Assert.False(presets.TryGetValue("1,5x", out float parsed));
            Assert.Equal(1f, parsed);
        }

        /// <summary>
        /// Six locales, one of them pseudo, one shown only in debug and one hidden from the option.
        /// The French UI culture makes fr the system locale. Only fr's table holds the system and
        /// pseudo formats.
        /// </summary>
        private (OptionLocaleSelector, OptionDropdownLocalLabelProvider, Locale[]) Languages(LocalizedStringHandler nativeName)
        {
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Locale[] l = { Loc("en"), Loc("fr"), Loc("de"), Loc<PseudoLocale>("pseudo", "en-XA"), Loc("it", new ShowInDebugOnly()), Loc("es", new HideLocaleInOption()) };
            LocalizationSettings settings = Settings(l);
            settings.Initialize();
            Table(l[1], "system", "Système ({lang})", "pseudo", "Pseudo ({lang})", "native", "Français");
            Table(l[0], "native", "English");
            Table(l[2], "native", "Deutsch");
            Table(l[3], "native", "[Ëñglîsh]");
            var selector = StandIn.Asset<OptionLocaleSelector>("Language", "_settings", settings);
            var provider = StandIn.Asset<OptionDropdownLocalLabelProvider>("Labels", "_allowDebug", new BoolValueRef(true),
                "_variableDescription", StandIn.Asset<LocalizeVariableDescription>("Lang", "_smartKey", "lang"),
                "_systemFormat", Entry("system"), "_pseudoFormat", Entry("pseudo"), "_localeNativeName", nativeName);
            Rig(Sheet("Language", selector, provider));
            return (selector, provider, l);
        }

        [Fact]
        public void LanguageListHeadsWithTheSystemLocaleAndSelectsTheClickedOne()
        {
            // With an empty native-name handler, names do not come from the tables; "it" has no
            // table yet shows "Italiano".
            var (selector, _, l) = Languages(new LocalizedStringHandler());

            // The system entry comes first and names fr. The pseudo entry wraps the name of en,
            // and es never appears.
            Assert.Equal(new[] { "fr:Système (Français)", "en:English", "de:Deutsch", "pseudo:Pseudo (English)" }, Entries());
            Assert.Equal("fr:Système (Français)", Shown(_selection));

            // With debug on, the debug-only locale is added at the end; the list is rebuilt on
            // re-enable.
            BaseAdminInterface.ActiveDebug = true;
            Reenable();
            Assert.Equal("it:Italiano", Entries().Last());

            // Index 2 is "de", which apply makes the selected locale.
            Click(2);
            Assert.True(selector.PerformApply(null));
            Assert.Same(l[2], LocalizationSettings.SelectedLocale);
        }

        [Fact]
        public void NativeNamesAreReadInEachLocaleAndCachedPerLocale()
        {
            Languages(Entry("native"));
            // Each name is read in its own locale's table, also inside the system and pseudo formats.
            string[] labels = { "fr:Système (Français)", "en:English", "de:Deutsch", "pseudo:Pseudo ([Ëñglîsh])" };
            Assert.Equal(labels, Entries());
        }

        /// <summary>
        /// No "fr-CA" locale exists, so its parent culture "fr" is chosen.
        /// </summary>
        [Fact]
        public void StartupPicksTheSystemCultureLocaleOrItsParent()
        {
            CultureInfo.CurrentUICulture = new CultureInfo("fr-CA");
            Locale fr = Loc("fr");
            LocalizationSettings settings = Settings(Loc("en"), fr, Loc("pt-BR"), Loc("de"));
            settings.Initialize();
            Assert.Same(fr, LocalizationSettings.SelectedLocale);
        }

        /// <summary>
        /// pt-PT and pt both find pt-BR through the shared language. ja-JP finds nothing and falls
        /// back to the application language, German. With Japanese as well, no locale is found.
        /// </summary>
        [Fact]
        public void StartupLocaleWalksRelatedCulturesThenTheApplicationLanguage()
        {
            Locale ptBR = Loc("pt-BR"), de = Loc("de");
            LocalizationSettings settings = Settings(ptBR, de);
            settings.Initialize();
            IStartupLocaleSelector startup = settings.GetStartupLocaleSelectors()[0];
            Locale For(string culture, SystemLanguage language)
            {
                CultureInfo.CurrentUICulture = new CultureInfo(culture);
                Application.systemLanguage = language;
                return startup.GetStartupLocale(settings.GetAvailableLocales());
            }

            Assert.Same(ptBR, For("pt-PT", SystemLanguage.German));
            Assert.Same(ptBR, For("pt", SystemLanguage.German));
            Assert.Same(de, For("ja-JP", SystemLanguage.German));
            Assert.Null(For("ja-JP", SystemLanguage.Japanese));
        }
    }
}
