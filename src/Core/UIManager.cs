using System.Collections;
using CallaDex.Stage;
using CallaDex.UI;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>
    /// The common UI service: hands the registered stage to the in-game HUD of that stage's scene,
    /// and takes it back when the stage unregisters.
    /// </summary>
    public class UIManager : MonoBehaviour, IInitializable
    {
        public IEnumerator Initialize()
        {
            yield break;
        }

        public void BindStageContext(StageContext context)
        {
            foreach (InGameHudView hud in FindObjectsByType<InGameHudView>(FindObjectsSortMode.None))
                if (hud.gameObject.scene == context.gameObject.scene) hud.Bind(context);
        }

        public void UnbindStageContext(StageContext context)
        {
            if (context == null) return;
            foreach (InGameHudView hud in FindObjectsByType<InGameHudView>(FindObjectsSortMode.None))
                if (hud.gameObject.scene == context.gameObject.scene) hud.Bind(null);
        }
    }
}
