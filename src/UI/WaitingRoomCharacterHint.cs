/*
 * Shows the local player's selected character name, a hint line and previous/next buttons, and
 * floats a small keyboard-guide card just below that player's avatar on screen. Bind wires the
 * buttons to the HUD's ChangeCharacter and builds a fallback panel when no labels are assigned.
 * Render refreshes the texts and decides whether the guide is wanted. LateUpdate shows the card
 * only while the room session is in the waiting phase. It places the card by projecting the
 * avatar's humanoid bones, or else its renderer bounds, to the screen. The avatar lookup is cached
 * and refreshed at most every 0.15 seconds.
 */
using CallaDex.Core;
using CallaDex.Network;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CallaDex.WaitingRoom;

namespace CallaDex.UI
{
    /// <summary>
    /// The high execution order makes this component's LateUpdate run after components with lower
    /// order values in each frame.
    /// </summary>
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(1200)]
    public sealed class WaitingRoomCharacterHint : MonoBehaviour
    {
        [SerializeField] private TMP_Text characterLabel;
        [SerializeField] private TMP_Text hintLabel;
        [SerializeField] private Button previousButton;
        [SerializeField] private Button nextButton;
        [SerializeField] private CharacterCatalog catalog;
        private WaitingRoomHud hud;
        private GameObject generated;
        private RectTransform characterGuide;
        private TMP_Text characterGuideLabel;
        private Canvas guideCanvas;
        private Transform guideActor;
        private Renderer[] guideRenderers;
        private Transform guideHips;
        private Transform guideLeftFoot;
        private Transform guideRightFoot;
        /// <summary>
        /// Client id the cached actor was found for; if the session's local id changes, LateUpdate
        /// looks the actor up again.
        /// </summary>
        private ulong guideClientId;
        /// <summary>
        /// Unscaled-time deadline after which the cached actor is looked up again, even if it still
        /// looks valid.
        /// </summary>
        private float nextActorResolve;
        /// <summary>
        /// Set by Render and cleared by OnDisable; it is only the first of the conditions
        /// LateUpdate checks before showing the card.
        /// </summary>
        private bool guideWanted;
        /// <summary>
        /// These paddings match the 18 and 8 label insets set in BuildCharacterGuide, so the card
        /// measured in FitGuideToText fits its label.
        /// </summary>
        private const float GuidePaddingX = 18f;
        private const float GuidePaddingY = 8f;
        /// <summary>
        /// Fraction of screen height left between the avatar's lowest point and the card's top
        /// edge.
        /// </summary>
        private const float GuideGap = 0.035f;

        /// <summary>
        /// Unbind runs first, so calling Bind again does not add a second listener to either
        /// button.
        /// </summary>
        public void Bind(WaitingRoomHud value)
        {
            Unbind();
            hud = value;
            if (characterLabel == null) Build();
            BuildCharacterGuide();
            previousButton?.onClick.AddListener(Previous);
            nextButton?.onClick.AddListener(Next);
        }

        private void Unbind()
        {
            previousButton?.onClick.RemoveListener(Previous);
            nextButton?.onClick.RemoveListener(Next);
        }

        private void OnDestroy()
        {
            Unbind();
            // Generated objects are destroyed here, so removing only this component also removes
            // the fallback panel and the guide card.
            if (generated != null) Destroy(generated);
            if (characterGuide != null) Destroy(characterGuide.gameObject);
        }

        /// <summary>
        /// Before Bind sets the HUD, clicks do nothing.
        /// </summary>
        private void Previous() => hud?.ChangeCharacter(-1);
        private void Next() => hud?.ChangeCharacter(1);

        /// <summary>
        /// The guide is wanted for a defined character while selection is open, or while the player
        /// is ready, in which case it tells them to cancel ready first.
        /// </summary>
        public void Render(WaitingRoomActionState state, int character, bool changed)
        {
            guideWanted = CharacterIds.IsDefined(character)
                && (state.CanSelect || state.Ready);
            if (characterGuideLabel != null)
            {
                string guideCopy = state.Ready
                    ? "준비 취소 후 캐릭터 변경"
                    : "← → 캐릭터 변경";
                // The text is only replaced and re-measured when it differs, so calling Render
                // every frame does not resize the card.
                if (characterGuideLabel.text != guideCopy)
                {
                    characterGuideLabel.text = guideCopy;
                    FitGuideToText();
                }
            }
            // The name, hint and buttons exist only after Bind has run, because Bind builds them
            // when none are assigned.
            if (characterLabel == null) return;
            characterLabel.text = CharacterName(character, catalog);
            if (hintLabel != null)
                hintLabel.text = changed && state.CanSelect ? "선택한 캐릭터로 준비해 주세요." : state.Hint;
            if (previousButton != null) previousButton.interactable = state.CanSelect;
            if (nextButton != null) nextButton.interactable = state.CanSelect;
        }

        private void BuildCharacterGuide()
        {
            if (characterGuide != null) return;
            guideCanvas = GetComponentInParent<Canvas>();
            characterGuide = JourneyUi.Rect(
                transform,
                "Local character keyboard guide",
                new Vector2(0.5f, 0.5f),
                new Vector2(0.5f, 0.5f)
            );
            // With a top-centre pivot, the anchored position set in LateUpdate marks the card's
            // top edge, so the card hangs below that point.
            characterGuide.pivot = new Vector2(0.5f, 1f);
            characterGuide.sizeDelta = new Vector2(310f, 52f);
            WaitingRoomPaperLayout.PlainPaper(characterGuide)
                .raycastTarget = false;
            // The canvas group keeps the card from taking clicks meant for the buttons or the
            // scene behind it.
            CanvasGroup guideGroup = characterGuide.gameObject
                .AddComponent<CanvasGroup>();
            guideGroup.interactable = false;
            guideGroup.blocksRaycasts = false;
            // 버튼과 같은 JourneyUi 글꼴 경로만 사용한다. TMP 에셋을
            // 다시 만들지 않는다.
            characterGuideLabel = JourneyUi.Label(
                characterGuide,
                "Keyboard guide",
                "← → 캐릭터 변경",
                22f,
                Vector2.zero,
                Vector2.one,
                TextAlignmentOptions.Center
            );
            JourneyTypography.SingleLine(
                characterGuideLabel,
                22f,
                FontWeight.Medium,
                fit: true
            );
            characterGuideLabel.color = JourneyTheme.Ink;
            characterGuideLabel.rectTransform.offsetMin =
                new Vector2(18f, 8f);
            characterGuideLabel.rectTransform.offsetMax =
                new Vector2(-18f, -8f);
            FitGuideToText();
            // The card starts hidden; only LateUpdate turns it on.
            characterGuide.gameObject.SetActive(false);
        }

        // 문구 길이는 이 컴포넌트가 직접 쓰므로 실제 렌더 문구 기준으로
        // 카드를 맞춘다.
        private void FitGuideToText()
        {
            if (characterGuide == null || characterGuideLabel == null) return;
            Vector2 text = characterGuideLabel.GetPreferredValues(
                characterGuideLabel.text
            );
            characterGuide.sizeDelta = new Vector2(
                Mathf.Ceil(text.x) + GuidePaddingX * 2f,
                Mathf.Max(
                    44f,
                    Mathf.Ceil(text.y) + GuidePaddingY * 2f
                )
            );
        }

        private void OnDisable()
        {
            // Clearing the cached actor and resetting the deadline to zero makes the next enabled
            // LateUpdate look the actor up again.
            guideWanted = false;
            guideActor = null;
            guideRenderers = null;
            guideHips = guideLeftFoot = guideRightFoot = null;
            nextActorResolve = 0f;
            if (characterGuide != null)
                characterGuide.gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            if (characterGuide == null) return;
            IRoomSession session = RoomSession.Current;
            // The card shows only while the room is active, the roster is ready, the phase is the
            // waiting room, the game has not started, and gameplay input is neither blocked nor in
            // a text field.
            bool visible = guideWanted
                && session.IsActive
                && session.IsRosterReady
                && session.Phase == RoomPhase.WaitingRoom
                && !session.GameStarted
                && !InputManager.GameplayBlocked
                && !InputManager.TextInputFocused;
            if (!visible)
            {
                characterGuide.gameObject.SetActive(false);
                return;
            }
            // A missing, inactive or stale actor is looked up again. While no actor is found, this
            // runs every frame, because guideActor stays null.
            if (guideActor == null ||
                !guideActor.gameObject.activeInHierarchy ||
                guideClientId != session.LocalClientId ||
                Time.unscaledTime >= nextActorResolve)
                ResolveGuideActor(session.LocalClientId);
            Camera worldCamera = Camera.main;
            if (guideActor == null || worldCamera == null ||
                guideCanvas == null ||
                characterGuide.parent as RectTransform == null)
            {
                characterGuide.gameObject.SetActive(false);
                return;
            }
            if (!TryGuideAnchor(
                    worldCamera,
                    out Vector3 actorCenter,
                    out float actorBottom))
            {
                characterGuide.gameObject.SetActive(false);
                return;
            }
            // Screen positions are in pixels, so the card size and the 12-unit margin are scaled
            // by the canvas scale factor.
            float uiScale = guideCanvas.scaleFactor;
            float margin = 12f * uiScale;
            float halfWidth =
                characterGuide.rect.width * uiScale * 0.5f;
            // X keeps the whole card on screen. For example, at scale 1 a card 187 wide gives a
            // half width of 93.5, so an actor at x 20 is clamped to 105.5. Y sits 3.5% of screen
            // height below the avatar: on a 1080-high screen, a bottom of 300 gives 262.2. Because
            // the pivot is the top edge, the lower limit, card height plus margin, keeps the
            // card's bottom above the screen's bottom margin.
            Vector2 screen = new Vector2(
                Mathf.Clamp(
                    actorCenter.x,
                    halfWidth + margin,
                    Screen.width - halfWidth - margin
                ),
                Mathf.Clamp(
                    actorBottom - Screen.height * GuideGap,
                    characterGuide.rect.height * uiScale + margin,
                    Screen.height - margin
                )
            );
            // Overlay canvases need a null camera for the screen-to-local conversion; other render
            // modes use the canvas's own camera.
            Camera eventCamera = guideCanvas.renderMode == RenderMode.ScreenSpaceOverlay
                ? null
                : guideCanvas.worldCamera;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    characterGuide.parent as RectTransform,
                    screen,
                    eventCamera,
                    out Vector2 local))
            {
                characterGuide.gameObject.SetActive(false);
                return;
            }
            characterGuide.anchoredPosition = local;
            characterGuide.gameObject.SetActive(true);
        }

        /// <summary>
        /// Humanoid bones are preferred: the hips give the centre, and the lower on-screen foot
        /// gives the bottom. Without them, the union of the visible renderers' bounds is used. The
        /// call fails when the centre is not in front of the near plane, or no bottom point is.
        /// </summary>
        private bool TryGuideAnchor(
            Camera camera,
            out Vector3 center,
            out float bottom)
        {
            center = default;
            bottom = float.PositiveInfinity;
            if (guideHips != null &&
                (guideLeftFoot != null || guideRightFoot != null))
            {
                center = camera.WorldToScreenPoint(guideHips.position);
                bottom = Mathf.Min(
                    FootScreenY(camera, guideLeftFoot),
                    FootScreenY(camera, guideRightFoot));
                // Bottom stays infinite when neither foot projects in front of the near plane,
                // which makes this return false.
                return center.z > camera.nearClipPlane &&
                       !float.IsInfinity(bottom);
            }
            bool found = false;
            Bounds bounds = default;
            foreach (Renderer renderer in guideRenderers)
            {
                // Disabled and inactive renderers are skipped here, since ResolveGuideActor also
                // collects inactive ones. Particle renderers are left out of the bounds.
                if (renderer == null || !renderer.enabled ||
                    !renderer.gameObject.activeInHierarchy ||
                    renderer is ParticleSystemRenderer)
                    continue;
                if (!found)
                {
                    bounds = renderer.bounds;
                    found = true;
                }
                else bounds.Encapsulate(renderer.bounds);
            }
            if (!found) return false;
            center = camera.WorldToScreenPoint(bounds.center);
            // The three low bits of i pick min or max on each axis, so the loop visits all eight
            // corners of the box. The bottom is the lowest corner in front of the near plane.
            for (int i = 0; i < 8; i++)
            {
                Vector3 world = new Vector3(
                    (i & 1) == 0 ? bounds.min.x : bounds.max.x,
                    (i & 2) == 0 ? bounds.min.y : bounds.max.y,
                    (i & 4) == 0 ? bounds.min.z : bounds.max.z
                );
                Vector3 point = camera.WorldToScreenPoint(world);
                if (point.z <= camera.nearClipPlane) continue;
                bottom = Mathf.Min(bottom, point.y);
            }
            return center.z > camera.nearClipPlane &&
                   !float.IsInfinity(bottom);
        }

        /// <summary>
        /// A missing foot, or one behind the near plane, yields positive infinity, so the Mathf.Min
        /// in TryGuideAnchor ignores it.
        /// </summary>
        private static float FootScreenY(Camera camera, Transform foot)
        {
            if (foot == null) return float.PositiveInfinity;
            Vector3 point = camera.WorldToScreenPoint(foot.position);
            return point.z > camera.nearClipPlane
                ? point.y
                : float.PositiveInfinity;
        }

        /// <summary>
        /// The cache is cleared before the scan, so if no active avatar matches the client id, the
        /// guide stays hidden. The first active match wins. Bones are read only from a humanoid
        /// Animator.
        /// </summary>
        private void ResolveGuideActor(ulong clientId)
        {
            guideClientId = clientId;
            nextActorResolve = Time.unscaledTime + 0.15f;
            guideActor = null;
            guideRenderers = null;
            guideHips =
                guideLeftFoot =
                    guideRightFoot = null;
            foreach (
                WaitingRoomAvatarPresentation candidate
                in FindObjectsByType<WaitingRoomAvatarPresentation>(
                    FindObjectsSortMode.None)
            )
            {
                if (candidate.ClientId != clientId ||
                    !candidate.gameObject.activeInHierarchy) continue;
                guideActor = candidate.transform;
                guideRenderers = guideActor.GetComponentsInChildren<
                    Renderer>(true);
                Animator animator =
                    guideActor.GetComponentInChildren<Animator>(true);
                if (animator != null && animator.isHuman)
                {
                    guideHips = animator.GetBoneTransform(
                        HumanBodyBones.Hips);
                    guideLeftFoot = animator.GetBoneTransform(
                        HumanBodyBones.LeftFoot);
                    guideRightFoot = animator.GetBoneTransform(
                        HumanBodyBones.RightFoot);
                }
                return;
            }
        }

        /// <summary>
        /// An undefined id gives a placeholder. A supplied catalog takes priority over the built-in
        /// names, and an unlisted id gets a generic name.
        /// </summary>
        public static string CharacterName(
            int character,
            CharacterCatalog source = null)
        {
            if (!CharacterIds.IsDefined(character)) return "캐릭터 확인 중";
            if (source != null)
                return source.DisplayNameFor((CharacterId)character);
            return (CharacterId)character switch
            {
                CharacterId.Fox => "여우",
                CharacterId.Rabbit => "토끼",
                CharacterId.Cat => "고양이",
                CharacterId.Rodent => "개미핥기",
                CharacterId.RedPanda => "레서판다",
                CharacterId.Lizard => "도마뱀",
                CharacterId.Platypus => "오리너구리",
                CharacterId.Axolotl => "아홀로틀",
                _ => "캐릭터"
            };
        }

        /// <summary>
        /// The font source is looked up before the panel exists, so it can only be a label that was
        /// already under this object. The panel sits 24 units above the bottom centre of its
        /// parent.
        /// </summary>
        private void Build()
        {
            TMP_Text fontSource = GetComponentInChildren<TMP_Text>(true);
            GameObject panel = new GameObject("CharacterSelection",
                typeof(RectTransform), typeof(Image));
            generated = panel;
            panel.transform.SetParent(transform, false);
            RectTransform rect = (RectTransform)panel.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0f);
            rect.pivot = new Vector2(0.5f, 0f);
            rect.anchoredPosition = new Vector2(0f, 24f);
            rect.sizeDelta = new Vector2(560f, 96f);
            panel.GetComponent<Image>().color = new Color(0.08f, 0.10f, 0.12f, 0.94f);
            characterLabel = Text(rect, "Character", fontSource,
                new Vector2(0f, 18f), new Vector2(240f, 36f), 25);
            hintLabel = Text(rect, "Hint", fontSource,
                new Vector2(0f, -23f), new Vector2(530f, 34f), 18);
            previousButton = Button(rect, "Previous", "◀", fontSource,
                new Vector2(-210f, 18f), 64f);
            nextButton = Button(rect, "Next", "▶", fontSource,
                new Vector2(210f, 18f), 64f);
        }

        private static TMP_Text Text(
            RectTransform parent,
            string name,
            TMP_Text fontSource,
            Vector2 position,
            Vector2 size,
            int fontSize)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI));
            RectTransform rect = (RectTransform)go.transform;
            rect.SetParent(parent, false);
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            TextMeshProUGUI text = go.GetComponent<TextMeshProUGUI>();
            // Without a font source, the label keeps whatever font TextMeshPro assigns by default.
            if (fontSource != null) text.font = fontSource.font;
            text.fontSize = fontSize;
            text.color = Color.white;
            text.alignment = TextAlignmentOptions.Center;
            text.raycastTarget = false;
            return text;
        }

        private static Button Button(
            RectTransform parent,
            string name,
            string label,
            TMP_Text fontSource,
            Vector2 position,
            float width)
        {
            GameObject go = new GameObject(name,
                typeof(RectTransform), typeof(Image), typeof(Button));
            RectTransform rect = (RectTransform)go.transform;
            rect.SetParent(parent, false);
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.anchoredPosition = position;
            rect.sizeDelta = new Vector2(width, 34f);
            Image image = go.GetComponent<Image>();
            image.color = new Color(0.25f, 0.32f, 0.36f);
            Button button = go.GetComponent<Button>();
            // Setting the target graphic lets the button tint its background image for its states,
            // including when Render makes it non-interactable.
            button.targetGraphic = image;
            TMP_Text text = Text(rect, "Label", fontSource, Vector2.zero,
                rect.sizeDelta, 18);
            text.text = label;
            return button;
        }
    }
}
