/*
 * Plays a timed intro cinematic that moves the main camera toward the stage goal while four
 * narration lines play, then narrates each tutorial step the director reaches. During the intro it
 * pauses the director's presentation, holds a scope that suspends gameplay input, disables the
 * player's movement, look and hands components, and hides the scene's HUD through its alpha.
 * EndIntroduction is the single path that restores all of these, and the restored flag makes it
 * run at most once. Update advances or skips the intro clock, and LateUpdate turns that clock into
 * a camera pose. Afterwards Update narrates changed steps and shows a delayed controls hint once
 * the steps complete. In destinationOnly mode only the goal card plays, on a faster clock.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Stage;
using CallaDex.UI;
using UnityEngine;
using UnityEngine.InputSystem;

namespace CallaDex.Tutorial
{
    /// <summary>튜토리얼 단계 단어와 시네마틱 안내 카드를 한곳에서 바꾸고 그린다.</summary>
    [DefaultExecutionOrder(200)]
    public sealed class TutorialStoryPresenter : MonoBehaviour
    {
        /// <summary>
        /// The minimum of 19 keeps the final camera phase, which starts at 17, at least 2 seconds
        /// long. That keeps its divisor in LateUpdate positive.
        /// </summary>
        [SerializeField, Min(19f)] private float introductionSeconds = 22f;
        [SerializeField, Min(0f)] private float controlsHintDelay = 4f;
        [SerializeField, TextArea] private string controlsHintText = "튜토리얼은 끝났네. 편히 구경하게.\n{input:Player/ViewToggle}로 시점을 바꾸고, {input:Player/Emote}로 춤도 춰 보게!";
        [SerializeField, Min(0f)] private float controlsHintSeconds = 12f;

        [SerializeField] private TutorialDirector director;
        [SerializeField] private TutorialDialogueView dialogue;
        [SerializeField] private StageObstructionMap map;
        /// <summary>튜토리얼 외 씬에서는 목적지·발모양 카드 한 번만 보여 주고 끝낸다.</summary>
        [SerializeField] private bool destinationOnly;
        /// <summary>표현 도중 플레이어 조작과 HUD를 막아 준비 동작에 끼어들지 못하게 한다.</summary>
        private System.IDisposable inputScope;
        /// <summary>브롬 역할만 끝나면 조작 카드를 읽을 시간만 같은 카드에서 이어간다(HUD는 이미 복원됨).</summary>
        public bool ControlsHintShown { get; private set; }
        /// <summary>
        /// Unscaled time after which the controls hint appears without a key press.
        /// </summary>
        private float controlsHintAt;
        /// <summary>
        /// Set in HandleCompleted. Cleared once the hint is shown or when the director finishes.
        /// </summary>
        private bool controlsHintPending;

        /// <summary>
        /// True from a successful TryBegin until EndIntroduction runs.
        /// </summary>
        public bool IsIntroducing => started && !restored;
        public Vector3 Destination => goal;
        /// <summary>
        /// In destinationOnly mode this starts at 5/introductionSeconds, because TryBegin sets
        /// elapsed to 5.
        /// </summary>
        public float IntroductionProgress => Mathf.Clamp01(elapsed / introductionSeconds);

        /// <summary>
        /// Holds only components that were enabled when suspended, so EndIntroduction turns back on
        /// just those.
        /// </summary>
        private readonly List<Behaviour> suspended = new List<Behaviour>();
        /// <summary>
        /// Index of the narration line on screen. -1 means none has been shown yet.
        /// </summary>
        private int line = -1;

        private Camera sceneCamera;
        private PlayerLook playerLook;
        /// <summary>
        /// Camera pose captured in TryBegin. The last camera phase heads back to it and
        /// EndIntroduction restores it.
        /// </summary>
        private Vector3 returnPosition;
        private Vector3 goal;
        private Quaternion returnRotation;
        private float returnFov;
        private float elapsed;
        /// <summary>
        /// Unscaled seconds spent waiting for TryBegin to succeed.
        /// </summary>
        private float waiting;
        private bool started;
        private bool restored;
        /// <summary>
        /// Last step narrated. Update speaks again only when the director's CurrentStep differs
        /// from it.
        /// </summary>
        private TutorialStep spokenStep;
        private CanvasGroup hiddenHud;
        private float previousHudAlpha;

        private void Awake()
        {
            if (director == null)
            {
                director = FindAnyObjectByType<TutorialDirector>();
            }
        }

        private void OnEnable()
        {
            // Without a director nothing is subscribed, and the next Update calls EndIntroduction
            // straight away.
            if (director == null)
            {
                return;
            }

            if (destinationOnly)
            {
                // destinationOnly never runs the controls hint, so it is marked as shown from the
                // start.
                ControlsHintShown = true;
            }
            // Once restored, enabling again does not pause the director or suspend input a second
            // time.
            if (!restored)
            {
                director.SetPresentationPaused(true);
                if (inputScope == null)
                {
                    inputScope = CursorPolicy.SuspendGameplay(false);
                }
            }
            // Removes the handlers before adding them, so repeated enables never subscribe twice.
            director.OnStepsCompleted -= HandleCompleted;
            director.OnFinished -= HandleFinished;
            director.OnStepsCompleted += HandleCompleted;
            director.OnFinished += HandleFinished;
        }

        private void Update()
        {
            // A missing or disabled director ends the intro, which restores the camera, input and
            // HUD.
            if (director == null || !director.isActiveAndEnabled)
            {
                EndIntroduction();
                return;
            }
            if (restored)
            {
                if (destinationOnly)
                {
                    return;
                }
                TickControlsHint();
                if (director != null && !director.StepsDone && director.CurrentText != null && director.CurrentStep != spokenStep)
                {
                    SpeakStep();
                }
                return;
            }
            if (director == null || director.StepsDone)
            {
                EndIntroduction();
                return;
            }
            // While input cannot be read, for example with settings open, the intro clock also
            // stops.
            if (!CanReadInput)
            {
                return;
            }
            if (!started)
            {
                // Waits 0.1 s before the first TryBegin attempt, then retries every frame. It
                // gives up after 5 s of failures.
                waiting += Time.unscaledDeltaTime;
                if (waiting < 0.1f)
                {
                    return;
                }
                if (!TryBegin() && waiting > 5f)
                {
                    EndIntroduction();
                }
                return;
            }
            bool next = NextDialoguePressed();
            if (destinationOnly)
            {
                if (next)
                {
                    EndIntroduction();
                    return;
                }
                // elapsed starts at 5 and gains (introductionSeconds - 5) / 8 per real second, so
                // it always ends after 8 seconds. With 22 that is 17/8 = 2.125 per second.
                elapsed += Time.unscaledDeltaTime * (introductionSeconds - 5f) / 8f;
                if (elapsed >= introductionSeconds)
                {
                    EndIntroduction();
                }
                return;
            }
            if (next)
            {
                if (line >= 3)
                {
                    EndIntroduction();
                    return;
                }
                elapsed = line <= 0 ? 5f : line == 1 ? 10f : 17f;
            }
            else
            {
                elapsed += Time.unscaledDeltaTime;
            }
            // Fades in from black over the first 0.6 s and dips to black around 5 s. Examples:
            // elapsed 0.3 gives 0.5; 4.8 gives 1 - 0.2/0.25 = 0.2; 5 gives 1; 5.25 and later give
            // 0.
            float black = Mathf.Max(Mathf.Clamp01(1f - elapsed / 0.6f), Mathf.Clamp01(1f - Mathf.Abs(elapsed - 5f) / 0.25f));
            dialogue.SetCinema(black);
            if (elapsed >= introductionSeconds)
            {
                EndIntroduction();
                return;
            }
            // These boundaries match LateUpdate's camera phases: 0–5, 5–10, 10–17 and 17 to the
            // end.
            int current = elapsed < 5f ? 0 : elapsed < 10f ? 1 : elapsed < 17f ? 2 : 3;
            // Each line is shown once, when its segment is first entered.
            if (current == line)
            {
                return;
            }
            line = current;
            string[] text =
            {
                "어서 오게! 나는 왕실 길잡이 브롬일세.\n오늘부터 자네도 왕의 행차를 이끄는 동료라네!",
                "우리 왕께서는 평생을 함께할 결혼 상대를 찾아 길을 나서셨지.\n그 첫 만남이 기다리는 곳을 보여 주겠네.",
                "저 성문 앞, 빛나는 표식이 보이나? 바로 이번 행차의 목적지일세!\n왕의 마차가 저곳까지 무사히 닿도록 길을 이어 주게.",
                "돌과 모래로 도로를 만들고, 강에는 나무로 다리를 놓는 거야.\n왕의 기분과 동료도 살펴야 하지. 자, 하나씩 함께 해 보세!"
            };
            dialogue.Show(text[current], cinematic: true, seconds: 10f);
        }

        private bool TryBegin()
        {
            // The dialogue view is optional in destinationOnly mode. The map layout is always
            // needed for the goal cell.
            if ((!destinationOnly && dialogue == null) || map == null || map.Layout == null)
            {
                return false;
            }
            // Each missing piece returns false without changing anything, so Update can try again
            // on a later frame.
            Transform player = LocalPlayer.Find();
            sceneCamera = Camera.main;
            if (player == null || sceneCamera == null)
            {
                return false;
            }
            playerLook = player.GetComponentInChildren<PlayerLook>();
            if (playerLook == null)
            {
                return false;
            }
            goal = RoadGrid.CellToWorld(map.Layout.GoalCell, 0f);
            // The pose is saved before any camera change, because it is what the intro returns to.
            returnPosition = sceneCamera.transform.position;
            returnRotation = sceneCamera.transform.rotation;
            returnFov = sceneCamera.fieldOfView;
            Suspend(player.GetComponentInChildren<PlayerMovement>());
            Suspend(playerLook);
            Suspend(player.GetComponentInChildren<FirstPersonHands>());
            // Hides only the first HUD found in this presenter's scene, adding a CanvasGroup when
            // the HUD has none, and remembers its alpha.
            var huds = FindObjectsByType<InGameHudView>(FindObjectsSortMode.None);
            foreach (InGameHudView hud in huds)
            {
                if (hud.gameObject.scene == gameObject.scene)
                {
                    CanvasGroup group = hud.GetComponent<CanvasGroup>();
                    if (group == null)
                    {
                        group = hud.gameObject.AddComponent<CanvasGroup>();
                    }
                    hiddenHud = group;
                    previousHudAlpha = group.alpha;
                    group.alpha = 0f;
                    break;
                }
            }
            if (destinationOnly)
            {
                // Starting at 5 skips the first line and the fade, so the camera goes straight to
                // the fly-in phase.
                elapsed = 5f;
            }
            started = true;
            return true;
        }

        private void Suspend(Behaviour component)
        {
            if (component == null || !component.enabled)
            {
                return;
            }
            suspended.Add(component);
            component.enabled = false;
        }

        private void LateUpdate()
        {
            // Runs after Update has advanced elapsed and does nothing once the intro is over.
            if (!IsIntroducing || sceneCamera == null)
            {
                return;
            }
            // Starts above and beside the point 40% of the way from the saved camera position to
            // the goal.
            Vector3 start = Vector3.Lerp(returnPosition, goal, 0.4f) + new Vector3(7f, 12f, -8f);
            Vector3 near = goal + new Vector3(3f, 5.2f, -7f);
            Vector3 targetPoint = goal + new Vector3(0f, 2.1f, 2.7f);
            Vector3 position;
            Quaternion rotation;
            float fov;
            if (elapsed < 5f)
            {
                position = returnPosition;
                rotation = returnRotation;
                fov = returnFov;
            }
            else if (elapsed < 10f)
            {
                // Example: elapsed 7.5 gives t = 0.5, which eases to 0.5, so the camera sits
                // halfway from start to near with fov 46.
                float move = Ease((elapsed - 5f) / 5f);
                position = Vector3.Lerp(start, near, move);
                rotation = Quaternion.LookRotation(targetPoint - position);
                fov = Mathf.Lerp(55f, 37f, move);
            }
            else if (elapsed < 17f)
            {
                // A slow 0.6-unit drift along world forward during the third line.
                position = near + Vector3.forward * Mathf.Clamp01((elapsed - 10f) / 7f) * 0.6f;
                rotation = Quaternion.LookRotation(targetPoint - position);
                fov = 37f;
            }
            else
            {
                // Returns to the saved pose along an arc. sin(move·π) raises it by up to 8 units
                // at the midpoint.
                float move = Ease((elapsed - 17f) / (introductionSeconds - 17f));
                Vector3 end = near + Vector3.forward * 0.6f;
                position = Vector3.Lerp(end, returnPosition, move) + Vector3.up * Mathf.Sin(move * Mathf.PI) * 8f;
                rotation = Quaternion.Slerp(Quaternion.LookRotation(targetPoint - end), returnRotation, move);
                fov = Mathf.Lerp(37f, returnFov, move);
            }
            sceneCamera.transform.SetPositionAndRotation(position, rotation);
            sceneCamera.fieldOfView = fov;
        }

        private static float Ease(float t)
        {
            // Clamps first, so values outside 0–1 hold the end poses.
            return Mathf.SmoothStep(0f, 1f, Mathf.Clamp01(t));
        }

        public void EndIntroduction()
        {
            // Returning early here keeps restoration to one run even though EndIntroduction has
            // many callers.
            if (restored)
            {
                return;
            }
            restored = true;
            // The camera pose is only put back when TryBegin actually saved it.
            if (sceneCamera != null && started)
            {
                sceneCamera.transform.SetPositionAndRotation(returnPosition, returnRotation);
                sceneCamera.fieldOfView = returnFov;
            }
            foreach (Behaviour component in suspended)
            {
                if (component != null)
                {
                    component.enabled = true;
                }
            }
            suspended.Clear();
            if (hiddenHud != null)
            {
                hiddenHud.alpha = previousHudAlpha;
            }
            hiddenHud = null;
            // Releases the gameplay suspension, then refreshes the cursor state.
            inputScope?.Dispose();
            inputScope = null;
            CursorPolicy.Refresh();
            if (director != null)
            {
                director.SetPresentationPaused(false);
            }
            if (dialogue != null)
            {
                dialogue.Hide();
            }
            // Narrates the current step right away, except in destinationOnly mode, after the
            // steps are done, or when called while the component is disabled.
            if (!destinationOnly && director != null && !director.StepsDone && isActiveAndEnabled)
            {
                SpeakStep();
            }
        }

        private void SpeakStep()
        {
            spokenStep = director.CurrentStep;
            if (spokenStep != null && dialogue != null)
            {
                dialogue.Show(Narrate(spokenStep), cinematic: false, seconds: 11f);
            }
        }

        /// <summary>입력 도움말은 간결하게 키만 짚고, 순서·대상은 장면에서 읽힌다.</summary>
        public static string Narrate(TutorialStep step)
        {
            // The text is chosen by the step's trigger, and Gather also branches on the resource.
            // Unlisted triggers fall back to the step's own Text.
            switch (step.Trigger)
            {
                case TutorialTrigger.Move:
                    return "길을 내려면 먼저 발부터 풀어야지!\n{input:Player/Move}로 주변을 걸어 보게. 내가 옆에서 알려 주겠네.";
                case TutorialTrigger.Sprint:
                    return "좋아, 급할 땐 발걸음을 재촉해 보게.\n움직이면서 {input:Player/Sprint}를 누르고 있으면 더 빠르게 달릴 수 있지!";
                case TutorialTrigger.PickUpTool:
                    return "저기 놓인 도구가 보이나? 도구를 바라보고 {input:Player/Interact}로 집게.\n돌은 곡괭이, 모래는 삽, 나무는 도끼가 제격일세.";
                case TutorialTrigger.Gather:
                    if (step.Resource == ResourceType.Wood)
                    {
                        return "강을 건너려면 튼튼한 나무가 필요해.\n도끼로 나무를 베어 다리 재료를 모아 보세!";
                    }
                    if (step.Resource == ResourceType.Sand)
                    {
                        return "도로에는 모래도 필요하다네. 삽을 들고 사암을 캐 보게.\n돌과 모래를 함께 모아야 튼튼한 길이 되지.";
                    }
                    return "곡괭이를 들고 돌을 향해 {input:Player/Attack} 입력을 해 보게.\n조금씩 깎다 보면 도로에 쓸 돌을 얻을 수 있네!";
                case TutorialTrigger.StoreInCart:
                    return "모은 돌과 모래를 재료 수레에 넣어 보게.\n제작 수레가 한 쌍씩 받아 도로 한 장을 만들어 줄 걸세.";
                case TutorialTrigger.CraftProduced:
                    return "수레가 일하는 동안 잠깐 기다려 보게.\n완성된 도로가 차곡차곡 쌓일 걸세!";
                case TutorialTrigger.PickUpRoadTile:
                    return "완성된 도로를 바라보고 {input:Player/Interact}로 집게.\n이 한 장 한 장이 왕께서 가실 길이 된다네!";
                case TutorialTrigger.DropItem:
                    return "손이 꽉 찼다면 {input:Player/Drop}로 내려놓으면 돼.\n동료에게 필요한 물건을 건네줄 때도 써 보게.";
                case TutorialTrigger.InstallRoad:
                    return "손에 든 도로를 마차 앞길에 이어 보게.\n표시되는 칸을 확인하고 {input:Player/Attack} 입력으로 설치하면 되네!";
                case TutorialTrigger.SendPing:
                    return "동료에게 이 길을 알려 주면 좋겠군!\n땅을 바라보고 {input:Player/Signal}을 짧게 눌렀다 떼게. 그 자리에 표식이 생길 걸세.";
                case TutorialTrigger.SendEmoji:
                    return "이번엔 말 대신 마음을 전해 보세.\n{input:Player/Signal}을 길게 누르고, 마우스를 이모지 쪽으로 움직인 뒤 떼게!";
                case TutorialTrigger.InstallBridge:
                    return "물 위에는 도로부터 놓을 수 없지.\n나무를 모아 다리를 놓고, 그 위로 길을 이어 주게.";
                case TutorialTrigger.OpenChest:
                    return "저 상자에는 왕께 드릴 공물이 있을 걸세.\n가까이 가서 {input:Player/Interact}로 열어 보게!";
                case TutorialTrigger.PickUpLoot:
                    return "훌륭한 공물이 나왔군! {input:Player/Interact}로 집어 왕께 가져가 보게.\n먼 길에는 왕의 기분을 달래는 일도 중요하지.";
                case TutorialTrigger.Donate:
                    return "공물을 들고 왕께 다가가 {input:Player/Interact}로 바쳐 보게.\n기분이 좋아지시면 행차도 한결 순조로워질 걸세!";
                case TutorialTrigger.CarryCorpse:
                    return "이런, 동료가 쓰러졌군! 두고 갈 순 없지.\n가까이 가서 {input:Player/Interact}로 업고 소생 수레로 데려가 주게.";
                case TutorialTrigger.Revive:
                    return "소생 수레에 동료를 안치하고 잠시 기다려 주게.\n다시 함께 길을 떠날 수 있을 걸세!";
                default:
                    return "잘하고 있네!\n" + step.Text;
            }
        }

        /// <summary>
        /// A null GameManager or SceneFlow counts as not transitioning.
        /// </summary>
        internal static bool CanReadInput => Application.isFocused && !CursorPolicy.CancelConsumed &&
            !CursorPolicy.SettingsOpen && !CursorPolicy.HelpOpen &&
            !InputManager.TextInputFocused &&
            !(GameManager.Instance?.SceneFlow?.IsTransitioning ?? false);

        private static bool NextDialoguePressed()
        {
            // Space or Enter pressed this frame counts only while input is readable.
            return CanReadInput && Keyboard.current != null &&
                (Keyboard.current.spaceKey.wasPressedThisFrame || Keyboard.current.enterKey.wasPressedThisFrame);
        }

        private void TickControlsHint()
        {
            if (!controlsHintPending || director == null || director.IsFinished || !CanReadInput)
            {
                return;
            }
            // Before the delay runs out, Space or Enter shows the hint early, but only while no
            // dialogue is speaking. After the delay it shows on its own.
            if (Time.unscaledTime < controlsHintAt)
            {
                if (!NextDialoguePressed() || (dialogue != null && dialogue.IsSpeaking))
                {
                    return;
                }
            }
            controlsHintPending = false;
            ControlsHintShown = true;
            if (dialogue != null)
            {
                dialogue.Show(controlsHintText, cinematic: false, seconds: controlsHintSeconds);
            }
        }

        private void HandleCompleted()
        {
            EndIntroduction();
            if (destinationOnly)
            {
                return;
            }
            // A skipped run gets neither the completion line nor the hint.
            controlsHintPending = director != null && !director.WasSkipped;
            controlsHintAt = Time.unscaledTime + controlsHintDelay;
            if (dialogue != null && !director.WasSkipped)
            {
                dialogue.Show(
                    "이제 훌륭한 행차의 동료가 되었군!\n저 성문까지 길을 잇고, 왕의 인연도 함께 찾아 주게!",
                    cinematic: false,
                    seconds: 14f);
            }
        }

        private void HandleFinished()
        {
            // Finishing cancels any hint still waiting.
            controlsHintPending = false;
            EndIntroduction();
            if (dialogue != null && director.WasSkipped)
            {
                dialogue.Hide();
            }
        }

        private void OnDisable()
        {
            // Unsubscribes, then restores. Because restored stays true, enabling again never
            // replays the intro.
            if (director != null)
            {
                director.OnStepsCompleted -= HandleCompleted;
                director.OnFinished -= HandleFinished;
            }
            EndIntroduction();
            if (dialogue != null)
            {
                dialogue.Hide();
            }
        }
    }
}
