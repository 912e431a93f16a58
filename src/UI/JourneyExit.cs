/*
 * Leaves the current room, then either loads the main menu scene or quits the application.
 */
using CallaDex.Core;
using CallaDex.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    internal static class JourneyExit
    {
        public static bool ReturnToStartScreen()
        {
            var flow = GameManager.Instance != null ? GameManager.Instance.SceneFlow : Object.FindAnyObjectByType<SceneFlowManager>();
            // Returns false without leaving the room when there is no scene flow or a transition
            // is already running, so the caller can try again.
            if (flow == null || flow.IsTransitioning) return false;
            RoomSession.Current.Leave(RoomLeaveReason.ToMenu);
            GameManager.Instance?.RequestState(GameStateType.MainMenu);
            return flow.LoadScene(SceneId.MainMenu, true);
        }

        public static void Quit()
        {
            RoomSession.Current.Leave(RoomLeaveReason.AppQuit);
            Application.Quit();
        }
    }
}
