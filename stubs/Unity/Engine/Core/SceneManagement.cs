// Stand-in for Unity's SceneManagement: scenes are named containers of root objects; loads finish on a later frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    [Flags]
    public enum LocalPhysicsMode { None = 0, Physics2D = 1, Physics3D = 2 }

    internal sealed class SceneData
    {
        internal int handle;
        internal string name;
        internal string path;
        internal int buildIndex;
        internal bool loaded;
        internal bool dontDestroyOnLoad;
    }

    public struct Scene : IEquatable<Scene>
    {
        private readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        internal SceneData Data => data;

        public int handle => data?.handle ?? 0;
        public string name => data?.name;
        public string path => data?.path;
        public bool isLoaded => data != null && data.loaded;

        public bool IsValid() => data != null && (data.loaded || data.dontDestroyOnLoad);

        public GameObject[] GetRootGameObjects()
        {
            if (data == null || !data.loaded) throw new ArgumentException("The scene is not loaded.");
            return Engine.RootsOf(data).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }

        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public override string ToString() => name ?? string.Empty;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
    }

    public static class SceneManager
    {
        private static readonly List<SceneData> scenes = new List<SceneData>();
        private static readonly List<string> buildScenes = new List<string>();
        private static readonly List<Action> pending = new List<Action>();
        private static SceneData active;
        private static SceneData dontDestroy;
        private static int nextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static SceneData ActiveSceneDataOrNull => active;
        internal static List<string> BuildScenes => buildScenes;

        internal static SceneData DontDestroyOnLoadScene
        {
            get
            {
                if (dontDestroy == null)
                    dontDestroy = new SceneData { handle = ++nextHandle, name = "DontDestroyOnLoad", path = "DontDestroyOnLoad", buildIndex = -1, loaded = true, dontDestroyOnLoad = true };
                return dontDestroy;
            }
        }

        // ---- host side ----------------------------------------------------------------------------------------
        internal static void SetBuildScenes(IEnumerable<string> namesOrPaths)
        {
            buildScenes.Clear();
            foreach (var s in namesOrPaths)
                buildScenes.Add(s.Contains("/") || s.EndsWith(".unity", StringComparison.Ordinal) ? s : "Assets/Scenes/" + s + ".unity");
        }

        internal static void ResetAll()
        {
            scenes.Clear();
            buildScenes.Clear();
            pending.Clear();
            active = null;
            dontDestroy = null;
            nextHandle = 0;
        }

        internal static void ProcessPending()
        {
            if (pending.Count == 0) return;
            var work = pending.ToArray();
            pending.Clear();
            foreach (var w in work)
            {
                try { w(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static Scene LoadNow(string nameOrPath, LoadSceneMode mode)
        {
            int index = ResolveBuildIndex(nameOrPath);
            string path = index >= 0 ? buildScenes[index] : (nameOrPath.Contains("/") ? nameOrPath : "Assets/Scenes/" + nameOrPath + ".unity");
            string name = Path.GetFileNameWithoutExtension(path);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in scenes.ToArray()) UnloadNow(s, false);
            }
            // The new scene starts with no objects of its own; only objects the host or start
            // hooks made can join it. Unity builds the objects saved in the scene file.
            var data = new SceneData { handle = ++nextHandle, name = name, path = path, buildIndex = index, loaded = true };
            scenes.Add(data);
            // Objects made before any scene existed (start hooks) belong to the first scene.
            foreach (var o in Engine.Snapshot())
                if (o is GameObject g && !g.destroyed && g.sceneData == null && g.transformRef.parentRef == null && !g.isAsset) g.sceneData = data;
            var scene = new Scene(data);
            if (mode == LoadSceneMode.Single || active == null)
            {
                var old = active;
                active = data;
                activeSceneChanged?.Invoke(new Scene(old), scene);
            }
            sceneLoaded?.Invoke(scene, mode);
            return scene;
        }

        private static void UnloadNow(SceneData s, bool pickNewActive)
        {
            if (!s.loaded) return;
            foreach (var g in Engine.RootsOf(s)) Engine.DestroyNow(g);
            s.loaded = false;
            scenes.Remove(s);
            if (active == s)
            {
                active = null;
                if (pickNewActive && scenes.Count > 0)
                {
                    active = scenes[0];
                    activeSceneChanged?.Invoke(new Scene(s), new Scene(active));
                }
            }
            sceneUnloaded?.Invoke(new Scene(s));
        }

        private static int ResolveBuildIndex(string nameOrPath)
        {
            if (string.IsNullOrEmpty(nameOrPath)) return -1;
            for (int i = 0; i < buildScenes.Count; i++)
                if (buildScenes[i] == nameOrPath || Path.GetFileNameWithoutExtension(buildScenes[i]) == nameOrPath
                    || buildScenes[i] == nameOrPath + ".unity" || buildScenes[i].EndsWith("/" + nameOrPath + ".unity", StringComparison.Ordinal))
                    return i;
            return -1;
        }

        /// <summary>
        /// When no build scenes are registered, any non-empty name loads. Unity refuses a scene
        /// that is not in the build settings.
        /// </summary>
        internal static bool CanLoad(string nameOrPath) => buildScenes.Count == 0 ? !string.IsNullOrEmpty(nameOrPath) : ResolveBuildIndex(nameOrPath) >= 0;

        // ---- API ----------------------------------------------------------------------------------------------
        public static int sceneCount => scenes.Count;
        public static int loadedSceneCount => scenes.FindAll(s => s.loaded).Count;

        public static Scene GetActiveScene() => new Scene(active);

        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.loaded || d.dontDestroyOnLoad) throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
            if (d == active) return true;
            var old = active;
            active = d;
            activeSceneChanged?.Invoke(new Scene(old), scene);
            return true;
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= scenes.Count) throw new ArgumentException("The scene index is out of range.");
            return new Scene(scenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var s in scenes) if (s.name == name || s.path == name) return new Scene(s);
            return default;
        }

        public static Scene CreateScene(string sceneName) => CreateScene(sceneName, default);

        /// <summary>
        /// The parameters are ignored, so no separate physics scene is made. Unity gives the scene
        /// its own physics scene when localPhysicsMode is set.
        /// </summary>
        public static Scene CreateScene(string sceneName, CreateSceneParameters parameters)
        {
            foreach (var s in scenes) if (s.name == sceneName) throw new ArgumentException("A scene named '" + sceneName + "' already exists.");
            var data = new SceneData { handle = ++nextHandle, name = sceneName, path = string.Empty, buildIndex = -1, loaded = true };
            scenes.Add(data);
            if (active == null) active = data;
            return new Scene(data);
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null) throw new ArgumentException("gameObject is null");
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            if (!scene.IsValid()) throw new ArgumentException("Scene is invalid");
            go.SetSceneRecursive(scene.Data);
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!CheckLoadable(sceneName)) return;
            pending.Add(() => LoadNow(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!CheckLoadable(sceneName)) return null;
            var op = new SceneOperation();
            op.progressValue = 0f;
            op.run = () => LoadNow(sceneName, mode);
            pending.Add(op.Tick);
            return op;
        }

        private static bool CheckLoadable(string sceneName)
        {
            if (CanLoad(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return false;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.loaded || d.dontDestroyOnLoad) throw new ArgumentException("Scene to unload is invalid");
            if (scenes.Count <= 1) { Debug.LogWarning("Unloading the last loaded scene " + d.path + "(" + d.name + "), is not supported."); return null; }
            var op = new SceneOperation();
            op.run = () => UnloadNow(d, true);
            pending.Add(op.Tick);
            return op;
        }

        private sealed class SceneOperation : AsyncOperation
        {
            internal Action run;
            private bool ran;

            internal void Tick()
            {
                if (!allowSceneActivation)
                {
                    progressValue = 0.9f;
                    pending.Add(Tick);
                    return;
                }
                if (!ran)
                {
                    ran = true;
                    run();
                }
                Complete();
            }
        }
    }

    public struct CreateSceneParameters
    {
        public LocalPhysicsMode localPhysicsMode;
        public CreateSceneParameters(LocalPhysicsMode physicsMode) { localPhysicsMode = physicsMode; }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => SceneManagerBuild.PathAt(buildIndex);
        public static int GetBuildIndexByScenePath(string scenePath) => SceneManagerBuild.IndexOf(scenePath);
    }

    internal static class SceneManagerBuild
    {
        private static List<string> list => SceneManager.BuildScenes;
        internal static string PathAt(int i) => i >= 0 && i < list.Count ? list[i] : string.Empty;
        internal static int IndexOf(string path)
        {
            for (int i = 0; i < list.Count; i++)
                if (list[i] == path || Path.GetFileNameWithoutExtension(list[i]) == path) return i;
            return -1;
        }
    }
}
