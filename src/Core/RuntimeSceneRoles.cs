/*
 * Classifies scenes by name: Bootstrap and DeveloperLaunch are persistent entries, and every other
 * scene except MainMenu and Tutorial can synchronize.
 */
namespace CallaDex.Core {
    public static class RuntimeSceneRoles {
        public const string DeveloperSceneName = "DeveloperLaunch";
        public static bool IsPersistentEntry(string name) => name == "Bootstrap" || name == DeveloperSceneName;
        public static bool CanSynchronize(string name) => !IsPersistentEntry(name) && name != "MainMenu" && name != "Tutorial";
    }
}
