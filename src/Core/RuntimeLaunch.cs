/*
 * Freezes, once per play, which launch origin and content policy this execution uses, and caches
 * the result in a static session. QA is chosen by the --developer-qa argument, or in a built
 * player when build scene 0 is the developer launch scene. A release build throws instead of
 * starting QA. For QA, a content policy that disagrees with DemoBuild is forced through
 * DemoBuild.Override, and the previous value is kept so the next play reset can restore it.
 * RuntimeLaunchSession then turns the frozen origin and policy into separate preference keys and
 * data folders.
 */
using System;
using System.IO;
using CallaDex.QA.Contracts;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Core
{
    /// <summary>일반 Play와 개발자 QA 중 어느 쪽에서 시작됐는지를 나타낸다.</summary>
    public enum RuntimeLaunchOrigin { Normal, DeveloperQa }

    /// <summary>
    /// 현재 Play 실행의 출처와 정책을 첫 런타임 관찰 전에 동결한다.
    /// 일반 경로는 메모리에만 Demo 여부를 보고, 디스크 저장 상태는 만들지 않는다.
    /// </summary>
    public static class RuntimeLaunch
    {
        public const string DeveloperSceneName = "DeveloperLaunch";
        public const string DeveloperScenePath =
            "Assets/Scenes/QA/DeveloperLaunch.unity";
        private static RuntimeLaunchSession current;
        /// <summary>
        /// True only while Current is resolving. EnsureContentPolicy checks it so a call made
        /// during resolution cannot start a second, nested resolution.
        /// </summary>
        private static bool resolving;
        private static bool ownsDemoOverride;
        /// <summary>
        /// The override value that existed before this class replaced it, including null. It is
        /// restored on release.
        /// </summary>
        private static bool? previousDemoOverride;
        /// <summary>
        /// The value this class wrote, used later to check that nobody else has changed the
        /// override since.
        /// </summary>
        private static bool appliedDemoOverride;

        public static bool HasFrozenSession => current != null;
        public static bool IsQa => Current.IsQa;
        public static RuntimeLaunchSession Current
        {
            get
            {
                if (current != null)
                    return current;
                // Outside play mode, a fresh Normal session with a new id is returned on every
                // access and nothing is cached.
                if (!Application.isPlaying)
                    return Normal();
                resolving = true;
                try
                {
                    RuntimeLaunchSession session = null;
                    if (session == null)
                    {
                        string[] args = global::System.Environment.GetCommandLineArgs();
                        // In the Editor, only the flag selects QA. In a player, the flag or
                        // developer scene 0 does. A Normal result in the Editor therefore holds
                        // even when the developer scene opened first.
                        bool qa = Array.IndexOf(args, "--developer-qa") >= 0
                            || (!Application.isEditor
                                && SceneUtility.GetScenePathByBuildIndex(0) == DeveloperScenePath);
                        if (qa && !Application.isEditor && !Debug.isDebugBuild)
                            throw new InvalidOperationException("Developer QA is unavailable in a release build.");
                        session = qa ? new RuntimeLaunchSession(Guid.NewGuid(),
                            RuntimeLaunchOrigin.DeveloperQa, Policy()) : Normal();
                    }
                    if (session.IsQa && !Application.isEditor && !Debug.isDebugBuild)
                        throw new InvalidOperationException("Developer QA needs the Editor or a development build.");
                    // A Demo policy needs DemoBuild enabled, and Full needs it disabled. The
                    // override is applied only when the two disagree.
                    bool demoForLaunch = session.ContentPolicy == QaContentPolicy.Demo;
                    if (session.IsQa && DemoBuild.Enabled != demoForLaunch)
                    {
                        previousDemoOverride = DemoBuild.Override;
                        appliedDemoOverride = demoForLaunch;
                        ownsDemoOverride = true;
                        DemoBuild.Override = demoForLaunch;
                    }
                    // The session stays cached until ResetForPlay. If an exception is thrown
                    // above, nothing is cached, and the next access tries again.
                    current = session;
                    return current;
                }
                finally
                {
                    // Runs even when resolution throws, so a failure never leaves the reentry
                    // guard set.
                    resolving = false;
                }
            }
        }

        // 일반/QA 정책을 첫 정적 필드 조회 전에 결합한다. 엔진 PreAwake 순서가
        // 게임 스크립트보다 앞섰을 때도 Demo 기본값을 stale하게 읽지 않게 한다.
        internal static void EnsureContentPolicy()
        {
            // Has no effect outside play mode, once a session is cached, or while resolution is
            // already in progress.
            if (Application.isPlaying && current == null && !resolving)
                _ = Current;
        }

        private static QaContentPolicy Policy()
            => DemoBuild.Enabled ? QaContentPolicy.Demo : QaContentPolicy.Full;

        private static RuntimeLaunchSession Normal()
            => new RuntimeLaunchSession(Guid.NewGuid(),
                RuntimeLaunchOrigin.Normal, Policy());

        /// <summary>
        /// Runs at the start of every Play, before scenes load. It clears the cached session, so
        /// each play, including one without a domain reload, resolves again.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetForPlay()
        {
            current = null;
            ReleaseOwnedPolicy();
        }

        // 모든 비-QA 소유자가 동일한 Demo/Full 값으로 공급되도록 첫 씬 이전에 잠근다.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void FreezeBeforeScene() => _ = Current;

        private static void ReleaseOwnedPolicy()
        {
            // The earlier value is restored only while the override still holds the value set
            // here. A later change made by other code is left in place.
            if (ownsDemoOverride && DemoBuild.Override == appliedDemoOverride)
                DemoBuild.Override = previousDemoOverride;
            ownsDemoOverride = false;
        }
    }

    /// <summary>실행 출처와 콘텐츠 정책을 묶은 불변 인스턴스.</summary>
    public sealed class RuntimeLaunchSession
    {
        public Guid ExecutionId { get; }
        public RuntimeLaunchOrigin Origin { get; }
        public QaContentPolicy ContentPolicy { get; }
        public bool IsQa => Origin == RuntimeLaunchOrigin.DeveloperQa;
        /// <summary>
        /// QA with Full gives "developer-qa.v1.full". A normal launch gives an empty namespace and
        /// uses storage names unchanged.
        /// </summary>
        public string StorageNamespace => IsQa
            ? "developer-qa.v1." + ContentPolicy.ToString().ToLowerInvariant()
            : "";

        public RuntimeLaunchSession(
            Guid executionId, RuntimeLaunchOrigin origin,
            QaContentPolicy contentPolicy)
        {
            // Rejects an empty id and undefined enum values, so every session has a real
            // ExecutionId and a known origin and policy.
            if (executionId == Guid.Empty
                || !Enum.IsDefined(typeof(RuntimeLaunchOrigin), origin)
                || !Enum.IsDefined(typeof(QaContentPolicy), contentPolicy))
                throw new ArgumentException("Invalid runtime launch identity.");
            ExecutionId = executionId;
            Origin = origin;
            ContentPolicy = contentPolicy;
        }

        public string PreferenceKey(string normalKey)
        {
            if (string.IsNullOrEmpty(normalKey))
                throw new ArgumentException("Preference key required.", nameof(normalKey));
            // For QA Demo, "volume" becomes "developer-qa.v1.demo.volume". A normal launch returns
            // the key as it is.
            return IsQa ? StorageNamespace + "." + normalKey : normalKey;
        }

        public string DataDirectory(string normalDirectory)
        {
            if (string.IsNullOrWhiteSpace(normalDirectory))
                throw new ArgumentException("Directory required.", nameof(normalDirectory));
            // QA data goes into DeveloperQA/<policy> under the given folder, for example
            // DeveloperQA/full, so it never mixes with normal data.
            return IsQa
                ? Path.Combine(normalDirectory, "DeveloperQA", ContentPolicy.ToString().ToLowerInvariant())
                : normalDirectory;
        }
    }
}
