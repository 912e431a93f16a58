/*
 * Tests the QA launch plumbing: the LAN join payload wrapped with the runtime's configuration
 * fingerprint, the gameplay gate that admits only the current attempt's epoch, navigation from the
 * developer QA home, and the host's handling of cart QA requests. Pure tests check the canonical
 * form and fingerprint of QaValue and the dependency order of QA plans. The engine tests start
 * with CoreFixture.Reset. Most then call FreezeQaLaunch; the gate test shows that requests are
 * refused before the freeze.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.QA.Contracts;
using CallaDex.QA.Runtime;
using CallaDex.Tests.Core;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Program = CallaDex.Bootstrap.Program;

namespace CallaDex.Tests.QA
{
    [Collection("Engine")]
    public class QaLaunchTests
    {
        [Fact]
        public void QaLanPayloadCarriesTheRuntimeFingerprint()
        {
            CoreFixture.Reset();
            CoreFixture.FreezeQaLaunch();
            // The runtime prefab is built for QA and activated, and its Error is shown as the
            // failure message.
            RuntimeComposition runtime = Object.Instantiate(Program.BuildRuntimePrefab(true));
            Assert.True(runtime.Activate(), runtime.Error);
            // The fingerprint must be 64 lowercase hexadecimal digits.
            Assert.Matches("^[0-9a-f]{64}$", runtime.ConfigurationFingerprint);

            // A payload wrapped for this build unwraps for this runtime and decodes back to the
            // name it was built with.
            byte[] wrapped = LanJoinPayload.ForThisBuild("Ada");
            byte[] body = LanJoinPayload.UnwrapForThisRuntime(wrapped);
            Assert.True(LanJoinPayload.TryDecode(body, out _, out _, out string name));
            Assert.Equal("Ada", name);

            // The payload is encoded with the local protocol and data versions but no wrapper.
            byte[] plain = LanJoinPayload.Encode(LanJoinPayload.LocalProtocolVersion, LanJoinPayload.LocalDataVersion, "Bo");
            // The payload is wrapped under a run of 64 'a' characters and a fixed second value,
            // and the test expects this runtime to refuse it.
            byte[] foreign = QaLanHandshake.Wrap(plain, QaContentPolicy.Full, new string('a', 64), "4fd55fb29a69450fea180b3c91e2ba9c8f7fb26f206b4d6ebf8922c2e61ea31a");
            Assert.Null(LanJoinPayload.UnwrapForThisRuntime(foreign));
            // The bare, unwrapped payload is refused too, so a join must carry the wrapper.
            Assert.Null(LanJoinPayload.UnwrapForThisRuntime(plain));
        }

        [Fact]
        public void GateAdmitsOnlyTheCurrentEpoch()
        {
            CoreFixture.Reset();
            // Before the freeze, the gate refuses even the epoch it reports itself.
            Assert.False(QaGameplayGate.Accept(null, QaGameplayGate.Epoch(null)));
            CoreFixture.FreezeQaLaunch();
            ulong current = QaGameplayGate.Epoch(null);
            Assert.True(QaGameplayGate.Accept(null, current));
            Assert.True(QaGameplayGate.AcceptState(null, current));
            // After the freeze only the exact epoch passes: the next value up is refused.
            Assert.False(QaGameplayGate.Accept(null, current + 1));
            // Flipping bit 32 alone is refused too, with the extra true argument passed.
            Assert.False(QaGameplayGate.Accept(null, current ^ (1UL << 32), true));
        }

        [Fact]
        public void QaHomeOpensTheMainMenuAndReturnsToTheEntrySceneAlone()
        {
            CoreFixture.Reset();
            // The build scenes are registered before the freeze, and then the entry scene is
            // loaded.
            PlayerLoopHost.RegisterBuildScenes(Program.BuildScenes(true));
            CoreFixture.FreezeQaLaunch();
            Program.LoadEntryScene();
            // The wait is capped at 600 iterations of the loop host. The runtime must be ready
            // before its GameManager's QA home can be fetched.
            Assert.True(PlayerLoopHost.RunUntil(() => GameManager.Instance != null && GameManager.Instance.RuntimeReady, 600));
            DeveloperQaHome home = GameManager.Instance.GetComponent<DeveloperQaHome>();
            Assert.NotNull(home);

            // Only the two scenes the home offers can be opened from it.
            Assert.False(home.Open(SceneId.Gameplay));
            Assert.True(home.Open(SceneId.MainMenu));
            // Opening a scene hides the home.
            Assert.False(home.IsHomeVisible);
            Assert.True(PlayerLoopHost.RunUntil(() => SceneManager.GetSceneByName("MainMenu").isLoaded, 600));

            // ReturnHome runs as a coroutine started on the home itself.
            home.StartCoroutine(home.ReturnHome());
            Assert.True(PlayerLoopHost.RunUntil(() => home.IsHomeVisible, 600));
            Assert.False(home.IsRecovering);
            // Once back home, the developer scene is the only loaded scene.
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.True(SceneManager.GetSceneByName(RuntimeLaunch.DeveloperSceneName).isLoaded);
        }

        /// <summary>A QA request as the host receives it over the wire, stamped by its sender.</summary>
        static void Receive(CartNetworkState state, string rpc, params object[] args)
        {
            // The handler takes an RpcParams after its payload, so a default one is appended. With
            // five payload values, for example, the array holds six, with RpcParams at index 5.
            var all = new object[args.Length + 1];
            args.CopyTo(all, 0);
            all[args.Length] = default(RpcParams);
            // The non-public handler is invoked by reflection, as if the request had come over the
            // wire.
            typeof(CartNetworkState).GetMethod(rpc, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(state, all);
        }

        [Fact]
        public void CartQaRequestsOfTheCurrentAttemptAreAnsweredAndStaleOrReplayedOnesDropped()
        {
            CoreFixture.Reset();
            CoreFixture.FreezeQaLaunch();
            var world = new GameObject("CartNetworkState");
            // The cart state object is activated before the host exists, then the host is
            // activated separately.
            world.SetActive(false);
            world.AddComponent<NetworkObject>();
            CartNetworkState state = world.AddComponent<CartNetworkState>();
            PlayerLoopHost.ActivateSceneObjects(world);
            var host = new GameObject("Host");
            host.SetActive(false);
            var netcode = host.AddComponent<NetworkManager>();
            netcode.NetworkConfig.NetworkTransport = host.AddComponent<UnityTransport>();
            PlayerLoopHost.ActivateSceneObjects(host);
            IAdvanceLink link = AdvanceLink.Current;
            var formations = new List<uint>();
            var expansions = new List<uint>();
            // Only the request ids are recorded; the tests compare these lists to the expected
            // answers.
            state.OnFormationResult += (id, _) => formations.Add(id);
            state.OnExpansionResult += (id, _) => expansions.Add(id);
            try
            {
                Assert.True(netcode.StartHost());
                Assert.True(state.IsSpawned);
                link.Authority.BeginRun(RunMode.Campaign, false, 7UL);
                link.Authority.BeginAttempt(1);
                // The epoch is read during attempt 1, and starting attempt 2 must change it.
                ulong stale = QaGameplayGate.Epoch(netcode);
                link.Authority.BeginAttempt(2);
                ulong current = QaGameplayGate.Epoch(netcode);
                Assert.NotEqual(stale, current);

                // The game's own QA send stamps the current epoch and is answered; one stamped in
                // the previous attempt never reaches the cart.
                state.RequestFormationRequest(1, 0, 0UL, 0);
                // A request stamped with the stale epoch, id 2, is dropped, so only the game's own
                // id 1 is answered.
                Receive(state, "RequestFormationQaRpc", stale, 2u, (byte)0, 0UL, 0);
                Assert.Equal(new[] { 1u }, formations);

                // Upgrade requests also need the stock revision the sender read and a request
                // number above the last one taken from that sender.
                state.RequestExpansionRequest(10, 0, 0, true);
                // Id 11 carries the current epoch and the current revision, yet it is absent from
                // the expected answers.
                Receive(state, "RequestExpansionQaRpc", current, state.UpgradeStock.QaRevision, 1UL, 11u, 0u, 0, true);
                // Id 12 carries a revision one above the current one and is dropped.
                Receive(state, "RequestExpansionQaRpc", current, state.UpgradeStock.QaRevision + 1, 5UL, 12u, 0u, 0, true);
                // Id 13 carries the stale epoch and is dropped.
                Receive(state, "RequestExpansionQaRpc", stale, state.UpgradeStock.QaRevision, 6UL, 13u, 0u, 0, true);
                // The game's own send still goes through after the dropped requests, so only 10
                // and 14 are answered.
                state.RequestExpansionRequest(14, 0, 0, true);
                Assert.Equal(new[] { 10u, 14u }, expansions);
            }
            finally
            {
                // The run is ended before shutdown, and both objects are destroyed so no spawned
                // state carries into the next test.
                link.Authority.EndRun();
                netcode.Shutdown();
                Object.DestroyImmediate(world);
                Object.DestroyImmediate(host);
            }
        }
    }

    public class QaValueTests
    {
        [Fact]
        public void CanonicalFormIsTypedLengthDelimitedAndIgnoresFieldOrder()
        {
            QaValue first = QaValue.Map(new Dictionary<string, QaValue>
            {
                ["b"] = QaValue.List(new[] { QaValue.Integer(-3), QaValue.Boolean(true), QaValue.Null }),
                ["a"] = QaValue.Text("é"),
            });
            QaValue second = QaValue.Map(new Dictionary<string, QaValue>
            {
                ["a"] = QaValue.Text("é"),
                ["b"] = QaValue.List(new[] { QaValue.Integer(-3), QaValue.Boolean(true), QaValue.Null }),
            });
            // Keys come out sorted whatever the insertion order. Each text is prefixed with its
            // length in UTF-8 bytes: "é" is one character but gives s2. The list is written as
            // a3[...] with type-tagged items.
            Assert.Equal("o2{s1:as2:és1:ba3[i-3;b1z]}", first.Canonical());
            Assert.Equal(first.Fingerprint(), second.Fingerprint());
            Assert.Matches("^[0-9a-f]{64}$", first.Fingerprint());
            // Zero and negative zero have different canonical forms.
            Assert.NotEqual(QaValue.Number(0.0).Canonical(), QaValue.Number(-0.0).Canonical());
            // The type is part of the fingerprint, so integer 1 and the text "1" differ.
            Assert.NotEqual(QaValue.Integer(1).Fingerprint(), QaValue.Text("1").Fingerprint());
        }
    }


    public class QaPlanTests
    {
        /// <summary>
        /// A single read-only, one-shot command action that may run before the scene or while it is
        /// in progress; every planned step uses it.
        /// </summary>
        static readonly QaActionDescriptor Action = new QaActionDescriptor(
            new QaActionReference("qa.cart", "fill", 1), "Fill", "", QaOperationKind.Command,
            QaExecutionSite.Authority, QaMutationScope.ReadOnly, QaLifetime.OneShot, QaContextFields.None,
            new[] { QaPhase.BeforeScene, QaPhase.InProgress }, null, null);

        /// <summary>
        /// Each step gets empty map arguments, and the ids listed in after are the steps it depends
        /// on.
        /// </summary>
        static QaPlannedOperation Step(string id, QaPhase phase, params string[] after) =>
            new QaPlannedOperation(id, Action, phase, QaLifetime.OneShot,
                QaValue.Map(new System.Collections.Generic.Dictionary<string, QaValue>()), after);

        [Fact]
        public void PlanRunsDependenciesFirstAndRefusesACycle()
        {
            var plan = QaPlanValidator.Inspect(new[]
            {
                Step("late", QaPhase.InProgress, "early"),
                Step("early", QaPhase.BeforeScene),
                Step("middle", QaPhase.InProgress),
            });
            Assert.True(plan.Validation.IsValid);
            // The BeforeScene step runs first, then the InProgress steps; late keeps its place
            // ahead of middle.
            Assert.Equal(new[] { "early", "late", "middle" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(plan.Order, o => o.Id)));

            // Two steps that depend on each other make the plan invalid with a dependency-cycle
            // issue and leave no order at all.
            var cycle = QaPlanValidator.Inspect(new[] { Step("a", QaPhase.InProgress, "b"), Step("b", QaPhase.InProgress, "a") });
            Assert.False(cycle.Validation.IsValid);
            Assert.Contains(cycle.Validation.Issues, issue => issue.Code == "dependency-cycle");
            Assert.Empty(cycle.Order);
        }
    }
}
