/*
 * Shows tutorial dialogue on the parent canvas as a typewriter line that fades in and out, with a
 * hint line, key-cap graphics and a black transition overlay. Show sets the text and timing.
 * Update reformats the text each frame against current input bindings, eases the group's alpha and
 * reveals characters. Hide, also run from OnDisable, snaps everything invisible. Styling runs
 * once, on enable or on the first Show, and the shared started and visibleUntil times drive both
 * the fade and IsSpeaking.
 */
using CallaDex.Core;
using CallaDex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Tutorial
{
    /// 튜토리얼의 대사와 시네마틱 전환 화면.
    ///
    /// 별도 Canvas 로 만들지 않고, 대사는 부모 캔버스 위에 그린다.
    ///
    /// 텍스트는 처음부터 박히지 않고 한 글자씩 차오른다(typewriter).
    public sealed class TutorialDialogueView : MonoBehaviour
    {
        [SerializeField] private CanvasGroup group;
        [SerializeField] private TMP_Text dialogue;
        [SerializeField] private TMP_Text hint;
        [SerializeField] private TMP_Text secondaryHint;
        [SerializeField] private Image transition;
        [SerializeField] private GameObject destinationTitle;
        [SerializeField] private InputManager input;

        /// <summary>
        /// Both times are unscaled, so typing and fading keep running while the time scale is 0.
        /// </summary>
        private float started;
        private float visibleUntil;
        /// <summary>
        /// Raw text with binding placeholders, kept so Update can reformat it when bindings change.
        /// </summary>
        private string textTemplate;
        private TutorialKeycapGraphic dialogueKeys;
        private TutorialKeycapGraphic hintKeys;
        private bool styled;

        /// 부모 캔버스의 루트 스케일러를 인게임 HUD 와 같은 기준으로 맞춘다.
        private void OnEnable()
        {
            if (destinationTitle != null)
            {
                destinationTitle.SetActive(false);
            }
            Canvas ownerCanvas = GetComponentInParent<Canvas>();
            if (ownerCanvas != null)
            {
                // Targets the root canvas's scaler, not a nested canvas, so this view matches the
                // HUD's scaling.
                InGameHudView.ConfigureScale(ownerCanvas.rootCanvas.GetComponent<CanvasScaler>());
            }
            EnsureStyle();
        }

        /// 스타일은 한 번만 입힌다.
        private void EnsureStyle()
        {
            // With no dialogue text there is nothing to style, and styled stays false so a later
            // call can retry.
            if (styled || dialogue == null)
            {
                return;
            }
            styled = true;
            if (secondaryHint != null)
            {
                secondaryHint.gameObject.SetActive(false);
            }
            TutorialPaperStyle.Dialogue(this, dialogue, hint, null);
            dialogueKeys = TutorialKeycapGraphic.Attach(dialogue);
            if (hint != null)
            {
                hintKeys = TutorialKeycapGraphic.Attach(hint);
            }
        }

        /// <summary>
        /// True only while the display window is open and typing has not reached the text's
        /// character count; a line that finished typing or timed out reads false.
        /// </summary>
        public bool IsSpeaking =>
            Time.unscaledTime < visibleUntil
            && dialogue != null
            && dialogue.maxVisibleCharacters < dialogue.textInfo.characterCount;

        public void Show(string text, bool cinematic, float seconds = 11f)
        {
            textTemplate = text;
            if (dialogue == null)
            {
                return;
            }
            EnsureStyle();
            dialogue.text = InputBindingText.Format(textTemplate, input);
            dialogueKeys.FromTemplate(textTemplate, input);
            // Resetting to 0 and forcing the mesh makes textInfo.characterCount reflect the new
            // text at once, since IsSpeaking compares against it before the next layout pass.
            dialogue.maxVisibleCharacters = 0;
            dialogue.ForceMeshUpdate();
            started = Time.unscaledTime;
            // With the default 11 seconds, the line stays up 11 seconds after Show and then Update
            // fades it out.
            visibleUntil = started + seconds;
            if (hint != null)
            {
                hint.text = cinematic
                    ? "Space / Enter — 다음 대사"
                    : "왕실 길잡이 브롬";
            }
            hintKeys?.SetKeys(cinematic
                ? new[] { "Space", "Enter" }
                : System.Array.Empty<string>());
            // 대사는 입력을 가로채지 않는다.
            if (group != null)
            {
                group.blocksRaycasts = false;
                group.interactable = false;
            }
            // Includes inactive children, so graphics switched on later also stay click-through.
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
            {
                graphic.raycastTarget = false;
            }
        }

        public void Hide()
        {
            // Zeroing visibleUntil ends IsSpeaking and keeps Update driving alpha toward 0 after
            // this immediate cut.
            visibleUntil = 0f;
            if (group != null)
            {
                group.alpha = 0f;
            }
            SetCinema(0f);
        }

        public void SetCinema(float fade)
        {
            if (transition != null)
            {
                // Only alpha changes: the overlay is always black, clear at 0 and fully covering
                // at 1.
                transition.color = new Color(0f, 0f, 0f, fade);
            }
        }

        private void Update()
        {
            if (dialogue == null || group == null)
            {
                return;
            }
            string text = InputBindingText.Format(textTemplate, input);
            // Assigning only when the formatted text differs avoids a relayout every frame while
            // still picking up a rebinding mid-line.
            if (dialogue.text != text)
            {
                dialogue.text = text;
                dialogueKeys?.FromTemplate(textTemplate, input);
            }
            // Moves 5 alpha units per second, so a full fade in or out takes 0.2 seconds.
            group.alpha = Mathf.MoveTowards(
                group.alpha,
                Time.unscaledTime < visibleUntil ? 1f : 0f,
                Time.unscaledDeltaTime * 5f);
            // 초당 32 글자씩 차오른다.
            float clock = Time.unscaledTime - started;
            // Example: 0.5 seconds after Show reveals 16 characters; once the count passes the
            // text length, the whole text simply shows.
            dialogue.maxVisibleCharacters = Mathf.FloorToInt(clock * 32f);
        }

        private void OnDisable()
        {
            // Hiding on disable makes a re-enabled view start transparent with the overlay
            // cleared.
            Hide();
        }
    }
}
