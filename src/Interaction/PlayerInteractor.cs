using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// 상호작용 키를 감지기가 고른 대상의 Interact로 잇고, 안내 UI가 읽을 현재 판정을 낸다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class PlayerInteractor : MonoBehaviour
    {
        [Tooltip("비우면 GameManager.Instance.Input을 쓴다.")]
        [SerializeField] private InputManager inputManager;
        [Tooltip("비우면 이 오브젝트나 부모에서 찾는다.")]
        [SerializeField] private InteractionDetector detector;

        private InputManager subscribed;

        /// <summary>The input whose interact key this component listens to; the prompt reads its bindings.</summary>
        public InputManager BoundInput => subscribed != null ? subscribed : InputManager.Resolve(inputManager);

        private InteractionDetector Detector
        {
            get
            {
                if (detector == null) detector = GetComponentInParent<InteractionDetector>();
                if (detector == null) detector = GetComponentInChildren<InteractionDetector>(true);
                return detector;
            }
        }

        /// <summary>The actor handed to Interact is the object the detector measures from.</summary>
        private GameObject Actor => Detector != null ? Detector.gameObject : gameObject;

        public void SetInputManager(InputManager input)
        {
            inputManager = input;
            if (isActiveAndEnabled) Bind(InputManager.Resolve(inputManager));
        }

        private void OnEnable() => Bind(InputManager.Resolve(inputManager));
        private void OnDisable() => Bind(null);

        private void Update()
        {
            // GameManager's input may appear after this component, so the lookup is repeated
            // until it resolves.
            if (subscribed == null) Bind(InputManager.Resolve(inputManager));
        }

        private void Bind(InputManager input)
        {
            if (subscribed == input) return;
            if (subscribed != null) subscribed.OnInteractInput -= HandleInteract;
            subscribed = input;
            if (subscribed != null) subscribed.OnInteractInput += HandleInteract;
        }

        /// <summary>
        /// The detector's usable target with no reason, else the target it would prompt with its
        /// refusal. A disabled interactor or detector reads as a blocked actor.
        /// </summary>
        public InteractionEvaluation EvaluateCurrent()
        {
            var found = Detector;
            if (found == null) return new InteractionEvaluation(null, InteractionBlockReason.NoTarget);
            if (!isActiveAndEnabled || !found.isActiveAndEnabled)
                return new InteractionEvaluation(null, InteractionBlockReason.ActorBlocked);
            var target = found.CurrentTarget;
            return target != null
                ? new InteractionEvaluation(target, InteractionBlockReason.None)
                : new InteractionEvaluation(found.PromptTarget, found.LastBlockReason);
        }

        private void HandleInteract()
        {
            if (!isActiveAndEnabled || !PlayerOwnership.CanControl(this)) return;
            TryInteract();
        }

        /// <summary>
        /// Judges the target again at the press, so a target refused since the last frame is not
        /// used.
        /// </summary>
        public bool TryInteract()
        {
            var found = Detector;
            if (found == null || !found.isActiveAndEnabled) return false;
            found.Refresh();
            var result = EvaluateCurrent();
            return result.CanInteract && result.Target.Interact(Actor);
        }
    }
}
