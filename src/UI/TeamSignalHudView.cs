/*
 * Draws the team signal HUD and keeps the small pieces of state behind it. The HUD has a radial
 * wheel for solo play and one for multiplayer, which highlight the current choice and move a
 * pointer. DrawWheel passes one gesture to both wheels, and at most one of them ends up active.
 * TeamSignalSlotState records which client owns a slot and when that client's last ping or emoji
 * arrived. Callers then ask whether each is visible by passing the current time and a duration.
 * TeamSignalTargeting picks the nearest usable raycast hit within 120 units of the player as the
 * ping point.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using CallaDex.Stage;

namespace CallaDex.UI
{
    public sealed class TeamSignalHudView : MonoBehaviour
    {
        /// <summary>
        /// Inspector-assigned widget references for one player; nothing in this file reads them.
        /// </summary>
        [System.Serializable]
        public sealed class PlayerSlot
        {
            public RectTransform head;
            public RectTransform ping;
            public Image headIcon;
            public CanvasGroup headGroup;
            public CanvasGroup pingGroup;
            public TMP_Text pingName;
        }

        [System.Serializable]
        public sealed class Wheel
        {
            public RectTransform root;
            public RectTransform pointer;
            public TMP_Text selectionLabel;
            [Tooltip("Clockwise from the top; solo: Stone, Sand, Road, Help, No.")]
            public Image[] choices;
            public TMP_Text[] labels;
            public Color selectedColor = new Color32(0xe7, 0xaf, 0x4a, 0xff);
            [Min(1f)] public float selectedScale = 1.12f;
            public string cancelLabel = "중앙에서 놓으면 취소";
            /// <summary>
            /// Filled on the first open and never refreshed, so they keep the look the choices had
            /// before any highlight was applied.
            /// </summary>
            [System.NonSerialized] private Color[] originalColors;
            [System.NonSerialized] private Vector3[] originalScales;

            public void Show(bool open, int selection, Vector2 offset)
            {
                root.gameObject.SetActive(open);
                if (!open) return;
                // The snapshot must happen before the first tint, or the selected colour and scale
                // would be recorded as the originals and could never be undone.
                if (originalColors == null)
                {
                    originalColors = new Color[choices.Length];
                    originalScales = new Vector3[choices.Length];
                    for (int index = 0; index < choices.Length; index++)
                    {
                        originalColors[index] = choices[index].color;
                        originalScales[index] = choices[index].rectTransform.localScale;
                    }
                }
                for (int index = 0; index < choices.Length; index++)
                {
                    choices[index].color = index == selection ? selectedColor : originalColors[index];
                    // With the default selectedScale of 1.12, a choice whose original scale is 1
                    // grows to 1.12 while selected and returns to 1 afterwards.
                    choices[index].rectTransform.localScale = originalScales[index]
                        * (index == selection ? selectedScale : 1f);
                }
                pointer.anchoredPosition = offset;
                // A negative selection means release in the centre and shows cancelLabel;
                // otherwise labels must run parallel to choices, or the index fails.
                selectionLabel.text = selection < 0 ? cancelLabel : labels[selection].text;
            }
        }

        public Canvas canvas;
        public RectTransform surface;
        public PlayerSlot[] slots;
        public Wheel soloWheel;
        public Wheel multiplayerWheel;

        /// <summary>
        /// Both wheels are called every time so the one that does not match is switched off; a
        /// closed gesture hides both.
        /// </summary>
        public void DrawWheel(SignalGesture gesture)
        {
            soloWheel.Show(gesture.Open && gesture.Solo,
                gesture.Selection, gesture.Offset);
            multiplayerWheel.Show(gesture.Open && !gesture.Solo,
                gesture.Selection, gesture.Offset);
        }

        public void HideWheels()
        {
            soloWheel.root.gameObject.SetActive(false);
            multiplayerWheel.root.gameObject.SetActive(false);
        }
    }

    public sealed class TeamSignalSlotState
    {
        public bool Present { get; private set; }
        public ulong ClientId { get; private set; }
        /// <summary>
        /// -1 and negative infinity mean "nothing received". Infinity makes now minus the time
        /// infinite, so the visibility checks fail.
        /// </summary>
        public int EmojiKind { get; private set; } = -1;
        public double EmojiAt { get; private set; } = double.NegativeInfinity;
        public double PingAt { get; private set; } = double.NegativeInfinity;

        public void Bind(ulong clientId)
        {
            // Rebinding the same client keeps its timestamps, while a new client or a previously
            // empty slot starts cleared.
            if (!Present || ClientId != clientId) Clear();
            Present = true;
            ClientId = clientId;
        }

        public void Remove()
        {
            Present = false;
            Clear();
        }

        public void Clear()
        {
            EmojiKind = -1;
            EmojiAt = PingAt = double.NegativeInfinity;
        }

        /// <summary>
        /// Kind 0 is a ping and kinds 1 to 8 are emojis. A wrong client or an out-of-range kind
        /// returns false and changes nothing.
        /// </summary>
        public bool Receive(ulong clientId, int kind, double now)
        {
            if (!Present || ClientId != clientId || kind < 0 || kind > 8)
                return false;
            if (kind == 0) PingAt = now;
            else { EmojiKind = kind; EmojiAt = now; }
            return true;
        }

        /// <summary>
        /// With EmojiAt 10 and duration 3, the emoji is visible from 10 up to just under 13. A
        /// timestamp later than now counts as hidden.
        /// </summary>
        public bool EmojiVisible(double now, double duration) =>
            Present && now >= EmojiAt && now - EmojiAt < duration;

        public bool PingVisible(double now, double duration) =>
            Present && now >= PingAt && now - PingAt < duration;
    }

    public static class TeamSignalTargeting
    {
        /// <summary>
        /// Skips null colliders, anything under the player's own transform, and anything under a
        /// StageRiverBlocker, keeping the closest remaining hit. An empty array returns false. When
        /// the nearest hit is beyond 120 units it also returns false, but point still holds that
        /// hit.
        /// </summary>
        public static bool TrySelect(RaycastHit[] hits, Transform player, out Vector3 point)
        {
            point = default;
            if (player == null) return false;
            float nearest = float.PositiveInfinity;
            foreach (RaycastHit hit in hits)
            {
                // The distance test comes before the parent component search, so hits farther than
                // the current best skip that lookup.
                if (hit.collider == null || hit.transform.IsChildOf(player) ||
                    hit.distance >= nearest || hit.collider.GetComponentInParent<StageRiverBlocker>() != null)
                    continue;
                nearest = hit.distance;
                point = hit.point;
            }
            return nearest < float.PositiveInfinity &&
                Vector3.Distance(player.position, point) <= 120f;
        }
    }
}
