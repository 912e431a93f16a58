/*
 * Keeps id-to-GameObject registries for bandit and boss bodies so combat references can be turned
 * into scene objects, with players looked up through CombatPlayers instead. Registration
 * overwrites by id, unregistration removes only the matching or destroyed body, and lookups return
 * null for unknown or destroyed objects. ContactPoint turns a target position into a hit point for
 * effects.
 */
using System.Collections.Generic;
using CallaDex.Network;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Combat
{
    public static class CombatBodies
    {
        private static readonly Dictionary<ulong, GameObject> enemies = new Dictionary<ulong, GameObject>();
        private static readonly Dictionary<ulong, GameObject> bosses = new Dictionary<ulong, GameObject>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            enemies.Clear();
            bosses.Clear();
        }

        public static void RegisterEnemy(ulong instanceId, GameObject body)
        {
            // Id 0 and null bodies are ignored; a second body registered under the same id
            // replaces the first.
            if (instanceId == 0 || body == null) return;
            enemies[instanceId] = body;
        }

        public static void UnregisterEnemy(ulong instanceId, GameObject body)
        {
            // A late unregister from an old body leaves a newer body under the same id in place;
            // entries whose object was destroyed compare equal to null and are removed.
            if (enemies.TryGetValue(instanceId, out GameObject registered) &&
                (registered == body || registered == null)) enemies.Remove(instanceId);
        }

        public static void RegisterBoss(ulong instanceId, GameObject body)
        {
            if (instanceId == 0 || body == null) return;
            // The boss surface is prepared before the body becomes findable.
            ArrowBossSurface.Prepare(body);
            bosses[instanceId] = body;
        }

        /// <summary>
        /// Removes the boss only when the registered body is this one or has been destroyed.
        /// </summary>
        public static void UnregisterBoss(ulong instanceId, GameObject body)
        {
            if (bosses.TryGetValue(instanceId, out GameObject registered) &&
                (registered == body || registered == null)) bosses.Remove(instanceId);
        }

        public static GameObject Find(CombatantRef combatant)
        {
            if (combatant == null) return null;
            switch (combatant.Kind)
            {
                case CombatantKind.Player:
                    return CombatPlayers.Find(combatant.Id);
                case CombatantKind.Bandit:
                    // A destroyed body compares equal to null in Unity, so it is reported as
                    // missing even while it is still in the dictionary.
                    return enemies.TryGetValue(combatant.Id, out GameObject enemy) &&
                        enemy != null ? enemy : null;
                case CombatantKind.Boss:
                    return bosses.TryGetValue(combatant.Id, out GameObject boss) &&
                        boss != null ? boss : null;
                default: return null;
            }
        }

        /// <summary>Point above the target, nudged toward the attacker.</summary>
        public static Vector3 ContactPoint(Vector3 target, Vector3? attacker)
        {
            // The point is lifted 0.9 units and moved 0.35 units horizontally toward the attacker.
            // Example: with the target at the origin and the attacker at (3, 5, 4), the direction
            // (0.6, 0, 0.8) gives (0.21, 0.9, 0.28).
            const float height = 0.9f;
            Vector3 point = target + Vector3.up * height;
            if (!attacker.HasValue) return point;
            Vector3 away = attacker.Value - target;
            away.y = 0;
            // An attacker within 0.01 units horizontally gives no usable direction, so only the
            // lift applies.
            return away.sqrMagnitude < 0.0001f ? point : point + away.normalized * 0.35f;
        }
    }
}
