/*
 * Connects the combat core's world interfaces to live scene objects, the netcode session and the
 * enemy and boss services. Player queries go through Players, which lists connected clients on an
 * NGO server and otherwise only the local player. Bandit calls are forwarded to
 * EnemySpawnService.Instance, with defaults or no-ops when it is absent. Arrow obstacles come from
 * one of two sources. One is a precomputed campaign collision bake, cached per process by asset
 * name and content fingerprint, together with a per-cell index of resource nodes. The other, used
 * when no valid bake applies, is a per-call scan of live nodes typed from the layout JSON and an
 * obstacle catalog.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Network.Advance;
using CallaDex.Network.Dedicated;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using CallaDex.Boss;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Combat
{
    /// <summary>Adapts the current Scene and NGO runtime to the pure combat functional core.</summary>
    public sealed class SceneCombatWorld : ICombatWorld, IBanditCombatWorld, ICombatBehaviorWorld, ICombatDamageWorld, IArrowCombatWorld, IBanditRetaliationWorld, IBanditSlowWorld, IBossCombatWorld, IPlayerDodgeWorld
    {
        /// <summary>
        /// Maps a grid cell to the ids of nodes whose footprint covers it, taken from the layout's
        /// botNodeCells; filled by RefreshFootprints and read by IsStrikeBlocked.
        /// </summary>
        readonly Dictionary<Vector2Int, int[]> nodeFootprints = new Dictionary<Vector2Int, int[]>();
        /// <summary>
        /// Live nodes keyed by the cell id of their position, so footprint ids can be checked for
        /// active, non-depleted nodes.
        /// </summary>
        readonly Dictionary<int, ResourceNode> nodesById = new Dictionary<int, ResourceNode>();
        /// <summary>
        /// Node type per layout point, keyed by (x, y); used only on the non-bake arrow path and
        /// rebuilt when the layout asset changes.
        /// </summary>
        readonly Dictionary<(int X, int Y), string> arrowKinds = new Dictionary<(int, int), string>();
        /// <summary>
        /// Bake-path index of every node in the map's scene by cell id, including inactive or
        /// depleted ones; ArrowNodeGathered filters them at query time.
        /// </summary>
        readonly Dictionary<int, List<ResourceNode>> arrowNodes = new Dictionary<int, List<ResourceNode>>();
        /// <summary>
        /// Starting stale with an impossible version makes the first bake-path collect always build
        /// the index.
        /// </summary>
        bool arrowNodesStale = true;
        int arrowNodesVersion = -1;
        readonly IAdvanceLink link;
        StageObstructionMap map;
        TextAsset source;
        /// <summary>
        /// Parsed once and then shared by every instance.
        /// </summary>
        static ArrowObstacleCatalog arrowCatalog;
        TextAsset arrowSource;
        /// <summary>
        /// Fingerprint of arrowSource's bytes; null when the layout has no source asset.
        /// </summary>
        ulong? arrowLayoutFingerprint;
        TextAsset bakedSource;
        /// <summary>
        /// Set once bakedSource has been evaluated. A null arrowBake with this set means no usable
        /// bake, and that answer is reused until the source, the generation or a preload resets it.
        /// </summary>
        bool bakeChecked;
        ulong bakedFingerprint;
        ArrowCollisionBake arrowBake;
        /// <summary>
        /// Stage numbers already warned about, so a stale bake logs once per stage per process.
        /// </summary>
        static readonly HashSet<int> staleBakeWarnings = new HashSet<int>();
        /// <summary>
        /// The map and bake the node index was built against; a change in either forces a rebuild.
        /// </summary>
        StageObstructionMap arrowNodesMap;
        ArrowCollisionBake arrowNodesBake;
        /// <summary>
        /// Shared across instances and keyed by asset name plus content fingerprint, so an edited
        /// layout with the same name misses the cache. Only bakes that pass ValidateArrowBake are
        /// stored.
        /// </summary>
        static readonly Dictionary<(string Name, ulong Fingerprint), ArrowCollisionBake> BakeCache =
            new Dictionary<(string, ulong), ArrowCollisionBake>();
        // Number of campaign-bake Resources.Load calls that actually hit disk.
        internal static int BakeLoadCount { get; private set; }
        static readonly Unity.Profiling.ProfilerMarker PreloadMarker =
            new Unity.Profiling.ProfilerMarker("Arrow.PreloadBake");

        /// <summary>
        /// Runs at subsystem registration when play mode starts, so cached bakes from an earlier
        /// session do not carry over when static state survives between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        internal static void ClearBakeCache()
        {
            BakeCache.Clear();
            BakeLoadCount = 0;
            // Bumping the generation forces every live world to re-decide against
            // the new Resources state on its next call.
            ++bakeGeneration;
        }

        static int bakeGeneration;
        /// <summary>
        /// The field initializer copies the generation at construction; a later ClearBakeCache
        /// makes the two differ, and CampaignArrowBake then re-evaluates.
        /// </summary>
        int checkedGeneration = bakeGeneration;

        /// <summary>Pay the bake load + JSONs up front. Safe outside play mode.</summary>
        public void PrepareArrowData()
        {
            // The profiler marker scope wraps the whole try/catch, so a failing preload is timed
            // as well.
            using (PreloadMarker.Auto())
            try
            {
                arrowNodesStale = true; // Re-index node tessellations.
                // The field is thrown away; the call is made for its side effects of loading the
                // bake or catalog and building the node index.
                CollectArrowObstacles(new ArrowObstacleField());
                // Clearing bakeChecked makes a missing bake get looked up again on first real use,
                // instead of being remembered as absent.
                if (arrowBake == null) bakeChecked = false; // Stays retryable.
            }
            catch (Exception exception)
            {
                bakeChecked = false;
                Debug.LogWarning("Arrow preload failed; retrying on first use: " + exception.Message);
            }
        }

        ArrowCollisionBake CampaignArrowBake()
        {
            // A new generation discards the remembered decision, including a remembered absence.
            if (checkedGeneration != bakeGeneration)
            {
                checkedGeneration = bakeGeneration;
                bakeChecked = false;
            }
            if (map == null) map = SceneObjects<StageObstructionMap>.FindAny();
            if (map == null || map.Layout == null) return null;
            StageLayoutData layout = map.Layout;
            TextAsset layoutSource = layout.SourceLayout;
            // Only campaign layouts qualify: a non-negative stage number, a zero Y origin, and a
            // source asset named after the stage. For example, stage 3 needs an asset named
            // stage3-layout.
            if (layout.StageNumber < 0 || layout.OriginY != 0 || layoutSource == null ||
                layoutSource.name != $"stage{layout.StageNumber}-layout") return null;
            // Fast path for a source already evaluated. A remembered null returns null again
            // without touching Resources. A loaded bake is reused only while its width and height
            // equal the layout grid (40×30 against 40×30); otherwise it is evaluated again.
            if (bakeChecked && bakedSource == layoutSource)
            {
                // A checked campaign asset may still be the wrong dimensions; never
                // collect outside its cells.
                if (arrowBake == null || arrowBake.GridWidth == layout.GridSize.x &&
                    arrowBake.GridHeight == layout.GridSize.y) return ValidateArrowBake(layout);
            }
            // Marked before any early return, so a failed lookup is remembered for this source.
            bakeChecked = true;
            bakedSource = layoutSource;
            arrowBake = null;
            bakedFingerprint = ArrowCollisionBake.Fingerprint(layoutSource.bytes);
            // The layout must be the very asset Resources holds under StageData, so a layout from
            // elsewhere that merely has a campaign name gets no bake.
            if (layoutSource != Resources.Load<TextAsset>("StageData/" + layoutSource.name)) return null;
            var cacheKey = (layoutSource.name, bakedFingerprint);
            // A cache hit is still validated against this layout.
            if (BakeCache.TryGetValue(cacheKey, out arrowBake)) return ValidateArrowBake(layout);
            ++BakeLoadCount;
            var campaignBake = Resources.Load<TextAsset>("StageData/ArrowCollision/" + layoutSource.name);
            if (campaignBake == null) return null;
            arrowBake = new ArrowCollisionBake(campaignBake.bytes);
            // When validation fails, ValidateArrowBake has already cleared arrowBake, so the value
            // returned is null and nothing is cached.
            if (ValidateArrowBake(layout) != null) BakeCache[cacheKey] = arrowBake;
            return arrowBake;
        }

        ArrowCollisionBake ValidateArrowBake(StageLayoutData layout)
        {
            // A bake must agree with the layout's stage number, grid size and the fingerprint of
            // the layout bytes. Otherwise it is dropped, and callers fall back to the
            // terrain-and-catalog path.
            if (arrowBake != null && !arrowBake.MatchesLayout(layout.StageNumber, layout.GridSize.x,
                layout.GridSize.y, bakedFingerprint))
            {
                if (staleBakeWarnings.Add(layout.StageNumber))
                    Debug.LogWarning($"Arrow collision stage{layout.StageNumber}: stale or unversioned layout fingerprint; using legacy terrain/node cylinders. Rebake via Tools/Combat/Bake campaign arrow collision.");
                arrowBake = null;
            }
            return arrowBake;
        }
        (int Gathered, int Max) ArrowNodeGathered(int id, int instance)
        {
            // Callback given to the obstacle field. The id is a cell id. An instance of 0 selects
            // any non-depleted node there; any other instance selects the node with that NodeId.
            // Returns the gathered and maximum counts, or (1, 1) when no live node with a
            // definition matches.
            if (!arrowNodes.TryGetValue(id, out var occupants)) return (1, 1);
            foreach (var found in occupants)
            {
                if (found == null)
                {
                    // A destroyed node leaves a null entry; the flag makes the next
                    // CollectArrowObstacles rebuild the index.
                    arrowNodesStale = true;
                    continue;
                }
                if (found.isActiveAndEnabled && found.Definition != null &&
                    (instance == 0 ? !found.IsDepleted : found.NodeId == instance))
                    return (found.GatheredCount, found.Definition.GatherCount);
            }
            return (1, 1);
        }

        /// <summary>
        /// With a valid bake, terrain never blocks here because the bake already holds the static
        /// mountains. Without one, cells outside the grid and mountain cells are blocked.
        /// </summary>
        public bool IsArrowTerrainBlocked(int x, int y)
        {
            // Bake is the complete static mountain truth; no CPU terrain-volume snapshot to keep synchronized.
            if (CampaignArrowBake() != null) return false;
            if (map == null) map = SceneObjects<StageObstructionMap>.FindAny();
            if (map == null || map.Layout == null) return false;
            Vector2Int grid = map.GridSize;
            return x < 0 || y < 0 || x >= grid.x || y >= grid.y || map.IsMountain(new Vector2Int(x, y));
        }

        public void CollectArrowObstacles(ArrowObstacleField into)
        {
            var bake = CampaignArrowBake();
            if (bake != null)
            {
                // Dynamic nodes remain a sparse Transform pass; immutable terrain is only the bake.
                int version = SceneObjects<ResourceNode>.Version;
                // The index is rebuilt when flagged stale, when the map or bake changed, or when
                // SceneObjects<ResourceNode>.Version moved.
                if (arrowNodesStale || arrowNodesMap != map || arrowNodesBake != bake ||
                    arrowNodesVersion != version)
                {
                    arrowNodesVersion = version;
                    arrowNodesStale = false;
                    arrowNodesMap = map;
                    arrowNodesBake = bake;
                    arrowNodes.Clear();
                    foreach (var root in map.gameObject.scene.GetRootGameObjects())
                        foreach (var found in root.GetComponentsInChildren<ResourceNode>())
                        {
                            // Only nodes in the map's own scene count; other loaded scenes are
                            // ignored.
                            if (found.gameObject.scene != map.gameObject.scene) continue;
                            int id = DedicatedWorldView.CellId(found.transform.position);
                            if (!arrowNodes.TryGetValue(id, out var occupants))
                                arrowNodes[id] = occupants = new List<ResourceNode>();
                            occupants.Add(found);
                        }
                }
                into.UseBake(bake, ArrowNodeGathered);
                return;
            }
            // Clears any bake on the field before the per-node path.
            into.UseBake(null, null);
            if (map == null) map = SceneObjects<StageObstructionMap>.FindAny();
            if (map == null || map.Layout == null) return;
            if (arrowCatalog == null)
                arrowCatalog = JsonUtility.FromJson<ArrowObstacleCatalog>(
                    Resources.Load<TextAsset>("StageData/arrow-obstacles").text);
            // This local shadows the source field, so the IsStrikeBlocked footprint cache is left
            // untouched.
            TextAsset source = map.Layout.SourceLayout;
            // The layout JSON is reparsed only when the source asset changes.
            if (arrowSource != source)
            {
                arrowSource = source;
                arrowLayoutFingerprint = source == null ? null : ArrowCollisionBake.Fingerprint(source.bytes);
                arrowKinds.Clear();
                Layout layout = source == null ? null : JsonUtility.FromJson<Layout>(source.text);
                // A missing source or an absent points array yields no kinds, and every node then
                // falls back to its definition name.
                foreach (var point in layout?.points ?? Array.Empty<NodePoint>())
                    if (point.type != null && point.type.StartsWith("node", StringComparison.Ordinal))
                        arrowKinds[(point.x, point.y)] = point.type;
            }

            foreach (var root in map.gameObject.scene.GetRootGameObjects())
                foreach (var found in root.GetComponentsInChildren<ResourceNode>())
                {
                    if (found.gameObject.scene != map.gameObject.scene) continue;
                    if (!found.isActiveAndEnabled || found.IsDepleted) continue;
                    var point = Point(found.transform.position);
                    var cell = ArrowRules.Cell(point);
                    // The layout type at the node's cell wins. Otherwise the catalog maps the
                    // definition name, and a null result skips the node.
                    if (!arrowKinds.TryGetValue(cell, out var type))
                        type = ArrowObstacleCatalog.KindForDefinition(found.Definition == null ? null : found.Definition.name);
                    if (type != null)
                        into.Add(arrowCatalog.ForNode(source == null ? null : source.name, type, point,
                            map.Layout.StageNumber == EndlessFlatMap.LayoutNumber || map.Layout.StageNumber == ChallengeChunkContract.LayoutNumber,
                            Point(found.transform.localPosition), arrowLayoutFingerprint));
                }
        }

        /// <summary>
        /// map may be null; it is then found on first use and kept.
        /// </summary>
        public SceneCombatWorld(IAdvanceLink link, StageObstructionMap map = null)
        {
            this.link = link;
            this.map = map;
        }

        public bool IsDodging(ulong playerId, double hitAt)
        {
            // A missing or executed player never dodges.
            var player = CombatPlayers.Find(playerId);
            if (player == null || player.GetComponent<PlayerExecutionState>()?.IsExecuted == true)
                return false;
            var networkPlayer = player.GetComponent<CallaDex.Player.NetworkPlayer>();
            // For a spawned player this process does not own, the networked dodge record decides.
            // Otherwise the movement component's invulnerability window at hitAt decides, and a
            // player without one does not dodge.
            if (networkPlayer != null && networkPlayer.IsSpawned && !networkPlayer.IsOwner)
                return networkPlayer.IsFoxDodging(hitAt);
            var movement = player.GetComponent<PlayerMovement>();
            return movement?.WasFoxInvulnerable(hitAt) == true;
        }

        /// <summary>Held tool only; prefab defaults never substitute for server state.</summary>
        public bool TryGetAttackWeapon(ulong playerId, out int weapon)
        {
            weapon = 0;
            var player = Find(playerId);
            if (player == null || player.GetComponent<PlayerExecutionState>()?.IsExecuted == true)
                return false;
            // A player carrying cargo cannot attack.
            if (CallaDex.Player.PlayerCargo.IsCarrying(player)) return false;
            var gatherer = player.GetComponent<ResourceGatherer>();
            // A player without a gatherer still succeeds, with weapon 0.
            weapon = gatherer != null ? (int)gatherer.HeldTool : 0;
            return true;
        }

        public bool TryGetPosition(ulong playerId, out StrikePoint position)
        {
            var player = Find(playerId);
            position = player == null ? default : Point(player.transform.position);
            return player != null;
        }

        public void CollectCandidates(List<StrikeCandidate> into)
        {
            // Candidates are added in a fixed order: players, then bandits from the spawn service,
            // then boss encounters that have a core.
            foreach (var entry in Players(link))
            {
                var player = entry.Object.GetComponent<PlayerExecutionState>();
                // Executed players stay in the list, with the final flag set to false.
                into.Add(new StrikeCandidate(CombatTargetKind.Player, entry.Id, Point(entry.Object.transform.position),
                    player?.IsExecuted != true));
            }
            EnemySpawnService.Instance?.CollectCombatCandidates(into);
            foreach (var encounter in MammothEncounter.Active)
                if (encounter != null && encounter.HasCore) into.Add(encounter.Candidate);
        }

        public bool TryApplyBossHit(ulong bossId, ulong attacker, float damage, double hitAt,
            out HitOutcome outcome)
        {
            outcome = default;
            // The first active encounter with a core and a matching instance id takes the hit;
            // with no match, the outcome stays default and false is returned.
            foreach (var encounter in MammothEncounter.Active)
                if (encounter != null && encounter.HasCore && encounter.InstanceId == bossId)
                    return encounter.TryApplyHit(attacker, damage, hitAt, out outcome);
            return false;
        }

        public bool TryGetBanditCombatState(ulong banditId, out StrikePoint position, out double yaw,
            out ulong targetClientId, out float hp)
        {
            // With no spawn service, every output is zeroed and false is returned.
            if (EnemySpawnService.Instance != null)
                return EnemySpawnService.Instance.TryGetCombatBandit(banditId, out position, out yaw,
                    out targetClientId, out hp);
            position = default; yaw = 0; targetClientId = 0; hp = 0; return false;
        }

        public bool TryApplyBanditHit(ulong banditId, float damage, double hitAt, out HitOutcome outcome)
        {
            if (EnemySpawnService.Instance != null)
                return EnemySpawnService.Instance.TryApplyCombatHit(banditId, damage, hitAt, out outcome);
            outcome = default; return false;
        }

        public void ReleaseBanditTargets(ulong playerId)
        {
            EnemySpawnService.Instance?.ReleaseTargets(playerId);
        }

        public void SlowBandit(ulong banditId, ulong effectId, float rate, double until, ulong replaces)
        {
            EnemySpawnService.Instance?.SlowBandit(banditId, effectId, rate, until, replaces);
        }

        public void ReactToBanditHit(ulong banditId, ulong attacker, double hitAt)
        {
            EnemySpawnService.Instance?.ReactToPlayerHit(banditId, attacker, hitAt);
        }

        public void QueueDueBehaviors(double now, EventQueue<Action> events)
        {
            // Thefts are queued before thief releases for the same instant.
            EnemySpawnService.Instance?.QueueDueThefts(now, events);
            EnemySpawnService.Instance?.QueueDueThiefReleases(now, events);
        }

        public void QueueDueDamage(double now, CombatAuthority authority,
            EventQueue<Func<Action>> events)
        {
            // Bandit attacks, boss strikes and due bombs all go into the same queue, in that
            // order.
            EnemySpawnService.Instance?.QueueDueBanditAttacks(now, authority, events);
            MammothEncounter.QueueDueStrikes(now, authority, events);
            CallaDex.Cart.BombAuthorityService.QueueDue(now, events);
        }

        public bool IsStrikeBlocked(int x, int y)
        {
            // Out-of-grid cells, mountains and standing nodes block first; layout footprints are
            // checked last.
            if (map == null) map = SceneObjects<StageObstructionMap>.FindAny();
            if (map == null || map.Layout == null) return false;
            var grid = map.GridSize;
            if (x < 0 || y < 0 || x >= grid.x || y >= grid.y) return true;
            var cell = new Vector2Int(x, y);
            if (map.IsMountain(cell) || map.HasStandingNode(cell)) return true;
            // Footprints and node lookups are reindexed only when the layout asset differs from
            // the one last parsed.
            if (source != map.Layout.SourceLayout) RefreshFootprints();
            if (!nodeFootprints.TryGetValue(cell, out var occupants)) return false;
            // A footprint cell blocks while any of its nodes is present, active and not depleted.
            foreach (var id in occupants)
                if (nodesById.TryGetValue(id, out var node) && node != null && node.isActiveAndEnabled && !node.IsDepleted)
                    return true;
            return false;
        }

        /// <summary>
        /// Keeps all three world coordinates in the core's point type.
        /// </summary>
        static StrikePoint Point(Vector3 position) => new StrikePoint(position.x, position.y, position.z);

        GameObject Find(ulong playerId)
        {
            foreach (var entry in Players(link))
                if (entry.Id == playerId) return entry.Object;
            return null;
        }

        /// <summary>
        /// Lazy iterator, so the session is read again on every enumeration, including each Find
        /// call.
        /// </summary>
        internal static IEnumerable<(ulong Id, GameObject Object)> Players(IAdvanceLink link)
        {
            var manager = NetworkManager.Singleton;
            // Only an NGO link on the server sees all clients; clients without a spawned
            // PlayerObject are skipped.
            if (link is NgoAdvanceLink && manager != null && manager.IsServer)
            {
                foreach (var client in manager.ConnectedClientsList)
                {
                    if (client.PlayerObject == null) continue;
                    yield return (AdvancePlayerId.FromNgo(client.ClientId), client.PlayerObject.gameObject);
                }
                yield break;
            }
            // Otherwise there is at most one entry: the local player, under id 1.
            var local = LocalPlayer.Find();
            if (local != null) yield return (1UL, local.gameObject);
        }

        void RefreshFootprints()
        {
            source = map.Layout.SourceLayout;
            nodeFootprints.Clear();
            nodesById.Clear();
            var layout = source == null ? null : JsonUtility.FromJson<Layout>(source.text);
            foreach (var cell in layout?.botNodeCells ?? Array.Empty<NodeCell>())
                nodeFootprints[new Vector2Int(cell.x, cell.y)] = cell.nodes ?? Array.Empty<int>();
            // Nodes that share a cell id overwrite each other, so the last one found is kept.
            foreach (var node in UnityEngine.Object.FindObjectsByType<ResourceNode>(FindObjectsSortMode.None))
                if (node.gameObject.scene == map.gameObject.scene)
                    nodesById[DedicatedWorldView.CellId(node.transform.position)] = node;
        }

        /// <summary>
        /// Field names mirror the layout JSON keys that JsonUtility reads.
        /// </summary>
        [Serializable]
        sealed class NodeCell { public int x; public int y; public int[] nodes; }
        [Serializable]
        sealed class NodePoint { public int x; public int y; public string type; }
        [Serializable]
        sealed class Layout { public NodeCell[] botNodeCells; public NodePoint[] points; }
    }
}
