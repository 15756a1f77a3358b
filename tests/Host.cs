using System.Collections.Generic;
using Rentetor.Tools.Options;
using UnityEngine;
using UnityEngine.Localization.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rentetor.Tools.Options.Tests
{
    /// <summary>
    /// Each test starts on a fresh Unity stand-in: no scene objects, default device and settings.
    /// </summary>
    public abstract class HostTest
    {
        protected HostTest()
        {
            StandIn.Reset();
            LocalizationSettings.Instance = null;
        }

        protected static OptionSheet Sheet(string name, params OptionData[] data)
            => StandIn.Asset<OptionSheet>(name, "_data", new List<OptionData>(data));

        protected static GameObject Go(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            return go;
        }
    }
}
