/*
 * Holds the prefabs, font, character catalog and sprites for team signals and player profiles. Its
 * lookups check the index range and return null rather than throw.
 */
using UnityEngine;

namespace CallaDex.UI
{
    public sealed class TeamSignalAssets : ScriptableObject
    {
        public static readonly string[] Labels = { "돌 필요!", "모래 필요!", "도로 필요!", "다리 필요!", "살려줘!", "싫어!", "좋아!", "욕설!" };
        public TeamSignalHudView hudPrefab;
        public Sprite[] icons = new Sprite[8];
        public Sprite[] portraits;
        public Sprite[] profilePortraits;
        public Sprite circle;
        public CallaDex.Network.CharacterCatalog characters;
        public TMPro.TMP_FontAsset font;
        public PlayerProfilesHudView playerProfilesPrefab;
        public GameObject resultBoardPrefab;

        /// <summary>
        /// Signal kinds are 1-based: kind 1 maps to icons[0], and 0 or anything past the array
        /// gives null.
        /// </summary>
        public Sprite Icon(int kind) => kind >= 1 && kind <= icons.Length ? icons[kind - 1] : null;
        public Sprite Portrait(int character) =>
            portraits != null && character >= 0 && character < portraits.Length ? portraits[character] : null;
        /// <summary>
        /// A missing or null profile portrait falls back to the regular portrait at the same index.
        /// </summary>
        public Sprite ProfilePortrait(int character) => profilePortraits != null &&
            character >= 0 && character < profilePortraits.Length && profilePortraits[character] != null
            ? profilePortraits[character] : Portrait(character);
    }
}
