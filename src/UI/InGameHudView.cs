/*
 * Builds a screen-space overlay HUD entirely in code, once per instance, then keeps it current by
 * polling. EnsureBuilt creates rects, paper backgrounds, labels and filled bars and hands them to
 * separate view components that drive their content. After that, Update throttles two jobs to
 * every quarter second of unscaled time: finding the stage, king and maintenance context in this
 * object's own scene and rebinding cancel input, and updating the challenge release warning. Every
 * frame it decides whether the canvas shows and refreshes the challenge progress panel. Bind lets
 * a caller supply a StageContext, which then takes priority over the scene search.
 */
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Stage;
using System;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using AdvanceSessionLink = CallaDex.Network.Advance.AdvanceLink;
using RoomPhase = CallaDex.Network.RoomPhase;

namespace CallaDex.UI
{
    /// <summary>
    /// One per GameObject: several sibling views further down are added with a plain AddComponent
    /// rather than a lookup, so only the per-instance built flag keeps them from being added twice.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class InGameHudView : MonoBehaviour
    {
        /// <summary>
        /// Every anchored position and size passed to Rect below is in units of this reference
        /// resolution, and ConfigureScale applies it to a scaler.
        /// </summary>
        public static readonly Vector2 ReferenceResolution = new Vector2(1600f, 900f);
        /// <summary>
        /// If left unassigned, EnsureBuilt falls back to the TeamSignalAssets resource font and
        /// then to the TMP default. It must be resolved before any Label call, because Label copies
        /// it into each text.
        /// </summary>
        [SerializeField] private TMP_FontAsset font;
        /// <summary>
        /// Passed as is to InteractionPromptView.ConfigurePresentation.
        /// </summary>
        [SerializeField] private InteractionPromptConfig interactionPromptConfig;
        private Canvas canvas; private KingMoodGauge mood; private KingComplaintBubble complaintBubble;
        /// <summary>
        /// When context is non-null, RefreshStage takes stage and king from it every tick.
        /// Otherwise stage and stageKing come from a search of this scene, and maintenance is
        /// searched only while no stage is known.
        /// </summary>
        private StageManager stage; private KingManager stageKing; private StageContext context; private MaintenanceContext maintenance;
        /// <summary>
        /// built guards EnsureBuilt. nextResolve is the unscaled-time deadline for the next stage
        /// and input resolve. boundInput is the InputManager whose OnCancelInput currently holds
        /// HandleCancel.
        /// </summary>
        private bool built; private float nextResolve; private InputManager boundInput;
        private RectTransform challengeProgressPanel; private TMP_Text challengeProgressLabel;
        private RectTransform challengeWarningPanel; private TMP_Text challengeWarningLabel; private float nextChallengeWarning;
        /// <summary>
        /// Lazily created caches shared by every instance. They are created with HideAndDontSave,
        /// so they survive scene loads and are not saved.
        /// </summary>
        private static Sprite stageLeafSprite; private static Sprite acornSprite; private static Sprite barSprite;

        /// <summary>
        /// Bind also calls EnsureBuilt, so binding before Awake still finds the views in place.
        /// </summary>
        private void Awake() => EnsureBuilt();

        /// <summary>
        /// A null scaler is ignored. Expand picks the smaller of the two axis scales, so the whole
        /// 1600x900 area stays visible. At 2560x1080 the scale is min(1.6, 1.2) = 1.2, giving a
        /// canvas about 2133x900 with extra width at the sides.
        /// </summary>
        public static void ConfigureScale(CanvasScaler scaler)
        {
            if (scaler == null) return; scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = ReferenceResolution; scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
        }

        /// <summary>
        /// built is set before anything is created, so every later call returns at once. The
        /// hierarchy is built once and never torn down here.
        /// </summary>
        public void EnsureBuilt()
        {
            if (built) return; built = true;
            transform.localScale = Vector3.one;
            canvas = GetComponent<Canvas>(); if (canvas == null) canvas = gameObject.AddComponent<Canvas>();
            // Sorting order 10 draws this HUD above overlay canvases with a lower order.
            canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 10;
            var scaler = GetComponent<CanvasScaler>(); if (scaler == null) scaler = gameObject.AddComponent<CanvasScaler>(); ConfigureScale(scaler);
            // The group never takes input, and each Box and Label also turns raycastTarget off, so
            // clicks pass through the whole HUD.
            var group = GetComponent<CanvasGroup>(); if (group == null) group = gameObject.AddComponent<CanvasGroup>(); group.interactable = false; group.blocksRaycasts = false;
            if (font == null) font = Resources.Load<TeamSignalAssets>("TeamSignalAssets")?.font ?? TMP_Settings.defaultFontAsset;

            // The header sits at the top-left, with its top-left corner inset 24 units on both
            // axes.
            var header = Rect("StageHeader", transform, new Vector2(0f, 1f), new Vector2(24f, -24f), new Vector2(192f, 74f));
            // The paper is created before the icon and label, so it is the first child and draws
            // behind them.
            BoundPaper(header, "Background");
            var icon = Box("Leaf", header, new Vector2(0f, .5f), new Vector2(24f, -2f), new Vector2(36f, 46f), Color.white);
            icon.sprite = StageLeafSprite; icon.preserveAspect = true;
            // The text starts empty and auto-sizes between 20 and 24 once StageHeaderView, bound
            // on the next line, writes to it.
            var label = Label("Label", header, new Vector2(0f, .5f), new Vector2(70f, -2f), new Vector2(100f, 48f), "", 24f); label.enableAutoSizing = true; label.fontSizeMin = 20f; label.fontSizeMax = 24f; label.alignment = TextAlignmentOptions.MidlineLeft; JourneyTypography.ApplyWeight(label); label.color = HudPlate.Ink;
            var headerView = GetComponent<StageHeaderView>(); if (headerView == null) headerView = gameObject.AddComponent<StageHeaderView>(); headerView.BindViews(label);

            var moodRoot = Rect("KingMood", transform, new Vector2(.5f,1f), new Vector2(0,-24), new Vector2(520,118));
            BoundPaper(moodRoot, "MoodPanelBackground");
            var medal = Rect("Medal", moodRoot, new Vector2(0,1), new Vector2(26,-20), new Vector2(50,50)).gameObject.AddComponent<RoyalWarningGraphic>();
            medal.Style = RoyalWarningGraphic.Shape.Crown; medal.raycastTarget = false;
            medal.MedalBackground = JourneyTheme.Ink;
            var moodTitle = Label("Title", moodRoot, new Vector2(0,1), new Vector2(94,-27), new Vector2(220,36), "왕의 심기", 24); moodTitle.alignment = TextAlignmentOptions.MidlineLeft; JourneyTypography.ApplyWeight(moodTitle); moodTitle.color = HudPlate.Ink;
            var moodValue = Label("Value", moodRoot, new Vector2(1,1), new Vector2(-34,-27), new Vector2(154,36), "—", 24); moodValue.alignment = TextAlignmentOptions.MidlineRight; moodValue.color = HudPlate.Ink;
            // The rounded track is also a Mask with its graphic shown, so the fill inside is
            // clipped to the rounded corners while the track colour stays visible around it.
            var track = Rect("Track", moodRoot, new Vector2(.5f,0), new Vector2(3,23), new Vector2(458,23)); var trackImage = track.gameObject.AddComponent<RoundedGradientGraphic>(); trackImage.TopColor = trackImage.BottomColor = new Color32(99,77,68,255); trackImage.CornerRadius = 11f; trackImage.raycastTarget = false; track.gameObject.AddComponent<Mask>().showMaskGraphic = true;
            // 454x19 inside a 458x23 track leaves a 2-unit margin on every side. The fill is
            // Horizontal with origin 0, so it grows from the left as fillAmount rises.
            var fill = Box("Fill", track.transform, new Vector2(.5f,.5f), Vector2.zero, new Vector2(454,19), Color.white); fill.sprite = HudBarSprite; fill.type = Image.Type.Filled; fill.fillMethod = Image.FillMethod.Horizontal; fill.fillOrigin = 0;
            // The third view is passed as null. The gauge is cleared right away so that it stays
            // unbound until Bind or RefreshStage supplies a king.
            mood = moodRoot.gameObject.AddComponent<KingMoodGauge>(); mood.BindViews(fill, moodValue, null); mood.ClearBinding();
            // The anchor and pivot are both at the right middle, so a +136 offset puts the label's
            // right edge 136 units past the panel. With width 120, it spans 16 to 136 units
            // outside the panel.
            var loss = Label("HeadLoss", moodRoot, new Vector2(1,.5f), new Vector2(136,0), new Vector2(120,50), "", 30); loss.color = new Color(1.00f,0.42f,0.36f); JourneyTypography.ApplyWeight(loss); loss.alignment = TextAlignmentOptions.MidlineLeft;
            // The popup is registered with the gauge and then given its own label; both links are
            // made here.
            mood.BindLossPopup(loss.gameObject.AddComponent<KingMoodLossPopup>());
            loss.GetComponent<KingMoodLossPopup>().BindLabel(loss);

            // The mood panel spans -24 to -142 from the top, so this banner at -158 leaves a
            // 16-unit gap below it.
            var executionRoot = Rect("ExecutionBanner", transform, new Vector2(0.5f,1f), new Vector2(0,-158), new Vector2(520,56));
            var executionLabel = Label("Label", executionRoot, new Vector2(0.5f,.5f), Vector2.zero, new Vector2(496,40), "", 24); executionLabel.alignment = TextAlignmentOptions.Center; JourneyTypography.ApplyWeight(executionLabel);
            ExecutionBannerPaper.Apply(executionRoot, executionLabel);
            gameObject.AddComponent<ExecutionBannerView>().BindViews(executionRoot.gameObject, executionLabel);

            // The banner ends at -214, so the boss panel at -222 leaves an 8-unit gap.
            var bossRoot = Rect("BossHealth", transform, new Vector2(0.5f,1f), new Vector2(0,-222), new Vector2(520,70));
            BoundPaper(bossRoot, "Background");
            var bossTitle = Label("Title", bossRoot, new Vector2(0f,1f), new Vector2(34,-5), new Vector2(220,36), "매머드", 24); bossTitle.alignment = TextAlignmentOptions.MidlineLeft; JourneyTypography.ApplyWeight(bossTitle); bossTitle.color = HudPlate.Ink;
            var bossValue = Label("Value", bossRoot, new Vector2(1f,1f), new Vector2(-34,-5), new Vector2(210,36), "250 / 250", 24); bossValue.alignment = TextAlignmentOptions.MidlineRight; bossValue.color = HudPlate.Ink;
            var bossTrack = Rect("Track", bossRoot, new Vector2(.5f,0f), new Vector2(3,10), new Vector2(458,19)); var bossTrackImage = bossTrack.gameObject.AddComponent<RoundedGradientGraphic>(); bossTrackImage.TopColor = bossTrackImage.BottomColor = new Color32(99,77,68,255); bossTrackImage.CornerRadius = 9f; bossTrackImage.raycastTarget = false; bossTrack.gameObject.AddComponent<Mask>().showMaskGraphic=true;
            var bossFill = Box("Fill", bossTrack.transform, new Vector2(.5f,.5f), Vector2.zero, new Vector2(454,15), new Color32(164,65,58,255)); bossFill.sprite = HudBarSprite; bossFill.type = Image.Type.Filled; bossFill.fillMethod = Image.FillMethod.Horizontal; bossFill.fillOrigin=0;
            // BossHealthHud receives the root object, the red fill and the value label, which
            // starts with fixed text until it is updated.
            gameObject.AddComponent<BossHealthHud>().BindViews(bossRoot.gameObject, bossFill, bossValue);

            // The root is a zero-size point at screen centre, and KingComplaintBubble receives the
            // bubble rect.
            var bubbleRoot = Rect("KingComplaint", transform, new Vector2(0.5f,0.5f), Vector2.zero, Vector2.zero);
            complaintBubble = bubbleRoot.gameObject.AddComponent<KingComplaintBubble>();
            var bubble = Box("Bubble", bubbleRoot, new Vector2(0.5f,0.5f), Vector2.zero, new Vector2(440,60), new Color(.98f,.96f,.90f,.96f));
            // A bottom-centre pivot keeps the bubble's bottom edge fixed, so it grows upward when
            // it is resized.
            bubble.rectTransform.pivot = new Vector2(0.5f,0);
            var bubbleLabel = Label("Line", bubble.transform, new Vector2(0.5f,0.5f), Vector2.zero, new Vector2(412,44), "", 24); bubbleLabel.color = new Color(.32f,.08f,.06f); JourneyTypography.ApplyWeight(bubbleLabel); bubbleLabel.alignment = TextAlignmentOptions.Center;
            complaintBubble.BindViews(bubble.rectTransform, bubbleLabel);

            // The anchor (1,1) with offset (-24,-24) puts the panel's top-right corner 24 units in
            // from the screen's top-right.
            var points = Rect("TeamPoints", transform, Vector2.one, new Vector2(-24,-24), new Vector2(136,74));
            BoundPaper(points, "Background");
            var acorn = Box("Acorn", points, new Vector2(0f,.5f), new Vector2(20f,-2f), new Vector2(40f,48f), Color.white);
            acorn.sprite = AcornSprite;
            acorn.preserveAspect = true;
            var pointsLabel = Label("Label", points, new Vector2(0f,.5f), new Vector2(72f,-2f), new Vector2(44,40), "—", 26f); pointsLabel.enableAutoSizing = true; pointsLabel.fontSizeMin = 18f; pointsLabel.fontSizeMax = 26f; pointsLabel.alignment = TextAlignmentOptions.MidlineLeft; pointsLabel.color = HudPlate.Ink;
            points.gameObject.AddComponent<TeamPointsLabel>().BindLabel(pointsLabel);
            // The panel is hidden only when the scene name parses to Tutorial. A name that does
            // not parse as a SceneId leaves it visible.
            points.gameObject.SetActive(SceneFlowManager.TryParseSceneId(gameObject.scene.name, out SceneId id) == false || id != SceneId.Tutorial);

            // The points panel covers -160 to -24 from the right edge, so this 176-wide panel,
            // ending at -176, sits 16 units to its left.
            challengeProgressPanel = Rect("ChallengeProgress", transform, Vector2.one, new Vector2(-176f, -24f), new Vector2(176f, 74f));
            BoundPaper(challengeProgressPanel, "Background");
            challengeProgressLabel = Label("Label", challengeProgressPanel, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(160f, 40f), "전진 0 m", 23f);
            challengeProgressLabel.enableAutoSizing = true; challengeProgressLabel.fontSizeMin = 17f; challengeProgressLabel.fontSizeMax = 23f;
            challengeProgressLabel.color = HudPlate.Ink; challengeProgressLabel.alignment = TextAlignmentOptions.Center;

            challengeWarningPanel = Rect("ChallengeReleaseWarning", transform, Vector2.one, new Vector2(-176f, -226f), new Vector2(360f, 84f));
            BoundPaper(challengeWarningPanel, "Background");
            challengeWarningLabel = Label("Label", challengeWarningPanel, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(338f, 68f), "", 19f);
            challengeWarningLabel.enableAutoSizing = true; challengeWarningLabel.fontSizeMin = 15f; challengeWarningLabel.fontSizeMax = 19f;
            challengeWarningLabel.alignment = TextAlignmentOptions.Center; challengeWarningLabel.color = HudPlate.Ink;
            // The warning starts hidden. Only RefreshChallengeWarning turns it on.
            challengeWarningPanel.gameObject.SetActive(false);

            var crosshair = Rect("Crosshair", transform, new Vector2(0.5f,0.5f), Vector2.zero, new Vector2(32,32));
            var horizontal = Box("Horizontal", crosshair, new Vector2(0.5f,0.5f), Vector2.zero, new Vector2(20,2), Color.white);
            var vertical = Box("Vertical", crosshair, new Vector2(0.5f,0.5f), Vector2.zero, new Vector2(2,20), Color.white);
            crosshair.gameObject.AddComponent<Crosshair>().BindStrokes(horizontal, vertical);

            // The charge arc sits on a square rect equal to StaminaGauge's reference
            // size (240), which pins it dead onto the centre red dot.
            var arcRect = Rect("StaminaArc", crosshair, new Vector2(0.5f,0.5f), Vector2.zero, new Vector2(240,240));
            // StaminaArcGraphic must be present on this object once StaminaGauge is added;
            // otherwise staminaArc is null and the next line throws.
            arcRect.gameObject.AddComponent<StaminaGauge>();
            var staminaArc = arcRect.GetComponent<StaminaArcGraphic>();
            staminaArc.raycastTarget = false;
            staminaArc.enabled = false;

            // The ring is 64 units square on the crosshair centre and starts disabled.
            var gatherRing = Rect("GatherRing", crosshair, new Vector2(0.5f,0.5f), Vector2.zero, new Vector2(64,64))
                .gameObject.AddComponent<StaminaRingGraphic>();
            gatherRing.raycastTarget = false;
            gatherRing.enabled = false;

            var gatherIndicator = gameObject.AddComponent<GatherProgressIndicator>();
            gatherIndicator.BindRingViews(null, gatherRing);

            // The four status rows sit at -466, -500, -534 and -568, exactly 34 units apart, so
            // the 34-tall labels stack without gaps.
            var movementSlot = Label("SlotMovementBuff", transform, new Vector2(0f,1f), new Vector2(28,-466), new Vector2(300,34), "", 22f);
            var movementTribute = Label("TributeMovementBuff", transform, new Vector2(0f,1f), new Vector2(28,-500), new Vector2(300,34), "", 22f);
            movementSlot.alignment = movementTribute.alignment = TextAlignmentOptions.MidlineLeft;
            movementSlot.color = new Color32(164,246,216,255); movementTribute.color = new Color32(255,221,140,255);
            // A dark outline of .16 is set on both labels; the rows below repeat the same outline.
            movementSlot.outlineWidth = movementTribute.outlineWidth = .16f; movementSlot.outlineColor = movementTribute.outlineColor = new Color32(24,32,30,220);

            var movementBuffHud = gameObject.AddComponent<MovementBuffHud>();
            movementBuffHud.BindViews(movementSlot, movementTribute);

            var combatStatus = Label("CombatStatus", transform, new Vector2(0f,1f), new Vector2(28,-534), new Vector2(340,34), "", 22f);
            var sprintStatus = Label("SprintCharge", transform, new Vector2(0f,1f), new Vector2(28,-568), new Vector2(340,34), "", 22f);
            combatStatus.alignment = sprintStatus.alignment = TextAlignmentOptions.MidlineLeft;
            combatStatus.color = new Color32(214,236,255,255); sprintStatus.color = new Color32(255,246,214,255);
            combatStatus.outlineWidth = sprintStatus.outlineWidth = .16f; combatStatus.outlineColor = sprintStatus.outlineColor = new Color32(24,32,30,220);
            // Combat and sprint rows start inactive and are handed to MovementBuffHud with the
            // buff rows.
            combatStatus.gameObject.SetActive(false); sprintStatus.gameObject.SetActive(false);
            movementBuffHud.BindStatusViews(combatStatus, sprintStatus);

            // The prompt sits 80 units below screen centre, under the crosshair.
            var prompt = Rect("InteractionPrompt", transform, new Vector2(0.5f,0.5f), new Vector2(0f,-80f), new Vector2(448f,76f));
            BoundPaper(prompt, "Background");
            var promptLabel = Label("Label", prompt, new Vector2(0.5f,0.5f), Vector2.zero, new Vector2(420f,60f), "", 22f); promptLabel.alignment = TextAlignmentOptions.Center; promptLabel.color = HudPlate.Ink;
            var promptView = gameObject.AddComponent<InteractionPromptView>(); promptView.BindViews(prompt.gameObject, promptLabel); promptView.ConfigurePresentation(interactionPromptConfig); promptView.enabled = true;

            // This first refresh makes the initial frame correct. The warning is not refreshed
            // here; nextChallengeWarning starts at zero, so the first Update handles it.
            RefreshStage(); RefreshVisibility(); RefreshChallengeProgress();
        }

        /// <summary>
        /// The paper is created at zero anchor and zero size and styled by NameplatePaper.
        /// parent.sizeDelta must already be set. The multiplier scales with panel height: 522/74 is
        /// about 7.05 and 522/118 is about 4.42.
        /// </summary>
        private static void BoundPaper(RectTransform parent, string name)
        {
            var paper = Rect(name, parent, Vector2.zero, Vector2.zero, Vector2.zero);
            WaitingRoomPaperLayout.NameplatePaper(paper);
            var image = paper.GetComponent<Image>();
            if (image != null) image.pixelsPerUnitMultiplier = 522f / parent.sizeDelta.y;
        }

        /// <summary>
        /// The crop rect is in texture pixels. A missing texture yields null, which is not cached,
        /// so the load is retried on the next access.
        /// </summary>
        private static Sprite StageLeafSprite => stageLeafSprite != null ? stageLeafSprite : stageLeafSprite = IconSprite("UI/HudStageLeaf", new Rect(369, 178, 612, 869));

        internal static Sprite AcornSprite => acornSprite != null ? acornSprite : acornSprite = IconSprite("UI/HudAcorn", new Rect(286, 191, 757, 806));

        /// <summary>
        /// The sprite has a centred pivot, 100 pixels per unit and a FullRect mesh. A missing
        /// resource returns null rather than throwing.
        /// </summary>
        private static Sprite IconSprite(string resource, Rect bounds)
        {
            var texture = Resources.Load<Texture2D>(resource);
            if (texture == null) return null;
            var sprite = Sprite.Create(texture, bounds, new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.FullRect);
            sprite.hideFlags = HideFlags.HideAndDontSave;
            return sprite;
        }

        /// <summary>
        /// Image.Type.Filled needs a sprite for fillAmount to take effect, so both bars use this
        /// shared 1x1 sprite.
        /// </summary>
        private static Sprite HudBarSprite
        {
            get
            {
                // An identity sprite, not Texture2D.whiteTexture: the fill's own
                // color lands on it unfiltered.
                if (barSprite == null)
                {
                    barSprite = Sprite.Create(Texture2D.whiteTexture, new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
                    barSprite.name = "HudWhite"; barSprite.hideFlags = HideFlags.HideAndDontSave;
                }
                return barSprite;
            }
        }

        /// <summary>
        /// Passing null clears the context, stage and king and unbinds the gauge and bubble. The
        /// next resolve tick then falls back to searching this scene.
        /// </summary>
        public void Bind(StageContext value)
        {
            EnsureBuilt(); context = value; stage = value != null ? value.Stage : null; stageKing = value != null ? value.King : null;
            if (value != null) mood.Bind(value.King); else mood.ClearBinding();
            complaintBubble.Bind(stageKing);
            RefreshVisibility();
        }

        /// <summary>
        /// Both throttles run on unscaled time, so they keep ticking while timeScale is zero. Their
        /// deadlines start at zero, so the first Update runs both at once.
        /// </summary>
        private void Update()
        {
            if (Time.unscaledTime >= nextResolve) { nextResolve = Time.unscaledTime + .25f; RefreshStage(); BindInput(); }
            RefreshVisibility();
            RefreshChallengeProgress();
            if (Time.unscaledTime >= nextChallengeWarning) { nextChallengeWarning = Time.unscaledTime + .25f; RefreshChallengeWarning(); }
        }
        /// <summary>
        /// Input is dropped on disable. It is bound again by the first resolve tick after the
        /// component is re-enabled.
        /// </summary>
        private void OnDisable() => UnbindInput();
        private void OnDestroy() => UnbindInput();

        /// <summary>
        /// The handler is removed from the previous manager before being added to the new one, so
        /// it is never subscribed twice. A null resolve leaves nothing bound.
        /// </summary>
        private void BindInput()
        {
            InputManager resolved = InputManager.Resolve();
            if (resolved == boundInput) return;
            UnbindInput(); boundInput = resolved;
            if (boundInput != null) boundInput.OnCancelInput += HandleCancel;
        }
        private void UnbindInput() { if (boundInput != null) boundInput.OnCancelInput -= HandleCancel; boundInput = null; }

        /// <summary>
        /// Cancel is ignored while the HUD is hidden. The pause view is added on first use and
        /// reused afterwards.
        /// </summary>
        private void HandleCancel()
        {
            if (canvas == null || !canvas.enabled) return;
            PauseNotebookView view = GetComponent<PauseNotebookView>(); if (view == null) view = gameObject.AddComponent<PauseNotebookView>(); view.Open();
        }

        /// <summary>
        /// With a context, the early return skips both scene searches and the maintenance lookup.
        /// Found objects are kept, but because Unity's == treats destroyed objects as null, a
        /// destroyed stage or king is searched for again.
        /// </summary>
        private void RefreshStage()
        {
            if (context != null)
            {
                stage = context.Stage;
                mood.Bind(context.King);
                complaintBubble.Bind(context.King);
                return;
            }
            // Only candidates in this object's own scene qualify, and the first match wins.
            if (stage == null) foreach (StageManager candidate in SceneObjects<StageManager>.Active) if (candidate.gameObject.scene == gameObject.scene) { stage = candidate; break; }
            if (stageKing == null) foreach (KingManager candidate in SceneObjects<KingManager>.Active) if (candidate.gameObject.scene == gameObject.scene) { stageKing = candidate; break; }
            if (stage == null && maintenance == null)
                foreach (MaintenanceContext candidate in FindObjectsByType<MaintenanceContext>(FindObjectsSortMode.None))
                    if (candidate.gameObject.scene == gameObject.scene) { maintenance = candidate; break; }
            mood.Bind(stageKing);
            complaintBubble.Bind(stageKing);
        }
        private void RefreshVisibility()
        {
            if (canvas == null) return;
            IRoomSession session = RoomSession.Current;
            bool active = stage != null && (stage.CurrentState == StageStateType.Prepare || stage.CurrentState == StageStateType.InProgress);
            bool maintenanceActive = stage == null && maintenance != null && maintenance.isActiveAndEnabled;
            // The HUD shows only during Prepare or InProgress, or in an active maintenance context
            // when no stage was found. On top of that, there must be no active room session, or
            // the session must be in the Stage phase.
            canvas.enabled = (active || maintenanceActive) && (!session.IsActive || session.Phase == RoomPhase.Stage);
            // Hiding the HUD also closes any open pause view.
            if (!canvas.enabled) GetComponent<PauseNotebookView>()?.Close();
            // The mood gauge is hidden during maintenance and shown otherwise. SetActive runs only
            // when the state actually differs.
            if (mood != null && mood.gameObject.activeSelf == maintenanceActive) mood.gameObject.SetActive(!maintenanceActive);
        }

        /// <summary>
        /// Integer division truncates toward zero, so 12345 cm gives 123 and 123456700 cm gives
        /// 1,234,567, always with invariant comma grouping.
        /// </summary>
        public static string ChallengeProgressText(uint centimeters)
            => "전진 " + (centimeters / 100).ToString("N0", CultureInfo.InvariantCulture) + " m";

        private void RefreshChallengeProgress()
        {
            if (challengeProgressPanel == null) return;
            AdvanceSession session = AdvanceSessionLink.Session;
            // A null Run makes Mode null, which is never equal to Challenge, so the panel hides.
            bool show = session.Run?.Mode == RunMode.Challenge && session.IsRunActive;
            challengeProgressPanel.gameObject.SetActive(show);
            if (show) challengeProgressLabel.text = ChallengeProgressText(session.ChallengeProgress?.BestForwardCm ?? 0);
        }

        /// <summary>
        /// Every early exit hides the panel, so it shows only when all checks pass and a speed is
        /// known.
        /// </summary>
        private void RefreshChallengeWarning()
        {
            if (challengeWarningPanel == null) return;
            AdvanceSession session = AdvanceSessionLink.Session;
            Transform local = LocalPlayer.Find();
            PlayerExecutionState execution = local != null ? local.GetComponent<PlayerExecutionState>() : null;
            Google.Protobuf.Collections.RepeatedField<ChallengeChunk> chunks = session.Run?.Chunks;
            // A non-null chunks value implies Run is non-null, which the later session.Run reads
            // depend on.
            if (!session.IsChallengeRun || chunks == null || chunks.Count == 0 || local == null)
            { challengeWarningPanel.gameObject.SetActive(false); return; }
            // The lowest OriginY across all chunks is used, regardless of chunk order.
            int firstOriginY = int.MaxValue; foreach (ChallengeChunk chunk in chunks) firstOriginY = Mathf.Min(firstOriginY, chunk.OriginY);
            if (!ChallengeReleaseWarning.ShouldShow(firstOriginY, RoadGrid.WorldToCell(local.position).y, execution != null && execution.IsExecuted))
            { challengeWarningPanel.gameObject.SetActive(false); return; }
            float stageZ; float speed;
            INetworkAuthority network = NetworkAuthority.Dedicated;
            // In a dedicated network session the replicated carriage pose is used, and speed is
            // the milli-unit contract value divided by 1000, or zero while the carriage is not
            // moving. Player count is never less than 1.
            if (network != null && network.IsSessionActive)
            {
                IStageNetworkState replicated = StageReplication.Current;
                if (replicated == null || !replicated.CarriagePoseAvailable)
                { challengeWarningPanel.gameObject.SetActive(false); return; }
                stageZ = replicated.CarriagePosition.z;
                int players = Mathf.Max(1, RoomSession.Current.Roster.Count);
                speed = replicated.CarriageMoving ? ChallengeChunkContract.SpeedMilli(players, session.Run.ChallengeSpeedStep) / 1000f : 0f;
            }
            else
            {
                // Without such a session the scene's carriage mover supplies the position, and
                // NgoSpeed combines its local speed with authority and replication state.
                KingCarriageMover mover = UnityEngine.Object.FindAnyObjectByType<KingCarriageMover>();
                if (mover == null) { challengeWarningPanel.gameObject.SetActive(false); return; }
                stageZ = mover.transform.position.z;
                speed = ChallengeReleaseWarning.NgoSpeed(mover.CurrentMoveSpeed, NetworkAuthority.IsAuthority,
                    StageReplication.Current?.CarriageMoving ?? false,
                    Mathf.Max(1, RoomSession.Current.Roster.Count), session.Run.ChallengeSpeedStep);
            }
            // Integer division truncates toward zero, so -20 / 16 gives -1.
            int? seconds = ChallengeReleaseWarning.SecondsUntilRelease(firstOriginY / 16,
                2f, stageZ, speed);
            // A null result replaces the seconds countdown with the alternative parenthetical
            // text.
            challengeWarningLabel.text = "곧 땅이 없어져요! 앞으로 이동하세요! " + (seconds.HasValue ? $"({seconds.Value}초)" : "(왕이 멈춤)");
            challengeWarningPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// Anchors and pivot share one point, so position offsets that point of the element from
        /// the same point of the parent. Parenting with worldPositionStays false keeps these local
        /// values.
        /// </summary>
        private static RectTransform Rect(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.gameObject.layer = 5; rect.SetParent(parent, false); rect.anchorMin = rect.anchorMax = rect.pivot = anchor; rect.anchoredPosition = position; rect.sizeDelta = size; return rect;
        }
        private static global::UnityEngine.UI.Image Box(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size, Color color)
        {
            var rect = Rect(name, parent, anchor, position, size); var image = rect.gameObject.AddComponent<global::UnityEngine.UI.Image>(); image.color = color; image.raycastTarget = false; return image;
        }
        /// <summary>
        /// Font, text, colour and raycast settings are assigned after JourneyTypography.Apply, so
        /// they override whatever Apply sets. Rich text is off and wrapping disabled, so overlong
        /// text is cut with an ellipsis after any auto-sizing.
        /// </summary>
        private TMP_Text Label(string name, Transform parent, Vector2 anchor, Vector2 position, Vector2 size, string text, float fontSize)
        {
            var label = Rect(name, parent, anchor, position, size).gameObject.AddComponent<TextMeshProUGUI>(); _ = label.canvasRenderer;
            JourneyTypography.Apply(label, fontSize);
            label.font = font; label.text = text; label.color = Color.white; label.raycastTarget = false; label.richText = false;
            label.textWrappingMode = TextWrappingModes.NoWrap;
            label.overflowMode = TextOverflowModes.Ellipsis;
            return label;
        }
    }
}
