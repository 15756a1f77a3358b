/*
 * Tests for the option selectors and their UI controllers. They cover what each control shows,
 * when a sheet enters or leaves the need-apply list, how volume options reach audio buses and
 * VCAs, and how state-machine transitions and activators apply, revert or move on when option
 * changes are pending. Each test builds its objects through StandIn the way a loaded scene would.
 * Components are filled while their object is inactive, so Awake and OnEnable see the serialized
 * fields, and the test drives the controls through getters.
 */
using System.Linq;
using Rentetor.Tools.Audio;
using Rentetor.Tools.FSM;
using Rentetor.Tools.Values;
using Rentetor.Tools.ValueTarget;
using UnityEngine;
using Xunit;

namespace Rentetor.Tools.Options.Tests
{
    public class ChooseApplyTests : HostTest
    {
        /// <summary>
        /// A UI target component on its own object, filled and enabled as the loader would leave
        /// it.
        /// </summary>
        static T Ui<T>() where T : Component => StandIn.Add<T>(Go(typeof(T).Name));

        /// <summary>
        /// Builds a selector controller with its serialized fields plus the need-apply list. The
        /// object is switched on before SetSheet, so the controller is already enabled when it
        /// receives the sheet.
        /// </summary>
        static T Controller<T>(OptionSheet sheet, OptionList needApply, params object[] fields) where T : OptionSelectorController
        {
            GameObject go = Go(typeof(T).Name);
            go.SetActive(false);
            T controller = StandIn.Add<T>(go, fields.Concat(new object[] { "_needApply", needApply }).ToArray());
            go.SetActive(true);
            controller.SetSheet(sheet);
            return controller;
        }

        /// <summary>
        /// A toggle control: the BoolTarget is what the UI shows, and the getter on the same object
        /// is what the controller reads. The getter is returned so the test can act as the user
        /// clicking.
        /// </summary>
        static BoolTargetGetter Toggle(OptionSheet sheet, OptionList needApply, out BoolTarget shown)
        {
            shown = Ui<BoolTarget>();
            BoolTargetGetter getter = StandIn.Add<BoolTargetGetter>(shown.gameObject);
            Controller<OptionBoolSelectorController>(sheet, needApply, "_target", shown, "_getter", getter);
            return getter;
        }

        /// <summary>
        /// A sheet holding one bool selector that writes to the given flag; the selector is handed
        /// back through the out parameter.
        /// </summary>
        static OptionSheet Flag(string name, BoolValue flag, out OptionBoolSelector toggle)
            => Sheet(name, toggle = StandIn.Asset<OptionBoolSelector>(name, "_target", flag));

        /// <summary>
        /// A flow condition over the given list that needs every listed data item in a sheet.
        /// </summary>
        static OptionFlowCondition Condition(OptionList list, params OptionData[] contains)
            => StandIn.Asset<OptionFlowCondition>("condition", "_register", list, "_contains", contains.ToList());

        /// <summary>
        /// The bus and VCA lists are appended after the caller's fields, so callers pass only
        /// range, steps or default.
        /// </summary>
        static OptionAudioVolumeSelector Volume(FmodAudioBusHandle[] bus, FmodAudioVCAHandle[] vca, params object[] fields)
            => StandIn.Asset<OptionAudioVolumeSelector>("volume", fields.Concat(new object[] { "_bus", bus.ToList(), "_vca", vca.ToList() }).ToArray());

        /// <summary>
        /// The machine's object stays inactive so the test can finish wiring states before it
        /// starts; the caller activates it.
        /// </summary>
        static StateMachine Machine(params StateMachine.State[] states)
        {
            GameObject go = Go("Menu");
            go.SetActive(false);
            return StandIn.Add<StateMachine>(go, "_states", states.ToList());
        }

        /// <summary>
        /// The flag starts false, so true differs and puts the sheet in need-apply, and going back
        /// to false takes it out again.
        /// </summary>
        [Fact]
        public void ToggleShowsChoiceAndEntersNeedApplyWhileItDiffers()
        {
            OptionList needApply = StandIn.Asset<OptionList>("NeedApply");
            OptionSheet vsync = Flag("VSync", StandIn.Asset<BoolValue>("flag"), out _);
            BoolTargetGetter getter = Toggle(vsync, needApply, out BoolTarget shown);

            getter.SetValue(true);
            Assert.True(shown.GetValue());
            Assert.Equal(new[] { vsync }, needApply.GetValue);

            getter.SetValue(false);
            Assert.False(shown.GetValue());
            Assert.Empty(needApply.GetValue);
        }

        /// <summary>
        /// With range 0..1 and 11 steps there are 10 intervals, so each step is (1 - 0) / 10 = 0.1
        /// and the step range is 0..10.
        /// </summary>
        [Fact]
        public void SliderStepBecomesValueInRange()
        {
            OptionList needApply = StandIn.Asset<OptionList>("NeedApply");
            OptionSliderSelector slider = StandIn.Asset<OptionSliderSelector>("slider", "_target", StandIn.Asset<FloatValue>("level"),
                "_range", new Vector2ValueRef(new Vector2(0, 1)), "_steps", new IntValueRef(11));
            OptionSheet sheet = Sheet("Level", slider);
            FloatTarget stepValue = Ui<FloatTarget>(), value = Ui<FloatTarget>(), step = Ui<FloatTarget>();
            Vector2Target range = Ui<Vector2Target>(), stepRange = Ui<Vector2Target>();
            IntTarget steps = Ui<IntTarget>();
            FloatTargetGetter getter = StandIn.Add<FloatTargetGetter>(stepValue.gameObject);
            Controller<OptionSliderSelectorController>(sheet, needApply, "_stepValueTarget", stepValue,
                "_stepValueGetter", getter, "_stepValueRangeTarget", stepRange, "_target", value, "_rangeTarget", range, "_stepsTarget", steps, "_stepTarget", step);

            Assert.Equal(new Vector2(0, 1), range.GetValue());
            Assert.Equal(11, steps.GetValue());
            Assert.Equal(0.1f, step.GetValue(), 5);
            Assert.Equal(new Vector2(0, 10), stepRange.GetValue());

            // Step 3 maps to 0 + 3 × 0.1 = 0.3. The selector holds that value, the value target
            // shows it, and the sheet becomes pending.
            getter.SetValue(3);
            Assert.True(slider.TryGetValue(out float selected));
            Assert.Equal(0.3f, selected, 5);
            Assert.Equal(0.3f, value.GetValue(), 5);
            Assert.Equal(3f, stepValue.GetValue());
            Assert.Equal(new[] { sheet }, needApply.GetValue);
        }

        /// <summary>
        /// A range given high-to-low is shown low-to-high.
        /// </summary>
        [Fact]
        public void SliderShowsAReversedRangeSwapped()
        {
            Vector2Target range = Ui<Vector2Target>();
            Controller<OptionSliderSelectorController>(Sheet("Reversed", StandIn.Asset<OptionSliderSelector>("reversed", "_range", new Vector2ValueRef(new Vector2(1, 0)))),
                StandIn.Asset<OptionList>("NeedApply"), "_rangeTarget", range);
            Assert.Equal(new Vector2(0, 1), range.GetValue());
        }

        /// <summary>
        /// Volume is stored as a mute flag and a 0..1 level. The slider works in gain steps over
        /// the range, and applying pushes both to every bus and VCA.
        /// </summary>
        [Fact]
        public void VolumeGainAndMuteApplyToBusAndVca()
        {
            OptionList needApply = StandIn.Asset<OptionList>("NeedApply");
            FmodAudioBusHandle bus = StandIn.New<FmodAudioBusHandle>("_path", "bus:/Music");
            FmodAudioVCAHandle vca = StandIn.New<FmodAudioVCAHandle>("_path", "vca:/Music");
            OptionAudioVolumeSelector volume = Volume(new[] { bus }, new[] { vca }, "_range", new Vector2ValueRef(new Vector2(-80, 0)), "_steps", new IntValueRef(11));
            OptionSheet sheet = Sheet("Music", volume);
            // The slider and the mute toggle are each one control: what it shows is what its getter reads.
            FloatTarget step = Ui<FloatTarget>(), shown = Ui<FloatTarget>();
            BoolTarget muted = Ui<BoolTarget>();
            FloatTargetGetter gain = StandIn.Add<FloatTargetGetter>(step.gameObject);
            BoolTargetGetter mute = StandIn.Add<BoolTargetGetter>(muted.gameObject);
            Controller<OptionAudioVolumeSelectorController>(sheet, needApply, "_stepValueTarget", step, "_stepValueGetter", gain,
                "_muteGetter", mute, "_target", shown, "_muteTarget", muted);

            gain.SetValue(5); // step 5 of 10 over -80..0: a gain of -40
            Assert.True(volume.TryGetValue(out SVolumeOption selected));
            // The stored level is 5 / 10 = 0.5 with mute still off; only the shown gain uses the
            // -80..0 range.
            Assert.Equal(new SVolumeOption(false, 0.5f), selected);
            Assert.Equal(-40f, shown.GetValue());

            mute.SetValue(true);
            Assert.True(muted.GetValue());
            Assert.Equal(new[] { sheet }, needApply.GetValue);

            // Apply writes level 0.5 and mute on to the bus and the VCA alike.
            Assert.True(volume.PerformApply(sheet));
            Assert.Equal((0.5f, true), (bus.GetVolume(), bus.GetMute()));
            Assert.Equal((0.5f, true), (vca.GetVolume(), vca.GetMute()));

            // Loaded muted at 0.9: a click on mute alone keeps the shown volume, a slider move alone keeps the shown mute.
            volume.SetValue(new SVolumeOption(true, 0.9f));
            // A serialize and deserialize round trip pushes the stored value back to the controls:
            // muted, and level 0.9 shown as step 9 of 10.
            string saved = sheet.Serialize();
            sheet.Deserialize(saved);
            Assert.Equal((true, 9f), (muted.GetValue(), step.GetValue()));
            mute.SetValue(false);
            volume.TryGetValue(out selected);
            Assert.Equal(new SVolumeOption(false, 0.9f), selected);
            // The saved state is loaded again so the slider-only check starts from muted at 0.9.
            sheet.Deserialize(saved);
            gain.SetValue(5);
            volume.TryGetValue(out selected);
            Assert.Equal(new SVolumeOption(true, 0.5f), selected);
        }

        /// <summary>
        /// The first state applies every pending sheet and records it in the applied list; the
        /// second reverts what that list holds.
        /// </summary>
        [Fact]
        public void TransitionsApplyPendingSheetsThenRevertThem()
        {
            OptionList needApply = StandIn.Asset<OptionList>("NeedApply"), applied = StandIn.Asset<OptionList>("Applied");
            BoolValue flag = StandIn.Asset<BoolValue>("flag");
            OptionSheet vsync = Flag("VSync", flag, out _);
            Toggle(vsync, needApply, out _).SetValue(true);
            OptionResolutionSelector resolution = StandIn.Asset<OptionResolutionSelector>("resolution");
            OptionSheet size = Sheet("Size", resolution);
            resolution.SetValue("1280 x 720");
            // Size and Same are put in need-apply directly rather than through a control.
            needApply.Register(size, true);
            OptionSheet same = Flag("Same", StandIn.Asset<BoolValue>("same"), out OptionBoolSelector unchanged);
            // Same is set to false, which it already is, so it is pending without a real change;
            // at the end it leaves need-apply but never reaches the applied list.
            unchanged.SetValue(false);
            needApply.Register(same, true);

            // Neither state has a name; activating the machine enters the first state, whose
            // transition fires at once because need-apply is not empty.
            StateMachine machine = Machine(
                new StateMachine.State { Transitions = { StandIn.Add<OptionPerformActionTransition>(Go("Apply"), "_condition", Condition(needApply),
                    "_action", StandIn.Asset<OptionApplyAction>("apply"), "_register", applied) } },
                new StateMachine.State { Transitions = { StandIn.Add<OptionPerformActionTransition>(Go("Revert"), "_condition", Condition(applied),
                    "_action", StandIn.Asset<OptionRevertAction>("revert")) } });
            machine.gameObject.SetActive(true);

            // The apply waits for the new size before it goes on.
            Assert.True(flag.GetValue);
            Assert.Equal(new[] { vsync }, applied.GetValue);
            // VSync is applied in the same call, but the resolution change lands only with later
            // frames, and the size sheet joins the applied list after it.
            StandIn.Frame(2);
            Assert.Equal((1280, 720), (Screen.width, Screen.height));
            Assert.Equal(new[] { vsync, size }, applied.GetValue);
            Assert.Empty(needApply.GetValue);

            // Moving to the revert state restores the flag and the screen size over two frames,
            // then empties the applied list.
            machine.RequestNextState();
            StandIn.Frame(2);
            Assert.False(flag.GetValue);
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
            Assert.Empty(applied.GetValue);
        }

        /// <summary>
        /// The activator's condition needs a pending sheet containing the VSync toggle's data.
        /// </summary>
        [Fact]
        public void ActivatorMovesMachineOnWhenChangesArePending()
        {
            OptionList needApply = StandIn.Asset<OptionList>("NeedApply");
            OptionSheet vsync = Flag("VSync", StandIn.Asset<BoolValue>("flag"), out OptionBoolSelector toggle);
            BoolTargetGetter getter = Toggle(vsync, needApply, out _);
            OptionStateActivator activator = StandIn.Add<OptionStateActivator>(Go("Activator"), "_optionCondition", Condition(needApply, toggle));
            StateMachine machine = Machine(new StateMachine.State { Name = "Idle", Activators = { activator } },
                new StateMachine.State { Name = "Pending" }, new StateMachine.State { Name = "Done" });
            machine.gameObject.SetActive(true);
            Assert.Equal("Idle", machine.Current.Name);

            getter.SetValue(true);
            Assert.Equal("Pending", machine.Current.Name);

            // Out of its state, the activator no longer listens.
            getter.SetValue(false);
            getter.SetValue(true);
            Assert.Equal("Pending", machine.Current.Name);

            // Back in its state with the change still pending, it moves on at once.
            machine.RequestNextState();
            // Two requests from Pending go through Done and back to Idle, where the activator
            // finds VSync still pending.
            machine.RequestNextState();
            Assert.Equal("Pending", machine.Current.Name);
        }

        /// <summary>
        /// With nothing applied there is nothing to restore, so revert reports false.
        /// </summary>
        [Fact]
        public void RevertWithNothingAppliedDoesNothing()
        {
            OptionSliderSelector slider = StandIn.Asset<OptionSliderSelector>("slider", "_target", StandIn.Asset<FloatValue>("level"));
            Assert.False(slider.PerformRevert(Sheet("Level", slider)));
        }

        /// <summary>
        /// No data means no apply and no async work left to wait on.
        /// </summary>
        [Fact]
        public void ApplyOnAnEmptySheetHasNothingToWaitFor()
        {
            OptionApplyAction apply = StandIn.Asset<OptionApplyAction>("apply");
            Assert.False(apply.Perform(Sheet("Empty")));
            Assert.False(apply.TryGetAsync(out _));
        }

        /// <summary>
        /// A sheet counts only if it holds both a and b, so onlyA never matches. Matching sheets
        /// pop in the order they were registered and are removed from the list.
        /// </summary>
        [Fact]
        public void FlowConditionNeedsAllItsDataAndPopsInListOrder()
        {
            OptionData a = StandIn.Asset<OptionBoolSelector>("a"), b = StandIn.Asset<OptionBoolSelector>("b");
            OptionList list = StandIn.Asset<OptionList>("List");
            OptionFlowCondition condition = Condition(list, a, b);
            OptionSheet onlyA = Sheet("A", a), first = Sheet("AB", a, b), second = Sheet("BA", b, a);
            // A condition with no list is never valid.
            Assert.False(Condition(null, a).IsValid());

            list.Register(onlyA, true);
            Assert.False(condition.IsValid());
            list.Register(first, true);
            list.Register(second, true);
            Assert.True(condition.IsValid());

            Assert.True(condition.TryPopValidOption(out OptionSheet popped));
            Assert.Same(first, popped);
            Assert.True(condition.TryPopValidOption(out popped));
            Assert.Same(second, popped);
            // When nothing matches, the pop fails and clears the out value; the unmatched sheet
            // stays registered.
            Assert.False(condition.TryPopValidOption(out popped));
            Assert.Null(popped);
            Assert.Equal(new[] { onlyA }, list.GetValue);
        }

        /// <summary>
        /// With no bus the applied value comes from the VCA; with neither, the serialized default
        /// is returned.
        /// </summary>
        [Fact]
        public void VolumeIsReadFromTheFirstVcaWithoutABusElseTheDefault()
        {
            FmodAudioVCAHandle vca = StandIn.New<FmodAudioVCAHandle>("_path", "v");
            vca.ApplyVolume(true, 0.3f);
            FmodAudioBusHandle[] noBus = { };
            Assert.Equal(new SVolumeOption(true, 0.3f), Volume(noBus, new[] { vca }).GetAppliedValue());
            Assert.Equal(new SVolumeOption(true, 0.7f), Volume(noBus, new FmodAudioVCAHandle[0], "_default", new SVolumeOption(true, 0.7f)).GetAppliedValue());
        }
    }
}
