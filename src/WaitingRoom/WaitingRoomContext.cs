/*
 * Keeps a static registry of character pick stations, attaches to the current room session once it
 * is active with a ready roster, and pushes roster ownership and game-start state into every
 * station. During the waiting-room phase, LateUpdate finds each spawned player actor, matches it
 * to its roster entry and seats it on the chair for that entry's seat number through a
 * WaitingRoomAvatarPresentation. Cancel input goes to an OnCancelRequested subscriber or leaves
 * the room, and any session end schedules a single return to the main menu one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.WaitingRoom
{
    // 대기실의 캐릭터 자리 등록부, 참가자 아바타의 좌석 표현, 퇴장과 메인 메뉴 복귀를 맡는다.
    [DefaultExecutionOrder(150)]
    public sealed class WaitingRoomContext : MonoBehaviour
    {
        /// <summary>
        /// The registry is static so stations can register from their own Awake whichever context
        /// exists. It is keyed by character, so a second station with the same character replaces
        /// the first.
        /// </summary>
        private static readonly Dictionary<CharacterId, CharacterPickStation> stations =
            new Dictionary<CharacterId, CharacterPickStation>();

        public static IReadOnlyCollection<CharacterPickStation> Stations
        {
            get { return stations.Values; }
        }

        public static void RegisterStation(CharacterPickStation station)
        {
            if (station == null) return;
            stations[station.Character] = station;
        }

        public static void UnregisterStation(CharacterPickStation station)
        {
            if (station == null) return;
            // Removes by instance rather than by key, so if a newer station has replaced this one
            // for the same character, that newer entry is left alone. Returning right after Remove
            // stops the loop before the modified dictionary is enumerated again.
            foreach (KeyValuePair<CharacterId, CharacterPickStation> pair in stations)
            {
                if (pair.Value != station) continue;
                stations.Remove(pair.Key);
                return;
            }
        }

        public static bool TryGetStation(CharacterId id, out CharacterPickStation station)
        {
            CharacterPickStation found;
            // A destroyed Unity object compares equal to null, so a stale entry is reported as not
            // found.
            if (stations.TryGetValue(id, out found) && found != null)
            {
                station = found;
                return true;
            }
            station = null;
            return false;
        }

        public static bool TryGetStationPosition(CharacterId id, out Vector3 position)
        {
            position = default(Vector3);
            CharacterPickStation station;
            if (!TryGetStation(id, out station)) return false;
            position = station.Transform.position;
            return true;
        }

        /// <summary>
        /// The dictionary is static, so its entries persist until they are unregistered or cleared
        /// here.
        /// </summary>
        public static void ClearStations()
        {
            stations.Clear();
        }

        [Tooltip("서버 좌석 번호 순서의 의자. 캐릭터 종류와 무관하게 해당 자리에 앉힌다.")]
        [SerializeField]
        private Transform[] seatChairs = System.Array.Empty<Transform>();

        [Tooltip("의자 로컬 좌표의 좌면 중심. 의자 크기와 높이를 함께 반영한다.")]
        [SerializeField]
        private Vector3 seatLocalPosition = new Vector3(0.0f, 0.55f, 0.0f);

        [SerializeField]
        private RuntimeAnimatorController seatedController;

        [SerializeField]
        private RuntimeAnimatorController rodentSeatedController;

        [Tooltip("캐릭터를 교체할 때 좌면 위에서 내려오는 높이(미터).")]
        [SerializeField]
        [Min(0)]
        private float characterChangeDropHeight = 0.3f;

        [Tooltip("캐릭터 교체 후 의자에 내려앉는 시간(초).")]
        [SerializeField]
        [Min(0)]
        private float characterChangeDropDuration = 0.2f;

        private readonly List<WaitingRoomAvatarPresentation> presentations =
            new List<WaitingRoomAvatarPresentation>();
        private readonly HashSet<ulong> presentedClients = new HashSet<ulong>();

        private ConnectionManager connection;
        private InputManager input;

        private IRoomSession session;
        private SessionDirector director;

        private bool returningToMenu;

        public IRoomSession Session
        {
            // Falls back to RoomSession.Current before a session is attached, so
            // RefreshPresentations can run before Update has bound one.
            get { return session ?? RoomSession.Current; }
        }

        /// <summary>구독자가 있으면 취소 입력을 퇴장 대신 이 이벤트로 넘긴다.</summary>
        public event System.Action OnCancelRequested;

        private void Awake()
        {
            SceneObjects<WaitingRoomContext>.Register(this);
        }

        private void OnDestroy()
        {
            SceneObjects<WaitingRoomContext>.Unregister(this);
        }

        private void OnEnable()
        {
            // The connection is resolved on every enable, preferring GameManager's connection when
            // a GameManager exists.
            connection = GameManager.Instance != null
                ? GameManager.Instance.Connection
                : ConnectionManager.Active;
            if (connection != null)
            {
                connection.OnSessionEnded += HandleSessionEnded;
            }

            input = InputManager.Resolve(null);
            if (input != null)
            {
                input.OnCancelInput += HandleCancel;
            }
        }

        private void OnDisable()
        {
            if (connection != null)
            {
                connection.OnSessionEnded -= HandleSessionEnded;
            }

            if (input != null)
            {
                input.OnCancelInput -= HandleCancel;
            }

            // On disable, roster and director events are unhooked, and each added presentation
            // restores its avatar before being removed, returning the actors to their prefab
            // state.
            DetachRoster();
            foreach (WaitingRoomAvatarPresentation presentation in presentations)
            {
                if (presentation == null)
                {
                    continue;
                }

                presentation.Restore();
                Destroy(presentation);
            }
            presentations.Clear();
            presentedClients.Clear();
        }

        private void Update()
        {
            if (session != null)
            {
                // A session that has ended or lost its roster is dropped, and the code below may
                // attach again in the same frame if RoomSession.Current is ready.
                if (!session.IsActive || !session.IsRosterReady)
                {
                    DetachRoster();
                }
            }

            if (session != null)
            {
                // Subscriptions are made once per attached session; the rest of Update runs only
                // while detached.
                return;
            }

            IRoomSession current = RoomSession.Current;
            if (!current.IsActive || !current.IsRosterReady)
            {
                return;
            }

            session = current;
            session.Roster.OnChanged += RefreshStations;
            // Non-NGO sessions report their end through OnEnded; DetachRoster uses the same type
            // test to unsubscribe.
            if (!(session is NgoRoomSession))
            {
                // NGO 세션의 종료는 ConnectionManager.OnSessionEnded 로 받는다.
                session.OnEnded += HandleSessionEnded;
            }

            // The director is looked up only when attaching; if it does not exist yet, game-start
            // and cancel events are not received for this session.
            director = FindAnyObjectByType<SessionDirector>();
            if (director != null)
            {
                director.OnGameStarted += HandleGameStarted;
                director.OnDepartureCancelled += HandleDepartureCancelled;
            }

            // Stations are bound only here, at attach time, using the stations registered at that
            // moment.
            foreach (CharacterPickStation station in stations.Values)
            {
                if (station != null)
                {
                    station.Bind(session.Roster);
                }
            }
            RefreshStations();
        }

        private void LateUpdate()
        {
            RefreshPresentations();
        }

        private void RefreshPresentations()
        {
            IRoomSession current = Session;
            // Seating runs only in the waiting-room phase; in other phases the existing
            // presentations are left as they are.
            if (!current.IsActive || !current.IsRosterReady ||
                current.Phase != CallaDex.Network.RoomPhase.WaitingRoom)
            {
                return;
            }

            // Drops destroyed components and forgets clients that are no longer in the roster, so
            // a client that rejoins is treated as newly seen, without a drop.
            presentations.RemoveAll(item => item == null);
            presentedClients.RemoveWhere(clientId =>
            {
                PlayerLobbyState state;
                return !current.Roster.TryGet(clientId, out state);
            });

            INetworkAuthority dedicated = NetworkAuthority.Dedicated;
            // Dedicated sessions identify players through DedicatedPlayerIdentity; otherwise
            // spawned LocalPlayerAuthority objects are used with their owner client id.
            if (dedicated != null && dedicated.IsSessionActive)
            {
                foreach (DedicatedPlayerIdentity actor
                         in SceneObjects<DedicatedPlayerIdentity>.Active)
                {
                    Present(actor.gameObject, actor.ClientId, current.Roster);
                }
            }
            else
            {
                foreach (LocalPlayerAuthority actor
                         in SceneObjects<LocalPlayerAuthority>.Active)
                {
                    if (actor.IsSpawned)
                    {
                        Present(actor.gameObject, actor.OwnerClientId, current.Roster);
                    }
                }
            }
        }

        private void Present(
            GameObject actor,
            ulong clientId,
            IRoomRoster current)
        {
            PlayerLobbyState state;
            if (!current.TryGet(clientId, out state))
            {
                return;
            }

            WaitingRoomAvatarPresentation presentation =
                actor.GetComponent<WaitingRoomAvatarPresentation>();
            if (presentation == null)
            {
                presentation = actor.AddComponent<WaitingRoomAvatarPresentation>();
            }

            bool changedCharacter = false;
            // When a presentation is first tracked, changedCharacter is true only if this client
            // was already presented, meaning a new actor has replaced the old one; that is the
            // case in which the drop plays.
            if (!presentations.Contains(presentation))
            {
                changedCharacter = !presentedClients.Add(clientId);
                presentations.Add(presentation);
            }
            // Runs every frame for each actor, but only the first call per presentation captures
            // state and uses the drop values; later calls just update the client id and seat. A
            // character value of 3 uses the rodent controller when one is set, and a seat number
            // outside seatChairs gives no seat, so the model is not moved.
            presentation.Configure(
                clientId,
                state.Character == 3 && rodentSeatedController != null
                    ? rodentSeatedController
                    : seatedController,
                seatChairs != null && state.Seat >= 0 && state.Seat < seatChairs.Length
                    ? seatChairs[state.Seat]
                    : null,
                seatLocalPosition,
                changedCharacter ? characterChangeDropHeight : 0,
                changedCharacter ? characterChangeDropDuration : 0);
        }

        // --- 로스터와 시작 ---------------------------------------------------

        private void DetachRoster()
        {
            // With no session attached, this only clears the fields.
            if (session?.Roster != null)
            {
                session.Roster.OnChanged -= RefreshStations;
            }

            if (session != null && !(session is NgoRoomSession))
            {
                session.OnEnded -= HandleSessionEnded;
            }

            if (director != null)
            {
                director.OnGameStarted -= HandleGameStarted;
                director.OnDepartureCancelled -= HandleDepartureCancelled;
            }

            session = null;
            director = null;
            // Clearing presentedClients means that actors reappearing after a later attach are
            // treated as first seen.
            presentedClients.Clear();
        }

        private void RefreshStations()
        {
            // With no session or roster, every station is marked unowned and the game as not
            // started.
            bool gameStarted = session != null && session.GameStarted;
            IRoomRoster roster = session?.Roster;
            foreach (CharacterPickStation station in stations.Values)
            {
                if (station == null) continue;
                ulong owner;
                // Ownership is read per character from the roster, so a pick made by any client
                // shows up here whenever the roster raises OnChanged.
                station.SetOwned(roster != null && roster.TryGetOwner(station.Character, out owner));
                station.SetGameStarted(gameStarted);
            }
        }

        private void HandleGameStarted()
        {
            RefreshStations();
        }

        private void HandleDepartureCancelled()
        {
            RefreshStations();
        }

        // --- 퇴장 ------------------------------------------------------------

        public void LeaveRoom()
        {
            // Ignores further leave requests while a return to the menu is already pending.
            if (returningToMenu)
            {
                return;
            }

            // 전용 서버 세션은 연결을 끊고, 그 외에는 ConnectionManager 로 나간다.
            if (RoomSession.Current is DedicatedRoomSession)
            {
                DedicatedSessionClient.Active?.Disconnect(DisconnectReason.ClientQuit);
            }
            else if (connection != null)
            {
                connection.Leave();
            }
            // Passing an empty reason sets no menu notice. If the connection has already raised
            // OnSessionEnded during Leave, returningToMenu makes this call do nothing, so that
            // earlier reason is kept.
            HandleSessionEnded(string.Empty);
        }

        // 구독자가 있으면 취소를 넘기고, 없으면 방을 나간다.
        private void HandleCancel()
        {
            // A subscriber takes over cancel completely; the room is left only when nothing is
            // subscribed.
            if (OnCancelRequested != null)
            {
                OnCancelRequested.Invoke();
                return;
            }

            LeaveRoom();
        }

        private void HandleSessionEnded(string reason)
        {
            if (returningToMenu)
            {
                return;
            }
            // Set before the coroutine starts, so later session-end or leave calls are ignored.
            returningToMenu = true;

            StartCoroutine(ReturnToMenuRoutine(reason));
        }

        private IEnumerator ReturnToMenuRoutine(string reason)
        {
            // 한 프레임 미룬 뒤 메인 메뉴로 돌아간다.
            yield return null;

            GameManager manager = GameManager.Instance;
            if (manager == null || manager.SceneFlow == null)
            {
                Debug.LogError(
                    "WaitingRoomContext: GameManager 가 없어 메인 메뉴로 돌아가지 못했다.",
                    this);
                // When there is no GameManager, returningToMenu stays set, so later leave and
                // session-end requests are ignored.
                yield break;
            }

            if (!string.IsNullOrEmpty(reason))
            {
                manager.PendingMenuNotice = reason;
            }
            manager.RequestState(GameStateType.MainMenu);

            if (!manager.SceneFlow.LoadScene(SceneId.MainMenu, true))
            {
                Debug.LogError(
                    "WaitingRoomContext: MainMenu 로드를 시작하지 못했다.",
                    this);
                // Only a failure to start the load clears the flag, which lets a later leave or
                // session end try again.
                returningToMenu = false;
            }
        }
    }
}
