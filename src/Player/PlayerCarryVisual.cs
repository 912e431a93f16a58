/*
 * Shows a PlayerCarry's held resource as stacks of models: one HeldResourceStack per configured
 * visual, each showing the held amount when its type matches the held type and zero otherwise.
 * While enabled it listens to OnCarryChanged, redraws on every change and re-raises the type and
 * amount through OnVisualChanged. When FirstPersonHands in a parent is visible, stacks are scaled
 * down and realigned above the hand each frame. Stacks are disposed on disable or destroy and
 * rebuilt on the next refresh.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Items;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// Its LateUpdate runs after scripts with a lower execution order.
    /// </summary>
    [DefaultExecutionOrder(120)]
    public class PlayerCarryVisual : MonoBehaviour
    {
        [Tooltip("비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private PlayerCarry carry;
        [Tooltip("자원별 기본 표시물.")]
        [SerializeField] private ResourceVisual[] visuals;
        [Tooltip("수량에 맞춰 모은 묶음 전체를 1인칭 손에 맞게 줄이는 비율.")]
        [SerializeField, Range(0.3f, 1f)] private float firstPersonStackScale = 0.7f;

        private readonly List<HeldResourceStack> stacks = new List<HeldResourceStack>();
        private PlayerCarry boundCarry;
        private FirstPersonHands firstPersonHands;
        /// <summary>
        /// The mode last applied, so LateUpdate applies the third-person layout once when leaving
        /// first person.
        /// </summary>
        private bool firstPersonLayout;

        public event Action<ResourceType?, int> OnVisualChanged;

        private PlayerCarry Carry => carry != null ? carry : carry = GetComponent<PlayerCarry>();

        private void OnEnable()
        {
            firstPersonHands = GetComponentInParent<FirstPersonHands>();
            boundCarry = Carry;
            if (boundCarry == null)
            {
                Debug.LogWarning($"{nameof(PlayerCarryVisual)}: PlayerCarry를 찾지 못해 표시할 수 없다.", this);
                return;
            }
            boundCarry.OnCarryChanged += HandleCarryChanged;
            Refresh();
        }

        private void OnDisable()
        {
            if (boundCarry != null)
            {
                boundCarry.OnCarryChanged -= HandleCarryChanged;
                boundCarry = null;
            }
            // Stacks are disposed here and rebuilt by EnsureStacks on the next refresh after
            // re-enabling.
            ReleaseStacks();
        }

        private void OnDestroy()
        {
            ReleaseStacks();
        }

        private void ReleaseStacks()
        {
            foreach (HeldResourceStack stack in stacks)
                stack.Dispose();
            stacks.Clear();
            firstPersonLayout = false;
        }

        private void HandleCarryChanged(PlayerCarry changed)
        {
            Refresh();
        }

        public void RefreshMineralModels()
        {
            EnsureStacks();
            PlayerCarry cs = Carry;
            ResourceType? type = cs != null ? cs.HeldResourceType : null;
            int amount = cs != null ? cs.HeldAmount : 0;
            foreach (HeldResourceStack stack in stacks)
            {
                stack.RefreshModel();
                // Only the stack whose type matches the held type shows the amount; e.g. holding 2
                // of one type shows 2 on that stack and 0 on the others, and an empty hand shows 0
                // everywhere.
                stack.Show(type == stack.Type ? amount : 0);
            }
            ApplyLayout(firstPersonHands != null && firstPersonHands.IsVisible);
        }

        // 정의나 표시물 슬롯이 빈 항목은 건너뛴다.
        private void EnsureStacks()
        {
            // Stacks are built once; while the list is non-empty nothing is rebuilt.
            if (stacks.Count > 0 || visuals == null)
                return;
            foreach (ResourceVisual visual in visuals)
            {
                if (visual.Definition == null)
                    continue;
                if (visual.StackSlots == null || visual.StackSlots.Length == 0)
                    continue;
                HeldResourceStack stack = new HeldResourceStack(visual.Definition,
                    visual.StackSlots);
                // A stack that reports itself invalid is dropped.
                if (stack.IsValid)
                    stacks.Add(stack);
            }
        }

        // 1인칭에서는 묶음을 매 프레임 손 위에 다시 맞춘다.
        private void LateUpdate()
        {
            if (!SimulationTime.Advancing)
                return;
            bool firstPerson = firstPersonHands != null && firstPersonHands.IsVisible;
            // In first person the layout is applied every frame; in third person only on the frame
            // of the switch, to restore scale 1.
            if (firstPersonLayout != firstPerson || firstPerson)
                ApplyLayout(firstPerson);
        }

        public void Refresh()
        {
            RefreshMineralModels();
            PlayerCarry cs = Carry;
            OnVisualChanged?.Invoke(cs != null ? cs.HeldResourceType : null,
                cs != null ? cs.HeldAmount : 0);
        }

        private void ApplyLayout(bool firstPerson)
        {
            float presentation = firstPersonHands != null ? firstPersonHands.PresentationScale : 1f;
            // E.g. a stack scale of 0.7 and a presentation scale of 1.2 give 0.84 in first person;
            // third person always uses 1.
            float viewScale = firstPerson ? firstPersonStackScale * presentation : 1f;
            foreach (HeldResourceStack stack in stacks)
            {
                stack.ApplyViewScale(viewScale);
                if (firstPerson)
                    stack.AlignAboveHand(firstPersonHands);
            }
            firstPersonLayout = firstPerson;
        }

        [Serializable]
        private struct ResourceVisual
        {
            [Tooltip("표시할 자원 정의.")]
            public ItemDefinition Definition;
            [Tooltip("기본 표시물. 부족한 개수는 런타임에 표시물만 추가한다.")]
            public GameObject[] StackSlots;
        }
    }
}
