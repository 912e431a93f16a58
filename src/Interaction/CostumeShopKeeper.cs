/*
 * In-arena stall that opens the costume shop window for a player's character. In demo builds it
 * only builds a speech bubble, reports itself as not interactable and shows no prompt. Otherwise
 * an interaction checks that the actor can be controlled, finds the shop window, makes sure the
 * actor carries a PlayerCosmetics, and hands that and the resolved wallet to the window. The
 * prompt is recomputed on each read so it shows the current balance.
 */
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Cosmetics;
using CallaDex.UI;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Interaction
{
    // A stall in the arena that sells costume pieces for upgrade points.
    //
    // The wallet is read from the GameManager's upgrades, or from the
    // fallback manager / CartUpgradeManager.Active when there is no
    // GameManager (the offline Sandbox path).
    [DisallowMultipleComponent]
    public class CostumeShopKeeper : MonoBehaviour, IInteractable, IInteractionRangeLimited
    {
        [Header("Wiring")]
        [Tooltip("Sandbox 단독 실행에서 쓸 상점 창. 비우면 창이 스스로 등록한 것을 쓴다.")]
        [SerializeField] private CostumeShopView fallbackShopView;
        [Tooltip("GameManager 가 없는 Sandbox 단독 실행에서 쓸 매니저. 지갑을 여기서 읽는다.")]
        [SerializeField] private CartUpgradeManager fallbackUpgrades;

        [Header("Interaction")]
        [Tooltip("이 NPC 가 인정하는 최대 사거리(m). 탐지기 사거리와 함께 더 짧은 쪽이 쓰인다.")]
        [SerializeField, Min(0f)] private float maxInteractionRange = 3f;
        [Tooltip("HUD 에 띄울 문구. 비우면 기본 문구를 쓴다.")]
        [SerializeField] private string prompt = "커스터마이징 상점";

        private void Start()
        {
            SetupDemoPresentation();
        }

        /// <summary>
        /// Public so it can run again. It reuses an existing bubble component instead of adding a
        /// second one, and calls Build on each run.
        /// </summary>
        public void SetupDemoPresentation()
        {
            if (!DemoBuild.Enabled)
            {
                return;
            }
            DemoCostumeSpeechBubble bubble = GetComponent<DemoCostumeSpeechBubble>();
            if (bubble == null)
            {
                bubble = gameObject.AddComponent<DemoCostumeSpeechBubble>();
            }
            bubble.Build();
        }

        // ----- IInteractable ------------------------------------------------

        public Transform Transform => transform;

        public float MaxInteractionRange => maxInteractionRange;

        /// <summary>
        /// Also false while the shop window is open, so the keeper cannot be used again until the
        /// window closes.
        /// </summary>
        public bool IsInteractable
        {
            get
            {
                if (DemoBuild.Enabled)
                {
                    return false;
                }
                CostumeShopView shop = ShopView;
                return shop != null && !shop.IsOpen;
            }
        }

        // Shown before an actor interacts, so it can carry the balance.
        public string InteractionPrompt
        {
            get
            {
                if (DemoBuild.Enabled)
                {
                    return string.Empty;
                }
                if (ShopView == null)
                {
                    return "상점을 열 수 없다";
                }
                UpgradePointWallet wallet = Wallet;
                // Without a wallet the balance is left out and only the base prompt shows.
                return wallet == null ? prompt : $"{prompt} (보유 {wallet.Balance}점)";
            }
        }

        public bool Interact(GameObject actor)
        {
            if (DemoBuild.Enabled)
            {
                return false;
            }
            // The control check runs before the shop and null-actor checks. Even if it accepts a
            // null transform, the actor check below still returns false.
            if (!PlayerOwnership.CanControl(actor != null ? actor.transform : null))
            {
                return false;
            }
            CostumeShopView shop = ShopView;
            if (shop == null)
            {
                Debug.LogWarning(
                    "CostumeShopKeeper: 상점 창을 찾지 못해 열 수 없다. 씬에 CostumeShopView 가 있는지 확인할 것.", this);
                return false;
            }
            if (actor == null)
            {
                return false;
            }
            // The wearer component is added when the actor has none.
            PlayerCosmetics wearer = actor.GetComponentInChildren<PlayerCosmetics>();
            if (wearer == null)
            {
                wearer = actor.AddComponent<PlayerCosmetics>();
            }
            // The window's own result is passed back. The wallet may be null when no manager is
            // found.
            return shop.Open(wearer, Wallet);
        }

        /// <summary>
        /// Unity's null comparison treats a destroyed view as missing, so Active is used instead.
        /// </summary>
        private CostumeShopView ShopView => fallbackShopView != null ? fallbackShopView : CostumeShopView.Active;

        // The GameManager's upgrades first; the fallbacks only when there are none.
        private UpgradePointWallet Wallet
        {
            get
            {
                // GameManager takes priority; the serialized fallback comes next, and Active is
                // used only when both are absent.
                CartUpgradeManager upgrades = GameManager.Instance != null
                    ? GameManager.Instance.CartUpgrades : null;
                CartUpgradeManager resolved = upgrades != null
                    ? upgrades
                    : (fallbackUpgrades != null ? fallbackUpgrades : CartUpgradeManager.Active);
                return resolved != null ? resolved.Wallet : null;
            }
        }
    }
}
