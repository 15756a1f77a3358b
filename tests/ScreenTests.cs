/*
 * Drives the screen option selectors against a scripted display. Device or Screen.SetUp fixes the
 * displays, modes, current size and window mode. Dropdown wires a selector's sheet into a dropdown
 * controller whose pooled entries can be read back and clicked, and StandIn.Frame advances frames
 * so changes asked for asynchronously can land. Resolution, window mode and monitor changes report
 * pending work through TryGetAsync until they land; the refresh rate selector sets the frame limit
 * and vSync count at once. OptionScreenResolutionForce and the resolution checks keep the window
 * at a listed size whose ratio lies between 1.5 and 1.8.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using Xunit;

namespace Rentetor.Tools.Options.Tests
{
    public class ScreenTests : HostTest
    {
        /// <summary>
        /// Entry list of the latest dropdown built by Dropdown; Entries and Choose read and click
        /// its active entries.
        /// </summary>
        OptionDropdownItemsSelector _list;

        /// <summary>
        /// Rates are whole numbers over a denominator of 1.
        /// </summary>
        static RefreshRate Hz(uint hz) => new RefreshRate { numerator = hz, denominator = 1 };
        static Resolution Mode(int w, int h, uint hz = 60) => new Resolution { width = w, height = h, refreshRateRatio = Hz(hz) };
        static SResolution Res(int w, int h) => new SResolution { Width = w, Height = h };
        static DisplayInfo Display(string name, int w, int h, uint hz = 60) => new DisplayInfo { name = name, width = w, height = h, refreshRate = Hz(hz) };

        // A 2560x1440 display whose modes run from 1280x720 to 2560x1440, with 16:10 and 21:9 ones.
        static void Device(int w, int h, FullScreenMode mode) => Screen.SetUp(new[] { Display("A", 2560, 1440) }, new[] { Mode(1280, 720),
            Mode(1600, 900), Mode(1680, 1050), Mode(1728, 1080), Mode(1920, 1080), Mode(2560, 1080), Mode(2560, 1440) }, 0, w, h, mode);

        /// <summary>
        /// The 1.5–1.8 ratio range admits 16:9 (about 1.78) and 16:10 (1.6) but not 4:3 or 21:9.
        /// fields are extra name-value pairs applied over these defaults.
        /// </summary>
        static OptionResolutionSelector Resolutions(params object[] fields)
            => StandIn.Fill(StandIn.Asset<OptionResolutionSelector>("Resolution", "_ratioRange", new Vector2(1.5f, 1.8f),
                "_validResolutions", new List<SResolution> { Res(1280, 720), Res(1600, 900), Res(1920, 1080), Res(2560, 1440), Res(3840, 2160) }), fields);

        // The dropdown as its prefab holds it: an entry prefab (button, UI, label view), the entry list and the controller.
        OptionDropdownSelectorController Dropdown(OptionSheet sheet)
        {
            GameObject item = Go("Entry");
            item.SetActive(false);
            var label = StandIn.Add<OptionDropdownLabelView>(item, "_target", item.AddComponent<LocalizeStringValueTarget>(), "_fallback", item.AddComponent<StringTarget>());
            var ui = StandIn.Add<OptionDropdownItemUI>(item, "_elements", new List<OptionDropdownItemView> { label });
            var entry = StandIn.Add<OptionDropdownItemsSelectorItem>(item, "_button", item.AddComponent<LButton>(), "_ui", ui);
            // The private nested pooler is made without running a constructor and gets only its
            // entry prefab.
            object pooler = RuntimeHelpers.GetUninitializedObject(typeof(OptionDropdownItemsSelector).GetNestedType("OptionDropdownSelectorItemPooler", BindingFlags.NonPublic));
            StandIn.Set(pooler, "_prefab", entry);
            _list = StandIn.Add<OptionDropdownItemsSelector>(Go("List"), "_pooler", pooler);
            GameObject go = Go("Dropdown");
            var controller = StandIn.Add<OptionDropdownSelectorController>(go, "_needApply", StandIn.Asset<OptionList>("NeedApply"), "_dropdownSelector", _list,
                "_dropdownOpenButton", go.AddComponent<LButton>(), "_dropdownCloseButton", go.AddComponent<LButton>(), "_dropdownIsOpen", go.AddComponent<BoolTarget>());
            controller.SetSheet(sheet);
            return controller;
        }

        static string[] Offered(IOptionDropdownProvider provider)
        {
            var options = new List<SOptionDropdownData>();
            // The first argument is left at its default, and only each option's UniqueId is kept.
            provider.TryFillOptions(default, options);
            return options.Select(o => o.UniqueId).ToArray();
        }

        /// <summary>
        /// Plain-text fallback of each active entry; the refresh rate test reads its localized
        /// entries through LocalizeStringValueTarget instead.
        /// </summary>
        string[] Entries() => _list.gameObject.GetComponentsInChildren<StringTarget>().Select(t => t.GetValue()).ToArray();

        /// <summary>
        /// Clicks the entry at index among the list's active buttons, as a user pick would.
        /// </summary>
        void Choose(int index) => _list.gameObject.GetComponentsInChildren<LButton>()[index].onClick.Invoke();

        [Fact]
        public void PickAResolution()
        {
            Device(1920, 1080, FullScreenMode.Windowed);
            OptionResolutionSelector resolution = Resolutions();
            OptionSheet sheet = Sheet("Resolution", resolution);
            Dropdown(sheet);
            // Windowed lists the valid sizes smallest first; 3840x2160 is listed but not offered
            // on this 2560x1440 display.
            Assert.Equal(new[] { "1280 x 720", "1600 x 900", "1920 x 1080", "2560 x 1440" }, Entries());

            // Choose(1) picks 1600 x 900. Applying starts an async change, so the width is still
            // 1920 until two frames pass, after which nothing is pending.
            Choose(1);
            Assert.True(resolution.PerformApply(sheet));
            Assert.True(resolution.TryGetAsync(out _));
            Assert.Equal(1920, Screen.width);
            StandIn.Frame(2);
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            Assert.False(resolution.TryGetAsync(out _));
        }

        [Fact]
        public void PickTheWindowMode()
        {
            OptionFullScreenModeSelector mode = StandIn.Asset<OptionFullScreenModeSelector>("Mode",
                "_modes", new List<FullScreenMode> { FullScreenMode.ExclusiveFullScreen, FullScreenMode.FullScreenWindow, FullScreenMode.Windowed });
            OptionSheet sheet = Sheet("Mode", mode);
            Dropdown(sheet);
            // Modes are offered in list order under their enum names.
            Assert.Equal(new[] { "ExclusiveFullScreen", "FullScreenWindow", "Windowed" }, Entries());

            Choose(2);
            Assert.True(mode.PerformApply(sheet));
            Assert.True(mode.TryGetAsync(out _));
            StandIn.Frame(2);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            Assert.False(mode.TryGetAsync(out _));

            // The mode is not saved: Serialize gives an empty string. Loading then takes the
            // current screen mode as the selection, once a frame has passed.
            Assert.Equal("", mode.Serialize());
            Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
            StandIn.Frame();
            mode.Deserialize("{}");
            Assert.True(mode.TryGetValue(out string loaded));
            Assert.Equal("ExclusiveFullScreen", loaded);
        }

        [Fact]
        public void PickTheMonitor()
        {
            Screen.SetUp(new[] { Display("A", 1920, 1080), Display("B", 2560, 1440) }, new[] { Mode(1920, 1080) }, 0, 1920, 1080, FullScreenMode.FullScreenWindow);
            OptionMonitorSelector monitor = StandIn.Asset<OptionMonitorSelector>("Monitor");
            OptionSheet sheet = Sheet("Monitor", monitor);
            Dropdown(sheet);
            // Each display shows as its index and quoted name.
            Assert.Equal(new[] { "[0] \"A\"", "[1] \"B\"" }, Entries());

            // The move to display B lands one frame after apply.
            Choose(1);
            Assert.True(monitor.PerformApply(sheet));
            Assert.True(monitor.TryGetAsync(out _));
            Assert.Equal("A", Screen.mainWindowDisplayInfo.name);
            StandIn.Frame();
            Assert.Equal("B", Screen.mainWindowDisplayInfo.name);
            Assert.False(monitor.TryGetAsync(out _));
        }

        [Fact]
        public void PickARefreshRate()
        {
            Screen.SetUp(new[] { Display("A", 1920, 1080, 144) }, new[] { Mode(1920, 1080) }, 0, 1920, 1080, FullScreenMode.Windowed);
            // English locale with a Screen table whose rate entry formats {rate} followed by Hz;
            // the selector fills the rate smart key through _variable and labels entries with this
            // handler.
            Locale en = Locale.CreateLocale("en");
            LocalizationSettings.AvailableLocales.AddLocale(en);
            LocalizationSettings.SelectedLocale = en;
            StringTable table = ScriptableObject.CreateInstance<StringTable>();
            table.LocaleIdentifier = "en";
            table.AddEntry("rate", "{rate} Hz");
            table.SharedData.TableCollectionName = "Screen";
            LocalizationSettings.StringDatabase.Tables.Add(table);
            LocalizedStringHandler label = new LocalizedStringHandler();
            label.Set("Screen", "rate");
            OptionRefreshRateSelector rate = StandIn.Asset<OptionRefreshRateSelector>("Rate",
                "_variable", StandIn.Asset<LocalizeVariableDescription>("Rate", "_smartKey", "rate"), "_handler", label);
            OptionSheet sheet = Sheet("Rate", rate);
            Dropdown(sheet);
            // Windowed on a 144 Hz display, the list runs from 144 down to 60.
            Assert.Equal(new[] { "144 Hz", "135 Hz", "120 Hz", "105 Hz", "90 Hz", "75 Hz", "72 Hz", "60 Hz" },
                _list.gameObject.GetComponentsInChildren<LocalizeStringValueTarget>().Select(t => t.GetValue().GetLocalizedString()));

            // Choose(6) is "72 Hz": the limit becomes 72 with vSyncCount 2, matching 144 / 72, and
            // the applied value reads back as "72".
            Choose(6);
            Assert.True(rate.PerformApply(sheet));
            Assert.Equal((72, 2), (Application.targetFrameRate, QualitySettings.vSyncCount));
            Assert.Equal("72", rate.GetAppliedValue());
        }

        [Fact]
        public void KeepTheScreenAtAValidResolution()
        {
            Device(1920, 1080, FullScreenMode.Windowed);
            var warnings = new List<string>();
            // Collects warnings; each forced size change is expected to log one.
            System.Action<string, string, LogType> log = (message, _, type) => { if (type == LogType.Warning) warnings.Add(message); };
            Application.logMessageReceived += log;
            try
            {
                // A change still landing on enable is waited for, then the size is judged.
                ScreenResolutionUtility.SetResolutionAsync(1680, 1050);
                StandIn.Add<OptionScreenResolutionForce>(Go("Canvas"), "_optionDisplay", Sheet("Page", Sheet("Resolution", Resolutions())));
                StandIn.Frame();
                // 1680x1050 lands in the first frame. One frame later it is replaced with
                // 1600x900, because 1680x1050 has a valid ratio (1.6) but is not listed.
                Assert.Equal((1680, 1050), (Screen.width, Screen.height));
                StandIn.Frame();
                Assert.Equal((1600, 900), (Screen.width, Screen.height));
                Assert.Single(warnings);

                // The window resized: a valid size is left, an invalid one replaced.
                Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
                StandIn.Frame(3);
                Assert.Equal((1920, 1080), (Screen.width, Screen.height));
                // 2000x1125 has a ratio of about 1.78 but is not listed; it is brought back to
                // 1920x1080 and logs the second warning.
                Screen.SetResolution(2000, 1125, FullScreenMode.Windowed);
                StandIn.Frame(3);
                Assert.Equal((1920, 1080), (Screen.width, Screen.height));
                Assert.Equal(2, warnings.Count);
            }
            finally { Application.logMessageReceived -= log; }

            // A page with no Resolution sheet leaves the force component disabled as soon as it is
            // added.
            Assert.False(StandIn.Add<OptionScreenResolutionForce>(Go("Canvas"), "_optionDisplay", Sheet("Audio")).enabled);
        }

        [Fact]
        public void ResolutionValidityClosestAndLoad()
        {
            Device(1680, 1050, FullScreenMode.Windowed);
            OptionResolutionSelector resolution = Resolutions();
            // 1280x800 is 1.6 and in range; 2560x1080 (about 2.37) and 1024x768 (about 1.33) fall
            // outside; a zero height is rejected.
            Assert.True(resolution.IsRatioValid(Res(1280, 800)));
            Assert.False(resolution.IsRatioValid(Res(2560, 1080)));
            Assert.False(resolution.IsRatioValid(Res(1024, 768)));
            Assert.False(resolution.IsRatioValid(Res(1920, 0)));
            // A size must also be listed: 1680x1050 has a good ratio but is not. An asset given
            // only a list accepts 1920x1080 with its default ratio range.
            Assert.True(resolution.IsResolutionValid(Res(1920, 1080)));
            Assert.False(resolution.IsResolutionValid(Res(1680, 1050)));
            Assert.True(StandIn.Asset<OptionResolutionSelector>("Default", "_validResolutions", new List<SResolution> { Res(1920, 1080) }).IsResolutionValid(Res(1920, 1080)));
            // Sizes of equal height are ordered by width.
            Assert.True(Res(1728, 1080).CompareTo(Res(1920, 1080)) < 0 && Res(1920, 1080).CompareTo(Res(1728, 1080)) > 0);

            // A listed size is its own closest; 3840x2160 maps to 2560x1440, the size of this
            // display.
            Assert.True(resolution.TryGetClosestValidResolution(Res(1600, 900), out SResolution closest));
            Assert.Equal(Res(1600, 900), closest);
            Assert.True(resolution.TryGetClosestValidResolution(Res(3840, 2160), out closest));
            Assert.Equal(Res(2560, 1440), closest);

            // "800 x 600" is rejected, and out gives the current screen size.
            Assert.False(resolution.TryGetValue("800 x 600", out closest));
            Assert.Equal(Res(1680, 1050), closest);

            // Loading an empty save moves the screen to 1600x900 two frames later, as the force
            // component did from the same size, and selects it.
            resolution.Deserialize("");
            StandIn.Frame(2);
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            Assert.True(resolution.TryGetValue(out string loaded));
            Assert.Equal("1600 x 900", loaded);
        }

        [Fact]
        public void ExclusiveFullScreenOffersRatioValidModesHighestFirst()
        {
            Device(1920, 1080, FullScreenMode.ExclusiveFullScreen);
            // Exclusive fullscreen offers modes highest first. _useValidHeightOnly also admits
            // 1728x1080, whose height is listed and whose ratio, 1.6, is in range; _maxItems 2
            // keeps the two highest.
            Assert.Equal(new[] { "2560 x 1440", "1920 x 1080", "1600 x 900", "1280 x 720" }, Offered(Resolutions()));
            Assert.Equal(new[] { "2560 x 1440", "1920 x 1080", "1728 x 1080", "1600 x 900", "1280 x 720" }, Offered(Resolutions("_useValidHeightOnly", true)));
            Assert.Equal(new[] { "2560 x 1440", "1920 x 1080" }, Offered(Resolutions("_maxItems", 2)));
            // With only 3840x2160 listed, no mode matches, and every mode whose ratio is in range
            // is offered, adding 1680x1050; 2560x1080 stays out because of its ratio.
            Assert.Equal(new[] { "2560 x 1440", "1920 x 1080", "1728 x 1080", "1680 x 1050", "1600 x 900", "1280 x 720" },
                Offered(Resolutions("_validResolutions", new List<SResolution> { Res(3840, 2160) })));
        }

        [Theory]
        [InlineData(FullScreenMode.Windowed)]
        [InlineData(FullScreenMode.ExclusiveFullScreen)]
        public void ResetKeepsASizeChangeAskedInTheSameFrameAsTheRate(FullScreenMode mode)
        {
            // Starting at 1600x900, one frame after Clear the screen is 1920x1080 in both modes,
            // so the size asked for by the resolution reset survives the rate reset made in the
            // same frame.
            Device(1600, 900, mode);
            Sheet("Page", Sheet("Resolution", Resolutions()), Sheet("Rate", StandIn.Asset<OptionRefreshRateSelector>("Rate"))).Clear();
            StandIn.Frame();
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        }

        [Fact]
        public void RefreshRateListAndVSync()
        {
            Screen.SetUp(new[] { Display("A", 1920, 1080) }, new[] { Mode(1920, 1080), Mode(1920, 1080, 120), Mode(1920, 1080, 144) }, 0, 1920, 1080, FullScreenMode.ExclusiveFullScreen);
            // With _step 0, the modes give 144, 120 and 60, and 72 is 144 / 2.
            OptionRefreshRateSelector rate = StandIn.Asset<OptionRefreshRateSelector>("Rate", "_step", 0);
            // Exclusive fullscreen offers every rate of the current size and their divisions.
            Assert.Equal(new[] { "144", "120", "72", "60" }, Offered(rate));

            // On a 144 Hz display 135 does not divide 144; the limit becomes 135 with vSyncCount
            // 0.
            Screen.SetUp(new[] { Display("A", 1920, 1080, 144) }, new[] { Mode(1920, 1080) }, 0, 1920, 1080, FullScreenMode.Windowed);
            rate.SetValue("135");
            rate.PerformApply(null);
            Assert.Equal((135, 0), (Application.targetFrameRate, QualitySettings.vSyncCount));
            Assert.Equal("135", rate.GetAppliedValue());
            // Below the simulation rate the frame limit is held at it.
            rate.SetValue("48");
            // vSyncCount 3 matches 144 / 48, while the limit reads 50.
            rate.PerformApply(null);
            Assert.Equal((50, 3), (Application.targetFrameRate, QualitySettings.vSyncCount));
        }
    }
}
