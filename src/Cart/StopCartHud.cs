/*
 * Shows the stop cart's floating timer, plus a screen-space line with the current phase and a
 * short-lived rejection message. It listens to the current advance link's envelopes. A rejected
 * stop-cart result for the local player, in a context the session accepts, sets a message that
 * lasts 2.5 seconds. A run-state envelope, a run change or a non-rejected result clears that
 * message. Present is called repeatedly with the cart state. Its first call builds the floating
 * timer and the screen canvas, and later calls refresh them or hide both when the stage is not in
 * progress.
 */
using System;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.Cart
{
    /// <summary>수레 위의 한 묶음 타이머 뒤로 밀리지 않는 멈춤 수레 전용 크기 타이머</summary>
    [DisallowMultipleComponent]
    public sealed class StopCartHud : MonoBehaviour
    {
        /// <summary>
        /// Created on the first Present together with globalCanvas and the two labels, so each of
        /// them is null until then.
        /// </summary>
        private CartTimerDisplay display;
        private Canvas globalCanvas;
        private TMP_Text phaseLabel;
        private TMP_Text rejectionLabel;
        private StageManager stage;
        private IAdvanceLink link;

        /// <summary>
        /// Rejection text and its expiry time on the Time.unscaledTime clock; ClearRejection always
        /// resets both together.
        /// </summary>
        private string rejection;
        private float rejectionUntil;

        /// <summary>
        /// Returns an empty string until the first Present has built the labels.
        /// </summary>
        public string PhaseText => phaseLabel != null ? phaseLabel.text : "";
        public string RejectionText => rejection ?? "";

        private void OnEnable()
        {
            // Binds only in play mode, so the editor never subscribes to a link.
            if (Application.isPlaying) Bind(AdvanceLink.Current);
        }

        private void OnDisable()
        {
            // Unsubscribing here stops a disabled HUD from reacting to envelopes; both displays
            // stay hidden until the next Present sets them again.
            Bind(null);
            ClearRejection();
            display?.SetVisible(false);
            if (globalCanvas != null) globalCanvas.gameObject.SetActive(false);
        }

        private void Bind(IAdvanceLink next)
        {
            // Present calls Bind on every call, so an unchanged link must return here without
            // resubscribing or dropping the current message. Handlers on the old link are removed
            // before replacing it, and switching links discards any pending rejection.
            if (ReferenceEquals(link, next)) return;
            if (link != null)
            {
                link.Received -= Receive;
                link.Session.RunChanged -= ClearRejection;
            }
            link = next;
            ClearRejection();
            if (link != null)
            {
                link.Received += Receive;
                link.Session.RunChanged += ClearRejection;
            }
        }

        private void Receive(Envelope envelope)
        {
            // Clearing before the result is handled means an envelope that carries both a run
            // state and a rejection still shows the new rejection.
            if (envelope.RunState != null) ClearRejection();
            if (envelope.CartActionResult != null)
                AcceptResult(envelope.CartActionResult, link.Session, link.LocalPlayerId, Time.unscaledTime);
        }

        public bool AcceptResult(
            CartActionResult result, AdvanceSession session, ulong playerId, float now)
        {
            // Results for another cart kind, another player or a context the session rejects
            // change nothing and return false. Non-rejected results clear the message and also
            // return false, so true means a rejection message was just set.
            if (result == null || session == null || !session.Accepts(result.Context)
                || result.CartKind != (int)CartKind.Stop || result.ClientId != playerId)
                return false;
            if (result.Outcome != CartActionOutcome.Rejected)
            {
                ClearRejection();
                return false;
            }
            rejection = StopCartPresentation.Rejection(result.Reason);
            // now must be on the Time.unscaledTime clock, because Present expires the message
            // against it; a rejection at 10.0 stays shown until 12.5.
            rejectionUntil = now + 2.5f;
            return true;
        }

        public void ClearRejection()
        {
            rejection = null;
            rejectionUntil = 0f;
        }

        public void Present(FunctionalCartState state, double now, TMP_Text oldStatus)
        {
            // Rebinding here picks up a change of AdvanceLink.Current without waiting for
            // OnEnable.
            if (Application.isPlaying) Bind(AdvanceLink.Current);
            if (display == null)
            {
                display = gameObject.AddComponent<CartTimerDisplay>();
                display.Initialize(new Vector3(0f, 2.65f, 0f), oldStatus?.font);
                BuildGlobal(oldStatus?.font);
            }
            // The caller's old status label is switched off on every call so that only the new
            // timer shows.
            if (oldStatus != null) oldStatus.enabled = false;
            if (Application.isPlaying && stage == null) stage = FindAnyObjectByType<StageManager>();
            // Without a StageManager the HUD is always shown; with one, it is shown only while the
            // stage is InProgress.
            bool visible = stage == null || stage.CurrentState == StageStateType.InProgress;
            display.SetVisible(visible);
            globalCanvas.gameObject.SetActive(visible);
            if (!visible)
            {
                ClearRejection();
                phaseLabel.text = "";
                rejectionLabel.text = "";
                return;
            }
            // After a clear rejectionUntil is 0, so this check also passes harmlessly when no
            // message is pending.
            if (Time.unscaledTime >= rejectionUntil) ClearRejection();
            var recharging = StopCartPresentation.Recharging(state, now);
            display.Present(
                StopCartPresentation.Count(state), StopCartPresentation.Detail(state, now),
                StopCartVisual.RechargeProgress(state, now), recharging,
                state.Upgraded ? CartTimerDisplay.Gold : CartTimerDisplay.Cream);
            phaseLabel.text = StopCartPresentation.PhaseText(state, now);
            phaseLabel.color = StopCartVisual.PhaseAt(state, now) == StopCartVisual.Phase.Stopped
                ? CartTimerDisplay.Danger : CartTimerDisplay.Gold;
            rejectionLabel.text = RejectionText;
            FaceCamera(Camera.main);
        }

        public void FaceCamera(Camera camera)
        {
            display?.FaceCamera(camera, false);
            if (globalCanvas == null || camera == null) return;
            globalCanvas.worldCamera = camera;
            // Puts the canvas plane just beyond the camera's near clip plane, so it draws in front
            // of the world.
            globalCanvas.planeDistance = camera.nearClipPlane + 0.2f;
        }

        private void BuildGlobal(TMP_FontAsset fallback)
        {
            var rootObject = new GameObject("StopProgress", typeof(RectTransform));
            rootObject.transform.SetParent(transform, false);
            globalCanvas = rootObject.AddComponent<Canvas>();
            globalCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            globalCanvas.sortingOrder = 90;
            var scaler = rootObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1440f, 900f);
            scaler.matchWidthOrHeight = 0.5f;
            // A font asset found in Resources takes precedence; otherwise the old status label's
            // font is used, which may be null.
            var font = Resources.Load<TMP_FontAsset>("JourneyKoreanMedium") ?? fallback;
            phaseLabel = Label("Phase", rootObject.transform, font, 25f, -160f);
            rejectionLabel = Label("Rejection", rootObject.transform, font, 20f, -194f);
        }

        private static TMP_Text Label(string name, Transform parent, TMP_FontAsset font,
            float size, float y)
        {
            var rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            // Labels hang from the top centre, so the negative y values measure down from the top
            // in 1440x900 reference units; raycastTarget is off so the labels never catch clicks.
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 1f);
            rect.sizeDelta = new Vector2(600f, 34f);
            rect.anchoredPosition = new Vector2(0f, y);
            var label = rect.gameObject.AddComponent<TextMeshProUGUI>();
            label.font = font;
            label.fontSize = size;
            label.alignment = TextAlignmentOptions.Center;
            label.raycastTarget = false;
            label.textWrappingMode = TextWrappingModes.NoWrap;
            label.color = CartTimerDisplay.Cream;
            label.outlineColor = new Color32(12, 21, 18, 230);
            label.outlineWidth = 0.18f;
            return label;
        }
    }
}
