/*
 * Round-trips an option page through JSON. Serialize writes one entry per direct sheet, keyed by
 * the sheet's name, with the selector's value and a useDefault flag nested as a string. Clear puts
 * both targets back to their defaults and drops the selection. Deserialize writes saved values
 * back into targets and selectors. A sheet missing from the loaded JSON goes back to its default,
 * and sheets held inside a group are not saved.
 */
using System.Collections.Generic;
using Rentetor.Tools.Values;
using UnityEngine;
using Xunit;

namespace Rentetor.Tools.Options.Tests
{
    public class SaveLoadTests : HostTest
    {
        [Fact]
        public void PageSavesResetsAndLoadsItsSheets()
        {
            BoolValue flag = StandIn.Asset<BoolValue>("flag");
            OptionBoolSelector toggle = StandIn.Asset<OptionBoolSelector>("toggle", "_default", new BoolValueRef(true), "_target", flag);
            FloatValue gain = StandIn.Asset<FloatValue>("gain");
            OptionSliderSelector slider = StandIn.Asset<OptionSliderSelector>("slider", "_default", new FloatValueRef(0.5f), "_target", gain);
            OptionSheet page = Sheet("Page", Sheet("VSync", toggle), Sheet("Gain", slider));

            // Both selections differ from their defaults, and each saved entry records useDefault
            // false.
            toggle.SetValue(false);
            slider.SetValue(0.75f);
            string json = page.Serialize();
            Assert.Equal("{\"Entries\":[{\"EntryId\":\"VSync\",\"Json\":\"{\\\"value\\\":false,\\\"useDefault\\\":false}\"},"
                + "{\"EntryId\":\"Gain\",\"Json\":\"{\\\"value\\\":0.75,\\\"useDefault\\\":false}\"}]}", json);

            page.Clear();
            Assert.True(flag.GetValue);
            Assert.Equal(0.5f, gain.GetValue);
            // After Clear the toggle holds no selection, though its target shows the default.
            Assert.False(toggle.TryGetValue(out _));

            page.Deserialize(json);
            Assert.False(flag.GetValue);
            Assert.Equal(0.75f, gain.GetValue);
            Assert.True(slider.TryGetValue(out float selected));
            Assert.Equal(0.75f, selected);

            // A sheet missing from the save goes back to its default.
            page.Deserialize("{\"Entries\":[{\"EntryId\":\"VSync\",\"Json\":\"{\\\"value\\\":false,\\\"useDefault\\\":false}\"}]}");
            Assert.False(flag.GetValue);
            Assert.Equal(0.5f, gain.GetValue);

            // Sheets nested in a group are not a sheet's own entries: their JSON is not saved as its.
            Assert.Equal("", Sheet("Grouped", StandIn.Asset<OptionDataGroup>("group", "_data", new List<OptionData> { page })).Serialize());
        }
    }
}
