/*
 * Shows a timed banner naming the seat that was executed. Update binds to the current
 * StageReplication state the first time one exists, and it counts the banner down on simulation
 * time. OnDisable unsubscribes and hides the banner, so after re-enabling, the next Update binds
 * again. BindViews must run before Show, since Show writes to the label and root that BindViews
 * supplies.
 */
using CallaDex.Core;
using CallaDex.Network;
using Unity.Collections;
using UnityEngine;

namespace CallaDex.UI
{
    [DisallowMultipleComponent]
    public sealed class ExecutionBannerView : MonoBehaviour
    {
        public const float VisibleSeconds = 3f;

        private GameObject root;
#pragma warning disable CS0618
        private TMPro.TMP_Text label;
#pragma warning restore CS0618
        private IStageNetworkState bound;
        private float remaining;
        /// <summary>
        /// Glyphs whose source index is below this value are drawn in ink. For a 4-character name
        /// that covers indices 0 to 4: the name plus the next character.
        /// </summary>
        private int nameEnd;

#pragma warning disable CS0618
        public void BindViews(GameObject panel, TMPro.TMP_Text text)
#pragma warning restore CS0618
        {
            // Unhooks from the previously bound label, so rebinding does not leave an old handler
            // behind.
            if (label != null) label.OnPreRenderText -= ColorText;
            root = panel; label = text;
            label.OnPreRenderText += ColorText;
            root.SetActive(false);
        }

        public static string Message(string name) => name + "님이 처형당했습니다";

        private void Update()
        {
            if (bound == null && StageReplication.Current is { } state)
            {
                bound = state;
                bound.OnExecutionPlayed += Show;
            }
            Advance(SimulationTime.deltaTime);
        }

        private void OnDisable()
        {
            if (bound != null) bound.OnExecutionPlayed -= Show;
            bound = null;
            remaining = 0f;
            if (root != null) root.SetActive(false);
        }

        public void Show(int seat)
        {
            string name = NameOf(seat);
            nameEnd = name.Length + 1;
            label.text = Message(name);
            remaining = VisibleSeconds;
            root.SetActive(true);
        }

#pragma warning disable CS0618
        private void ColorText(TMPro.TMP_TextInfo info)
#pragma warning restore CS0618
        {
            // Recolors all four vertices of each visible glyph directly in the mesh before
            // rendering. The two-color split therefore needs no markup, which fits
            // ExecutionBannerPaper turning rich text off.
            for (int i = 0; i < info.characterCount; i++)
            {
                var glyph = info.characterInfo[i]; if (!glyph.isVisible) continue;
                Color32 color = glyph.index < nameEnd ? JourneyTheme.Ink : ExecutionBannerPaper.Danger;
                var colors = info.meshInfo[glyph.materialReferenceIndex].colors32;
                for (int vertex = 0; vertex < 4; vertex++) colors[glyph.vertexIndex + vertex] = color;
            }
        }

        private void OnDestroy() { if (label != null) label.OnPreRenderText -= ColorText; }

        private void Advance(float deltaTime)
        {
            if (remaining <= 0f) return;
            remaining -= deltaTime;
            // Hides once, when the countdown crosses zero. Later frames return early.
            if (remaining <= 0f) root.SetActive(false);
        }

        private static string NameOf(int seat)
        {
            IRoomSession room = RoomSession.Current;
            // Prefers the lobby roster while a room is active. If no room is active, or no entry
            // has that seat, it falls back to the player session lookup, where the
            // null-conditional chain passes null when nothing is found.
            if (room.IsActive)
                foreach (PlayerLobbyState entry in room.Roster.Entries())
                    if (entry.Seat == seat) return RoomChatRules.DisplayName(entry.DisplayName.ToString());
            return RoomChatRules.DisplayName(PlayerSessionManager.Resolve()?.FindBySeat(seat)?.DisplayName);
        }
    }
}
