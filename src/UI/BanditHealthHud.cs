/*
 * Draws a floating health bar over each bandit in the latest combat snapshot, on a screen-space
 * overlay canvas it builds under a persistent object that is created after the first scene load.
 * Each LateUpdate passes the current session, local player and main camera to Present. Present
 * keeps one Entry per bandit instance id, places its bar above the body, and hides the bar when it
 * is off screen, blocked from view or refused by the display rules. Damage to a bandit that has no
 * entry yet is held in pendingDamage until its entry appears or three seconds pass. A change of
 * link, run or attempt, or a single-mode scene load, destroys every bar.
 */
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CallaDex.UI {
    /// <summary>
    /// Its LateUpdate runs after those of scripts with a lower execution order value.
    /// </summary>
    [DefaultExecutionOrder(1200)]
    public sealed class BanditHealthHud : MonoBehaviour {
        /// <summary>
        /// Install checks this to avoid adding a second component. ResetStatics clears it at
        /// subsystem registration so a reference left from an earlier play session cannot block
        /// Install.
        /// </summary>
        static BanditHealthHud instance;

        /// <summary>
        /// Keyed by bandit instance id. Each Entry owns one bar view, and Remove and Clear destroy
        /// that view.
        /// </summary>
        readonly Dictionary<ulong, Entry> entries = new Dictionary<ulong, Entry>();
        /// <summary>
        /// Holds the time of the latest hit on an id that has no entry yet. A repeat hit overwrites
        /// the time, so only the newest one is kept.
        /// </summary>
        readonly Dictionary<ulong, double> pendingDamage = new Dictionary<ulong, double>();
        /// <summary>
        /// Scratch collections are reused every frame. Keys go into remove first because a
        /// dictionary cannot be changed while it is being enumerated.
        /// </summary>
        readonly HashSet<ulong> seen = new HashSet<ulong>();
        readonly List<ulong> remove = new List<ulong>();
        /// <summary>
        /// SightClear treats a raycast that fills all 64 slots as blocked.
        /// </summary>
        readonly RaycastHit[] hits = new RaycastHit[64];
        Canvas canvas;
        RectTransform surface;
        /// <summary>
        /// These are the link, session, run and attempt the bars were built for. A change in any of
        /// them clears every entry.
        /// </summary>
        IAdvanceLink boundLink;
        AdvanceSession boundSession;
        uint run;
        uint attempt;

        public Canvas Canvas {
            get { EnsureCanvas(); return canvas; }
        }

        /// <summary>
        /// Reset at the start of each Present, then counts the bars shown in that frame.
        /// </summary>
        public int VisibleCount { get; private set; }
        public int TrackedCount { get { return entries.Count; } }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() { instance = null; }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install() {
            // Skips installation when there is no graphics device, such as in a headless run, and
            // when an instance already exists.
            if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Null ||
                instance != null) return;
            GameObject holder = new GameObject("BanditHealthHud");
            // The holder survives scene loads. SceneChanged clears the bars on single-mode loads.
            Object.DontDestroyOnLoad(holder);
            holder.AddComponent<BanditHealthHud>();
        }

        void Awake() { instance = this; EnsureCanvas(); }

        void OnEnable() {
            CombatEventFeed.Received += Received;
            SceneManager.sceneLoaded += SceneChanged;
        }

        void OnDisable() {
            CombatEventFeed.Received -= Received;
            SceneManager.sceneLoaded -= SceneChanged;
            Clear();
        }

        void OnDestroy() { if (instance == this) instance = null; }

        /// <summary>
        /// Additive loads keep the current bars. Only single-mode loads drop them.
        /// </summary>
        void SceneChanged(Scene scene, LoadSceneMode mode) {
            if (mode == LoadSceneMode.Single) Clear();
        }

        /// <summary>
        /// Builds the canvas once, as a child of this object so it persists with it. Sorting order
        /// 18 draws it above overlay canvases with a lower order. The CanvasGroup stops the bars
        /// from catching pointer raycasts.
        /// </summary>
        void EnsureCanvas() {
            if (canvas != null) return;
            GameObject obj = new GameObject("Bandit health canvas",
                                            typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            obj.transform.SetParent(transform, false);
            canvas = obj.GetComponent<Canvas>();
            surface = (RectTransform)obj.transform;
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 18;
            InGameHudView.ConfigureScale(obj.GetComponent<CanvasScaler>());
            CanvasGroup group = obj.AddComponent<CanvasGroup>();
            group.blocksRaycasts = false;
            group.interactable = false;
        }

        void LateUpdate() {
            IAdvanceLink link = AdvanceLink.Current;
            // Bars from the previous link are destroyed before the new link is bound, so none
            // carry over.
            if (!ReferenceEquals(boundLink, link)) { Clear(); boundLink = link; }
            Present(CombatStateView.Latest, link.Session, LocalPlayer.Find(), Camera.main,
                    SimulationTime.unscaledTimeAsDouble);
        }

        void Received(CombatEvent message) {
            ObserveDamage(message, AdvanceLink.Session, SimulationTime.unscaledTimeAsDouble);
        }

        /// <summary>
        /// Accepts only events whose context matches the active run and attempt, that target a
        /// bandit with a nonzero id, and that deal positive damage with a Hit or Killed outcome.
        /// &amp;&amp; binds tighter than ||, so the last clause reads as "neither Hit nor Killed".
        /// </summary>
        public void ObserveDamage(CombatEvent message, AdvanceSession session, double now) {
            if (!Matches(message?.Context, session) ||
                message.Target?.Kind != CombatantKind.Bandit || message.Target.Id == 0 ||
                message.Damage <= 0f || message.Outcome != CombatOutcome.Hit &&
                message.Outcome != CombatOutcome.Killed) return;
            // Runs before the entries are read, so a session change clears stale entries first.
            WatchSession(session);
            Entry entry;
            if (entries.TryGetValue(message.Target.Id, out entry)) entry.Display.MarkDamage(now);
            else pendingDamage[message.Target.Id] = now;
        }

        /// <summary>
        /// Rebuilds the bar set from the snapshot. It creates, updates or removes one entry per
        /// bandit, then drops tracked ids that are absent from the snapshot and any pending damage
        /// older than three seconds.
        /// </summary>
        public void Present(CombatState snapshot, AdvanceSession session, Transform local,
                            Camera camera, double now) {
            EnsureCanvas();
            WatchSession(session);
            VisibleCount = 0;
            // A snapshot from another run or attempt, or no active run, hides and destroys every
            // bar.
            if (!Matches(snapshot?.Context, session)) { Clear(); return; }
            seen.Clear();
            foreach (BanditState bandit in snapshot.Bandits) {
                seen.Add(bandit.InstanceId);
                Entry stale;
                // The same instance id with a different spawn event id means a new spawn. The old
                // bar is removed so its display state does not carry over.
                if (entries.TryGetValue(bandit.InstanceId, out stale) &&
                    stale.SpawnId != bandit.SpawnEventId) Remove(bandit.InstanceId);
                Entry entry;
                if (!entries.TryGetValue(bandit.InstanceId, out entry)) {
                    entry = new Entry {
                        View = BanditHealthBarView.Create(surface, bandit.InstanceId),
                        SpawnId = bandit.SpawnEventId
                    };
                    entry.Ref.Id = bandit.InstanceId;
                    entries.Add(bandit.InstanceId, entry);
                }
                double damageAt;
                // Pending damage is used up once, by whichever Present first sees the entry.
                if (pendingDamage.Remove(bandit.InstanceId, out damageAt)) entry.Display.MarkDamage(damageAt);
                GameObject body = CombatBodies.Find(entry.Ref);
                // The bandit counts as moving only when its body's motion speed is above 0.01.
                bool moving = body != null && body.TryGetComponent(out BanditBodyView animator) &&
                              animator.Motion != null && animator.Motion.MovementSpeed > 0.01f;
                entry.Display.Observe(bandit, now, moving);
                // Without a body, the bar falls back to the snapshot's X and Z at ground height 0.
                Vector3 origin = body != null ? body.transform.position
                                              : new Vector3(bandit.X, 0f, bandit.Z);
                // The default anchor is 1.35 above the origin. With a capsule, it sits 0.22 above
                // the collider top, so a top at y = 2.0 gives an anchor at y = 2.22.
                Vector3 anchor = origin + Vector3.up * 1.35f;
                CapsuleCollider capsule;
                if (body != null && body.TryGetComponent(out capsule)) {
                    Bounds bounds = capsule.bounds;
                    anchor.y = bounds.max.y + 0.22f;
                }
                // With no local player the distance is infinite, and ShouldShow receives that
                // value.
                float distance = local != null ? Vector3.Distance(local.position, origin)
                                               : float.PositiveInfinity;
                // The bar needs a camera and an active body; unobstructed is passed as true because
                // line of sight is checked separately below.
                bool show = camera != null && body != null && body.activeInHierarchy &&
                            entry.Display.ShouldShow(now, distance, unobstructed: true);
                // Vector3.back is never read, because every later use is gated by show.
                Vector3 screen = show ? camera.WorldToScreenPoint(anchor) : Vector3.back;
                if (show) {
                    // The point must be in front of the near clip plane and inside the camera's
                    // pixel rect.
                    show = screen.z > camera.nearClipPlane &&
                           camera.pixelRect.Contains(new Vector2(screen.x, screen.y));
                    // Line of sight is checked twice, once to the bar anchor and once to a point
                    // 0.7 above the origin. The bar shows only when both rays are clear.
                    show = show && SightClear(camera, anchor, local, body != null ? body.transform : null) &&
                           SightClear(camera, origin + Vector3.up * 0.7f, local,
                                      body != null ? body.transform : null);
                }
                entry.View.gameObject.SetActive(show);
                if (show) {
                    Vector2 local2D;
                    // A screen-space overlay canvas takes a null camera for this conversion.
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(
                        surface, screen, canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null
                                                                                  : canvas.worldCamera,
                        out local2D);
                    entry.View.Rect.localPosition = new Vector3(local2D.x, local2D.y, 0f);
                    // Reads the bandit's movement effects at server time and turns them into
                    // combat status text drawn with the bar.
                    string effect = EffectStatusText.Combat(CombatEffectView.Read(
                                                                session?.MovementEffects,
                                                                CombatantKind.Bandit,
                                                                bandit.InstanceId,
                                                                CombatPlayers.ServerNow()), true);
                    entry.View.Draw(entry.Display, now, effect);
                    VisibleCount++;
                }
            }
            // Destroys the bars for bandits missing from this snapshot.
            remove.Clear();
            foreach (KeyValuePair<ulong, Entry> item in entries)
                if (!seen.Contains(item.Key)) remove.Add(item.Key);
            foreach (ulong id in remove) Remove(id);
            remove.Clear();
            // Drops pending hits three or more seconds old. A hit recorded at 10.0 is dropped once
            // now reaches 13.0.
            foreach (KeyValuePair<ulong, double> item in pendingDamage)
                if (now - item.Value >= 3d) remove.Add(item.Key);
            foreach (ulong id in remove) pendingDamage.Remove(id);
        }

        /// <summary>
        /// Casts from the camera to the point, ignoring triggers. Any hit on a collider that is not
        /// under the local player or the target counts as a blockage.
        /// </summary>
        bool SightClear(Camera camera, Vector3 point, Transform local, Transform target) {
            Vector3 ray = point - camera.transform.position;
            float range = ray.magnitude;
            int count = camera.gameObject.scene.GetPhysicsScene().Raycast(
                camera.transform.position, ray.normalized, hits, range,
                Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
            // A full buffer means more hits may have been cut off, so the view is treated as
            // blocked.
            if (count == hits.Length) return false;
            for (int i = 0; i < count; i++) {
                Transform hit = hits[i].collider.transform;
                bool own = (local != null && hit.IsChildOf(local)) ||
                           (target != null && hit.IsChildOf(target));
                if (!own) return false;
            }
            return true;
        }

        /// <summary>
        /// Needs a context and a session, an active run, and equal run and attempt ids.
        /// </summary>
        static bool Matches(AdvanceContext context, AdvanceSession session) {
            return context != null && session != null && session.IsRunActive &&
                   context.RunId == session.RunId && context.AttemptId == session.AttemptId;
        }

        /// <summary>
        /// A null session maps to run 0 and attempt 0. The bars are cleared when the reference or
        /// either id changes, including when the same session object moves from attempt 1 to 2.
        /// </summary>
        void WatchSession(AdvanceSession session) {
            uint next = session?.RunId ?? 0;
            uint nextAttempt = session?.AttemptId ?? 0;
            if (ReferenceEquals(boundSession, session) && run == next && attempt == nextAttempt) return;
            Clear();
            boundSession = session;
            run = next;
            attempt = nextAttempt;
        }

        public void Clear() {
            foreach (Entry entry in entries.Values) Delete(entry.View.gameObject);
            entries.Clear();
            pendingDamage.Clear();
            VisibleCount = 0;
        }

        /// <summary>
        /// Callers pass only tracked ids, because the indexer throws for an unknown one.
        /// </summary>
        void Remove(ulong id) {
            Delete(entries[id].View.gameObject);
            entries.Remove(id);
            pendingDamage.Remove(id);
        }

        /// <summary>
        /// Deactivates the bar first so it vanishes this frame, since Destroy only takes effect
        /// later. Outside play mode it uses DestroyImmediate instead.
        /// </summary>
        static void Delete(GameObject value) {
            if (value == null) return;
            value.SetActive(false);
            if (Application.isPlaying) Object.Destroy(value);
            else Object.DestroyImmediate(value);
        }

        /// <summary>
        /// Holds one bar view, its display state, the reference CombatBodies uses to find the body,
        /// and the spawn id used to detect reused instance ids.
        /// </summary>
        sealed class Entry {
            public BanditHealthBarView View;
            public readonly BanditHealthDisplay Display = new BanditHealthDisplay();
            public readonly CombatantRef Ref = new CombatantRef { Kind = CombatantKind.Bandit };
            public ulong SpawnId;
        }
    }
}
