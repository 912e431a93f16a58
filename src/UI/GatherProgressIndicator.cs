/*
 * Picks the gatherer to watch, either the assigned one or the local player's, and each frame turns
 * its state into a progress amount for a ring or a filled image. Views come from the inspector or
 * from BindViews and BindRingViews. OnEnable may replace a filled image with a ring placed on the
 * crosshair. ShowProgress decides which surface is on and zeroes the amount when a surface first
 * appears.
 */
using CallaDex.Player;
using CallaDex.Resource;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// 채집하는 동안 진행률을 보인다.
    /// 채집을 멈춘 대상에 진행이 남아 있으면 그 진행률을 계속 보이고,
    /// 대상이 고갈되거나 진행이 사라지면 숨긴다.
    /// </summary>
    public class GatherProgressIndicator : MonoBehaviour
    {
        [Tooltip("채집 상태를 읽을 대상. 비우면 내 플레이어에서 찾는다.")]
        [SerializeField]
        ResourceGatherer gatherer;

        [Tooltip("캐는 동안에만 켤 묶음. 게이지를 여기 담는다.")]
        [SerializeField]
        GameObject progressRoot;

        [Tooltip("진행률을 그릴 Image. Image Type 이 Filled 여야 한다.")]
        [SerializeField]
        Image fill;

        [Tooltip("이전 씬의 안내 문구 참조. 채집은 원형 게이지만 표시하므로 항상 숨긴다.")]
        [SerializeField]
        TMP_Text label;

        [SerializeField]
        StaminaRingGraphic progressRing;

        /// <summary>
        /// The gatherer actually read each frame, either copied from the assigned field or looked
        /// up on the local player.
        /// </summary>
        ResourceGatherer bound;
        ResourceNode lastNode;
        float nextResolve;

        /// <summary>HUD 캔버스를 만들 때 채집 표시 요소를 주입한다</summary>
        public void BindViews(GameObject root, Image progressFill, TMP_Text progressLabel)
        {
            progressRoot = root;
            fill = progressFill;
            label = progressLabel;
            ShowProgress(false);
        }

        public void BindRingViews(GameObject root, StaminaRingGraphic ring, TMP_Text progressLabel = null)
        {
            progressRing = ring;
            BindViews(root, null, progressLabel);
        }

        void OnEnable()
        {
            // Switches the filled-image setup to a ring only when no ring is bound and
            // progressRoot has no Canvas of its own. The fill and the root's Image are then
            // disabled so only the ring shows.
            if (progressRing == null && fill != null && progressRoot != null)
            {
                var canvas = GetComponentInParent<Canvas>();
                if (canvas != null && progressRoot.GetComponent<Canvas>() == null)
                {
                    var crosshair = canvas.GetComponentInChildren<Crosshair>(true);
                    // The ring goes at the centre of the crosshair if one exists under the canvas,
                    // and otherwise at the centre of the canvas.
                    var holder = JourneyUi.Rect(crosshair != null ? crosshair.transform : canvas.transform,
                        "GatherRing", Vector2.one * .5f, Vector2.one * .5f, default, default);
                    holder.sizeDelta = new Vector2(64f, 64f);
                    progressRing = holder.gameObject.AddComponent<StaminaRingGraphic>();
                    progressRing.raycastTarget = false;
                    fill.enabled = false;
                    if (progressRoot.TryGetComponent<Image>(out var surface)) surface.enabled = false;
                }
            }
            ShowProgress(false);
        }

        void OnDisable()
        {
            ShowProgress(false);
        }

        void Update()
        {
            // Without an assigned gatherer, the lookup runs whenever none is bound. Otherwise it
            // repeats every 0.5 s of unscaled time, so a newly spawned local player is picked up.
            if (gatherer != null) bound = gatherer;
            else if (bound == null || Time.unscaledTime >= nextResolve)
            {
                nextResolve = Time.unscaledTime + 0.5f;
                var player = LocalPlayer.Find();
                bound = player != null ? player.GetComponentInChildren<ResourceGatherer>() : null;
            }

            bool gathering = bound != null && bound.isActiveAndEnabled && bound.IsGathering;
            // A node is kept after gathering stops only while its progress is above .001 and it is
            // active and not depleted.
            if (gathering) lastNode = bound.Target;
            else if (!HasPartialProgress(lastNode)) lastNode = null;

            bool showProgress = gathering || lastNode != null;
            ShowProgress(showProgress);
            if (!showProgress) return;

            // The gatherer's or the node's progress is clamped to 0..1 because it is written
            // straight into fill amounts.
            float progress = Mathf.Clamp01(gathering ? bound.Progress : lastNode.GatherProgress);
            if (fill != null) fill.fillAmount = progress;
            if (progressRing != null) progressRing.SetAmount(progress);
        }

        static bool HasPartialProgress(ResourceNode node) =>
            node != null && node.isActiveAndEnabled && !node.IsDepleted && node.GatherProgress > .001f;

        void ShowProgress(bool visible)
        {
            if (label != null) label.enabled = false;
            // fillShowing is true only when a surface is about to turn on from off, so the new
            // display starts from zero instead of a stale amount.
            bool fillShowing = visible && (progressRing != null
                ? !progressRing.enabled : progressRoot != null && !progressRoot.activeSelf);
            // progressRoot is shown only when no ring is bound; with a ring, only the ring is
            // toggled.
            bool rootVisible = visible && progressRing == null;
            if (progressRoot != null && progressRoot.activeSelf != rootVisible) progressRoot.SetActive(rootVisible);
            if (progressRing != null)
            {
                progressRing.enabled = visible;
                if (!visible || fillShowing) progressRing.SetAmount(0f);
            }
            if (fillShowing && fill != null) fill.fillAmount = 0f;
        }
    }
}
