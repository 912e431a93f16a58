/*
 * Runs the departure gate for the maintenance area. On the authority, SamplePlayers runs about
 * every 0.05 unscaled seconds. It counts the players standing inside the ready zone's box, sets
 * each session player's ready flag to match, and drives a MaintenanceDepartureClock. When everyone
 * is inside and the countdown expires, it departs. Other instances read the inside count, player
 * count and end time from the replicated stage network state instead. Roster changes, and wallet
 * purchase or reset events, restart the countdown; a pending shop trade holds it at zero. Each
 * frame the world label and boundary tint follow readiness, and LateUpdate refreshes the
 * per-player departure view.
 */
using System;
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    public class MaintenanceContext : MonoBehaviour
    {
        [SerializeField] private ReadyZone readyZone;
        [SerializeField, Min(0.1f)] private float countdownSeconds = 5f;
        [SerializeField, Min(1)] private int standaloneNextStage = 2;
        [SerializeField] private Renderer[] boundaryRenderers;
        [SerializeField] private TMP_Text worldDepartureLabel;
        [SerializeField] private MaintenanceDepartureView departureView;

        /// <summary>
        /// Sorted player ids from the last sample. SamplePlayers compares each new sample against
        /// this list, and any difference makes the clock restart its countdown.
        /// </summary>
        private readonly List<string> roster = new();
        /// <summary>
        /// Reused buffer that SceneObjects&lt;PlayerCarry&gt;.CopyActiveTo refills on every sample.
        /// </summary>
        private readonly List<PlayerCarry> actors = new();
        private readonly MaintenanceDepartureClock clock = new();
        private BoxCollider area;
        /// <summary>
        /// Set once Depart succeeds. It stops further sampling until GameManager reports that it is
        /// awaiting a maintenance departure again.
        /// </summary>
        private bool departing;
        /// <summary>
        /// Unscaled time at which the authority takes its next player sample.
        /// </summary>
        private float nextSample;
        /// <summary>
        /// Starts at -1 so the first UpdateView always applies the boundary tint, whichever state
        /// it is.
        /// </summary>
        private int previousVisualState = -1;
        private MaterialPropertyBlock tint;
        private CartRoster subscribedRoster;
        private UpgradePointWallet subscribedWallet;
        private PlayerUpgradeShopView playerShop;

        public bool HasPendingTrade => playerShop != null && playerShop.HasPending;
        public int InsideCount { get; private set; }
        public int PlayerCount { get; private set; }
        /// <summary>
        /// Clamped at zero. With no countdown, EndTime is 0 and the result is 0. With EndTime 105.0
        /// and Now 102.5 it gives 2.5.
        /// </summary>
        public float RemainingSeconds => (float)Math.Max(0, EndTime - Now);
        public float CountdownSeconds => countdownSeconds;
        public double DepartureDeadline => EndTime;
        public double ServerNow => Now;

        /// <summary>
        /// Also true while the scene flow is transitioning out of the additive maintenance scene.
        /// This covers clients, where the local departing flag is never set.
        /// </summary>
        public bool IsDeparting
        {
            get
            {
                if (departing) return true;
                return GameManager.Instance != null
                    && GameManager.Instance.SceneFlow != null
                    && GameManager.Instance.SceneFlow.IsTransitioning
                    && GameManager.Instance.SceneFlow.CurrentAdditiveScene == SceneId.Maintenance;
            }
        }
        /// <summary>
        /// Only the authority can return true here. It repeats the clock's expiry test and adds the
        /// pending-trade check.
        /// </summary>
        public bool DepartureConditionsMet => HasAuthority && PlayerCount > 0 && InsideCount == PlayerCount
            && !HasPendingTrade && clock.EndTime > 0 && Now >= clock.EndTime;
        /// <summary>
        /// Falls back to the ready zone's collider before OnEnable has cached the area.
        /// </summary>
        public BoxCollider Area => area != null ? area : (readyZone != null ? readyZone.GetComponent<BoxCollider>() : null);
        private bool HasAuthority => NetworkAuthority.IsAuthority;
        private static IStageNetworkState Network => StageReplication.Current;
        /// <summary>
        /// Prefers the replicated server time, so the authority and clients compare against the
        /// same deadline. It uses local unscaled time when there is no network state.
        /// </summary>
        private double Now => Network?.ServerNow ?? SimulationTime.unscaledTimeAsDouble;
        /// <summary>
        /// The authority owns the clock. Clients use the published MaintenanceEndTime, or 0 when
        /// there is no network state.
        /// </summary>
        private double EndTime => HasAuthority ? clock.EndTime : (Network?.MaintenanceEndTime ?? 0);

        private void OnEnable()
        {
            // The helper components and the player upgrade shop are added only in play mode.
            if (Application.isPlaying)
            {
                if (!TryGetComponent(out MaintenancePurchaseNotice notice))
                    notice = gameObject.AddComponent<MaintenancePurchaseNotice>();
                notice.enabled = true;
                if (GetComponent<CartPurchaseStockView>() == null)
                    gameObject.AddComponent<CartPurchaseStockView>();
                if (GetComponent<CartUpgradeStockView>() == null)
                    gameObject.AddComponent<CartUpgradeStockView>();
                playerShop = PlayerUpgradeShopStation.Install(this);
            }
            if (HasAuthority)
            {
                // 탑승 명단이나 잔액이 바뀌면 출발 카운트다운을 처음부터 다시 센다.
                subscribedRoster = ResolveCartRoster();
                // Uses the same wallet choice as Update, so the rebinding check there does not
                // treat an unchanged wallet as new.
                subscribedWallet = GameManager.Instance != null
                    ? GameManager.Instance.UpgradePoints : CartUpgradeManager.Active?.Wallet;
                if (subscribedRoster != null) subscribedRoster.OnRosterChanged += RestartCountdown;
                if (subscribedWallet != null) subscribedWallet.OnEconomyChanged += HandleEconomyChanged;
            }
            // The state reset, label lookup and view binding below all need the ready zone, so
            // they are skipped when it is missing.
            if (readyZone == null) return;
            // Detaches the ready zone from any session and disables it, which leaves ready flags
            // to SamplePlayers.
            readyZone.BindPlayerSession(null);
            readyZone.enabled = false;
            area = readyZone.GetComponent<BoxCollider>();
            // A re-enabled context starts with no countdown and an empty roster. It samples right
            // away and reapplies the tint.
            clock.Reset();
            roster.Clear();
            departing = false;
            nextSample = 0;
            previousVisualState = -1;
            InsideCount = PlayerCount = 0;
            // 라벨이 연결되지 않았으면 안전구역 상자에서 직접 찾아 연결한다.
            if (worldDepartureLabel == null)
                worldDepartureLabel = readyZone.GetComponentInChildren<TextMeshPro>();
            // 플레이어마다 개별 화면에 띄우는 출발 카운트다운.
            if (departureView == null)
                departureView = GetComponent<MaintenanceDepartureView>()
                    ?? gameObject.AddComponent<MaintenanceDepartureView>();
            departureView.Bind(this);
        }

        private void OnDisable()
        {
            playerShop?.Close();
            var notice = GetComponent<MaintenancePurchaseNotice>();
            if (notice != null) notice.enabled = false;
            if (subscribedRoster != null) subscribedRoster.OnRosterChanged -= RestartCountdown;
            if (subscribedWallet != null) subscribedWallet.OnEconomyChanged -= HandleEconomyChanged;
            subscribedRoster = null; subscribedWallet = null;
            // Publishing zeros clears the replicated counts and deadline, so clients stop showing
            // a countdown.
            if (HasAuthority) Network?.PublishMaintenanceDeparture(0, 0, 0);
            clock.Reset();
            if (departureView != null) departureView.Clear();
        }

        /// <summary>탑승 명단이나 경제가 바뀌면 출발 카운트다운을 처음부터 다시 센다.</summary>
        private void RestartCountdown()
        {
            // Events that arrive while the context is disabled, or on a non-authority instance,
            // are ignored.
            if (HasAuthority && isActiveAndEnabled) clock.Reset();
        }

        /// <summary>
        /// Returns GameManager's roster if there is one. Otherwise it returns the first CartRoster
        /// found in this object's scene, or null.
        /// </summary>
        private CartRoster ResolveCartRoster()
        {
            var fromGame = GameManager.Instance?.CartRoster;
            if (fromGame != null) return fromGame;
            foreach (var candidate in FindObjectsByType<CartRoster>(FindObjectsSortMode.None))
                if (candidate.gameObject.scene == gameObject.scene) return candidate;
            return null;
        }

        private void HandleEconomyChanged(WalletChangeKind kind, int before, int after)
        {
            // Only Purchase and Reset restart the countdown; other wallet changes leave it
            // running.
            if (kind == WalletChangeKind.Purchase || kind == WalletChangeKind.Reset) RestartCountdown();
        }

        private void Update()
        {
            // Nothing updates while simulation time is not advancing.
            if (!SimulationTime.Advancing) return;
            if (HasAuthority)
            {
                // 명단이나 지갑이 늦게 생기거나 바뀌면 구독을 다시 연결한다.
                var cart = GameManager.Instance?.CartRoster ?? subscribedRoster;
                if (cart == null) cart = ResolveCartRoster();
                if (cart != subscribedRoster)
                {
                    if (subscribedRoster != null) subscribedRoster.OnRosterChanged -= RestartCountdown;
                    subscribedRoster = cart;
                    if (subscribedRoster != null) subscribedRoster.OnRosterChanged += RestartCountdown;
                }
                var wallet = (GameManager.Instance != null)
                    ? GameManager.Instance.UpgradePoints : CartUpgradeManager.Active?.Wallet;
                if (wallet != subscribedWallet)
                {
                    if (subscribedWallet != null) subscribedWallet.OnEconomyChanged -= HandleEconomyChanged;
                    subscribedWallet = wallet;
                    if (subscribedWallet != null) subscribedWallet.OnEconomyChanged += HandleEconomyChanged;
                }
            }
            // Samples about 20 times per second, measured in unscaled time.
            if (HasAuthority && SimulationTime.unscaledTime >= nextSample)
            {
                nextSample = SimulationTime.unscaledTime + 0.05f;
                SamplePlayers();
            }
            // Clients mirror the counts published by the authority.
            if (!HasAuthority && Network != null)
            {
                InsideCount = Network.MaintenanceInside;
                PlayerCount = Network.MaintenanceTotal;
            }
            UpdateView();
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            if (departureView != null) departureView.Refresh();
        }

        private void SamplePlayers()
        {
            if (Area == null) return;
            // Sampling is skipped during any scene transition.
            if (GameManager.Instance != null && GameManager.Instance.SceneFlow != null
                && GameManager.Instance.SceneFlow.IsTransitioning) return;
            // After a successful departure, sampling stays stopped. It resumes only when the game
            // is awaiting a maintenance departure again.
            if (departing)
            {
                // 출발 대기 중으로 돌아왔으면 이전 출발 잠금을 풀고 카운트다운을 다시 센다.
                if (GameManager.Instance != null && GameManager.Instance.AwaitingMaintenanceDeparture)
                {
                    departing = false;
                    clock.Reset();
                }
                else return;
            }
            SceneObjects<PlayerCarry>.CopyActiveTo(actors);
            var session = GameManager.Instance?.PlayerSession;
            bool networkSession = ConnectionManager.Active != null && ConnectionManager.Active.IsSessionActive;
            // In a network session with no GameManager session, the session is resolved through
            // PlayerSessionManager.
            if (session == null && networkSession) session = PlayerSessionManager.Resolve();
            var ids = new List<string>();
            InsideCount = 0;
            if (session != null)
            {
                // Loops over a copy of session.Players, so the SetReady calls inside the loop
                // never touch the list being iterated.
                foreach (var player in new List<PlayerInfo>(session.Players))
                {
                    // The id pairs PlayerId with ClientId, so the same player returning under a
                    // new client id counts as a roster change.
                    ids.Add($"{player.PlayerId}:{player.ClientId}");
                    bool insideActor = false;
                    foreach (var actor in actors)
                    {
                        if (actor.PlayerId != player.PlayerId) continue;
                        // Online, an actor only counts if it is a spawned NetworkPlayer owned by
                        // this player's client. Offline, it must be in this scene. Any one
                        // matching actor inside the box makes the player inside.
                        if (networkSession)
                        {
                            var id = actor.GetComponent<NetworkPlayer>();
                            if (id == null || !id.IsSpawned || id.OwnerClientId != player.ClientId) continue;
                        }
                        else if (actor.gameObject.scene != gameObject.scene) continue;
                        insideActor |= ContainsPlayer(Area, actor.transform.position);
                    }
                    if (insideActor) InsideCount++;
                    // The ready flag is kept in step both ways, so leaving the box clears it.
                    if (player.IsReady != insideActor) session.SetReady(player.PlayerId, insideActor);
                }
            }
            else if (!networkSession)
            {
                foreach (var actor in actors)
                {
                    if (actor.gameObject.scene != gameObject.scene) continue;
                    ids.Add(actor.GetEntityId().ToString());
                    if (ContainsPlayer(Area, actor.transform.position)) InsideCount++;
                }
            }
            // In a network session where no player session resolves, the count stays 0, so the
            // countdown never starts.
            PlayerCount = ids.Count;
            // Ordinal sorting makes the roster comparison independent of player and actor order.
            ids.Sort(StringComparer.Ordinal);
            bool changed = ids.Count != roster.Count;
            for (int i = 0; !changed && i < roster.Count; i++) changed = ids[i] != roster[i];
            if (changed) { roster.Clear(); roster.AddRange(ids); }
            // A pending trade keeps the clock at zero, so departure waits until the trade is
            // settled.
            if (HasPendingTrade) clock.Reset();
            if (!HasPendingTrade && clock.Tick(Now, PlayerCount, InsideCount, changed,
                    countdownSeconds))
            {
                departing = Depart();
                // A failed departure resets the clock, so the full countdown runs again before the
                // next attempt.
                if (!departing) clock.Reset();
            }
            Network?.PublishMaintenanceDeparture(InsideCount, PlayerCount, clock.EndTime);
        }

        /// <summary>
        /// Works in the box's local space, so rotation and scale are handled. Only x and z are
        /// bounded on both sides; y only has to be at or above the bottom face. For size (4,2,4)
        /// and center zero, local (1.5, 10, -2) counts as inside.
        /// </summary>
        public static bool ContainsPlayer(BoxCollider box, Vector3 position)
        {
            if (box == null || !box.enabled || !box.gameObject.activeInHierarchy) return false;
            var local = box.transform.InverseTransformPoint(position) - box.center;
            var half = box.size * 0.5f;
            return Mathf.Abs(local.x) <= half.x && Mathf.Abs(local.z) <= half.z && local.y >= -half.y;
        }

        /// <summary>
        /// Hands off to GameManager when there is one. A networked session without GameManager
        /// never departs from here. Standalone play loads a stage directly, with
        /// standaloneNextStage counted from 1 and clamped to the list. For example, 2 with three
        /// stages picks index 1, and 2 with one stage picks index 0.
        /// </summary>
        private bool Depart()
        {
            if (GameManager.Instance != null)
                return GameManager.Instance.TryDepartMaintenance();
            var network = ConnectionManager.Active;
            if (network != null && network.IsSessionActive) return false;
            var stages = StageDefinitionRegistry.LoadDefault().ActiveStages;
            if (stages.Count == 0) return false;
            var nextScene = stages[Mathf.Clamp(standaloneNextStage - 1, 0, stages.Count - 1)].SceneName;
            // The scene must be loadable from the build, or the departure fails.
            if (!Application.CanStreamedLevelBeLoaded(nextScene)) return false;
            var loading = SceneManager.LoadSceneAsync(nextScene, LoadSceneMode.Single);
            // Only commit the departure when the stage load actually started.
            if (loading != null) TeamUpgradeService.CommitDeparture();
            return loading != null;
        }

        private void UpdateView()
        {
            // Readiness also needs a countdown end time, so the label keeps showing counts until
            // the clock has started.
            bool ready = PlayerCount > 0 && InsideCount == PlayerCount && EndTime > 0;
            string label = IsDeparting || ready ? "출발" : $"출발 · {InsideCount}/{PlayerCount}";
            if (worldDepartureLabel != null) worldDepartureLabel.text = label;
            int visualState = ready ? 1 : 0;
            // The property block is reapplied only when the ready state flips.
            if (visualState == previousVisualState || boundaryRenderers == null) return;
            previousVisualState = visualState;
            tint ??= new MaterialPropertyBlock();
            tint.SetColor("_BaseColor", ready
                ? new Color(0.28f, 0.82f, 0.57f, 1f)
                : new Color(0.92f, 0.72f, 0.30f, 1f));
            foreach (var renderer in boundaryRenderers)
                if (renderer != null) renderer.SetPropertyBlock(tint);
        }
    }
}
