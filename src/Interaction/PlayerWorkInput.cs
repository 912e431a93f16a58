using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Player;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// 작업 키(Attack 동작)를 이 플레이어의 작업 처리기에 나눠 준다. 누르면 우선순위가 높은
    /// 처리기부터 TryBeginWork를 묻고, 처음 받아들인 하나가 뗄 때 EndWork를 받는다. 아무도
    /// 받지 않으면 공중 공격을 시도한다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class PlayerWorkInput : MonoBehaviour, IInteractionFocusHolder
    {
        [Tooltip("비우면 GameManager.Instance.Input을 쓴다.")]
        [SerializeField] private InputManager inputManager;

        private readonly List<IInteractionHandler> handlers = new List<IInteractionHandler>();
        private InputManager subscribed;
        private IInteractionHandler active;

        public IInteractionHandler ActiveHandler => active;

        public void SetInputManager(InputManager input)
        {
            inputManager = input;
            if (isActiveAndEnabled) Bind(InputManager.Resolve(inputManager));
        }

        private void OnEnable() => Bind(InputManager.Resolve(inputManager));

        private void OnDisable()
        {
            EndActiveWork();
            Bind(null);
        }

        private void Update()
        {
            // GameManager's input may appear after this component, so the lookup is repeated
            // until it resolves.
            if (subscribed == null) Bind(InputManager.Resolve(inputManager));
        }

        private void Bind(InputManager input)
        {
            if (subscribed == input) return;
            if (subscribed != null)
            {
                subscribed.OnWorkStarted -= HandleWorkStarted;
                subscribed.OnWorkCanceled -= HandleWorkCanceled;
            }
            subscribed = input;
            if (subscribed != null)
            {
                subscribed.OnWorkStarted += HandleWorkStarted;
                subscribed.OnWorkCanceled += HandleWorkCanceled;
            }
        }

        private void HandleWorkStarted()
        {
            if (!isActiveAndEnabled || !PlayerOwnership.CanControl(this)) return;
            BeginWork();
        }

        private void HandleWorkCanceled() => EndActiveWork();

        /// <summary>
        /// Asks the enabled handlers of this player from the highest WorkPriority down; equal
        /// priorities keep component order. Returns whether one took the work.
        /// </summary>
        public bool BeginWork()
        {
            EndActiveWork();
            handlers.Clear();
            foreach (var behaviour in GetComponentsInChildren<MonoBehaviour>())
            {
                if (behaviour is IInteractionHandler handler && behaviour.isActiveAndEnabled) handlers.Add(handler);
            }
            for (var i = 1; i < handlers.Count; i++)
            {
                var handler = handlers[i];
                var j = i - 1;
                for (; j >= 0 && handlers[j].Priority < handler.Priority; j--) handlers[j + 1] = handlers[j];
                handlers[j + 1] = handler;
            }
            foreach (var handler in handlers)
            {
                if (!handler.TryBeginWork(gameObject)) continue;
                active = handler;
                return true;
            }
            // A swing into the air needs no target, so it is the last resort of the work key.
            var attack = GetComponent<PlayerAttackInput>();
            if (attack != null && attack.isActiveAndEnabled && attack.TryBeginAirAttack(gameObject))
            {
                active = attack;
                return true;
            }
            return false;
        }

        private void EndActiveWork()
        {
            var handler = active;
            active = null;
            if (handler is Object unityHandler && unityHandler == null) return;
            handler?.EndWork(gameObject);
        }

        /// <summary>
        /// While a gather started by this input is running, the worked node stays the focus so
        /// turning slightly does not drop it.
        /// </summary>
        public bool TryGetHeldFocus(out IInteractable target)
        {
            target = null;
            if (active is ResourceGatherer { IsGathering: true } gatherer && gatherer.Target != null)
                target = gatherer.Target.GetComponent<ResourceNodeInteraction>();
            return target != null;
        }
    }
}
