/*
 * Runs each functional cart (roaster, resource converter, bomb maker, and the slot and stop carts)
 * from one value-type state that only the network authority advances, and shares it with everyone
 * else. On the authority, FunctionalCart ticks a copy of FunctionalCartState each frame and
 * publishes it to the bound CartNetworkState only when it changed. Non-authority peers copy the
 * replicated state, and welcomed dedicated-session clients copy the session's state instead.
 * FunctionalCartPort routes a player's interaction by cart kind and network role: it either calls
 * the cart directly or sends a request to whoever holds authority. All timers are absolute
 * timestamps compared against the cart's Now.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Advance;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Cart
{
    // 포트식 기능 카트이다. 치킨 요리·자원 변환·폭탄 생산을 서버 권위로 운영한다.
    [DisallowMultipleComponent]
    public class FunctionalCart : MonoBehaviour
    {
        /// <summary>
        /// UseRoaster maps the chicken stage to one of these items, and a missing item makes that
        /// step refuse.
        /// </summary>
        [SerializeField] private ItemDefinition rawChicken;
        [SerializeField] private ItemDefinition goldenChicken;
        [SerializeField] private ItemDefinition burntChicken;
        /// <summary>
        /// Selects the branch Update, Use and the port take, and is written into State.Kind so the
        /// state struct knows which rules apply.
        /// </summary>
        [SerializeField] private CartKind kind = CartKind.Rotisserie;
        [SerializeField, Min(0.1f)] private float cookSeconds = 8f;
        [SerializeField, Min(0.1f)] private float burnGrace = 20f;
        [SerializeField, Min(0.1f)] private float convertSeconds = 5f;
        [SerializeField, Min(1f)] private int capacity = 3;
        [SerializeField, Min(1f)] private int upgradedCapacity = 6;
        [SerializeField, Min(0.1f)] private float upgradedConvertSeconds = 2f;

        public FunctionalCartState State { get; private set; }
        public CartKind Kind => kind;
        public int Capacity => capacity;
        public float CookSeconds => cookSeconds;
        public float BurnGrace => burnGrace;
        public float ConvertSeconds => convertSeconds;
        public int UpgradedCapacity => upgradedCapacity;
        public float UpgradedConvertSeconds => upgradedConvertSeconds;
        /// <summary>실제 구매·강화 체계가 커밋한 결과. 배선 마커가 아니라 게임 상태이다.</summary>
        public void SetUpgradeCommitted(bool upgraded)
        {
            // The flag is kept even without authority so that a later ResetContents seeds Upgraded
            // from it; the state itself only changes on the authority, and only when the value
            // differs, which avoids a redundant publish.
            upgradeCommitted = upgraded;
            if (!HasAuthority || State.Upgraded == upgraded) return;
            // State is a struct property, so it is copied, edited and reassigned; editing a field
            // of the property result directly would not compile.
            FunctionalCartState changed = State;
            changed.Upgraded = upgraded;
            State = changed;
            Publish();
        }
        /// <summary>
        /// With the defaults this is 6 when upgraded and 3 otherwise; the seconds below switch the
        /// same way between 2 and 5.
        /// </summary>
        public int ConverterCapacity => State.Upgraded ? upgradedCapacity : capacity;
        public float ConverterSeconds => State.Upgraded ? upgradedConvertSeconds : convertSeconds;

        /// <summary>
        /// The network state instance last seen by Update; a change of instance triggers a full
        /// republish.
        /// </summary>
        private CartNetworkState bound;
        /// <summary>
        /// Registry of enabled carts that Find searches; it is static, so it outlives scenes until
        /// cleared.
        /// </summary>
        private static readonly List<FunctionalCart> live = new();
        private bool upgradeCommitted;
        private StageManager stage;

        /// <summary>
        /// Clock for every timestamp in State, taken first from a welcomed dedicated session, then
        /// from the bound network state, then from local simulation time; mixing sources would
        /// shift every timer.
        /// </summary>
        public double Now
        {
            get
            {
                DedicatedSessionClient dedicated = DedicatedSessionClient.Active;
                if (dedicated != null && dedicated.IsWelcomed) return dedicated.Carts.ServerNow;
                return bound != null ? bound.ServerNow : SimulationTime.timeAsDouble;
            }
        }
        public static bool HasAuthority => NetworkAuthority.IsAuthority;

        // 도메인 리로드·씬 전환으로 생긴 Destroy 잔존 참조를 비운다.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            live.Clear();
        }

        /// <summary>활성 상점·강화 화면의 실제 카트. 기본 프리팹에 변경을 새로 심지 않는다.</summary>
        public static FunctionalCart Find(CartKind kind)
        {
            // Returns the first enabled cart of that kind in enable order, or null; the null test
            // also skips destroyed Unity objects still in the list.
            foreach (FunctionalCart cart in live)
                if (cart != null && cart.kind == kind) return cart;
            return null;
        }

        private void OnEnable()
        {
            // The guard keeps at most one entry per cart.
            if (!live.Contains(this)) live.Add(this);
        }

        private void OnDisable()
        {
            live.Remove(this);
        }

        private void Awake()
        {
            // Seeds State before the first Update; Publish does nothing yet because no network
            // state is bound.
            ResetContents();
        }

        public void ResetContents()
        {
            // OutputItem starts at -1, and Upgraded comes from the committed upgrade so a reset
            // keeps a purchased upgrade.
            State = new FunctionalCartState { Kind = (byte)kind, Upgraded = upgradeCommitted, OutputItem = -1 };
            Publish();
        }

        private void Update()
        {
            // While simulation time is paused, nothing ticks or syncs, so timers freeze on this
            // peer.
            if (!SimulationTime.Advancing) return;
            DedicatedSessionClient dedicated = DedicatedSessionClient.Active;
            if (dedicated != null && dedicated.IsWelcomed)
            {
                // A dedicated client never simulates: it replaces State wholesale each frame and
                // falls back to an empty state of this kind when the session has none.
                State = dedicated.Carts.TryReadFunctionalCart(kind, out FunctionalCartState remote)
                    ? remote : new FunctionalCartState { Kind = (byte)kind };
                return;
            }
            // When the network state instance changes, the authority republishes so the new
            // instance carries the current state immediately rather than after the next change.
            if (bound != CartNetworkState.Instance)
            {
                bound = CartNetworkState.Instance;
                if (HasAuthority) Publish();
            }

            // The bomb cart charges only while the stage is in progress; the StageManager is
            // looked up lazily and then cached.
            if (HasAuthority && kind == CartKind.Destruction)
            {
                if (stage == null) stage = FindAnyObjectByType<StageManager>();
                bool active = stage != null && stage.CurrentState == StageStateType.InProgress;
                TickDestruction(Now, active);
                return;
            }

            if (HasAuthority)
            {
                FunctionalCartState state = State;
                // Ticking a copy and publishing only when Tick reports a change keeps the cart
                // from sending state every frame.
                if (state.Tick(Now, cookSeconds, burnGrace, ConverterSeconds, ConverterCapacity))
                {
                    State = state;
                    Publish();
                }
            }
            else if (bound != null && bound.TryReadFunctionalCart(kind, out FunctionalCartState remote))
            {
                State = remote;
            }
        }

        private void Publish()
        {
            // Without authority or a bound network state this sends nothing.
            if (HasAuthority) bound?.PublishFunctionalCart(State);
        }

        /// <summary>
        /// Returns true only on the call where a bomb completes, and then asks the advance
        /// authority to produce a bomb keyed by the cart kind, with a radius that depends on the
        /// upgrade.
        /// </summary>
        public bool TickDestruction(double now, bool active)
        {
            if (!HasAuthority || kind != CartKind.Destruction) return false;
            DestructionCartRules rules = DestructionCartRules.Current;
            FunctionalCartState state = State;
            bool reached = state.AdvanceDestruction(now, active, rules.ChargeSeconds(state.Upgraded));
            if (reached)
                AdvanceLink.Current.Authority?.ProduceBomb((ulong)kind, rules.RadiusCells(state.Upgraded));
            // The state is published only if charging moved it, for example when the first active
            // tick sets StartedAt.
            if (!state.Equals(State))
            {
                State = state;
                Publish();
            }
            return reached;
        }

        /// <summary>완성 폭탄을 권위 소유권으로 운반 시스템에 넘긴다. 0은 폭탄이 아니다.</summary>
        public ulong TakeBomb()
        {
            // Zero means no bomb: wrong kind, no authority, or nothing ready.
            if (!HasAuthority || kind != CartKind.Destruction) return 0UL;
            FunctionalCartState state = State;
            // Taking the bomb clears Output and immediately restarts charging at Now.
            if (!state.TakeBomb(Now)) return 0UL;
            State = state;
            Publish();
            // The id comes from the bomb registry at this cart's output; it is zero when the
            // advance authority is absent.
            return AdvanceLink.Current.Authority?.Bombs.AtCartOutput((ulong)kind) ?? 0UL;
        }

        /// <summary>
        /// An external slot system writes the whole state; Kind is forced back so the caller cannot
        /// retype the cart, and identical states are not republished.
        /// </summary>
        public void SetSlotState(FunctionalCartState state)
        {
            if (!HasAuthority || kind != CartKind.Slot) return;
            state.Kind = (byte)kind;
            if (state.Equals(State)) return;
            State = state;
            Publish();
        }

        /// <summary>
        /// Same contract as SetSlotState, for the stop cart.
        /// </summary>
        public void SetStopState(FunctionalCartState state)
        {
            if (!HasAuthority || kind != CartKind.Stop) return;
            state.Kind = (byte)kind;
            if (state.Equals(State)) return;
            State = state;
            Publish();
        }

        public bool RequestStop(GameObject actor)
        {
            // Only reach is checked here; true means the Start action was queued, not that the
            // cart stopped.
            if (kind != CartKind.Stop || actor == null || !CanReach(actor, transform, 3.5f)) return false;
            CartActionOutbox.Send(kind, Network.Proto.CartAction.Start);
            return true;
        }

        public bool RequestSlot(GameObject actor, bool output = false)
        {
            if (kind != CartKind.Slot || actor == null) return false;
            // A player already using the slot may cancel from any distance; the output flag takes
            // precedence and asks for TakeOutput, then Cancel if using, otherwise Start.
            bool using_ = SlotOccupancy.IsUsing(actor);
            if (!using_ && !CanReach(actor, transform, 3.5f)) return false;
            Network.Proto.CartAction action = output ? Network.Proto.CartAction.TakeOutput :
                using_ ? Network.Proto.CartAction.Cancel : Network.Proto.CartAction.Start;
            CartActionOutbox.Send(kind, action);
            return true;
        }

        /// <summary>
        /// Slot, stop and bomb carts bypass the authority check here; the roaster and converter act
        /// only on the authority and within 3.5 units.
        /// </summary>
        public bool Use(GameObject actor, bool output)
        {
            if (kind == CartKind.Slot) return RequestSlot(actor, output);
            if (kind == CartKind.Stop) return RequestStop(actor);
            if (kind == CartKind.Destruction)
            {
                return BombCarryService.TakeOutput(actor);
            }
            if (!HasAuthority || !CanReach(actor, transform, 3.5f)) return false;
            return kind == CartKind.Rotisserie ? UseRoaster(actor) : UseConverter(actor, output);
        }

        private bool UseRoaster(GameObject actor)
        {
            PlayerLootCarry carry = actor.GetComponentInParent<PlayerLootCarry>();
            if (carry == null) return false;
            FunctionalCartState state = State;
            // An empty roaster takes a raw chicken only if that item is on top of the player's
            // loot carry; otherwise the current chicken is handed back.
            if (state.Chicken == ChickenStage.Empty)
            {
                if (rawChicken == null || carry.Peek() != rawChicken || !carry.TryTake(out _)) return false;
                state.Chicken = ChickenStage.Raw;
                state.StartedAt = Now;
            }
            else
            {
                // Ticking first makes the stage current at the moment of pickup; for example, with
                // StartedAt 10, cook 8 and grace 20, now 25 gives Golden and now 38 gives Burnt.
                state.Tick(Now, cookSeconds, burnGrace, ConverterSeconds, ConverterCapacity);
                ItemDefinition chicken = state.Chicken == ChickenStage.Golden ? goldenChicken
                    : state.Chicken == ChickenStage.Burnt ? burntChicken : rawChicken;
                // Only Loot-category items can be stored in the loot carry.
                if (chicken == null || chicken.Category != ItemCategory.Loot) return false;
                if (!MakeRoomForLoot(actor) || !carry.TryStore(chicken)) return false;
                state.Chicken = ChickenStage.Empty;
            }
            State = state;
            Publish();
            return true;
        }

        private bool UseConverter(GameObject actor, bool output)
        {
            PlayerCarry carry = actor.GetComponentInParent<PlayerCarry>();
            if (carry == null) return false;
            FunctionalCartState state = State;
            double now = Now;
            // Brings the converter current before counting what can be taken or added.
            state.Tick(now, cookSeconds, burnGrace, ConverterSeconds, ConverterCapacity);
            int changed = 0;

            if (output)
            {
                if (state.Output <= 0 || !MakeRoomForResource(actor, carry, state.OutputType)) return false;
                // Output moves one unit at a time until the carry refuses or the output is empty,
                // each unit possibly freeing space for a blocked item.
                while (state.Output > 0 && carry.TryCarry(state.OutputType, 1))
                {
                    state.Output--;
                    // Example with convert 5 and capacity 3: Output 3, and an item started at 0 is
                    // blocked; a take at 12 leaves Output 2 and moves StartedAt to 7, so the Tick
                    // completes it exactly at 12 instead of crediting the whole blocked stretch to
                    // later items.
                    state.ResumeAfterTake(now, ConverterSeconds);
                    state.Tick(now, cookSeconds, burnGrace, ConverterSeconds, ConverterCapacity);
                    changed++;
                }
            }
            else
            {
                // Input is consumed one unit at a time while Accepts allows it, and each Tick lets
                // conversion start at once.
                while (carry.HeldResourceType is ResourceType type && state.Accepts(type, ConverterCapacity) &&
                    carry.TryConsume(type, 1))
                {
                    state.InputType = type;
                    state.Input++;
                    state.Tick(now, cookSeconds, burnGrace, ConverterSeconds, ConverterCapacity);
                    changed++;
                }
            }
            // Nothing moved, so the state is neither written nor published.
            if (changed == 0) return false;
            State = state;
            Publish();
            return true;
        }

        private static bool MakeRoomForResource(GameObject actor, PlayerCarry carry, ResourceType type)
        {
            // A resource can be added without dropping only when the carry is empty or holds the
            // same type and is not full.
            bool sameStack = carry.IsEmpty || carry.HeldResourceType == type;
            if (sameStack && carry.IsFull) return false;
            if (sameStack && OtherHandsFree(actor)) return true;

            PlayerDropController drops = actor.GetComponentInParent<PlayerDropController>();
            if (drops == null) return false;
            // A different resource type must be dropped entirely first, then other held things are
            // cleared if still needed.
            if (!sameStack && !drops.TryDropAllResources()) return false;
            if (!OtherHandsFree(actor)) drops.TryMakeRoomForResource();
            return OtherHandsFree(actor);
        }

        // 치킨은 손에 드는 전리품이라 손을 모두 비워야 받는다.
        internal static bool MakeRoomForLoot(GameObject actor)
        {
            // Returns true only if the hands are confirmed free after any drop.
            if (HandsFree(actor)) return true;
            PlayerDropController drops = actor.GetComponentInParent<PlayerDropController>();
            return drops != null && drops.TryFreeHands() && HandsFree(actor);
        }

        public static bool HandsFree(GameObject actor)
        {
            // Hands are free when every other carry slot is free and the resource carry is empty
            // or absent.
            if (!OtherHandsFree(actor)) return false;
            PlayerCarry carry = actor.GetComponentInParent<PlayerCarry>();
            return carry == null || carry.IsEmpty;
        }

        private static bool OtherHandsFree(GameObject actor)
        {
            // A missing component counts as free; a held bomb, loot, a tool, a road tile or a
            // carried cart each block.
            PlayerLootCarry loot = actor.GetComponentInParent<PlayerLootCarry>();
            PlayerRoadTileCarry tile = actor.GetComponentInParent<PlayerRoadTileCarry>();
            ResourceGatherer tool = actor.GetComponentInParent<ResourceGatherer>();
            PlayerCartCarry cart = actor.GetComponentInParent<PlayerCartCarry>();
            return !BombCarryService.IsHolding(actor) && (loot == null || loot.IsEmpty) && (tool == null || tool.HeldTool == ToolType.None)
                   && (tile == null || !tile.HasRoadTile) && (cart == null || !cart.IsCarrying);
        }

        /// <summary>구입·강화용으로 든 카트를 내려놓고 손을 비운다. 비울 수 없으면 false이다.</summary>
        public static bool TryFreeHandsForCart(GameObject actor)
        {
            if (HandsFree(actor)) return true;
            // Checking first keeps anything from being dropped when freeing would fail anyway.
            if (!CanFreeHandsForCart(actor)) return false;
            PlayerCartCarry cartCarry = actor.GetComponentInParent<PlayerCartCarry>();
            if (cartCarry != null && cartCarry.IsCarrying)
            {
                // The source stand and station are read before the cart is put down so their
                // displays can be refreshed afterwards.
                CartPurchaseStand stand = cartCarry.PurchaseSource;
                CartUpgradeStation target = cartCarry.UpgradeSource;
                cartCarry.TryPutDown(out _);
                if (stand != null) stand.RefreshDisplay();
                if (target != null) target.RefreshPartDisplay();
            }
            if (HandsFree(actor)) return true;
            PlayerDropController drops = actor.GetComponentInParent<PlayerDropController>();
            return drops != null && drops.TryFreeHands() && HandsFree(actor);
        }

        public static bool CanFreeHandsForCart(GameObject actor)
        {
            if (HandsFree(actor)) return true;
            PlayerCartCarry cartCarry = actor.GetComponentInParent<PlayerCartCarry>();
            // A carried cart may be set down here only if it is a pending purchase or an upgrade
            // part.
            if (cartCarry != null && cartCarry.IsCarrying)
                return cartCarry.IsPendingPurchase || cartCarry.IsUpgradePart;
            return actor.GetComponentInParent<PlayerDropController>() != null;
        }

        public static bool CanReach(GameObject actor, Transform target, float range)
        {
            if (actor == null || target == null) return false;
            // Executed players can never reach anything.
            if (actor.GetComponentInParent<PlayerExecutionState>() is { IsExecuted: true }) return false;
            // Compares squared distances, so a range of 3.5 means a squared distance of at most
            // 12.25.
            return (actor.transform.position - target.position).sqrMagnitude <= range * range;
        }
    }

    // 기능 카트 몸체 위 상호작용 포트.
    public class FunctionalCartPort : MonoBehaviour, IInteractable, IInteractionRangeLimited, IInteractionBodyProvider, IHighlightRootProvider, IInteractionPromptMetadata
    {
        [SerializeField] private FunctionalCart cart;
        /// <summary>
        /// Marks this port as the output side; the flag is passed through to the cart's request
        /// methods.
        /// </summary>
        [SerializeField] private bool output;

        public Transform Transform => transform;
        /// <summary>
        /// Interaction and highlighting target the whole cart body rather than this port.
        /// </summary>
        public Transform InteractionBody => cart != null ? cart.transform : null;
        public Transform HighlightRoot => cart != null ? cart.transform : transform;
        private Transform promptAnchor;

        public Transform PromptAnchor
        {
            get
            {
                // The anchor is created once, at the top centre of the port's box collider if it
                // has one, and then cached.
                if (promptAnchor != null) return promptAnchor;
                BoxCollider box = GetComponent<BoxCollider>();
                promptAnchor = new GameObject("PromptAnchor").transform;
                promptAnchor.SetParent(transform, false);
                promptAnchor.localPosition = box != null
                    ? box.center + Vector3.up * (box.size.y * 0.5f) : Vector3.zero;
                return promptAnchor;
            }
        }
        /// <summary>
        /// The interaction system's range; the cart actions check reach again at 3.5.
        /// </summary>
        public float MaxInteractionRange => 3.0f;
        public bool IsInteractable => cart != null;
        /// <summary>
        /// The prompt is chosen by kind; any kind that is not slot, stop, destruction or roaster
        /// uses the converter text, and the roaster text reads replicated State without ticking.
        /// </summary>
        public string InteractionPrompt => cart == null ? "" : cart.Kind == CartKind.Slot ? SlotPrompt
            : cart.Kind == CartKind.Stop ? StopCartPresentation.PortPrompt(cart.State, cart.Now)
            : cart.Kind == CartKind.Destruction ? DestructionCartVisual.PortPrompt(cart.State, cart.Now)
            : cart.Kind != CartKind.Rotisserie ? ConverterCartPresentation.PortPrompt(cart.State, cart.ConverterCapacity, output)
            : cart.State.Chicken switch
            {
                ChickenStage.Empty => "생닭 넣기 · 8초 조리",
                ChickenStage.Raw => "조리 중 · 생닭 꺼내기",
                ChickenStage.Golden => "노릇한 닭 꺼내기 · 타기 전에 꺼내세요!",
                _ => "탄 닭 꺼내기"
            };
        private string SlotPrompt => SlotCartPresentation.PortPrompt(
            cart.State, output, AdvanceLink.Current.LocalPlayerId,
            cart.GetComponent<SlotCartVisual>()?.Catalog);

        public bool Interact(GameObject actor)
        {
            if (cart == null || actor == null) return false;
            // Converter input rejections are only shown locally as feedback; the request below
            // still proceeds.
            if (cart.Kind == CartKind.Converter && !output && FunctionalCart.CanReach(actor, transform, 3.5f))
            {
                ResourceType? held = actor.GetComponentInParent<PlayerCarry>()?.HeldResourceType;
                string rejection = ConverterCartPresentation.InputRejection(cart.State, held, cart.ConverterCapacity);
                if (rejection != null) cart.GetComponent<ConverterCartHud>()?.ShowRejection(rejection);
            }
            if (cart.Kind == CartKind.Slot) return cart.RequestSlot(actor, output);
            if (cart.Kind == CartKind.Stop) return cart.RequestStop(actor);
            if (cart.Kind == CartKind.Destruction) return BombCarryService.TakeOutput(actor);
            // Within a dedicated session, only the owner of this player may send the request,
            // tagged with the scene generation.
            if (PlayerOwnership.TryDedicated(actor.transform) is bool mine)
            {
                var dedicated = Network.Dedicated.DedicatedSessionClient.Active;
                if (!mine || dedicated == null || !FunctionalCart.CanReach(actor, transform, 3.5f)) return false;
                dedicated.Carts.RequestFunctionalCart(cart.Kind, output, dedicated.SceneGeneration);
                return true;
            }
            // Otherwise the authority acts directly, and other peers send a request through the
            // network state, failing when none exists.
            if (FunctionalCart.HasAuthority) return cart.Use(actor, output);
            if (CartNetworkState.Instance == null) return false;
            CartNetworkState.Instance.RequestFunctionalCartRequest((byte)cart.Kind, output);
            return true;
        }
    }

    // 서버 권위 상태.
    public struct FunctionalCartState : INetworkSerializable, System.IEquatable<FunctionalCartState>
    {
        /// <summary>
        /// A single layout serves all kinds; Output holds converter stock or a finished bomb, and
        /// StartedAt times roasting, conversion or charging.
        /// </summary>
        public byte Kind;
        public ChickenStage Chicken;
        public int Input;
        public int Output;
        public ResourceType InputType;
        public double StartedAt;
        public bool Processing;
        public bool Upgraded;
        public ulong UserId;
        public int OutputItem;
        public uint StopUses;
        public double StopReadyAt;
        public double StopEndsAt;
        public ulong StopEventId;

        /// <summary>
        /// Roast stage is recomputed from StartedAt rather than accumulated, so a late tick still
        /// lands on the right stage; the return value reports any change.
        /// </summary>
        public bool Tick(double now, double cookSeconds, double burnGrace, double convertSeconds, int capacity)
        {
            FunctionalCartState before = this;
            if (Kind == (byte)CartKind.Rotisserie && Chicken != ChickenStage.Empty)
            {
                // Raw until cook time has passed, Golden until cook time plus grace, then Burnt.
                Chicken = now >= StartedAt + cookSeconds + burnGrace
                    ? ChickenStage.Burnt : now >= StartedAt + cookSeconds ? ChickenStage.Golden : ChickenStage.Raw;
            }
            if (Kind == (byte)CartKind.Converter) AdvanceConverter(now, convertSeconds, capacity);
            return !Equals(before);
        }

        private void AdvanceConverter(double now, double convertSeconds, int capacity)
        {
            // Finishes the current item if it is due and space allows, then starts the next one at
            // the completion time; for example, with convert 5, Input 2, start 0 and now 12,
            // Output becomes 2 and the last item starts at 10.
            while (true)
            {
                double? completedAt = null;
                if (Processing)
                {
                    double completion = StartedAt + convertSeconds;
                    // A due item stays Processing with its old StartedAt while the output is at
                    // capacity.
                    if (now < completion || Output >= capacity) break;
                    Output++;
                    Processing = false;
                    completedAt = completion;
                }
                if (Input <= 0 || Output >= capacity) break;
                Input--;
                Processing = true;
                StartedAt = completedAt ?? now;
            }
        }

        public bool AdvanceDestruction(double now, bool active, double chargeSeconds)
        {
            // Charging pauses while a bomb waits or the stage is inactive, but StartedAt is kept,
            // so elapsed time is measured from it including any inactive stretch.
            if (!active || Output > 0) return false;
            if (!Processing)
            {
                Processing = true;
                StartedAt = now;
            }
            if (now < StartedAt + chargeSeconds) return false;
            Output = 1;
            Processing = false;
            StartedAt = 0;
            return true;
        }

        public bool TakeBomb(double now)
        {
            // Returns false when no bomb is waiting.
            if (Output <= 0) return false;
            Output = 0;
            Processing = true;
            StartedAt = now;
            return true;
        }

        // 처리 중인 한 개도 재고로 센다. 단일 타입 불변식을 유지한다.
        public int ConverterStock => Input + Output + (Processing ? 1 : 0);
        /// <summary>
        /// Stone becomes Sand. Every other input type, which Accepts limits to Sand, becomes Stone.
        /// </summary>
        public ResourceType OutputType => InputType == ResourceType.Stone ? ResourceType.Sand : ResourceType.Stone;
        /// <summary>
        /// Only stone or sand are accepted, queued Input is limited by capacity, and a non-empty
        /// converter takes only its current type.
        /// </summary>
        public bool Accepts(ResourceType type, int capacity) =>
            (type == ResourceType.Stone || type == ResourceType.Sand) && Input < capacity &&
            (ConverterStock == 0 || InputType == type);

        public void ResumeAfterTake(double now, double convertSeconds)
        {
            // When the item in progress was already due but blocked, it is re-timed to complete
            // exactly now.
            if (Processing && now >= StartedAt + convertSeconds) StartedAt = now - convertSeconds;
        }

        public void NetworkSerialize<T>(BufferSerializer<T> s) where T : IReaderWriter
        {
            // Both sides read and write in this order; a new field must be added here as well as
            // in Equals and GetHashCode.
            s.SerializeValue(ref Kind);
            s.SerializeValue(ref Chicken);
            s.SerializeValue(ref Input);
            s.SerializeValue(ref Output);
            s.SerializeValue(ref InputType);
            s.SerializeValue(ref StartedAt);
            s.SerializeValue(ref Processing);
            s.SerializeValue(ref Upgraded);
            s.SerializeValue(ref UserId);
            s.SerializeValue(ref OutputItem);
            s.SerializeValue(ref StopUses);
            s.SerializeValue(ref StopReadyAt);
            s.SerializeValue(ref StopEndsAt);
            s.SerializeValue(ref StopEventId);
        }

        public bool Equals(FunctionalCartState o) =>
            Kind == o.Kind && Chicken == o.Chicken && Input == o.Input && Output == o.Output &&
            InputType == o.InputType &&
            StartedAt == o.StartedAt && Processing == o.Processing && Upgraded == o.Upgraded &&
            UserId == o.UserId && OutputItem == o.OutputItem && StopUses == o.StopUses &&
            StopReadyAt == o.StopReadyAt && StopEndsAt == o.StopEndsAt && StopEventId == o.StopEventId;
        public override bool Equals(object o) => o is FunctionalCartState state && Equals(state);
        /// <summary>
        /// The hash is nested because HashCode.Combine takes at most eight values.
        /// </summary>
        public override int GetHashCode() => System.HashCode.Combine(
            System.HashCode.Combine(Kind, Chicken, Input, Output, InputType, StartedAt, Processing, Upgraded),
            UserId, OutputItem, StopUses, StopReadyAt, StopEndsAt, StopEventId);
    }
}
