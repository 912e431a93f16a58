/*
 * Spawns an acorn pickup next to a depleted tree and undoes that reward when the node's gather
 * count drops to zero. While enabled, the component listens to two ResourceNode events. A gather
 * confirmation spawns the pickup, and the pickup's collection event records which wallet took how
 * many acorns. A count change to zero removes any uncollected pickup and revokes the recorded
 * amount from that wallet. Spawning, removal and revoking run only where NetworkAuthority reports
 * authority, but the local fields are cleared on every peer.
 */
using CallaDex.Items;
using CallaDex.Cart;
using CallaDex.Network;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>Spawns acorns beside the tree when it is felled and revokes them when it regrows.</summary>
    [DisallowMultipleComponent, RequireComponent(typeof(ResourceNode))]
    public sealed class AcornTreeReward : MonoBehaviour
    {
        /// <summary>
        /// World-space offset added to the tree's position to place the spawned pickup.
        /// </summary>
        public static readonly Vector3 DropOffset = new(-1.18f, 0f, -0.85f);

        private ResourceNode node;
        /// <summary>
        /// Prevents a second spawn for the same depletion; it is set only after a successful spawn
        /// and cleared on reset.
        /// </summary>
        private bool awarded;
        private int awardedAmount;
        private UpgradePointWallet rewardWallet;
        private Item dropped;
        public Item DroppedAcorn => dropped;

        private void OnEnable()
        {
            node = GetComponent<ResourceNode>();
            node.OnGatherConfirmed += Confirmed;
            node.OnGatherCountChanged += CountChanged;
        }

        private void OnDisable()
        {
            if (node == null)
                return;
            node.OnGatherConfirmed -= Confirmed;
            node.OnGatherCountChanged -= CountChanged;
        }

        private void CountChanged(int count)
        {
            // Only a count of zero is treated as a reset; every other change is ignored.
            if (count != 0)
                return;
            if (NetworkAuthority.IsAuthority && dropped != null)
            {
                // Unhooked before teardown so no later collection event from this pickup reaches
                // this component.
                dropped.GetComponent<ItemPickup>().OnAcornsCollected -= Collected;
                // The pickup is emptied, then despawned if it is a spawned network object, or
                // destroyed otherwise; DestroyImmediate is used outside play mode, where Destroy
                // cannot be called.
                dropped.TryTake(dropped.Amount, out _);
                var networkObject = dropped.GetComponent<Unity.Netcode.NetworkObject>();
                if (networkObject != null && networkObject.IsSpawned)
                    networkObject.Despawn();
                else if (Application.isPlaying)
                    Destroy(dropped.gameObject);
                else
                    DestroyImmediate(dropped.gameObject);
            }
            dropped = null;
            if (NetworkAuthority.IsAuthority && rewardWallet != null)
                rewardWallet.RevokeTreasure(awardedAmount);
            awardedAmount = 0;
            rewardWallet = null;
            awarded = false;
        }

        private void Confirmed(ResourceNode source)
        {
            // Runs only on the authority, once per depletion, and only for a node that reports
            // depletion and has a definition to roll from.
            if (!NetworkAuthority.IsAuthority || awarded || !source.IsDepleted || source.Definition == null)
                return;
            var spawner = FindAnyObjectByType<ItemSpawner>();
            var itemDefinition = spawner != null
                ? spawner.Resolve(ItemCategory.Acorn)
                : null;
            if (itemDefinition == null)
            {
                Debug.LogError("Acorn tree requires the shared acorn item catalog.", this);
                return;
            }

            // The int overload of Random.Range excludes its upper bound, so RollAcorns receives a
            // value from 0 to 99.
            var amount = source.Definition.RollAcorns(Random.Range(0, 100));
            if (!spawner.TrySpawn(
                itemDefinition,
                transform.position + DropOffset,
                amount,
                out dropped))
                return;
            // If spawning failed, awarded stays false, so a later confirmation on the
            // still-depleted node tries again.
            awarded = true;
            dropped.GetComponent<ItemPickup>().OnAcornsCollected += Collected;
        }

        private void Collected(UpgradePointWallet wallet, int amount)
        {
            rewardWallet = wallet;
            awardedAmount = amount;
        }
    }
}
