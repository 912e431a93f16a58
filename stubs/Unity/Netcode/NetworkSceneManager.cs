// Stand-in for Netcode's NetworkSceneManager: the server loads and unloads scenes through the engine's SceneManager and every manager of its session gets the scene events.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public enum SceneEventProgressStatus
    {
        None,
        Started,
        SceneNotLoaded,
        SceneEventInProgress,
        InvalidSceneName,
        SceneFailedVerification,
        InternalNetcodeError,
        ServerOnlyAction,
        SceneManagementNotEnabled
    }

    public enum SceneEventType : byte
    {
        Load,
        Unload,
        Synchronize,
        ReSynchronize,
        LoadEventCompleted,
        UnloadEventCompleted,
        LoadComplete,
        UnloadComplete,
        SynchronizeComplete,
        /// <summary>
        /// This stub never raises the ActiveSceneChanged and ObjectSceneChanged events, whereas
        /// Netcode raises them when the active scene or an object's scene changes.
        /// </summary>
        ActiveSceneChanged,
        ObjectSceneChanged
    }

    public class SceneEvent
    {
        public AsyncOperation AsyncOperation;
        public SceneEventType SceneEventType;
        public LoadSceneMode LoadSceneMode;
        public string SceneName;
        public Scene Scene;
        public ulong ClientId;
        public List<ulong> ClientsThatCompleted;
        public List<ulong> ClientsThatTimedOut;
    }

    public class NetworkSceneManager : IDisposable
    {
        public delegate void SceneEventDelegate(SceneEvent sceneEvent);
        public delegate void OnLoadDelegateHandler(ulong clientId, string sceneName, LoadSceneMode loadSceneMode, AsyncOperation asyncOperation);
        public delegate void OnUnloadDelegateHandler(ulong clientId, string sceneName, AsyncOperation asyncOperation);
        public delegate void OnSynchronizeDelegateHandler(ulong clientId);
        public delegate void OnEventCompletedDelegateHandler(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut);
        public delegate void OnLoadCompleteDelegateHandler(ulong clientId, string sceneName, LoadSceneMode loadSceneMode);
        public delegate void OnUnloadCompleteDelegateHandler(ulong clientId, string sceneName);
        public delegate void OnSynchronizeCompleteDelegateHandler(ulong clientId);

        public event SceneEventDelegate OnSceneEvent;
        public event OnLoadDelegateHandler OnLoad;
        public event OnUnloadDelegateHandler OnUnload;
        public event OnSynchronizeDelegateHandler OnSynchronize;
        public event OnEventCompletedDelegateHandler OnLoadEventCompleted;
        public event OnEventCompletedDelegateHandler OnUnloadEventCompleted;
        public event OnLoadCompleteDelegateHandler OnLoadComplete;
        public event OnUnloadCompleteDelegateHandler OnUnloadComplete;
        public event OnSynchronizeCompleteDelegateHandler OnSynchronizeComplete;

        public delegate bool VerifySceneBeforeLoadingDelegateHandler(int sceneIndex, string sceneName, LoadSceneMode loadSceneMode);
        public delegate bool VerifySceneBeforeUnloadingDelegateHandler(Scene scene);

        public VerifySceneBeforeLoadingDelegateHandler VerifySceneBeforeLoading;
        public VerifySceneBeforeUnloadingDelegateHandler VerifySceneBeforeUnloading;

        private readonly NetworkManager manager;
        private bool eventInProgress;

        internal NetworkSceneManager(NetworkManager manager)
        {
            this.manager = manager;
        }

        public LoadSceneMode ClientSynchronizationMode { get; private set; } = LoadSceneMode.Single;

        public void SetClientSynchronizationMode(LoadSceneMode mode)
        {
            ClientSynchronizationMode = mode;
        }

        public SceneEventProgressStatus LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            var check = CanStart();
            if (check != SceneEventProgressStatus.Started) return check;
            int index = SceneUtility.GetBuildIndexByScenePath(sceneName);
            if (string.IsNullOrEmpty(sceneName) || index < 0)
            {
                Debug.LogError($"[Netcode] Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings scenes in build list.");
                return SceneEventProgressStatus.InvalidSceneName;
            }
            if (VerifySceneBeforeLoading != null && !VerifySceneBeforeLoading(index, sceneName, loadSceneMode))
                return SceneEventProgressStatus.SceneFailedVerification;

            var operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
            if (operation == null) return SceneEventProgressStatus.InvalidSceneName;
            eventInProgress = true;
            // One engine load in this process stands for every member's load, so each member is
            // told of the same AsyncOperation; in Netcode each client loads the scene on its own
            // side.
            var members = Members();
            foreach (var member in members)
            {
                var scenes = member.SceneManager;
                if (scenes == null) continue;
                scenes.OnLoad?.Invoke(member.LocalClientId, sceneName, loadSceneMode, operation);
                scenes.OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = SceneEventType.Load, SceneName = sceneName, LoadSceneMode = loadSceneMode, ClientId = member.LocalClientId, AsyncOperation = operation });
            }
            operation.completed += _ =>
            {
                eventInProgress = false;
                var scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName);
                if (manager.IsServer) manager.SpawnManager.SpawnSceneObjects(sceneName);
                var done = Members();
                var completed = new List<ulong>();
                // Every member counts as completed as soon as this single load ends, and the
                // timed-out list is always empty, unlike Netcode, which waits for each client and
                // lists those that did not finish in time.
                foreach (var member in done) completed.Add(member.LocalClientId);
                foreach (var member in done)
                {
                    var scenes = member.SceneManager;
                    if (scenes == null) continue;
                    scenes.OnLoadComplete?.Invoke(member.LocalClientId, sceneName, loadSceneMode);
                    scenes.OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = SceneEventType.LoadComplete, SceneName = sceneName, LoadSceneMode = loadSceneMode, ClientId = member.LocalClientId, Scene = scene });
                }
                foreach (var member in done)
                {
                    var scenes = member.SceneManager;
                    if (scenes == null) continue;
                    scenes.OnLoadEventCompleted?.Invoke(sceneName, loadSceneMode, new List<ulong>(completed), new List<ulong>());
                    scenes.OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = SceneEventType.LoadEventCompleted, SceneName = sceneName, LoadSceneMode = loadSceneMode, ClientId = NetworkManager.ServerClientId, Scene = scene, ClientsThatCompleted = new List<ulong>(completed), ClientsThatTimedOut = new List<ulong>() });
                }
            };
            return SceneEventProgressStatus.Started;
        }

        public SceneEventProgressStatus UnloadScene(Scene scene)
        {
            var check = CanStart();
            if (check != SceneEventProgressStatus.Started) return check;
            if (!scene.IsValid() || !scene.isLoaded) return SceneEventProgressStatus.SceneNotLoaded;
            if (VerifySceneBeforeUnloading != null && !VerifySceneBeforeUnloading(scene))
                return SceneEventProgressStatus.SceneFailedVerification;
            string sceneName = scene.name;
            var operation = UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene);
            if (operation == null) return SceneEventProgressStatus.InternalNetcodeError;
            KeepObjectsOf(scene);
            eventInProgress = true;
            foreach (var member in Members())
            {
                var scenes = member.SceneManager;
                if (scenes == null) continue;
                scenes.OnUnload?.Invoke(member.LocalClientId, sceneName, operation);
                scenes.OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = SceneEventType.Unload, SceneName = sceneName, LoadSceneMode = LoadSceneMode.Additive, ClientId = member.LocalClientId, AsyncOperation = operation });
            }
            operation.completed += _ =>
            {
                eventInProgress = false;
                var done = Members();
                var completed = new List<ulong>();
                // As with loading, all members count as unloaded once the one unload here ends,
                // and none is ever reported as timed out.
                foreach (var member in done) completed.Add(member.LocalClientId);
                foreach (var member in done)
                {
                    var scenes = member.SceneManager;
                    if (scenes == null) continue;
                    scenes.OnUnloadComplete?.Invoke(member.LocalClientId, sceneName);
                    scenes.OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = SceneEventType.UnloadComplete, SceneName = sceneName, ClientId = member.LocalClientId });
                }
                foreach (var member in done)
                {
                    var scenes = member.SceneManager;
                    if (scenes == null) continue;
                    scenes.OnUnloadEventCompleted?.Invoke(sceneName, LoadSceneMode.Additive, new List<ulong>(completed), new List<ulong>());
                    scenes.OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = SceneEventType.UnloadEventCompleted, SceneName = sceneName, ClientId = NetworkManager.ServerClientId, ClientsThatCompleted = new List<ulong>(completed), ClientsThatTimedOut = new List<ulong>() });
                }
            };
            return SceneEventProgressStatus.Started;
        }

        /// <summary>
        /// The spawned objects that are not destroyed with their scene (DestroyWithScene false, spawned at run time, at the
        /// root: children follow) leave the scene for the DontDestroyOnLoad scene before it unloads; the rest go with it.
        /// </summary>
        private void KeepObjectsOf(Scene scene)
        {
            foreach (var networkObject in new List<NetworkObject>(manager.SpawnManager.SpawnedObjects.Values))
            {
                if (networkObject == null || networkObject.DestroyWithScene || networkObject.IsSceneObject != false) continue;
                if (networkObject.gameObject.scene != scene || networkObject.transform.parent != null) continue;
                UnityEngine.Object.DontDestroyOnLoad(networkObject.gameObject);
            }
        }

        internal void RaiseSynchronize(ulong clientId)
        {
            OnSynchronize?.Invoke(clientId);
            OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = SceneEventType.Synchronize, ClientId = clientId, LoadSceneMode = ClientSynchronizationMode });
        }

        internal void RaiseSynchronizeComplete(ulong clientId)
        {
            OnSynchronizeComplete?.Invoke(clientId);
            OnSceneEvent?.Invoke(new SceneEvent { SceneEventType = SceneEventType.SynchronizeComplete, ClientId = clientId, LoadSceneMode = ClientSynchronizationMode });
        }

        private SceneEventProgressStatus CanStart()
        {
            if (!manager.IsServer) return SceneEventProgressStatus.ServerOnlyAction;
            if (!manager.NetworkConfig.EnableSceneManagement) return SceneEventProgressStatus.SceneManagementNotEnabled;
            if (eventInProgress) return SceneEventProgressStatus.SceneEventInProgress;
            return SceneEventProgressStatus.Started;
        }

        private List<NetworkManager> Members()
        {
            var members = new List<NetworkManager>();
            var session = manager.Session;
            if (session == null)
            {
                members.Add(manager);
                return members;
            }
            if (!session.Members.ContainsValue(manager)) members.Add(manager);
            foreach (var member in session.Members.Values) if (!members.Contains(member)) members.Add(member);
            return members;
        }

        public void Dispose()
        {
        }
    }
}
