/*
 * Builds, once and only in demo builds, a world-space canvas speech bubble above the character.
 * Each LateUpdate then shows it, turned to face the main camera, while the local player stands
 * within 4 m, and hides it otherwise or when the component is disabled.
 */
using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;
using static TMPro.TextAlignmentOptions;

namespace CallaDex.UI
{
    /// <summary>Shows a demo-only greeting bubble above the costume character.</summary>
    [DisallowMultipleComponent]
    public sealed class DemoCostumeSpeechBubble : MonoBehaviour
    {
        private RectTransform paper;

        public void Build()
        {
            // Build can be called repeatedly, because an existing bubble stops it.
            if (!DemoBuild.Enabled || paper != null) return;
            // Head height starts 1.9 above the pivot and rises to the top of the tallest child
            // renderer, and the bubble then sits 0.45 higher.
            float headY = transform.position.y + 1.9f;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
                headY = Mathf.Max(headY, renderer.bounds.max.y);
            paper = JourneyUi.Rect(transform, "Demo costume speech bubble");
            paper.sizeDelta = new Vector2(600, 164);
            paper.position = new Vector3(transform.position.x, headY + .45f, transform.position.z);
            Vector3 parent = transform.lossyScale;
            // Dividing by the parent's world scale cancels it, so the bubble keeps a fixed world
            // size of 600 × 0.0034 ≈ 2.04 by 164 × 0.0034 ≈ 0.56 units however the character is
            // scaled.
            paper.localScale = new Vector3(.0034f / parent.x, .0034f / parent.y, .0034f / parent.z);
            paper.gameObject.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            // A 32-unit square anchored at bottom centre, rotated 45° and pushed 6 down, shows as
            // a point under the paper.
            RectTransform tail = JourneyUi.Rect(paper, "Paper tail", new Vector2(.5f, 0), new Vector2(.5f, 0));
            tail.sizeDelta = new Vector2(32, 32);
            tail.anchoredPosition = new Vector2(0, -6);
            tail.localRotation = Quaternion.Euler(0, 0, 45);
            JourneyTheme.Paper(tail, false);
            JourneyTheme.Paper(JourneyUi.Rect(paper, "Paper", Vector2.zero, Vector2.one), false);
            TMPro.TMP_Text text = JourneyUi.Label(paper, "Greeting", "옷 갈아입히는 건 정식 출시 때부터야!\n기대해 줘~", 30,
                                                  Vector2.zero, Vector2.one, Center);
            JourneyLayout.Inset(text.rectTransform, 28, 20);
            JourneyTypography.Apply(text, 30);
            text.color = JourneyTheme.Ink;
            // The bubble starts hidden and only Refresh reveals it.
            paper.gameObject.SetActive(false);
        }

        /// <summary>
        /// 로컬 플레이어가 4m 안에 있거나 forceVisible 이면 말풍선을 카메라 쪽으로 돌려 보인다.
        /// </summary>
        public void Refresh(Transform localPlayer, Camera camera, bool forceVisible = false)
        {
            if (paper == null) return;
            // Comparing squared distance with 16 checks a 4 m radius without a square root; an
            // offset of (3, 0, 3) gives 18 and hides the bubble.
            bool visible = DemoBuild.Enabled && camera != null && (forceVisible
                || (localPlayer != null && (localPlayer.position - transform.position).sqrMagnitude <= 16));
            paper.gameObject.SetActive(visible);
            if (!visible) return;
            paper.GetComponent<Canvas>().worldCamera = camera;
            // Copying the camera rotation keeps the text parallel to the view plane.
            paper.rotation = camera.transform.rotation;
        }

        private void LateUpdate() => Refresh(LocalPlayer.Find(), Camera.main);
        private void OnDisable() { if (paper != null) paper.gameObject.SetActive(false); }
    }
}
