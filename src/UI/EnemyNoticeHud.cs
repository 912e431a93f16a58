/*
 * Turns bandit-raid network messages into on-screen warnings, timed result notices, ground markers
 * and a mood-loss label. EnemyNoticeState does the filtering and bookkeeping. It checks each
 * spawn, bomb and notice message against the active advance session, keeps one snapshot per spawn
 * event and a short rolling list of notices, and wipes everything when the session, run id or
 * attempt id changes. EnemyNoticeHud creates itself after the first scene load and re-binds to the
 * current link every LateUpdate. It passes received envelopes to the state, then each frame asks
 * the state what to show and lays out the canvas rows, markers and mood label to match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CallaDex.Items;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CallaDex.UI
{
    /// <summary>
    /// ShowActive drives the warning panel, ground markers and mood label. ShowResults drives the
    /// notice rows. The canvas is shown when either is true.
    /// </summary>
    public readonly struct EnemyNoticePresentation
    {
        public bool ShowCanvas => ShowActive || ShowResults;
        public bool ShowActive { get; }
        public bool ShowResults { get; }

        public EnemyNoticePresentation(bool showActive, bool showResults)
        {
            ShowActive = showActive;
            ShowResults = showResults;
        }
    }

    public sealed class EnemyNoticeState
    {
        /// <summary>
        /// Until is a local (unscaled) time, set to the add time plus NoticeSeconds. Danger picks
        /// the row colour in the HUD. RoleSummary makes the row taller and tighter.
        /// </summary>
        public sealed class Notice
        {
            public string Text;
            public double Until;
            public bool Danger;
            public bool RoleSummary;
        }

        /// <summary>
        /// Notices expire six local seconds after being added, and only the newest MaxNotices are
        /// kept. MaxNotices also sizes the HUD's fixed row array.
        /// </summary>
        public const double NoticeSeconds = 6;
        public const int MaxNotices = 6;
        /// <summary>
        /// Spawn snapshots are keyed by event id, and spawnOrder remembers insertion order so the
        /// oldest event is evicted once more than 512 are stored.
        /// </summary>
        readonly Dictionary<ulong, BanditSpawn> spawns = new();
        readonly Queue<ulong> spawnOrder = new();
        /// <summary>
        /// seen de-duplicates bomb and bandit-notice event ids, capped at 512 by the seenOrder
        /// FIFO. An id evicted from the FIFO would be accepted again if it arrived later.
        /// </summary>
        readonly HashSet<ulong> seen = new();
        readonly Queue<ulong> seenOrder = new();
        readonly List<Notice> notices = new();
        /// <summary>
        /// The session reference plus run and attempt ids identify which run the stored data
        /// belongs to. Synchronize compares all three.
        /// </summary>
        AdvanceSession session;
        uint run, attempt;
        public IReadOnlyDictionary<ulong, BanditSpawn> Spawns => spawns;
        public IReadOnlyList<Notice> Notices => notices;
        /// <summary>
        /// True when any spawn still in Warning has a pending slot whose role is not Legacy. The
        /// HUD uses this to enlarge the warning panel and push the notice rows down.
        /// </summary>
        public bool HasRoleWarnings
        {
            get
            {
                foreach (var spawn in spawns.Values)
                    if (spawn.Status == SpawnStatus.Warning)
                        foreach (var slot in spawn.Slots)
                            if (slot.Status == SpawnSlotStatus.Pending && slot.Role != BanditRole.Legacy)
                                return true;
                return false;
            }
        }

        /// <summary>
        /// A null session counts as run 0, attempt 0. Any change of reference, run or attempt
        /// clears all spawns, seen ids and notices. For example, the same session moving from
        /// attempt 1 to 2 empties the state.
        /// </summary>
        public void Synchronize(AdvanceSession next)
        {
            uint nextRun = next?.RunId ?? 0, nextAttempt = next?.AttemptId ?? 0;
            if (ReferenceEquals(session, next) && run == nextRun && attempt == nextAttempt) return;
            Clear();
            session = next;
            run = nextRun;
            attempt = nextAttempt;
        }

        /// <summary>
        /// The source must accept the context first. Synchronizing to the source may then clear
        /// stale data, and afterwards the message's run and attempt must equal the source's current
        /// ids while the run is active.
        /// </summary>
        bool Accepts(AdvanceContext context, AdvanceSession source)
        {
            if (source == null || !source.Accepts(context)) return false;
            Synchronize(source);
            return source.IsRunActive && context.RunId == run && context.AttemptId == attempt;
        }

        /// <summary>
        /// Returns true only when the snapshot was stored or changed. A clone is stored, not the
        /// received message.
        /// </summary>
        public bool Observe(BanditSpawn message, AdvanceSession source, double localNow)
        {
            if (message == null
                || AdvanceContract.CheckSpawn(message) != null || !Accepts(message.Context, source)) return false;
            var next = message.Clone();
            // A known event may only change while it is still in Warning, so a Resolved or
            // Cancelled event is final and can never produce a second notice.
            if (spawns.TryGetValue(next.EventId, out var current))
            {
                if (current.Status != SpawnStatus.Warning)
                    return false;
                // Each new slot is paired with the old slot of the same Order.
                if (current.Slots.Count != next.Slots.Count) return false;
                foreach (var slot in next.Slots)
                {
                    SpawnSlot old = null;
                    foreach (var candidate in current.Slots)
                        if (candidate.Order == slot.Order)
                        {
                            old = candidate;
                            break;
                        }
                    // Identity, position, timing, quadrant, role and stats of a slot must stay
                    // unchanged; only statuses may move.
                    if (old == null || old.InstanceId != slot.InstanceId || old.X != slot.X ||
                        old.Z != slot.Z || old.WarnUntil != slot.WarnUntil || old.Quadrant != slot.Quadrant ||
                        old.Role != slot.Role || old.MaxHp != slot.MaxHp ||
                        old.MoveSpeed != slot.MoveSpeed)
                        return false;
                    // A cancelled slot is terminal and cannot come back.
                    if (old.Status == SpawnSlotStatus.Cancelled &&
                        slot.Status != SpawnSlotStatus.Cancelled)
                        return false;
                }
                // An identical update changes nothing and adds no notice.
                if (current.Equals(next)) return false;
            }
            else
            {
                // Eviction is by first arrival, not by last update.
                spawnOrder.Enqueue(next.EventId);
                while (spawnOrder.Count > 512) spawns.Remove(spawnOrder.Dequeue());
            }
            spawns[next.EventId] = next;
            // A Resolved event adds one danger notice: the spawned count, per-role counts for the
            // three listed roles, spawned directions and any cancelled count. For example, 3
            // spawned (2 Aggressor, 1 Bomber, all in quadrant 0) with 1 cancelled gives four
            // role/direction/cancel segments, and the row is flagged as a role summary.
            if (next.Status == SpawnStatus.Resolved)
            {
                int spawned = Count(next, SpawnSlotStatus.Spawned);
                int cancelled = Count(next, SpawnSlotStatus.Cancelled);
                var line = new StringBuilder($"도적 {spawned}마리 출현");
                bool roles = false;
                foreach (var role in new[] { BanditRole.Aggressor, BanditRole.Thief, BanditRole.Bomber })
                {
                    int count = 0;
                    foreach (var slot in next.Slots)
                        if (slot.Status == SpawnSlotStatus.Spawned && slot.Role == role) count++;
                    if (count == 0) continue;
                    line.Append($" · {EnemyRoleDisplay.Name(role)} {count}");
                    roles = true;
                }
                line.Append(" · " + Directions(next, SpawnSlotStatus.Spawned));
                if (cancelled > 0) line.Append($" · {cancelled}마리 취소");
                Add(line.ToString(), localNow, true, roles);
            }
            else if (next.Status == SpawnStatus.Cancelled)
                Add($"도적 출현 취소 · {next.Slots.Count}마리", localNow, false);
            return true;
        }

        /// <summary>
        /// Messages with a zero bomber id are rejected. Duplicates are dropped through the shared
        /// seen set, so a repeat adds no second notice.
        /// </summary>
        public bool Observe(BombExploded message, AdvanceSession source, double localNow)
        {
            if (message == null || message.BomberInstanceId == 0
                || AdvanceContract.CheckBombExploded(message) != null
                || !Accepts(message.Context, source)
                || !seen.Add(message.EventId)) return false;
            seenOrder.Enqueue(message.EventId);
            while (seenOrder.Count > 512) seen.Remove(seenOrder.Dequeue());
            Add("자폭병이 폭발했습니다!", localNow, true);
            return true;
        }

        /// <summary>
        /// itemName lets the caller supply a richer name. A null or blank result falls back to
        /// ItemName. A kind not listed in the switch still consumes its event id and returns true
        /// without adding a notice.
        /// </summary>
        public bool Observe(BanditNotice message, AdvanceSession source, double localNow,
            Func<Holding, string> itemName = null)
        {
            if (message == null || AdvanceContract.CheckBanditNotice(message) != null
                || !Accepts(message.Context, source)
                || !seen.Add(message.EventId)) return false;
            seenOrder.Enqueue(message.EventId);
            while (seenOrder.Count > 512) seen.Remove(seenOrder.Dequeue());
            string resolved = itemName?.Invoke(message.Holding);
            if (string.IsNullOrWhiteSpace(resolved)) resolved = ItemName(message.Holding);
            string item = $"{resolved} {message.Holding.Amount}개";
            switch (message.Kind)
            {
                case BanditNoticeKind.Stolen: Add($"도적 절도 · {item}", localNow, true); break;
                case BanditNoticeKind.Recovered: Add($"도적 처치 · {item} 회수", localNow, false); break;
                case BanditNoticeKind.Escaped: Add($"도적 탈출 · {item} 손실", localNow, true); break;
                case BanditNoticeKind.NoPathReturned: Add($"도주로 없음 · {item} 반환", localNow, false); break;
                case BanditNoticeKind.SegmentLost: Add($"구간 종료 · {item} 손실", localNow, true); break;
            }
            return true;
        }

        /// <summary>
        /// A notice whose Until equals localNow is already expired.
        /// </summary>
        public void Prune(double localNow) => notices.RemoveAll(n => n.Until <= localNow);
        /// <summary>
        /// Synchronizing and pruning come first, so counts never include another run's data or
        /// expired rows. Results can stay visible while the stage is not in progress, but the
        /// active warnings cannot.
        /// </summary>
        public EnemyNoticePresentation Present(AdvanceSession source, bool stageInProgress,
            double localNow)
        {
            Synchronize(source);
            Prune(localNow);
            bool inRun = source != null && source.IsRunActive;
            return new EnemyNoticePresentation(inRun && stageInProgress, inRun && notices.Count > 0);
        }

        /// <summary>
        /// The newest notice goes at the end, and overflow is trimmed from the front.
        /// </summary>
        void Add(string text, double localNow, bool danger, bool roleSummary = false)
        {
            notices.Add(new Notice { Text = text, Until = localNow + NoticeSeconds, Danger = danger,
                RoleSummary = roleSummary });
            while (notices.Count > MaxNotices) notices.RemoveAt(0);
        }

        /// <summary>
        /// Builds one block per spawn still in Warning: the pending count, pending roles, pending
        /// directions, then time left until the latest pending WarnUntil on the server clock. For
        /// example, a latest WarnUntil of 107.5 and serverNow 100 shows 7.5 seconds. Once that time
        /// has passed, or no slot is pending (until stays 0), a waiting-for-confirmation phrase is
        /// shown instead.
        /// </summary>
        public string WarningText(double serverNow)
        {
            var text = new StringBuilder();
            foreach (var spawn in spawns.Values)
            {
                if (spawn.Status != SpawnStatus.Warning) continue;
                double until = 0;
                foreach (var slot in spawn.Slots)
                    if (slot.Status == SpawnSlotStatus.Pending) until = Math.Max(until, slot.WarnUntil);
                if (text.Length > 0) text.AppendLine();
                text.Append($"도적 {Count(spawn, SpawnSlotStatus.Pending)}마리 출현 예고").AppendLine();
                string pendingRoles = Roles(spawn, SpawnSlotStatus.Pending);
                if (pendingRoles.Length > 0) text.AppendLine(pendingRoles);
                text.Append(Directions(spawn, SpawnSlotStatus.Pending));
                text.Append(until > serverNow ? $" · {until - serverNow:0.0}초" : " · 출현 확인 중");
            }
            return text.ToString();
        }

        /// <summary>
        /// Lists counts in the fixed order Aggressor, Thief, Bomber, separated by slashes. Other
        /// roles, such as Legacy, are left out. Returns an empty string when none match.
        /// </summary>
        public static string Roles(BanditSpawn message, SpawnSlotStatus status)
        {
            var text = new StringBuilder();
            foreach (var role in new[] { BanditRole.Aggressor, BanditRole.Thief, BanditRole.Bomber })
            {
                int count = 0;
                foreach (var slot in message.Slots)
                    if (slot.Status == status && slot.Role == role) count++;
                if (count == 0) continue;
                if (text.Length > 0) text.Append(" / ");
                text.Append(EnemyRoleDisplay.Name(role)).Append(' ').Append(count).Append("마리");
            }
            return text.ToString();
        }

        /// <summary>
        /// Quadrant is used directly as an index 0–3 into four direction names. Only quadrants with
        /// a nonzero count appear, joined by slashes.
        /// </summary>
        public static string Directions(BanditSpawn message, SpawnSlotStatus status)
        {
            var counts = new int[4];
            foreach (var slot in message.Slots)
                if (slot.Status == status) counts[slot.Quadrant]++;
            string[] names = { "북쪽", "동쪽", "남쪽", "서쪽" };
            var text = new StringBuilder();
            for (int i = 0; i < counts.Length; i++)
                if (counts[i] > 0)
                {
                    if (text.Length > 0) text.Append(" / ");
                    text.Append(names[i]).Append(' ').Append(counts[i]).Append("마리");
                }
            return text.ToString();
        }

        static int Count(BanditSpawn message, SpawnSlotStatus status)
        {
            int count = 0;
            foreach (var slot in message.Slots) if (slot.Status == status) count++;
            return count;
        }

        /// <summary>
        /// Resource indices 0–2 have their own names, and any other resource or unknown category
        /// falls back to a generic word.
        /// </summary>
        public static string ItemName(Holding holding)
        {
            var category = (ItemCategory)holding.Category;
            return category switch
            {
                ItemCategory.Resource => holding.Resource switch { 0 => "돌", 1 => "모래", 2 => "나무", _ => "자원" },
                ItemCategory.RoadTile => "완성 도로",
                ItemCategory.Loot => "공물",
                _ => "물건"
            };
        }

        /// <summary>
        /// Clears the data but keeps the session, run and attempt, so the next Synchronize with the
        /// same values does nothing.
        /// </summary>
        public void Clear()
        {
            spawns.Clear();
            spawnOrder.Clear();
            seen.Clear();
            seenOrder.Clear();
            notices.Clear();
        }
    }

    /// <summary>
    /// The negative execution order runs this component's callbacks ahead of default-order scripts.
    /// </summary>
    [DefaultExecutionOrder(-1100)]
    public sealed class EnemyNoticeHud : MonoBehaviour
    {
        /// <summary>
        /// The single live instance. Install checks it to avoid creating a second HUD.
        /// </summary>
        static EnemyNoticeHud instance;
        readonly EnemyNoticeState state = new();
        Network.Advance.IAdvanceLink link;
        Canvas screen;
        TMP_Text warning;
        StageManager stage;
        KingMoodGauge moodGauge;
        TMP_Text moodLabel;
        readonly Dictionary<(ulong, uint), EnemySpawnGroundWarning> markers = new();
        readonly HashSet<(ulong, uint)> live = new();
        readonly List<(ulong, uint)> remove = new();
        readonly TMP_Text[] rows = new TMP_Text[EnemyNoticeState.MaxNotices];
        float nextLookup;

        public EnemyNoticeState State => state;
        public Canvas Canvas
        {
            get
            {
                EnsureViews();
                return screen;
            }
        }
        /// <summary>
        /// Prefers the stage replication clock, then the link authority's clock, then local Unity
        /// time.
        /// </summary>
        double ServerNow => Network.StageReplication.Current?.ServerNow ?? link?.Authority?.Now ?? Time.timeAsDouble;

        /// <summary>
        /// Clearing the static at subsystem registration stops a leftover reference from a previous
        /// play session from blocking Install.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => instance = null;

        /// <summary>
        /// Skipped when a HUD already exists or there is no graphics device. The object survives
        /// scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install()
        {
            if (instance != null || SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null)
                return;
            var gameObject = new GameObject(nameof(EnemyNoticeHud));
            DontDestroyOnLoad(gameObject);
            gameObject.AddComponent<EnemyNoticeHud>();
        }

        /// <summary>
        /// Views are built here so Canvas is usable before the first LateUpdate.
        /// </summary>
        void Awake()
        {
            instance = this;
            EnsureViews();
        }

        void OnEnable()
        {
            SceneManager.sceneLoaded += SceneChanged;
            Bind(Network.Advance.AdvanceLink.Current);
        }

        /// <summary>
        /// Unbinding and clearing ensure a re-enabled HUD starts from empty state and does not keep
        /// handlers on the old link.
        /// </summary>
        void OnDisable()
        {
            SceneManager.sceneLoaded -= SceneChanged;
            Bind(null);
            ClearMarkers();
            state.Clear();
            if (screen != null) screen.gameObject.SetActive(false);
            if (moodLabel != null) moodLabel.gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }

        /// <summary>
        /// Re-binding to the same link is a no-op. Otherwise handlers move from the old link to the
        /// new one, and state plus markers are cleared before syncing to the new session.
        /// </summary>
        void Bind(Network.Advance.IAdvanceLink next)
        {
            if (ReferenceEquals(link, next)) return;
            if (link != null)
            {
                link.Received -= Received;
                link.Session.RunChanged -= SessionChanged;
            }
            link = next;
            state.Clear();
            ClearMarkers();
            state.Synchronize(link?.Session);
            if (link != null)
            {
                link.Received += Received;
                link.Session.RunChanged += SessionChanged;
            }
        }

        /// <summary>
        /// Run changes on the session resynchronize immediately rather than waiting for the next
        /// message or frame.
        /// </summary>
        void SessionChanged() => state.Synchronize(link?.Session);

        /// <summary>
        /// The cached stage, gauge and label belonged to the old scene, so they are dropped rather
        /// than destroyed. nextLookup = 0 forces a fresh search on the next LateUpdate.
        /// </summary>
        void SceneChanged(Scene scene, LoadSceneMode mode)
        {
            ClearMarkers();
            if (moodLabel != null) moodLabel.gameObject.SetActive(false);
            stage = null;
            moodGauge = null;
            moodLabel = null;
            nextLookup = 0;
        }

        /// <summary>
        /// Notice lifetimes use unscaled time, so pausing or slowing timeScale does not stretch
        /// them.
        /// </summary>
        void Received(Envelope message)
        {
            var now = Time.unscaledTimeAsDouble;
            switch (message?.PayloadCase)
            {
                case Envelope.PayloadOneofCase.BanditSpawn:
                    state.Observe(message.BanditSpawn, link.Session, now); break;
                case Envelope.PayloadOneofCase.BanditNotice:
                    state.Observe(message.BanditNotice, link.Session, now, ResolveName); break;
                case Envelope.PayloadOneofCase.BombExploded:
                    state.Observe(message.BombExploded, link.Session, now); break;
            }
        }

        /// <summary>
        /// For category 3 the display name comes from the scene's ItemSpawner definition at
        /// ItemIndex. Otherwise, or if nothing is found, the generic name is used.
        /// </summary>
        static string ResolveName(Holding item)
        {
            if (item.Category == 3)
            {
                var spawner = Object.FindAnyObjectByType<ItemSpawner>();
                var definition = spawner != null ? spawner.ItemAt(item.ItemIndex) : null;
                if (definition != null) return definition.DisplayName;
            }
            return EnemyNoticeState.ItemName(item);
        }

        /// <summary>
        /// Binding every frame picks up a replaced link within one frame. Scene lookups are
        /// throttled to every 0.5 unscaled seconds.
        /// </summary>
        void LateUpdate()
        {
            Bind(Network.Advance.AdvanceLink.Current);
            if (Time.unscaledTime >= nextLookup)
            {
                nextLookup = Time.unscaledTime + 0.5f;
                if (stage == null) stage = Object.FindAnyObjectByType<StageManager>();
                if (moodGauge == null) moodGauge = Object.FindAnyObjectByType<KingMoodGauge>();
            }
            bool stageInProgress = stage != null && stage.CurrentState == StageStateType.InProgress;
            Present(link?.Session, stageInProgress, ServerNow, Time.unscaledTimeAsDouble);
        }

        /// <summary>
        /// Newest notices fill the top rows. Rows stack downward from -300, or from -356 when the
        /// enlarged warning panel is shown, and each takes 60 or 88 plus an 8 gap. For example,
        /// with role warnings a summary row sits at -356 and the next row at -452.
        /// </summary>
        public void Present(Network.Advance.AdvanceSession session, bool stageInProgress,
            double serverNow, double localNow)
        {
            EnsureViews();
            var presentation = state.Present(session, stageInProgress, localNow);
            screen.gameObject.SetActive(presentation.ShowCanvas);
            warning.text = presentation.ShowActive ? state.WarningText(serverNow) : "";
            warning.transform.parent.gameObject.SetActive(presentation.ShowActive && warning.text.Length > 0);
            bool roleWarnings = state.HasRoleWarnings;
            ((RectTransform)warning.transform.parent).sizeDelta = new Vector2(344, roleWarnings ? 164 : 108);
            SetSpacing(warning, roleWarnings);
            float top = roleWarnings && presentation.ShowActive ? -356 : -300;
            for (int i = 0; i < rows.Length; i++)
            {
                bool visible = presentation.ShowResults && i < state.Notices.Count;
                rows[i].transform.parent.gameObject.SetActive(visible);
                if (!visible) continue;
                var notice = state.Notices[state.Notices.Count - 1 - i];
                float height = notice.RoleSummary ? 88 : 60;
                var panel = (RectTransform)rows[i].transform.parent;
                panel.sizeDelta = new Vector2(344, height);
                panel.anchoredPosition = new Vector2(-24, top);
                top -= height + 8;
                SetSpacing(rows[i], notice.RoleSummary);
                rows[i].text = notice.Text;
                rows[i].color = notice.Danger ? JourneyTheme.Danger : JourneyTheme.Ink;
            }
            if (presentation.ShowActive)
            {
                if (stage != null) PresentMarkers(serverNow);
                else ClearMarkers();
                PresentMood(session, serverNow);
            }
            else
            {
                ClearMarkers();
                if (moodLabel != null) moodLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Idempotent. Builds an overlay canvas with sorting order 17 that never takes input, one
        /// warning panel and one panel per notice row. The starting row positions are replaced by
        /// Present.
        /// </summary>
        void EnsureViews()
        {
            if (screen != null) return;
            var canvas = new GameObject("Enemy notice canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            canvas.transform.SetParent(transform, false);
            screen = canvas.GetComponent<Canvas>();
            screen.renderMode = RenderMode.ScreenSpaceOverlay;
            screen.sortingOrder = 17;
            InGameHudView.ConfigureScale(canvas.GetComponent<CanvasScaler>());
            var group = canvas.AddComponent<CanvasGroup>();
            group.interactable = false;
            group.blocksRaycasts = false;
            warning = Panel(canvas.transform, "Spawn warning", -176, 108, 21);
            for (int i = 0; i < rows.Length; i++)
                rows[i] = Panel(canvas.transform, $"Event {i + 1}", -300 - i * 68, 60, 20);
            screen.gameObject.SetActive(false);
        }

        /// <summary>
        /// Panels are anchored and pivoted at the top-right, 24 units in. Text autosizes between 16
        /// and the given size. The returned label's parent is the panel, which Present resizes and
        /// toggles.
        /// </summary>
        static TMP_Text Panel(Transform parent, string name, float top, float height, float size)
        {
            var rect = JourneyUi.Rect(parent, name, Vector2.one, Vector2.one, default, default);
            rect.pivot = Vector2.one;
            rect.sizeDelta = new Vector2(344, height);
            rect.anchoredPosition = new Vector2(-24, top);
            JourneyTheme.Notebook(rect, false).raycastTarget = false;
            var text = JourneyUi.Label(rect, "Text", "", size, new Vector2(.05f, .08f),
                new Vector2(.95f, .92f), TextAlignmentOptions.Left);
            text.color = JourneyTheme.Ink;
            text.enableAutoSizing = true;
            text.fontSizeMin = 16;
            text.fontSizeMax = size;
            rect.gameObject.SetActive(false);
            return text;
        }

        /// <summary>
        /// Expanded text drops line and paragraph spacing so the extra role line fits.
        /// </summary>
        static void SetSpacing(TMP_Text text, bool expanded)
        {
            text.lineSpacing = expanded ? 0f : 8f;
            text.paragraphSpacing = expanded ? 0f : 16f;
        }

        /// <summary>
        /// Keeps one ground marker per event id and slot order while the slot is pending and its
        /// warning time is still ahead. Destroyed markers are recreated, and any marker not seen
        /// this pass is deleted.
        /// </summary>
        void PresentMarkers(double now)
        {
            live.Clear();
            foreach (var pair in state.Spawns)
            {
                var spawn = pair.Value;
                if (spawn.Status != SpawnStatus.Warning) continue;
                foreach (var slot in spawn.Slots)
                {
                    if (slot.Status != SpawnSlotStatus.Pending || slot.WarnUntil <= now) continue;
                    var key = (pair.Key, slot.Order);
                    live.Add(key);
                    if (!markers.TryGetValue(key, out var marker) || marker == null)
                        markers[key] = marker = EnemySpawnGroundWarning.Create(
                            transform, slot, stage.gameObject.scene.GetPhysicsScene());
                    marker.Present(slot, now);
                }
            }
            remove.Clear();
            foreach (var pair in markers)
                if (!live.Contains(pair.Key)) remove.Add(pair.Key);
            foreach (var key in remove)
            {
                Delete(markers[key]);
                markers.Remove(key);
            }
        }

        /// <summary>
        /// The label is hidden when there is nothing to show or no gauge. Otherwise it is found or
        /// created under the gauge once, and its layout below the gauge's bottom edge is reapplied
        /// on every call.
        /// </summary>
        void PresentMood(Network.Advance.AdvanceSession session, double now)
        {
            var display = KingExplosionMoodDisplay.Read(session, now);
            if (display.Count == 0 || moodGauge == null)
            {
                if (moodLabel != null) moodLabel.gameObject.SetActive(false);
                return;
            }
            if (moodLabel == null)
            {
                moodLabel = moodGauge.transform.Find("Enemy mood loss")?.GetComponent<TMP_Text>();
                if (moodLabel == null)
                    moodLabel = JourneyUi.Label(moodGauge.transform, "Enemy mood loss", "", 16,
                        new Vector2(.5f, .5f), new Vector2(.5f, .5f), TextAlignmentOptions.Center);
                moodLabel.color = JourneyTheme.Danger;
                moodLabel.lineSpacing = moodLabel.paragraphSpacing = 0;
                moodLabel.outlineColor = new Color32(30, 24, 20, 255);
                moodLabel.outlineWidth = .2f;
            }
            var rect = moodLabel.rectTransform;
            rect.anchorMin = rect.anchorMax = new Vector2(.5f, 0);
            rect.pivot = new Vector2(.5f, 1);
            rect.sizeDelta = new Vector2(580, 72);
            rect.anchoredPosition = new Vector2(0, -64f);
            moodLabel.gameObject.SetActive(true);
            moodLabel.text = display.Text;
        }

        /// <summary>
        /// The live and remove lists are emptied too, so a later PresentMarkers starts clean.
        /// </summary>
        void ClearMarkers()
        {
            foreach (var marker in markers.Values) Delete(marker);
            markers.Clear();
            live.Clear();
            remove.Clear();
        }

        /// <summary>
        /// Deactivating first hides the marker at once, because Destroy in play mode only takes
        /// effect at the end of the frame.
        /// </summary>
        static void Delete(EnemySpawnGroundWarning marker)
        {
            if (marker == null) return;
            marker.gameObject.SetActive(false);
            if (Application.isPlaying) Object.Destroy(marker.gameObject);
            else Object.DestroyImmediate(marker.gameObject);
        }
    }
}
