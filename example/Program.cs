// The example plays Unity's part and the user's: it builds one options page from the real
// classes on the stand-in engine, makes a few choices through the UI, applies them through the
// menu's state machine, and prints what the menu shows, what was applied and the saved JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Rentetor.Tools.Audio;
using Rentetor.Tools.FSM;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using Rentetor.Tools.Options;
using Rentetor.Tools.Values;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

static class Program
{
    /// <summary>
    /// Shared by the main display and every mode built by Mode, so the two report the same 144 Hz
    /// rate.
    /// </summary>
    static readonly RefreshRate Hz144 = new RefreshRate { numerator = 144, denominator = 1 };
    /// <summary>
    /// Each controller builder appends its sheet's name and a closure that reads its shown targets;
    /// Print walks them in that order, which is the order the options are built.
    /// </summary>
    static readonly List<(string Name, Func<string> Shows)> Rows = new List<(string, Func<string>)>();
    static OptionList _needApply;

    static void Main()
    {
        // Fixes the culture so that floats interpolated into the printed rows, such as the scale
        // and the slider value, are formatted the same on any machine.
        CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en");
        // The device: two monitors, the window fullscreen on the first.
        Screen.SetUp(new[] { new DisplayInfo { name = "Main", width = 2560, height = 1440, refreshRate = Hz144 },
                new DisplayInfo { name = "Side", width = 1920, height = 1080, refreshRate = new RefreshRate { numerator = 60, denominator = 1 } } },
            new[] { Mode(1280, 720), Mode(1600, 900), Mode(1920, 1080), Mode(2560, 1440) }, 0, 2560, 1440, FullScreenMode.FullScreenWindow);
        Locale english = SetUpLocalization();
        _needApply = StandIn.Asset<OptionList>("NeedApply");

        // The page: one sheet an option, each shown by its controller.
        BoolValue vsync = StandIn.Asset<BoolValue>("VSyncValue");
        OptionSheet vsyncSheet = Sheet("VSync", StandIn.Asset<OptionBoolSelector>("VSyncSelector", "_default", new BoolValueRef(true), "_target", vsync));
        BoolTargetGetter toggle = BoolController(vsyncSheet);

        FloatValue sensitivity = StandIn.Asset<FloatValue>("SensitivityValue");
        // The range is 0 to 2 in 21 steps, and the default of 1 lies inside it.
        OptionSheet sensitivitySheet = Sheet("Sensitivity", StandIn.Asset<OptionSliderSelector>("SensitivitySelector", "_default", new FloatValueRef(1),
            "_target", sensitivity, "_range", new Vector2ValueRef(new Vector2(0, 2)), "_steps", new IntValueRef(21)));
        FloatTargetGetter slider = SliderController<OptionSliderSelectorController>(sensitivitySheet, out _);

        FmodAudioBusHandle music = StandIn.New<FmodAudioBusHandle>("_path", "bus:/Music");
        OptionSheet musicSheet = Sheet("Music", StandIn.Asset<OptionAudioVolumeSelector>("MusicSelector", "_bus", new List<FmodAudioBusHandle> { music },
            "_range", new Vector2ValueRef(new Vector2(-80, 0)), "_steps", new IntValueRef(11)));
        FloatTargetGetter gain = SliderController<OptionAudioVolumeSelectorController>(musicSheet, out BoolTargetGetter mute);

        // The valid sizes match the four modes given to Screen.SetUp, so each entry names a real
        // mode.
        var resolution = Dropdown("Resolution", StandIn.Asset<OptionResolutionSelector>("ResolutionSelector", "_validResolutions",
            new List<SResolution> { Size(1280, 720), Size(1600, 900), Size(1920, 1080), Size(2560, 1440) }));
        var windowMode = Dropdown("WindowMode", StandIn.Asset<OptionFullScreenModeSelector>("WindowModeSelector", "_modes",
            new List<FullScreenMode> { FullScreenMode.ExclusiveFullScreen, FullScreenMode.FullScreenWindow, FullScreenMode.Windowed }));
        var monitor = Dropdown("Monitor", StandIn.Asset<OptionMonitorSelector>("MonitorSelector"));
        // The "rate" variable fills the "{rate} Hz" entry of the Options table, so the entries are
        // labelled by their rate.
        var refreshRate = Dropdown("RefreshRate", StandIn.Asset<OptionRefreshRateSelector>("RefreshRateSelector",
            "_variable", Variable("rate"), "_handler", Text("rate")));
        // A second data item is added after the selector; its "system" text wraps the native name
        // as "{native} (system)", or "(système)" in French.
        var language = Dropdown("Language", StandIn.Asset<OptionLocaleSelector>("LanguageSelector", "_settings", LocalizationSettings.Instance),
            StandIn.Asset<OptionDropdownLocalLabelProvider>("LanguageLabels", "_variableDescription", Variable("native"), "_systemFormat", Text("system")));
        FloatValue uiScale = StandIn.Asset<FloatValue>("UiScaleValue");
        // Three values with a default of 1; the choice is written to uiScale and labelled through
        // the "x{value}" entry.
        var scale = Dropdown("UiScale", StandIn.Asset<OptionFloatDropdownSelector>("UiScaleSelector", "_default", new FloatValueRef(1),
            "_values", new List<FloatValueRef> { new FloatValueRef(0.75f), new FloatValueRef(1), new FloatValueRef(1.25f) },
            "_targets", new List<FloatValue> { uiScale }, "_valueFormat", Text("scale"), "_variable", Variable("value")));
        // The option sheets are data of one page sheet, so the page's Deserialize and Serialize
        // cover all nine options.
        OptionSheet page = Sheet("Options", vsyncSheet, sensitivitySheet, musicSheet, resolution.Sheet, windowMode.Sheet,
            monitor.Sheet, refreshRate.Sheet, language.Sheet, scale.Sheet);
        // The game starts with no save: every option takes its default.
        page.Deserialize(string.Empty);
        StandIn.Frame(10);
        Print("The menu opens", page);

        // The user's choices, through the UI (sliders report their step).
        toggle.SetValue(false);
        // Sliders take a step index here, not a value; 15 is a step within the 21 that the
        // sensitivity selector has.
        slider.SetValue(15);
        // Step 8 of the music slider's 11.
        gain.SetValue(8);
        mute.SetValue(true);
        // Each choice opens its dropdown and clicks the entry whose UniqueId equals the string, so
        // the string has to match an id exactly.
        resolution.Choose("1600 x 900");
        windowMode.Choose("Windowed");
        refreshRate.Choose("72");
        monitor.Choose("[1] \"Side\"");
        language.Choose("fr");
        scale.Choose("1.25");
        Print("The user has chosen", page);

        // The menu's state machine: its Apply button moves it to the state that applies the pending sheets.
        OptionList applied = StandIn.Asset<OptionList>("Applied");
        GameObject menu = new GameObject("Menu");
        // The menu is kept inactive while its components are added and filled, so that the state
        // machine's OnEnable, which requests a move, runs only once _states is set; with no
        // states, the modulo in MoveNext would divide by zero.
        menu.SetActive(false);
        // The transition is guarded by a condition over _needApply with an empty "_contains" list,
        // and it records the sheets it applies in applied.
        OptionPerformActionTransition apply = StandIn.Add<OptionPerformActionTransition>(menu,
            "_condition", StandIn.Asset<OptionFlowCondition>("Pending", "_register", _needApply, "_contains", new List<OptionData>()),
            "_action", StandIn.Asset<OptionApplyAction>("Apply"), "_register", applied);
        // Enabling the menu enters index 0, "Choose", which has no transitions, so its move ends
        // without yielding; a request then moves to index 1, "Apply", and one more would wrap
        // around to "Choose".
        StateMachine machine = StandIn.Add<StateMachine>(menu, "_states", new List<StateMachine.State> {
            new StateMachine.State { Name = "Choose" }, new StateMachine.State { Name = "Apply", Transitions = { apply } } });
        LButton applyButton = StandIn.Add<LButton>(menu);
        applyButton.onClick.AddListener(machine.RequestNextState);
        // OnEnable moves _current from -1 to 0, so the machine sits in "Choose" with _moving back
        // to false.
        menu.SetActive(true);
        // Because the machine is not moving, this click starts the move to "Apply" at once instead
        // of being queued through _requested.
        applyButton.onClick.Invoke();
        StandIn.Frame(30);

        // The pending count printed after this line shows what remains in _needApply once the
        // apply has run.
        Print($"Applied: {applied.GetValue.Count} sheets ({string.Join(", ", applied.GetValue.ConvertAll(s => s.name))})", page);
        Console.WriteLine($"Screen           {Screen.width} x {Screen.height}, {Screen.fullScreenMode}, on {Screen.mainWindowDisplayInfo.name}");
        Console.WriteLine($"Frame limit      {Application.targetFrameRate}, vSyncCount {QualitySettings.vSyncCount}");
        Console.WriteLine($"Locale           {LocalizationSettings.SelectedLocale.name} (started in {english.name})");
        Console.WriteLine($"Music bus        volume {music.GetVolume()}, mute {music.GetMute()}");
        Console.WriteLine($"Values           VSync {vsync.GetValue}, Sensitivity {sensitivity.GetValue}, UI scale {uiScale.GetValue}");
        Console.WriteLine();
        Console.WriteLine("Saved JSON:");
        Console.WriteLine(page.Serialize());
    }

    /// <summary>
    /// Each row's name is padded to 12 characters, and its text is read afresh through the row's
    /// closure on every call.
    /// </summary>
    static void Print(string title, OptionSheet page)
    {
        Console.WriteLine(title + $" ({_needApply.GetValue.Count} pending):");
        foreach (var row in Rows)
            Console.WriteLine($"  {row.Name,-12} {row.Shows()}");
        Console.WriteLine();
    }

    /// <summary>
    /// Builds three locales, each with a string table that shares one SharedTableData named
    /// "Options", the collection name that Text passes to every handler. Locales and tables are
    /// added before Initialize, and the locale returned is the one selected at startup.
    /// </summary>
    static Locale SetUpLocalization()
    {
        LocalizationSettings settings = LocalizationSettings.Instance = StandIn.Asset<LocalizationSettings>("LocalizationSettings");
        SharedTableData shared = StandIn.Asset<SharedTableData>("OptionsShared");
        shared.TableCollectionName = "Options";
        foreach (string code in new[] { "en", "fr", "de" })
        {
            Locale locale = Locale.CreateLocale(code);
            locale.name = code;
            settings.GetAvailableLocales().AddLocale(locale);
            StringTable table = StandIn.Asset<StringTable>("Options_" + code);
            table.LocaleIdentifier = code;
            table.SharedData = shared;
            table.AddEntry("rate", "{rate} Hz");
            table.AddEntry("scale", "x{value}");
            table.AddEntry("system", code == "fr" ? "{native} (système)" : "{native} (system)");
            settings.GetStringDatabase().Tables.Add(table);
        }
        // The startup selector has to be added before Initialize, which chooses the starting
        // locale.
        settings.GetStartupLocaleSelectors().Add(new LSystemLocaleSelector());
        settings.Initialize();
        return LocalizationSettings.SelectedLocale;
    }

    static OptionSheet Sheet(string name, params OptionData[] data) => StandIn.Asset<OptionSheet>(name, "_data", new List<OptionData>(data));

    static Resolution Mode(int width, int height) => new Resolution { width = width, height = height, refreshRateRatio = Hz144 };

    static SResolution Size(int width, int height) => new SResolution { Width = width, Height = height };

    /// <summary>
    /// The asset is named after its key and uses that key as its smart key, so "rate", "value" and
    /// "native" match the placeholders in the table entries.
    /// </summary>
    static LocalizeVariableDescription Variable(string key) => StandIn.Asset<LocalizeVariableDescription>(key, "_smartKey", key);

    static LocalizedStringHandler Text(string key)
    {
        LocalizedStringHandler handler = new LocalizedStringHandler();
        handler.Set("Options", key);
        return handler;
    }

    /// <summary>
    /// Each component gets its own child GameObject named after its type under parent, so
    /// GetComponentsInChildren on the parent finds it.
    /// </summary>
    static T Add<T>(GameObject parent, params object[] fields) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent.transform);
        return StandIn.Add<T>(go, fields);
    }

    /// <summary>
    /// Returned inactive, so components added to it wait for the builder's SetActive(true) to be
    /// enabled.
    /// </summary>
    static GameObject Controller(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static BoolTargetGetter BoolController(OptionSheet sheet)
    {
        GameObject go = Controller(sheet.name);
        BoolTarget shown = Add<BoolTarget>(go);
        BoolTargetGetter toggle = StandIn.Add<BoolTargetGetter>(shown.gameObject);
        // The controller shows the sheet's value through shown and reads the user's changes from
        // toggle, which lives on the same GameObject as shown.
        StandIn.Add<OptionBoolSelectorController>(go, "_needApply", _needApply, "_target", shown, "_getter", toggle).SetSheet(sheet);
        go.SetActive(true);
        Rows.Add((sheet.name, () => shown.GetValue() ? "on" : "off"));
        return toggle;
    }

    /// <summary>
    /// Builds the value, step and step-count targets, with the user's step getter on the step
    /// target's object. The mute target and getter are always built, but only an audio volume
    /// controller is given them.
    /// </summary>
    static FloatTargetGetter SliderController<T>(OptionSheet sheet, out BoolTargetGetter mute) where T : OptionSelectorController
    {
        GameObject go = Controller(sheet.name);
        FloatTarget value = Add<FloatTarget>(go), step = Add<FloatTarget>(go);
        IntTarget steps = Add<IntTarget>(go);
        FloatTargetGetter slider = StandIn.Add<FloatTargetGetter>(step.gameObject);
        BoolTarget muted = Add<BoolTarget>(go);
        mute = StandIn.Add<BoolTargetGetter>(muted.gameObject);
        T controller = StandIn.Add<T>(go, "_needApply", _needApply, "_target", value, "_stepValueTarget", step, "_stepsTarget", steps, "_stepValueGetter", slider);
        if (controller is OptionAudioVolumeSelectorController)
            StandIn.Fill(controller, "_muteTarget", muted, "_muteGetter", mute);
        go.SetActive(true);
        controller.SetSheet(sheet);
        // A row reads, for example, "value (step s of n)", with ", muted" added when the mute
        // target holds true.
        Rows.Add((sheet.name, () => $"{value.GetValue()} (step {step.GetValue()} of {steps.GetValue()}){(muted.GetValue() ? ", muted" : "")}"));
        return slider;
    }

    /// <summary>
    /// A dropdown option: its controller, the entry list it fills, and the user's way to choose an entry.
    /// </summary>
    class DropdownOption
    {
        public OptionSheet Sheet;
        public LButton Open;
        public OptionDropdownItemsSelector Entries;

        /// <summary>
        /// Opens the dropdown, then clicks the LButton on the parent of every entry UI whose id
        /// matches; EntryUI puts each UI on its own child of the entry prefab, whose root holds
        /// that button. If no id matches, nothing is clicked.
        /// </summary>
        public void Choose(string id)
        {
            Open.onClick.Invoke();
            foreach (OptionDropdownItemUI entry in Entries.gameObject.GetComponentsInChildren<OptionDropdownItemUI>())
            {
                if (entry.Instance.UniqueId == id)
                    entry.transform.parent.GetComponent<LButton>().onClick.Invoke();
            }
        }
    }

    static DropdownOption Dropdown(string name, OptionSelector selector, params OptionData[] more)
    {
        // The selector comes first in the sheet's data, followed by any extra data such as label
        // providers.
        List<OptionData> data = new List<OptionData> { selector };
        data.AddRange(more);
        OptionSheet sheet = Sheet(name, data.ToArray());

        // The entry prefab: its button, its UI and the label view.
        GameObject prefab = Controller("Entry");
        // The entry prefab holds the label views and an items selector item that ties its UI to an
        // LButton on the prefab root.
        OptionDropdownItemUI entryUi = EntryUI(prefab, out _);
        StandIn.Add<OptionDropdownItemsSelectorItem>(prefab, "_ui", entryUi, "_button", StandIn.Add<LButton>(prefab));

        GameObject go = Controller(name);
        // The pooler type is a nonpublic nested type, so it is found through reflection and built
        // with its one-argument nonpublic constructor; its prefab field is then set to the entry
        // prefab.
        Type poolerType = typeof(OptionDropdownItemsSelector).GetNestedType("OptionDropdownSelectorItemPooler", BindingFlags.NonPublic);
        object pooler = StandIn.Fill(Activator.CreateInstance(poolerType, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { 0 }, null),
            "_prefab", prefab.GetComponent<OptionDropdownItemsSelectorItem>());
        OptionDropdownItemsSelector entries = Add<OptionDropdownItemsSelector>(go, "_pooler", pooler);
        // The selection view is built like an entry, and its shows closure gives the row's text.
        OptionDropdownItemUI selection = EntryUI(go, out Func<string> shows);
        LButton open = Add<LButton>(go), close = Add<LButton>(go);
        BoolTarget isOpen = Add<BoolTarget>(go);
        OptionDropdownSelectorController controller = StandIn.Add<OptionDropdownSelectorController>(go, "_needApply", _needApply, "_selectionView", selection,
            "_dropdownSelector", entries, "_dropdownOpenButton", open, "_dropdownCloseButton", close, "_dropdownIsOpen", isOpen);
        go.SetActive(true);
        controller.SetSheet(sheet);
        Rows.Add((name, () => $"{shows()}{(isOpen.GetValue() ? " (open)" : "")}"));
        return new DropdownOption { Sheet = sheet, Open = open, Entries = entries };
    }

    static OptionDropdownItemUI EntryUI(GameObject parent, out Func<string> shows)
    {
        LocalizeStringValueTarget label = Add<LocalizeStringValueTarget>(parent);
        StringTarget fallback = Add<StringTarget>(parent);
        OptionDropdownLabelView view = Add<OptionDropdownLabelView>(parent, "_target", label, "_fallback", fallback);
        // The localized label is read while its target is enabled; otherwise the fallback string
        // is read.
        shows = () => label.enabled ? label.GetValue().GetLocalizedString() : fallback.GetValue();
        return Add<OptionDropdownItemUI>(parent, "_elements", new List<OptionDropdownItemView> { view });
    }
}
