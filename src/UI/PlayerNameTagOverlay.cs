/*
 * Each LateUpdate places pooled clones of a template over other players' heads on a screen-space
 * container. The player list and the roster reference are refreshed at most once per
 * refreshInterval, while positions, names and microphone state are recomputed every frame from the
 * cached list. Players are taken in list order and filtered by ownership, distance and which side
 * of the camera they are on. Each kept player takes the next free label, and all labels past the
 * last one used are hidden.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Player;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>
    /// 다른 플레이어의 머리 위에 닉네임을 띄운다.
    ///
    /// 자기 자신의 이름표는 띄우지 않는다.
    ///
    /// 월드에 붙이지 않고 화면에 그린다. 머리 위에 붙이면 카메라가 빠질 때마다 글씨 크기가 달라져 읽기 힘들다.
    /// 화면에 그리면 거리와 무관하게 읽힌다.
    ///
    /// 목록은 구독하지 않고 주기적으로 모은다.
    /// </summary>
    public sealed class PlayerNameTagOverlay : MonoBehaviour
    {
        [Tooltip("이름표를 담을 자리. 보통 이 오브젝트의 RectTransform 이다.")]
        [SerializeField] private RectTransform container;
        [Tooltip("복제해서 쓸 이름표 원본. 꺼진 채로 둔다.")]
        [SerializeField] private GameObject labelTemplate;
        [Tooltip("동시에 띄울 최대 개수. 방 정원과 같게 둔다.")]
        [SerializeField, Min(1)] private int maxLabels = 4;
        [Tooltip("이 거리 안의 사람만 띄운다(m).")]
        [SerializeField, Min(1f)] private float maxDistance = 8f;
        [Tooltip("아바타 루트에서 머리까지의 높이(m). 루트는 캡슐 중심이다.")]
        [SerializeField] private float headHeight = 1.15f;
        [Tooltip("아바타 목록을 다시 모으는 간격(초).")]
        [SerializeField, Min(0.1f)] private float refreshInterval = 0.5f;

        private static readonly Color SpeakingColor = new Color(0.12f, 0.45f, 0.20f);

        private readonly List<NameTag> labels = new List<NameTag>();
        private readonly List<NetworkPlayer> players = new List<NetworkPlayer>();
        private IRoomRoster roster;
        /// <summary>
        /// Zeroed on enable, so the first LateUpdate gathers players at once instead of after one
        /// interval.
        /// </summary>
        private float nextRefresh;
        private void OnEnable()
        {
            nextRefresh = 0f;
            EnsureLabels();
        }

        private void EnsureLabels()
        {
            // With no template or container nothing is created, and LateUpdate then returns early
            // on the empty pool.
            if (labelTemplate == null || container == null) return;
            // Only adds clones and never destroys extras, so lowering maxLabels later keeps the
            // larger pool.
            while (labels.Count < maxLabels)
            {
                var clone = Instantiate(labelTemplate, container);
                clone.name = $"NameTag_{labels.Count}";
                clone.SetActive(false);
                labels.Add(new NameTag(clone));
            }
        }

        private void LateUpdate()
        {
            if (container == null || labels.Count == 0) return;
            var camera = Camera.main;
            // Without a main camera nothing can be projected, so every label is hidden.
            if (camera == null) { HideFrom(0); return; }
            if (Time.time >= nextRefresh)
            {
                nextRefresh = Time.time + refreshInterval;
                RefreshPlayers();
            }

            var used = 0;
            for (var i = 0; i < players.Count && used < labels.Count; i++)
            {
                var player = players[i];
                if (player == null || player.ReleasedCorpseHidden) continue;
                var network = player.GetComponent<NetworkObject>();
                var dedicatedLocal = PlayerOwnership.TryDedicated(player);
                // A value from TryDedicated decides locality outright. Otherwise a player without
                // a NetworkObject, or one this client owns, counts as local and is skipped.
                if ((dedicatedLocal.HasValue ? dedicatedLocal.Value : network == null || network.IsOwner))
                    continue;

                var identity = player.GetComponent<DedicatedPlayerIdentity>();
                // The roster and voice activity are keyed by this id, and the identity component's
                // ClientId takes precedence over the original network owner.
                var clientId = identity != null ? identity.ClientId : player.OriginalOwnerClientId;
                var anchor = player.transform.position + Vector3.up * headHeight;
                if (Vector3.Distance(camera.transform.position, anchor) > maxDistance) continue;

                var screen = camera.WorldToScreenPoint(anchor);
                // A non-positive depth means the head is behind the camera, where the projected
                // point would be mirrored.
                if (screen.z <= 0f) continue;
                // The null camera converts the point as for an overlay canvas, and a failed
                // conversion skips the player.
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                        container, screen, null, out var local)) continue;

                PlayerLobbyState rosterState = default;
                var hasRosterState = roster != null
                    && roster.TryGet(clientId, out rosterState);
                var microphoneEnabled = hasRosterState && rosterState.IsMicrophoneEnabled;
                // An empty or missing roster name falls back to the player's own DisplayName.
                var displayName = hasRosterState && rosterState.DisplayName.Length > 0
                    ? rosterState.DisplayName.ToString()
                    : player.DisplayName;
                // Speaking is shown only when the roster reports the microphone on, so a player
                // missing from the roster never lights up.
                var speaking = microphoneEnabled && PlayerVoiceActivity.IsSpeaking(clientId);

                labels[used].Apply(displayName, microphoneEnabled, speaking, local);
                used++;
            }

            // Labels from index used onward were not claimed this frame; the Visible check avoids
            // calling SetActive on ones already off.
            HideFrom(used);
        }

        private void HideFrom(int start)
        {
            for (var i = start; i < labels.Count; i++)
                if (labels[i].Visible) labels[i].Hide();
        }

        private void RefreshPlayers()
        {
            // Looked up until the session reports the roster ready, then kept.
            if (roster == null)
            {
                var session = RoomSession.Current;
                if (session != null && session.IsRosterReady) roster = session.Roster;
            }
            SceneObjects<NetworkPlayer>.CopyActiveTo(players);
        }

        /// <summary>원본의 자식을 이름과 마이크 묶음으로 다룬다.</summary>
        private sealed class NameTag
        {
            private readonly GameObject root;
            private readonly TMPro.TMP_Text nameText;
            private readonly GameObject microphoneOn;
            private readonly GameObject microphoneOff;
            private readonly UnityEngine.UI.Graphic background;
            /// <summary>
            /// The background color as found on the clone, restored when speaking stops. It stays
            /// default when the root has no Graphic.
            /// </summary>
            private readonly Color idleColor;

            public NameTag(GameObject clone)
            {
                root = clone;
                // Children are found by component type and by the names MicOn and MicOff, and any
                // that are missing are skipped in Apply.
                nameText = clone.GetComponentInChildren<TMPro.TMP_Text>(true);
                // 닉네임에 '<'가 있으면 태그로 삼키지 않고 그대로 보인다.
                if (nameText != null) nameText.richText = false;
                var on = clone.transform.Find("MicOn");
                var off = clone.transform.Find("MicOff");
                microphoneOn = on != null ? on.gameObject : null;
                microphoneOff = off != null ? off.gameObject : null;
                background = clone.GetComponent<UnityEngine.UI.Graphic>();
                if (background != null) idleColor = background.color;
            }

            public bool Visible => root.activeSelf;
            public void Hide() => root.SetActive(false);

            public void Apply(string displayName, bool microphoneEnabled, bool speaking, Vector2 local)
            {
                // Activates only when off, so a label reused every frame does not call SetActive
                // again.
                if (!root.activeSelf) root.SetActive(true);
                root.transform.localPosition = local;
                if (nameText != null) nameText.text = displayName;
                if (microphoneOn != null) microphoneOn.SetActive(microphoneEnabled);
                if (microphoneOff != null) microphoneOff.SetActive(!microphoneEnabled);
                // 목소리 표시는 배경색으로 한다. 마이크가 켜질 때마다 글씨가 바뀌면 닉네임을 읽기 힘들다.
                if (background != null)
                    background.color = speaking
                        ? new Color(SpeakingColor.r, SpeakingColor.g, SpeakingColor.b, idleColor.a)
                        : idleColor;
            }
        }
    }
}
