/*
 * Checks how option pages are shown and walked. List controllers build one pooled row per sheet,
 * and selector views take controllers from a pooler and let them go. Setup transitions point
 * references at a valid sheet, and bridges display it. Forced updates push applied values back
 * into views. Platform-ignore data and groups shape lookups, filling and serialization. The
 * builders at the top wire scene objects and assets through StandIn and reach private nested types
 * by reflection; each Fact builds its own graph on the reset host. Labels, Shown and Order read
 * only active objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Rentetor.Tools.FSM;
using Rentetor.Tools.GUI;
using Rentetor.Tools.Localization;
using Rentetor.Tools.ValueTarget;
using Rentetor.Tools.Values;
using UnityEngine;
using Xunit;
using static UnityEngine.RuntimePlatform;

namespace Rentetor.Tools.Options.Tests
{
    public class PageTests : HostTest
    {
        /// <summary>
        /// Option data whose validity is its public Ok flag, so a sheet holding one can be switched
        /// between failing and passing at run time.
        /// </summary>
        class Valid : OptionData, IOptionValid
        {
            public bool Ok;
            public bool CheckIsValid(OptionSheet sheet) => Ok;
        }

        /// <summary>
        /// Change list given to every controller built by Toggle; input through a controller should
        /// add that controller's sheet here, so reading it shows which sheet the controller is
        /// bound to.
        /// </summary>
        readonly OptionList _needApply = StandIn.Asset<OptionList>("NeedApply");

        /// <summary>
        /// Each sheet gets its own LocalizedStringHandler instance as label, so Labels results can
        /// be matched to sheets by handler.
        /// </summary>
        static OptionSheet Labelled(string name, params OptionData[] data)
            => StandIn.Fill(Sheet(name, data), "_label", new LocalizedStringHandler());

        /// <summary>
        /// Toggle data defaulting to false and writing into flag, or into a fresh BoolValue when
        /// none is passed.
        /// </summary>
        static OptionBoolSelector Bool(BoolValue flag = null)
            => StandIn.Asset<OptionBoolSelector>("toggle", "_default", new BoolValueRef(false), "_target", flag ?? StandIn.Asset<BoolValue>("flag"));

        /// <summary>
        /// Templates start inactive; a test that uses one directly, as the selector-view and
        /// forced-update tests do, activates it itself.
        /// </summary>
        static GameObject Prefab(string name)
        {
            GameObject go = Go(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>
        /// Toggle controller prefab: BoolTarget is what the controller displays, BoolTargetGetter
        /// is where input enters, and edits are reported to _needApply.
        /// </summary>
        GameObject Toggle()
        {
            GameObject go = Prefab("Toggle");
            StandIn.Add<OptionBoolSelectorController>(go, "_target", StandIn.Add<BoolTarget>(go), "_getter", StandIn.Add<BoolTargetGetter>(go), "_needApply", _needApply);
            return go;
        }

        /// <summary>
        /// Each call builds a new toggle prefab and a new pooler around it, so sheets share
        /// controllers only when they share the returned asset, as A and B do in the first test.
        /// </summary>
        OptionDataSelectorControllerPoolerData Pool() => StandIn.Asset<OptionDataSelectorControllerPoolerData>("pool",
            "_value", StandIn.New<OptionSelectorControllerPooler>("_prefab", Toggle().GetComponent<OptionSelectorController>()));

        /// <summary>
        /// Row prefab with a label child and a slot child, fed by one OptionUI. The row pooler is a
        /// private nested type created by reflection. Without a separator, the separator pooler
        /// gets a null prefab.
        /// </summary>
        static OptionListController List(OptionList entries, GameObject separator = null)
        {
            GameObject row = Prefab("Row"), label = Go("Label", row.transform), slot = Go("Slot", row.transform);
            OptionUI ui = StandIn.Add<OptionUI>(row, "_elements", new List<OptionUiElement> {
                StandIn.Add<OptionLabelView>(label, "_target", StandIn.Add<LocalizeStringValueTarget>(label)),
                StandIn.Add<OptionSelectorView>(slot, "_root", slot.transform) });
            Type type = typeof(OptionListController).GetNestedType("ControllerItemPooler", BindingFlags.NonPublic);
            object rowPooler = Activator.CreateInstance(type, BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { 0 }, null);
            StandIn.Set(rowPooler, "_prefab", StandIn.Add<OptionControllerItem>(row, "_ui", ui));
            return StandIn.Add<OptionListController>(Go("List"), "_entries", entries, "_pooler", rowPooler,
                "_separatorPooler", StandIn.New<TransformPooler>("_prefab", separator?.GetComponent<PoolableTransform>()));
        }

        /// <summary>
        /// Label handler of each active LocalizeStringValueTarget under root, in hierarchy order:
        /// one per shown row or bridge.
        /// </summary>
        static LocalizedStringHandler[] Labels(Component root)
            => Array.ConvertAll(root.gameObject.GetComponentsInChildren<LocalizeStringValueTarget>(), t => t.GetValue());

        /// <summary>
        /// Names of the active children in order, each followed by a space; two rows with a
        /// separator give "Row(Clone) Separator(Clone) Row(Clone) ".
        /// </summary>
        static string Order(Transform root)
        {
            string names = "";
            for (int i = 0; i < root.childCount; i++)
                names += root.GetChild(i).gameObject.activeSelf ? root.GetChild(i).name + " " : "";
            return names;
        }

        static T[] Shown<T>(Component root) => root.gameObject.GetComponentsInChildren<T>();

        /// <summary>
        /// Wraps the transition in a one-state StateMachine on a new object; the assertions after
        /// each call expect the transition to have run by the time Add returns.
        /// </summary>
        static void Run(TransitionView transition)
            => StandIn.Add<StateMachine>(Go("Fsm"), "_states", new List<StateMachine.State> { new StateMachine.State { Transitions = { transition } } });

        [Fact]
        public void ListShowsARowASheetWithItsLabelAndPooledController()
        {
            // Both sheets draw controllers from this one pool, which lets A's controller be reused
            // when A comes back.
            OptionDataSelectorControllerPoolerData pool = Pool();
            OptionSheet a = Labelled("A", Bool(), pool), b = Labelled("B", Bool(), pool);
            OptionList entries = StandIn.Asset<OptionList>("Entries", "_value", new List<OptionSheet> { a, b });
            GameObject separator = Prefab("Separator");
            StandIn.Add<PoolableTransform>(separator);
            OptionListController list = List(entries, separator);

            // One row per sheet in entry order, with a separator only between rows.
            Assert.Equal(new[] { a.Label, b.Label }, Labels(list));
            Assert.Equal("Row(Clone) Separator(Clone) Row(Clone) ", Order(list.transform));
            // controllers[0] is A's and controllers[1] is B's; each sits under its row's Slot, the
            // selector view's _root.
            OptionSelectorController[] controllers = Shown<OptionSelectorController>(list);
            Assert.Equal("Slot", controllers[1].transform.parent.name);

            // A's row goes: its row now shows B and keeps its controller, set up with B.
            entries.Register(a, false);
            Assert.Equal(new[] { b.Label }, Labels(list));
            Assert.Equal(new[] { controllers[0] }, Shown<OptionSelectorController>(list));
            Assert.Equal("Row(Clone) ", Order(list.transform));
            // Input through the kept controller puts B in _needApply, so the controller was
            // rebound to B rather than left on A.
            controllers[0].GetComponent<BoolTargetGetter>().SetValue(true);
            Assert.Equal(new[] { b }, _needApply.GetValue);

            // A comes back with the controller given back to the pool.
            entries.Register(a, true);
            // A is appended after B and takes controllers[1] back from the pool; B's row still
            // shows the true set above, so moving B into the first row kept its value.
            Assert.Equal(new[] { b.Label, a.Label }, Labels(list));
            Assert.Same(controllers[1], Shown<OptionSelectorController>(list)[1]);
            Assert.True(Shown<BoolTarget>(list)[0].GetValue());
        }

        [Fact]
        public void SelectorViewFreesOrDestroysTheControllerItDrops()
        {
            // plain holds no pool data, so a view given it shows no controller.
            OptionSheet sheet = Sheet("A", Bool(), Pool()), plain = Sheet("Plain");
            GameObject slot = Go("Slot"), preset = Toggle();
            preset.transform.SetParent(slot.transform);
            preset.SetActive(true);
            // The preset controller is placed by hand, not taken from a pooler.
            OptionSelectorView view = StandIn.Add<OptionSelectorView>(slot, "_root", slot.transform, "_controller", preset.GetComponent<OptionSelectorController>());

            // A controller from no pooler is destroyed; one from a pooler goes back to it and comes out again.
            view.SetInstance(sheet);
            // Unity's overloaded == reports a destroyed object as null.
            Assert.True(preset == null);
            OptionSelectorController pooled = Assert.Single(Shown<OptionSelectorController>(slot.transform));
            view.SetInstance(plain);
            Assert.Empty(Shown<OptionSelectorController>(slot.transform));
            view.SetInstance(sheet);
            Assert.Same(pooled, Assert.Single(Shown<OptionSelectorController>(slot.transform)));
        }

        [Fact]
        public void ReferencesTakeTheirFirstValidSheetAndBridgesShowIt()
        {
            // test starts with Ok false, so failing is invalid at first.
            Valid test = StandIn.Asset<Valid>("test");
            // passing holds a Valid with Ok set plus the sub sheet; untested holds no validity
            // data at all.
            OptionSheet sub = Labelled("Sub", Bool(), Pool()), failing = Labelled("Failing", test),
                passing = Labelled("Passing", StandIn.Asset<Valid>("pass", "Ok", true), sub), untested = Labelled("Untested");
            OptionReference first = StandIn.Asset<OptionReference>("first"), fallback = StandIn.Asset<OptionReference>("fallback"),
                none = StandIn.Asset<OptionReference>("none");
            // ReferenceTargets is private, so the target list is a List of it built by reflection;
            // each entry pairs a reference with the sheets it may take, in order.
            Type type = typeof(OptionSetupReferencesTransition).GetNestedType("ReferenceTargets", BindingFlags.NonPublic);
            IList targets = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach ((OptionReference reference, OptionSheet[] sheets) in new[] { (first, new[] { failing, passing, untested }),
                (fallback, new[] { failing, untested }), (none, new[] { failing }) })
                targets.Add(StandIn.Fill(Activator.CreateInstance(type), "Reference", reference, "Sheets", new List<OptionSheet>(sheets)));
            OptionSetupReferencesTransition transition = StandIn.Add<OptionSetupReferencesTransition>(Go("Setup"), "_references", targets);

            // The bridge follows first: its label view shows the resolved sheet's label, and its
            // nested view fills the nested list with that sheet's own sheets.
            GameObject screen = Go("Screen"), label = Go("Label", screen.transform);
            OptionListController nested = List(null);
            StandIn.Add<OptionBridge>(screen, "_reference", first, "_ui", StandIn.Add<OptionUI>(screen, "_elements", new List<OptionUiElement> {
                StandIn.Add<OptionLabelView>(label, "_target", StandIn.Add<LocalizeStringValueTarget>(label)),
                StandIn.Add<OptionNestedView>(screen, "_list", nested) }));

            Run(transition);
            // first skips failing and takes passing; fallback lands on untested, so a sheet
            // without validity data counts as valid; none finds no valid sheet and resolves to
            // null.
            Assert.Equal(new[] { passing, untested, null }, new[] { first.GetObject(), fallback.GetObject(), none.GetObject() });
            Assert.Equal(new[] { passing.Label }, Labels(screen.transform));
            // passing's own sheet, sub, shows in the nested list with a single pooled controller.
            Assert.Equal(new[] { sub.Label }, Labels(nested.transform));
            Assert.Single(Shown<OptionSelectorController>(nested.transform));

            // With failing now valid and listed first everywhere, every reference takes it. The
            // bridge follows, and the nested list empties because failing holds no sheets.
            test.Ok = true;
            Run(transition);
            Assert.Equal(new[] { failing, failing, failing }, new[] { first.GetObject(), fallback.GetObject(), none.GetObject() });
            Assert.Equal(new[] { failing.Label }, Labels(screen.transform));
            Assert.Empty(Labels(nested.transform));
        }

        [Fact]
        public void ForcedUpdateShowsTheAppliedValuesAgain()
        {
            BoolValue flag = StandIn.Asset<BoolValue>("flag");
            OptionBoolSelector toggle = Bool(flag);
            OptionSheet vsync = Sheet("VSync", toggle), page = Sheet("Page", vsync);
            GameObject view = Toggle();
            view.SetActive(true);
            view.GetComponent<OptionSelectorController>().SetSheet(vsync);
            // The view now shows false while the applied flag holds true, so the two differ before
            // the update.
            view.GetComponent<BoolTargetGetter>().SetValue(false);
            flag.SetValue(true);

            // The update is given only page, which holds vsync as a nested sheet.
            OptionForceOptionUpdateTransition update = StandIn.Add<OptionForceOptionUpdateTransition>(Go("Update"), "_options", new List<OptionSheet> { page });
            // Without _callRecursively only page itself is refreshed, so the view of nested vsync
            // keeps false; with it, both the view and the toggle's selection return to the flag's
            // true.
            Run(update);
            Assert.False(view.GetComponent<BoolTarget>().GetValue());
            StandIn.Set(update, "_callRecursively", true);
            Run(update);
            Assert.True(view.GetComponent<BoolTarget>().GetValue());
            Assert.True(toggle.TryGetValue(out bool selected) && selected);
        }

        /// <summary>
        /// With _exclude true, data is ignored on the listed platforms; with false, on every other
        /// platform, as the loop below shows.
        /// </summary>
        static OptionIgnorePlatform Ignore(bool exclude, params RuntimePlatform[] platforms)
            => StandIn.Asset<OptionIgnorePlatform>("ignore", "_exclude", exclude, "_platforms", new List<RuntimePlatform>(platforms));

        [Fact]
        public void SheetsIgnoredOnThisPlatformLeaveTheirPage()
        {
            // desktop is kept only on Windows and Linux. mobile is dropped on Windows, and its
            // ignore data sits inside a group, which still counts.
            OptionSheet desktop = Sheet("Desktop", Ignore(false, WindowsPlayer, LinuxPlayer), Bool()),
                mobile = Sheet("Mobile", StandIn.Asset<OptionDataGroup>("group", "_data", new List<OptionData> { Ignore(true, WindowsPlayer) }), Bool()),
                page = Sheet("Page", desktop, mobile);

            // Windows shows desktop and hides mobile; Android does the reverse.
            foreach ((RuntimePlatform platform, OptionSheet shown, OptionSheet hidden) in new[] { (WindowsPlayer, desktop, mobile), (Android, mobile, desktop) })
            {
                Application.platform = platform;
                List<OptionSheet> datas = new List<OptionSheet>(), values = new List<OptionSheet>();
                page.FillDatas(datas);
                page.FillValues(values);
                Assert.Equal(new[] { shown }, datas);
                Assert.Equal(new[] { shown }, values);
                Assert.True(page.Contains(shown));
                // The hidden sheet is not found, whether asked for as a sheet or as plain
                // OptionData.
                Assert.False(page.Contains(hidden) || page.Contains((OptionData)hidden));
                // The hidden sheet is left out of serialization too, and the shown one is the
                // first entry.
                Assert.StartsWith($"{{\"Entries\":[{{\"EntryId\":\"{shown.name}\"", page.Serialize());
                Assert.DoesNotContain(hidden.name, page.Serialize());
            }
        }

        [Fact]
        public void SheetLookupsWalkGroupsAndSkipIgnoredData()
        {
            OptionBoolSelector toggle = Bool();
            OptionDataSelectorControllerPoolerData pool = Pool();
            OptionSheet hidden = Sheet("Hidden", Ignore(true, WindowsPlayer));
            OptionDataGroup inner = StandIn.Asset<OptionDataGroup>("inner", "_data", new List<OptionData> { pool, hidden });
            // The data sits two groups deep: outer holds toggle and inner, and inner holds pool
            // and an ignored sheet.
            OptionSheet sheet = Sheet("Sheet", Sheet("Shown"), StandIn.Asset<OptionDataGroup>("outer", "_data", new List<OptionData> { toggle, inner }));

            // Typed lookups search nested groups. Data is found by its own type; values by what
            // the data exposes: the pool's pooler, and the toggle as IOptionApply.
            Assert.True(sheet.TryGetData(out OptionDataSelectorControllerPoolerData data) && data == pool);
            Assert.True(sheet.TryGetValue(out OptionSelectorControllerPooler pooler) && pooler == pool.Value);
            Assert.True(sheet.TryGetValue(out IOptionApply apply) && apply == (object)toggle);
            Assert.True(sheet.Contains(toggle) && sheet.Contains(inner) && sheet.Contains(pool.Value) && sheet.Contains<IOptionApply>(toggle));
            // hidden carries Ignore(true, WindowsPlayer) and is not found, so the platform the
            // host resets to is WindowsPlayer, and ignored data drops out of lookups.
            Assert.False(sheet.Contains(hidden));
            List<OptionSheet> sheets = new List<OptionSheet>();
            // FillValues yields only Shown; hidden is ignored.
            sheet.FillValues(sheets);
            Assert.Equal("Shown", Assert.Single(sheets).name);
        }
    }
}
