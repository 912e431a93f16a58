/*
 * Interactable station that opens the player upgrade shop view. Install finds or creates both the
 * view and the station under a MaintenanceContext and binds them together. Until Bind has run, the
 * station reports itself as not interactable. In demo builds, the station shows an empty prompt
 * and refuses interaction. SetupDemoPresentation then swaps the sign and collider for a demo
 * stall. When no GameManager exists, Start can begin a campaign run by itself.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.UI;
using UnityEngine;

namespace CallaDex.Stage
{
    // 플레이어 강화 상점.
    public sealed class PlayerUpgradeShopStation : MonoBehaviour, IInteractable, IInteractionRangeLimited
    {
        private PlayerUpgradeShopView view;
        private MaintenanceContext context;

        public Transform Transform => transform;
        public float MaxInteractionRange => 3f;

        /// <summary>
        /// Demo builds show no prompt, which matches IsInteractable being false there.
        /// </summary>
        public string InteractionPrompt => DemoBuild.Enabled ? string.Empty : "플레이어 강화";
        public bool IsInteractable
        {
            get
            {
                // Interaction is refused until Bind supplies both references, while the context is
                // departing, and while the shop is already open, so it cannot be reopened on top
                // of itself.
                return !DemoBuild.Enabled
                    && context != null
                    && context.isActiveAndEnabled
                    && !context.IsDeparting
                    && view != null
                    && !view.IsOpen;
            }
        }

        public void Bind(MaintenanceContext owner, PlayerUpgradeShopView shop)
        {
            context = owner;
            view = shop;
        }

        public bool Interact(GameObject actor)
        {
            // Short-circuit order means view.Open runs only after every check passes. The result
            // is true only if the view actually opened.
            return IsInteractable
                && actor != null
                && PlayerOwnership.CanControl(actor.transform)
                && view.Open();
        }

        public static PlayerUpgradeShopView Install(MaintenanceContext owner)
        {
            // Inactive children are searched too. A station that already exists gets its demo
            // setup even when the view also exists already.
            var station = owner.GetComponentInChildren<PlayerUpgradeShopStation>(true);
            if (station != null)
            {
                station.SetupDemoPresentation();
            }

            var existing = owner.GetComponentInChildren<PlayerUpgradeShopView>(true);
            if (existing != null)
            {
                // An existing view is returned as is, and the station is not re-bound here.
                return existing;
            }

            // The view object is created with a RectTransform because it is a UI object.
            var viewObject = new GameObject("PlayerUpgradeShop", typeof(RectTransform));
            viewObject.transform.SetParent(owner.transform, false);
            var shop = viewObject.AddComponent<PlayerUpgradeShopView>();
            shop.Bind(owner);

            if (station == null)
            {
                var stationObject = new GameObject("PlayerUpgradeShopStation");
                stationObject.transform.SetParent(owner.transform, false);
                // Position is set after parenting, so these are world coordinates, not local ones.
                stationObject.transform.position = new Vector3(24.4f, 0.8f, 11f);
                var stationCollider = stationObject.AddComponent<BoxCollider>();
                stationCollider.size = new Vector3(1.1f, 1.6f, 2.5f);
                stationCollider.center = new Vector3(0f, 0.1f, 0f);
                station = stationObject.AddComponent<PlayerUpgradeShopStation>();
            }
            station.SetupDemoPresentation();
            station.Bind(owner, shop);
            return shop;
        }

        public void SetupDemoPresentation()
        {
            // Outside demo builds this does nothing, so calling it more than once is harmless
            // there.
            if (!DemoBuild.Enabled)
            {
                return;
            }
            var sign = transform.Find("Player upgrade sign");
            if (sign != null)
            {
                sign.gameObject.SetActive(false);
            }
            if (TryGetComponent<BoxCollider>(out var station))
            {
                station.enabled = false;
            }
            DemoUpgradeStall.Install(transform);
        }

        // GameManager 인스턴스가 없을 때만 직접 런을 시작한다.
        private void Start()
        {
            SetupDemoPresentation();
            // The run starts only when no GameManager exists, this peer holds authority and no run
            // is active yet. BeginRun must come before BeginAttempt(1).
            if (GameManager.Instance == null
                && AdvanceLink.Current.IsAuthority
                && !AdvanceLink.Session.IsRunActive)
            {
                AdvanceLink.Current.Authority.BeginRun(RunMode.Campaign, false);
                AdvanceLink.Current.Authority.BeginAttempt(1);
            }
        }
    }
}
