// Stand-in for the Input System's interactions namespace: the interaction names a binding or action lists (hold, press, tap); InputAction applies them.
namespace UnityEngine.InputSystem.Interactions
{
    public enum PressBehavior { PressOnly = 0, ReleaseOnly = 1, PressAndRelease = 2 }
}
