/*
 * Adds a friendly-fire checkbox to a room panel and keeps it in step with the current room
 * session. Attach reuses an existing view or creates one, and Build assembles the label, the
 * border and the check mark. LateUpdate calls Refresh every frame, so visibility, the checked
 * state and interactability follow the session. A click reaches Request, which forwards a change
 * only when the checkbox may be changed and the value differs.
 */
using CallaDex.Core;
using CallaDex.Network;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    public sealed class FriendlyFireOptionView : MonoBehaviour
    {
        Toggle toggle;
        GameObject surface;

        public static FriendlyFireOptionView Attach(Transform parent)
        {
            // The search includes inactive children, so a hidden view is reused rather than
            // duplicated.
            var existing = parent.GetComponentInChildren<FriendlyFireOptionView>(true);
            if (existing != null) return existing;
            // The box is anchored to a single point near the right edge, with its pivot at the
            // top-right, so the 252×48 box hangs left and down from that point.
            var root = JourneyUi.Rect(parent, "Friendly fire", new Vector2(.985f, .695f), new Vector2(.985f, .695f), default, default);
            root.pivot = Vector2.one;
            root.sizeDelta = new Vector2(252, 48);
            var leave = parent.Find("Leave confirmation");
            // Taking the leave-confirmation child's sibling index places this view just before it,
            // so that child draws on top.
            if (leave != null) root.SetSiblingIndex(leave.GetSiblingIndex());
            var view = root.gameObject.AddComponent<FriendlyFireOptionView>();
            view.Build();
            return view;
        }

        void LateUpdate()
        {
            Refresh(RoomSession.Current);
        }

        public void Refresh(IRoomSession session)
        {
            // Refresh can be called from outside, so it builds on demand to ensure the toggle and
            // surface exist.
            if (toggle == null) Build();
            bool available = session != null && session.IsActive && session.IsRosterReady;
            surface.SetActive(available);
            if (!available)
            {
                toggle.interactable = false;
                return;
            }
            // SetIsOnWithoutNotify shows the session's value without firing Request again.
            toggle.SetIsOnWithoutNotify(session.FriendlyFire);
            toggle.interactable = session.Phase == RoomPhase.WaitingRoom
                && !session.GameStarted && session.CanChangeFriendlyFire && !InputManager.GameplayBlocked;
        }

        public void Request(bool requested)
        {
            var session = RoomSession.Current;
            // Refreshing first resets the checkbox to the session's value and recomputes
            // interactability. With a null session the toggle is not interactable, so the check
            // returns before the session is read.
            Refresh(session);
            if (!toggle.interactable || requested == session.FriendlyFire) return;
            session.RequestFriendlyFire(requested);
            // Reapplies whatever value the session now reports.
            Refresh(session);
        }

        void Build()
        {
            if (toggle != null) return;
            var box = JourneyUi.Rect(transform, "Checkbox", Vector2.zero, Vector2.one, default, default);
            surface = box.gameObject;
            toggle = box.gameObject.AddComponent<Toggle>();
            // A clear surface fills the whole row as the click target, while the check graphic
            // inside the border shows the state.
            toggle.targetGraphic = JourneyUi.Surface(box, Color.clear);
            var label = JourneyUi.Label(box, "Title", "아군 공격", 24f, Vector2.zero, new Vector2(.76f, 1f), TextAlignmentOptions.MidlineRight);
            JourneyTypography.SingleLine(label, 24f, FontWeight.Medium, false);
            label.color = Color.white;
            var text = label.gameObject.AddComponent<Shadow>();
            text.effectColor = new Color(0f, 0f, 0f, .6f);
            text.effectDistance = new Vector2(1f, -1f);

            var border = JourneyUi.Rect(box, "Border", new Vector2(1f, .5f), new Vector2(1f, .5f), default, default);
            border.pivot = new Vector2(1f, .5f);
            border.anchoredPosition = new Vector2(-8f, 0f);
            border.sizeDelta = new Vector2(28f, 28f);
            Edge(border, "Top", new Vector2(0, 1), Vector2.one, new Vector2(0, -2), Vector2.zero);
            Edge(border, "Bottom", Vector2.zero, new Vector2(1, 0), Vector2.zero, new Vector2(0, 2));
            Edge(border, "Left", Vector2.zero, new Vector2(0, 1), Vector2.zero, new Vector2(2, 0));
            Edge(border, "Right", new Vector2(1, 0), Vector2.one, new Vector2(-2, 0), Vector2.zero);
            // Insets of 7 on every side leave a 14×14 check inside the 28×28 border.
            var check = JourneyUi.Rect(border, "Check", Vector2.zero, Vector2.one, Vector2.one * 7f, Vector2.one * -7f);
            toggle.graphic = JourneyUi.Surface(check, Color.white);
            toggle.toggleTransition = Toggle.ToggleTransition.None;
            toggle.onValueChanged.AddListener(Request);
        }

        /// <summary>
        /// Builds one 2-unit side of the border. It ignores raycasts, so clicks pass to the
        /// toggle's surface.
        /// </summary>
        static void Edge(Transform parent, string name, Vector2 min, Vector2 max, Vector2 offsetMin, Vector2 offsetMax)
        {
            var image = JourneyUi.Surface(JourneyUi.Rect(parent, name, min, max, offsetMin, offsetMax), Color.white);
            image.raycastTarget = false;
        }
    }
}
