/*
 * Three network checks that need no peers: LanJoinPayload encoding and its version check,
 * AdvanceContract's bomb flight timing rule, and a team-upgrade round trip over the standalone
 * AdvanceLink, where the local process is its own authority.
 */
using System.Text;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;
using CallaDex.Tests.Core;
using Xunit;

namespace CallaDex.Tests.Network
{
    [Collection("Engine")]
    public class AdvanceAndPayloadTests
    {
        [Fact]
        public void LanJoinPayloadRoundTripsAndRefusesAWrongHeader()
        {
            // The name has a leading and trailing space plus an inner newline. Decoding trims the
            // outer spaces and keeps the newline.
            byte[] payload = LanJoinPayload.Encode(1, "data-7", " 길동\n둘째 ");
            Assert.True(LanJoinPayload.TryDecode(payload, out uint protocol, out string data, out string name));
            Assert.Equal(1u, protocol);
            Assert.Equal("data-7", data);
            Assert.Equal("길동\n둘째", name);
            // Check returns null when protocol and data match, and hands back the decoded name.
            Assert.Null(LanJoinPayload.Check(payload, 1, "data-7", out string checkedName));
            Assert.Equal("길동\n둘째", checkedName);
            // The same payload checked against protocol 2 reports a version mismatch.
            Assert.Equal(DisconnectReasonMapper.VersionMismatch, LanJoinPayload.Check(payload, 2, "data-7", out _));

            byte[] foreign = Encoding.UTF8.GetBytes("KPAD2\n1\ndata-7\n길동");
            Assert.False(LanJoinPayload.TryDecode(foreign, out _, out _, out _));
            // A payload that TryDecode rejects is also reported as a version mismatch, with no
            // name.
            Assert.Equal(DisconnectReasonMapper.VersionMismatch, LanJoinPayload.Check(foreign, 1, "data-7", out string none));
            Assert.Null(none);
        }

        [Fact]
        public void ContractRefusesABombFlightThrownBeforeTheBombWasLit()
        {
            var bomb = new BombState
            {
                InstanceId = 4, RadiusCells = 1, LitAt = 10, ExplodeAt = 14, HolderKind = HolderKind.Ground,
                Flight = new ItemFlight { Owner = 2, Revision = 1, ThrownAt = 11, StartedAt = 11.5 }
            };
            // Lit at 10, exploding at 14, thrown at 11 and started at 11.5: every time falls
            // inside the fuse, so no error is returned.
            Assert.Null(AdvanceContract.CheckBomb(bomb));

            bomb.Flight.ThrownAt = 9;
            // Thrown at 9, before the bomb was lit at 10.
            Assert.NotNull(AdvanceContract.CheckBomb(bomb));
            bomb.Flight.ThrownAt = 11;
            bomb.Flight.StartedAt = 14;
            // A flight starting exactly at the explosion time of 14 is refused as well.
            Assert.NotNull(AdvanceContract.CheckBomb(bomb));
        }

        [Fact]
        public void StandaloneLinkCarriesATeamUpgradeRequestToTheAuthorityAndItsResultBack()
        {
            CoreFixture.Reset();
            IAdvanceLink link = AdvanceLink.Current;
            Assert.True(link.IsAuthority);
            var root = new GameObject("TeamUpgradeService");
            root.SetActive(false);
            root.AddComponent<TeamUpgradeService>();
            PlayerLoopHost.ActivateSceneObjects(root);
            TradeResult received = null;
            void Capture(Envelope envelope)
            {
                if (envelope.PayloadCase == Envelope.PayloadOneofCase.TradeResult) received = envelope.TradeResult;
            }
            link.Received += Capture;
            try
            {
                link.Authority.BeginRun(RunMode.Campaign, false, 42UL);
                PlayerLoopHost.RunFrames(2);

                link.SendToAuthority(new Envelope
                {
                    TeamUpgradeRequest = new TeamUpgradeRequest
                    {
                        RequestId = 5, Context = link.Authority.Ledger.Context, Kind = TeamUpgradeKind.Pickaxe,
                        Action = TradeAction.Purchase, ExpectedStage = 0, TargetStage = 1
                    }
                });

                // The result is checked without running a frame, so the standalone link delivers
                // both request and reply within SendToAuthority.
                Assert.NotNull(received);
                Assert.Equal(5u, received.RequestId);
                Assert.Equal(link.Authority.Ledger.Context, received.Context);
                // No maintenance is open outside a run's maintenance stop, so the trade is refused.
                Assert.Equal(TradeOutcome.Rejected, received.Outcome);
                Assert.Equal(TradeRejectReason.Locked, received.Reason);
            }
            finally
            {
                link.Received -= Capture;
                // Ending the run and destroying the service undo this test's changes to the shared
                // link.
                link.Authority.EndRun();
                Object.DestroyImmediate(root);
            }
        }
    }
}
