/*
 * Adds a one-roll chance acorn drop to eligible trees in autumn scenes and undoes it when the
 * tree's gather count returns to zero. A static hook attaches the component to every qualifying
 * ResourceNode when a scene loads. Each instance then listens to its node and, once the depleted
 * node is confirmed on the authority, rolls a ticket from AutumnTreeDropRules and spawns a pickup
 * on a win. It records who collected the pickup. On reset it removes any leftover pickup and
 * revokes the recorded acorns.
 */
using CallaDex.Cart;
using CallaDex.Items;
using CallaDex.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Resource
{
    /// <summary>Adds a chance acorn drop to eligible trees in autumn stages.</summary>
    [DisallowMultipleComponent, RequireComponent(typeof(ResourceNode))]
    public sealed class AutumnTreeReward : MonoBehaviour
    {
        private ResourceNode node;
        /// <summary>
        /// Set before the ticket is drawn, so a losing roll is not retried until the next reset.
        /// </summary>
        private bool rolled;
        private Item dropped;
        private UpgradePointWallet collectedWallet;
        private int collectedAmount;
        public Item DroppedAcorn => dropped;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Register()
        {
            // Removing before adding keeps a single subscription even if this initializer runs
            // more than once.
            SceneManager.sceneLoaded -= Loaded;
            SceneManager.sceneLoaded += Loaded;
        }
        private static void Loaded(Scene scene, LoadSceneMode mode) =>
            AttachToScene(scene);
        /// <summary>
        /// Can also be called for a scene that is already loaded; inactive objects are included, so
        /// disabled trees receive the component too.
        /// </summary>
        public static void AttachToScene(Scene scene)
        {
            if (!AutumnTreeDropRules.IsAutumnScene(scene.name)) return;
            foreach (var root in scene.GetRootGameObjects())
                foreach (var candidate in root.GetComponentsInChildren<ResourceNode>(true))
                    if (AutumnTreeDropRules.IsEligible(candidate) &&
                        candidate.GetComponent<AutumnTreeReward>() == null)
                        candidate.gameObject.AddComponent<AutumnTreeReward>();
        }
        private void OnEnable()
        {
            node = GetComponent<ResourceNode>();
            node.OnGatherConfirmed += Confirmed;
            node.OnGatherCountChanged += CountChanged;
        }

        private void OnDisable()
        {
            if (node == null) return;
            node.OnGatherConfirmed -= Confirmed;
            node.OnGatherCountChanged -= CountChanged;
        }

        private void Confirmed(ResourceNode source)
        {
            // Rolls only on the authority, once per depletion, and rechecks eligibility against
            // the current rules.
            if (!NetworkAuthority.IsAuthority || rolled || !source.IsDepleted ||
                !AutumnTreeDropRules.IsEligible(source)) return;
            rolled = true;
            // The int overload of Random.Range excludes its upper bound, giving a ticket from 0 to
            // TicketCount-1, the exact range FromTicket accepts.
            var amount = AutumnTreeDropRules.FromTicket(
                Random.Range(0, AutumnTreeDropRules.TicketCount));
            if (amount == 0) return;
            var spawner = FindAnyObjectByType<ItemSpawner>();
            var item = spawner != null
                ? spawner.Resolve(ItemCategory.Acorn)
                : null;
            // A missing catalog entry or a failed spawn is logged; rolled stays true, so this
            // depletion gets no second attempt.
            if (item == null || !spawner.TrySpawn(
                    item,
                    transform.position +
                        AutumnTreeDropRules.DropOffset,
                    amount,
                    out dropped))
            {
                Debug.LogError("Autumn tree requires the shared acorn pickup catalog and spawner.", this);
                return;
            }
            dropped.GetComponent<ItemPickup>().OnAcornsCollected += Collected;
        }

        private void Collected(UpgradePointWallet wallet, int amount)
        {
            collectedWallet = wallet;
            collectedAmount = amount;
        }

        private void CountChanged(int count)
        {
            if (count != 0) return;
            if (NetworkAuthority.IsAuthority && dropped != null)
            {
                dropped.GetComponent<ItemPickup>().OnAcornsCollected -= Collected;
                dropped.TryTake(dropped.Amount, out _);
                var networkObject = dropped.GetComponent<Unity.Netcode.NetworkObject>();
                if (networkObject != null && networkObject.IsSpawned)
                    networkObject.Despawn();
                else if (Application.isPlaying) Destroy(dropped.gameObject);
                else DestroyImmediate(dropped.gameObject);
            }
            // Only acorns recorded as collected are revoked; an uncollected drop was removed above
            // instead.
            if (NetworkAuthority.IsAuthority && collectedWallet != null)
                collectedWallet.RevokeTreasure(collectedAmount);
            dropped = null;
            collectedWallet = null;
            collectedAmount = 0;
            // Clearing rolled lets the next depletion roll again.
            rolled = false;
        }
    }
}
