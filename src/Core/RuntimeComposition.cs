/*
 * Validates and starts the persistent runtime root created from an inactive prefab, then exposes
 * its GameManager and launch settings. Activate checks QA settings, required references, and the
 * absence of any other runtime. On any failure it records Error and destroys the instance; on
 * success it becomes the single Active instance. For QA launches it also stores a fingerprint of
 * the content policy and wait timeouts.
 */
using System.Collections.Generic;
using CallaDex.QA.Contracts;
using CallaDex.QA.Runtime;
using CallaDex.UI;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>Prefab Variant로 잠긴 공통 정책과 GameManager/NGO/UI 참조를 노출한다.</summary>
    public sealed class RuntimeComposition : MonoBehaviour
    {
        /// <summary>
        /// The prefab asset path, kept as a constant for lookups by path.
        /// </summary>
        public const string PrefabPath = "Assets/Prefabs/Core/PersistentRuntime.prefab";

        [SerializeField] private GameManager manager;
        /// <summary>
        /// This must point at this same GameObject. Activate refuses to start otherwise.
        /// </summary>
        [SerializeField] private GameObject netcodeRoot;
        [SerializeField] private DeveloperLaunchSettings settings;
        private string configurationFingerprint;
        /// <summary>
        /// Set only by a successful Activate, and cleared only when that same instance is
        /// destroyed.
        /// </summary>
        public static RuntimeComposition Active { get; private set; }
        public GameManager Manager => manager;
        public DeveloperLaunchSettings Settings => settings;
        public string ConfigurationError { get; private set; }
        /// <summary>
        /// SHA-256 of the QA launch configuration (content policy and wait policies), set when a QA
        /// runtime activates; null in a normal launch.
        /// </summary>
        public string ConfigurationFingerprint => configurationFingerprint;
        public bool Started { get; private set; }
        public string Error { get; private set; }

        public bool Activate()
        {
            // A second copy destroys itself without setting Error, leaving the existing Active
            // instance in place.
            if (Active != null && Active != this)
            {
                Destroy(gameObject); return false;
            }
            // Reading Current freezes the launch session if it is not frozen yet, so later checks
            // and the fingerprint use the same policy.
            var launch = RuntimeLaunch.Current;
            if (RuntimeLaunch.IsQa && settings == null)
            {
                Error = "QA 대기 정책 설정이 없습니다."; Debug.LogError(Error, this);
                Destroy(gameObject); return false;
            }
            if (RuntimeLaunch.IsQa && !settings.TryValidate(out string invalid))
            {
                Error = invalid; Debug.LogError(Error, this);
                Destroy(gameObject); return false;
            }
            // The root must carry the NetworkManager and have no parent. DontDestroyOnLoad only
            // works on root objects.
            if (manager == null || netcodeRoot != gameObject
                || GetComponent<NetworkManager>() == null
                || transform.parent != null)
            {
                Error = "공통 런타임의 매니저/네트워크 참조가 없습니다.";
                Debug.LogError(Error, this); Destroy(gameObject); return false;
            }
            // 이전 런타임 루트가 남아 있는 동안 두 GameManager 또는
            // 두 NetworkManager가 공존하지 않도록 이중 기동을 거부한다.
            if (GameManager.Instance != null || NetworkManager.Singleton != null)
            {
                Error = "다른 런타임이 이미 있습니다. Play를 종료하고 진입 씬에서 다시 시작해 주세요.";
                Debug.LogError(Error, this); Destroy(gameObject); return false;
            }
            // A normal launch leaves the fingerprint null.
            if (RuntimeLaunch.IsQa) configurationFingerprint = Fingerprint(launch.ContentPolicy, settings);
            Active = this;
            DontDestroyOnLoad(gameObject);
            // The prefab is inactive, so its components' Awake and OnEnable run only now, after
            // every check has passed.
            gameObject.SetActive(true);
            Started = true;
            return true;
        }

        private static string Fingerprint(QaContentPolicy policy, DeveloperLaunchSettings launchSettings)
        {
            // Keys are "policy" plus each wait policy's Id, mapped to its timeout. Two wait
            // policies sharing an Id would leave only the last value.
            var fields = new Dictionary<string, QaValue> { ["policy"] = QaValue.Text(policy.ToString()) };
            foreach (QaWaitPolicy wait in new[] { launchSettings.RuntimeReady, launchSettings.SessionReady, launchSettings.ReturnHome })
                fields[wait.Id] = QaValue.Number(wait.TimeoutSeconds);
            return QaValue.Map(fields).Fingerprint();
        }

        private void OnDestroy()
        {
            // Only the owning instance clears Active, so destroying a rejected duplicate leaves
            // the live runtime registered.
            if (Active != this) return;
            Active = null;
        }
    }
}
