namespace CallaDex.Core
{
    /// <summary>
    /// The first launch opens the tutorial instead of the main menu. The flag is kept in the
    /// preferences once the tutorial has actually loaded.
    /// </summary>
    public static class FirstLaunchTutorial
    {
        public const string PreferencesKey = "dravivan.tutorial_opened";

        public static SceneId InitialScene =>
            RuntimePreferences.GetInt(PreferencesKey, 0) != 0 ? SceneId.MainMenu : SceneId.Tutorial;

        public static void RecordOpened()
        {
            RuntimePreferences.SetInt(PreferencesKey, 1);
            RuntimePreferences.Save();
        }
    }
}
