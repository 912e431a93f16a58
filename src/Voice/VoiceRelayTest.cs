using System;

namespace CallaDex.Voice
{
public static class VoiceRelayTest
{
    public const string LaunchArgument = "-voice-relay-only";
    public const string EditorPrefKey = "CallaDex.Voice.RelayOnly";

    public static bool Enabled =>
        IsEnabled(global::System.Environment.GetCommandLineArgs(),
#if UNITY_EDITOR
            UnityEditor.EditorPrefs.GetBool(EditorPrefKey))
#else
            false)
#endif
        ;

    public static bool IsEnabled(string[] arguments, bool editorPreference)
    {
        if (editorPreference) return true;
        foreach (var argument in arguments)
            if (string.Equals(argument, LaunchArgument, StringComparison.OrdinalIgnoreCase)) return true;
        return false;
    }
}
}
