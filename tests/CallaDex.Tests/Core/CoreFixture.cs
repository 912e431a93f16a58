using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Reflection;
using CallaDex.Core;
using CallaDex.QA.Contracts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Program = CallaDex.Bootstrap.Program;

// Every test shares the stand-in engine's static state, so none runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CallaDex.Tests.Core
{
    /// <summary>Tests that drive the stand-in engine share its static state, so they run one at a time.</summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public sealed class EngineCollection { }

    internal static class CoreFixture
    {
        /// <summary>
        /// A fresh engine, a fresh data folder (or the given one, as a later start of the program
        /// finds it), and the start phases of the game.
        /// </summary>
        public static string Reset(string data = null)
        {
            data ??= Path.Combine(Path.GetTempPath(), "calladex-core-" + Guid.NewGuid().ToString("N"));
            System.Environment.SetEnvironmentVariable("CALLADEX_DATA", data);
            PlayerLoopHost.Reset();
            PlayerLoopHost.LogToConsole = false;
            PlayerLoopHost.RunStartPhases(typeof(GameManager).Assembly);
            return data;
        }

        /// <summary>
        /// A normal start from the Bootstrap scene up to RuntimeReady and its first scene loaded.
        /// </summary>
        public static GameManager Start(string[] buildScenes = null)
        {
            PlayerLoopHost.RegisterBuildScenes(buildScenes ?? Program.BuildScenes(false));
            RuntimeEntryPoint entry = Program.LoadEntryScene();
            Assert.True(PlayerLoopHost.RunUntil(() => GameManager.Instance != null && GameManager.Instance.RuntimeReady
                && SceneManager.sceneCount == 2 && !GameManager.Instance.SceneFlow.IsTransitioning, 600), entry.Error);
            return GameManager.Instance;
        }

        /// <summary>Sets a serialized field as the asset or scene would hold it.</summary>
        public static void Set(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

        /// <summary>The scene flow has reached the given additive scene and is not loading another.</summary>
        public static bool Settled(SceneFlowManager flow, SceneId scene) => flow.CurrentAdditiveScene == scene && !flow.IsTransitioning;

        /// <summary>Runs frames paced by the wall clock, for a real socket beside the simulated engine clock.</summary>
        public static bool RunUntilRealtime(Func<bool> condition, double seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) return false;
                PlayerLoopHost.Frame();
                Thread.Sleep(1);
            }
            return true;
        }

        /// <summary>Freezes the launch as a QA launch, as --developer-qa on the command line does.</summary>
        public static void FreezeQaLaunch(QaContentPolicy policy = QaContentPolicy.Full)
        {
            typeof(RuntimeLaunch).GetField("current", BindingFlags.Static | BindingFlags.NonPublic)
                .SetValue(null, new RuntimeLaunchSession(Guid.NewGuid(), RuntimeLaunchOrigin.DeveloperQa, policy));
        }
    }
}
