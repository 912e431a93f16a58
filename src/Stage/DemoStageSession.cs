/*
 * Lets the demo scene be opened directly. With no GameManager present, it records static launch
 * settings, deactivates the scene's other roots and loads the Bootstrap scene from Start. After
 * the scene change, code can still read IsDemoLaunch, ServerUrl and CompletionScreenPrefab.
 * DataVersion derives a version from every static data file plus the demo layout.
 */
using CallaDex.Core;
using CallaDex.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    // Carries a demo-stage launch across Bootstrap's required static load.
    [DefaultExecutionOrder(-31000)]
    public sealed class DemoStageSession : MonoBehaviour
    {
        public const string DefaultServerUrl = "ws://203.0.113.21:8082/ws";
        public static bool IsDemoLaunch { get; private set; }
        public static string ServerUrl { get; private set; }
        public static GameObject CompletionScreenPrefab { get; private set; }
        [SerializeField] private string dedicatedServerUrl = DefaultServerUrl;
        [SerializeField] private GameObject completionScreenPrefab;
        private bool bootstrapRequired;

        /// <summary>
        /// Runs before the first scene loads, so the statics start cleared in each play session,
        /// even if values from an earlier one persist in memory.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void ResetLaunch()
        {
            IsDemoLaunch = false;
            ServerUrl = null;
            CompletionScreenPrefab = null;
        }

        private void Awake()
        {
            // With a GameManager already present this object does nothing, and the statics keep
            // whatever they held.
            if (GameManager.Instance != null)
                return;
            IsDemoLaunch = true;
            SettingsMenu.RefreshListenerVolume();
            ServerUrl = dedicatedServerUrl;
            CompletionScreenPrefab = completionScreenPrefab;
            bootstrapRequired = true;
            // All other roots are switched off so their components stay idle until Bootstrap
            // replaces the scene; this object stays active so its Start still runs.
            foreach (var root in gameObject.scene.GetRootGameObjects())
                if (root != gameObject)
                    root.SetActive(false);
        }

        private void Start()
        {
            // Loads only when Awake recorded a launch; LoadScene in single mode replaces the demo
            // scene.
            if (bootstrapRequired)
                SceneManager.LoadScene(nameof(SceneId.Bootstrap));
        }

        public static string DataVersion
        {
            get
            {
                // Every catalog file is read in catalog order, then the demo layout is appended,
                // and all feed ComputeVersion. Each resource must exist, since its bytes are read
                // without a null check.
                var files = new System.Collections.Generic.List<(string name, byte[] body)>();
                foreach (var name in StaticDataCatalog.Files)
                    files.Add((name, Resources.Load<TextAsset>(
                        StaticDataCatalog.ResourcePath(name)).bytes));
                files.Add((DemoStage.LayoutFile, Resources.Load<TextAsset>(
                    StaticDataCatalog.ResourcePath(DemoStage.LayoutFile)).bytes));
                return StaticDataCatalog.ComputeVersion(files);
            }
        }
    }
}
