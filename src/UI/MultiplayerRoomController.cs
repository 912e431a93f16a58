/*
 * Drives a multiplayer lobby's entry screen (host, join) and waiting room (ready, start, roster
 * list). On enable it subscribes to the connection's state and session-end events, unless
 * GameManager's connection already has an active session, in which case it hides both groups and
 * turns itself off. While a session is active, Update polls until it finds a SessionDirector, then
 * hooks the director's and roster's events; DetachRoster undoes these hooks when the session ends
 * or the component is disabled. Every event leads to Refresh, which derives all group visibility
 * and button states from connection, host role, busy flag and game start.
 */
using System.Text;
using CallaDex.Core;
using CallaDex.Network;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class MultiplayerRoomController : MonoBehaviour
    {
        [Header("접속")]
        [SerializeField] private Button hostButton;
        [SerializeField] private Button joinButton;
        [SerializeField] private Button leaveButton;
        [SerializeField] private InputField joinCodeInput;
        [SerializeField] private InputField displayNameInput;
        [Tooltip("켜면 UGS 없이 직접 IP 로 붙는다. 에디터 MPPM 테스트용.")]
        [SerializeField] private Toggle directModeToggle;
        [Header("대기방")]
        [SerializeField] private Button readyButton;
        [SerializeField] private Button startButton;
        [SerializeField] private Text rosterText;
        [SerializeField] private Text joinCodeLabel;
        [SerializeField] private Text statusText;
        [Header("화면 묶음")]
        [SerializeField] private GameObject entryGroup;
        [SerializeField] private GameObject roomGroup;

        private ConnectionManager connection;
        private SessionDirector director;
        private LobbyRoster roster;
        /// <summary>
        /// True across an awaited host or join call; it blocks a second click and makes Refresh
        /// disable the host, join and ready buttons.
        /// </summary>
        private bool busy;

        /// <summary>
        /// False when there is no roster, no NetworkManager, or the local client has no roster
        /// entry.
        /// </summary>
        private bool LocalReady =>
            roster != null && NetworkManager.Singleton != null &&
            roster.TryGet(NetworkManager.Singleton.LocalClientId, out var localState) &&
            localState.IsReady;

        /// <summary>
        /// Button listeners are added once per component lifetime and removed in OnDestroy, whereas
        /// connection events are bound per enable.
        /// </summary>
        private void Awake()
        {
            if (hostButton != null) hostButton.onClick.AddListener(OnHostClicked);
            if (joinButton != null) joinButton.onClick.AddListener(OnJoinClicked);
            if (leaveButton != null) leaveButton.onClick.AddListener(OnLeaveClicked);
            if (readyButton != null) readyButton.onClick.AddListener(OnReadyClicked);
            if (startButton != null) startButton.onClick.AddListener(OnStartClicked);
        }

        private void OnEnable()
        {
            // Checked on every enable: an already active GameManager session hides the room UI and
            // disables this component before any subscription below is made.
            if (IsProductionManagedSession())
            {
                HideRoomUi();
                enabled = false;
                return;
            }
            connection = ConnectionManager.Active;
            // ConnectionManager.Active is preferred; GameManager's connection is only the
            // fallback.
            if (connection == null && GameManager.Instance != null) connection = GameManager.Instance.Connection;
            if (connection != null)
            {
                connection.OnStateChanged += HandleStateChanged;
                connection.OnSessionEnded += HandleSessionEnded;
            }
            Refresh();
        }

        private void OnDisable()
        {
            if (connection != null)
            {
                connection.OnStateChanged -= HandleStateChanged;
                connection.OnSessionEnded -= HandleSessionEnded;
            }
            DetachRoster();
        }

        private void OnDestroy()
        {
            if (hostButton != null) hostButton.onClick.RemoveListener(OnHostClicked);
            if (joinButton != null) joinButton.onClick.RemoveListener(OnJoinClicked);
            if (leaveButton != null) leaveButton.onClick.RemoveListener(OnLeaveClicked);
            if (readyButton != null) readyButton.onClick.RemoveListener(OnReadyClicked);
            if (startButton != null) startButton.onClick.RemoveListener(OnStartClicked);
        }

        /// <summary>
        /// Relay is used whenever the toggle is missing or off.
        /// </summary>
        private SessionMode SelectedMode =>
            directModeToggle != null && directModeToggle.isOn ? SessionMode.Direct : SessionMode.Relay;

        /// <summary>
        /// busy is raised before the await and cleared after it, so Refresh can disable the entry
        /// buttons meanwhile; on failure the result's Error becomes the status text.
        /// </summary>
        private async void OnHostClicked()
        {
            if (busy || connection == null) return;
            busy = true;
            SetStatus("방을 여는 중...");
            ApplyDisplayName();
            var result = await connection.HostAsync(SelectedMode);
            busy = false;
            SetStatus(result.Success ? "방을 열었다. 참가자를 기다린다." : result.Error);
            Refresh();
        }

        private async void OnJoinClicked()
        {
            if (busy || connection == null) return;
            busy = true;
            SetStatus("방을 찾는 중...");
            ApplyDisplayName();
            // The code text is passed as typed, or an empty string when there is no input field.
            var code = joinCodeInput != null ? joinCodeInput.text : string.Empty;
            var result = await connection.JoinAsync(code, SelectedMode, false);
            busy = false;
            SetStatus(result.Success ? "방에 들어왔다." : result.Error);
            Refresh();
        }

        private void OnLeaveClicked()
        {
            if (connection == null) return;
            // Nothing is reset here directly; the screen changes only through the connection
            // events handled below.
            connection.Leave();
        }

        private void OnReadyClicked()
        {
            if (roster == null)
            {
                SetStatus("대기방 정보가 아직 준비되지 않았다.");
                return;
            }
            // Requests the opposite of the current local ready state, sending the roster's current
            // SettingsVersion along.
            roster.RequestReadyToggleRpc(!LocalReady, roster.SettingsVersion);
        }

        private void OnStartClicked()
        {
            if (director == null) return;
            // Refresh never shows the ready button to the host, so the host is marked ready on the
            // server here before departure is attempted.
            if (roster != null && NetworkManager.Singleton != null && !LocalReady)
                roster.SetReadyServer(NetworkManager.Singleton.LocalClientId, true);
            // A false result from BeginDeparture is reported as a participant who is not yet
            // ready.
            if (!director.BeginDeparture())
                SetStatus("아직 준비되지 않은 참가자가 있다.");
        }

        private void ApplyDisplayName()
        {
            if (connection == null || displayNameInput == null) return;
            connection.SetDisplayName(displayNameInput.text);
        }

        private void HandleStateChanged(SessionState state) => Refresh();

        private void HandleSessionEnded(string reason)
        {
            // Dropping the old director and roster lets Update attach to the next session's
            // director from scratch.
            DetachRoster();
            SetStatus(string.IsNullOrEmpty(reason) ? "방에서 나왔다." : reason);
            Refresh();
        }

        private void Update()
        {
            // Polling runs only while a session is active and stops once a director is attached.
            if (connection == null || !connection.IsSessionActive) return;
            if (director != null) return;
            var found = FindAnyObjectByType<SessionDirector>();
            if (found == null) return;
            director = found;
            roster = found.Roster;
            found.OnGameStarted += HandleGameStarted;
            found.OnDepartureCancelled += Refresh;
            // Catches a game that had already started before the director was found.
            if (found.GameStarted) HandleGameStarted();
            if (roster != null)
            {
                roster.OnRosterChanged += Refresh;
                // The trimmed display name is sent again here because the roster only becomes
                // reachable after the session is up; blank names are not sent.
                if (displayNameInput != null && !string.IsNullOrWhiteSpace(displayNameInput.text))
                    roster.SetDisplayNameRpc(new FixedString32Bytes(displayNameInput.text.Trim()));
            }
            Refresh();
        }

        private void DetachRoster()
        {
            if (roster != null) roster.OnRosterChanged -= Refresh;
            if (director != null)
            {
                director.OnGameStarted -= HandleGameStarted;
                director.OnDepartureCancelled -= Refresh;
            }
            roster = null;
            director = null;
        }

        private void HandleGameStarted() { HideRoomUi(); }

        private void HideRoomUi()
        {
            if (entryGroup != null) entryGroup.SetActive(false);
            if (roomGroup != null) roomGroup.SetActive(false);
        }

        private static bool IsProductionManagedSession()
        {
            var gm = GameManager.Instance;
            if (gm == null || gm.Connection == null) return false;
            return gm.Connection.IsSessionActive;
        }

        private void Refresh()
        {
            // Entry group shows only while disconnected, room group only while connected and
            // before the game starts, so both are hidden once it runs.
            bool connected = connection != null && connection.IsSessionActive;
            bool isHost = connection != null && connection.IsHost;
            bool gameRunning = director != null && director.GameStarted;
            if (entryGroup != null) entryGroup.SetActive(!connected);
            if (roomGroup != null) roomGroup.SetActive(connected && !gameRunning);
            if (joinCodeLabel != null)
                joinCodeLabel.text = connected && !string.IsNullOrEmpty(connection.JoinCode) ? "초대 코드  " + connection.JoinCode : string.Empty;
            if (readyButton != null)
            {
                // The ready button is shown to connected non-hosts but only clickable once a
                // roster is attached and no host or join call is pending.
                bool canReady = connected && !isHost && roster != null && !busy;
                readyButton.gameObject.SetActive(connected && !isHost);
                readyButton.interactable = canReady;
                var label = readyButton.GetComponentInChildren<Text>();
                if (label != null) label.text = LocalReady ? "준비 취소" : "준비";
            }
            if (startButton != null)
            {
                startButton.gameObject.SetActive(connected && isHost);
                startButton.interactable = connected && isHost;
            }
            // Host and join stay disabled while busy or connected.
            if (hostButton != null) hostButton.interactable = !busy && !connected;
            if (joinButton != null) joinButton.interactable = !busy && !connected;
            UpdateRosterText();
        }

        private void UpdateRosterText()
        {
            if (rosterText == null) return;
            if (roster == null) { rosterText.text = string.Empty; return; }
            var builder = new StringBuilder();
            // Without a NetworkManager the local id is taken as 0 for the "<- 나" marker.
            var localClientId = NetworkManager.Singleton != null ? NetworkManager.Singleton.LocalClientId : 0UL;
            foreach (var entry in roster.Entries())
            {
                // Seats are zero-based and shown one-based: seat 0 prints as "1. name".
                builder.Append(entry.Seat + 1).Append(". ").Append(entry.DisplayName.ToString());
                if (entry.IsHost) builder.Append("  (방장)");
                else builder.Append(entry.IsReady ? "  준비 완료" : "  대기 중");
                if (entry.ClientId == localClientId) builder.Append("  <- 나");
                builder.AppendLine();
            }
            // The capacity comes from the connection when present, else
            // ConnectionManager.DefaultMaxPlayers; three entries print as "(3 / capacity)".
            int count = connection != null ? connection.MaxPlayers : ConnectionManager.DefaultMaxPlayers;
            builder.Append($"({roster.Count} / {count})");
            rosterText.text = builder.ToString();
        }

        private void SetStatus(string message)
        {
            // A null message clears the status text.
            if (statusText != null) statusText.text = message ?? string.Empty;
        }
    }
}
