/*
 * Runs the costume shop panel, where the player picks cosmetic items into a draft outfit, previews
 * it on a rig and applies it for points. Open attaches the view to one player's cosmetics and
 * wallet and subscribes to their change events, and to the dedicated shop's results when there is
 * one. Close undoes all of it, so every subscription lives only between those two calls. Item rows
 * are built once from the catalog and reused, and Refresh re-derives visibility, selection marks,
 * prices, balance and the apply button from the draft after each change. Apply takes one of three
 * paths: a dedicated shop request, a client request through the network player, or a direct apply
 * on the authority, and each ends in PurchaseCompleted.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Cart;
using CallaDex.Cosmetics;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Player;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public class CostumeShopView : MonoBehaviour
    {
        const float RotateStep = 45f;
        const string AppliedNotice = "적용 완료";
        const string FailedNotice = "적용 불가";
        const string NoVisualNotice = "아직 겉모습이 준비되지 않은 꾸미기예요.";
        const string ClearCellName = "착용 해제";
        const string BalanceCaption = "보유 포인트 ";
        const string CostCaption = "사용할 포인트 ";
        /// <summary>
        /// Last enabled instance, exposed through Active; OnDisable clears it only if it still
        /// points here, so disabling an older view cannot wipe a newer one.
        /// </summary>
        static CostumeShopView active;

        [SerializeField] CosmeticCatalog catalog;
        [SerializeField] GameObject panelRoot;
        [SerializeField] Transform itemListParent;
        [SerializeField] CostumeShopItemRow itemRowTemplate;
        [SerializeField] TMP_Text balanceLabel;
        [SerializeField] TMP_Text noticeLabel;
        [SerializeField] Button closeButton;
        [SerializeField] Button applyButton;
        [SerializeField] TMP_Text applyLabel;   // 적용 버튼 글씨 — 보유 포인트·금액은 종이에 따로 그린다.
        [SerializeField] TMP_Text costLabel;    // 이번에 사용할 포인트 — 새 종이의 짙은 글씨
        [SerializeField] Button resetButton;
        [SerializeField] Button[] categoryButtons;
        [SerializeField] Button rotateLeft;
        [SerializeField] Button rotateRight;
        [SerializeField] CosmeticPreviewRig preview;

        /// <summary>
        /// Handle from CursorPolicy.SuspendGameplay; Close disposes it, and Open creates it only
        /// when null, so reopening never stacks two suspensions.
        /// </summary>
        IDisposable inputScope;
        PlayerCosmetics cosmetics;
        UpgradePointWallet wallet;
        bool purchasePending;
        /// <summary>
        /// Selected category index, cast straight to CosmeticSlot, so category buttons, clear rows
        /// and slots share one numbering.
        /// </summary>
        int category;
        DedicatedShopState dedicatedShop;
        /// <summary>
        /// Id the dedicated shop returned for the outstanding request; 0 means none.
        /// </summary>
        uint dedicatedRequest;
        readonly List<CostumeShopItemRow> rows = new List<CostumeShopItemRow>();
        /// <summary>
        /// One unequip row per slot, indexed by slot value; a non-null clearRows[0] marks that
        /// BuildRows already ran.
        /// </summary>
        readonly CostumeShopItemRow[] clearRows = new CostumeShopItemRow[3];
        readonly CosmeticOutfitDraft draft = new CosmeticOutfitDraft();
        string defaultNotice = string.Empty;

        public static CostumeShopView Active => active;
        public bool IsOpen { get; private set; }

        void Awake()
        {
            CostumeShopNotebook.Apply(this, panelRoot, itemRowTemplate);
            // The list parent is taken from the template's parent, overriding the serialized
            // value, so spawned rows land beside the template.
            if (itemRowTemplate != null)
                itemListParent = itemRowTemplate.transform.parent;
            if (panelRoot != null)
                panelRoot.SetActive(false);
            // Whatever the label shows at start becomes the notice restored after each selection.
            if (noticeLabel != null)
                defaultNotice = noticeLabel.text;
            WireButtons();
        }

        void WireButtons()
        {
            if (closeButton != null) closeButton.onClick.AddListener(Close);
            if (applyButton != null) applyButton.onClick.AddListener(Apply);
            if (resetButton != null) resetButton.onClick.AddListener(ResetOutfit);
            if (rotateLeft != null) rotateLeft.onClick.AddListener(() => RotatePreview(RotateStep));
            if (rotateRight != null) rotateRight.onClick.AddListener(() => RotatePreview(-RotateStep));
            for (int a = 0; a < categoryButtons.Length; a++)
            {
                // Copy the loop index so each listener captures its own category, not the final
                // value of a.
                int index = a;
                if (categoryButtons[a] != null) categoryButtons[a].onClick.AddListener(() => SelectCategory(index));
            }
        }

        void OnEnable()
        {
            active = this;
        }

        void OnDisable()
        {
            if (active == this) active = null;
            Close();
        }

        void Update()
        {
            if (!IsOpen)
                return;
            // The target's cosmetics component was destroyed while the panel was open, so close to
            // drop the subscriptions.
            if (cosmetics == null)
            {
                Close();
                return;
            }
            // Escape closes only when the cursor policy is focused and nothing has taken the
            // cancel this frame; consuming it keeps other handlers from reacting to the same
            // press.
            if (CursorPolicy.Focused && !CursorPolicy.CancelConsumed
                && Keyboard.current?.escapeKey.wasPressedThisFrame == true)
            {
                CursorPolicy.ConsumeCancel();
                Close();
            }
        }

        /// <summary>본인 화면에서 열었다 성공하면 true. 남의 플레이어나 비정상 상태로 둔 패널이면 false.</summary>
        public bool Open(PlayerCosmetics target, UpgradePointWallet payer)
        {
            if (target == null) return false;
            if (!enabled || !gameObject.activeInHierarchy) return false;
            // Only an explicit false rejects here; the dedicated shop hookup below needs an
            // explicit true.
            if (PlayerOwnership.TryDedicated(target) == false) return false;
            // 상점은 자기만 연다(원칙 11). 다른 플레이어를 훔쳐보는 수단이 되면 안 된다.
            if (IsOpen) Close();
            // IsOpen is set before any setup work so that Refresh does not bail out and the Close
            // in the catch really undoes partial setup; any earlier open was closed just above,
            // dropping its handlers.
            IsOpen = true;
            cosmetics = target;
            wallet = payer;
            try
            {
                bool own = PlayerOwnership.TryDedicated(target) == true;
                if (own)
                {
                    dedicatedShop = DedicatedSessionClient.Active?.Shop;
                    if (dedicatedShop != null)
                        dedicatedShop.OnResult += DedicatedPurchaseCompleted;
                }
                // The draft starts from the player's current cosmetics.
                draft.Load(cosmetics);
                purchasePending = false;
                cosmetics.OnChanged += Refresh;
                if (wallet != null)
                    wallet.OnBalanceChanged += BalanceChanged;
                // Rows are only created on the first open; later opens reuse them.
                BuildRows();
                if (panelRoot != null)
                    panelRoot.SetActive(true);
                if (inputScope == null)
                    inputScope = CursorPolicy.SuspendGameplay(true);
                EnsureEventSystem();
                // Forces canvas layout right after the panel is activated.
                Canvas.ForceUpdateCanvases();
                if (preview != null)
                {
                    preview.UseShopPortrait();
                    preview.Show(cosmetics);
                }
                SetText(noticeLabel, defaultNotice);
                Refresh();
            }
            catch
            {
                // A failure mid-setup closes to undo the subscriptions and the input suspension,
                // then rethrows.
                Close();
                throw;
            }
            return true;
        }

        public void Close()
        {
            // Safe to call repeatedly; OnDisable calls it whether or not the panel is open.
            if (!IsOpen)
                return;
            IsOpen = false;
            if (cosmetics != null)
                cosmetics.OnChanged -= Refresh;
            if (wallet != null)
                wallet.OnBalanceChanged -= BalanceChanged;
            if (dedicatedShop != null)
                dedicatedShop.OnResult -= DedicatedPurchaseCompleted;
            dedicatedShop = null;
            // With the id cleared and the handler removed, a late dedicated result can no longer
            // complete anything.
            dedicatedRequest = 0;
            purchasePending = false;
            cosmetics = null;
            wallet = null;
            draft.ClearAll();
            if (preview != null)
                preview.Hide();
            if (panelRoot != null)
                panelRoot.SetActive(false);
            inputScope?.Dispose();
            inputScope = null;
        }

        void BalanceChanged(int balance)
        {
            Refresh();
        }

        void SelectCategory(int index)
        {
            category = index;
            Refresh();
            if (itemListParent != null)
            {
                // 목록은 위에서부터 시작한다.
                var scroll = itemListParent.GetComponentInParent<ScrollRect>();
                if (scroll != null)
                    scroll.verticalNormalizedPosition = 1f;
            }
        }

        bool InCategory(CosmeticItemDefinition item)
        {
            // Compares the item's equipment slot with the category index; for example, category 1
            // shows items whose EquipmentSlot maps to (CosmeticSlot)1.
            return CosmeticOutfitDraft.EquipmentSlot(item.Slot) == (CosmeticSlot)category;
        }

        void BuildRows()
        {
            // Builds only once, and returns if the clear rows already exist or anything needed to
            // spawn rows is missing.
            if (clearRows[0] != null || catalog == null || itemRowTemplate == null || itemListParent == null)
                return;
            for (int a = 0; a < clearRows.Length; a++)
            {
                // slot is a per-iteration local, so each clear button's listener clears its own
                // slot.
                var slot = (CosmeticSlot)a;
                var row = Instantiate(itemRowTemplate, itemListParent);
                row.name = "Clear " + slot;
                SetText(row.NameLabel, ClearCellName);
                if (row.Icon != null)
                    row.Icon.enabled = false;
                CostumeShopNotebook.BindArtwork(row);
                if (row.ActionButton != null)
                    row.ActionButton.onClick.AddListener(() => ClearSlot(slot));
                clearRows[a] = row;
            }
            foreach (var item in catalog.Items)
            {
                // Null catalog entries get no row.
                if (item == null) continue;
                var row = Instantiate(itemRowTemplate, itemListParent);
                row.name = item.ItemId;
                BindRow(row, item);
                rows.Add(row);
            }
        }

        void BindRow(CostumeShopItemRow row, CosmeticItemDefinition item)
        {
            row.Item = item;
            SetText(row.NameLabel, item.DisplayName);
            if (row.Icon != null)
            {
                row.Icon.sprite = item.Icon;
                row.Icon.enabled = item.Icon != null;
            }
            CostumeShopNotebook.BindArtwork(row);
            if (row.ActionButton != null)
                row.ActionButton.onClick.AddListener(() => SelectItem(item));
        }

        void SelectItem(CosmeticItemDefinition item)
        {
            // Clicking the item already in its slot unequips it; any other item replaces whatever
            // the draft holds for that slot.
            if (draft.Get(item.Slot) == item) draft.Clear(item.Slot);
            else draft.Select(item);
            SetText(noticeLabel, item.HasVisual ? defaultNotice : NoVisualNotice);
            ShowDraft();
        }

        void ClearSlot(CosmeticSlot slot)
        {
            draft.Clear(slot);
            SetText(noticeLabel, defaultNotice);
            ShowDraft();
        }

        void ResetOutfit()
        {
            // Discards draft edits by reloading from the player's actual cosmetics.
            draft.Load(cosmetics);
            SetText(noticeLabel, defaultNotice);
            ShowDraft();
        }

        void ShowDraft()
        {
            if (preview != null)
                preview.SetOutfit(draft);
            Refresh();
        }

        void RotatePreview(float degrees)
        {
            if (preview != null)
                preview.Rotate(degrees);
        }

        void Refresh()
        {
            if (!IsOpen)
                return;
            // Without a wallet the balance reads as 0, so only a draft costing 0 or less can be
            // applied.
            int balance = wallet != null ? wallet.Balance : 0;
            int cost = draft.PurchaseCost(cosmetics);
            // The notebook layout is detected by this child path and switches labels to bare
            // numbers; a balance of 120 shows "120" instead of the caption plus 120.
            bool notebookLayout = panelRoot != null
                && panelRoot.transform.Find("Workshop/Notebook paper") != null;
            SetText(balanceLabel, notebookLayout ? balance.ToString() : BalanceCaption + balance);
            SetText(costLabel, notebookLayout ? "× " + cost : CostCaption + cost);
            foreach (var row in rows)
            {
                // Rows from other categories are hidden rather than destroyed.
                row.gameObject.SetActive(InCategory(row.Item));
                CostumeShopNotebook.Selection(row, draft.Get(row.Item.Slot) == row.Item);
                SetText(row.PriceLabel, cosmetics.Owns(row.Item) ? "보유" : row.Item.Price.ToString());
            }
            for (int a = 0; a < clearRows.Length; a++)
            {
                if (clearRows[a] == null)
                    continue;
                // Only the current category's clear row shows, and it is marked selected when the
                // draft leaves that slot empty.
                clearRows[a].gameObject.SetActive(a == category);
                CostumeShopNotebook.Selection(clearRows[a], draft.Get((CosmeticSlot)a) == null);
            }
            for (int a = 0; a < categoryButtons.Length; a++)
                CostumeShopNotebook.Category(categoryButtons[a], a == category);
            if (applyButton != null)
                applyButton.interactable = !purchasePending && cost <= balance;
            SetText(applyLabel, purchasePending ? "적용 중..." : notebookLayout ? "적용하기     ›" : "적용하기");
        }

        void Apply()
        {
            // Ignores clicks while a request is out or after Close.
            if (purchasePending || cosmetics == null) return;
            if (dedicatedShop != null)
            {
                // Request returns a nonzero id when it is accepted; 0 means it was not sent, and
                // the failure notice shows at once.
                dedicatedRequest = dedicatedShop.Request(5, 0, 0, draft, 0);
                purchasePending = dedicatedRequest != 0;
                if (!purchasePending) SetText(noticeLabel, FailedNotice);
                Refresh();
                return;
            }
            // Clients that are not the authority and have no dedicated shop send the draft through
            // the owning NetworkPlayer and wait for the callback; a missing NetworkPlayer counts
            // as an immediate failure.
            if (!NetworkAuthority.IsAuthority)
            {
                purchasePending = true;
                var player = cosmetics.GetComponentInParent<NetworkPlayer>();
                if (player != null) player.RequestCosmeticOutfit(draft, PurchaseCompleted);
                else PurchaseCompleted(false);
                Refresh();
                return;
            }
            // The authority applies locally and finishes within this call.
            PurchaseCompleted(CosmeticPurchase.TryApply(cosmetics, draft, wallet));
        }

        void PurchaseCompleted(bool success)
        {
            purchasePending = false;
            SetText(noticeLabel, success ? AppliedNotice : FailedNotice);
            Refresh();
        }

        void DedicatedPurchaseCompleted(uint request, bool success)
        {
            // Results count only while a request is pending; a result for id 0 is accepted, as is
            // the one matching the stored request.
            if (purchasePending && (request == 0 || request == dedicatedRequest))
                PurchaseCompleted(success);
        }

        void EnsureEventSystem()
        {
            if (EventSystem.current != null)
                return;
            // Created as a child of this view so it goes away with it, using the Input System UI
            // module.
            var es = new GameObject("CostumeShop EventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule));
            es.transform.SetParent(transform, false);
        }

        static void SetText(TMP_Text label, string text)
        {
            if (label != null)
                label.text = text;
        }
    }
}
