/*
 * Builds the main menu entirely in code and runs its page navigation and room-connection requests.
 * BuildView lays out a full-screen backdrop, a home column of menu options, a shared "room sheet"
 * card whose action area is rebuilt for each page, and a host notebook overlay. Show switches
 * pages by destroying the previous action buttons and toggling which layer is visible and
 * clickable. Host, create and join actions go through Connect, which sets the busy state and runs
 * a coroutine around a NetworkRoomSessionService operation. A generation counter makes callbacks
 * from cancelled requests do nothing, and a successful request hands the connection off and enters
 * the waiting room.
 */
using System.Collections;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class JourneyMenuView : MonoBehaviour
    {
        /// <summary>
        /// When this is false, BuildView passes no video to the backdrop, so only the still texture
        /// is shown.
        /// </summary>
        [Tooltip("Leave disabled to use the temporary PNG background. Enable after the animation is revised.")]
        [SerializeField] private bool useAnimatedBackground;
        [Tooltip("Character animation loop. The still stays visible until its first frame is ready.")]
        [SerializeField] private UnityEngine.Video.VideoClip backgroundVideo;

        /// <summary>
        /// Holds only the current page's action buttons: Show clears it, SetBusy disables its
        /// entries, and Show selects the first entry.
        /// </summary>
        private readonly List<UnityEngine.UI.Button> buttons = new();
        /// <summary>
        /// Home rows in creation order, so options[0] is always the Host row that Show highlights
        /// and selects on the Home page.
        /// </summary>
        private readonly List<MainMenuOption> options = new();
        private NetworkRoomSessionService service;
        /// <summary>
        /// address exists only on the Join and Lan pages; Show resets it to null so that SetBusy
        /// never touches an input field from a page that was torn down.
        /// </summary>
        private TMP_InputField nickname, address;
        private TMP_Text notice, heading;
        private RectTransform actions, nameArea;
        private GameObject home, details;
        private HostNotebookView hostNotebook;
        private CanvasGroup homeGroup;
        private Page page = Page.Home;
        /// <summary>
        /// busy blocks navigation and new requests while a connection is pending; built makes
        /// BuildView run only once, whether it is called from Awake or from outside.
        /// </summary>
        private bool busy, built;
        /// <summary>
        /// request and requestGeneration work together: each Connect increments the generation, and
        /// a running Request drops its result unless its captured generation is still the current
        /// one.
        /// </summary>
        private Coroutine request;
        private int requestGeneration;
        private ConfirmationDialog quitConfirmation;

        public bool IsBusy => busy;

        private void Awake() => BuildView();

        public void BuildView()
        {
            if (built) return;
            built = true;
            // The existing session service is reused when present, and one is added otherwise, so
            // a single service backs every request.
            JourneyUi.Canvas(gameObject, 100);
            service = GetComponent<NetworkRoomSessionService>();
            if (service == null) service = gameObject.AddComponent<NetworkRoomSessionService>();
            // An input EventSystem is created only when the scene has none, which avoids a second
            // EventSystem; the UI module gets default actions so keyboard and pointer navigation
            // work.
            if (EventSystem.current == null)
            {
                var input = new GameObject("Menu input", typeof(EventSystem), typeof(InputSystemUIInputModule));
                input.transform.SetParent(transform, false);
                input.GetComponent<InputSystemUIInputModule>().AssignDefaultActions();
            }

            var backdrop = JourneyUi.Rect(transform, "Backdrop", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);
            var background = Resources.Load<Texture2D>("UI/JourneyMenuBackground");
            if (useAnimatedBackground) background = Resources.Load<Texture2D>("UI/MainMenuLoopPoster") ?? background;
            var backdropView = backdrop.gameObject.AddComponent<MainMenuBackdrop>();
            // On WebGL the video is given as a StreamingAssets file path. On other platforms a
            // clip is passed: the serialized one, else a Resources clip, or null when animation is
            // off.
            if (useAnimatedBackground && Application.platform == RuntimePlatform.WebGLPlayer)
                backdropView.Build(background, System.IO.Path.Combine(Application.streamingAssetsPath, "Video/MainMenuLoop.mp4"));
            else
                backdropView.Build(background, useAnimatedBackground ? backgroundVideo != null ? backgroundVideo : Resources.Load<UnityEngine.Video.VideoClip>("UI/MainMenuLoop") : null);

            home = JourneyUi.Rect(transform, "Home", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero).gameObject;
            homeGroup = home.AddComponent<CanvasGroup>();
            BuildLogo(home.transform);
            var menu = JourneyUi.Rect(home.transform, "Main navigation", new Vector2(.072f, .12f), new Vector2(.365f, .565f), Vector2.zero, Vector2.zero);
            // Each row spans the given bottom and top anchor fractions of the navigation rect, and
            // the number is the caption size. The Join row is skipped when DemoBuild.IsSteam is
            // set, which leaves its band empty instead of moving the rows below.
            AddHome(menu, "Host", "HOST GAME", .76f, 1f, 96, () => Show(Page.Host));
            if (!DemoBuild.IsSteam) AddHome(menu, "Join", "JOIN GAME", .53f, .74f, 74, () => Show(Page.Join));
            AddHome(menu, "Settings", "SETTINGS", .35f, .51f, 40, () => SettingsMenu.Show());
            AddHome(menu, "Credits", "CREDITS", .18f, .34f, 40, () => Show(Page.Credits));
            AddHome(menu, "Quit", "EXIT", .01f, .17f, 40, AskToQuit);
            // The tutorial link has a transparent target graphic, so only its left-aligned caption
            // is visible; zeroing offsetMin.x makes the text start at the button's left edge.
            var tutorial = JourneyUi.Button(home.transform, "Tutorial", "처음이라면?  튜토리얼 →", new Vector2(.072f, .045f), new Vector2(.275f, .09f), () => Load(SceneId.Tutorial));
            tutorial.targetGraphic.color = Color.clear;
            var tutorialLabel = tutorial.GetComponentInChildren<TMP_Text>();
            tutorialLabel.alignment = TextAlignmentOptions.MidlineLeft;
            JourneyTypography.SingleLine(tutorialLabel, 18, FontWeight.Regular);
            tutorialLabel.color = new Color32(227, 218, 187, 255);
            tutorialLabel.rectTransform.offsetMin = new Vector2(0f, tutorialLabel.rectTransform.offsetMin.y);
            MainMenuOption.AlignCaptionLeft(tutorialLabel);
            JourneyUi.Label(home.transform, "Edition", "KING'S PARAID  ·  " + Application.version, 15, new Vector2(.74f, .035f), new Vector2(.96f, .075f), TextAlignmentOptions.MidlineRight).color = new Color(1, 1, .9f, .65f);

            BuildDetails();
            // The notebook gets four callbacks: host dedicated, host direct (null on WebGL, where
            // LAN is unavailable), return to Home, and one that only shows a status line.
            hostNotebook = JourneyUi.Rect(transform, "Host notebook", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero).gameObject.AddComponent<HostNotebookView>();
            hostNotebook.Build(
                () => Host(SessionMode.Dedicated),
                Application.platform != RuntimePlatform.WebGLPlayer ? () => Host(SessionMode.Direct) : null,
                () => Show(Page.Home),
                () => hostNotebook.SetStatus("Steam 연결은 준비 중입니다(DEMO_01)"));
            // This call must come last because Show uses actions, details, hostNotebook and
            // options[0], which are all created above.
            Show(Page.Home);
        }

        /// <summary>
        /// The logo keeps its own aspect ratio inside the frame; for example, a 1200×600 texture
        /// gives a ratio of 2, and FitInParent sizes it to the largest 2:1 box that fits. If the
        /// texture is missing, a text wordmark is shown instead.
        /// </summary>
        private void BuildLogo(Transform parent)
        {
            var logo = Resources.Load<Texture2D>("UI/CallaDexMenuLogo");
            var slot = JourneyUi.Rect(parent, "Logo frame", new Vector2(.055f, .595f), new Vector2(.355f, .962f), Vector2.zero, Vector2.zero);
            var image = JourneyUi.Rect(slot, "King's PaRaid logo", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);
            if (logo != null)
            {
                var raw = image.gameObject.AddComponent<RawImage>();
                raw.texture = logo;
                raw.raycastTarget = false;
                var ratio = image.gameObject.AddComponent<AspectRatioFitter>();
                ratio.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
                ratio.aspectRatio = (float)logo.width / logo.height;
            }
            else
                JourneyUi.Label(image, "Wordmark", "King's\nPaRaid", 100, Vector2.zero, Vector2.one, TextAlignmentOptions.MidlineLeft);
        }

        /// <summary>
        /// The clear surface acts as the raycast target, so the whole row is clickable, not just
        /// the glyphs. Transition is None because MainMenuOption drives the visual highlight
        /// through the caption and the "Selected road" mark.
        /// </summary>
        private void AddHome(Transform parent, string name, string text, float bottom, float top, float size, UnityEngine.Events.UnityAction action)
        {
            var row = JourneyUi.Rect(parent, name, new Vector2(0, bottom), new Vector2(1, top), Vector2.zero, Vector2.zero);
            var surface = JourneyUi.Surface(row, Color.clear);
            var button = row.gameObject.AddComponent<Button>();
            button.targetGraphic = surface;
            button.transition = Selectable.Transition.None;
            button.onClick.AddListener(action);
            // The caption's right anchor of 1.2 lets large captions extend past the row's right
            // edge without wrapping.
            var label = JourneyUi.Label(row, "Caption", text, size, new Vector2(0, .1f), new Vector2(1.2f, 1), TextAlignmentOptions.MidlineLeft);
            label.enableAutoSizing = false;
            label.fontStyle = FontStyles.Normal;
            label.characterSpacing = 0f;
            label.textWrappingMode = TextWrappingModes.NoWrap;
            label.rectTransform.pivot = new Vector2(0, .5f);
            label.rectTransform.localScale = Vector3.one;
            var shadow = label.gameObject.AddComponent<Shadow>();
            shadow.effectColor = new Color(0, 0, 0, .35f);
            shadow.effectDistance = new Vector2(2, -3);
            var road = JourneyUi.Rect(row, "Selected road", new Vector2(0, .01f), new Vector2(0, .12f), Vector2.zero, Vector2.zero);
            var roadMark = road.gameObject.AddComponent<MainMenuRoadGraphic>();
            roadMark.color = new Color32(246, 185, 71, 255);
            roadMark.raycastTarget = false;
            var option = row.gameObject.AddComponent<MainMenuOption>();
            option.Bind(this, label, road.gameObject, size);
            options.Add(option);
        }

        /// <summary>
        /// Exactly one option is lit when selected is in the list; passing any other object turns
        /// all of them off.
        /// </summary>
        public void Highlight(MainMenuOption selected)
        {
            foreach (var option in options) option.Highlight(option == selected);
        }

        /// <summary>
        /// Builds one card that every non-home page reuses: Show rewrites the heading, toggles the
        /// name area and refills actions. The nickname is restored from preferences with a default
        /// and saved again when editing ends.
        /// </summary>
        private void BuildDetails()
        {
            details = JourneyUi.Rect(transform, "Room sheet", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero).gameObject;
            JourneyUi.Surface((RectTransform)details.transform, new Color(.025f, .04f, .025f, .70f));
            var card = JourneyUi.Rect(details.transform, "Card", new Vector2(.30f, .10f), new Vector2(.70f, .90f), Vector2.zero, Vector2.zero);
            JourneyUi.Surface(card, new Color32(28, 39, 32, 250));
            var banner = JourneyUi.Rect(card, "Gold edge", new Vector2(0f, .994f), Vector2.one, Vector2.zero, Vector2.zero);
            JourneyUi.Surface(banner, JourneyUi.Gold).raycastTarget = false;

            heading = JourneyUi.Label(card, "Heading", "", 40, new Vector2(.08f, .865f), new Vector2(.92f, .960f), TextAlignmentOptions.MidlineLeft);
            nameArea = JourneyUi.Rect(card, "Adventurer", new Vector2(.08f, .66f), new Vector2(.92f, .860f), Vector2.zero, Vector2.zero);
            JourneyUi.Label(nameArea, "Label", "모험가 이름", 18, new Vector2(0, .66f), Vector2.one, TextAlignmentOptions.MidlineLeft).color = JourneyUi.Gold;
            nickname = JourneyUi.Input(nameArea, "Nickname", "이름을 입력하세요", Vector2.zero, new Vector2(1, .66f), 16);
            nickname.SetTextWithoutNotify(RuntimePreferences.GetString("journey.nickname", "행차꾼"));
            nickname.onEndEdit.AddListener(SaveName);
            actions = JourneyUi.Rect(card, "Actions", new Vector2(.08f, .18f), new Vector2(.92f, .630f), Vector2.zero, Vector2.zero);
            notice = JourneyUi.Label(card, "Status", "", 18, new Vector2(.08f, .035f), new Vector2(.92f, .16f), TextAlignmentOptions.MidlineLeft);
        }

        /// <summary>
        /// A pending notice from GameManager is taken once, and if there is one, the Join page
        /// opens with it. This runs after Awake, so the view already exists.
        /// </summary>
        private void Start()
        {
            var pending = GameManager.Instance?.TakePendingMenuNotice();
            if (!string.IsNullOrEmpty(pending))
            {
                Show(Page.Join);
                SetNotice(pending);
            }
        }

        private void OnEnable()
        {
            CursorPolicy.SetCursorVisible(this, true);
        }

        private void Update()
        {
            if (Keyboard.current?.escapeKey.wasPressedThisFrame == true) InputManager.RequestCancel();
        }

        /// <summary>
        /// Disabling closes any open quit dialog and cancels a pending request, so the service does
        /// not keep a request for a menu that is gone.
        /// </summary>
        private void OnDisable()
        {
            CursorPolicy.SetCursorVisible(this, false);
            if (quitConfirmation != null) quitConfirmation.Cancel();
            CancelConnectionRequest();
        }

        /// <summary>
        /// Static cancel entry that acts on whichever menu instance is found; it returns false when
        /// none is active and built. A busy request is cancelled first. On the Host page, an open
        /// save dialog is closed before anything else. From Home it asks to quit, and from every
        /// other page, Create included, it jumps straight to Home.
        /// </summary>
        public static bool TryHandleCancel()
        {
            var menu = Object.FindAnyObjectByType<JourneyMenuView>();
            if (menu == null || !menu.isActiveAndEnabled || !menu.built) return false;
            if (menu.busy) menu.CancelConnectionRequest();
            if (menu.page == Page.Host && menu.hostNotebook.CloseSaveDialog()) return true;
            if (menu.page == Page.Home) menu.AskToQuit();
            else menu.Show(Page.Home);
            return true;
        }

        private void AskToQuit()
        {
            // Quitting is offered only from an idle Home page with settings closed. The dialog is
            // created once and reused, and it is not shown again while it is already visible.
            if (busy || page != Page.Home || (SettingsMenu.Instance != null && SettingsMenu.Instance.IsOpen)) return;
            if (quitConfirmation == null)
                quitConfirmation = ConfirmationDialog.Create(transform, confirmCaption: "종료");
            if (!quitConfirmation.gameObject.activeSelf)
                quitConfirmation.Show("게임을 종료하시겠습니까?", JourneyExit.Quit);
        }

        /// <summary>
        /// Moves up one level: Create returns to Host and other pages return to Home. On the Host
        /// page, an open save dialog or mode menu is closed first and the page stays. It is ignored
        /// while busy, when settings are open, or when the cancel was already consumed.
        /// </summary>
        private void Back()
        {
            if (CursorPolicy.CancelConsumed) return;
            if (SettingsMenu.Instance != null && SettingsMenu.Instance.IsOpen) return;
            if (busy || page == Page.Home) return;
            if (page == Page.Host && (hostNotebook.CloseSaveDialog() || hostNotebook.CloseModeMenu())) return;
            Show(page == Page.Create ? Page.Host : Page.Home);
        }

        private void Show(Page next)
        {
            // Navigation is frozen while a request runs. Pages the platform disallows (Join/Lan on
            // the IsSteam build, Lan on WebGL) are ignored silently.
            if (busy) return;
            if ((DemoBuild.IsSteam && (next == Page.Join || next == Page.Lan)) || (Application.platform == RuntimePlatform.WebGLPlayer && next == Page.Lan)) return;
            page = next; address = null; buttons.Clear();
            // Children are deactivated before they are destroyed because Destroy only takes effect
            // at the end of the frame; DestroyImmediate is used outside play mode, where Destroy
            // is not allowed.
            for (int i = actions.childCount - 1; i >= 0; i--) { var child = actions.GetChild(i).gameObject; child.SetActive(false); if (Application.isPlaying) Destroy(child); else DestroyImmediate(child); }
            SetNotice("");
            details.SetActive(page != Page.Home && page != Page.Host);
            hostNotebook.gameObject.SetActive(page == Page.Host);
            // The home layer stays visible but unclickable behind the translucent room sheet, and
            // it is fully hidden only under the host notebook.
            homeGroup.interactable = homeGroup.blocksRaycasts = page == Page.Home;
            homeGroup.alpha = page == Page.Host ? 0f : 1f;
            if (page == Page.Home)
            {
                hostNotebook.ResetSelection();
                Highlight(options[0]);
                if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(options[0].gameObject);
                return;
            }
            if (page == Page.Host) { hostNotebook.FocusModeMenu(); return; }
            nameArea.gameObject.SetActive(page != Page.Credits);
            heading.text = page switch { Page.Create => "HOST ONLINE", Page.Join => "JOIN GAME", Page.Lan => "LAN GAME", _ => "CREDITS" };
            if (page == Page.Create) { Add("Create room", "방 만들기", 0, Create, true); Add("Back", "돌아가기", 4, Back); SetNotice("친구와 함께하거나, 혼자 출발할 수 있습니다."); }
            else if (page == Page.Credits)
            {
                JourneyUi.Label(actions, "Credits text", "KING'S PARAID\n왕의 행차\n\n기획 · 개발 · 아트\nTEAM RALVIDOR", 28, new Vector2(0, .38f), new Vector2(1, 1.25f), TextAlignmentOptions.Center);
                Add("Back", "돌아가기", 4, Back);
            }
            else
            {
                // The character limit is 6 for an invite code and 64 for an address:port. The
                // Connect lambda reads page when clicked, mapping Join to Dedicated and Lan to
                // Direct.
                address = JourneyUi.Input(actions, "Address", page == Page.Join ? "초대 코드 6자리" : "IP 주소:포트", new Vector2(0, .81f), Vector2.one, page == Page.Join ? 6 : 64);
                Add("Connect", page == Page.Join ? "초대 코드로 참가" : "LAN 참가", 1, () => Connect(done => service.JoinRoom(page == Page.Join ? SessionMode.Dedicated : SessionMode.Direct, address.text, Name(), done)), true);
                if (page == Page.Join) { if (Application.platform != RuntimePlatform.WebGLPlayer) Add("Lan", "LAN으로 연결", 3, () => Show(Page.Lan)); }
                else if (Application.platform != RuntimePlatform.WebGLPlayer) Add("Host LAN", "LAN 방 만들기", 2, () => Connect(done => service.CreateRoom(SessionMode.Direct, Name(), done)));
                Add("Back", "돌아가기", 4, Back);
            }
            if (EventSystem.current != null && buttons.Count > 0) EventSystem.current.SetSelectedGameObject(buttons[0].gameObject);
        }

        /// <summary>
        /// Row indices map to fixed slots, each 0.17 tall on a 0.20 step: row 0 spans 0.83–1.0 and
        /// row 4 spans 0.03–0.20. Pages skip indices, so Back always sits at the bottom.
        /// </summary>
        private void Add(string name, string label, int row, UnityEngine.Events.UnityAction action, bool primary = false)
        {
            var top = 1 - row * .20f;
            buttons.Add(JourneyUi.Button(actions, name, label, new Vector2(0, top - .17f), new Vector2(1, top), action, primary));
        }

        /// <summary>
        /// An empty or whitespace-only nickname falls back to the default name; other names are
        /// trimmed before use or saving.
        /// </summary>
        private string Name() => string.IsNullOrWhiteSpace(nickname.text) ? "행차꾼" : nickname.text.Trim();
        private void SaveName(string _) => RuntimePreferences.SetString("journey.nickname", Name());
        private void Create() => Connect(done => service.CreateRoom(SessionMode.Dedicated, Name(), done));

        private void Host(SessionMode mode)
        {
            if (busy || page != Page.Host) return;
            Connect(done => service.CreateRoom(mode, Name(), done));
            // The status text is set only if Connect actually started, meaning busy was false
            // before the call.
            if (busy) SetNotice(mode == SessionMode.Dedicated ? "ONLINE 대기방에 연결하고 있습니다..." : "LAN 대기방을 열고 있습니다...");
        }
        private void SetBusy(bool value)
        {
            busy = value; if (hostNotebook != null) hostNotebook.SetBusy(value);
            if (nickname != null) nickname.interactable = !value;
            if (address != null) address.interactable = !value;
            foreach (var button in buttons) if (button != null) button.interactable = !value;
        }
        /// <summary>
        /// The current name is saved before the request starts. The new generation is taken after
        /// busy is set and is captured by the coroutine for its checks.
        /// </summary>
        private void Connect(System.Func<System.Action<bool, string>, IEnumerator> operation)
        {
            if (busy) return;
            SetBusy(true); SaveName(null); SetNotice("방에 연결하고 있습니다...");
            int generation = ++requestGeneration;
            request = StartCoroutine(Request(operation, generation));
        }

        /// <summary>
        /// Raising the generation first makes any late callback or resumed Request from the stopped
        /// operation do nothing. With nothing pending, it just clears the busy state.
        /// </summary>
        private void CancelConnectionRequest()
        {
            requestGeneration++;
            if (request != null) StopCoroutine(request);
            request = null;
            if (service != null) service.CancelPendingRequest();
            SetBusy(false);
        }
        private IEnumerator Request(System.Func<System.Action<bool, string>, IEnumerator> operation, int generation)
        {
            bool success = false;
            string error = "연결을 완료하지 못했습니다.";
            // The callback writes the result only while this request is current; the defaults show
            // a generic failure if the operation finishes without calling back.
            yield return operation((ok, message) =>
            {
                if (generation != requestGeneration) return;
                success = ok;
                error = message;
            });
            if (generation != requestGeneration) yield break;
            request = null;

            // On success, control passes to the service together with EnterWaitingRoom. If the
            // hand-off is refused, the busy state is cleared and a retry message is shown instead
            // of the operation's error.
            if (success && service.TryHandOffConnection(EnterWaitingRoom)) yield break;
            SetBusy(false);
            SetNotice(success ? "대기실을 열 수 없습니다. 다시 시도해 주세요." : error);
        }

        /// <summary>
        /// True for a non-authority member of an active session; such a client follows the host's
        /// scene and loads nothing itself.
        /// </summary>
        public static bool FollowsHostScene(ConnectionManager connection) =>
            connection != null && connection.IsSessionActive && !connection.IsAuthority;

        private bool EnterWaitingRoom() => FollowsHostScene(ConnectionManager.Active) || Load(SceneId.WaitingRoom);

        /// <summary>
        /// Uses GameManager's SceneFlow, or any SceneFlowManager found in the scene. If loading
        /// fails from Home on a non-demo build, the Create page opens first. The notice comes after
        /// Show because Show clears it.
        /// </summary>
        private bool Load(SceneId scene)
        {
            var flow = GameManager.Instance?.SceneFlow ?? FindAnyObjectByType<SceneFlowManager>();
            if (flow != null && flow.LoadScene(scene, true)) return true;
            if (page == Page.Home && !DemoBuild.Enabled) Show(Page.Create);
            SetNotice("게임 시작 씬에서 다시 실행해 주세요.");
            return false;
        }

        /// <summary>
        /// The status card treats null as empty text. The notebook gets the same text only while
        /// the Host page is showing.
        /// </summary>
        private void SetNotice(string text)
        {
            if (notice != null) notice.text = text ?? "";
            if (hostNotebook != null && page == Page.Host) hostNotebook.SetStatus(text);
        }

        /// <summary>
        /// Create is reached only by the Load fallback and by Back from Host-related flows. Back
        /// maps Create to Host, while TryHandleCancel maps it to Home.
        /// </summary>
        private enum Page
        {
            Home,
            Host,
            Create,
            Join,
            Lan,
            Credits,
        }
    }
}
