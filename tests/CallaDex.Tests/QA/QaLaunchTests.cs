using System.Text;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.QA.Contracts;
using CallaDex.QA.Runtime;
using CallaDex.Tests.Core;
using UnityEngine;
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
            RuntimeComposition runtime = Object.Instantiate(Program.BuildRuntimePrefab(true));
            Assert.True(runtime.Activate(), runtime.Error);
            Assert.Matches("^[0-9a-f]{64}$", runtime.ConfigurationFingerprint);

            byte[] wrapped = LanJoinPayload.ForThisBuild("Ada");
            byte[] body = LanJoinPayload.UnwrapForThisRuntime(wrapped);
            Assert.True(LanJoinPayload.TryDecode(body, out _, out _, out string name));
            Assert.Equal("Ada", name);

            byte[] plain = LanJoinPayload.Encode(LanJoinPayload.LocalProtocolVersion, LanJoinPayload.LocalDataVersion, "Bo");
            byte[] foreign = QaLanHandshake.Wrap(plain, QaContentPolicy.Full, new string('a', 64), "4fd55fb29a69450fea180b3c91e2ba9c8f7fb26f206b4d6ebf8922c2e61ea31a");
            Assert.Null(LanJoinPayload.UnwrapForThisRuntime(foreign));
            Assert.Null(LanJoinPayload.UnwrapForThisRuntime(plain));
        }

        [Fact]
        public void GateAdmitsOnlyTheCurrentEpoch()
        {
            CoreFixture.Reset();
            Assert.False(QaGameplayGate.Accept(null, QaGameplayGate.Epoch(null)));
            CoreFixture.FreezeQaLaunch();
            ulong current = QaGameplayGate.Epoch(null);
            Assert.True(QaGameplayGate.Accept(null, current));
            Assert.True(QaGameplayGate.AcceptState(null, current));
            Assert.False(QaGameplayGate.Accept(null, current + 1));
            Assert.False(QaGameplayGate.Accept(null, current ^ (1UL << 32), true));
        }
    }

    public class QaPlanTests
    {
        static readonly QaActionDescriptor Action = new QaActionDescriptor(
            new QaActionReference("qa.cart", "fill", 1), "Fill", "", QaOperationKind.Command,
            QaExecutionSite.Authority, QaMutationScope.ReadOnly, QaLifetime.OneShot, QaContextFields.None,
            new[] { QaPhase.BeforeScene, QaPhase.InProgress }, null, null);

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
            Assert.Equal(new[] { "early", "late", "middle" }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(plan.Order, o => o.Id)));

            var cycle = QaPlanValidator.Inspect(new[] { Step("a", QaPhase.InProgress, "b"), Step("b", QaPhase.InProgress, "a") });
            Assert.False(cycle.Validation.IsValid);
            Assert.Contains(cycle.Validation.Issues, issue => issue.Code == "dependency-cycle");
            Assert.Empty(cycle.Order);
        }
    }
}
