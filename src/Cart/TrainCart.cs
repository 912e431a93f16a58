/*
 * Keeps a cart's resource inventory and, on the network authority, runs a processor each
 * simulation frame that turns one recipe's worth of inputs into output sent through a sibling
 * ICartOutput component. Inventory changes reach PublishInventory through
 * TrainCartInventory.OnChanged. That method pushes the cart to the replicated network state at
 * once, or leaves the push to the end of Advance when it is raised mid-step. Clients do not
 * simulate: they copy CartStateEntry snapshots into the inventory and rebuild stored and produced
 * events by comparing each snapshot with the one before. Storage capacity and process duration
 * both pass through the active upgrade manager, and a change of upgrade level re-raises the
 * inventory change event.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Resource;
using CallaDex.Stage;

namespace CallaDex.Cart
{
    /// <summary>
    /// Scene component that owns one TrainCartInventory and one CartProcessor built over it,
    /// rebinding its network state and upgrade sources from Update.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class TrainCart : MonoBehaviour, IResourceReceiver
    {
        /// <summary>
        /// Gives the cart, the resource type and the amount added. The authority raises it after a
        /// deposit or add; clients raise it only when a later snapshot shows a higher count than
        /// the one before.
        /// </summary>
        public event Action<TrainCart, ResourceType, int> OnResourceStored;
        /// <summary>
        /// Gives the amount produced. The authority raises it per completed cycle; clients infer it
        /// from output growth or from a one-cycle drop in inputs.
        /// </summary>
        public event Action<TrainCart, int> OnProduced;
        [SerializeField] private CartRecipe recipe;
        [SerializeField] private CartRole role;

        /// <summary>
        /// The three resources that CartStateEntry carries fields for; ConsumedOneCycle walks only
        /// these.
        /// </summary>
        private static readonly ResourceType[] StoredTypes =
        {
            ResourceType.Stone,
            ResourceType.Sand,
            ResourceType.Wood
        };

        /// <summary>
        /// Cached by ResolveOutput and looked up again once the component is destroyed or disabled.
        /// </summary>
        private ICartOutput output;
        /// <summary>
        /// True only while Processor.Advance runs, so that inventory events raised inside it only
        /// set inventoryChanged and Advance publishes once at its end.
        /// </summary>
        private bool advancing;
        private ICartNetworkState networkState;
        /// <summary>
        /// Latest snapshot for this cart on a client; it counts as real only once
        /// hasReplicatedState is set.
        /// </summary>
        private CartStateEntry replicatedState;
        /// <summary>
        /// Server-time moment the current cycle began, back-dated from its progress; 0 while idle.
        /// </summary>
        private double processStartedAt;
        private bool inventoryChanged;
        private bool hasReplicatedState;
        /// <summary>
        /// The manager whose level event this cart is currently subscribed to.
        /// </summary>
        private CartUpgradeManager boundUpgrades;

        public CartRole Role => role;
        public CartRecipe Recipe => recipe;
        /// <summary>
        /// Any role other than Craft counts as Combine for upgrade lookups.
        /// </summary>
        public CartKind Kind => role == CartRole.Craft ? CartKind.Craft : CartKind.Combine;
        public TrainCartInventory Inventory { get; private set; }
        public CartProcessor Processor { get; private set; }

        public bool IsProcessing => !NetworkAuthority.IsAuthority
            ? replicatedState.Processing
            : Processor != null && Processor.IsProcessing;

        public float ProcessingProgress
        {
            get
            {
                // Clients extrapolate from the snapshot using server time, or from 0 when no
                // network state is bound.
                if (!NetworkAuthority.IsAuthority) return replicatedState.ProgressAt(networkState?.ServerNow ?? 0d);
                return Processor == null ? 0f : Processor.GetProgress(EffectiveProcessDuration);
            }
        }

        public double ProcessStartedAt => NetworkAuthority.IsAuthority ? processStartedAt : replicatedState.ProcessStartedAt;

        public float EffectiveProcessDuration
        {
            get
            {
                if (recipe == null) return 0f;
                // A NaN or infinite authored duration becomes 0, and a negative one is clamped to
                // 0.
                float baseDuration = float.IsFinite(recipe.ProcessDuration) ? Mathf.Max(0f, recipe.ProcessDuration) : 0f;
                CartUpgradeManager upgrades = CartUpgradeManager.Active;
                float duration = upgrades != null
                    ? upgrades.GetEffectiveValue(CartUpgradeEffect.CartProcessTime, baseDuration, Kind)
                    : baseDuration;
                // A non-finite upgraded value falls back to the base duration. For example, base 4
                // with an upgrade result of -1 gives 0, and NaN gives 4.
                return float.IsFinite(duration) ? Mathf.Max(0f, duration) : baseDuration;
            }
        }

        private void OnDestroy() => SceneObjects<TrainCart>.Unregister(this);

        /// <summary>
        /// The inventory is subscribed to PublishInventory last, so the change events raised by
        /// binding the resolver and recipe publish nothing during Awake. The processor is created
        /// after the inventory because it wraps it.
        /// </summary>
        private void Awake()
        {
            SceneObjects<TrainCart>.Register(this);
            Inventory = new TrainCartInventory();
            Inventory.BindStorageCapacityResolver(ResolveStorageCapacity);
            if (recipe != null) Inventory.Bind(recipe);
            Processor = new CartProcessor(Inventory);
            Inventory.OnChanged += PublishInventory;
        }

        private void OnEnable()
        {
            // Enabling or disabling a cart changes the set of active carts, so both managers must
            // rebuild their cart order.
            InvalidateCartOrder();
            TryBindNetworkState();
            TryBindUpgrades();
        }

        private void OnDisable()
        {
            // Unsubscribing here keeps a disabled cart from taking snapshots or upgrade events
            // until OnEnable binds again.
            if (networkState != null) networkState.OnCartStateReplicated -= HandleCartState;
            networkState = null;
            if (boundUpgrades != null) boundUpgrades.OnUpgradeLevelChanged -= HandleUpgradeLevelChanged;
            boundUpgrades = null;
            InvalidateCartOrder();
        }

        /// <summary>
        /// Follows CartUpgradeManager.Active. It runs every frame, so a replaced or newly created
        /// manager is picked up, and capacity listeners are told afterwards because the resolver's
        /// result may differ.
        /// </summary>
        private void TryBindUpgrades()
        {
            CartUpgradeManager upgrades = CartUpgradeManager.Active;
            if (boundUpgrades == upgrades) return;
            if (boundUpgrades != null) boundUpgrades.OnUpgradeLevelChanged -= HandleUpgradeLevelChanged;
            boundUpgrades = upgrades;
            if (boundUpgrades != null) boundUpgrades.OnUpgradeLevelChanged += HandleUpgradeLevelChanged;
            Inventory?.RefreshCapacity();
        }

        private void HandleUpgradeLevelChanged(CartUpgradeId id, int level) => Inventory?.RefreshCapacity();

        private void InvalidateCartOrder()
        {
            CartManager.Instance?.InvalidateCartOrder();
            CartNetworkState.Instance?.InvalidateCartOrder();
        }

        /// <summary>
        /// Tracks CartReplication.Current each frame. While the source is unchanged, a client that
        /// has not yet had a snapshot keeps polling for one.
        /// </summary>
        private void TryBindNetworkState()
        {
            ICartNetworkState current = CartReplication.Current;
            if (networkState == current)
            {
                if (!NetworkAuthority.IsAuthority && !hasReplicatedState &&
                    networkState != null && networkState.TryGetCartState(this, out CartStateEntry state)) HandleCartState(state);
                return;
            }

            if (networkState != null) networkState.OnCartStateReplicated -= HandleCartState;
            networkState = current;
            // A new source starts with no snapshot, so its first snapshot is applied without
            // events.
            hasReplicatedState = false;
            if (networkState == null) return;
            networkState.OnCartStateReplicated += HandleCartState;
            // The authority pushes its current inventory to the new source at once.
            if (NetworkAuthority.IsAuthority) PublishInventory();
            else if (networkState.TryGetCartState(this, out CartStateEntry state)) HandleCartState(state);
        }

        private void HandleCartState(CartStateEntry entry)
        {
            // The replication event fires for every cart, so entries whose index does not match
            // this cart are ignored.
            if (NetworkAuthority.IsAuthority || Inventory == null || networkState == null || networkState.IndexOf(this) != entry.CartIndex) return;
            CartStateEntry previous = replicatedState;
            bool receivedBefore = hasReplicatedState;
            replicatedState = entry;
            hasReplicatedState = true;
            Inventory.ApplyReplicated(entry);
            // The first snapshot only sets the state, so contents that already existed are not
            // reported as fresh deposits or production.
            if (receivedBefore) RaiseReplicatedEvents(previous, entry);
        }

        /// <summary>
        /// Output growth is reported directly; for example, Output going from 2 to 5 raises
        /// OnProduced with 3. Without stored output (no output definition), a drop in inputs
        /// matching one cycle raises OnProduced with the recipe amount.
        /// </summary>
        private void RaiseReplicatedEvents(in CartStateEntry previous, in CartStateEntry next)
        {
            RaiseStoredIfGrew(ResourceType.Stone, previous.Stone, next.Stone);
            RaiseStoredIfGrew(ResourceType.Sand, previous.Sand, next.Sand);
            RaiseStoredIfGrew(ResourceType.Wood, previous.Wood, next.Wood);
            if (recipe == null) return;
            if (next.Output > previous.Output) OnProduced?.Invoke(this, next.Output - previous.Output);
            else if (recipe.OutputDefinition == null && ConsumedOneCycle(previous, next)) OnProduced?.Invoke(this, recipe.OutputAmount);
        }

        private void RaiseStoredIfGrew(ResourceType type, int previous, int next)
        {
            if (next > previous) OnResourceStored?.Invoke(this, type, next - previous);
        }

        /// <summary>
        /// True only if every required stored resource fell by at least its required amount, and
        /// upstream fell by at least UpstreamInputAmount when that amount is positive. For example,
        /// a recipe needs Stone 2 and Sand 1, and the counts go from Stone 5 and Sand 3 to Stone 3
        /// and Sand 2: the result is true, while a drop of only 1 Stone gives false. The flag is
        /// set only after some requirement is checked, so a recipe with no requirements returns
        /// false.
        /// </summary>
        private bool ConsumedOneCycle(in CartStateEntry previous, in CartStateEntry next)
        {
            bool needsUpstream = false;
            foreach (ResourceType type in StoredTypes)
            {
                int required = Inventory.GetRequired(type);
                if (required <= 0) continue;
                if (StoredIn(previous, type) - StoredIn(next, type) < required) return false;
                needsUpstream = true;
            }
            if (recipe.UpstreamInputAmount > 0)
            {
                if (previous.Upstream - next.Upstream < recipe.UpstreamInputAmount) return false;
                needsUpstream = true;
            }
            return needsUpstream;
        }

        /// <summary>
        /// Types outside the three replicated fields read as 0.
        /// </summary>
        private static int StoredIn(in CartStateEntry entry, ResourceType type) => type switch
        {
            ResourceType.Stone => entry.Stone,
            ResourceType.Sand => entry.Sand,
            ResourceType.Wood => entry.Wood,
            _ => 0
        };

        private void PublishInventory()
        {
            // The flag is set before the check. On the authority inside Advance it survives until
            // Advance's end-of-step publish.
            inventoryChanged = true;
            if (NetworkAuthority.IsAuthority && !advancing)
            {
                networkState?.PublishCart(this);
                inventoryChanged = false;
            }
        }

        /// <summary>
        /// Example with an authored capacity of 10: an upgraded 12.6 gives 13, 0.3 gives 1, and NaN
        /// gives 10. Values at or above int.MaxValue are capped before RoundToInt, which cannot
        /// represent them.
        /// </summary>
        private int ResolveStorageCapacity(int authoredCapacity)
        {
            CartUpgradeManager upgrades = CartUpgradeManager.Active;
            float effective = upgrades != null
                ? upgrades.GetEffectiveValue(CartUpgradeEffect.CartCapacity, authoredCapacity, Kind)
                : authoredCapacity;
            if (!float.IsFinite(effective)) return authoredCapacity;
            if (effective >= int.MaxValue) return int.MaxValue;
            return Math.Max(1, Mathf.RoundToInt(Mathf.Max(1f, effective)));
        }

        /// <summary>
        /// A fresh processor drops any cycle in progress. Clearing the snapshot makes the next one
        /// apply silently. The explicit publish sends the reset state even when Clear found nothing
        /// to change.
        /// </summary>
        public void ResetForNewAttempt()
        {
            if (Inventory == null) return;
            Processor = new CartProcessor(Inventory);
            processStartedAt = 0d;
            replicatedState = default;
            hasReplicatedState = false;
            Inventory.Clear();
            PublishInventory();
        }

        public void Advance(float deltaTime)
        {
            // Runs only on the authority, never re-entrantly, and not while a deposit or
            // output-taking callback is in progress.
            if (!NetworkAuthority.IsAuthority || advancing || Inventory == null || Processor == null || Inventory.IsExchanging) return;
            bool wasProcessing = Processor.IsProcessing;
            // Progress is sampled before the step so a completed-and-restarted cycle can be
            // detected below.
            float progressBefore = Processor.GetProgress(EffectiveProcessDuration);
            ICartOutput destination = ResolveOutput();
            // The finally block clears the flag even if the processor or the output throws, so
            // later publishes are not blocked for good.
            advancing = true;
            try
            {
                // The processor is told whether output can be emitted now and gets a callback that
                // emits. A true result means one cycle completed, reported with the recipe's
                // output amount.
                if (Processor.Advance(deltaTime, EffectiveProcessDuration, destination != null && destination.CanEmit, () => destination != null && destination.TryEmit(this)))
                    OnProduced?.Invoke(this, recipe.OutputAmount);
            }
            finally { advancing = false; }

            // The start time is back-dated by the progress already made. For example, now 100,
            // progress 0.25 and duration 8 give 98.
            if (Processor.IsProcessing && !wasProcessing)
                processStartedAt = (networkState?.ServerNow ?? SimulationTime.timeAsDouble) - Processor.GetProgress(EffectiveProcessDuration) * EffectiveProcessDuration;
            else if (!Processor.IsProcessing)
                processStartedAt = 0d;
            // Publishes when inventory changed during the step, when processing started or
            // stopped, or when progress went backwards. Going backwards, for example from 0.9 to
            // 0.1, means a cycle finished and the next began within one frame.
            if (inventoryChanged || wasProcessing != Processor.IsProcessing || progressBefore > Processor.GetProgress(EffectiveProcessDuration))
            {
                networkState?.PublishCart(this);
                inventoryChanged = false;
            }
        }

        private void Update()
        {
            // Nothing binds or advances while simulation time is paused.
            if (!SimulationTime.Advancing) return;
            TryBindNetworkState();
            TryBindUpgrades();
            if (SimulationTime.deltaTime > 0f) Advance(SimulationTime.deltaTime);
        }

        private ICartOutput ResolveOutput()
        {
            // The Unity null check catches a destroyed component. A disabled one is dropped so
            // another enabled output can take over.
            if (output is Behaviour cached && cached != null && cached.enabled) return output;
            output = null;
            // Takes the first enabled component, in GetComponents order, that implements
            // ICartOutput; the result is null if there is none.
            foreach (MonoBehaviour component in GetComponents<MonoBehaviour>())
            {
                if (!component.enabled || component is not ICartOutput candidate) continue;
                output = candidate;
                break;
            }
            return output;
        }

        /// <summary>
        /// All-or-nothing through TryAddUpstream; always false on clients.
        /// </summary>
        public bool ReceiveUpstream(int amount) => NetworkAuthority.IsAuthority && Inventory != null && Inventory.TryAddUpstream(amount);

        public int GetAcceptableAmount(ResourceType type, int amount) => Inventory == null ? 0 : Inventory.GetAcceptableAmount(type, amount);

        /// <summary>
        /// tryConsume lets the source remove the amount it offered; the inventory rolls back its
        /// tentative count if that fails.
        /// </summary>
        public bool TryDepositResource(ResourceType type, int amount, Func<int, bool> tryConsume, out int accepted)
        {
            accepted = 0;
            if (!NetworkAuthority.IsAuthority || Inventory == null || !Inventory.TryDeposit(type, amount, tryConsume, out accepted)) return false;
            OnResourceStored?.Invoke(this, type, accepted);
            return true;
        }

        public void ReceiveResource(ResourceType type, int amount)
        {
            if (amount <= 0 || Inventory == null) return;
            // Clients do not change the inventory themselves; they send a deposit request by cart
            // index. An index of -1 (cart not found) drops the request.
            if (!NetworkAuthority.IsAuthority)
            {
                ICartNetworkState state = CartReplication.Current;
                int cartIndex = state != null ? state.IndexOf(this) : -1;
                if (cartIndex >= 0) state.RequestDeposit(cartIndex, type, amount);
                return;
            }
            // Only the amount that fits is stored, and the event reports just that amount.
            int accepted = Inventory.Add(type, amount);
            if (accepted > 0) OnResourceStored?.Invoke(this, type, accepted);
        }

        public string ResourceLabel
        {
            get
            {
                // Fixed labels are used for a missing recipe, for known resource types, and when
                // there are no direct inputs.
                if (recipe == null) return "재료";
                StringBuilder sb = new StringBuilder();
                HashSet<ResourceType> seen = new HashSet<ResourceType>();
                if (recipe.ResourceInputs != null)
                    foreach (var input in recipe.ResourceInputs)
                    {
                        // Inputs with no amount are skipped, as are repeats of a type, so each
                        // type appears once, joined by a middle dot.
                        if (input.amount <= 0 || !seen.Add(input.resourceType)) continue;
                        if (sb.Length > 0) sb.Append('·');
                        sb.Append(input.resourceType switch
                        {
                            ResourceType.Stone => "돌",
                            ResourceType.Sand => "모래",
                            ResourceType.Wood => "나무",
                            _ => input.resourceType.ToString()
                        });
                    }
                return sb.Length > 0 ? sb.ToString() : recipe.UpstreamInputAmount > 0 ? "중간 재료" : "재료";
            }
        }
    }

    /// <summary>
    /// Counts stored raw resources, upstream input and produced output against a bound recipe.
    /// Every resource kind shares one storage capacity, taken from an optional resolver. The
    /// exchange flags stay set while caller callbacks run, blocking other changes until they
    /// return.
    /// </summary>
    public sealed class TrainCartInventory
    {
        public event Action OnChanged;
        public event Action OnSatisfied;

        private CartRecipe recipe;
        private Func<int, int> storageCapacityResolver;
        private readonly Dictionary<ResourceType, int> stored = new Dictionary<ResourceType, int>();
        /// <summary>
        /// Per-type totals summed from the recipe's positive inputs; only these types can be
        /// stored.
        /// </summary>
        private readonly Dictionary<ResourceType, int> required = new Dictionary<ResourceType, int>();
        private int upstream;
        private int output;
        private bool takingOutput;
        private bool depositing;

        public bool IsExchanging => takingOutput || depositing;

        public int StoredUpstream => upstream;
        public int StoredOutput => output;
        public int OutputAmount => recipe != null ? recipe.OutputAmount : 0;
        public int OutputRoom => Math.Max(0, OutputCapacity - output);
        public int OutputCapacity => StorageCapacity;
        public int UpstreamCapacity => recipe != null && recipe.UpstreamInputAmount > 0 ? StorageCapacity : 0;
        /// <summary>
        /// The resolver gets the authored capacity and the result is kept at 1 or more; there is no
        /// capacity without a recipe.
        /// </summary>
        public int StorageCapacity => recipe == null
            ? 0
            : Math.Max(1, storageCapacityResolver?.Invoke(recipe.StorageCapacity) ?? recipe.StorageCapacity);

        /// <summary>
        /// Throws ArgumentException with the recipe's own reason when validation fails; a null
        /// recipe unbinds. Repeated inputs add up, so Stone 2 and Stone 3 require Stone 5. All
        /// contents are reset.
        /// </summary>
        public void Bind(CartRecipe recipe)
        {
            if (recipe != null && !recipe.TryValidate(out string reason))
                throw new ArgumentException(reason, nameof(recipe));
            this.recipe = recipe;
            required.Clear();
            if (recipe != null && recipe.ResourceInputs != null)
                foreach (var input in recipe.ResourceInputs)
                    if (input.amount > 0) required[input.resourceType] = GetRequired(input.resourceType) + input.amount;
            stored.Clear();
            upstream = output = 0;
            OnChanged?.Invoke();
        }

        public void BindStorageCapacityResolver(Func<int, int> resolver)
        {
            storageCapacityResolver = resolver;
            OnChanged?.Invoke();
        }

        /// <summary>
        /// Only raises the change event, so listeners re-read capacity-derived values.
        /// </summary>
        public void RefreshCapacity() => OnChanged?.Invoke();

        public int GetStored(ResourceType type) => stored.TryGetValue(type, out int value) ? value : 0;
        public int GetRequired(ResourceType type) => required.TryGetValue(type, out int value) ? value : 0;
        /// <summary>
        /// Types the recipe does not require have zero capacity and so are refused. With capacity
        /// 10, stored 7 and an offer of 5, the acceptable amount is 3; a negative offer gives 0.
        /// </summary>
        public int GetCapacity(ResourceType type) => GetRequired(type) <= 0 ? 0 : StorageCapacity;
        public int GetRoom(ResourceType type) => Math.Max(0, GetCapacity(type) - GetStored(type));
        public int GetAcceptableAmount(ResourceType type, int amount) => Math.Min(Math.Max(0, amount), GetRoom(type));
        public int GetShortage(ResourceType type) => Math.Max(0, GetRequired(type) - GetStored(type));

        /// <summary>
        /// Accepts part of an offer; refused outright while a TryDeposit callback runs.
        /// </summary>
        public int Add(ResourceType type, int amount)
        {
            if (depositing) return 0;
            int accepted = GetAcceptableAmount(type, amount);
            if (accepted == 0) return 0;
            bool wasSatisfied = IsSatisfied;
            stored[type] = GetStored(type) + accepted;
            NotifyChanged(wasSatisfied);
            return accepted;
        }

        /// <summary>
        /// The count is raised before tryConsume runs. If the callback returns false or throws, the
        /// finally block restores the old count. The depositing flag blocks Add and nested
        /// exchanges in the meantime.
        /// </summary>
        public bool TryDeposit(ResourceType type, int amount, Func<int, bool> tryConsume, out int accepted)
        {
            accepted = 0;
            if (IsExchanging || tryConsume == null) return false;
            int proposed = GetAcceptableAmount(type, amount);
            if (proposed <= 0) return false;
            bool wasSatisfied = IsSatisfied;
            int before = GetStored(type);
            depositing = true;
            bool consumed = false;
            try
            {
                stored[type] = before + proposed;
                if (!tryConsume(proposed)) return false;
                consumed = true;
                accepted = proposed;
                NotifyChanged(wasSatisfied);
                return true;
            }
            finally
            {
                if (!consumed) stored[type] = before;
                depositing = false;
            }
        }

        /// <summary>
        /// AddOutput keeps as much as fits; TryAddOutput below keeps all or nothing. Neither can
        /// trigger OnSatisfied, since output is not an input.
        /// </summary>
        public int AddOutput(int amount)
        {
            int accepted = Math.Min(Math.Max(0, amount), OutputRoom);
            if (accepted == 0) return 0;
            output += accepted;
            OnChanged?.Invoke();
            return accepted;
        }

        public bool TryAddOutput(int amount)
        {
            if (amount <= 0 || amount > OutputRoom) return false;
            output += amount;
            OnChanged?.Invoke();
            return true;
        }

        public bool TryTakeOutput() => TryTakeOutput(1, null);

        /// <summary>
        /// The receiver runs first while other exchanges are blocked, and output drops only if it
        /// succeeds. A null receiver takes the output directly.
        /// </summary>
        public bool TryTakeOutput(int amount, Func<bool> tryReceive)
        {
            if (IsExchanging || amount <= 0 || amount > output) return false;
            takingOutput = true;
            try
            {
                if (tryReceive != null && !tryReceive()) return false;
                output -= amount;
                OnChanged?.Invoke();
                return true;
            }
            finally { takingOutput = false; }
        }

        /// <summary>
        /// Partial counterpart of TryAddUpstream, limited by the room left under UpstreamCapacity.
        /// </summary>
        public int AddUpstream(int amount)
        {
            int accepted = Math.Min(Math.Max(0, amount), Math.Max(0, UpstreamCapacity - upstream));
            if (accepted == 0) return 0;
            bool wasSatisfied = IsSatisfied;
            upstream += accepted;
            NotifyChanged(wasSatisfied);
            return accepted;
        }

        public bool TryAddUpstream(int amount)
        {
            if (amount <= 0 || amount > Math.Max(0, UpstreamCapacity - upstream)) return false;
            bool wasSatisfied = IsSatisfied;
            upstream += amount;
            NotifyChanged(wasSatisfied);
            return true;
        }

        public bool TryConsumeForOutput() => TryConsumeForOutput(null);

        public bool TryConsumeForOutput(Func<bool> tryEmit)
        {
            // IsSatisfied is false without a recipe, so the recipe below is non-null.
            if (IsExchanging || !IsSatisfied) return false;
            foreach (var item in required) stored[item.Key] -= item.Value;
            int spentInput = Math.Max(0, recipe.UpstreamInputAmount);
            upstream -= spentInput;
            // Inputs are deducted before emitting and restored if emitting fails, with no change
            // event in that case. A null emitter just consumes.
            if (tryEmit != null && !tryEmit())
            {
                foreach (var item in required) stored[item.Key] += item.Value;
                upstream += spentInput;
                return false;
            }
            OnChanged?.Invoke();
            return true;
        }

        /// <summary>
        /// Negative fields are clamped to 0. An identical snapshot returns early so no change event
        /// fires.
        /// </summary>
        public void ApplyReplicated(in CartStateEntry entry)
        {
            int newStone = Math.Max(0, entry.Stone);
            int newSand = Math.Max(0, entry.Sand);
            int newWood = Math.Max(0, entry.Wood);
            int newUpstream = Math.Max(0, entry.Upstream);
            int newOutput = Math.Max(0, entry.Output);
            if (GetStored(ResourceType.Stone) == newStone && GetStored(ResourceType.Sand) == newSand &&
                GetStored(ResourceType.Wood) == newWood && upstream == newUpstream && output == newOutput) return;
            bool wasSatisfied = IsSatisfied;
            stored[ResourceType.Stone] = newStone;
            stored[ResourceType.Sand] = newSand;
            stored[ResourceType.Wood] = newWood;
            upstream = newUpstream;
            output = newOutput;
            NotifyChanged(wasSatisfied);
        }


        /// <summary>
        /// Required amounts stay bound; the event fires only if some count was non-zero.
        /// </summary>
        public void Clear()
        {
            bool changed = upstream != 0 || output != 0;
            foreach (int value in stored.Values) changed |= value != 0;
            stored.Clear();
            upstream = output = 0;
            if (changed) OnChanged?.Invoke();
        }

        public bool IsSatisfied
        {
            get
            {
                // A recipe with neither direct nor upstream inputs is never satisfied. For
                // example, with Stone 2 required and upstream 1 required, Stone 2 with upstream 0
                // is not enough.
                if (recipe == null || (required.Count == 0 && recipe.UpstreamInputAmount <= 0)) return false;
                if (upstream < recipe.UpstreamInputAmount) return false;
                foreach (var item in required)
                    if (GetStored(item.Key) < item.Value) return false;
                return true;
            }
        }

        private void NotifyChanged(bool wasSatisfied)
        {
            OnChanged?.Invoke();
            // OnSatisfied fires only on the change from unsatisfied to satisfied, not on every
            // change while satisfied.
            if (!wasSatisfied && IsSatisfied) OnSatisfied?.Invoke();
        }
    }
}
