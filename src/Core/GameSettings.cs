/*
 * Keeps player settings as two copies of a Values struct: saved holds the last values read or
 * written, and current holds values that Preview can change without writing them. Values load
 * lazily from RuntimePreferences as versioned JSON and are read again whenever the storage
 * namespace changes. Apply validates the values, writes them and saves, and puts the cached string
 * back if saving fails. Preview, Cancel, Apply and Reload raise Changed. GameSettingsRuntime
 * handles Changed by pushing volume, quality, frame rate and display mode to the engine, and
 * touches quality and resolution only when those fields differ from the last values it applied.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CallaDex.Core
{
    public static class GameSettings
    {
        public const string PreferencesKey = "dravivan.settings";
        public const int SchemaVersion = 1;

        [Serializable]
        private sealed class SaveData
        {
            /// <summary>
            /// Stored JSON whose version differs from SchemaVersion is ignored as a whole. JSON
            /// without this field reads as 0 and is ignored too.
            /// </summary>
            public int version;
            /// <summary>
            /// Starts as Defaults rather than an all-zero struct before FromJsonOverwrite fills the
            /// object.
            /// </summary>
            public Values values = Defaults;
        }

        [Serializable]
        public struct Values
        {
            public float masterVolume, bgmVolume, sfxVolume, uiVolume, ambienceVolume, voiceVolume, microphoneVolume;
            public float sensitivityMultiplier; public bool invertY;
            /// <summary>
            /// A width and height of 0 x 0 mean no chosen size and are kept by Validate. Any other
            /// pair must lie within 320–16384 by 200–16384.
            /// </summary>
            public FullScreenMode screenMode; public int resolutionWidth, resolutionHeight;
            public int qualityLevel, targetFrameRate; public bool showFps, vSync;
            public float brightness, contrast, gamma; public string bindingOverrides; public float cameraReaction;
        }

        /// <summary>
        /// loadedNamespace records which storage namespace current and saved were read from.
        /// </summary>
        private static bool loaded; private static string loadedNamespace; private static Values current, saved;

        public static bool TryRebind(InputAction action, int bindingIndex, string path, out string error) => KeyBindingSettings.TryRebind(action, bindingIndex, path, out error);
        /// <summary>
        /// A qualityLevel of -1 makes GameSettingsRuntime use the quality level active at startup.
        /// The resolution fields are left at 0 and the bools at false. A new struct is built on
        /// each access, so callers can change it freely.
        /// </summary>
        public static Values Defaults => new Values { masterVolume = 1f, bgmVolume = .6f, sfxVolume = 1f, uiVolume = 1f, ambienceVolume = 1f, voiceVolume = 1f, microphoneVolume = 1f, sensitivityMultiplier = 1f, screenMode = FullScreenMode.FullScreenWindow, qualityLevel = -1, targetFrameRate = 60, brightness = 1.23f, contrast = .84f, gamma = 1.15f, bindingOverrides = string.Empty, cameraReaction = 1f };
        public static Values Current { get { EnsureLoaded(); return current; } }
        /// <summary>
        /// Uses the struct's default Equals, so any differing field, bindingOverrides text
        /// included, counts as unsaved.
        /// </summary>
        public static bool HasUnsavedChanges { get { EnsureLoaded(); return !current.Equals(saved); } }
        public static event Action Changed;

        /// <summary>
        /// Rereads storage when the namespace changed since the last read. That replaces current
        /// and saved and drops any preview without raising Changed.
        /// </summary>
        private static void EnsureLoaded() { if (!loaded || loadedNamespace != RuntimePreferences.StorageNamespace) ReadSavedValues(); }
        /// <summary>
        /// Clears static state, Changed subscribers included, so values and handlers from an
        /// earlier play session in the same domain are not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetRuntime() { loaded = false; loadedNamespace = null; current = saved = default; Changed = null; }
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize() => EnsureLoaded();
        /// <summary>
        /// Discards any preview and notifies listeners even when the stored text did not change.
        /// </summary>
        public static void Reload() { ReadSavedValues(); Changed?.Invoke(); }
        private static void ReadSavedValues()
        {
            Values values = Defaults; string stored = RuntimePreferences.GetString(PreferencesKey, string.Empty);
            if (!string.IsNullOrWhiteSpace(stored))
            {
                try
                {
                    SaveData data = new SaveData();
                    // Malformed JSON throws ArgumentException, which is caught below and leaves
                    // values at Defaults; a version mismatch has the same result.
                    JsonUtility.FromJsonOverwrite(stored, data);
                    if (data.version == SchemaVersion) values = Validate(data.values);
                }
                catch (ArgumentException) { }
            }

            current = saved = values;
            loadedNamespace = RuntimePreferences.StorageNamespace;
            loaded = true;
        }
        /// <summary>
        /// Only current changes. Nothing is stored until Apply, and Cancel returns to saved.
        /// </summary>
        public static void Preview(Values values) { EnsureLoaded(); current = Validate(values); Changed?.Invoke(); }
        public static void Cancel()
        {
            EnsureLoaded(); current = saved; Changed?.Invoke();
        }
        public static void RestoreDefaults() => Preview(Defaults);
        /// <summary>
        /// Persists the previewed values.
        /// </summary>
        public static bool Apply(out string error) => Apply(Current, out error);
        public static bool Apply(Values values, out string error)
        {
            EnsureLoaded();
            Values validated = Validate(values);
            // The old key state and text are captured before writing so a failed Save can restore
            // the cached preference.
            bool hadSavedValue = RuntimePreferences.HasKey(PreferencesKey);
            string previous = RuntimePreferences.GetString(PreferencesKey, string.Empty);
            bool valueWritten = false;
            try
            {
                string json = JsonUtility.ToJson(new SaveData { version = SchemaVersion, values = validated });
                RuntimePreferences.SetString(PreferencesKey, json);
                valueWritten = true;
                RuntimePreferences.Save();
            }
            catch (PlayerPrefsException exception)
            {
                error = exception.Message;
                // If SetString itself threw, nothing changed. If Save threw, the cache already
                // holds the new JSON, so it is set back to previous or the key is deleted when
                // there was none.
                if (valueWritten)
                    try { if (hadSavedValue) RuntimePreferences.SetString(PreferencesKey, previous); else RuntimePreferences.DeleteKey(PreferencesKey); }
                    catch (PlayerPrefsException rollbackException) { error += " / 설정 캐시 복원 실패: " + rollbackException.Message; }
                // On failure current, saved and listeners are left alone, and error carries the
                // message plus a rollback note if restoring also threw.
                return false;
            }

            current = saved = validated;
            error = null;
            Changed?.Invoke();
            return true;
        }

        /// <summary>
        /// Replaces each invalid field with its default rather than clamping it: a bgmVolume of 1.5
        /// becomes 0.6, not 1, and a NaN brightness becomes 1.23. The bool fields pass through
        /// unchecked.
        /// </summary>
        public static Values Validate(Values values)
        {
            Values fallback = Defaults;
            if (values.bindingOverrides == null || values.bindingOverrides.Length > 65536) values.bindingOverrides = string.Empty;
            values.masterVolume = ValidFloat(values.masterVolume, 0f, 1f, fallback.masterVolume);
            values.bgmVolume = ValidFloat(values.bgmVolume, 0f, 1f, fallback.bgmVolume);
            values.sfxVolume = ValidFloat(values.sfxVolume, 0f, 1f, fallback.sfxVolume);
            values.uiVolume = ValidFloat(values.uiVolume, 0f, 1f, fallback.uiVolume);
            values.ambienceVolume = ValidFloat(values.ambienceVolume, 0f, 1f, fallback.ambienceVolume);
            values.voiceVolume = ValidFloat(values.voiceVolume, 0f, 1f, fallback.voiceVolume);
            values.microphoneVolume = ValidFloat(values.microphoneVolume, 0f, 1f, fallback.microphoneVolume);
            values.sensitivityMultiplier = ValidFloat(values.sensitivityMultiplier, 0f, 10f, fallback.sensitivityMultiplier);
            values.brightness = ValidFloat(values.brightness, .5f, 2f, fallback.brightness);
            values.contrast = ValidFloat(values.contrast, .5f, 2f, fallback.contrast);
            values.gamma = ValidFloat(values.gamma, .5f, 2f, fallback.gamma);
            values.cameraReaction = ValidFloat(values.cameraReaction, 0f, 1f, fallback.cameraReaction);
            if (!Enum.IsDefined(typeof(FullScreenMode), values.screenMode)) values.screenMode = fallback.screenMode;
            // A 0 x 0 pair is kept. Any other pair with one side out of range resets both sides,
            // so 1920 x 0 becomes 0 x 0 rather than keeping 1920.
            if (values.resolutionWidth != 0 || values.resolutionHeight != 0)
            {
                if (values.resolutionWidth < 320 || values.resolutionWidth > 16384 || values.resolutionHeight < 200 || values.resolutionHeight > 16384)
                { values.resolutionWidth = fallback.resolutionWidth; values.resolutionHeight = fallback.resolutionHeight; }
            }
            // Accepts -1 or an index into QualitySettings.names; with six levels, 6 falls back to
            // -1.
            if (values.qualityLevel < -1 || values.qualityLevel >= QualitySettings.names.Length) values.qualityLevel = fallback.qualityLevel;
            // A value of -1 passes. Otherwise 30–360 is required, so 20 or 500 becomes 60.
            if (values.targetFrameRate != -1 && (values.targetFrameRate < 30 || values.targetFrameRate > 360)) values.targetFrameRate = fallback.targetFrameRate;
            return values;
        }
        /// <summary>
        /// NaN fails every comparison, so it is tested explicitly before the range check.
        /// </summary>
        private static float ValidFloat(float value, float min, float max, float fallback) => float.IsNaN(value) || float.IsInfinity(value) || value < min || value > max ? fallback : value;
    }

    /// <summary>
    /// Pushes GameSettings.Current to the audio listener, quality settings, frame pacing and
    /// screen, once at startup and again on each Changed event.
    /// </summary>
    public static class GameSettingsRuntime
    {
        /// <summary>
        /// defaultQuality and desktop are captured once at initialization. applied and previous let
        /// Apply skip costly quality and resolution changes when those fields are unchanged.
        /// </summary>
        private static bool initialized, applied; private static int defaultQuality; private static Vector2Int desktop;
        private static GameSettings.Values previous;
        /// <summary>
        /// Before initialization, and in batch mode where initialization is skipped, the screen is
        /// read live instead of from the cached size.
        /// </summary>
        public static Vector2Int DesktopSize => initialized ? desktop : ReadDesktopSize();
        /// <summary>
        /// Unsubscribes and clears the flags, so the next Initialize subscribes once and does a
        /// full first apply.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Reset() { GameSettings.Changed -= Apply; initialized = applied = false; }
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void Initialize()
        {
            // Batch mode never subscribes, so settings are not pushed to the engine there.
            if (initialized || Application.isBatchMode) return;
            InitializeClient();
        }
        private static void InitializeClient()
        {
            if (initialized) return;
            // Records the quality level active before any setting is applied; a qualityLevel of -1
            // restores it later.
            defaultQuality = QualitySettings.GetQualityLevel(); desktop = ReadDesktopSize(); initialized = true;
            // Apply reads Current, which loads on demand, so the order relative to
            // GameSettings.Initialize does not matter.
            GameSettings.Changed += Apply; Apply();
        }
        private static Vector2Int ReadDesktopSize()
        {
            Resolution current = Screen.currentResolution;
            // Falls back to the Screen size when currentResolution reports 0, then enforces at
            // least 320 x 200. For example, a reported width of 0 with a 1280-wide window yields
            // 1280, and a reported 300 yields 320.
            return new Vector2Int(Mathf.Max(320, current.width > 0 ? current.width : Screen.width), Mathf.Max(200, current.height > 0 ? current.height : Screen.height));
        }
        public static void RefreshListenerVolume() => AudioListener.volume = GameSettings.Current.masterVolume;
        private static void Apply()
        {
            var values = GameSettings.Current;
            RefreshListenerVolume();
            if (!applied || previous.qualityLevel != values.qualityLevel)
            {
                // A negative level uses the startup level. For example, -1 with a startup level of
                // 3 sets level 3 again after another level was chosen; the expensive changes are
                // applied too.
                int level = values.qualityLevel < 0 ? defaultQuality : values.qualityLevel;
                if (QualitySettings.GetQualityLevel() != level) QualitySettings.SetQualityLevel(level, true);
            }
            // vSync and the target frame rate are cheap and are set on every call.
            QualitySettings.vSyncCount = values.vSync ? 1 : 0;
            Application.targetFrameRate = values.targetFrameRate;
            if (!applied || previous.screenMode != values.screenMode || previous.resolutionWidth != values.resolutionWidth || previous.resolutionHeight != values.resolutionHeight)
            {
                Vector2Int size = DisplaySettingsPolicy.Resolve(new Vector2Int(values.resolutionWidth, values.resolutionHeight),
                    DisplaySettingsPolicy.GetSizes(Screen.resolutions, desktop), DisplaySettingsPolicy.DefaultSize(desktop, Application.platform));
                FullScreenMode mode = DisplaySettingsPolicy.ResolveMode(values.screenMode, Application.platform);
                // In the editor the size is still resolved, but the window is not resized.
                if (!Application.isEditor) Screen.SetResolution(size.x, size.y, mode);
            }
            // Stored only after applying, so the next call compares against what was last pushed.
            previous = values; applied = true;
        }
    }
}
