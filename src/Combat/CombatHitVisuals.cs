/*
 * Drives on-screen hit feedback and the shared, per-run combat snapshot. Hit visuals keep a small
 * pool of camera-facing impact sprites and brighten or tint struck bodies through per-renderer
 * property blocks, and a per-frame Advance call fades both out. On the authority side, registered
 * provider delegates are composed into a versioned, validated, cloned CombatState that Publish
 * broadcasts while a run is active. On every peer, a persistent receiver follows the current link
 * and routes arrow, event and state envelopes to their feeds, and the state view keeps a copy of
 * the newest accepted snapshot. Health recovery, id-to-object lookup, attack motion sampling and
 * strike geometry support those paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Object = UnityEngine.Object;

namespace CallaDex.Combat
{
    public sealed class CombatHitVisuals
    {
        /// <summary>
        /// Used in two places: an untinted pulse multiplies color by up to 1 + 0.8 = 1.8 at full
        /// weight, and a flash sprite starts at scale 0.8 and grows to 1.35.
        /// </summary>
        public const float PulseBoost = 0.8f;

        /// <summary>
        /// Cached id of the color that pulses read and write. Materials lacking this property are
        /// never captured into a slot.
        /// </summary>
        private static readonly int BaseColor = Shader.PropertyToID("_BaseColor");

        // Near-white.
        private static readonly Color FlashColor = new Color(1f, 0.93f, 0.78f);

        /// <summary>
        /// Once the pool holds 16 live renderers and every one is still animating, TakeFlash
        /// recycles the most advanced one instead of creating another.
        /// </summary>
        private const int FlashPoolSize = 16;
        /// <summary>
        /// Sets the sprite's world width at scale 1. The pixels per unit value is texture width /
        /// 0.55, so a 256-pixel-wide texture spans 0.55 units.
        /// </summary>
        private const float FlashSize = 0.55f;

        /// <summary>
        /// Parent of every flash object; flashes are created with local placement under it.
        /// </summary>
        private readonly Transform root;
        /// <summary>
        /// Built on the first flash and shared by every pooled renderer.
        /// </summary>
        private Sprite flashSprite;
        private readonly List<Flash> flashes = new List<Flash>();
        private readonly List<Pulse> pulses = new List<Pulse>();
        /// <summary>
        /// block and found are scratch buffers shared by every call, so each use clears them first.
        /// </summary>
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        private readonly List<Renderer> found = new List<Renderer>();

        public CombatHitVisuals(Transform root)
        {
            this.root = root;
        }

        /// <summary>
        /// Counts pool entries still inside their 0.08 s animation; idle pooled objects are
        /// excluded.
        /// </summary>
        public int ActiveFlashes
        {
            get
            {
                int count = 0;
                foreach (var flash in flashes)
                {
                    if (flash.Active)
                    {
                        count++;
                    }
                }

                return count;
            }
        }

        /// <summary>
        /// Elapsed starts at the 0.08 s limit, so a freshly created entry counts as idle until
        /// PlayFlash resets it to 0.
        /// </summary>
        private sealed class Flash
        {
            public SpriteRenderer Renderer;
            public bool Active => Elapsed < 0.08f;
            public float Elapsed = 0.08f;
        }

        /// <summary>
        /// One entry per body. A null Tint means a brightening pulse; otherwise the body is shifted
        /// toward the tint color. Slots hold the colors captured before the effect began.
        /// </summary>
        private sealed class Pulse
        {
            public GameObject Body;
            public readonly List<Slot> Slots = new List<Slot>();
            public float Elapsed;
            public float Seconds = 0.08f;
            public Color? Tint;
        }

        /// <summary>
        /// One material index on one renderer. It records the shared material's color and any color
        /// a property block already carried, so Restore can return exactly what was there.
        /// </summary>
        private struct Slot
        {
            public Renderer Renderer;
            public int Index;
            public Color Base;
            public bool HadBlock;
            public bool HadColor;
            public Color Original;
        }

        // The shared material's color is never written: writing it would
        // restore it from a copy another hit may have tinted, leaving the
        // tint stuck on a body nobody is swinging at. A per-renderer
        // MaterialPropertyBlock acts on top of the same material.

        public bool IsPulsing(GameObject body)
        {
            // True for brightening and tinting entries alike, until Advance or Clear removes the
            // entry.
            foreach (var pulse in pulses)
            {
                if (pulse.Body == body)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsTinting(GameObject body)
        {
            // Only entries started through PlayTint match, because PlayPulse always passes a null
            // tint.
            foreach (var pulse in pulses)
            {
                if (pulse.Body == body && pulse.Tint.HasValue)
                {
                    return true;
                }
            }

            return false;
        }

        public void PlayFlash(Vector3 point)
        {
            // May return a recycled flash that is still mid-animation when the pool is full;
            // resetting Elapsed restarts it at the new point.
            var flash = TakeFlash();
            flash.Elapsed = 0f;
            flash.Renderer.transform.position = point;
            flash.Renderer.gameObject.SetActive(true);
            // With no camera, the rotation is left as it was until the next Advance supplies one.
            Draw(flash, null);
        }

        public void PlayPulse(GameObject body)
        {
            // Fixed 0.08 s untinted brightening.
            Play(body, null, 0.08f);
        }

        public void PlayTint(GameObject body, Color tint, float seconds)
        {
            Play(body, tint, seconds);
        }

        private void Play(GameObject body, Color? tint, float seconds)
        {
            if (body == null)
            {
                return;
            }

            // A body already being affected is restarted in place with the new tint and duration.
            // Its slots are kept, so the colors captured before the first hit stay the ones
            // restored, rather than the already-altered colors.
            foreach (var pulse in pulses)
            {
                if (pulse.Body != body)
                {
                    continue;
                }

                pulse.Elapsed = 0f;
                pulse.Tint = tint;
                pulse.Seconds = seconds;
                Apply(pulse, 1f);
                return;
            }

            var entry = new Pulse { Body = body, Tint = tint, Seconds = seconds };
            // Only active children are collected, into the reused list.
            body.GetComponentsInChildren(false, found);
            foreach (var renderer in found)
            {
                // Only mesh and skinned mesh renderers are affected; sprites and other renderer
                // types are skipped.
                if (!(renderer is SkinnedMeshRenderer) && !(renderer is MeshRenderer))
                {
                    continue;
                }

                var materials = renderer.sharedMaterials;
                for (int i = 0; i < materials.Length; i++)
                {
                    var material = materials[i];
                    if (material == null || !material.HasProperty(BaseColor))
                    {
                        continue;
                    }

                    // Reading the existing block per material index shows whether other code
                    // already set a color there. HadBlock and Original let Restore put that state
                    // back instead of overwriting it.
                    block.Clear();
                    renderer.GetPropertyBlock(block, i);
                    bool hadColor = !block.isEmpty && block.HasColor(BaseColor);
                    entry.Slots.Add(new Slot
                    {
                        Renderer = renderer,
                        Index = i,
                        Base = material.GetColor(BaseColor),
                        HadBlock = !block.isEmpty,
                        HadColor = hadColor,
                        Original = hadColor ? block.GetColor(BaseColor) : default
                    });
                }
            }

            // Emptied so no renderer references linger between calls.
            found.Clear();
            // A body with no eligible material is not tracked, so IsPulsing stays false for it.
            if (entry.Slots.Count == 0)
            {
                return;
            }

            pulses.Add(entry);
            // Weight 1 shows the full effect at once, rather than waiting for the next Advance.
            Apply(entry, 1f);
        }

        public void Advance(float deltaTime, Camera view)
        {
            // The negated comparison rejects NaN as well as negative deltas, leaving every effect
            // untouched for that frame.
            if (!(deltaTime >= 0f))
            {
                return;
            }

            foreach (var flash in flashes)
            {
                if (!flash.Active)
                {
                    continue;
                }

                // When Elapsed crosses 0.08 s the object is hidden but stays in the pool for
                // reuse.
                flash.Elapsed += deltaTime;
                if (flash.Active)
                {
                    Draw(flash, view);
                }
                else
                {
                    flash.Renderer.gameObject.SetActive(false);
                }
            }

            // Walks backwards so RemoveAt does not skip the entry after a removed one.
            for (int i = pulses.Count - 1; i >= 0; i--)
            {
                var pulse = pulses[i];
                pulse.Elapsed += deltaTime;
                // A destroyed body also ends its entry. Restore skips renderers that were
                // destroyed with it.
                if (pulse.Body == null || pulse.Elapsed >= pulse.Seconds)
                {
                    Restore(pulse);
                    pulses.RemoveAt(i);
                }
                else
                {
                    // The weight falls linearly from 1 to 0. With Seconds 0.08 and Elapsed 0.02,
                    // the weight is 0.75, so an untinted multiplier is 1 + 0.8 × 0.75 = 1.6.
                    Apply(pulse, 1f - pulse.Elapsed / pulse.Seconds);
                }
            }
        }

        // Respawn and run start must not inherit a flash or a tint from the
        // attempt they replaced.
        public void Clear()
        {
            foreach (var flash in flashes)
            {
                // Setting Elapsed to the limit marks the entry idle, so TakeFlash hands it out
                // first.
                flash.Elapsed = 0.08f;
                // The renderer may already be destroyed, for instance together with root.
                if (flash.Renderer != null)
                {
                    flash.Renderer.gameObject.SetActive(false);
                }
            }

            foreach (var pulse in pulses)
            {
                // Colors are put back before the list is dropped, so no body keeps a pulse color
                // after a respawn.
                Restore(pulse);
            }

            pulses.Clear();
        }

        /// <summary>
        /// Preference order: any idle live entry, then the most advanced active entry if the pool
        /// is full, otherwise a new object.
        /// </summary>
        private Flash TakeFlash()
        {
            Flash oldest = null;
            foreach (var flash in flashes)
            {
                // Destroyed renderers are skipped here and purged from the list below.
                if (flash.Renderer == null)
                {
                    continue;
                }

                if (!flash.Active)
                {
                    return flash;
                }

                // The largest Elapsed is the flash closest to finishing, so recycling it cuts the
                // least visible animation.
                if (oldest == null || flash.Elapsed > oldest.Elapsed)
                {
                    oldest = flash;
                }
            }

            flashes.RemoveAll(flash => flash.Renderer == null);
            // The count is taken after purging dead entries, so destroyed renderers free room for
            // new objects.
            if (flashes.Count >= FlashPoolSize && oldest != null)
            {
                return oldest;
            }

            var go = new GameObject("Combat hit flash");
            go.transform.SetParent(root, false);
            var renderer = go.AddComponent<SpriteRenderer>();
            renderer.sprite = flashSprite != null ? flashSprite : (flashSprite = CreateFlashSprite());
            renderer.shadowCastingMode = ShadowCastingMode.Off;
            renderer.receiveShadows = false;
            // Created hidden; PlayFlash positions it and turns it on.
            go.SetActive(false);
            var fresh = new Flash { Renderer = renderer };
            flashes.Add(fresh);
            return fresh;
        }

        private static void Draw(Flash flash, Camera view)
        {
            // t runs 0 to 1 over the flash. At Elapsed 0.04, t = 0.5, so the scale is Lerp(0.8,
            // 1.35, 0.5) = 1.075 and the alpha is 0.5.
            float t = Mathf.Clamp01(flash.Elapsed / 0.08f);
            var flashTransform = flash.Renderer.transform;
            flashTransform.localScale = Vector3.one * Mathf.Lerp(PulseBoost, 1.35f, t);
            if (view != null)
            {
                // Copies the camera's rotation so the flat sprite faces the viewer.
                flashTransform.rotation = view.transform.rotation;
            }

            var color = FlashColor;
            color.a = 1f - t;
            flash.Renderer.color = color;
        }

        /// <summary>
        /// The color is rebuilt each call from the pre-pulse color rather than the current one, so
        /// repeated calls never compound. At weight 1, a base of 0.5 grey becomes 0.9 when
        /// untinted. A red tint (1,0,0) at weight 0.5 gives a multiplier of (1,0.5,0.5).
        /// </summary>
        private void Apply(Pulse pulse, float weight)
        {
            foreach (var slot in pulse.Slots)
            {
                if (slot.Renderer == null)
                {
                    continue;
                }

                block.Clear();
                // Reading the current block keeps any other properties already set on that slot.
                slot.Renderer.GetPropertyBlock(block, slot.Index);
                var restore = slot.HadColor ? slot.Original : slot.Base;
                var tint = pulse.Tint.HasValue
                    ? Color.Lerp(Color.white, pulse.Tint.Value, weight)
                    : Color.white * (1f + PulseBoost * weight);
                // Alpha comes from the pre-pulse color, so transparency is never changed by a
                // pulse.
                block.SetColor(BaseColor, new Color(restore.r * tint.r, restore.g * tint.g, restore.b * tint.b, restore.a));
                slot.Renderer.SetPropertyBlock(block, slot.Index);
            }
        }

        private void Restore(Pulse pulse)
        {
            foreach (var slot in pulse.Slots)
            {
                if (slot.Renderer == null)
                {
                    continue;
                }

                block.Clear();
                slot.Renderer.GetPropertyBlock(block, slot.Index);
                if (slot.HadColor)
                {
                    block.SetColor(BaseColor, slot.Original);
                }
                else
                {
                    block.SetColor(BaseColor, slot.Base);
                }

                // A slot that had no block at all gets its block removed, returning the renderer
                // to the plain shared material. Otherwise the block is kept with its original
                // color, or with the material color if it held none.
                if (slot.HadBlock || slot.HadColor)
                {
                    slot.Renderer.SetPropertyBlock(block, slot.Index);
                }
                else
                {
                    slot.Renderer.SetPropertyBlock(null, slot.Index);
                }
            }

            // Emptying the slots makes a second Restore on the same entry do nothing.
            pulse.Slots.Clear();
        }

        private static Sprite CreateFlashSprite()
        {
            var texture = Resources.Load<Texture2D>("Combat/Feedback/Impact");
            // The pivot is centred, and the pixels-per-unit value makes the sprite FlashSize units
            // wide at scale 1.
            return Sprite.Create(
                texture,
                new Rect(0f, 0f, texture.width, texture.height),
                new Vector2(0.5f, 0.5f),
                texture.width / FlashSize);
        }
    }

    // Speaks of every player by the clientId the server settled, so it holds
    // no session state of its own.
    public static class CombatPlayers
    {
        /// <summary>
        /// Lookup order: dedicated identities by client id, then spawned network players via the
        /// converted id, then the local player only for id 1. Returns null when nothing matches.
        /// </summary>
        public static GameObject Find(ulong playerId)
        {
            // Zero is never a player id here.
            if (playerId == 0ul)
            {
                return null;
            }

            foreach (var identity in SceneObjects<DedicatedPlayerIdentity>.Active)
            {
                if (identity.ClientId == playerId)
                {
                    return identity.gameObject;
                }
            }

            // Runs only when the id converts; its result is compared against each spawned player's
            // OwnerClientId.
            if (AdvancePlayerId.TryToNgo(playerId, out ulong ngoClientId))
            {
                foreach (var player in SceneObjects<CallaDex.Player.NetworkPlayer>.Active)
                {
                    if (player.IsSpawned && player.OwnerClientId == ngoClientId)
                    {
                        return player.gameObject;
                    }
                }
            }

            // The local-player fallback applies to id 1 alone.
            if (playerId != 1ul)
            {
                return null;
            }

            var local = LocalPlayer.Find();
            if (local == null)
            {
                return null;
            }

            return local.gameObject;
        }

        public static double ServerNow()
        {
            // The clock source in order: the stage replication clock, then the link authority's
            // clock, then local simulation time.
            IStageNetworkState stage = StageReplication.Current;
            if (stage != null)
            {
                return stage.ServerNow;
            }

            return AdvanceLink.Current.Authority?.Now ?? SimulationTime.timeAsDouble;
        }
    }

    // Refills health after leaving combat: only while alive, unpursued and
    // short of MaxHp, and only after the anchor plus the delay has passed.
    public struct CombatRecovery
    {
        /// <summary>
        /// Recovery starts 5 s after the anchor. FullSeconds is the time to refill from 0 to MaxHp,
        /// so the rate is maxHp / 5 per second.
        /// </summary>
        public const double DelaySeconds = 5d;
        public const double FullSeconds = 5d;

        public double LastCombatEndAt;
        public double LastDamagedAt;
        /// <summary>
        /// Health when the current refill began. The result is recomputed from it rather than
        /// accumulated, so calling twice with the same now gives the same value.
        /// </summary>
        private float baseHp;
        private bool pursued;

        /// <summary>
        /// Both timestamps start at 0, so without a recorded hit, recovery may begin 5 s after time
        /// 0.
        /// </summary>
        public static CombatRecovery Start(float hp)
        {
            return new CombatRecovery { baseHp = hp };
        }

        public bool IsPursued => pursued;

        public double Anchor => Math.Max(LastCombatEndAt, LastDamagedAt);

        /// <summary>
        /// Example: maxHp 100, baseHp 40, anchor 10, now 17. Start is 15 and the rate is 20/s, so
        /// refilled = 40 + 20 × 2 = 80, clamped between hp and 100. Health is never lowered, and it
        /// is unchanged when pursued, dead, NaN, full, at a non-finite time or before start.
        /// </summary>
        public float Recovered(float hp, float maxHp, double now)
        {
            if (pursued || float.IsNaN(hp) || hp <= 0f || hp >= maxHp || !double.IsFinite(now))
            {
                return hp;
            }

            double start = Anchor + DelaySeconds;
            if (now <= start)
            {
                return hp;
            }

            double perSecond = maxHp / FullSeconds;
            float refilled = (float)(baseHp + perSecond * (now - start));
            return Math.Min(maxHp, Math.Max(hp, refilled));
        }

        public bool Advance(ref float hp, float maxHp, double now)
        {
            float recovered = Recovered(hp, maxHp, now);
            // Uses Equals so that a NaN hp, returned unchanged, compares as unchanged.
            bool changed = !recovered.Equals(hp);
            hp = recovered;
            return changed;
        }

        /// <summary>
        /// Restarts the delay from the hit and counts any later refill from the health left after
        /// it.
        /// </summary>
        public void Damaged(double at, float hpAfter)
        {
            LastDamagedAt = at;
            baseHp = hpAfter;
        }

        /// <summary>
        /// Does nothing if the state is unchanged. Recovery earned up to now is banked first.
        /// Leaving pursuit stamps the combat end, and baseHp is reset so the next refill counts
        /// from current health.
        /// </summary>
        public bool SetPursued(ref float hp, float maxHp, double now, bool isPursued)
        {
            if (isPursued == pursued)
            {
                return false;
            }

            Advance(ref hp, maxHp, now);
            if (!isPursued)
            {
                LastCombatEndAt = now;
            }

            baseHp = hp;
            pursued = isPursued;
            return true;
        }

        /// <summary>
        /// Groups (pursuer, player) pairs by player, dropping zero ids and duplicates, with sorted
        /// keys and sorted lists for a stable order. Example: (7,2), (3,2), (7,2) gives {2: [3,
        /// 7]}.
        /// </summary>
        public static SortedDictionary<ulong, List<ulong>> PursuersByPlayer(IEnumerable<(ulong, ulong)> targets)
        {
            var byPlayer = new SortedDictionary<ulong, List<ulong>>();
            if (targets == null)
            {
                return byPlayer;
            }

            foreach (var (pursuer, player) in targets)
            {
                if (pursuer == 0ul || player == 0ul)
                {
                    continue;
                }

                if (!byPlayer.TryGetValue(player, out var pursuers))
                {
                    byPlayer[player] = pursuers = new List<ulong>();
                }

                if (!pursuers.Contains(pursuer))
                {
                    pursuers.Add(pursuer);
                }
            }

            foreach (var pursuers in byPlayer.Values)
            {
                pursuers.Sort();
            }

            return byPlayer;
        }
    }

    public static class CombatStateHub
    {
        /// <summary>
        /// Increments on every Compose, so the first snapshot after a reset has Version 1.
        /// </summary>
        private static uint version;

        /// <summary>
        /// Providers are assigned from elsewhere; a null provider simply contributes nothing to the
        /// snapshot.
        /// </summary>
        public static Func<IEnumerable<PlayerCombat>> Players { get; set; }
        public static Func<ulong, bool> IsPlayerAlive { get; set; }
        public static Func<IEnumerable<BanditState>> Bandits { get; set; }
        public static Func<IEnumerable<BanditDebris>> Debris { get; set; }
        public static Func<IEnumerable<BossState>> Bosses { get; set; }
        public static Func<bool> BossGatherBuff { get; set; }
        public static Func<IEnumerable<(ulong, ulong)>> Pursuits { get; set; }

        /// <summary>
        /// Runs before scene load at subsystem registration, so providers and the counter from an
        /// earlier play session do not carry over.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            version = 0u;
            Players = null;
            IsPlayerAlive = null;
            Bandits = null;
            Debris = null;
            Bosses = null;
            BossGatherBuff = null;
            Pursuits = null;
        }

        public static CombatState Compose(AdvanceContext context)
        {
            // The context is cloned so later changes to the caller's context cannot alter the
            // snapshot.
            var state = new CombatState { Version = ++version, Context = context?.Clone() };
            var bandits = new List<BanditState>();
            if (Bandits != null)
            {
                foreach (var bandit in Bandits())
                {
                    // A null check result means valid. Only valid bandits are kept, as clones, so
                    // the target edits below touch only the snapshot.
                    if (AdvanceContract.CheckBandit(bandit) == null)
                    {
                        bandits.Add(bandit.Clone());
                    }
                }
            }

            var players = (Players?.Invoke() ?? Array.Empty<PlayerCombat>())
                .Where(player => player != null)
                .ToList();
            // A player counts as alive with hp above 0, and only if the alive callback agrees; a
            // missing callback counts as alive.
            var alive = new HashSet<ulong>(players
                .Where(player => player.Hp > 0f && (IsPlayerAlive?.Invoke(player.ClientId) ?? true))
                .Select(player => player.ClientId));

            // A pursuing bandit whose target is gone or dead lets go of it.
            foreach (var bandit in bandits)
            {
                // Written as !(Hp <= 0) so a NaN hp still counts as alive. Only Chase and Blocked
                // are pursuing behaviours.
                bool pursuing = !(bandit.Hp <= 0f)
                    && (bandit.Behavior == BanditBehavior.Chase || bandit.Behavior == BanditBehavior.Blocked);
                if (!pursuing)
                {
                    continue;
                }

                if (bandit.TargetClientId == 0ul || !alive.Contains(bandit.TargetClientId))
                {
                    bandit.TargetClientId = 0ul;
                    // Chase falls back to Approach, while Blocked keeps its behaviour and only
                    // loses the target.
                    if (bandit.Behavior == BanditBehavior.Chase)
                    {
                        bandit.Behavior = BanditBehavior.Approach;
                    }
                }
            }

            foreach (var player in players)
            {
                var copy = player.Clone();
                // Pursuers are cleared on the copy before validation, so a dead player is
                // published with no pursuers.
                if (!alive.Contains(player.ClientId))
                {
                    copy.Pursuers.Clear();
                }

                if (AdvanceContract.CheckPlayerCombat(copy) == null)
                {
                    state.Players.Add(copy);
                }
            }

            foreach (var bandit in bandits)
            {
                state.Bandits.Add(bandit);
            }

            if (Debris != null)
            {
                foreach (var debris in Debris())
                {
                    if (AdvanceContract.CheckBanditDebris(debris) == null)
                    {
                        state.BanditDebris.Add(debris.Clone());
                    }
                }
            }

            if (Bosses != null)
            {
                // Ordered by InstanceId so every snapshot lists bosses in the same order.
                foreach (var boss in Bosses().Where(boss => boss != null).OrderBy(boss => boss.InstanceId))
                {
                    if (AdvanceContract.CheckBoss(boss) == null)
                    {
                        state.Bosses.Add(boss.Clone());
                    }
                }
            }

            // Without a provider, the buff value comes from the run-rewards type.
            state.BossGatherBuff = BossGatherBuff?.Invoke() ?? Boss.MammothRunRewards.CurrentGatherBuff;
            return state;
        }

        public static bool Publish(IAdvanceLink link)
        {
            // Returns false without broadcasting when there is no ledger or no active run;
            // otherwise the snapshot carries the ledger's context.
            AdvanceLedger ledger = link?.Authority?.Ledger;
            if (ledger == null || !ledger.IsRunActive)
            {
                return false;
            }

            link.Broadcast(new Envelope { CombatState = Compose(ledger.Context) });
            return true;
        }
    }

    // Survives a scene reload. The receiver's whole job is handing payloads
    // to the feed the current link owns.
    public sealed class CombatStateReceiver : MonoBehaviour
    {
        /// <summary>
        /// The one installed receiver; Install checks it to avoid creating a second.
        /// </summary>
        private static CombatStateReceiver instance;
        private IAdvanceLink boundLink;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            instance = null;
            // Also empties the view and unbinds the arrow feed, so no payload from an earlier
            // session survives.
            CombatStateView.Clear();
            ArrowFeed.Bind(null);
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            // Runs after the first scene load and creates the object only if none exists.
            if (instance != null)
            {
                return;
            }

            var go = new GameObject("CombatStateReceiver");
            Object.DontDestroyOnLoad(go);
            go.AddComponent<CombatStateReceiver>();
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            // Unsubscribes from the link so a destroyed receiver is no longer called.
            Bind(null);
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Update()
        {
            // While simulation is paused, neither rebinding nor clearing happens.
            if (!SimulationTime.Advancing)
            {
                return;
            }

            IAdvanceLink link = AdvanceLink.Current;
            // Links are compared by reference; any new current link triggers a full rebind.
            if (link != boundLink)
            {
                Bind(link);
            }

            // A snapshot from a run that has ended is dropped, which also fires Changed.
            if (CombatStateView.Latest != null && !link.Session.IsRunActive)
            {
                CombatStateView.Clear();
            }
        }

        private void Bind(IAdvanceLink link)
        {
            if (boundLink != null)
            {
                // The old link is unsubscribed first so it can no longer deliver payloads after
                // the switch.
                boundLink.Received -= HandleReceived;
            }

            boundLink = link;
            ArrowFeed.Bind(link?.Session);
            // A snapshot belongs to the link it came from, so it is discarded on every rebind.
            CombatStateView.Clear();
            if (boundLink != null)
            {
                boundLink.Received += HandleReceived;
            }
        }

        private void HandleReceived(Envelope envelope)
        {
            // A null envelope or any other payload case is ignored. Each payload goes to its feed
            // together with the bound session.
            switch (envelope?.PayloadCase)
            {
                case Envelope.PayloadOneofCase.ArrowFired:
                    ArrowFeed.Accept(boundLink.Session, envelope.ArrowFired);
                    break;
                case Envelope.PayloadOneofCase.ArrowEnded:
                    ArrowFeed.Accept(boundLink.Session, envelope.ArrowEnded);
                    break;
                case Envelope.PayloadOneofCase.CombatState:
                    CombatStateView.Apply(boundLink.Session, envelope.CombatState);
                    break;
                case Envelope.PayloadOneofCase.CombatEvent:
                    CombatEventFeed.Accept(boundLink.Session, envelope.CombatEvent);
                    break;
            }
        }
    }

    // Latest settled state, replaced wholesale on every accepted snapshot.
    // Everything here is a copy: the view never holds the envelope that
    // arrived. The replay guard lives in Apply.
    public static class CombatStateView
    {
        private static CombatState latest;

        public static event Action Changed;

        public static CombatState Latest => latest;

        /// <summary>
        /// Linear scan that returns the first player with a matching id.
        /// </summary>
        public static bool TryGetPlayer(ulong playerId, out PlayerCombat player)
        {
            player = null;
            if (latest == null)
            {
                return false;
            }

            foreach (var candidate in latest.Players)
            {
                if (candidate.ClientId == playerId)
                {
                    player = candidate;
                    return true;
                }
            }

            return false;
        }

        public static bool TryGetBoss(string encounterId, out BossState boss)
        {
            boss = null;
            if (latest == null || string.IsNullOrEmpty(encounterId))
            {
                return false;
            }

            foreach (var candidate in latest.Bosses)
            {
                if (candidate.EncounterId == encounterId)
                {
                    boss = candidate;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Steps: the session must accept the context, then the replay guard runs, then every
        /// player, bandit and boss must validate, or the whole snapshot is refused. Example: latest
        /// is version 12 of run 3, attempt 1. An incoming 12 from the same attempt is refused,
        /// while version 5 from attempt 2 is accepted.
        /// </summary>
        public static bool Apply(AdvanceSession session, CombatState state)
        {
            if (state == null || session == null || !session.Accepts(state.Context))
            {
                return false;
            }

            if (latest != null && state.Version <= latest.Version && SameAttempt(latest.Context, state.Context))
            {
                return false;
            }

            foreach (var player in state.Players)
            {
                if (AdvanceContract.CheckPlayerCombat(player) != null)
                {
                    return false;
                }
            }

            foreach (var bandit in state.Bandits)
            {
                if (AdvanceContract.CheckBandit(bandit) != null)
                {
                    return false;
                }
            }

            foreach (var boss in state.Bosses)
            {
                if (AdvanceContract.CheckBoss(boss) != null)
                {
                    return false;
                }
            }

            // Stored as a clone so later changes to the envelope cannot reach the view. Arrow
            // draws are applied before listeners are told.
            latest = state.Clone();
            ArrowFeed.ApplyDraws(session, latest);
            Changed?.Invoke();
            return true;
        }

        public static void Clear()
        {
            // Changed fires only when a snapshot was actually dropped.
            if (latest == null)
            {
                return;
            }
            latest = null;
            Changed?.Invoke();
        }

        private static bool SameAttempt(AdvanceContext a, AdvanceContext b)
        {
            // A null context is treated as run 0, attempt 0.
            return (a?.RunId ?? 0u) == (b?.RunId ?? 0u)
                && (a?.AttemptId ?? 0u) == (b?.AttemptId ?? 0u);
        }
    }

    public static class CombatThirdPersonMotion
    {
        /// <summary>
        /// Parsed from the resource on the first Evaluate and kept from then on.
        /// </summary>
        private static Library library;

        public static Frame Evaluate(ToolType tool, float seconds, bool reverse)
        {
            if (library == null)
            {
                library = JsonUtility.FromJson<Library>(Resources.Load<TextAsset>("Combat/AttackMotion").text);
            }

            int clip;
            // Indices refer to the order of clips in the resource. Only Sword has a reverse
            // variant, and any other tool uses clip 5.
            switch (tool)
            {
                case ToolType.Sword:
                    clip = reverse ? 1 : 0;
                    break;
                case ToolType.Axe:
                    clip = 2;
                    break;
                case ToolType.Pickaxe:
                    clip = 3;
                    break;
                case ToolType.Shovel:
                    clip = 4;
                    break;
                default:
                    clip = 5;
                    break;
            }

            var frames = library.clips[clip].frames;
            // Frame position is seconds × sampleRate, clamped to the last frame. At 30 samples per
            // second, 0.105 s gives 3.15, blending frames 3 and 4 by 0.15. Times past the end hold
            // the last frame.
            float position = Mathf.Clamp(seconds * library.sampleRate, 0f, frames.Length - 1);
            int index = Mathf.FloorToInt(position);
            // Min keeps the second frame in range when position sits on the last frame.
            return Frame.Lerp(frames[index], frames[Mathf.Min(index + 1, frames.Length - 1)], position - index);
        }

        /// <summary>
        /// Filled by JsonUtility, so field names must match the keys in the resource.
        /// </summary>
        [Serializable]
        public struct Frame
        {
            public Vector3 right;
            public Vector3 left;
            public Vector3 body;
            public Vector3 blade;

            public static Frame Lerp(Frame a, Frame b, float t)
            {
                return new Frame
                {
                    right = Vector3.Lerp(a.right, b.right, t),
                    left = Vector3.Lerp(a.left, b.left, t),
                    body = Vector3.Lerp(a.body, b.body, t),
                    blade = Vector3.Lerp(a.blade, b.blade, t)
                };
            }
        }

        [Serializable]
        private sealed class Clip
        {
            /// <summary>
            /// Not read by Evaluate; clips are chosen by index.
            /// </summary>
            public string name;
            public Frame[] frames;
        }

        [Serializable]
        private sealed class Library
        {
            public int sampleRate;
            public Clip[] clips;
        }
    }

    // FriendlyFire rides the run start, so every peer holds the same value.
    public static class FriendlyFireSetting
    {
        public static bool? Override { get; set; }

        /// <summary>
        /// A non-null Override wins. Otherwise the run's flag applies, and it is false when there
        /// is no run.
        /// </summary>
        public static bool Enabled => Override ?? (AdvanceLink.Session.Run?.FriendlyFire ?? false);
    }

    public static class MeleeEquipmentRules
    {
        public static bool CanStart(int weapon)
        {
            // Weapon values 0 through 4 inclusive may start a melee swing.
            return weapon >= 0 && weapon <= 4;
        }
    }

    public readonly struct StrikePoint
    {
        public readonly double X;
        public readonly double Y;
        public readonly double Z;

        public StrikePoint(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    public readonly struct StrikeCandidate
    {
        public readonly CombatTargetKind Kind;
        public readonly ulong Id;
        public readonly StrikePoint Position;
        public readonly bool Alive;
        public readonly double Radius;
        public readonly double Height;

        /// <summary>
        /// Leaves radius and height at zero.
        /// </summary>
        public StrikeCandidate(CombatTargetKind kind, ulong id, StrikePoint position, bool alive)
            : this(kind, id, position, alive, 0d, 0d)
        {
        }

        public StrikeCandidate(CombatTargetKind kind, ulong id, StrikePoint position, bool alive, double radius, double height)
        {
            Kind = kind;
            Id = id;
            Position = position;
            Alive = alive;
            Radius = radius;
            Height = height;
        }
    }
}
