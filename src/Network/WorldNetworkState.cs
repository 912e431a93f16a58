/*
 * Keeps the session's shared world state on the network object: road cells, bridge cells, resource
 * gather counts, and which chests are opened or still opening. Clients call the public Request
 * methods, which turn the arguments into primitives and send one of two server RPCs depending on
 * the QA launch flag. On the server, each request is checked and, if it passes, it changes the
 * scene managers and writes the result into the NetworkLists. On every peer, list change callbacks
 * raise the change events and apply the replicated counts and chest states to the scene objects.
 * These objects are looked up by id through caches that scene scans rebuild and that chunk
 * indexing keeps current.
 */
using System;
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.QA.Runtime;
using CallaDex.Resource;
using CallaDex.Stage;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>세션 공유 세계 상태. 도로 타일을 복제하고 배정받은 플레이어의 요청을 서버에서 검증한다.</summary>
    [RequireComponent(typeof(NetworkObject))]
    public sealed partial class WorldNetworkState : NetworkBehaviour, IWorldNetworkState
    {
        /// <summary>
        /// Set when the object spawns and cleared on despawn only if it still points at this
        /// object, so a newer spawned instance is not wiped.
        /// </summary>
        public static WorldNetworkState Instance { get; private set; }

        /// <summary>
        /// Only the server writes to the replicated lists; every Publish and Remove method returns
        /// early unless IsServer and IsSpawned are both true.
        /// </summary>
        private NetworkList<RoadCellEntry> roadCells;
        private NetworkList<BridgeCellEntry> bridgeCells;
        private NetworkList<ResourceNodeEntry> resourceNodes;
        // 같은 플레이어의 요청이 도착 순서와 갈라져도 한 번만 처리한다.
        private uint tributeRequestId;
        private NetworkList<int> openedChests;
        private NetworkList<ChestOpeningEntry> openingChests;
        /// <summary>
        /// Maps each sender client id to the highest tribute request id the server has accepted
        /// from it. A missing key reads as 0.
        /// </summary>
        private readonly Dictionary<ulong, uint> tributeRequests = new Dictionary<ulong, uint>();
        public event Action OnRoadCellsChanged;
        public event Action OnBridgeCellsChanged;
        public event Action OnResourceNodesChanged;

        /// <summary>
        /// The NetworkLists are created here so they exist before the object spawns and the network
        /// layer starts synchronising them.
        /// </summary>
        private void Awake()
        {
            roadCells = new NetworkList<RoadCellEntry>();
            bridgeCells = new NetworkList<BridgeCellEntry>();
            resourceNodes = new NetworkList<ResourceNodeEntry>();
            openedChests = new NetworkList<int>();
            openingChests = new NetworkList<ChestOpeningEntry>();
        }

        /// <summary>
        /// Handlers are attached before any state is applied, so a list change that arrives later
        /// is not missed.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            Instance = this;
            roadCells.OnListChanged += HandleRoadChanged;
            bridgeCells.OnListChanged += HandleBridgeChanged;
            resourceNodes.OnListChanged += HandleResourceChanged;
            openedChests.OnListChanged += HandleOpenedChestsChanged;
            openingChests.OnListChanged += HandleOpeningChestsChanged;
            // Applies chest state from lists that may already hold synced values at spawn.
            // ApplyChestState does nothing on the server, because force is false here.
            foreach (var chest in ChestsById().Values) ApplyChestState(chest);
            OnRoadCellsChanged?.Invoke();
            OnBridgeCellsChanged?.Invoke();
            OnResourceNodesChanged?.Invoke();
            // This loop has no server check, so on the host as well every chest in openedChests is
            // marked opened.
            for (var i = 0; i < openedChests.Count; i++) ChestById(openedChests[i])?.MarkOpenedByNetwork();
        }

        public override void OnNetworkDespawn()
        {
            roadCells.OnListChanged -= HandleRoadChanged;
            bridgeCells.OnListChanged -= HandleBridgeChanged;
            resourceNodes.OnListChanged -= HandleResourceChanged;
            openedChests.OnListChanged -= HandleOpenedChestsChanged;
            openingChests.OnListChanged -= HandleOpeningChestsChanged;
            if (Instance == this) Instance = null;
        }

        /// <summary>
        /// The counts read 0 while the lists are null, before Awake has run. The indexers that
        /// follow have no such guard.
        /// </summary>
        public int RoadCount => roadCells == null ? 0 : roadCells.Count;
        public RoadCellEntry GetRoadCell(int index) => roadCells[index];
        public int BridgeCount => bridgeCells == null ? 0 : bridgeCells.Count;
        public BridgeCellEntry GetBridgeCell(int index) => bridgeCells[index];
        public int ResourceNodeCount => resourceNodes == null ? 0 : resourceNodes.Count;
        public ResourceNodeEntry GetResourceNode(int index) => resourceNodes[index];

        /// <summary>
        /// Flattens the placement and its joint fix into ints and bytes so they can cross the RPC
        /// boundary. When the joint is not required, its cell and piece are still sent but the
        /// server ignores them.
        /// </summary>
        public void RequestPlaceRoad(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint)
        {
            RequestPlaceRoadRequest(cell.x, cell.y,
                (byte)piece.Shape, (byte)piece.RotationSteps,
                joint.IsRequired, joint.Cell.x, joint.Cell.y,
                (byte)joint.Piece.Shape, (byte)joint.Piece.RotationSteps);
        }

        public void RequestRemoveRoad(Vector2Int cell) => RequestRemoveRoadRequest(cell.x, cell.y);
        public void RequestBuildBridge(Vector2Int cell) => RequestBuildBridgeRequest(cell.x, cell.y);
        public void RequestGather(ResourceNode node) => RequestGatherRequest(NodeIdOf(node));
        public void RequestPickupItem(ulong itemId) => RequestPickupItemRequest(itemId);
        public void RequestDropItem(Vector3 direction) { }
        public void RequestOpenChest(int chestId)
        {
            // The run and attempt ids come from the local session context. The server admits the
            // request only if its ledger accepts that pair.
            var context = AdvanceLink.Session.Context;
            RequestOpenChestRequest(chestId, context.RunId, context.AttemptId);
        }
        public void RequestDonateTribute()
        {
            var context = AdvanceLink.Session.Context;
            // The counter is pre-incremented, so the first request carries id 1. This matters
            // because the server rejects id 0.
            RequestDonateTributeRequest(context.RunId, context.AttemptId, ++tributeRequestId);
        }

        /// <summary>
        /// Chooses the RPC path. Under a QA launch, the request carries the current epoch from
        /// QaGameplayGate and goes through the QA RPC; otherwise it goes through the plain RPC.
        /// Every other request type follows the same pattern.
        /// </summary>
        public void RequestPlaceRoadRequest(int x, int y,
            byte shape, byte rotation,
            bool jointRequired, int jointX, int jointY, byte jointShape, byte jointRotation,
            RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestPlaceRoadQaRpc(QaGameplayGate.Epoch(NetworkManager), x, y, shape, rotation,
                    jointRequired, jointX, jointY, jointShape, jointRotation, rpcParams);
                return;
            }
            RequestPlaceRoadRpc(x, y, shape, rotation, jointRequired, jointX, jointY,
                jointShape, jointRotation, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestPlaceRoadRpc(int x, int y,
            byte shape, byte rotation,
            bool jointRequired, int jointX, int jointY, byte jointShape, byte jointRotation,
            RpcParams rpcParams = default)
        {
            // The plain RPC drops requests while the QA flag is set, so under QA only the
            // epoch-checked path can change state.
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestPlaceRoad(x, y, shape, rotation,
                jointRequired, jointX, jointY, jointShape, jointRotation, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestPlaceRoadQaRpc(ulong qaEpoch, int x, int y,
            byte shape, byte rotation,
            bool jointRequired, int jointX, int jointY, byte jointShape, byte jointRotation,
            RpcParams rpcParams = default)
        {
            // QaGameplayGate.Accept receives the epoch sent by the client and a flag that is true
            // when the sender is the server's own local client. The request is dropped unless
            // Accept returns true.
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
                return;
            ApplyRequestPlaceRoad(x, y, shape, rotation, jointRequired, jointX, jointY,
                jointShape, jointRotation, rpcParams);
        }

        /// <summary>
        /// Checks, in order: whether the requester uses a slot, whether the cell can take a tile,
        /// reach, carried tile, joint replaceability and validator verdict. Only then does it
        /// change tiles, so a rejection at any check leaves the road untouched.
        /// </summary>
        private void ApplyRequestPlaceRoad(int x, int y,
            byte shape, byte rotation,
            bool jointRequired, int jointX, int jointY, byte jointShape, byte jointRotation,
            RpcParams rpcParams = default)
        {
            if (RequesterUsesSlot(rpcParams.Receive.SenderClientId)) return;
            var cell = new Vector2Int(x, y);
            var piece = new RoadTilePiece((RoadTileShape)shape, rotation);
            var manager = ResolveRoadManager();
            // The manager is found lazily in the scene. Without one the request is dropped
            // silently. A missing validator, by contrast, is logged.
            if (manager == null || !manager.CanInstallTile(cell)) return;
            if (!IsWithinReach(rpcParams.Receive.SenderClientId, cell)) return;

            // 요청자의 것만 쓴다. 부족하면 어떤 슬롯으로도 대신 내지 않는다.
            var carry = RequesterComponent<PlayerRoadTileCarry>(rpcParams.Receive.SenderClientId);
            // The tile must come from the requester's own PlayerRoadTileCarry. No other player's
            // carry is ever used.
            if (carry == null || !carry.HasRoadTile) return;

            var jointCell = new Vector2Int(jointX, jointY);
            var jointPiece = new RoadTilePiece((RoadTileShape)jointShape, jointRotation);
            var joint = jointRequired ? new RoadJointFix(jointCell, jointPiece) : RoadJointFix.None;
            // The joint cell is checked as replaceable before the validator runs, so a joint that
            // cannot be replaced stops the request early.
            if (joint.IsRequired && !manager.CanReplaceTile(jointCell)) return;

            var validator = ResolveRoadValidator();
            if (validator == null)
            {
                Debug.LogWarning(
                    "WorldNetworkState: RoadPlacementValidator 를 찾지 못해 도로 설치 요청을 버린다.", this);
                return;
            }
            // Any block reason other than None rejects the placement. The validator sees the joint
            // too, so it judges the road as it would look after the replacement.
            if (validator.EvaluateCell(cell, piece, joint) != RoadPlacementBlockReason.None) return;

            // The joint is replaced before the new tile is installed. If the replacement fails,
            // nothing has changed yet.
            if (joint.IsRequired && !manager.TryReplaceTile(jointCell, jointPiece)) return;
            // If the install fails after the joint was replaced, the joint change stays in the
            // scene and is still published, but no tile is consumed.
            if (!manager.TryInstallTile(cell, piece))
            {
                // 이음 칸은 새로 그린 모양으로 남겨 둔다.
                if (jointRequired) PublishRoadCell(jointCell, jointPiece, manager.HasProcessionPassed(jointCell));
                return;
            }
            // The joint cell is published before the new cell. Each entry also carries whether the
            // procession has passed that cell.
            if (jointRequired) PublishRoadCell(jointCell, jointPiece, manager.HasProcessionPassed(jointCell));

            PublishRoadCell(cell, piece, manager.HasProcessionPassed(cell));

            // A goal turn is applied straight to the manager and is not published here.
            var goalTurn = validator.GoalTurn(cell, piece, joint);
            if (goalTurn.IsRequired) manager.TryReplaceTile(goalTurn.Cell, goalTurn.Piece);

            // The tile is consumed only after the install succeeds, so a failed install never
            // costs the requester a tile.
            carry.TryConsumeRoadTile();
            RunStatsTracker.Instance?.RecordRoadPlaced(rpcParams.Receive.SenderClientId);
        }

        public void RequestRemoveRoadRequest(int x, int y, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestRemoveRoadQaRpc(QaGameplayGate.Epoch(NetworkManager), x, y, rpcParams);
                return;
            }
            RequestRemoveRoadRpc(x, y, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestRemoveRoadRpc(int x, int y, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestRemoveRoad(x, y, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestRemoveRoadQaRpc(ulong qaEpoch, int x, int y, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
                return;
            ApplyRequestRemoveRoad(x, y, rpcParams);
        }

        /// <summary>
        /// Removing a road gives the removed tile back to the requester. The same slot check and
        /// reach check as placement apply.
        /// </summary>
        private void ApplyRequestRemoveRoad(int x, int y, RpcParams rpcParams = default)
        {
            if (RequesterUsesSlot(rpcParams.Receive.SenderClientId)) return;
            var cell = new Vector2Int(x, y);
            var manager = ResolveRoadManager();
            if (manager == null || !manager.CanRemoveTile(cell)) return;
            if (!IsWithinReach(rpcParams.Receive.SenderClientId, cell)) return;

            var carry = RequesterComponent<PlayerRoadTileCarry>(rpcParams.Receive.SenderClientId);
            // A full carry is rejected up front, so there is always room to take the removed tile.
            if (carry == null || carry.IsFull) return;
            // 자리를 먼저 잡고 타일을 걷는다. 자리가 없으면 도로는 그대로다.
            if (!carry.TryReceiveRoadTile()) return;
            // If the manager refuses the removal, the tile just received is consumed again. This
            // keeps the carry count as it was before the request.
            if (!manager.TryRemoveTile(cell, out _))
            {
                carry.TryConsumeRoadTile();
                return;
            }

            // The replicated entry is removed only after the scene tile has been removed.
            RemoveRoadCell(cell);
        }

        public void RequestBuildBridgeRequest(int x, int y, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestBuildBridgeQaRpc(QaGameplayGate.Epoch(NetworkManager), x, y, rpcParams);
                return;
            }
            RequestBuildBridgeRpc(x, y, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestBuildBridgeRpc(int x, int y, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestBuildBridge(x, y, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestBuildBridgeQaRpc(ulong qaEpoch, int x, int y, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
                return;
            ApplyRequestBuildBridge(x, y, rpcParams);
        }

        /// <summary>
        /// Building a bridge costs the requester BridgeWoodCost wood, which is 2, taken only from
        /// that player's own session resources.
        /// </summary>
        private void ApplyRequestBuildBridge(int x, int y, RpcParams rpcParams = default)
        {
            if (RequesterUsesSlot(rpcParams.Receive.SenderClientId)) return;
            var cell = new Vector2Int(x, y);
            var bridges = ResolveBridgeManager();
            if (bridges == null) return;
            if (!IsWithinReach(rpcParams.Receive.SenderClientId, cell)) return;

            // 발판을 짓는 데 필요한 나무는 짓는 이가 직접 가진 것만 쓴다.
            var sessions = PlayerSessionManager.Resolve();
            var info = sessions != null ? sessions.FindByClientId(rpcParams.Receive.SenderClientId) : null;
            // The wood is only checked here, not taken, so a build refused by the bridge manager
            // costs nothing.
            if (info == null || !CarryRules.CanConsume(info, ResourceType.Wood, BridgeWoodCost)) return;

            if (!bridges.TryBuild(cell)) return;
            // Wood is taken after the build succeeds, and the return value of this call is not
            // checked.
            sessions.TryConsumeResource(info.PlayerId, ResourceType.Wood, BridgeWoodCost);
            PublishBridgeCell(cell);
        }

        public void RequestGatherRequest(int nodeId, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestGatherQaRpc(QaGameplayGate.Epoch(NetworkManager), nodeId, rpcParams);
                return;
            }
            RequestGatherRpc(nodeId, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestGatherRpc(int nodeId, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestGather(nodeId, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestGatherQaRpc(ulong qaEpoch, int nodeId, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
                return;
            ApplyRequestGather(nodeId, rpcParams);
        }

        /// <summary>
        /// A gather is refused when the requester uses a slot, has been executed, is carrying a
        /// corpse, or is stunned by the current authority's movement buffs.
        /// </summary>
        private void ApplyRequestGather(int nodeId, RpcParams rpcParams = default)
        {
            if (RequesterUsesSlot(rpcParams.Receive.SenderClientId)) return;

            var execution = RequesterComponent<PlayerExecutionState>(rpcParams.Receive.SenderClientId);
            var corpseCarrier = RequesterComponent<PlayerCorpseCarrier>(rpcParams.Receive.SenderClientId);
            if (execution != null && execution.IsExecuted) return;
            if (corpseCarrier != null && corpseCarrier.IsCarrying) return;
            if (AdvanceLink.Current.Authority?.MovementBuffs
                    .HasStun(CombatantKind.Player, AdvancePlayerId.FromNgo(rpcParams.Receive.SenderClientId)) == true)
                return;

            // A node that is missing, already depleted or out of reach stops the request before
            // any count changes.
            var node = NodeById(nodeId);
            if (node == null || node.IsDepleted) return;
            if (!IsWithinReachOf(rpcParams.Receive.SenderClientId, node.transform.position)) return;
            // 맨손이면 캐지 않는다.
            var gatherer = RequesterComponent<ResourceGatherer>(rpcParams.Receive.SenderClientId);
            var tool = gatherer != null ? gatherer.HeldTool : ToolType.None;
            if (tool == ToolType.None || !node.MatchesTool(tool)) return;

            var id = AdvancePlayerId.FromNgo(rpcParams.Receive.SenderClientId);
            // InstantHarvest.Roll receives the player, the node, the tool and the count this
            // gather would reach. It returns the number of extra gathers to add.
            var extra = CallaDex.Resource.InstantHarvest.Roll(id, node, tool, node.GatheredCount + 1);
            // The count advances by one plus the extra. For example, a count of 4 with an extra of
            // 2 becomes 7, and 7 is then both published and used for the yield.
            node.ApplyReplicatedGatherCount(node.GatheredCount + 1 + extra);
            PublishResourceNode(nodeId, node.GatheredCount);

            var definition = node.Definition;
            if (definition == null) return;
            // The yield is read for the count just reached. The extra gathers are announced even
            // when this yield turns out to be zero.
            var yield = definition.GetYieldForCompletedGather(node.GatheredCount);
            if (extra > 0) CallaDex.Resource.InstantHarvest.Announce(id, node, extra, yield);
            // A yield of zero or less grants no item and records no stats, though the count change
            // has already been published.
            if (yield <= 0) return;

            // The yield goes to the ItemSpawner on the requester's player object. Without one, no
            // item is given, but the gather is still recorded in the run stats.
            var gatherSpawner = RequesterComponent<ItemSpawner>(rpcParams.Receive.SenderClientId);
            if (gatherSpawner != null)
            {
                var gathered = new GatherYield(definition.ResourceType, yield,
                    node.transform.position, gatherSpawner.gameObject);
                gatherSpawner.ReceiveYield(gathered);
            }

            RunStatsTracker.Instance?.RecordGather(rpcParams.Receive.SenderClientId,
                definition.ResourceType, yield);
        }

        public void RequestPickupItemRequest(ulong itemNetworkObjectId, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestPickupItemQaRpc(QaGameplayGate.Epoch(NetworkManager), itemNetworkObjectId, rpcParams);
                return;
            }
            RequestPickupItemRpc(itemNetworkObjectId, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestPickupItemRpc(ulong itemNetworkObjectId, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestPickupItem(itemNetworkObjectId, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestPickupItemQaRpc(ulong qaEpoch, ulong itemNetworkObjectId, RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
                return;
            ApplyRequestPickupItem(itemNetworkObjectId, rpcParams);
        }

        /// <summary>
        /// The item is found by its network object id among the spawned objects. Unknown ids and
        /// objects without an ItemPickup are ignored.
        /// </summary>
        private void ApplyRequestPickupItem(ulong itemNetworkObjectId, RpcParams rpcParams = default)
        {
            if (!NetworkManager.SpawnManager.SpawnedObjects.TryGetValue(itemNetworkObjectId, out var itemNetworkObject)) return;
            var pickup = itemNetworkObject.GetComponent<ItemPickup>();
            var playerNetworkObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(rpcParams.Receive.SenderClientId);
            if (pickup == null || playerNetworkObject == null) return;
            // The pickup passes if the item is interactable, or if this player can catch it while
            // it is not.
            if (!pickup.IsInteractable && !pickup.CanCatch(playerNetworkObject.gameObject)) return;
            if (!IsWithinReachOf(rpcParams.Receive.SenderClientId, itemNetworkObject.transform.position)) return;
            pickup.Interact(playerNetworkObject.gameObject);
        }

        public void RequestDonateTributeRequest(uint runId, uint attemptId, uint requestId,
            RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestDonateTributeQaRpc(QaGameplayGate.Epoch(NetworkManager), runId, attemptId, requestId, rpcParams);
                return;
            }
            RequestDonateTributeRpc(runId, attemptId, requestId, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestDonateTributeRpc(uint runId, uint attemptId, uint requestId,
            RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestDonateTribute(runId, attemptId, requestId, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestDonateTributeQaRpc(ulong qaEpoch, uint runId, uint attemptId, uint requestId,
            RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
                return;
            ApplyRequestDonateTribute(runId, attemptId, requestId, rpcParams);
        }

        /// <summary>
        /// Admission goes through the authority's ledger first, so requests tagged with another run
        /// or attempt are dropped before anything else is checked.
        /// </summary>
        private void ApplyRequestDonateTribute(uint runId, uint attemptId, uint requestId,
            RpcParams rpcParams = default)
        {
            // 이 머신이 지금 보여 주는 전투의 것만 받는다.
            var ledger = AdvanceLink.Current.Authority?.Ledger;
            if (ledger == null || !AdvanceGate.ServerAccepts(
                    ledger.Admit(new AdvanceContext { RunId = runId, AttemptId = attemptId })))
                return;

            var requester = rpcParams.Receive.SenderClientId;
            // Request ids must rise strictly for each client. With a stored 3, a request carrying
            // 3 is dropped and one carrying 4 passes. A first request carrying 1 passes because
            // the missing entry reads as 0.
            tributeRequests.TryGetValue(requester, out var previous);
            if (requestId == 0 || requestId <= previous) return;
            // The id is stored before the donation point and reach checks, so a request refused
            // later still uses up its id and cannot be replayed.
            tributeRequests[requester] = requestId;

            var point = DonationPoint();
            if (point == null || !point.IsInteractable) return;
            var playerNetworkObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(
                rpcParams.Receive.SenderClientId);
            if (playerNetworkObject == null) return;
            // Reach is measured from the player to the donation point at the player's own height.
            if (!IsWithinReachOf(rpcParams.Receive.SenderClientId, point.transform.position)) return;
            point.Interact(playerNetworkObject.gameObject);
        }

        public void RequestOpenChestRequest(int chestId, uint runId, uint attemptId,
            RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa)
            {
                RequestOpenChestQaRpc(QaGameplayGate.Epoch(NetworkManager), chestId, runId, attemptId,
                    rpcParams);
                return;
            }
            RequestOpenChestRpc(chestId, runId, attemptId, rpcParams);
        }

        [Rpc(SendTo.Server)]
        public void RequestOpenChestRpc(int chestId, uint runId, uint attemptId, RpcParams rpcParams = default)
        {
            if (RuntimeLaunch.IsQa) return;
            ApplyRequestOpenChest(chestId, runId, attemptId, rpcParams);
        }

        [Rpc(SendTo.Server)]
        private void RequestOpenChestQaRpc(ulong qaEpoch, int chestId, uint runId, uint attemptId,
            RpcParams rpcParams = default)
        {
            if (!QaGameplayGate.Accept(NetworkManager, qaEpoch,
                    rpcParams.Receive.SenderClientId == NetworkManager.LocalClientId))
                return;
            ApplyRequestOpenChest(chestId, runId, attemptId, rpcParams);
        }

        /// <summary>
        /// Opening a chest passes the same ledger admission as the tribute, with the context built
        /// from the run and attempt ids in the request.
        /// </summary>
        private void ApplyRequestOpenChest(int chestId, uint runId, uint attemptId,
            RpcParams rpcParams = default)
        {
            // 이 머신이 지금 보여 주는 전투의 것만 받는다. 끝난 전투의 뒤늦은 요청은 버린다.
            var authority = AdvanceLink.Current.Authority;
            if (authority == null || !AdvanceGate.ServerAccepts(
                    authority.Ledger.Admit(new AdvanceContext { RunId = runId, AttemptId = attemptId })))
                return;

            // Chests are found through the id cache, which IndexChunk also fills, so chests
            // created in chunks can be found too.
            var chest = ChestById(chestId);
            if (chest == null) return;
            // 이미 열려 있으면 다시 열지 않는다. 대신 지급만 다시 보낸다.
            // 개방과 지급이 따로 도착하며 빠졌어도 마지막에 한 번 더 알리면 보강된다.
            if (chest.IsOpened)
            {
                authority.PublishChestPayout(chestId);
                return;
            }
            // A chest that is not yet opened also needs the requester's player object and must be
            // within reach before Interact runs.
            var playerNetworkObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(
                rpcParams.Receive.SenderClientId);
            if (playerNetworkObject == null) return;
            if (!IsWithinReachOf(rpcParams.Receive.SenderClientId, chest.transform.position)) return;
            chest.Interact(playerNetworkObject.gameObject);
        }

        private TributeDonationPoint donationPoint;

        /// <summary>
        /// Caches the first TributeDonationPoint found in the scene. If the cached one is
        /// destroyed, the scene is searched again on the next call.
        /// </summary>
        private TributeDonationPoint DonationPoint() =>
            donationPoint != null ? donationPoint : donationPoint = FindAnyObjectByType<TributeDonationPoint>();

        /// <summary>
        /// Adds a bridge cell only if no entry for that cell exists, so publishing the same cell
        /// twice leaves one entry.
        /// </summary>
        public void PublishBridgeCell(Vector2Int cell)
        {
            if (!IsServer || !IsSpawned) return;
            for (var i = 0; i < bridgeCells.Count; i++)
            {
                if (bridgeCells[i].Cell != cell) continue;
                return;
            }
            bridgeCells.Add(new BridgeCellEntry { X = cell.x, Y = cell.y });
        }

        /// <summary>
        /// Removes the first entry matching the cell. A cell with no entry is ignored.
        /// </summary>
        public void RemoveBridgeCell(Vector2Int cell)
        {
            if (!IsServer || !IsSpawned) return;
            for (var i = 0; i < bridgeCells.Count; i++)
            {
                if (bridgeCells[i].Cell != cell) continue;
                bridgeCells.RemoveAt(i);
                return;
            }
        }

        /// <summary>
        /// Upserts the cell: an existing entry is overwritten in place with the new shape, rotation
        /// and procession flag, otherwise a new entry is appended.
        /// </summary>
        public void PublishRoadCell(Vector2Int cell, RoadTilePiece piece, bool processionPassed)
        {
            if (!IsServer || !IsSpawned) return;
            var entry = new RoadCellEntry
            {
                X = cell.x,
                Y = cell.y,
                Shape = (byte)piece.Shape,
                Rotation = (byte)piece.RotationSteps,
                ProcessionPassed = processionPassed
            };
            for (var i = 0; i < roadCells.Count; i++)
            {
                if (roadCells[i].Cell != cell) continue;
                roadCells[i] = entry;
                return;
            }
            roadCells.Add(entry);
        }

        public void RemoveRoadCell(Vector2Int cell)
        {
            if (!IsServer || !IsSpawned) return;
            for (var i = 0; i < roadCells.Count; i++)
            {
                if (roadCells[i].Cell != cell) continue;
                roadCells.RemoveAt(i);
                return;
            }
        }

        /// <summary>
        /// Only flips an existing entry from not passed to passed. A cell with no entry, or one
        /// already marked, leaves the list unchanged and raises no change event.
        /// </summary>
        public void PublishProcessionPassed(Vector2Int cell)
        {
            if (!IsServer || !IsSpawned) return;
            for (var i = 0; i < roadCells.Count; i++)
            {
                var entry = roadCells[i];
                if (entry.Cell != cell || entry.ProcessionPassed) continue;
                entry.ProcessionPassed = true;
                roadCells[i] = entry;
                return;
            }
        }

        /// <summary>
        /// Node id 0 is never published, since nodes without a baked id cannot be matched on other
        /// peers. An existing entry for the node is overwritten with the new count.
        /// </summary>
        public void PublishResourceNode(int nodeId, int gatheredCount)
        {
            if (!IsServer || !IsSpawned || nodeId == 0) return;
            var entry = new ResourceNodeEntry { NodeId = nodeId, GatheredCount = gatheredCount };
            for (var i = 0; i < resourceNodes.Count; i++)
            {
                if (resourceNodes[i].NodeId != nodeId) continue;
                resourceNodes[i] = entry;
                return;
            }
            resourceNodes.Add(entry);
        }

        /// <summary>
        /// Adds the chest once, and then removes any opening entry for it, so a chest is not listed
        /// as both opening and opened.
        /// </summary>
        public void PublishOpenedChest(int chestId)
        {
            if (!IsServer || !IsSpawned || chestId == 0) return;
            for (var i = 0; i < openedChests.Count; i++)
                if (openedChests[i] == chestId) return;
            openedChests.Add(chestId);
            CancelOpeningChest(chestId);
        }

        /// <summary>새 도전에서 길·다리를 지운다. 세계 물건은 씬에서 새로 여는데,
        /// 길·다리·채집 횟수는 세션에 남으니 여기서 비운다.</summary>
        public void ClearForNewAttempt()
        {
            // Clears every replicated list, including the chest lists. Scene objects themselves
            // are reset separately by ResetSceneWorldObjects.
            if (!IsServer || !IsSpawned) return;
            roadCells.Clear();
            bridgeCells.Clear();
            resourceNodes.Clear();
            openingChests.Clear();
            openedChests.Clear();
        }

        /// <summary>
        /// Converts the cell to a world point at the player's own height, so only horizontal
        /// distance counts against ReachSquared.
        /// </summary>
        private bool IsWithinReach(ulong clientId, Vector2Int cell)
        {
            var playerNetworkObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(clientId);
            if (playerNetworkObject == null) return false;
            var target = RoadGrid.CellToWorld(cell, playerNetworkObject.transform.position.y);
            return (playerNetworkObject.transform.position - target).sqrMagnitude <= ReachSquared;
        }

        /// <summary>
        /// True when SlotOccupancy reports the requester's player object as in use. The callers
        /// then drop the request. A missing player object gives false.
        /// </summary>
        private bool RequesterUsesSlot(ulong clientId)
        {
            var playerNetworkObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(clientId);
            return playerNetworkObject != null && SlotOccupancy.IsUsing(playerNetworkObject.gameObject);
        }

        /// <summary>
        /// The target is dropped to the player's height before the distance is measured. A chest
        /// two units above the player therefore counts only by its horizontal offset.
        /// </summary>
        private bool IsWithinReachOf(ulong clientId, Vector3 worldPoint)
        {
            var playerNetworkObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(clientId);
            if (playerNetworkObject == null) return false;
            var from = playerNetworkObject.transform.position;
            var to = worldPoint;
            to.y = from.y;
            return (from - to).sqrMagnitude <= ReachSquared;
        }

        /// <summary>
        /// Squared reach of 64. A horizontal offset of (6, 5) gives 61 and is in reach; an offset
        /// of (6, 7) gives 85 and is refused.
        /// </summary>
        private const float ReachSquared = 8f * 8f;
        private const int BridgeWoodCost = 2;

        /// <summary>
        /// Returns null when the client has no spawned player object, or when that object lacks the
        /// component.
        /// </summary>
        private TComponent RequesterComponent<TComponent>(ulong clientId) where TComponent : Component
        {
            var networkObject = NetworkManager.SpawnManager.GetPlayerNetworkObject(clientId);
            return networkObject != null ? networkObject.GetComponent<TComponent>() : null;
        }

        // --- 씬 객체 지연 해석(캐시) — 도로·채집·개방 요청의 검증에서 공통 ---
        private RoadManager roadManager;
        private RoadInstaller roadInstaller;
        private RoadPlacementValidator roadValidator;
        private BridgeManager bridgeManager;

        /// <summary>
        /// Each resolver keeps the first instance found and searches the scene again only after
        /// that instance has been destroyed.
        /// </summary>
        private RoadManager ResolveRoadManager() =>
            roadManager != null ? roadManager : roadManager = FindAnyObjectByType<RoadManager>();

        private RoadInstaller ResolveRoadInstaller() =>
            roadInstaller != null ? roadInstaller : roadInstaller = FindAnyObjectByType<RoadInstaller>();

        private RoadPlacementValidator ResolveRoadValidator() =>
            roadValidator != null ? roadValidator : roadValidator = FindAnyObjectByType<RoadPlacementValidator>();

        private BridgeManager ResolveBridgeManager() =>
            bridgeManager != null ? bridgeManager : bridgeManager = FindAnyObjectByType<BridgeManager>();

        // 열 때마다 씬을 훑으면 플레이어가 많을 때 GC 가 쌓인다. 캐시하며 삭제된 노드만 다시 확인한다.
        private Dictionary<int, ResourceNode> nodesById;
        private bool warnedMissingNodeIds;

        /// <summary>
        /// Only the first value in the cache is tested. If it has been destroyed, the cache is
        /// rebuilt with a full scene scan; otherwise the cache is returned as it is.
        /// </summary>
        private Dictionary<int, ResourceNode> NodesById()
        {
            // An empty cache never enters the loop, so it is rebuilt on every call.
            if (nodesById != null)
                foreach (var element in nodesById.Values)
                {
                    if (element == null) break;  // 지워진 노드가 있을 수 있으니 다시 모은다.
                    return nodesById;
                }

            // The scan finds only loaded objects, so nodes in unloaded chunks come back later
            // through IndexChunk. When two nodes share an id, the one found later replaces the
            // earlier one.
            nodesById = new Dictionary<int, ResourceNode>();
            var missing = 0;
            foreach (var node in FindObjectsByType<ResourceNode>(FindObjectsSortMode.None))
            {
                if (node.NodeId == 0) { missing++; continue; }  // 씬에 굽지 않은 노드는 복제되지 않는다.
                nodesById[node.NodeId] = node;
            }

            // The warning is shown at most once per instance, however many rebuilds find unbaked
            // nodes.
            if (missing > 0 && !warnedMissingNodeIds)
            {
                warnedMissingNodeIds = true;
                Debug.LogWarning(
                    $"{nameof(WorldNetworkState)}: 자원 노드 {missing}개에 복제 ID 가 없어 동기화에서 빠진다. " +
                    "메뉴 'CallaDex/자원 노드 ID 굽기' 를 실행하고 씬을 저장할 것.", this);
            }
            return nodesById;
        }

        /// <summary>
        /// Null maps to 0, which NodeById and PublishResourceNode both treat as no node.
        /// </summary>
        public int NodeIdOf(ResourceNode node) => node != null ? node.NodeId : 0;

        /// <summary>
        /// Id 0 returns null without touching the cache. Entries whose objects have been destroyed
        /// also come back as null.
        /// </summary>
        public ResourceNode NodeById(int id)
        {
            return id != 0 && NodesById().TryGetValue(id, out var node) && node != null ? node : null;
        }

        // 청크가 로드되기 전에 복제된 상태도 따라갈 수 있도록 상자도 번호로 찾는다.
        private Dictionary<int, LootChest> chestsById;

        /// <summary>
        /// Follows the same first-entry staleness check and rebuild as NodesById. Chests are keyed
        /// by ChestId with no check for 0, and a later duplicate id overwrites an earlier one.
        /// </summary>
        private Dictionary<int, LootChest> ChestsById()
        {
            if (chestsById != null)
                foreach (var element in chestsById.Values)
                {
                    if (element == null) break;
                    return chestsById;
                }

            chestsById = new Dictionary<int, LootChest>();
            foreach (var chest in FindObjectsByType<LootChest>(FindObjectsSortMode.None))
                chestsById[chest.ChestId] = chest;
            return chestsById;
        }

        private LootChest ChestById(int id)
        {
            return ChestsById().TryGetValue(id, out var chest) && chest != null ? chest : null;
        }

        /// <summary>새로 만들어진 세계 묶음의 번호를 기록한다. 직접 놓인 물건을 번호로 찾을 수 있게 하고,
        /// 이미 도착한 복제값으로 채집 횟수와 상자 상태를 되살린다.</summary>
        public void IndexChunk(GameObject root)
        {
            // Indexing goes into the live caches, so a node or chest in the chunk replaces any
            // entry with the same id.
            var nodes = NodesById();
            foreach (var node in root.GetComponentsInChildren<ResourceNode>(true))
            {
                if (node.NodeId == 0) continue;
                nodes[node.NodeId] = node;
                // A count that was replicated before the chunk existed is restored here. Without
                // this step, the node would show its fresh state until the next list change.
                if (resourceNodes != null)
                    foreach (var entry in resourceNodes)
                        if (entry.NodeId == node.NodeId)
                        {
                            node.RestoreReplicatedGatherCount(entry.GatheredCount);
                            break;
                        }
            }

            var chests = ChestsById();
            foreach (var chest in root.GetComponentsInChildren<LootChest>(true))
            {
                chests[chest.ChestId] = chest;
                // force makes this apply on the server too, so a chest created in a chunk picks up
                // opened or opening state that was already recorded.
                ApplyChestState(chest, force: true);
            }
        }

        /// <summary>떠난 세계 묶음의 번호 기록을 지운다. 남겨 두면 다음 여행길의 물건에
        /// 값이 같은 다른 물건의 사본을 묶어 이전 상태를 다시 보여 준다.</summary>
        public void ForgetChunk(GameObject root)
        {
            // Only the server removes the chunk's ids from the replicated lists. Clients prune
            // just their local caches below.
            if (IsServer && IsSpawned)
            {
                var nodeIds = new HashSet<int>();
                foreach (var node in root.GetComponentsInChildren<ResourceNode>(true))
                    nodeIds.Add(node.NodeId);
                var chestIds = new HashSet<int>();
                foreach (var chest in root.GetComponentsInChildren<LootChest>(true))
                    chestIds.Add(chest.ChestId);

                // Iterating backwards keeps RemoveAt from shifting entries that have not yet been
                // visited.
                for (var i = resourceNodes.Count - 1; i >= 0; i--)
                    if (nodeIds.Contains(resourceNodes[i].NodeId)) resourceNodes.RemoveAt(i);
                for (var i = openingChests.Count - 1; i >= 0; i--)
                    if (chestIds.Contains(openingChests[i].ChestId)) openingChests.RemoveAt(i);
                // 열린 상자의 기록도 지운다 — 붙잡아 두면 회차가 거듭할 때마다 쌓이기만 한다.
                for (var i = openedChests.Count - 1; i >= 0; i--)
                    if (chestIds.Contains(openedChests[i])) openedChests.RemoveAt(i);
            }

            // A cache entry is removed only if it still points at this exact object. An object
            // with the same id, indexed later from another chunk, keeps its entry.
            if (nodesById != null)
                foreach (var node in root.GetComponentsInChildren<ResourceNode>(true))
                    if (nodesById.TryGetValue(node.NodeId, out var found) && found == node)
                        nodesById.Remove(node.NodeId);
            if (chestsById != null)
                foreach (var chest in root.GetComponentsInChildren<LootChest>(true))
                    if (chestsById.TryGetValue(chest.ChestId, out var found) && found == chest)
                        chestsById.Remove(chest.ChestId);
        }

        /// <summary>
        /// Only clients apply replicated counts. On the server, the gather path has already set the
        /// count on the node.
        /// </summary>
        private void ApplyResourceEntry(ResourceNodeEntry entry)
        {
            if (IsServer) return;
            var node = NodeById(entry.NodeId);
            if (node == null) return;
            node.ApplyReplicatedGatherCount(entry.GatheredCount);
        }

        /// <summary>회차가 시작될 때 씬에 놓인 세계 물건의 상태를 되돌린다. 세계 묶음으로 만들어진
        /// 물건은 건드리지 않는다.</summary>
        public static void ResetSceneWorldObjects()
        {
            // Resets only nodes and chests placed directly in the scene, including inactive ones.
            // Objects that EndlessMapPreloader holds are skipped.
            ResetSceneResourceNodes();
            ResetSceneLootChests();
        }

        private static void ResetSceneResourceNodes()
        {
            foreach (var node in FindObjectsByType<ResourceNode>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                if (node != null && !EndlessMapPreloader.Contains(node)) node.ResetNode();
        }

        private static void ResetSceneLootChests()
        {
            foreach (var chest in FindObjectsByType<LootChest>(FindObjectsInactive.Include, FindObjectsSortMode.None))
                if (chest != null && !EndlessMapPreloader.Contains(chest)) chest.ResetChest();
        }

        private void HandleRoadChanged(NetworkListEvent<RoadCellEntry> changeEvent) =>
            OnRoadCellsChanged?.Invoke();
        private void HandleBridgeChanged(NetworkListEvent<BridgeCellEntry> changeEvent) =>
            OnBridgeCellsChanged?.Invoke();

        private void HandleResourceChanged(NetworkListEvent<ResourceNodeEntry> changeEvent)
        {
            // Every replicated gather count is applied again, as the chest lists do below.
            for (var i = 0; i < resourceNodes.Count; i++)
                ApplyResourceEntry(resourceNodes[i]);
            OnResourceNodesChanged?.Invoke();
        }

        /// <summary>
        /// A chest that already has an opening entry is ignored, so a repeated request cannot
        /// restart its timer.
        /// </summary>
        public void PublishOpeningChest(int chestId, float duration, int tributeItemIndex = -1)
        {
            if (!IsServer || !IsSpawned) return;
            foreach (var element in openingChests)
                if (element.ChestId == chestId) return;
            // EndsAt is stored in server simulation time, so each peer can work out the time left
            // from its own copy of server time.
            openingChests.Add(new ChestOpeningEntry
            {
                ChestId = chestId,
                Duration = duration,
                TributeItemIndex = tributeItemIndex,
                EndsAt = SimulationTime.Server(NetworkManager.ServerTime.Time) + duration
            });
        }

        /// <summary>
        /// Removes every opening entry with this id, walking backwards so removals do not skip
        /// entries.
        /// </summary>
        public void CancelOpeningChest(int chestId)
        {
            if (!IsServer || !IsSpawned) return;
            for (var i = openingChests.Count - 1; i >= 0; i--)
                if (openingChests[i].ChestId == chestId) openingChests.RemoveAt(i);
        }

        public void ApplyChestState(LootChest chest) => ApplyChestState(chest, force: false);

        /// <summary>
        /// On the server, this only runs when forced. On a client the opened list takes priority,
        /// then the opening list, and a chest in neither list is reset.
        /// </summary>
        private void ApplyChestState(LootChest chest, bool force)
        {
            if (chest == null || !IsSpawned || (IsServer && !force)) return;
            foreach (var opened in openedChests)
                if (opened == chest.ChestId)
                {
                    chest.MarkOpenedByNetwork();
                    return;
                }
            foreach (var opening in openingChests)
            {
                if (opening.ChestId != chest.ChestId) continue;
                // Remaining time is EndsAt minus the current server simulation time. For example,
                // EndsAt 105 at time 103.5 leaves 1.5 out of the stored duration.
                chest.ApplyOpeningByNetwork(opening.Duration,
                    (float)(opening.EndsAt - SimulationTime.Server(NetworkManager.ServerTime.Time)),
                    opening.TributeItemIndex);
                return;
            }
            chest.ResetChest();
        }

        /// <summary>
        /// Any change to either chest list reapplies state to every cached chest, not only the one
        /// that changed.
        /// </summary>
        private void HandleOpenedChestsChanged(NetworkListEvent<int> changeEvent)
        {
            if (IsServer) return;
            foreach (var chest in ChestsById().Values)
                ApplyChestState(chest);
        }

        private void HandleOpeningChestsChanged(NetworkListEvent<ChestOpeningEntry> changeEvent)
        {
            if (IsServer) return;
            foreach (var chest in ChestsById().Values)
                ApplyChestState(chest);
        }
    }
}
