// Stand-in for Unity's loader and player loop, for the host (example, tests): fills serialized
// fields by name as loading a scene or an asset does, and runs frames.
using System;
using System.Globalization;
using System.Reflection;
using Rentetor.Tools.Audio;

namespace UnityEngine
{
    public static class StandIn
    {
        // Sets a field by name (declared on the type or a base, any access), as the loader does.
        public static void Set(object target, string field, object value)
        {
            FieldInfo f = FindField(target, field);
            Type type = f.FieldType;
            if (value != null && !type.IsInstanceOfType(value) && value is IConvertible)
            {
                value = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            f.SetValue(target, value);
        }

        // Fills the fields named in pairs: "_name", value, "_other", value...
        public static T Fill<T>(T target, params object[] fields)
        {
            for (int i = 0; i < fields.Length; i += 2) Set(target, (string)fields[i], fields[i + 1]);
            return target;
        }

        // An asset as loading it gives it: named, its serialized fields filled.
        public static T Asset<T>(string name, params object[] fields) where T : ScriptableObject
        {
            T asset = Serial.FillDefaults(ScriptableObject.CreateInstance<T>());
            asset.name = name;
            return Fill(asset, fields);
        }

        // A component of a scene object, its serialized fields filled; Awake and OnEnable run when
        // the object is (or becomes) active.
        public static T Add<T>(GameObject gameObject, params object[] fields) where T : Component
        {
            bool active = gameObject.activeSelf;
            gameObject.SetActive(false);
            T component = Fill(Serial.FillDefaults(gameObject.AddComponent<T>()), fields);
            gameObject.SetActive(active);
            return component;
        }

        // A [Serializable] class as the loader makes it: its parameterless constructor when it has
        // one (any access), else no constructor, then its fields filled.
        public static T New<T>(params object[] fields)
        {
            Type type = typeof(T);
            object obj = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            return Fill(Serial.FillDefaults((T)obj), fields);
        }

        public static T Get<T>(object target, string field) => (T)FindField(target, field).GetValue(target);

        private static FieldInfo FindField(object target, string name)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, flags);
                if (f != null) return f;
            }
            throw new MissingFieldException(target.GetType().FullName, name);
        }

        // One frame step each: the frame count goes up, pending screen and window changes land,
        // then each running coroutine goes on once.
        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Time.frameCount++;
                Screen.Land();
                CoroutineRunner.Step();
            }
        }

        // A fresh start between runs (as a new play session): the scene's objects destroyed,
        // coroutines dropped, and the device, settings and frame count back to their defaults.
        public static void Reset()
        {
            foreach (GameObject go in Lifecycle.s_GameObjects.ToArray())
            {
                if (go != null && go.transform.parent is null) Object.Destroy(go);
            }
            CoroutineRunner.Clear();
            Screen.SetUpDefault();
            Time.frameCount = 0;
            Time.fixedDeltaTime = 0.02f;
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
            Application.platform = RuntimePlatform.WindowsPlayer;
            Application.systemLanguage = SystemLanguage.English;
            FmodAudioBusHandle.s_Buses.Clear();
            FmodAudioVCAHandle.s_VCAs.Clear();
        }
    }
}
