/*
 * Keeps exactly one of the waiting-room panel and the in-game HUD active, starting in room view.
 * Each frame it polls until the connection reports an active session and a SessionDirector exists
 * in the scene, then subscribes to that director once. From then on, a game-start event shows the
 * HUD and a departure cancel shows the room again.
 */
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>
    /// 대기방과 인게임 HUD 사이에서 한쪽만 보이게 전환한다.
    ///
    /// 세션이 활성화되면 세션 지휘자를 찾아 한 번만 구독하고,
    /// 그 뒤로는 출발 시작/취소 이벤트에만 반응한다.
    /// </summary>
    public sealed class SandboxNetworkHudRouter : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("대기방 패널 (RoomCanvas/Panel). 세션 시작 전에만 켜진다.")]
        [SerializeField] private GameObject roomPanel;

        [Tooltip("인게임 HUD 루트. 세션 시작 후에만 켜진다.")]
        [SerializeField] private GameObject inGameHud;

        [Tooltip("씬의 접속 관리자. 비우면 씬에서 찾는다.")]
        [SerializeField] private ConnectionManager connection;

        private SessionDirector director;

        private void Awake()
        {
            if (connection == null)
            {
                connection = FindAnyObjectByType<ConnectionManager>();
            }

            // Forced to room view here, so the HUD stays hidden until a start event arrives or the
            // director is found already started.
            Apply(inGame: false);
        }

        private void OnDestroy()
        {
            if (director != null)
            {
                // Unsubscribing keeps the director from calling handlers on this destroyed router.
                director.OnGameStarted -= HandleGameStarted;
                director.OnDepartureCancelled -= HandleDepartureCancelled;
            }
        }

        private void Update()
        {
            // 지휘자를 한 번 찾았으면 더 찾지 않는다.
            if (director != null)
            {
                return;
            }

            // Until a session is active, the scene is never searched, so the polling stays cheap
            // before the connection starts.
            if (connection == null || !connection.IsSessionActive)
            {
                return;
            }

            director = FindAnyObjectByType<SessionDirector>();
            if (director == null)
            {
                return;
            }

            director.OnGameStarted += HandleGameStarted;
            director.OnDepartureCancelled += HandleDepartureCancelled;

            // 구독 전에 이미 시작했으면 바로 반영한다.
            if (director.GameStarted)
            {
                HandleGameStarted();
            }
        }

        private void HandleGameStarted()
        {
            Apply(inGame: true);
        }

        /// <summary>
        /// 출발을 취소하면 대기방으로 돌아온다.
        /// </summary>
        private void HandleDepartureCancelled()
        {
            Apply(inGame: false);
        }

        private void Apply(bool inGame)
        {
            // An unassigned reference is skipped, so the other panel still toggles.
            if (roomPanel != null)
            {
                roomPanel.SetActive(!inGame);
            }

            if (inGameHud != null)
            {
                inGameHud.SetActive(inGame);
            }
        }
    }
}
