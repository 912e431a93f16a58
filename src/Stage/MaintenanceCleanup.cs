/*
 * Resets gameplay state in a scene that is being left before maintenance begins. A non-authority
 * peer in an active network session does nothing. The steps run in a fixed order: revival areas
 * and carts, stopping the king's decay, disabling execution managers, clearing player corpse,
 * gathering and carry state, the session's own preparation, reviving players and removing loose
 * items. Players<T> also reaches components on spawned networked players that live outside the
 * scene.
 */
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Resource;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    public static class MaintenanceCleanup
    {
        public static void Prepare(PlayerSessionManager session, Scene departingScene)
        {
            // Outside a network session, or on the authority, cleanup proceeds.
            if (NetworkAuthority.IsSessionActive && !NetworkAuthority.IsAuthority)
            {
                return;
            }

            foreach (RevivalCartManager area in InScene<RevivalCartManager>(departingScene))
            {
                area.PrepareForMaintenance();
            }

            foreach (ReviveCart cart in InScene<ReviveCart>(departingScene))
            {
                cart.PrepareForMaintenance();
            }

            foreach (KingManager king in InScene<KingManager>(departingScene))
            {
                king.SetDecaying(false);
            }

            foreach (ExecutionManager execution in InScene<ExecutionManager>(departingScene))
            {
                execution.enabled = false;
            }

            // Carriers let go of corpses before the corpses are detached and unstored.
            foreach (PlayerCorpseCarrier carrier in Players<PlayerCorpseCarrier>(departingScene))
            {
                carrier.ClearForMaintenance();
            }

            foreach (PlayerCorpse corpse in Players<PlayerCorpse>(departingScene))
            {
                corpse.Detach();
                corpse.SetStored(false);

                // On the server, a corpse owned by someone else is handed back to its original
                // owner, but only if that client is still connected.
                if (corpse.TryGetComponent(out NetworkPlayer owner) &&
                    owner.IsSpawned &&
                    owner.IsServer &&
                    owner.OwnerClientId != owner.OriginalOwnerClientId &&
                    owner.NetworkManager.ConnectedClients.ContainsKey(owner.OriginalOwnerClientId))
                {
                    owner.NetworkObject.ChangeOwnership(owner.OriginalOwnerClientId);
                }
            }

            foreach (ResourceGatherer gatherer in Players<ResourceGatherer>(departingScene))
            {
                gatherer.SetTarget(null);
                gatherer.HeldTool = ToolType.None;
            }

            foreach (PlayerRoadTileCarry carry in Players<PlayerRoadTileCarry>(departingScene))
            {
                carry.DropAll();
            }

            foreach (PlayerLootCarry carry in Players<PlayerLootCarry>(departingScene))
            {
                carry.Clear();
            }

            foreach (PlayerCarry carry in Players<PlayerCarry>(departingScene))
            {
                // Carried items are consumed here, before the item sweep below.
                carry.TryConsumeAll();
            }

            // The session prepares after all carried state is cleared and before players are
            // revived.
            session?.PrepareForMaintenance();

            foreach (PlayerExecutionState execution in Players<PlayerExecutionState>(departingScene))
            {
                execution.Revive();
            }

            foreach (Item item in InScene<Item>(departingScene))
            {
                // Items under a TrainCart or a PlayerCarry are kept.
                if (item.GetComponentInParent<TrainCart>() != null ||
                    item.GetComponentInParent<PlayerCarry>() != null)
                {
                    continue;
                }

                // Spawned items are despawned only on the server, and other peers skip them.
                // Unspawned items are destroyed locally, immediately in edit mode.
                if (item.IsSpawned)
                {
                    if (item.IsServer)
                    {
                        item.NetworkObject.Despawn(true);
                    }
                }
                else if (Application.isPlaying)
                {
                    Object.Destroy(item.gameObject);
                }
                else
                {
                    Object.DestroyImmediate(item.gameObject);
                }
            }
        }

        private static IEnumerable<T> InScene<T>(Scene scene) where T : Component
        {
            // An invalid or unloaded scene yields nothing.
            if (!scene.IsValid() || !scene.isLoaded)
            {
                yield break;
            }

            foreach (GameObject root in scene.GetRootGameObjects())
            {
                if (root == null)
                {
                    continue;
                }

                // Includes inactive objects.
                foreach (T value in root.GetComponentsInChildren<T>(true))
                {
                    yield return value;
                }
            }
        }

        private static IEnumerable<T> Players<T>(Scene scene) where T : Component
        {
            foreach (T value in InScene<T>(scene))
            {
                yield return value;
            }

            // Searches every loaded scene, including inactive objects, but yields only components
            // outside the given scene that sit under a spawned NetworkPlayer, so nothing repeats
            // the first loop.
            foreach (T value in Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                NetworkPlayer player = value.GetComponentInParent<NetworkPlayer>();
                if (value.gameObject.scene != scene && player != null && player.IsSpawned)
                {
                    yield return value;
                }
            }
        }
    }
}
