using CallaDex.Network;

namespace CallaDex.Core
{
    /// <summary>
    /// Whether this run plays the demo content. The value lives in memory only: a QA launch may
    /// override it (RuntimeLaunch), and reading it first freezes the launch policy.
    /// </summary>
    public static class DemoBuild
    {
        /// <summary>
        /// The demo offers one character per seat of a four-player room: the first four of
        /// CharacterIds.All.
        /// </summary>
        public const int DemoCharacterCount = 4;

        public static bool? Override { get; set; }

        public static bool Enabled
        {
            get
            {
                RuntimeLaunch.EnsureContentPolicy();
                return Override ?? false;
            }
        }

        /// <summary>This build ships without the Steam integration.</summary>
        public static bool IsSteam => false;

        public static bool IsCharacterAllowed(CharacterId character)
        {
            if (!Enabled) return true;
            int index = System.Array.IndexOf(CharacterIds.All, character);
            return index >= 0 && index < DemoCharacterCount;
        }
    }
}
