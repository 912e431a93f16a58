/*
 * Builds a full-screen upgrade shop panel and keeps it in sync with team upgrade stages and the
 * player's point balance. Open builds the panel once, on first use. It then takes a wallet,
 * rebinds the trade and the hub when the advance link has changed, hides the in-game HUD and
 * suspends gameplay input. Close undoes each of these steps. The tab, the selected kind, the
 * selected stage and the selected skill change only through SelectTab, SelectStage and
 * SelectSkill, and each of these ends in Refresh. Refresh redraws every label and node from
 * TeamUpgradesHub and PlayerUpgradeShopRules.Present. Trade changes and balance changes also call
 * Refresh, and Update closes the panel when its preconditions stop holding.
 */
using System;
using System.Collections.Generic;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace CallaDex.UI
{
    // 강화 상점 — 도구·플레이어·보스 탭으로 나뉜 강화 나무와 선택한 강화의 상세 칸.
    public sealed class PlayerUpgradeShopView : MonoBehaviour
    {
        /// <summary>
        /// Set only by Bind. Open, Update, Purchase and Refresh all treat a missing, inactive or
        /// departing context as a reason to refuse or close.
        /// </summary>
        private MaintenanceContext context;
        private UpgradePointWallet wallet;
        private PlayerUpgradeTrade trade;
        private IAdvanceLink link;
        /// <summary>
        /// The token returned by CursorPolicy.SuspendGameplay in Open. Close disposes it and nulls
        /// it, so it is disposed at most once per open.
        /// </summary>
        private IDisposable inputScope;
        private GameObject panel;
        private TMP_Text balance, title, current, stage, progress, notice;
        private TMP_Text buyCaption, purchasePolicy;
        private Button buy;
        private GameObject detailRoot;
        private RectTransform treeArea;
        /// <summary>
        /// The nodes, artworks and locks arrays are parallel, and each index matches
        /// PlayerUpgradeShopRules.DisplayOrder. Build and Refresh read DisplayOrder[index] for
        /// index 0..8, so DisplayOrder needs at least nine entries.
        /// </summary>
        private readonly UpgradeTreeGraphic[] nodes = new UpgradeTreeGraphic[9];
        private readonly GameObject[] artworks = new GameObject[9];
        private readonly GameObject[] locks = new GameObject[9];
        /// <summary>
        /// Only two tab roots exist because the third tab button, Boss, is built disabled and has
        /// no tree.
        /// </summary>
        private readonly GameObject[] tabRoots = new GameObject[2];
        private readonly GameObject[] tabUnderlines = new GameObject[2];
        private readonly TMP_Text[] tabLabels = new TMP_Text[2];
        private readonly UpgradeTreeGraphic[] skillNodes = new UpgradeTreeGraphic[2];
        private PlayerUpgradeArtwork detailArtwork;
        private TMP_Text applies;
        private int activeTab;
        /// <summary>
        /// -1 means no skill is selected. 0 and 1 index SkillNames and SkillIcons, and they replace
        /// the detail texts in Refresh.
        /// </summary>
        private int selectedSkill = -1;
        private static readonly string[] SkillNames = { "밀치기", "두번베기" };
        private static readonly string[] SkillIcons = { "SwordShove", "SwordDoubleSlash" };
        /// <summary>
        /// 0 means the top node of the selected kind. A value from 1 up to AdvanceRules.MaxStage
        /// means one of the stage nodes built under a player-tab kind.
        /// </summary>
        private uint selectedStage;
        private readonly List<StageNode> stageNodes = new List<StageNode>();
        /// <summary>
        /// Holds each hidden HUD group's alpha from before Open, so that Close can restore the
        /// exact value.
        /// </summary>
        private readonly Dictionary<CanvasGroup, float> hiddenHud = new Dictionary<CanvasGroup, float>();
        private TeamUpgradeKind selected = TeamUpgradeKind.Sword;

        /// <summary>
        /// One entry per stage level under each player-tab kind. Refresh compares Stage with the
        /// kind's pending stage to draw it as filled, open or locked.
        /// </summary>
        private sealed class StageNode
        {
            public TeamUpgradeKind Kind;
            public uint Stage;
            public UpgradeTreeGraphic Graphic;
            public GameObject Icon;
            public GameObject Lock;
        }

        public bool IsOpen => panel != null && panel.activeSelf;
        public bool HasPending => trade?.IsPending == true;
        public TeamUpgradeKind Selected => selected;
        /// <summary>
        /// Shows whatever interactable state the last Refresh gave the buy button, so it can be
        /// stale until the next Refresh.
        /// </summary>
        public bool CanBuy => buy != null && buy.interactable;
        // 이 화면은 환불 동작을 노출하지 않는다.
        public bool CanRefund => false;
        public int ActiveTab => activeTab;

        public void Bind(MaintenanceContext owner) => context = owner;

        /// <summary>
        /// Returns false and changes nothing when there is no context, when the context is inactive
        /// or departing, or when the panel is already open.
        /// </summary>
        public bool Open()
        {
            if (context == null || !context.isActiveAndEnabled || context.IsDeparting || IsOpen) return false;
            // Prefers the GameManager's wallet and falls back to the active cart upgrade manager's
            // wallet. With neither, Open fails before touching the panel.
            wallet = GameManager.Instance != null ? GameManager.Instance.UpgradePoints
                : CartUpgradeManager.Active != null ? CartUpgradeManager.Active.Wallet : null;
            if (wallet == null) return false;
            // The trade and the hub binding are rebuilt only when AdvanceLink.Current differs from
            // the cached link. The old trade is disposed before it is replaced, and the new one's
            // Changed event drives Refresh.
            if (!ReferenceEquals(link, AdvanceLink.Current))
            {
                trade?.Dispose();
                link = AdvanceLink.Current;
                TeamUpgradesHub.Bind(link);
                trade = new PlayerUpgradeTrade(link);
                trade.Changed += Refresh;
            }
            if (panel == null) Build();
            // Each open starts on the tools tab with the details hidden. This has to follow Build,
            // because SelectTab returns early while the panel is null.
            SelectTab(0);
            if (CostumeShopView.Active != null) CostumeShopView.Active.Close();
            panel.SetActive(true);
            // Saves each HUD canvas group's alpha before setting it to zero. Close restores it
            // only for groups that still exist.
            foreach (var hud in FindObjectsByType<InGameHudView>(FindObjectsSortMode.None))
            {
                var group = hud.GetComponent<CanvasGroup>();
                if (group == null) continue;
                hiddenHud[group] = group.alpha;
                group.alpha = 0f;
            }
            // Subscribed here and removed in Close, so balance updates refresh the panel only
            // while it is open.
            wallet.OnBalanceChanged += OnBalance;
            inputScope = CursorPolicy.SuspendGameplay(true);
            // 씬에 EventSystem이 없으면 클릭을 받을 수 있게 직접 만든다.
            if (EventSystem.current == null)
            {
                var eventRoot = new GameObject("Player upgrade input", typeof(EventSystem), typeof(InputSystemUIInputModule));
                eventRoot.transform.SetParent(transform, false);
            }
            // Runs after the panel is active and the wallet is subscribed, so the first frame
            // shows the current balance and stages.
            Refresh();
            return true;
        }

        /// <summary>
        /// Close also runs when the panel is not open. Removing a handler that is not subscribed
        /// does nothing, and hiddenHud is then empty.
        /// </summary>
        public void Close()
        {
            if (wallet != null) wallet.OnBalanceChanged -= OnBalance;
            if (panel != null) panel.SetActive(false);
            // Skips groups whose objects were destroyed while the panel was open, using Unity's
            // null check.
            foreach (var pair in hiddenHud) if (pair.Key != null) pair.Key.alpha = pair.Value;
            hiddenHud.Clear();
            inputScope?.Dispose(); inputScope = null;
        }

        /// <summary>
        /// Closing on disable makes sure the HUD alpha and the suspended input are restored even if
        /// the object is switched off while open.
        /// </summary>
        private void OnDisable() => Close();

        private void OnDestroy()
        {
            Close();
            // Only destruction disposes the trade. Close keeps it, so a reopen on the same link
            // reuses it.
            trade?.Dispose();
        }

        /// <summary>
        /// The new balance is ignored because Refresh reads wallet.Balance directly.
        /// </summary>
        private void OnBalance(int _) => Refresh();

        /// <summary>
        /// Each frame while open, rechecks the conditions Open required, plus whether the link
        /// still has an active run.
        /// </summary>
        private void Update()
        {
            if (!IsOpen) return;
            // 출발하거나 연결·런이 바뀌면 화면을 접는다.
            if (context == null || !context.isActiveAndEnabled || context.IsDeparting
                || !ReferenceEquals(link, AdvanceLink.Current) || !link.Session.IsRunActive) { Close(); return; }
            // Esc는 화면을 닫는 신호다.
            if (CursorPolicy.Focused && !CursorPolicy.CancelConsumed
                && UnityEngine.InputSystem.Keyboard.current?.escapeKey.wasPressedThisFrame == true)
            {
                // Marking the cancel as consumed stops other handlers that check CancelConsumed
                // from also acting on the same Esc press.
                CursorPolicy.ConsumeCancel();
                Close();
            }
        }

        // 구슬을 누르면 그 강화의 정보가 나온다.
        public void Select(TeamUpgradeKind kind) => SelectStage(kind, 0);

        /// <summary>
        /// Out-of-range tabs, and any call before Build, are ignored. Switching tabs clears the
        /// skill and stage selection and hides the detail column.
        /// </summary>
        public void SelectTab(int tab)
        {
            if (tab < 0 || tab > 1 || panel == null) return;
            activeTab = tab;
            selectedSkill = -1;
            selectedStage = 0;
            ShowDetails(false);
            for (var i = 0; i < 2; i++)
            {
                tabRoots[i].SetActive(i == tab);
                tabUnderlines[i].SetActive(i == tab);
                tabLabels[i].color = i == tab ? JourneyTheme.Ink : JourneyTheme.Muted;
            }
            // Each tab gets a default selected kind: Sword for tab 0 and Carry for tab 1. The
            // detail panel stays hidden until a node is pressed.
            selected = tab == 0 ? TeamUpgradeKind.Sword : TeamUpgradeKind.Carry;
            Refresh();
        }

        /// <summary>
        /// Kinds outside Sword..Bow are ignored. The tab is switched first because SelectTab
        /// resets the selection set just after.
        /// </summary>
        private void SelectStage(TeamUpgradeKind kind, uint level)
        {
            // Kinds outside the Sword..Bow range have no node in this panel, so the selection is
            // left unchanged.
            if (kind < TeamUpgradeKind.Sword || kind > TeamUpgradeKind.Bow) return;
            var tab = PlayerUpgradeShopRules.Tab(kind);
            if (tab != activeTab) SelectTab(tab);
            // These assignments must come after SelectTab, which would otherwise reset
            // selectedStage to 0 and hide the details again.
            selected = kind; selectedStage = level; selectedSkill = -1; ShowDetails(true); Refresh();
        }

        /// <summary>
        /// Skills are not purchasable kinds. Sword and stage 0 are placeholders, and Refresh
        /// replaces the detail texts with the skill's name and icon.
        /// </summary>
        private void SelectSkill(int skill)
        {
            selected = TeamUpgradeKind.Sword; selectedStage = 0; selectedSkill = skill;
            ShowDetails(true); Refresh();
        }

        /// <summary>
        /// Before Build there is nothing to show, so the call returns early.
        /// </summary>
        private void ShowDetails(bool visible)
        {
            if (detailRoot == null) return;
            detailRoot.SetActive(visible);
            treeArea.anchorMin = new Vector2(0.02f, 0.04f);
            // With the details visible, the tree shrinks to 0.68 of the width so it does not
            // overlap the detail column, which starts at 0.69. Without them it spans to 0.98.
            treeArea.anchorMax = new Vector2(visible ? 0.68f : 0.98f, 0.84f);
        }

        /// <summary>
        /// Refreshing first makes CanBuy reflect the current balance, pending state and departure
        /// state before the request is sent.
        /// </summary>
        public void Purchase()
        {
            Refresh();
            if (IsOpen && CanBuy && context != null && !context.IsDeparting)
                trade.Send(selected, TradeAction.Purchase);
        }

        /// <summary>
        /// Left empty, which matches CanRefund always returning false.
        /// </summary>
        public void Refund() { }

        /// <summary>
        /// Redraws from current state and does nothing before Build. Every selection change, trade
        /// change and balance change ends here.
        /// </summary>
        private void Refresh()
        {
            if (panel == null) return;
            var value = TeamUpgradesHub.Stage(selected);
            // Present is told the purchase is blocked when there is no context, when the context
            // is departing, or when the link has no active run.
            var present = PlayerUpgradeShopRules.Present(value,
                wallet != null ? wallet.Balance : 0,
                selectedStage, HasPending, context == null || context.IsDeparting || link is not { Session: { IsRunActive: true } });
            balance.text = (wallet != null ? wallet.Balance : 0).ToString();
            title.text = PlayerUpgradeShopRules.Name(selected);
            detailArtwork.Kind = selected;
            stage.text = present.Stages;
            progress.text = present.Progress;
            current.text = present.Effects;
            // The buy button works only for upgrades. A selected skill always disables and hides
            // it.
            buy.interactable = selectedSkill < 0 && present.CanBuy;
            buyCaption.text = present.BuyCaption;
            applies.gameObject.SetActive(selectedSkill < 0);
            buy.gameObject.SetActive(selectedSkill < 0);
            // Shows the first that applies: the pending text, then a non-empty trade notice, then
            // the rules' hint.
            notice.text = HasPending ? "처리 중…" : !string.IsNullOrEmpty(trade?.Notice) ? trade.Notice : present.Hint;
            // Skill selection overrides the title, icon and texts set above, and blanks the stage
            // details.
            if (selectedSkill >= 0)
            {
                title.text = SkillNames[selectedSkill];
                detailArtwork.SetIcon(SkillIcons[selectedSkill]);
                stage.text = "준비 중"; progress.text = ""; current.text = ""; notice.text = "";
            }
            // A top node is highlighted only when no skill is selected, the stage is 0, its kind
            // is the selected one and the details are visible.
            for (var index = 0; index < nodes.Length; index++)
            {
                var kind = PlayerUpgradeShopRules.DisplayOrder[index];
                var item = TeamUpgradesHub.Stage(kind);
                nodes[index].Refresh(selectedSkill < 0 && selectedStage == 0 && kind == selected && detailRoot.activeSelf,
                    item.PendingLocked, item.Pending, AdvanceRules.MaxStage(kind));
                artworks[index].SetActive(!item.PendingLocked);
                locks[index].SetActive(item.PendingLocked);
            }
            // A stage is locked when it lies more than one step beyond the pending stage, and
            // filled once the pending stage reaches it. With pending 1, stage 1 is filled, stage 2
            // is open and stage 3 is locked.
            foreach (var node in stageNodes)
            {
                var pending = TeamUpgradesHub.Stage(node.Kind).Pending;
                var lockedStage = node.Stage > pending + 1;
                node.Graphic.Refresh(selectedSkill < 0 && selected == node.Kind && selectedStage == node.Stage && detailRoot.activeSelf,
                    lockedStage, pending >= node.Stage ? 1u : 0u, 1u);
                node.Icon.SetActive(!lockedStage); node.Lock.SetActive(lockedStage);
            }
            // Skill nodes are always drawn locked with a count of 0 of 1. Only their highlight
            // follows the selection.
            for (var i = 0; i < 2; i++) skillNodes[i].Refresh(selectedSkill == i && detailRoot.activeSelf, true, 0, 1);
        }

        private void Build()
        {
            JourneyUi.Canvas(gameObject, 200).vertexColorAlwaysGammaSpace = true;
            var root = JourneyUi.Rect(transform, "Player upgrade shop", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);
            // The root stretches over the whole canvas with a shade surface, and its GameObject is
            // what IsOpen checks.
            panel = root.gameObject; JourneyUi.Surface(root, JourneyTheme.Shade);
            var notebook = JourneyUi.Rect(root, "Notebook", new Vector2(0.5f,0.5f), new Vector2(0.5f,0.5f), Vector2.zero, Vector2.zero);
            notebook.sizeDelta = new Vector2(1760f, 950f);
            Graphic(notebook, "Cover", UpgradeTreeGraphic.Shape.Frame, Vector2.zero, Vector2.one);
            JourneyUi.Rect(notebook, "Paper", Vector2.zero, Vector2.one, new Vector2(12,15),new Vector2(-12,-15))
                .gameObject.AddComponent<UpgradeTreeGraphic>().Style = UpgradeTreeGraphic.Shape.Paper;
            var back = PlainButton(notebook, "Close", "", new Vector2(0.025f,0.88f), new Vector2(0.09f,0.968f), Close);
            back.targetGraphic = Graphic(back.transform, "Back arrow", UpgradeTreeGraphic.Shape.Back, new Vector2(0.1f,.1f), new Vector2(.9f,.9f));
            Acorn(notebook, new Vector2(0.89f,0.894f), new Vector2(0.925f,0.954f));
            balance = Text(notebook, "Balance", "", 38, new Vector2(0.932f,0.89f), new Vector2(0.97f,0.96f), TextAlignmentOptions.MidlineLeft);
            string[] tabNames = { "Tools", "Player", "Boss" };
            string[] tabLabels = { "도구", "플레이어", "보스" };
            // Three tab buttons 0.145 apart starting at x 0.285: 0.285, 0.43 and 0.575. Only the
            // first two get an underline and a label reference.
            for (var index = 0; index < 3; index++)
            {
                var tab = index; float x = 0.285f + index * 0.145f;
                var button = PlainButton(notebook, "Tab " + tabNames[index], tabLabels[index], new Vector2(x,0.88f), new Vector2(x + 0.13f,0.965f), () => SelectTab(tab));
                if (index < 2)
                {
                    // The local tabLabels string array hides the field of the same name, so the
                    // field needs the this. prefix.
                    this.tabLabels[index] = button.GetComponentInChildren<TMP_Text>(true);
                    var underline = JourneyUi.Rect(button.transform, "Selected", new Vector2(0.14f,0.02f),new Vector2(0.86f,0.02f),Vector2.zero,Vector2.zero);
                    underline.sizeDelta = new Vector2(0,4); JourneyUi.Surface(underline, JourneyTheme.Gold).raycastTarget = false;
                    tabUnderlines[index] = underline.gameObject;
                }
                else
                { button.interactable = false; var label = button.GetComponentInChildren<TMP_Text>(true); label.rectTransform.anchorMax = new Vector2(.7f,1); label.color = JourneyTheme.Muted;
                    var locked = Graphic(button.transform, "Locked", UpgradeTreeGraphic.Shape.Lock, new Vector2(.68f,.26f), new Vector2(.85f,.74f)); locked.color = new Color(.50f,.50f,.47f,1);
                }
            }
            // These initial anchors are the same as the ones ShowDetails(false) sets.
            treeArea = JourneyUi.Rect(notebook, "Tree", new Vector2(0.02f,0.04f), new Vector2(0.98f,0.84f), Vector2.zero, Vector2.zero);
            for (var tab = 0; tab < 2; tab++)
                tabRoots[tab] = JourneyUi.Rect(treeArea, tab == 0 ? "Tools" : "Player", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero).gameObject;
            for (var index = 0; index < nodes.Length; index++)
            {
                var kind = PlayerUpgradeShopRules.DisplayOrder[index]; var tab = PlayerUpgradeShopRules.Tab(kind);
                // Tools-tab nodes step 0.2 from 0.1, so indexes 0..4 sit at 0.1..0.9. Player-tab
                // nodes start counting at index 5, so indexes 5..8 sit at 0.14, 0.38, 0.62 and
                // 0.86.
                float x = tab == 0 ? 0.1f + index * 0.2f : 0.14f + (index - 5) * 0.24f;
                var parent = tabRoots[tab].transform;
                var node = Node(parent, "Upgrade " + kind, new Vector2(x,0.82f), () => Select(kind), out nodes[index]);
                if (tab == 1) node.sizeDelta = Vector2.one * 160f;
                Text(node, "Name", PlayerUpgradeShopRules.Name(kind), 20, new Vector2(0.02f,1.0f), new Vector2(0.98f,1.2f), TextAlignmentOptions.Center);
                // 열린 강화는 그림을, 잠긴 강화는 자물쇠를 보인다.
                artworks[index] = NodeIcon(node, kind.ToString());
                locks[index] = Graphic(node, "Locked", UpgradeTreeGraphic.Shape.Lock, new Vector2(0.28f,0.28f), new Vector2(0.72f,0.72f)).gameObject;
                // Only player-tab kinds get a column of stage nodes below them.
                if (tab != 1) continue;
                for (uint stageLevel = 1; stageLevel <= AdvanceRules.MaxStage(kind); stageLevel++)
                {
                    // Per-iteration copies are needed because a for-loop variable is shared across
                    // iterations. A closure over stageLevel would see its final value.
                    var parentKind = kind;
                    var level = stageLevel;
                    // Each stage sits 0.23 lower than the one above: levels 1, 2 and 3 at y 0.59,
                    // 0.36 and 0.13. The link spans from that y up to the previous node.
                    float y = 0.82f - level * 0.23f;
                    Link(parent, x, y, y + 0.23f);
                    var stageNode = Node(parent, "Stage " + kind + " " + level, new Vector2(x,y), () => SelectStage(parentKind, level), out var graphic);
                    stageNode.sizeDelta = Vector2.one * 160f;
                    stageNodes.Add(new StageNode { Kind = kind, Stage = level, Graphic = graphic, Icon = NodeIcon(stageNode, kind.ToString()), Lock = Graphic(stageNode, "Locked", UpgradeTreeGraphic.Shape.Lock, new Vector2(0.28f,0.28f), new Vector2(0.72f,0.72f)).gameObject });
                }
            }
            // The two skill nodes hang under the first tools column at x 0.1, at y 0.5 and 0.18,
            // linked upward 0.32 each.
            for (var index = 0; index < 2; index++)
            {
                var skill = index;
                float y = 0.5f - index * 0.32f;
                var parent = tabRoots[0].transform; Link(parent, 0.1f, y, y + 0.32f);
                // NodeIcon treats the icon name as an upgrade kind only if it parses as one.
                // Otherwise it is passed to SetIcon.
                NodeIcon(Node(parent, "Skill " + SkillIcons[index], new Vector2(0.1f,y), () => SelectSkill(skill), out skillNodes[index]), SkillIcons[index]);
            }
            // The detail column starts at 0.69, just right of the narrowed tree area.
            var detail = JourneyUi.Rect(notebook, "Selected upgrade", new Vector2(0.69f,0.06f), new Vector2(0.975f,0.84f), Vector2.zero, Vector2.zero);
            detailRoot = detail.gameObject;
            Graphic(detail, "Inspector paper", UpgradeTreeGraphic.Shape.Plate, Vector2.zero,Vector2.one);
            var iconBox = JourneyUi.Rect(detail, "Selected icon", new Vector2(0.5f,0.88f), new Vector2(0.5f,0.88f), Vector2.zero,Vector2.zero);
            iconBox.sizeDelta = new Vector2(90,90);
            detailArtwork = iconBox.gameObject.AddComponent<PlayerUpgradeArtwork>(); detailArtwork.Kind = selected;
            title = Text(detail, "Selected name", "", 32, new Vector2(.08f,.75f),new Vector2(0.92f,0.82f), TextAlignmentOptions.Center);
            stage = Text(detail, "Stage", "", 19, new Vector2(.04f,.65f),new Vector2(.96f,.74f), TextAlignmentOptions.Center);
            progress = Text(detail, "Progress", "", 22, new Vector2(0.04f,0.59f), new Vector2(0.96f,0.65f), TextAlignmentOptions.Center);
            current = Text(detail, "Effects", "", 22, new Vector2(0.05f,0.43f), new Vector2(0.95f,0.59f), TextAlignmentOptions.Center);
            applies = Text(detail, "Applies on departure", "팀 공용 · 다음 구간부터 적용", 18, new Vector2(.04f,.38f), new Vector2(.96f,.43f), TextAlignmentOptions.Center);
            applies.color = JourneyTheme.Muted;
            notice = Text(detail, "Notice", "", 18, new Vector2(.04f,.015f), new Vector2(.96f,.095f), TextAlignmentOptions.Center);
            buy = TreeButton(detail, "Purchase", "", new Vector2(.12f,.27f),new Vector2(.88f,.36f), Purchase, true);
            buyCaption = buy.GetComponentInChildren<TMP_Text>(true);
            purchasePolicy = Text(detail, "Purchase policy", "도토리를 지불한 구매는 환불할 수 없어요", 16, new Vector2(.04f,.095f),new Vector2(.96f,.25f), TextAlignmentOptions.Center);
            purchasePolicy.color = JourneyTheme.Muted;
            // ×는 상세 칸을 닫는다. 구슬을 다시 누르면 돌아온다.
            PlainButton(detail, "Dismiss", "×", new Vector2(.82f,.88f), new Vector2(.94f,.96f), () => ShowDetails(false));
            // The details stay hidden until a node is pressed.
            detailRoot.SetActive(false);
        }

        /// <summary>
        /// Nodes are anchored to a single point, so sizeDelta alone gives their size. The player
        /// tab shrinks them from 188 to 160.
        /// </summary>
        private static RectTransform Node(Transform parent, string name, Vector2 position, UnityAction action, out UpgradeTreeGraphic graphic)
        {
            var node = JourneyUi.Rect(parent, name, position, position, Vector2.zero, Vector2.zero);
            node.sizeDelta = Vector2.one * 188f;
            graphic = node.gameObject.AddComponent<UpgradeTreeGraphic>();
            graphic.Style = UpgradeTreeGraphic.Shape.Node;
            var button = node.gameObject.AddComponent<Button>();
            button.targetGraphic = graphic;
            button.onClick.AddListener(action);
            // Starts from Unity's default color block and changes only the highlighted and pressed
            // tints.
            var colors = ColorBlock.defaultColorBlock;
            colors.highlightedColor = new Color(1f, 0.96f, 0.87f);
            colors.pressedColor = new Color(0.88f, 0.82f, 0.68f);
            button.colors = colors;
            return node;
        }

        private static GameObject NodeIcon(Transform parent, string icon)
        {
            var holder = JourneyUi.Rect(parent, "Icon", new Vector2(.22f,.22f), new Vector2(.78f,.78f), Vector2.zero,Vector2.zero);
            var artwork = holder.gameObject.AddComponent<PlayerUpgradeArtwork>();
            if (Enum.TryParse(icon, out TeamUpgradeKind kind)) artwork.Kind = kind; else artwork.SetIcon(icon);
            return holder.gameObject;
        }

        private static void Link(Transform parent, float x, float lower, float upper)
        {
            // The fixed offsets give a 16-unit-wide line and pull each end in by 87 units.
            var link = JourneyUi.Rect(parent, "Vertical link", new Vector2(x,lower), new Vector2(x,upper), new Vector2(-8,87), new Vector2(8,-87));
            // Raycasts are off so the line never takes clicks meant for the nodes.
            var graphic = link.gameObject.AddComponent<UpgradeTreeGraphic>(); graphic.Style = UpgradeTreeGraphic.Shape.VerticalLink; graphic.raycastTarget = false;
        }

        private static UpgradeTreeGraphic Graphic(Transform parent, string name, UpgradeTreeGraphic.Shape shape, Vector2 min, Vector2 max)
        {
            var graphic = JourneyUi.Rect(parent,name,min,max,Vector2.zero,Vector2.zero).gameObject.AddComponent<UpgradeTreeGraphic>();
            // Decorative graphics ignore raycasts, so clicks reach the buttons beneath or around
            // them.
            graphic.Style = shape; graphic.raycastTarget = false; return graphic;
        }

        private static Button TreeButton(Transform parent, string name, string caption, Vector2 min, Vector2 max, UnityAction action, bool primary = false)
        {
            var rect = JourneyUi.Rect(parent,name,min,max,Vector2.zero,Vector2.zero);
            var graphic = rect.gameObject.AddComponent<UpgradeTreeGraphic>(); graphic.Style = UpgradeTreeGraphic.Shape.Plate;
            var button = rect.gameObject.AddComponent<Button>(); JourneyTheme.Button(button, graphic, primary);
            button.onClick.AddListener(action);
            Text(rect, "Label", caption, 24, new Vector2(.08f,.06f),new Vector2(.92f,.94f), TextAlignmentOptions.Center); return button;
        }

        private static Button PlainButton(Transform parent, string name, string caption, Vector2 min, Vector2 max, UnityAction action)
        {
            var rect = JourneyUi.Rect(parent,name,min,max,Vector2.zero,Vector2.zero);
            // The surface is fully transparent, so only the label shows, and the label is the
            // button's target graphic.
            JourneyUi.Surface(rect, Color.clear);
            var text = Text(rect,"Label",caption,32,Vector2.zero,Vector2.one,TextAlignmentOptions.Center); var button = rect.gameObject.AddComponent<Button>();
            JourneyTheme.Button(button, text, false); button.onClick.AddListener(action); return button;
        }

        private static TMP_Text Text(Transform parent, string name, string value, float size, Vector2 min, Vector2 max, TextAlignmentOptions align = TextAlignmentOptions.MidlineLeft)
        {
            var text = JourneyUi.Label(parent,name,value,size,min,max,align); text.color = JourneyTheme.Ink; return text;
        }
        private static void Acorn(Transform parent, Vector2 min, Vector2 max)
        {
            var image = JourneyUi.Rect(parent,"Acorn",min,max,Vector2.zero,Vector2.zero).gameObject.AddComponent<Image>();
            // Uses the HUD's acorn sprite, keeps its aspect ratio and ignores raycasts.
            image.sprite = InGameHudView.AcornSprite; image.preserveAspect = true; image.raycastTarget = false;
        }
    }
}
