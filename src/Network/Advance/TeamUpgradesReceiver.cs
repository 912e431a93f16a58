using UnityEngine;

namespace CallaDex.Network.Advance
{
    // Binds TeamUpgradesHub to whichever transport is live, including none at
    // all. Tracking AdvanceLink.Current here means the hub can never hold
    // traffic from a dead transport while a new one is already running.
    public sealed class TeamUpgradesReceiver : MonoBehaviour
    {
        /// <summary>
        /// Installs without a single-instance guard; Bind ignores repeated calls with the same
        /// link.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            var go = new GameObject(nameof(TeamUpgradesReceiver));
            DontDestroyOnLoad(go);
            go.AddComponent<TeamUpgradesReceiver>();
        }

        private void Update()
        {
            // Polled every frame so the hub follows link changes, including to null.
            TeamUpgradesHub.Bind(AdvanceLink.Current);
        }

        private void OnDestroy()
        {
            // Unbinding on destroy clears the hub and detaches its handlers.
            TeamUpgradesHub.Bind(null);
        }
    }
}
