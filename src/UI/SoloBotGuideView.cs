/*
 * A single, scene-persistent five-page guide overlay, created from a Resources prefab the first
 * time Show needs it. Show opens it with proceed and cancel callbacks. The buttons start an
 * animated page turn that Update drives with unscaled time. Complete saves the hide preference and
 * runs proceed, while CancelOpen, scene loads, disabling and destroying run cancel. While it is
 * open it blocks gameplay input, sets the cursor policy's help flag and, if none exists, creates
 * its own EventSystem. Close undoes all of this and records the frame so other cancel handlers can
 * skip the same input.
 */
using CallaDex.Bot;
using CallaDex.Core;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
namespace CallaDex.UI
{
    public sealed class SoloBotGuideView : MonoBehaviour
    {
        /// <summary>
        /// A stored value of 1 means the user asked to hide the guide; Hidden reads it with default
        /// 0.
        /// </summary>
        public const string HiddenKey = "dravivan.solo_bot_guide_hidden.v1";
        public const int PageCount = 5;
        [SerializeField] GameObject surface;
        [SerializeField] GameObject[] pages;
        [SerializeField] Image[] helperPortraits;
        [SerializeField] TMPro.TMP_Text[] footnotes;
        [SerializeField] TeamSignalAssets assets;
        [SerializeField] Toggle hideToggle;
        [SerializeField] Button actionButton;
        [SerializeField] Button previousButton;
        [SerializeField] Button skipButton;
        [SerializeField] TMPro.TMP_Text actionLabel;
        [SerializeField] TMPro.TMP_Text skipLabel;
        [SerializeField] TMPro.TMP_Text inputHint;
        /// <summary>
        /// Min only limits the inspector; AdvanceTurn applies the same 0.01 floor again at runtime.
        /// </summary>
        [SerializeField, Min(.01f)] float turnDuration = .55f;
        [SerializeField] RectTransform turningLeaf;
        [SerializeField] SoloGuidePageTurnGraphic leafPaper;
        /// <summary>
        /// previousSelection is restored on Close; ownedEvents is set only when Open had to create
        /// an EventSystem, and Close destroys it.
        /// </summary>
        GameObject previousSelection, ownedEvents;
        Action proceed, cancel;
        bool departure, configured;
        /// <summary>
        /// Static so ConsumedInputThisFrame works without an instance; -1 never equals a frame
        /// count.
        /// </summary>
        static int closedFrame = -1;
        /// <summary>
        /// Lets TryHandleCancel ignore a cancel that arrives on the same frame the guide opened.
        /// </summary>
        int openedFrame;
        int targetPage;
        float turnElapsed;
        SoloGuideSymbolGraphic inputSymbol;
        public static SoloBotGuideView Active { get; private set; }
        public static bool IsOpen { get { return Active != null && Active.surface != null && Active.surface.activeSelf; } }
        public static bool Hidden { get { return RuntimePreferences.GetInt(HiddenKey, 0) == 1; } }
        public static bool ConsumedInputThisFrame { get { return closedFrame == Time.frameCount; } }
        public int PageIndex { get; private set; }
        public bool IsTurning { get; private set; }

        /// <summary>
        /// Clears the statics at startup so a play session does not keep a destroyed instance or an
        /// old closed frame when domain reload is skipped.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatic() { Active = null; closedFrame = -1; }

        public static void Show(bool beforeDeparture, Action onProceed = null, Action onCancel = null)
        {
            // A second Show while open leaves the current callbacks in place and cancels the new
            // request at once.
            if (IsOpen) { if (onCancel != null) onCancel(); return; }
            if (Active == null)
            {
                var asset = Resources.Load<GameObject>("SoloBotGuide");
                if (asset != null) Instantiate(asset);
            }
            // On missing wiring or an inactive instance, the caller still gets onCancel, so its
            // flow never waits on a guide that cannot appear.
            if (Active == null || !Active.configured || !Active.isActiveAndEnabled)
            {
                Debug.LogError("SoloBotGuide의 프리팹 또는 페이지·버튼 연결을 확인해 주세요.");
                if (onCancel != null) onCancel();
                return;
            }
            Active.Open(beforeDeparture, onProceed, onCancel);
        }

        void Awake()
        {
            // A second instance destroys itself, so Active always refers to the first.
            if (Active != null && Active != this) { Destroy(gameObject); return; }
            Active = this;
            if (Application.isPlaying) DontDestroyOnLoad(gameObject);
            // Only the pages, the toggle and the three buttons are required; every other reference
            // is null-checked where it is used.
            configured = surface != null && pages != null && pages.Length == PageCount
                && Array.TrueForAll(pages, page => page != null) && hideToggle != null
                && actionButton != null && previousButton != null && skipButton != null;
            // An unconfigured instance stays Active without listeners, and Show refuses to open
            // it.
            if (!configured) return;
            actionButton.onClick.AddListener(NextPage);
            previousButton.onClick.AddListener(PreviousPage);
            skipButton.onClick.AddListener(Complete);
            var canvas = GetComponent<Canvas>();
            // A sorting order near the 16-bit limit of 32767 draws the guide above ordinary
            // canvases.
            if (canvas != null) canvas.sortingOrder = 32500;
            if (assets == null) assets = Resources.Load<TeamSignalAssets>("TeamSignalAssets");
            UseDisplayFont(actionLabel);
            UseDisplayFont(skipLabel);
            UseDisplayFont(inputHint);
            if (footnotes != null) foreach (var label in footnotes) UseDisplayFont(label);
            inputSymbol = SoloGuidePaperLayout.Apply(surface, pages, hideToggle, previousButton, actionButton, skipButton, inputHint, footnotes);
            ResetLeaf();
            // IsOpen reads the surface's active state, so hiding it here makes the guide start
            // closed.
            surface.SetActive(false);
            // A scene load while the guide is open cancels it through SceneLoaded.
            SceneManager.sceneLoaded += SceneLoaded;
        }

        void UseDisplayFont(TMPro.TMP_Text label)
        {
            if (label == null) return;
            if (assets != null && assets.font != null) label.font = assets.font;
            label.enableAutoSizing = true;
            // The authored size becomes the maximum and the minimum is 16 or the authored size if
            // smaller; a 12-point label gets min 12 and max 12, so it never shrinks.
            label.fontSizeMax = label.fontSize;
            label.fontSizeMin = Mathf.Min(16f, label.fontSize);
        }

        void Open(bool beforeDeparture, Action onProceed, Action onCancel)
        {
            departure = beforeDeparture;
            proceed = onProceed;
            cancel = onCancel;
            openedFrame = Time.frameCount;
            // Read before any selection change so Close can hand focus back.
            previousSelection = EventSystem.current?.currentSelectedGameObject;
            if (EventSystem.current == null)
            {
                // Parented under the guide so it lives with it across scene loads; default actions
                // give it navigation and submit bindings.
                ownedEvents = new GameObject("GuideEventSystem", typeof(EventSystem), typeof(InputSystemUIInputModule));
                ownedEvents.transform.SetParent(transform, false);
                ownedEvents.GetComponent<InputSystemUIInputModule>().AssignDefaultActions();
            }
            // Without notify, so showing the stored preference does not fire the toggle's
            // listeners.
            hideToggle.SetIsOnWithoutNotify(Hidden);
            if (assets != null && helperPortraits != null)
                foreach (var portrait in helperPortraits)
                    if (portrait != null) portrait.sprite = assets.Portrait((int)SoloBotView.CurrentCharacter);
            ResetLeaf();
            PageIndex = 0;
            RefreshPage();
            surface.SetActive(true);
            // The block is keyed by this component; Close, OnDisable and OnDestroy release the
            // same key.
            InputManager.SetGameplayBlocked(this, true);
            CursorPolicy.SetHelpOpen(true);
            EventSystem.current?.SetSelectedGameObject(actionButton.gameObject);
        }

        public void NextPage()
        {
            if (!IsOpen || Active != this || IsTurning) return;
            // On the last page the action button finishes the guide instead of turning.
            if (PageIndex == PageCount - 1) Complete(); else GoToPage(PageIndex + 1);
        }

        /// <summary>
        /// From page 0 this asks for page -1, which GoToPage's range check ignores.
        /// </summary>
        public void PreviousPage() { GoToPage(PageIndex - 1); }
        public void GoToPage(int page)
        {
            // Requests made while a turn runs are dropped, not queued.
            if (!IsOpen || Active != this || IsTurning || page < 0 || page >= PageCount || page == PageIndex) return;
            TurnTo(page);
        }

        void TurnTo(int page)
        {
            targetPage = page;
            turnElapsed = 0f;
            IsTurning = true;
            if (turningLeaf != null)
            {
                turningLeaf.gameObject.SetActive(true);
                turningLeaf.SetAsLastSibling();
            }
            // The leaf turns forward when the target page comes after the current one.
            if (leafPaper != null) leafPaper.SetTurn(0f, targetPage > PageIndex);
            // RefreshPage turns both buttons back on once the turn finishes.
            actionButton.interactable = previousButton.interactable = false;
        }

        void AdvanceTurn(float delta)
        {
            if (!IsTurning) return;
            turnElapsed += delta;
            // Normalized progress: with the default 0.55 s, 0.275 s elapsed gives 0.5.
            float value = Mathf.Clamp01(turnElapsed / Mathf.Max(.01f, turnDuration));
            if (leafPaper != null) leafPaper.SetTurn(value, targetPage > PageIndex);
            if (value < 1f) return;
            // PageIndex changes only when the turn completes, so the old page stays visible under
            // the leaf until then. ResetLeaf clears IsTurning first, so RefreshPage re-enables the
            // buttons.
            PageIndex = targetPage;
            ResetLeaf();
            RefreshPage();
            EventSystem.current?.SetSelectedGameObject(actionButton.gameObject);
        }

        void ResetLeaf()
        {
            IsTurning = false;
            turnElapsed = 0f;
            if (turningLeaf != null) turningLeaf.gameObject.SetActive(false);
            // Leaves the leaf in its unturned forward state for the next turn.
            if (leafPaper != null) leafPaper.SetTurn(0f, true);
        }

        void RefreshPage()
        {
            // Exactly one page is active at a time.
            for (int index = 0; index < pages.Length; index++) pages[index].SetActive(index == PageIndex);
            previousButton.interactable = PageIndex > 0 && !IsTurning;
            SoloGuidePaperLayout.RefreshPrevious(previousButton);
            actionButton.interactable = !IsTurning;
            bool last = PageIndex == PageCount - 1;
            // The last page's action label depends on whether the guide gates a departure; earlier
            // pages read "next".
            if (actionLabel != null) actionLabel.text = last ? (departure ? "알겠어요, 출발!" : "안내 확인 완료") : "다음";
            if (skipLabel != null) skipLabel.text = departure ? "건너뛰고 출발" : "닫기";
            if (footnotes != null) foreach (var label in footnotes) if (label != null)
                    label.text = last ? (departure ? "안내 완료 · 출발 버튼을 누르면 행차를 시작해요." : "안내 완료 · 닫으면 이전 화면으로 돌아가요.") : (departure ? "명령 아이콘을 누르면 설명으로 이동해요. · 읽는 동안 행차는 기다려요." : "명령 아이콘을 누르면 설명으로 이동해요. · 플레이 중에는 행차가 계속돼요.");
            RefreshInputHint();
        }

        void RefreshInputHint()
        {
            if (inputHint != null)
            {
                // Pages 1 to 4 have their own hint line; page 0 uses the final default line.
                string line = PageIndex == 1 ? "돌 / 모래 이모지 선택 후 떼기"
                    : PageIndex == 2 ? "도로 이모지 선택 후 떼기 → 조합수레로 재료 운반"
                    : PageIndex == 3 ? "X: 작업 중지  ·  SOS: 신호를 보낸 위치로 호출"
                    : PageIndex == 4 ? "도구·길·수레를 확인하고 채집·운반 명령 다시 보내기"
                    : "마우스로 이모지 선택 후 떼기  ·  짧게 누르면 위치 핑";
                inputHint.text = InputBindingText.Format("{input:Player/Signal} 길게 누르기\n" + line);
            }
            SoloGuidePaperLayout.RefreshInput(inputSymbol);
        }

        public void Complete()
        {
            if (!IsOpen || Active != this) return;
            // The hide preference is saved only here. Cancelling keeps the stored value even if
            // the toggle was changed.
            RuntimePreferences.SetInt(HiddenKey, hideToggle.isOn ? 1 : 0);
            RuntimePreferences.Save();
            // The callback is copied because Close clears it, and it runs only after Close so it
            // may safely call Show again.
            var continuation = proceed;
            Close();
            if (continuation != null) continuation();
        }

        public static void CancelOpen()
        {
            if (!IsOpen) return;
            // Same ordering as Complete: take the cancel callback, close, then invoke it.
            var callback = Active.cancel;
            Active.Close();
            if (callback != null) callback();
        }

        public static bool TryHandleCancel()
        {
            // Once the guide closes, the rest of that frame reports the cancel as handled, so one
            // press cannot close the guide and also act elsewhere.
            if (ConsumedInputThisFrame) return true;
            if (!IsOpen) return false;
            // A cancel on the opening frame is swallowed but does not close the guide. Later it
            // completes the guide, saving the toggle and running proceed, rather than cancelling.
            if (Time.frameCount > Active.openedFrame) Active.Complete();
            return true;
        }

        void Close()
        {
            proceed = null;
            cancel = null;
            closedFrame = Time.frameCount;
            ResetLeaf();
            if (surface != null) surface.SetActive(false);
            InputManager.SetGameplayBlocked(this, false);
            CursorPolicy.SetHelpOpen(false);
            // Focus goes back only to a selection that is still active in the hierarchy; otherwise
            // it is cleared.
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(previousSelection != null && previousSelection.activeInHierarchy ? previousSelection : null);
            previousSelection = null;
            // Destroy takes effect at the end of the frame, so deactivating first stops the
            // temporary EventSystem from running in the meantime.
            if (ownedEvents != null) { ownedEvents.SetActive(false); Destroy(ownedEvents); ownedEvents = null; }
        }

        void Update()
        {
            if (!IsOpen || Active != this) return;
            // Unscaled time keeps the page turn moving while the game's time scale is zero.
            AdvanceTurn(Time.unscaledDeltaTime);
            RefreshInputHint();
            // Escape does not close the guide directly; it raises a cancel request through
            // InputManager.
            if (Keyboard.current?.escapeKey.wasPressedThisFrame == true) InputManager.RequestCancel();
        }

        void SceneLoaded(Scene scene, LoadSceneMode mode) { CancelOpen(); }

        void OnDisable()
        {
            // Disabling an open guide runs its cancel callback. In every case the gameplay block
            // is released.
            if (Active == this && IsOpen) CancelOpen();
            else if (Active == this) CursorPolicy.SetHelpOpen(false);
            InputManager.SetGameplayBlocked(this, false);
        }

        void OnDestroy()
        {
            // Unsubscribed before the Active check, because only the surviving instance's
            // configured Awake subscribed and removing an absent handler does nothing.
            SceneManager.sceneLoaded -= SceneLoaded;
            if (Active != this) return;
            if (IsOpen) CancelOpen();
            CursorPolicy.SetHelpOpen(false);
            Active = null;
        }
    }
}
