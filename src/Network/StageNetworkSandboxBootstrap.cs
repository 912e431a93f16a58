/*
 * When no GameManager instance exists, this component fills any unset scene references, then
 * initializes input and the connection in order. After that it polls every frame. Once a session
 * is active, a SessionDirector is found, this peer is the authority and the game has started, it
 * binds the player session into the stage context. The bind happens once, and only after at least
 * one player exists. It then optionally marks every listed player ready, also once. The
 * servicesBound flag makes sure binding always comes before the ready step.
 */
using System.Collections;
using CallaDex.Core;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 네트워크 전용 샌드박스 씬에서 GameManager 없이 실제 네트워크 세션으로 스테이지 흐름을 검증하는 브리지.
    ///
    ///     입력·접속 관리자를 초기화한 뒤, 세션이 열리고 게임이 시작되면 호스트가
    ///     StageContext.BindPersistentServices 로 PlayerSession 을 스테이지에 연결하고,
    ///     옵션에 따라 전 좌석을 준비 완료로 처리한다.
    /// </summary>
    public sealed class StageNetworkSandboxBootstrap : MonoBehaviour
    {
        #region Inspector

        [Header("Options")]
        [Tooltip("켜면 행차 시작 직후 서버가 전 좌석을 준비 완료로 처리해 스테이지가 바로 시작된다. "
               + "끄면 실제 ReadyZone 을 밟아야 시작한다(ReadyZone 네트워크 동작 검증용).")]
        [SerializeField] private bool forceReadyOnStart = true;

        [Header("References")]
        [Tooltip("씬의 접속 관리자. 비우면 씬에서 찾는다.")]
        [SerializeField] private ConnectionManager connection;
        [Tooltip("씬의 입력 관리자. 비우면 씬에서 찾는다.")]
        [SerializeField] private InputManager input;
        [Tooltip("이 스테이지의 StageContext. 비우면 씬에서 찾는다.")]
        [SerializeField] private StageContext stageContext;
        [Tooltip("세션 정본. 비우면 씬에서 찾는다.")]
        [SerializeField] private PlayerSessionManager playerSession;

        #endregion

        #region State

        /// <summary>
        /// Found lazily in Update rather than in Awake, so the search repeats each frame until a
        /// SessionDirector exists in the scene.
        /// </summary>
        private SessionDirector director;
        /// <summary>
        /// One-shot flags that are never reset, so binding and forced ready each happen at most
        /// once per component lifetime.
        /// </summary>
        private bool servicesBound;
        private bool stageKicked;

        #endregion

        #region Lifecycle

        private void Awake()
        {
            // [핵심] GameManager 가 살아 있으면(= ServerBootStrap 경로) 이 브리지는 완전히 빠진다.
            if (GameManager.Instance != null)
            {
                return;
            }

            // Only null references are searched for, so Inspector assignments win; anything still
            // not found stays null and later steps skip it.
            if (connection == null)
            {
                connection = FindAnyObjectByType<ConnectionManager>();
            }
            if (input == null)
            {
                input = FindAnyObjectByType<InputManager>();
            }
            if (stageContext == null)
            {
                stageContext = FindAnyObjectByType<StageContext>();
            }
            if (playerSession == null)
            {
                playerSession = FindAnyObjectByType<PlayerSessionManager>();
            }
        }

        private IEnumerator Start()
        {
            if (GameManager.Instance != null)
            {
                yield break;
            }

            if (input != null)
            {
                // Input initialization must finish before the connection is touched; a missing
                // InputManager is skipped rather than treated as an error.
                yield return input.Initialize();
            }

            if (connection == null)
            {
                Debug.LogError("StageNetworkSandboxBootstrap: ConnectionManager 가 없어 세션을 열 수 없다.", this);
                yield break;
            }

            // Initialize 만 — 서버/호스트 판정은 세션 시작 뒤에 한다.
            yield return connection.Initialize();

            Debug.Log("StageNetworkSandboxBootstrap: 준비 완료. 방 만들기 또는 참가를 누르면 된다.");
        }

        private void Update()
        {
            if (GameManager.Instance != null)
            {
                return;
            }
            // Checked every frame because the session is opened later by the user, not by this
            // component.
            if (connection == null || !connection.IsSessionActive)
            {
                return;
            }

            if (director == null)
            {
                director = FindAnyObjectByType<SessionDirector>();
                if (director == null)
                {
                    return;
                }
            }

            // Non-authority peers stop here after caching the director, so only the host binds
            // services and forces ready.
            if (!connection.IsAuthority)
            {
                return;
            }

            if (!director.GameStarted)
            {
                return;
            }

            TryBindServices();
            TryKickStage();
        }

        #endregion

        #region Bind

        /// <summary>
        /// 호스트가 플레이어가 한 명 이상 있을 때 PlayerSession 을 StageContext 에 한 번 연결한다.
        /// </summary>
        private void TryBindServices()
        {
            if (servicesBound || stageContext == null || playerSession == null)
            {
                return;
            }
            // With no players yet, binding is retried on a later frame instead of binding an empty
            // session.
            if (playerSession.Players.Count == 0)
            {
                return;
            }

            stageContext.BindPersistentServices(playerSession, null, null);
            servicesBound = true;
        }

        /// <summary>
        /// forceReadyOnStart 일 때 서버가 전 좌석을 Ready 로 민다.
        /// </summary>
        private void TryKickStage()
        {
            if (stageKicked || !servicesBound || !forceReadyOnStart)
            {
                return;
            }

            // The ids are copied first so that SetReady is never called while Players is being
            // enumerated.
            System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
            foreach (PlayerInfo info in playerSession.Players)
            {
                ids.Add(info.PlayerId);
            }
            foreach (int id in ids)
            {
                playerSession.SetReady(id, true);
            }
            // Players who join after this point are not forced ready, because the flag is already
            // set.
            stageKicked = true;
        }

        #endregion
    }
}
