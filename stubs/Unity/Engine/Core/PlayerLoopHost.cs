// Stand-in for Unity's player: the host entry that runs start hooks, loads the first scene and steps frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The host's handle on the stand-in engine (what Unity's player does natively): used by examples/Bootstrap and tests.
    public static class PlayerLoopHost
    {
        private static readonly List<Assembly> startAssemblies = new List<Assembly>();

        public static double FrameStep { get; private set; } = 1.0 / 60.0;

        // When false, Debug output is not written to the console (events still fire).
        public static bool LogToConsole { get => Debug.toConsole; set => Debug.toConsole = value; }

        public static bool QuitRequested => Application.quitRequested;
        public static int QuitExitCode => Application.quitExitCode;

        // Runs after FixedUpdate in each fixed step (physics stand-ins hook in here).
        public static event Action AfterFixedUpdate;
        // Runs after LateUpdate each frame, before end-of-frame coroutines.
        public static event Action AfterLateUpdate;

        public static void RegisterBuildScenes(params string[] namesOrPaths)
        {
            SceneManager.SetBuildScenes(namesOrPaths ?? Array.Empty<string>());
        }

        public static void SetApplicationInfo(string productName, string version)
        {
            if (productName != null) Application.productName = productName;
            if (version != null) Application.version = version;
        }

        // Calls the [RuntimeInitializeOnLoadMethod] methods of the assemblies, phase by phase, up to BeforeSceneLoad.
        public static void RunStartPhases(params Assembly[] assemblies)
        {
            startAssemblies.Clear();
            startAssemblies.AddRange(assemblies ?? Array.Empty<Assembly>());
            RunPhase(RuntimeInitializeLoadType.SubsystemRegistration);
            RunPhase(RuntimeInitializeLoadType.AfterAssembliesLoaded);
            RunPhase(RuntimeInitializeLoadType.BeforeSplashScreen);
            RunPhase(RuntimeInitializeLoadType.BeforeSceneLoad);
        }

        public static void RunPhase(RuntimeInitializeLoadType phase)
        {
            foreach (var m in StartMethods(phase))
            {
                try { m.Invoke(null, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static IEnumerable<MethodInfo> StartMethods(RuntimeInitializeLoadType phase)
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (var asm in startAssemblies)
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types.OrderBy(t => t.FullName, StringComparer.Ordinal))
                {
                    if (t.ContainsGenericParameters) continue;
                    foreach (var m in t.GetMethods(flags))
                    {
                        var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (a == null || a.loadType != phase || m.GetParameters().Length != 0) continue;
                        yield return m;
                    }
                }
            }
        }

        // Loads the first scene at once (as the player does before the first frame), then runs AfterSceneLoad.
        public static Scene LoadFirstScene(string nameOrPath)
        {
            var scene = SceneManager.LoadNow(nameOrPath, LoadSceneMode.Single);
            RunPhase(RuntimeInitializeLoadType.AfterSceneLoad);
            return scene;
        }

        // Marks a hierarchy as a prefab asset: it never wakes, is not found by Find*, belongs to no scene,
        // and Instantiate makes live copies of it.
        public static GameObject MakePrefab(GameObject root)
        {
            if (root.activeInHierarchy) Engine.Deactivate(root);
            if (root.transform.parent != null) root.transform.SetParent(null, false);
            root.isAsset = true;
            root.SetSceneRecursive(null);
            return root;
        }

        // A new, empty prefab root: add components and children, set fields; nothing wakes until a clone is active.
        public static GameObject CreatePrefab(string name) => MakePrefab(new GameObject(name));

        // Makes an asset the host built (e.g. a prefab) what Resources.Load finds at this path, until Reset.
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);

        // Scene objects the host builds are made inactive (SetActive(false)), given their fields, then activated
        // together here as a scene load does: Awake/OnEnable across all of them in [DefaultExecutionOrder] order.
        public static void ActivateSceneObjects(params GameObject[] roots)
        {
            var woken = new List<GameObject>();
            foreach (var g in roots)
            {
                if (g == null || g.activeSelf) continue;
                g.activeSelfFlag = true;
                if (g.activeInHierarchy) woken.Add(g);
            }
            Engine.Activate(woken.ToArray());
        }

        public static void SetFocus(bool focused) => Application.SetFocus(focused);

        public static void Frame()
        {
            Time.BeginFrame();
            UnityEngine.InputSystem.InputSystem.Update();
            SceneManager.ProcessPending();
            Engine.RunStarts();
            double fixedStep = Time.fixedDeltaTime;
            while (Time.fixedTimeValue + fixedStep <= Time.scaledTime + 1e-9)
            {
                Time.fixedTimeValue += fixedStep;
                Time.inFixedStep = true;
                try
                {
                    Engine.RunFixedUpdate();
                    Invoke(AfterFixedUpdate);
                    Coroutines.TickKind(Coroutines.Wait.FixedUpdate);
                }
                finally { Time.inFixedStep = false; }
            }
            Engine.RunStarts();
            Engine.RunUpdate();
            Coroutines.TickAfterUpdate();
            Engine.RunInvokes();
            Engine.RunLateUpdate();
            Invoke(AfterLateUpdate);
            Canvas.RenderCanvases();
            Coroutines.TickKind(Coroutines.Wait.EndOfFrame);
            Engine.ProcessDestroys();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !Application.quitRequested; i++) Frame();
        }

        // Runs frames until the condition holds (checked after each frame) or the limit passes; returns whether it held.
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void RunSeconds(double seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-9);
            RunFrames(frames);
        }

        private static void Invoke(Action a)
        {
            if (a == null) return;
            foreach (Action h in a.GetInvocationList())
            {
                try { h(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Destroys every object, clears scenes, time, quit state and the engine's events (between tests).
        public static void Reset(double frameStep = 1.0 / 60.0)
        {
            FrameStep = frameStep;
            Coroutines.ResetAll();
            Engine.ResetAll();
            SceneManager.ResetAll();
            Time.ResetAll(frameStep);
            Application.ResetAll();
            Resources.ResetAll();
            PlayerPrefs.ResetCache();
            AfterFixedUpdate = null;
            AfterLateUpdate = null;
        }
    }
}
