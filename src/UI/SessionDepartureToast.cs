/*
 * Shows one top-of-screen notice that survives scene loads and follows the scene flow. Loading
 * maintenance arms it. A transition toward a stage, endless, challenge or result scene then shows
 * a departure message, and arriving there shows a confirmation and disarms it. A failed load
 * during that departure shows a failure notice instead. The singleton subscribes to the current
 * GameManager's SceneFlowManager events and rebinds whenever that manager changes, while Unity's
 * sceneLoaded stands in only when no flow manager is bound.
 */
using CallaDex.Core;
using CallaDex.Network.Advance;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CallaDex.UI
{
    // Online stage departure is a player-global defense transition rather than a
    // scene-local intro. Keep one notice alive across loading and the arriving
    // scene's first frames so every client sees the same successful handoff.
    public sealed class SessionDepartureToast : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy; Ensure creates the object only when this is
        /// null.
        /// </summary>
        static SessionDepartureToast instance;
        SceneFlowManager flow;
        TMP_Text label;
        RectTransform crown;
        GameObject panel;
        float hideAt;
        /// <summary>
        /// True from reaching maintenance (or Arm) until arrival at a destination or Clear; every
        /// transition handler except the maintenance arrival ignores events while it is false.
        /// </summary>
        bool armed;
        /// <summary>
        /// Set when a departure transition starts, so only a load failure during that departure
        /// shows the failure notice.
        /// </summary>
        bool departing;

        public static SessionDepartureToast Ensure()
        {
            // AddComponent runs Awake immediately, so instance is assigned and the UI built before
            // BindFlow runs.
            if (instance == null)
                instance = new GameObject("SessionDepartureToast", typeof(RectTransform)).AddComponent<SessionDepartureToast>();
            instance.BindFlow();
            return instance;
        }

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            Canvas canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A high sorting order keeps the notice above overlay canvases with lower orders.
            canvas.sortingOrder = 32760;
            InGameHudView.ConfigureScale(gameObject.AddComponent<CanvasScaler>());
            RectTransform root = MaintenanceDepartureView.MakeRect("Notice", transform, new Vector2(0.5f, 1f),
                new Vector2(0f, -24f), new Vector2(800, 56));
            panel = root.gameObject;
            MaintenancePaperStyle.Banner(root);
            crown = MaintenanceDepartureView.MakeRect("Crown", root, new Vector2(0.5f, 0.5f), Vector2.zero,
                new Vector2(22, 22));
            Graphic icon = crown.gameObject.AddComponent<NotebookCrownGraphic>();
            icon.color = new Color32(187, 139, 47, 255);
            icon.raycastTarget = false;
            label = MaintenanceDepartureView.MakeLabel("Text", root, new Vector2(0.5f, 0.5f),
                new Vector2(16f, 0f), new Vector2(712f, 44f), 24f);
            JourneyTypography.SingleLine(label, 24f, FontWeight.Bold, true);
            label.alignment = TextAlignmentOptions.Center;
            label.color = JourneyTheme.Ink;
            panel.SetActive(false);
            // Paired with the unsubscribe in OnDestroy, since the object lives across scenes.
            SceneManager.sceneLoaded += HandleUnitySceneLoaded;
        }

        public void Arm()
        {
            armed = true;
            departing = false;
            BindFlow();
        }

        public void Show(string message, float seconds = 3f)
        {
            if (string.IsNullOrEmpty(message)) return;
            label.text = message;
            panel.SetActive(true);
            // Unscaled time keeps the countdown running while the game is paused or slowed.
            hideAt = Time.unscaledTime + seconds;
            // Keep the proof mark centered as a unit instead of beside a side that
            // can shrink on compact phone widths.
            crown.anchoredPosition = new Vector2(-Mathf.Min(label.GetPreferredValues(message).x, 712f) * 0.5f - 8f, 0f);
        }

        void Update()
        {
            // Polled every frame because GameManager or its SceneFlow may be replaced after a
            // load.
            BindFlow();
            if (panel.activeSelf && Time.unscaledTime >= hideAt)
                panel.SetActive(false);
        }

        void BindFlow()
        {
            SceneFlowManager next = GameManager.Instance != null ? GameManager.Instance.SceneFlow : null;
            // Same manager as before: returning here avoids subscribing the handlers twice.
            if (flow == next) return;
            UnbindFlow();
            flow = next;
            if (flow == null) return;
            flow.OnSceneTransitionStarted += HandleStarted;
            flow.OnSceneLoaded += HandleLoaded;
            flow.OnSceneLoadFailed += HandleFailed;
        }

        void UnbindFlow()
        {
            if (flow == null) return;
            flow.OnSceneTransitionStarted -= HandleStarted;
            flow.OnSceneLoaded -= HandleLoaded;
            flow.OnSceneLoadFailed -= HandleFailed;
            flow = null;
        }

        static bool IsDepartureDestination(SceneId scene)
            => scene == SceneId.Gameplay || scene == SceneId.SupplyRoute
            || scene == SceneId.Stage2 || scene == SceneId.Stage3
            || scene == SceneId.Stage4 || scene == SceneId.SpringChapter2
            || scene == SceneId.LegacySummer || scene == SceneId.WinterWolf || scene == SceneId.Demo
            || scene == SceneId.Result || scene == SceneId.Endless || scene == SceneId.Challenge;

        void HandleStarted(SceneId scene)
        {
            if (!armed) return;
            // A result screen reached from endless mode is not a maintenance handoff, so the
            // notice is dropped and disarmed.
            if (scene == SceneId.Result && AdvanceLink.Session.Journey.IsEndless)
            {
                Clear();
                return;
            }
            if (IsDepartureDestination(scene))
            {
                departing = true;
                // The departure message stays up for 6 seconds to cover loading; the arrival
                // message in HandleLoaded replaces it and restarts the timer.
                Show(scene == SceneId.Result
                    ? "정비를 마쳤습니다. 결과 화면으로 이동합니다."
                    : "전원 출발! 다음 스테이지로 이동합니다.",
                    6f);
                return;
            }
            // Staying in maintenance is not a departure.
            if (scene != SceneId.Maintenance) Clear();
        }

        void HandleLoaded(SceneId scene)
        {
            if (scene == SceneId.Result && AdvanceLink.Session.Journey.IsEndless)
            {
                Clear();
                return;
            }
            if (scene == SceneId.Maintenance)
            {
                // Arriving in maintenance arms the notice even if it was never armed, starting a
                // new departure cycle.
                Arm();
                return;
            }
            if (!armed) return;
            if (IsDepartureDestination(scene))
            {
                Show(scene == SceneId.Result ? "정비를 마치고 행차를 완료했습니다." : "정비 완료! 다음 스테이지에 도착했습니다.", 3f);
                // Disarming after arrival means later loads do nothing until maintenance is
                // reached again.
                armed = false;
                departing = false;
            }
            else Clear();
        }

        void HandleFailed(SceneId scene, string reason)
        {
            // Armed is left true after a failure, so a retried departure from the same maintenance
            // still gets announced.
            if (!armed || !departing) return;
            departing = false;
            Show("출발하지 못했습니다. 연결과 집결 상태를 다시 확인해 주세요.", 5f);
        }

        void HandleUnitySceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Used only while no SceneFlowManager is bound, and only for scene names that parse to
            // a SceneId.
            if (flow == null && SceneFlowManager.TryParseSceneId(scene.name, out SceneId id))
                HandleLoaded(id);
        }

        void Clear()
        {
            armed = false;
            departing = false;
            panel.SetActive(false);
        }

        void OnDestroy()
        {
            UnbindFlow();
            SceneManager.sceneLoaded -= HandleUnitySceneLoaded;
            // Clears the static only if it still points here, so a newer instance is not lost.
            if (instance == this) instance = null;
        }
    }
}
