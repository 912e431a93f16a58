/*
 * Supplies blast resolution with live scene data and applies its results. Players are read through
 * SceneCombatWorld, bandits through EnemySpawnService, bosses from MammothEncounter.Active,
 * resource nodes by scene search, and the king through KingCarriage and KingManager. All positions
 * are flattened to x and z. CollectNodes fills the id map that DestroyNode looks up, so a node can
 * only be destroyed after a CollectNodes call that included it. Damage, deaths and node depletion
 * are routed to the combat authority, the spawn service and WorldNetworkState.
 */
using System.Collections.Generic;
using UnityEngine;
using CallaDex.Boss;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Resource;
using CallaDex.Stage;

namespace CallaDex.Cart
{
    /// <summary>
    /// 폭발 확산의 권위 측 구현이다. 씬의 플레이어·도적·보스·자원 노드·왕을 찾아 읽고,
    /// 폭발 결과를 그 상태에 적용한다.
    /// </summary>
    public sealed class SceneBlastWorld : IBlastWorld
    {
        private readonly IAdvanceLink link;
        private readonly SceneCombatWorld combatWorld;
        /// <summary>
        /// A reusable buffer, cleared at the start of each CollectPlayers call.
        /// </summary>
        private readonly List<StrikeCandidate> candidates = new List<StrikeCandidate>();
        /// <summary>
        /// Holds the nodes from the most recent CollectNodes call only.
        /// </summary>
        private readonly Dictionary<int, ResourceNode> nodesById = new Dictionary<int, ResourceNode>();

        public SceneBlastWorld(IAdvanceLink link)
        {
            this.link = link;
            combatWorld = new SceneCombatWorld(link, null);
        }

        public bool InProgress
        {
            get
            {
                // Searches the scene on every access, and is false when there is no StageManager.
                StageManager stage = Object.FindAnyObjectByType<StageManager>();
                return stage != null && stage.CurrentState == StageStateType.InProgress;
            }
        }

        public bool TryGetPlayerPosition(ulong playerId, out Vector2 position)
        {
            bool found = combatWorld.TryGetPosition(playerId, out StrikePoint point);
            // The x and z of the strike point become the Vector2; a missing player gives zero and
            // false.
            position = found ? new Vector2((float)point.X, (float)point.Z) : default(Vector2);
            return found;
        }

        public bool TryGetBanditPosition(ulong instanceId, out Vector2 position)
        {
            position = default(Vector2);
            EnemySpawnService service = EnemySpawnService.Instance;
            if (service == null)
            {
                return false;
            }
            foreach (EnemyBandit bandit in service.Bandits)
            {
                if (bandit.InstanceId == instanceId)
                {
                    position = bandit.Position;
                    return true;
                }
            }
            return false;
        }

        public bool TryGetKing(out Vector2 position)
        {
            KingCarriage king = Object.FindAnyObjectByType<KingCarriage>();
            position = king != null
                ? new Vector2(king.transform.position.x, king.transform.position.z)
                : default(Vector2);
            return king != null;
        }

        public void CollectPlayers(List<BlastPlayer> into)
        {
            CombatAuthority combat = CombatAuthorityService.Current;
            candidates.Clear();
            combatWorld.CollectCandidates(candidates);
            foreach (StrikeCandidate candidate in candidates)
            {
                if (candidate.Kind != CombatTargetKind.Player)
                {
                    continue;
                }
                // Without a combat authority every player is reported with 50 hp.
                float hp = combat != null ? combat.HpOf(candidate.Id) : 50f;
                into.Add(new BlastPlayer(
                    candidate.Id,
                    new Vector2((float)candidate.Position.X, (float)candidate.Position.Z),
                    candidate.Alive, hp));
            }
        }

        public void CollectBandits(List<BlastBandit> into)
        {
            EnemySpawnService service = EnemySpawnService.Instance;
            if (service == null)
            {
                return;
            }
            foreach (EnemyBandit bandit in service.Bandits)
            {
                into.Add(new BlastBandit(bandit.InstanceId, bandit.Position, bandit.Hp));
            }
        }

        public void CollectBosses(List<BlastBoss> into)
        {
            // Every boss uses the same body radius from the current rules.
            float radius = MammothRules.Current.BodyRadius;
            foreach (MammothEncounter encounter in MammothEncounter.Active)
            {
                // Encounters that are null, have no core, or have a dead core are left out.
                if (encounter == null || !encounter.HasCore || !encounter.Core.Alive)
                {
                    continue;
                }
                Vector3 at = encounter.transform.position;
                into.Add(new BlastBoss(encounter.InstanceId, new Vector2(at.x, at.z), radius));
            }
        }

        public bool ApplyBossBlast(ulong bossId, ulong owner, float damage, double at, out HitOutcome outcome)
        {
            outcome = default(HitOutcome);
            foreach (MammothEncounter encounter in MammothEncounter.Active)
            {
                if (encounter != null && encounter.HasCore && encounter.InstanceId == bossId)
                {
                    // Only the first encounter with a matching id gets the hit; if none matches,
                    // the result is false with a default outcome.
                    return encounter.TryApplyHit(owner, damage, at, out outcome);
                }
            }
            return false;
        }

        public void CollectNodes(List<BlastNode> into)
        {
            nodesById.Clear();
            ResourceNode[] nodes = Object.FindObjectsByType<ResourceNode>(FindObjectsSortMode.None);
            foreach (ResourceNode node in nodes)
            {
                // Skips inactive nodes, nodes without a definition, id 0, and duplicate ids.
                // TryAdd keeps the first node seen for each id.
                if (node == null || !node.isActiveAndEnabled || node.Definition == null || node.NodeId == 0 ||
                    !nodesById.TryAdd(node.NodeId, node))
                {
                    continue;
                }
                // The node is reported by its road grid cell, not by its world position.
                into.Add(new BlastNode(node.NodeId, RoadGrid.WorldToCell(node.transform.position), node.IsDepleted));
            }
        }

        public float KillPlayer(ulong playerId, double at)
        {
            CombatAuthority combat = CombatAuthorityService.Current;
            // Without a combat authority this returns 0.
            return combat != null ? combat.KillByBlast(playerId, at) : 0f;
        }

        public void SetBanditHp(ulong instanceId, float hp, double at)
        {
            EnemySpawnService.Instance?.SetCombatBanditHp(instanceId, hp);
            // A bandit at 0 hp or below is also removed as a pursuer.
            if (hp <= 0f)
            {
                CombatAuthorityService.Current?.RemoveBanditPursuer(instanceId, at);
            }
        }

        public bool TryBeginKingExplosion(AdvanceContext context, ulong explosionId, double explodedAt)
        {
            KingManager king = Object.FindAnyObjectByType<KingManager>();
            // InProgress is checked first, so outside an active stage the king never explodes.
            return InProgress && king != null &&
                king.TryBeginKingExplosion(context, explosionId, explodedAt);
        }

        public bool DestroyNode(int nodeId)
        {
            // Fails for ids missing from the last CollectNodes, destroyed nodes and nodes already
            // depleted.
            if (!nodesById.TryGetValue(nodeId, out ResourceNode node) ||
                node == null || node.IsDepleted)
            {
                return false;
            }

            ResourceNodeDefinition definition = node.Definition;
            int yield = 0;
            // Adds up the yield of every remaining gather. For example, with a GatherCount of 5
            // and 2 already gathered, gathers 3, 4 and 5 are added.
            for (int count = node.GatheredCount + 1; count <= definition.GatherCount; count++)
            {
                yield += definition.GetYieldForCompletedGather(count);
            }
            // Sets the node to fully gathered.
            node.ApplyReplicatedGatherCount(definition.GatherCount);

            WorldNetworkState state = WorldNetworkState.Instance;
            if (state != null)
            {
                // Publishes the count after the update, which now equals GatherCount.
                state.PublishResourceNode(nodeId, node.GatheredCount);
            }

            ItemSpawner spawner = SceneObjects<ItemSpawner>.FindAny();
            // With no yield or no spawner nothing drops, but the node stays destroyed and the
            // method still returns true.
            if (yield > 0 && spawner != null)
            {
                var gain = new GatherYield(definition.ResourceType, yield,
                    node.transform.position, spawner.gameObject);
                spawner.ReceiveYield(in gain);
            }
            return true;
        }

        public void PublishCombatState()
        {
            CombatStateHub.Publish(link);
        }
    }
}
