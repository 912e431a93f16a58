/*
 * Shows a hint for what the local player can do with the object in front of them, and keeps it
 * near that object on screen. InteractionPromptView runs each frame. On a throttled schedule it
 * finds the player again, then asks PlayerInteractor for the current evaluation.
 * InteractionPromptText turns that evaluation into text, and PlacementPromptText supplies text
 * instead when it is empty and the actor is not blocked. The view projects an anchor above the
 * target through the player's camera and passes the point, the text and InteractionPromptConfig to
 * WorldInteractionPromptWidget, which makes the final placement. The view turns itself off in
 * Awake, so it does nothing until other code enables it.
 */
using CallaDex.Interaction;
using UnityEngine;

namespace CallaDex.UI
{
    [CreateAssetMenu(menuName = "CallaDex/UI/Interaction Prompt")]
    public sealed class InteractionPromptConfig : ScriptableObject
    {
        /// <summary>
        /// When false, LateUpdate still updates the label but returns before projecting or
        /// positioning it.
        /// </summary>
        public bool followTarget = true;
        /// <summary>
        /// Added to the world anchor before projection; the view falls back to this same offset
        /// when no config is assigned.
        /// </summary>
        public Vector3 worldOffset = new Vector3(0f, 0.12f, 0f);
        /// <summary>
        /// This field and the padding, clearance and width fields below are not read here; the
        /// whole config reaches the widget through PresentAtScreenPoint.
        /// </summary>
        public Vector2 screenOffset = new Vector2(0f, 18f);
        [Min(0f)] public float viewportPadding = 16f;
        [Min(0f)] public float crosshairClearance = 32f;
        [Min(0f), Tooltip("캔버스 위 끝에서 이만큼은 비운다. 왕의 기분판(아래 끝 120) + 16 — 큰 대상을 겨눠도 안내가 판을 덮지 않는다.")]
        public float topClearance = 136f;
        [Min(0f), Tooltip("안내 문구 최대 폭. 넘으면 줄을 바꾼다.")]
        public float maxWidth = 420f;
        [Tooltip("문구 둘레에 남기는 상자 여백(가로·세로 합계).")]
        public Vector2 textPadding = new Vector2(28f, 16f);
    }

    public static class InteractionPromptText
    {
        /// <summary>
        /// Returns an empty string when there is no target, the target is a destroyed Unity object,
        /// or the actor is blocked; the view treats empty text as a signal to fall back or hide.
        /// </summary>
        public static string Format(InteractionEvaluation result, Core.InputManager input)
        {
            // The Unity equality check catches targets that are destroyed but not C# null; because
            // && binds tighter than ||, it only applies to Unity objects.
            if (result.Target == null ||
                result.Target is UnityEngine.Object unityTarget && unityTarget == null ||
                result.Reason == InteractionBlockReason.ActorBlocked)
            {
                return string.Empty;
            }

            var action = Core.InputBindingText.Format(result.Target.InteractionPrompt, input);
            if (string.IsNullOrWhiteSpace(action)) action = "상호작용";
            // A blocked interaction shows the action, then a dash, then the reason sentence.
            if (!result.CanInteract) return action + " — " + ReasonText(result.Reason);
            // Resource nodes count as work: Compose checks them against the Attack binding and
            // adds the hold hint, while other targets use Interact with no hint.
            bool work = result.Target is Resource.ResourceNodeInteraction;
            return Compose(action, WorkKeys(input, work), work, work);
        }

        public static string WorkKeys(Core.InputManager input, bool work)
        {
            return Keys(input != null && input.isActiveAndEnabled
                ? input.FindPresentationAction(work ? "Player/Attack" : "Player/Interact") : null);
        }

        /// <summary>
        /// The key text itself never appears in the result; it only matters when it equals the
        /// unbound sentinel, in which case the hint asks the player to set a key. Compose("Mine",
        /// "E", true, true) gives "Mine" followed by a smaller second line.
        /// </summary>
        public static string Compose(string action, string keys, bool work, bool hold = false)
        {
            if (keys == "미지정") return action + " — " + (work ? "작업" : "상호작용") + " 키를 설정해 주세요";
            if (!hold) return action;
            return action + "\n<size=75%>길게 누르기</size>";
        }

        /// <summary>
        /// Collects one display name per bound control, split into keyboard/mouse names and names
        /// for other devices, and drops duplicates. Two keyboard names A and B give "A / B";
        /// gamepad names are used only when no keyboard or mouse name exists.
        /// </summary>
        public static string Keys(UnityEngine.InputSystem.InputAction action)
        {
            if (action == null || !action.enabled) return "미지정";

            var keys = new System.Collections.Generic.List<string>();
            var controller = new System.Collections.Generic.List<string>();
            foreach (var control in action.controls)
            {
                int bindingIndex = action.GetBindingIndexForControl(control);
                // Skips controls that map to no binding index.
                if (bindingIndex < 0) continue;
                string text = Core.InputBindingText.BindingName(action, bindingIndex);
                if (text == "미지정" || string.IsNullOrEmpty(text)) continue;
                var list = control.device is UnityEngine.InputSystem.Keyboard || control.device is UnityEngine.InputSystem.Mouse ? keys : controller;
                if (!list.Contains(text)) list.Add(text);
            }

            if (keys.Count > 0) return string.Join(" / ", keys);
            return controller.Count > 0 ? string.Join(" / ", controller) : "미지정";
        }

        /// <summary>
        /// Reasons not listed below, including any added later, fall through to the generic default
        /// sentence.
        /// </summary>
        public static string ReasonText(InteractionBlockReason reason)
        {
            switch (reason)
            {
                case InteractionBlockReason.OutOfRange: return "너무 멀어요. 가까이 이동해 주세요";
                case InteractionBlockReason.NotFacing: return "대상을 바라봐 주세요";
                case InteractionBlockReason.Occluded: return "장애물에 가려져 있어요";
                case InteractionBlockReason.DirectAimRequired: return "화면 중앙으로 정확히 겨눠 주세요";
                case InteractionBlockReason.HandsOccupied: return "들고 있는 물건을 먼저 내려놓아 주세요";
                case InteractionBlockReason.NoTool: return "채집 도구가 필요해요";
                case InteractionBlockReason.WrongTool: return "이 자원에 맞는 도구가 필요해요";
                case InteractionBlockReason.Depleted: return "자원이 고갈됐어요";
                case InteractionBlockReason.Busy: return "이미 사용 중이에요";
                case InteractionBlockReason.ActorBlocked: return "지금은 행동할 수 없어요";
                case InteractionBlockReason.EmptyHands: return "넣을 자원을 들고 있지 않아요";
                case InteractionBlockReason.WrongResource: return "이 자원은 받지 않아요";
                case InteractionBlockReason.StorageFull: return "더 넣을 공간이 없어요";
                default: return "지금은 사용할 수 없어요";
            }
        }
    }

    [DefaultExecutionOrder(100)]
    public sealed class InteractionPromptView : MonoBehaviour
    {
        /// <summary>
        /// LateUpdate also enforces the 0.05-second floor, so a smaller serialized value cannot
        /// make lookups run every frame.
        /// </summary>
        [SerializeField, Min(0.05f)] private float rebindInterval = 0.25f;
        [Tooltip("숨길 표시 묶음. 이 컴포넌트가 있는 오브젝트는 계속 활성 상태로 둔다.")]
        [SerializeField] private GameObject root;
        [SerializeField] private TMPro.TMP_Text label;
        [SerializeField] private InteractionPromptConfig config;
        /// <summary>
        /// Found or added the first time a position is needed; BindViews clears it so the next
        /// frame binds the widget to the new rect.
        /// </summary>
        private WorldInteractionPromptWidget widget;
        private Interaction.PlayerInteractor interactor;
        private Stage.RoadPlacementMode roadPlacement;
        private Stage.BridgeInstaller bridgeInstaller;
        private Transform boundPlayer;
        /// <summary>
        /// Measured in unscaled time, so lookups keep running while the time scale is zero.
        /// </summary>
        private float nextRebind;

        public void BindViews(GameObject panel, TMPro.TMP_Text text)
        {
            root = panel; label = text; widget = null; Show(string.Empty);
        }

        public void ConfigurePresentation(InteractionPromptConfig settings)
        {
            config = settings;
        }

        /// <summary>
        /// The component disables itself on awake and starts hidden; something else must set
        /// enabled to true for LateUpdate to run.
        /// </summary>
        private void Awake() => enabled = false;
        /// <summary>
        /// Resetting to zero forces a player lookup on the first LateUpdate after enabling.
        /// </summary>
        private void OnEnable() { nextRebind = 0f; Show(string.Empty); }
        /// <summary>
        /// Dropping the references makes the next enable find the player and its components again.
        /// </summary>
        private void OnDisable() { Show(string.Empty); interactor = null; boundPlayer = null; }

        private void LateUpdate()
        {
            // The player lookup runs on each interval even if nothing changed. The child
            // components are fetched again only when the player changed or the interactor is
            // missing; the true argument includes inactive children.
            if (Time.unscaledTime >= nextRebind || boundPlayer == null || interactor == null)
            {
                nextRebind = Time.unscaledTime + Mathf.Max(0.05f, rebindInterval);
                var player = Player.LocalPlayer.Find();
                if (player != boundPlayer || interactor == null)
                {
                    boundPlayer = player;
                    interactor = player != null
                        ? player.GetComponentInChildren<Interaction.PlayerInteractor>(true) : null;
                    roadPlacement = player != null
                        ? player.GetComponentInChildren<Stage.RoadPlacementMode>(true) : null;
                    bridgeInstaller = player != null
                        ? player.GetComponentInChildren<Stage.BridgeInstaller>(true) : null;
                }
            }

            if (interactor == null) { Show(string.Empty); return; }

            var result = interactor.EvaluateCurrent();
            var text = InteractionPromptText.Format(result, interactor.BoundInput);
            // The target anchor is computed first; if the placement fallback runs, it overwrites
            // the anchor through its out parameter.
            var anchor = result.Target != null ? TargetAnchor(result.Target) : default;
            // A blocked actor suppresses the placement hint too, so nothing is shown.
            if (string.IsNullOrEmpty(text) &&
                result.Reason != InteractionBlockReason.ActorBlocked)
            {
                text = PlacementPromptText.Format(roadPlacement, bridgeInstaller,
                    interactor.BoundInput, out anchor);
            }
            Show(text);
            if (string.IsNullOrEmpty(text) || config != null && !config.followTarget) return;

            var rect = root != null ? root.transform as RectTransform : null;
            // Without a RectTransform under a Canvas, the text is shown but never moved.
            if (rect == null || rect.GetComponentInParent<Canvas>() == null) return;

            var look = boundPlayer.GetComponentInChildren<Player.PlayerLook>(true);
            // Prefers the camera on the player's view transform; Camera.main is the fallback, and
            // with no camera at all the prompt is hidden.
            var camera = look != null && look.ViewTransform != null
                ? look.ViewTransform.GetComponent<Camera>() : null;
            if (camera == null) camera = Camera.main;
            if (camera == null) { Show(string.Empty); return; }

            Vector3 screen = camera.WorldToScreenPoint(
                anchor + (config != null ? config.worldOffset : new Vector3(0f, 0.12f, 0f)));
            // A point at or behind the near plane would project mirrored or unstable, so the
            // prompt is hidden instead.
            if (screen.z <= camera.nearClipPlane) { Show(string.Empty); return; }
            if (widget == null)
            {
                widget = rect.GetComponent<WorldInteractionPromptWidget>();
                if (widget == null) widget = rect.gameObject.AddComponent<WorldInteractionPromptWidget>();
                widget.BindViews(rect, label);
            }
            // If the widget reports it could not present the text, the prompt is hidden.
            if (!widget.PresentAtScreenPoint(screen, text, camera, config)) Show(string.Empty);
        }

        /// <summary>
        /// Uses an explicit PromptAnchor when there is one. Otherwise it returns the top centre of
        /// the combined bounds of enabled renderers under the highlight root, or under the target
        /// transform, skipping those below IgnoreInteractionHighlight. Colliders are used when no
        /// renderer qualifies, and the root position when neither does. Renderers spanning y 0–1
        /// and 0–2 give y = 2 at the combined x/z centre.
        /// </summary>
        public static Vector3 TargetAnchor(IInteractable target)
        {
            if (target is IInteractionPromptMetadata metadata && metadata.PromptAnchor != null)
                return metadata.PromptAnchor.position;
            var root = target is IHighlightRootProvider highlight && highlight.HighlightRoot != null
                ? highlight.HighlightRoot : target.Transform;
            Bounds bounds = default; bool found = false;
            foreach (var renderer in root.GetComponentsInChildren<Renderer>())
            {
                if (!renderer.enabled || renderer.GetComponentInParent<IgnoreInteractionHighlight>() != null) continue;
                if (!found) { bounds = renderer.bounds; found = true; }
                else bounds.Encapsulate(renderer.bounds);
            }
            if (!found)
            {
                foreach (var collider in root.GetComponentsInChildren<Collider>())
                {
                    if (!collider.enabled || collider.GetComponentInParent<IgnoreInteractionHighlight>() != null) continue;
                    if (!found) { bounds = collider.bounds; found = true; }
                    else bounds.Encapsulate(collider.bounds);
                }
            }
            return found ? new Vector3(bounds.center.x, bounds.max.y, bounds.center.z) : root.position;
        }

        /// <summary>
        /// Rich text is forced on so the size tag from Compose renders, and raycasts are off so the
        /// prompt never blocks pointer input. Deactivating this object or an ancestor would stop
        /// this component's own LateUpdate, which is why Show skips that case.
        /// </summary>
        private void Show(string text)
        {
            bool active = !string.IsNullOrEmpty(text);
            if (!active && widget != null) widget.Hide();
            if (label != null) { label.text = text; label.enabled = active; label.richText = true; label.raycastTarget = false; }
            if (root != null && root.transform != transform && !transform.IsChildOf(root.transform)) root.SetActive(active);
        }
    }
}
