/*
 * Mirrors world state that the authority replicates to a dedicated client and turns local gameplay
 * intents into outgoing envelopes. Each Apply overload takes a versioned block, drops it when it
 * is null or not newer than the last accepted version of its kind, replaces the matching lists
 * wholesale and then raises that kind's event. Road and bridge layout share one counter, while
 * entities, resource nodes (with chest lists) and player states each keep their own. Request
 * methods only build an Envelope and pass it to the send delegate given at construction, changing
 * no local state. Reset zeroes every counter so that any block with a version above zero is
 * accepted next.
 */
using CallaDex.Network.Proto;
using System;
using System.Collections.Generic;
using UnityEngine;
using CallaDex.Resource;
using CallaDex.Stage;

namespace CallaDex.Network.Dedicated
{
    public sealed class DedicatedWorldState : IWorldNetworkState
    {
        /// <summary>
        /// May be null; every request calls it through ?.Invoke, so a null delegate turns all
        /// requests into silent no-ops.
        /// </summary>
        private readonly Action<Envelope> send;
        /// <summary>
        /// Counts road/bridge layout only; the other three kinds are versioned separately on the
        /// next line, so a newer entities block never blocks a road block.
        /// </summary>
        private uint version;
        private uint entitiesVersion, nodesVersion, playersVersion;
        private uint tributeRequestId;
        public event Action OnEntitiesReplicated;
        public event Action OnResourceNodesReplicated;
        public event Action OnPlayerStatesReplicated;
        public IReadOnlyList<ChestOpening> OpeningChests => openingChests;
        public int Applied { get; private set; }
        public IReadOnlyList<Entity> Entities => entities;
        public IReadOnlyList<Proto.ResourceNodeState> ResourceNodes => resourceNodes;
        public IReadOnlyList<int> OpenedChests => openedChests;
        public IReadOnlyList<PlayerState> PlayerStates => playerStates;

        public bool Apply(Entities block)
        {
            // Strict comparison: with entitiesVersion at 5, a repeated block 5 or a late block 4
            // returns false and a block 6 is installed.
            if (block == null || block.Version <= entitiesVersion) return false;
            entitiesVersion = block.Version;
            // A full replace, not a merge, so an entity missing from the newest block disappears
            // from the mirror.
            entities.Clear(); entities.AddRange(block.Items);
            OnEntitiesReplicated?.Invoke();
            return true;
        }

        public bool Apply(ResourceNodes block)
        {
            if (block == null || block.Version <= nodesVersion) return false;
            nodesVersion = block.Version;
            resourceNodes.Clear(); resourceNodes.AddRange(block.Nodes);
            // Both chest lists are rebuilt from the same block, so opened and opening chests
            // always come from one snapshot.
            openingChests.Clear();
            openedChests.Clear(); openedChests.AddRange(block.OpenedChests);
            openingChests.AddRange(block.OpeningChests);
            // Raised only after all three lists are rebuilt, so handlers read a consistent state.
            OnResourceNodesReplicated?.Invoke();
            return true;
        }

        public bool Apply(PlayerStates block)
        {
            if (block == null || block.Version <= playersVersion) return false;
            playersVersion = block.Version;
            playerStates.Clear(); playerStates.AddRange(block.States);
            OnPlayerStatesReplicated?.Invoke();
            return true;
        }

        /// <summary>
        /// Linear scan that returns the first entry with a matching ClientId; before any
        /// PlayerStates block arrives it always returns false with a null state.
        /// </summary>
        public bool TryGetPlayerState(ulong clientId, out PlayerState state)
        {
            foreach (var item in playerStates)
                if (item.ClientId == clientId) { state = item; return true; }
            state = null; return false;
        }
        /// <summary>
        /// Reflects only the road layout counter, not the entities, nodes or players counters.
        /// </summary>
        public uint Version => version;
        public int RoadCount => roads.Count;
        public int BridgeCount => bridges.Count;
        /// <summary>The authority's committed layout, published identically on clients AB.2.</summary>
        public event Action OnRoadCellsChanged;
        public event Action OnBridgeCellsChanged;

        private readonly List<RoadCellEntry> roads = new List<RoadCellEntry>();
        private readonly List<BridgeCellEntry> bridges = new List<BridgeCellEntry>();
        private readonly List<Entity> entities = new List<Entity>();
        private readonly List<Proto.ResourceNodeState> resourceNodes = new List<Proto.ResourceNodeState>();
        private readonly List<int> openedChests = new List<int>();
        private readonly List<ChestOpening> openingChests = new List<ChestOpening>();
        private readonly List<PlayerState> playerStates = new List<PlayerState>();

        public DedicatedWorldState(Action<Envelope> send)
        {
            this.send = send;
        }

        public RoadCellEntry GetRoadCell(int index)
        {
            // No bounds check here; callers must keep index in [0, RoadCount) or List throws
            // ArgumentOutOfRangeException.
            return roads[index];
        }

        public BridgeCellEntry GetBridgeCell(int index)
        {
            return bridges[index];
        }

        /// <summary>
        /// Replaces the mirror with the latest authoritative layout; a packet at or
        /// below the current version is ignored (ordered reliable delivery makes an
        /// in-place update equivalent to installing the full root).
        /// </summary>
        public bool Apply(RoadCells block)
        {
            // Applied only counts accepted layout blocks; rejected duplicates leave it unchanged.
            if (block == null || block.Version <= version)
            {
                return false;
            }

            version = block.Version;
            roads.Clear();
            foreach (var cell in block.Cells)
            {
                // Shape and Rotation are narrowed to byte, which keeps only the low 8 bits in the
                // default unchecked context.
                roads.Add(new RoadCellEntry
                {
                    X = cell.X,
                    Y = cell.Y,
                    Shape = (byte)cell.Shape,
                    Rotation = (byte)cell.Rotation,
                    ProcessionPassed = cell.Passed,
                });
            }

            // Bridges travel inside the road block, so each accepted road block also replaces the
            // bridge list, and both change events fire even when only one list differs.
            bridges.Clear();
            foreach (var cell in block.Bridges)
            {
                bridges.Add(new BridgeCellEntry { X = cell.X, Y = cell.Y });
            }

            Applied++;
            OnRoadCellsChanged?.Invoke();
            OnBridgeCellsChanged?.Invoke();
            return true;
        }

        public void Reset()
        {
            version = 0;
            roads.Clear();
            bridges.Clear();
            // Clearing Applied together with the versions makes the counter describe the current
            // session only.
            Applied = 0;
            entitiesVersion = 0; nodesVersion = 0; playersVersion = 0;
            entities.Clear(); resourceNodes.Clear(); openingChests.Clear(); openedChests.Clear(); playerStates.Clear();
        }

        /// <summary>
        /// Request a gather hit over the reliable lane;
        /// the authority applies one profession-scaled hit and replicates its effect under the
        /// regular conditional-version policy.
        /// </summary>
        public void RequestGather(ResourceNode node)
        {
            if (node == null)
            {
                return;
            }

            // The node is named by a cell id computed from its world position, so the authority
            // must derive the same id from the same position.
            int nodeId = DedicatedWorldView.CellId(node.transform.position);
            send?.Invoke(new Envelope { GatherHit = new GatherHit { NodeId = nodeId } });
        }

        public void RequestPickupItem(ulong itemId)
        {
            // The ulong id is narrowed to uint, which keeps only the low 32 bits in the default
            // unchecked context.
            send?.Invoke(new Envelope { PickupItem = new PickupItem { EntityId = (uint)itemId } });
        }

        /// <summary>Fire-and-forget item placement.</summary>
        public void RequestDropItem(Vector3 direction)
        {
            // Only the horizontal x and z of the direction are sent; Aimed stays at its default,
            // which marks this as a plain drop.
            send?.Invoke(new Envelope
            {
                DropItem = new DropItem { DirX = direction.x, DirZ = direction.z },
            });
        }

        /// <summary>Placement shape.</summary>
        public void RequestPlaceItem(Vector3 direction, Vector3 point)
        {
            // Reuses the DropItem message, with Aimed set and a target point, so the receiver
            // tells drop and placement apart by that flag.
            send?.Invoke(new Envelope
            {
                DropItem = new DropItem
                {
                    DirX = direction.x,
                    DirZ = direction.z,
                    TargetX = point.x,
                    TargetZ = point.z,
                    Aimed = true,
                },
            });
        }

        /// <summary>
        /// Throw intent.
        /// </summary>
        public void RequestThrowItem(Vector3 direction, Vector3 releaseOffset, Vector3? target = null)
        {
            // Without a target, zero coordinates are sent with Targeted false, so the receiver has
            // to check Targeted rather than the coordinates.
            Vector3 aim = target ?? Vector3.zero;
            send?.Invoke(new Envelope
            {
                ThrowItem = new ThrowItem
                {
                    DirX = direction.x,
                    DirY = direction.y,
                    DirZ = direction.z,
                    OffsetX = releaseOffset.x,
                    OffsetY = releaseOffset.y,
                    OffsetZ = releaseOffset.z,
                    Targeted = target.HasValue,
                    TargetX = aim.x,
                    TargetY = aim.y,
                    TargetZ = aim.z,
                },
            });
        }

        public void RequestOpenChest(int chestId)
        {
            send?.Invoke(new Envelope { OpenChest = new OpenChest { ChestId = chestId, Context = Advance.AdvanceLink.Session.Context } });
        }

        /// <summary>Submits this client's Garden tribute intent once; the latched
        /// step resumes only after the authority echoes the same RequestId.</summary>
        public void RequestDonateTribute()
        {
            // Pre-increment makes the first request carry 1 and gives each call a new id; Reset
            // leaves this counter untouched, so ids keep rising across resets.
            send?.Invoke(new Envelope { DonateTribute = new DonateTribute { Context = Advance.AdvanceLink.Session.Context, RequestId = ++tributeRequestId } });
        }

        /// <summary>
        /// Presence-gated placement intent over the reliable lane (F6): the
        /// presence spends the build budget, the authority rejects a never-advertised
        /// piece and rebroadcasts RoadCells while the AB.1 local mirror keeps the
        /// optimistic spend/refund. A required joint fix is carried with the
        /// intent instead of falling back to a second layout packet.
        /// </summary>
        public void RequestPlaceRoad(Vector2Int cell, RoadTilePiece piece, RoadJointFix joint)
        {
            var message = new PlaceRoad { X = cell.x, Y = cell.y, Shape = (int)piece.Shape, Rotation = piece.RotationSteps };
            // Joint is attached only when required; otherwise the message leaves it unset.
            if (joint.IsRequired)
            {
                message.Joint = new RoadJoint
                {
                    X = joint.Cell.x,
                    Y = joint.Cell.y,
                    Shape = (int)joint.Piece.Shape,
                    Rotation = joint.Piece.RotationSteps,
                };
            }
            send?.Invoke(new Envelope { PlaceRoad = message });
        }

        public void RequestRemoveRoad(Vector2Int cell)
        {
            send?.Invoke(new Envelope { RemoveRoad = new RemoveRoad { X = cell.x, Y = cell.y } });
        }

        public void RequestBuildBridge(Vector2Int cell)
        {
            send?.Invoke(new Envelope { BuildBridge = new BuildBridge { X = cell.x, Y = cell.y } });
        }

        /// <summary>
        /// The dedicated client never mirrors its own mutations; AB.2 will publish
        /// the layout it applies (spawning its grid visuals and local walls) before
        /// anything may show a client-owned road.
        /// </summary>
        public void PublishRoadCell(Vector2Int cell, RoadTilePiece piece, bool processionPassed)
        {
        }

        /// <summary>
        /// Empty like PublishRoadCell; layout on this client changes only through Apply(RoadCells).
        /// </summary>
        public void PublishBridgeCell(Vector2Int cell)
        {
        }

        /// <summary>
        /// Empty as well, so a removal shows up only once a newer RoadCells block arrives.
        /// </summary>
        public void RemoveRoadCell(Vector2Int cell)
        {
        }

        /// <summary>
        /// Empty; the passed state of a cell reaches the mirror only through the ProcessionPassed
        /// field of a newer RoadCells block.
        /// </summary>
        public void PublishProcessionPassed(Vector2Int cell)
        {
        }
    }
}
