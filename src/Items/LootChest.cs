/*
 * Runs a chest that an actor opens over a timed search and that then pays out: either acorns go
 * straight into a wallet, or items are spawned at the chest. On the authority, Interact rolls the
 * loot or takes the acorn path, records the run context and end time, and publishes the opening.
 * Update shows progress and, at most once per frame for all live chests, completes the ones that
 * are due. Clients only request opens and mirror state through the network methods.
 * FinishPresentation and ResetChest are the two places where opened state flips, and each flip
 * bumps NavigationVersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Interaction;
using CallaDex.Stage;
using CallaDex.Player;
using CallaDex.Core;
using CallaDex.Cart;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Items
{
    [DisallowMultipleComponent]
    public class LootChest : MonoBehaviour, IInteractable
    {
        [SerializeField] private ItemSpawner itemSpawner;
        [SerializeField] private bool opened;
        [SerializeField] private ItemDefinition itemOverride;
        [SerializeField, Min(0f)] private float yieldHeight = 0.45f;
        [SerializeField, Min(0)] private int acornReward;
        [SerializeField] private ChestBonusSource bonusSource;
        [SerializeField] private string openPrompt = "상자 열기";
        /// <summary>
        /// A guaranteed item becomes the override and marks the bonus source as guaranteed supply;
        /// null clears the override and marks the source procedural random.
        /// </summary>
        public void ConfigureProcedural(ItemDefinition guaranteed = null)
        {
            itemOverride = guaranteed;
            bonusSource = guaranteed != null ? ChestBonusSource.GuaranteedSupply : ChestBonusSource.ProceduralRandom;
        }
        public Item DroppedAcorn { get; private set; }
        /// <summary>
        /// -1 means no bonus has been drawn. CompleteOpening draws only while the value is
        /// negative, so a retry after a failed spawn reuses the same amount. ResetChest puts it
        /// back to -1.
        /// </summary>
        public int BonusAmount { get; private set; } = -1;
        private int searchItemIndex = -1;
        private bool pendingBonus;
        private ulong thiefOpener;
        private Func<bool> thiefReady;
        private Func<Holding, bool> thiefAccept;
        /// <summary>
        /// Holds the ledger context from when the open began, and only while a run is active;
        /// SameAttempt checks it against the current ledger.
        /// </summary>
        private AdvanceContext openingContext;
        /// <summary>
        /// True only while rewards are spawning. It blocks Smash and re-entry into CompleteOpening
        /// during that window.
        /// </summary>
        private bool committing;
        /// <summary>
        /// The earliest simulation time at which CompleteOpening may run again after FailOpening.
        /// </summary>
        private double retryAt;
        private ItemDefinition searchItem;

        public bool IsThiefOpeningFor(ulong instanceId) => IsOpening && thiefOpener == instanceId;
        /// <summary>
        /// The thief callbacks are stored before Interact so that completion can call them. If
        /// Interact refuses, they are cleared again, so a later ordinary open is not treated as the
        /// thief's.
        /// </summary>
        public bool BeginThiefOpening(ulong instanceId, Func<bool> ready, Func<Holding, bool> accept)
        {
            if (instanceId == 0 || ready == null || accept == null || !IsInteractable)
                return false;
            thiefOpener = instanceId; thiefReady = ready; thiefAccept = accept;
            if (Interact(gameObject)) return true;
            thiefOpener = 0; thiefReady = null; thiefAccept = null;
            return false;
        }
        private bool SameAttempt =>
            openingContext == null || AdvanceLink.Current.Authority?.Ledger.Admit(openingContext) == Admission.Current;

        /// <summary>
        /// Eligibility depends on the bonus source, the scene name, and whether the chest has fixed
        /// contents, meaning an override item or an acorn reward.
        /// </summary>
        private bool HasBonus => ChestBonusRules.IsEligible(bonusSource,
            gameObject.scene.name,
            itemOverride != null || acornReward > 0);
        public int AcornReward => acornReward;
        private UpgradePointWallet RewardWallet =>
            GameManager.Instance != null && GameManager.Instance.UpgradePoints != null
                ? GameManager.Instance.UpgradePoints
                : FindAnyObjectByType<UpgradePointWallet>();

        public event Action<LootChest, Item, GameObject> OnOpened;
        public event Action<LootChest, GameObject> OnOpenFailed;
        public static event Action<ChestPayout> LocalRewardCompleted;

        public Transform Transform => transform;
        public string InteractionPrompt => IsOpening ? "상자 여는 중" : openPrompt;
        public bool IsInteractable => !opened && !IsOpening;
        public bool IsOpened => opened;
        public bool IsOpening { get; private set; }
        public float SearchDuration { get; private set; }
        public ItemDefinition SearchItem =>
            searchItem != null ? searchItem : searchItem = ResolveSpawner(null)?.ItemAt(searchItemIndex);
        public float OpeningProgress => IsOpening
            ? Mathf.Clamp01(1f - (float)(endsAt - SimulationTime.timeAsDouble) / Mathf.Max(0.001f, SearchDuration))
            : opened ? 1f : 0f;
        public double CompletesAt => endsAt;
        private void OnDestroy() { SceneObjects<LootChest>.Unregister(this); }
        internal static uint NavigationVersion { get; private set; }
        /// <summary>
        /// The chests that are currently enabled; Update scans this set so that every due chest is
        /// completed in one batch.
        /// </summary>
        private static readonly HashSet<LootChest> liveChests = new();
        /// <summary>
        /// Shared by all chests, so only the first chest to update in a frame runs the batch.
        /// </summary>
        private static int resolvedFrame = -1;
        /// <summary>
        /// The grid cell seen on the last update, used to spot an unopened chest moving between
        /// cells.
        /// </summary>
        private Vector2Int navigationCell;
        private void OnEnable()
        {
            SceneObjects<LootChest>.Register(this);
            liveChests.Add(this);
            navigationCell = RoadGrid.WorldToCell(transform.position);
            NavigationVersion++;
        }
        private void OnDisable() { liveChests.Remove(this); NavigationVersion++; }
        /// <summary>
        /// A missing StageManager counts as not terminal.
        /// </summary>
        private bool Terminal => stage != null && (stage.CurrentState == StageStateType.Clear || stage.CurrentState == StageStateType.Failed);
        private void Awake()
        {
            // Interact, Smash and ResetChest call Awake again if this is still null, so calls that
            // arrive before Awake still find a presentation.
            presentation = GetComponent<LootChestPresentation>();
            if (presentation == null) presentation = gameObject.AddComponent<LootChestPresentation>();
            presentation.Initialize();
            stage = FindAnyObjectByType<StageManager>();
            // Makes the visuals match the serialized opened flag. This first call also takes the
            // enabled-flag snapshot that is later restored.
            SetOpenedPresentation(opened);
        }
        private void Start()
        {
            // Lets the replicated world state override this chest's opened or opening state once
            // the scene is up.
            WorldNetworkState.Instance?.ApplyChestState(this);
        }
        private ItemDefinition pendingLoot;
        private GameObject opener;
        private double endsAt;
        private int chestId;
        private bool chestIdResolved;
        private UnityEngine.Renderer[] visuals;
        private UnityEngine.Collider[] shapes;
        /// <summary>
        /// The enabled flags captured the first time CacheShapes runs; reopening restores these
        /// instead of switching everything on.
        /// </summary>
        private bool[] visibleBeforeOpen;
        private bool[] enabledBeforeOpen;
        private LootChestPresentation presentation;
        private StageManager stage;
        /// <summary>
        /// Derived from the grid cell, so peers agree on the id without syncing it. The two
        /// products are XORed, with overflow wrapping. For example, cell (1,0) gives 73856093, and
        /// cell (0,0) would give 0, which is replaced by 1. The id is computed once and does not
        /// follow later moves.
        /// </summary>
        public int ChestId
        {
            get
            {
                if (!chestIdResolved)
                {
                    Vector2Int cell = RoadGrid.WorldToCell(transform.position);
                    chestId = cell.x * 73856093 ^ cell.y * 19349663; if (chestId == 0) chestId = 1;
                    chestIdResolved = true;
                }
                return chestId;
            }
        }
        public bool Interact(GameObject actor)
        {
            if (presentation == null) Awake();
            if (!IsInteractable || actor == null || Terminal) return false;
            if (PlayerActionGate.IsBlocked(actor))
            {
                OnOpenFailed?.Invoke(this, actor);
                return false;
            }
            // On a client the open only sends a request and returns true. Local state changes
            // later, through ApplyOpeningByNetwork.
            if (!NetworkAuthority.IsAuthority)
            {
                IWorldNetworkState world = WorldReplication.Current;
                if (world == null) { OnOpenFailed?.Invoke(this, actor); return false; }
                world.RequestOpenChest(ChestId);
                return true;
            }
            // The acorn path has a fixed 2 s search and no loot roll, and it publishes item index
            // -1.
            if (acornReward > 0)
            {
                if (RewardWallet == null) { OnOpenFailed?.Invoke(this, actor); return false; }
                opener = actor;
                openingContext = AdvanceLink.Current.Authority?.Ledger.IsRunActive == true
                    ? AdvanceLink.Current.Authority.Ledger.Context : null;
                SearchDuration = 2f; endsAt = SimulationTime.timeAsDouble + SearchDuration;
                IsOpening = true;
                presentation.Begin();
                WorldNetworkState.Instance?.PublishOpeningChest(ChestId, SearchDuration, -1);
                return true;
            }
            ItemSpawner spawner = ResolveSpawner(actor);
            if (spawner == null) { OnOpenFailed?.Invoke(this, actor); return false; }
            // A bonus needs both eligibility and an active run. If it qualifies but the run has no
            // random source, the open fails instead of silently dropping the bonus.
            pendingBonus = HasBonus && AdvanceLink.Current.Authority?.Ledger.IsRunActive == true;
            if (pendingBonus && AdvanceLink.Current.Authority?.Random == null) { OnOpenFailed?.Invoke(this, actor); return false; }
            var authority = AdvanceLink.Current.Authority;
            var run = authority?.Random;
            // Rolled only when nothing is pending, so a retried Interact keeps the earlier roll.
            // The override wins; otherwise a run's ChestTribute stream draws a ticket below 10000,
            // and outside a run Unity's random value is used.
            if (pendingLoot == null)
                pendingLoot = itemOverride != null ? itemOverride : run != null
                    ? spawner.RollChestLootTicket((int)run.Stream(RunStream.ChestTribute).Below(10000)) : spawner.RollChestLoot(UnityEngine.Random.value);
            openingContext = authority?.Ledger.IsRunActive == true ? authority.Ledger.Context : null;
            if (pendingLoot == null || pendingLoot.WorldPrefab == null)
            { OnOpenFailed?.Invoke(this, actor); return false; }
            opener = actor; searchItem = pendingLoot;
            // A negative SearchSeconds is clamped to zero. A zero search completes inside this
            // same call.
            SearchDuration = Mathf.Max(0f, pendingLoot.SearchSeconds); endsAt = SimulationTime.timeAsDouble + SearchDuration;
            IsOpening = true;
            presentation.Begin();
            WorldNetworkState.Instance?.PublishOpeningChest(ChestId, SearchDuration, spawner.ItemIndex(pendingLoot));
            if (SearchDuration <= 0f)
                CompleteOpening();
            return true;
        }
        private void Update()
        {
            if (!SimulationTime.Advancing) return;
            Vector2Int cell = RoadGrid.WorldToCell(transform.position);
            // Only a move by an unopened chest bumps the version; opened chests do not affect it.
            if (!opened && cell != navigationCell) NavigationVersion++;
            navigationCell = cell;
            if (!IsOpening) return;
            // The authority abandons the opening once the stage has ended or the run context no
            // longer matches.
            if (NetworkAuthority.IsAuthority && (Terminal || !SameAttempt)) { CancelPending(); return; }
            presentation.SetProgress(OpeningProgress);
            // Clients only draw progress. The authority's completion pass runs once per frame,
            // whichever chest updates first.
            if (!NetworkAuthority.IsAuthority || resolvedFrame == Time.frameCount)
                return;
            resolvedFrame = Time.frameCount;
            // Ordering by end time, then ChestId, makes the completion order independent of
            // HashSet enumeration. The array snapshot keeps enumeration valid if completion
            // handlers change the set.
            foreach (LootChest chest in liveChests
                .Where(chest => chest != null && chest.IsOpening && SimulationTime.timeAsDouble >= chest.endsAt)
                .OrderBy(chest => chest.endsAt).ThenBy(chest => chest.ChestId).ToArray())
                chest.CompleteOpening();
        }
        /// <summary>
        /// A pure predicate. For example, a chest with a reward, now = 5.0 and endsAt = 4.8 gives
        /// true.
        /// </summary>
        public static bool CompletesWhenStageEnds(bool hasReward, double now, double endsAt) =>
            hasReward && now >= endsAt;

        private void CompleteOpening()
        {
            if (!NetworkAuthority.IsAuthority || opened || !IsOpening || committing || Terminal
                || !SameAttempt || SimulationTime.timeAsDouble < retryAt) return;
            // Acorn chest: pays the fixed reward instead of spawning items.
            if (acornReward > 0)
            {
                var wallet = RewardWallet; var chestOpener = opener;
                // A missing wallet cancels and resets the chest rather than scheduling a retry.
                if (wallet == null)
                {
                    WorldNetworkState.Instance?.CancelOpeningChest(ChestId);
                    ResetChest();
                    OnOpenFailed?.Invoke(this, chestOpener);
                    return;
                }
                var committer = chestOpener; bool tributeAccepted = false;
                bool thiefOfferedTribute = thiefReady?.Invoke() ?? false;
                // The thief is offered an acorn holding. The instance id comes from the ledger, or
                // is 0 without an authority. If the catalog has no acorn definition, nothing is
                // offered and the wallet is paid.
                if (thiefOfferedTribute)
                {
                    var rewardAuthority = AdvanceLink.Current.Authority;
                    var rewardSpawner = ResolveSpawner(opener)?.Catalog
                        ?? FindAnyObjectByType<PlayerLootCarry>()?.Catalog;
                    var rewardCatalog = rewardSpawner;
                    var acornDefinition = rewardCatalog?.ByCategory(ItemCategory.Acorn);
                    int acornIndex = acornDefinition != null && rewardCatalog != null
                        ? rewardCatalog.IndexOf(acornDefinition) : -1;
                    if (acornIndex >= 0)
                        tributeAccepted = thiefAccept(new Holding
                        {
                            InstanceId = rewardAuthority != null ? rewardAuthority.Ledger.NextInstanceId() : 0,
                            Category = 4,
                            ItemIndex = acornIndex,
                            Amount = acornReward,
                            Resource = -1,
                            Origin = ItemOrigin.Chest
                        });
                }
                FinishPresentation(true);
                // The wallet is paid only when the thief did not accept; the payout record mirrors
                // this, with DirectAcorns set to 0 in that case.
                if (!tributeAccepted) wallet.AwardTreasure(acornReward);
                var rewardNetworkAuthority = AdvanceLink.Current.Authority;
                rewardNetworkAuthority?.CommitChestPayout(new ChestPayout
                {
                    ChestId = ChestId, TributeItemIndex = -1,
                    DirectAcorns = tributeAccepted ? 0 : acornReward,
                    CompletedAt = endsAt
                });
                rewardNetworkAuthority?.PublishChestPayout(ChestId);
                // Outside an active run, local listeners hear about the reward directly, unless
                // the thief took it.
                if (rewardNetworkAuthority?.Ledger.IsRunActive != true && !tributeAccepted)
                    LocalRewardCompleted?.Invoke(new ChestPayout
                    { ChestId = ChestId, TributeItemIndex = -1,
                      DirectAcorns = acornReward, CompletedAt = endsAt });
                OnOpened?.Invoke(this, null, committer);
                WorldNetworkState.Instance?.PublishOpenedChest(ChestId);
                return;
            }
            // Item chest: the bonus acorn and the loot spawn together.
            var run = pendingBonus ? AdvanceLink.Current.Authority?.Random : null;
            var spawner = ResolveSpawner(opener);
            var bonusAcorn = pendingBonus && spawner != null ? spawner.Resolve(ItemCategory.Acorn) : null;
            // Missing prerequisites leave the chest opening and set a retry delay, so the next
            // Update batch tries again 0.25 s later.
            if (spawner == null || pendingBonus && (run == null || bonusAcorn == null || bonusAcorn.WorldPrefab == null))
            { FailOpening(); return; }
            if (pendingBonus && BonusAmount < 0) BonusAmount = ChestBonusRules.Draw(run);
            // Colliders go off before the rewards spawn at the chest. They stay off through
            // retries until SetOpenedPresentation applies the snapshot.
            CacheShapes(); foreach (var shape in shapes) if (shape != null) shape.enabled = false;
            // The finally block clears the flag even if spawning throws.
            committing = true;
            bool spawned;
            Item drop, acorn;
            try
            {
                spawned = spawner.TrySpawnChestRewards(pendingLoot, bonusAcorn,
                    Math.Max(0, BonusAmount), transform.position, yieldHeight, out drop, out acorn);
            }
            finally { committing = false; }
            if (!spawned) { FailOpening(); return; }
            DroppedAcorn = acorn;
            bool thiefTookTribute = false;
            bool thiefOfferedItem = thiefReady?.Invoke() ?? false;
            // An accepted gift is removed from the world, and the payout then records no tribute
            // item or instance.
            if (thiefOfferedItem)
            {
                var gift = drop.CaptureHolding(spawner.Catalog);
                if (gift != null && thiefAccept(gift)) { thiefTookTribute = true; RemoveDrop(drop); }
            }
            var gameplayAuthority = AdvanceLink.Current.Authority;
            gameplayAuthority?.CommitChestPayout(new ChestPayout
            {
                ChestId = ChestId,
                TributeItemIndex = thiefTookTribute ? -1 : spawner.ItemIndex(pendingLoot),
                TributeInstanceId = thiefTookTribute ? 0 : drop.InstanceId,
                Acorns = Math.Max(0, BonusAmount),
                CompletedAt = endsAt
            });
            // Captured here because FinishPresentation clears the opener.
            var openedBy = opener;
            FinishPresentation(true);
            if (!thiefTookTribute) drop.ChestRewardPending = false;
            if (acorn != null) acorn.ChestRewardPending = false;
            // By now the chest is already marked opened. Exceptions from publishing or listeners
            // are only logged, so they cannot undo that.
            try
            {
                WorldNetworkState.Instance?.PublishOpenedChest(ChestId);
                gameplayAuthority?.PublishChestPayout(ChestId);
                if (gameplayAuthority?.Ledger.IsRunActive != true)
                    LocalRewardCompleted?.Invoke(new ChestPayout
                    { ChestId = ChestId, TributeItemIndex = thiefTookTribute ? -1 : spawner.ItemIndex(drop.Definition),
                      TributeInstanceId = thiefTookTribute ? 0UL : drop.InstanceId, CompletedAt = endsAt });
                if (!thiefTookTribute) spawner.NotifyChestReward(drop);
                spawner.NotifyChestReward(acorn);
                OnOpened?.Invoke(this, thiefTookTribute ? null : drop, openedBy);
            }
            catch (Exception error) { Debug.LogException(error); }
        }
        /// <summary>
        /// IsOpening stays true. For example, a failure at t = 10.0 blocks completion until t ≥
        /// 10.25.
        /// </summary>
        private void FailOpening()
        {
            retryAt = SimulationTime.timeAsDouble + 0.25;
            OnOpenFailed?.Invoke(this, opener);
        }
        /// <summary>
        /// A due attempt with a matching context gets one chance to complete, subject to
        /// CompleteOpening's own guards. Anything still unopened is then cancelled, so no chest is
        /// left mid-search.
        /// </summary>
        public void ResolveStageEnd(double now)
        {
            if (!NetworkAuthority.IsAuthority || !IsOpening) return;
            if (SameAttempt && now >= endsAt) CompleteOpening();
            if (!opened) CancelPending();
        }
        private void CancelPending()
        {
            WorldNetworkState.Instance?.CancelOpeningChest(ChestId);
            ResetChest();
        }
        /// <summary>
        /// Empties the item first, then despawns it if it is networked, or destroys it otherwise;
        /// the destroy call depends on whether the application is playing.
        /// </summary>
        private static void RemoveDrop(Item item)
        {
            if (item == null || !NetworkAuthority.IsAuthority) return;
            item.TryTake(item.Amount, out _);
            var netObject = item.GetComponent<Unity.Netcode.NetworkObject>();
            if (netObject != null && netObject.IsSpawned) netObject.Despawn();
            else if (Application.isPlaying) Destroy(item.gameObject);
            else DestroyImmediate(item.gameObject);
        }
        /// <summary>
        /// Client mirror. Non-finite values are ignored, the duration is floored at 0.001, and the
        /// remaining time is clamped into [0, duration] against the local clock. For example,
        /// duration 3 and remaining 5 give endsAt = now + 3, so progress starts at 0.
        /// </summary>
        public void ApplyOpeningByNetwork(float duration, float remaining, int tributeItemIndex = -1)
        {
            if (opened || NetworkAuthority.IsAuthority
                || !float.IsFinite(duration) || !float.IsFinite(remaining)) return;
            if (!IsOpening) presentation.Begin();
            IsOpening = true;
            searchItemIndex = tributeItemIndex;
            searchItem = ResolveSpawner(null)?.ItemAt(tributeItemIndex);
            SearchDuration = Mathf.Max(0.001f, duration);
            endsAt = SimulationTime.timeAsDouble + Mathf.Clamp(remaining, 0f, SearchDuration);
            presentation.SetProgress(OpeningProgress);
        }
        public void MarkOpenedByNetwork()
        {
            if (opened) return;
            // Animates only if this client was showing an opening. Listeners receive null for both
            // the item and the opener.
            FinishPresentation(IsOpening);
            OnOpened?.Invoke(this, null, null);
        }

        /// <summary>
        /// Clears all per-attempt state and the thief callbacks. Colliders go off at once;
        /// renderers are hidden after the completion animation, or immediately when animate is
        /// false.
        /// </summary>
        private void FinishPresentation(bool animate)
        {
            if (!opened) NavigationVersion++;
            opened = true; IsOpening = false;
            pendingLoot = null; opener = null;
            thiefOpener = 0; thiefReady = null; thiefAccept = null;
            CacheShapes(); foreach (var shape in shapes) if (shape != null) shape.enabled = false;
            if (animate) presentation.Complete(() => SetOpenedPresentation(true));
            else SetOpenedPresentation(true);
        }
        /// <summary>
        /// Opens the chest with no reward and no animation. It is refused on clients, on chests
        /// already opened, and while rewards are spawning.
        /// </summary>
        public bool Smash()
        {
            if (!NetworkAuthority.IsAuthority || opened || committing) return false;
            if (presentation == null) Awake();
            FinishPresentation(false);
            WorldNetworkState.Instance?.PublishOpenedChest(ChestId);
            return true;
        }
        /// <summary>
        /// Returns the chest to unopened. The dropped bonus acorn is removed, the bonus and retry
        /// state are cleared, and renderers and colliders get their snapshot flags back.
        /// </summary>
        public void ResetChest()
        {
            if (presentation == null) Awake();
            if (opened) NavigationVersion++;
            opened = false; IsOpening = false;
            pendingLoot = null; opener = null;
            thiefOpener = 0; thiefReady = null; thiefAccept = null;
            RemoveDrop(DroppedAcorn); DroppedAcorn = null;
            BonusAmount = -1; pendingBonus = false; openingContext = null;
            retryAt = 0; SearchDuration = 0f; endsAt = 0; searchItem = null; searchItemIndex = -1;
            presentation.ResetVisual();
            SetOpenedPresentation(false);
        }

        private void CacheShapes()
        {
            // Runs once. It includes inactive children, and the flags it records become the state
            // to restore on reset.
            if (visuals != null) return;
            visuals = GetComponentsInChildren<UnityEngine.Renderer>(true);
            shapes = GetComponentsInChildren<UnityEngine.Collider>(true);
            visibleBeforeOpen = Array.ConvertAll(visuals, r => r.enabled);
            enabledBeforeOpen = Array.ConvertAll(shapes, c => c.enabled);
        }
        private void SetOpenedPresentation(bool hide)
        {
            CacheShapes();
            // Hiding forces everything off. Showing restores each recorded flag, so a component
            // that was authored as disabled stays disabled.
            for (int i = 0; i < visuals.Length; i++) if (visuals[i] != null) visuals[i].enabled = !hide && visibleBeforeOpen[i];
            for (int i = 0; i < shapes.Length; i++) if (shapes[i] != null) shapes[i].enabled = !hide && enabledBeforeOpen[i];
        }

        /// <summary>
        /// The first spawner found is cached: the serialized one, then one in the actor's parent
        /// chain, then any in the scene.
        /// </summary>
        private ItemSpawner ResolveSpawner(GameObject actor)
        {
            if (itemSpawner != null) return itemSpawner;
            if (actor != null) itemSpawner = actor.GetComponentInParent<ItemSpawner>();
            if (itemSpawner == null) itemSpawner = FindAnyObjectByType<ItemSpawner>();
            return itemSpawner;
        }
    }
}
