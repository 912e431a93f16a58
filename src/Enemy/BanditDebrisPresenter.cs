/*
 * Shows a world-space marker with a countdown label for each bandit debris row in the latest
 * combat snapshot, keeping one view per instance id and binding all state to one advance session's
 * run and attempt. Each LateUpdate, while simulation time is advancing, it looks up the stage
 * manager at most every quarter second and passes the snapshot, session, progress flag, server
 * time and main camera to Present. Present rebuilds the entry set only when the snapshot version
 * has not gone backwards, then refreshes every label and drops entries whose expiry has passed.
 * Expired ids stay remembered until Clear, so a later snapshot cannot bring them back.
 */
using System;
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Stage;
using CallaDex.UI;
using CallaDex.Network.Proto;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

namespace CallaDex.Enemy
{
    /// <summary>
    /// The higher order makes this run after the bandit model presenter (1100) in the same frame.
    /// </summary>
    [DefaultExecutionOrder(1110)]
    public sealed class BanditDebrisPresenter : MonoBehaviour
    {
        /// <summary>
        /// Gives seconds left, or 0 when the row fails the contract check, now is not finite or is
        /// before the drop, or the lifetime is not three seconds within a millionth. For example,
        /// DroppedAt 10 and ExpiresAt 13 give 1.5 at now 11.5, and 0 at now 14 or at now 9.
        /// </summary>
        public static double Remaining(BanditDebris row, double now)
        {
            return AdvanceContract.CheckBanditDebris(row) == null &&
                double.IsFinite(now) && now >= row.DroppedAt &&
                Math.Abs(row.ExpiresAt - row.DroppedAt - 3.0) <= 0.000001
                ? Math.Max(0, row.ExpiresAt - now) : 0;
        }
        /// <summary>
        /// One marker: its root object, the label canvas, its text and a clone of the first row
        /// seen; State is never refreshed from later snapshots, so the countdown follows that first
        /// row.
        /// </summary>
        sealed class Entry
        {
            public GameObject Root;
            public Transform LabelRoot;
            public TMP_Text Label;
            public BanditDebris State;
        }
        /// <summary>
        /// Set in Awake and cleared on destroy; Install checks it so only one host is created.
        /// </summary>
        static BanditDebrisPresenter instance;
        readonly Dictionary<ulong, Entry> entries = new Dictionary<ulong, Entry>();
        /// <summary>
        /// seen holds ids accepted from the current snapshot; expired holds ids whose time ran out,
        /// and these are skipped until Clear even if a snapshot still lists them.
        /// </summary>
        readonly HashSet<ulong> seen = new HashSet<ulong>(), expired = new HashSet<ulong>();
        /// <summary>
        /// Scratch list reused so entries are never removed from the dictionary while it is being
        /// enumerated.
        /// </summary>
        readonly List<ulong> remove = new List<ulong>();
        AdvanceSession boundSession;
        /// <summary>
        /// run and attempt identify the bound session; version is the highest snapshot version
        /// applied, and Clear resets it to 0.
        /// </summary>
        uint run, attempt, version;
        StageManager stage;
        float nextLookup;
        public int Count => entries.Count;
        /// <summary>
        /// Resets the static so a play session that keeps the loaded domain starts without a stale
        /// instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => instance = null;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install()
        {
            // No presenter is created when one already exists or when there is no graphics device.
            if (instance != null || SystemInfo.graphicsDeviceType == GraphicsDeviceType.Null) return;
            var host = new GameObject("BanditDebrisPresenter");
            DontDestroyOnLoad(host);
            host.AddComponent<BanditDebrisPresenter>();
        }
        void Awake() { instance = this; }
        void OnEnable() => SceneManager.sceneLoaded += SceneChanged;
        /// <summary>
        /// Disabling drops views, expired ids and the version, so re-enabling starts fresh.
        /// </summary>
        void OnDisable() { SceneManager.sceneLoaded -= SceneChanged; Clear(); }
        void OnDestroy() { if (instance == this) instance = null; }
        /// <summary>
        /// The cached stage may belong to the unloaded scene, so it is dropped and looked up on the
        /// next frame; expired ids and the version survive.
        /// </summary>
        void SceneChanged(Scene scene, LoadSceneMode mode) { stage = null; nextLookup = 0; ClearViews(); }
        void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            if (stage == null && SimulationTime.unscaledTime >= nextLookup)
            {
                nextLookup = SimulationTime.unscaledTime + 0.25f;
                stage = FindAnyObjectByType<StageManager>();
            }
            // Present gets a true progress flag only when a stage exists and is InProgress;
            // otherwise it hides all views.
            Present(CombatStateView.Latest, AdvanceLink.Session, stage != null && stage.CurrentState == StageStateType.InProgress, BanditMotionView.ServerNow, Camera.main);
        }

        public void Present(CombatState snapshot, AdvanceSession session,
            bool inProgress, double now, Camera camera)
        {
            // A different session object or a changed run or attempt id resets everything,
            // including expired ids and the version; a null session binds run 0 and attempt 0.
            if (!ReferenceEquals(boundSession, session) ||
                run != (session?.RunId ?? 0) || attempt != (session?.AttemptId ?? 0))
            { Clear(); boundSession = session; run = session?.RunId ?? 0; attempt = session?.AttemptId ?? 0; }
            // Views are hidden, but expired ids and the version are kept, when play is not in
            // progress, the session is missing or inactive, time is not finite, or the snapshot is
            // for another run or attempt.
            if (!inProgress || session?.IsRunActive != true || !double.IsFinite(now) ||
                snapshot?.Context == null || snapshot.Context.RunId != run ||
                snapshot.Context.AttemptId != attempt)
            { ClearViews(); return; }
            // An equal version is applied again; an older one skips straight to the label refresh,
            // so stale data neither creates nor removes markers.
            if (snapshot.Version >= version)
            {
                version = snapshot.Version;
                seen.Clear();
                foreach (var row in snapshot.BanditDebris)
                {
                    if (AdvanceContract.CheckBanditDebris(row) != null || expired.Contains(row.InstanceId)) continue;
                    if (now >= row.ExpiresAt) { expired.Add(row.InstanceId); continue; }
                    // Remaining also drops rows not yet dropped or whose lifetime is not three
                    // seconds.
                    if (Remaining(row, now) <= 0) continue;
                    seen.Add(row.InstanceId);
                    if (!entries.TryGetValue(row.InstanceId, out var entry)) entries[row.InstanceId] = entry = Create(row);
                }
                // Entries missing from an accepted snapshot are destroyed.
                remove.Clear();
                foreach (var item in entries)
                    if (!seen.Contains(item.Key)) remove.Add(item.Key);
                foreach (var id in remove) Remove(id);
            }
            remove.Clear();
            foreach (var item in entries)
            {
                var entry = item.Value;
                // Expiry is checked every frame against the stored row, so a marker disappears on
                // time even with no new snapshot.
                if (now >= entry.State.ExpiresAt) { expired.Add(item.Key); remove.Add(item.Key); continue; }
                // Remaining seconds print with one decimal, so 1.46 shows as 1.5.
                entry.Label.text = $"불발 폭탄\n{Remaining(entry.State, now):0.0}초 뒤 소멸";
                // Copying the camera rotation keeps the label facing the view.
                if (camera != null) entry.LabelRoot.rotation = camera.transform.rotation;
            }
            foreach (var id in remove) Remove(id);
        }
        Entry Create(BanditDebris row)
        {
            // Layer 2 on the marker and its label keeps them out of the raycast mask below.
            var root = new GameObject("Inactive bomber bomb " + row.InstanceId) { layer = 2 };
            root.transform.SetParent(transform, false);
            var position = new Vector3(row.X, 0.03f, row.Z);
            var physics = stage != null ? stage.gameObject.scene.GetPhysicsScene()
                : gameObject.scene.GetPhysicsScene();
            // The ray starts 4 units up and reaches 12 units down, ignoring triggers, with mask
            // -5, which clears bit 2 and so skips layer 2. Only a surface whose normal points
            // mostly up lifts the marker to 0.03 above the hit; otherwise it stays at height 0.03.
            if (physics.Raycast(new Vector3(row.X, 4f, row.Z), Vector3.down, out var hit, 12f,
                -5, QueryTriggerInteraction.Ignore) && hit.normal.y > 0.5f) position.y = hit.point.y + 0.03f;
            root.transform.position = position;
            // The visual may come back null, so the 0.28 lift applies only when it exists.
            var bomb = BanditBombVisual.Create(root.transform, 0.55f);
            if (bomb != null) bomb.transform.localPosition += Vector3.up * 0.28f;

            var labelObject = new GameObject("Inactive bomb label", typeof(RectTransform), typeof(Canvas)) { layer = 2 };
            labelObject.transform.SetParent(root.transform, false);
            var rect = (RectTransform)labelObject.transform;
            rect.sizeDelta = new Vector2(250, 84);
            // Scale 0.007 makes the 250 by 84 canvas about 1.75 by 0.59 world units, placed 0.9
            // above the root.
            rect.localScale = Vector3.one * 0.007f;
            rect.localPosition = Vector3.up * 0.9f;
            labelObject.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            var label = JourneyUi.Label(rect, "Remaining lifetime", "", 24,
                Vector2.zero, Vector2.one, TextAlignmentOptions.Center);
            label.color = new Color32(177, 208, 151, 255);
            label.raycastTarget = false;
            label.lineSpacing = label.paragraphSpacing = 0;
            label.outlineColor = new Color32(30, 24, 20, 255);
            label.outlineWidth = 0.20f;
            return new Entry { Root = root, LabelRoot = rect, Label = label, State = row.Clone() };
        }
        /// <summary>
        /// The id must be present, since the indexer throws on a missing key.
        /// </summary>
        void Remove(ulong id) { BanditBombVisual.Delete(entries[id].Root); entries.Remove(id); }
        /// <summary>
        /// Destroys markers and empties the scratch sets but keeps expired ids and the version, so
        /// filtering survives hidden periods.
        /// </summary>
        void ClearViews()
        {
            foreach (var entry in entries.Values) BanditBombVisual.Delete(entry.Root);
            entries.Clear(); seen.Clear(); remove.Clear();
        }

        public void Clear() { ClearViews(); expired.Clear(); version = 0; }
    }
}
