extern alias server;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using CallaDex.Network.Proto;
using CallaDex.Tests.Core;
using CallaDex.UI;
using TMPro;
using UnityEngine;
using Xunit;
using Program = CallaDex.Bootstrap.Program;
using StandInServer = server::CallaDex.DedicatedServerStandIn.StandInServer;
using VoiceSignalKind = CallaDex.Network.VoiceSignalKind;
using VoiceSignalMessage = CallaDex.Network.VoiceSignalMessage;

namespace CallaDex.Tests.Dedicated
{
    /// <summary>The game's DedicatedSessionClient against the dedicated-server stand-in on 127.0.0.1.</summary>
    [Collection("Engine")]
    public sealed class DedicatedSessionTests : IDisposable
    {
        readonly StandInServer server = new StandInServer();
        readonly System.IO.StringWriter serverLog = new System.IO.StringWriter();
        /// <summary>
        /// Each client made through NewClient is added here. Dispose walks the list twice, first to
        /// disconnect and then to destroy.
        /// </summary>
        readonly List<DedicatedSessionClient> clients = new List<DedicatedSessionClient>();

        public DedicatedSessionTests()
        {
            // The order matters. The fixture is reset, the build scenes are registered and the
            // entry scene is loaded before the wait, which allows up to 600 iterations for
            // RuntimeReady. On a timeout the failure message is the entry point's error or the
            // manager's initialization error.
            CoreFixture.Reset();
            PlayerLoopHost.RegisterBuildScenes(Program.BuildScenes(false));
            RuntimeEntryPoint entry = Program.LoadEntryScene();
            Assert.True(PlayerLoopHost.RunUntil(() => GameManager.Instance != null && GameManager.Instance.RuntimeReady, 600),
                entry.Error ?? GameManager.Instance?.InitializationError);
            // The first scene is up before anyone connects: a directive that arrives mid-load is refused.
            Assert.True(PlayerLoopHost.RunUntil(() => GameManager.Instance.SceneFlow.CurrentAdditiveScene.HasValue
                && !GameManager.Instance.SceneFlow.IsTransitioning, 600));
            // The log writer is attached before Start, so it is in place for everything the server
            // writes once it is running.
            server.Log = serverLog;
            server.Start(0);
        }

        string ServerLog()
        {
            // The copy is taken under a lock on the writer object. This keeps the read from
            // overlapping any writer that holds the same lock.
            lock (serverLog) return serverLog.ToString();
        }

        /// <summary>
        /// Every client is disconnected with ClientQuit, the process-wide dedicated room session is
        /// cleared and the server is stopped, and only then are the client GameObjects destroyed.
        /// Both loops skip null entries.
        /// </summary>
        public void Dispose()
        {
            foreach (DedicatedSessionClient client in clients)
                if (client != null) client.Disconnect(DisconnectReason.ClientQuit);
            RoomSession.Dedicated = null;
            server.Stop();
            foreach (DedicatedSessionClient client in clients)
                if (client != null) UnityEngine.Object.DestroyImmediate(client.gameObject);
        }

        /// <summary>
        /// The realtime loop is pumped until the task finishes, and the test fails with "the
        /// connect did not finish" if it does not. Result is read only after completion, so it
        /// returns without waiting.
        /// </summary>
        static T Await<T>(Task<T> task)
        {
            Assert.True(CoreFixture.RunUntilRealtime(() => task.IsCompleted), "the connect did not finish");
            return task.Result;
        }

        /// <summary>
        /// The session client is one per process; a second one in the test stands for another player's
        /// machine, so the first is let go as the active instance before the next is made.
        /// </summary>
        internal static DedicatedSessionClient NewClient(StandInServer server, List<DedicatedSessionClient> clients)
        {
            // Active is a static property. It is set to null by reflection, with null as both the
            // target and the value, before EnsureActive runs.
            typeof(DedicatedSessionClient).GetProperty(nameof(DedicatedSessionClient.Active)).SetValue(null, null);
            DedicatedSessionClient client = DedicatedSessionClient.EnsureActive();
            client.ConfigureStandalone(server.Url, null, null);
            clients.Add(client);
            return client;
        }

        DedicatedSessionClient NewClient() => NewClient(server, clients);

        // A block the stand-in does not make, sent as the game's server would send it.
        void Push(ulong clientId, Envelope envelope)
        {
            // The envelope is serialized to protobuf bytes and sent to one client id. A false
            // return from SendTo fails the test.
            Assert.True(server.SendTo(clientId, Google.Protobuf.MessageExtensions.ToByteArray(envelope)));
        }

        /// <summary>A new session client connected to the stand-in, its room the process's room session.</summary>
        internal static DedicatedSessionClient Connect(StandInServer server, List<DedicatedSessionClient> clients, string name, JoinIntent intent, string code)
        {
            DedicatedSessionClient client = NewClient(server, clients);
            // Await pumps the loop until the connect completes. A failed connect stops the test
            // with the session's error text.
            SessionResult result = Await(client.ConnectAsync(name, intent, code));
            Assert.True(result.Success, result.Error);
            // Each call replaces the process-wide room session. After a host and a guest connect,
            // RoomSession.Current acts for the guest, so later calls made through it are the
            // guest's.
            RoomSession.Dedicated = new DedicatedRoomSession(client);
            return client;
        }

        DedicatedSessionClient Connect(string name, JoinIntent intent, string code) => Connect(server, clients, name, intent, code);

        [Fact]
        public void CreatingARoomReachesTheWaitingRoomScene()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);

            Assert.Equal(6, host.JoinCode.Length);
            Assert.Equal(server.RoomCodes[0], host.JoinCode);
            Assert.NotEqual(0UL, host.LocalClientId);
            Assert.True(CoreFixture.RunUntilRealtime(() => GameManager.Instance.SceneFlow.CurrentAdditiveScene == SceneId.WaitingRoom),
                "the waiting room directive was not carried out");
            // Carrying out the waiting-room directive leaves the client's scene generation at 1.
            Assert.Equal(1U, host.SceneGeneration);
            // The directive is answered with SceneReady for its scene and generation.
            Assert.True(CoreFixture.RunUntilRealtime(() => ServerLog().Contains($"client {host.LocalClientId} ready in scene 8 (generation 1)")));
            // The room phase and the host flag come from the room snapshot the host received.
            Assert.Equal(CallaDex.Network.RoomPhase.WaitingRoom, host.Room.Phase);
            Assert.True(host.Room.TryGet(host.LocalClientId, out PlayerLobbyState self) && self.IsHost);
        }

        /// <summary>
        /// The first Button is chosen whose child TMP_Text, searched including inactive objects,
        /// reads exactly the caption, and its click is invoked. First throws when no button
        /// matches, which fails the test.
        /// </summary>
        static void Press(Component root, string caption) => root.GetComponentsInChildren<UnityEngine.UI.Button>()
            .First(b => b.GetComponentInChildren<TMP_Text>(true)?.text == caption).onClick.Invoke();

        [Fact]
        public void TheMainMenuOpensAnOnlineRoomAndASecondPlayerJoinsItThroughJoinGame()
        {
            SceneFlowManager flow = GameManager.Instance.SceneFlow;
            // The test starts from the main menu. If another scene is current, it loads the menu
            // and then waits until the flow has settled there.
            if (flow.CurrentAdditiveScene != SceneId.MainMenu) Assert.True(flow.LoadScene(SceneId.MainMenu));
            Assert.True(PlayerLoopHost.RunUntil(() => CoreFixture.Settled(flow, SceneId.MainMenu), 600));
            // The menu as the MainMenu scene holds it; the session client it takes is this test's, pointed at the stand-in.
            JourneyMenuView menu = new GameObject("Journey menu").AddComponent<JourneyMenuView>();
            DedicatedSessionClient host = NewClient();

            // This is the host path through the UI: HOST GAME, a new game, a name typed into the
            // "Name input" field, the confirm button, then the online button.
            Press(menu, "HOST GAME");
            HostNotebookView notebook = menu.GetComponentInChildren<HostNotebookView>();
            notebook.NewGameButton.onClick.Invoke();
            notebook.GetComponentsInChildren<TMP_InputField>(true).First(f => f.name == "Name input").text = "왕의 행차";
            Press(notebook, "확인");
            notebook.OnlineButton.onClick.Invoke();

            // The wait covers three things: the flow settled in the waiting room, the host
            // welcomed, and the server having logged the host's ready reply. The server log is the
            // failure message.
            Assert.True(CoreFixture.RunUntilRealtime(() => CoreFixture.Settled(flow, SceneId.WaitingRoom) && host.IsWelcomed
                && ServerLog().Contains($"client {host.LocalClientId} ready in scene 8 (generation 1)")), ServerLog());
            Assert.True(host.IsConnected);
            Assert.Contains(host.JoinCode, server.RoomCodes);

            // Another player's machine: its own session client, the main menu's JOIN GAME with the room's code.
            DedicatedSessionClient guest = NewClient();
            JourneyMenuView joining = new GameObject("Journey menu").AddComponent<JourneyMenuView>();
            Press(joining, "JOIN GAME");
            // The room's code is typed into the field named "Address" before the join button is
            // pressed.
            joining.GetComponentsInChildren<TMP_InputField>(true).First(f => f.name == "Address").text = host.JoinCode;
            Press(joining, "초대 코드로 참가");

            // Both clients share one process, so the scene flow is shared as well. The wait also
            // needs the host's roster to reach two, the guest to be welcomed and the guest's ready
            // reply to be logged.
            Assert.True(CoreFixture.RunUntilRealtime(() => CoreFixture.Settled(flow, SceneId.WaitingRoom) && host.Room.Count == 2
                && guest.IsWelcomed && ServerLog().Contains($"client {guest.LocalClientId} ready in scene 8 (generation 1)")), ServerLog());
            Assert.Equal(host.JoinCode, guest.JoinCode);
            Assert.True(host.IsConnected && guest.IsConnected);
        }

        [Fact]
        public void ASecondPlayerJoinsByTheCodeAndBothSeeTwoMembers()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            // The guest joins with the code in lower case. Connect asserts that the join
            // succeeded, and the next line checks that the guest ends up with the host's code.
            DedicatedSessionClient guest = Connect("Beta", JoinIntent.Join, host.JoinCode.ToLowerInvariant());

            Assert.Equal(host.JoinCode, guest.JoinCode);
            // The host learns of the guest only from a later snapshot, so its count is polled. The
            // guest's own count is checked without waiting.
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Count == 2));
            Assert.Equal(2, guest.Room.Count);
            Assert.True(host.Room.TryGet(guest.LocalClientId, out PlayerLobbyState seen));
            Assert.Equal("Beta", seen.DisplayName.ToString());
            Assert.False(seen.IsHost);
            Assert.Equal(host.LocalClientId, guest.Room.HostClientId);
            // The guest's session is the game's authority now: the server decides, the host is someone else.
            Assert.True(NetworkAuthority.IsSessionActive);
            Assert.False(NetworkAuthority.IsAuthority);
            Assert.False(NetworkAuthority.IsRoomHost);
            Assert.Equal(guest.LocalClientId, NetworkAuthority.LocalClientId);
        }

        [Fact]
        public void AWrongCodeGetsTheRejectMessage()
        {
            // A room is created first, so the only thing wrong with the stranger's join is the
            // code.
            Connect("Alpha", JoinIntent.Create, null);
            DedicatedSessionClient stranger = NewClient();

            SessionResult result = Await(stranger.ConnectAsync("Gamma", JoinIntent.Join, "ZZZZZZ"));

            Assert.False(result.Success);
            // The error string is exactly the mapper's user message for RoomNotFound.
            Assert.Equal(DisconnectReasonMapper.ToUserMessage(RejectReason.RoomNotFound), result.Error);
            Assert.False(stranger.IsWelcomed);
            // LastEndDetail begins with the reject text followed by the reason's name.
            Assert.StartsWith("거절 RoomNotFound", stranger.LastEndDetail);
        }

        [Fact]
        public void ReadyShowsInTheNextSnapshotOnBothSides()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            DedicatedSessionClient guest = Connect("Beta", JoinIntent.Join, host.JoinCode);
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Count == 2));
            // The version is taken before the request, so the wait below only ends on a snapshot
            // that came later.
            uint before = host.Room.Version;

            // RoomSession.Current is the guest's session here, the last one Connect set, so it is
            // the guest that becomes ready.
            RoomSession.Current.Roster.RequestReady(true);

            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Version > before));
            Assert.True(host.Room.TryGet(guest.LocalClientId, out PlayerLobbyState seen) && seen.IsReady);
            Assert.True(CoreFixture.RunUntilRealtime(() => guest.Room.TryGet(guest.LocalClientId, out PlayerLobbyState own) && own.IsReady));
            // The guest is the only guest in the room, so its ready flag alone makes
            // AllGuestsReady true.
            Assert.True(host.Room.AllGuestsReady());
        }

        [Fact]
        public void AKickedGuestIsToldWhyAndLeavesTheRoom()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            DedicatedSessionClient guest = Connect("Beta", JoinIntent.Join, host.JoinCode);
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Count == 2));
            string ended = null;
            // The handler stores the reason string the client reports when its session ends.
            guest.OnEnded += reason => ended = reason;

            // The kick goes through a room session built on the host's client, because the
            // process-wide session belongs to the guest.
            new DedicatedRoomSession(host).RequestKick(guest.LocalClientId);

            Assert.True(CoreFixture.RunUntilRealtime(() => ended != null && host.Room.Count == 1));
            Assert.Equal(DisconnectReasonMapper.Kicked, ended);
            Assert.False(guest.IsWelcomed);
            // After a kick the guest is neither welcomed nor resuming. The final test shows that a
            // timeout, by contrast, keeps a resume going.
            Assert.False(guest.IsResuming);
        }

        [Fact]
        public void AChatLineReachesTheOtherPlayer()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            Connect("Beta", JoinIntent.Join, host.JoinCode);
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Count == 2));
            var lines = new List<string>();
            // Each received line is stored as "name: text", which lets one comparison check both
            // the sender and the body.
            Action<string, string> received = (name, text) => lines.Add(name + ": " + text);
            RoomChat.Received += received;
            try
            {
                // The line goes out through the active session, which is the guest "Beta". The
                // text is sent with surrounding spaces, and the assertion below expects it without
                // them.
                Assert.True(RoomChat.Send("  안녕하세요  "));
                // The server sends the line back to every member, the sender included: two copies
                // mean the other client has it as well.
                Assert.True(CoreFixture.RunUntilRealtime(() => lines.Count == 2));
                Assert.All(lines, line => Assert.Equal("Beta: 안녕하세요", line));
            }
            finally
            {
                // Received is a static event, so the handler is removed even when an assertion
                // throws. Otherwise it would go on collecting in later tests.
                RoomChat.Received -= received;
            }
        }

        [Fact]
        public void VoiceOfferAndAnswerPassBetweenThePlayers()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            DedicatedSessionClient guest = Connect("Beta", JoinIntent.Join, host.JoinCode);
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Count == 2));
            var signals = new List<VoiceSignalMessage>();
            Action<VoiceSignalMessage> received = signals.Add;
            VoiceSignal.Received += received;
            try
            {
                // The guest is the active session here, so it offers; the host answers on its own link.
                VoiceSignalMessage offer = VoiceSignalMessage.Description(VoiceSignalKind.Offer, "v=0 offer");
                // The offer is addressed to the host's id and goes through the guest's active
                // session. The signal that arrives carries the guest's id as its sender.
                Assert.True(VoiceSignal.Send(host.LocalClientId, in offer));
                Assert.True(CoreFixture.RunUntilRealtime(() => signals.Count == 1));
                Assert.Equal(VoiceSignalKind.Offer, signals[0].Kind);
                Assert.Equal(guest.LocalClientId, signals[0].FromClientId);
                Assert.Equal("v=0 offer", signals[0].Sdp);

                VoiceSignalMessage answer = VoiceSignalMessage.Description(VoiceSignalKind.Answer, "v=0 answer");
                // The host answers by sending an Envelope straight through its own client, with
                // the request addressed to the guest.
                host.Send(new Envelope { VoiceSignalRequest = VoiceSignal.ToRequest(guest.LocalClientId, in answer) });
                Assert.True(CoreFixture.RunUntilRealtime(() => signals.Count == 2));
                Assert.Equal(VoiceSignalKind.Answer, signals[1].Kind);
                Assert.Equal(host.LocalClientId, signals[1].FromClientId);
                Assert.Equal("v=0 answer", signals[1].Sdp);
            }
            finally
            {
                // The handler is unhooked from the static event, as in the chat test.
                VoiceSignal.Received -= received;
            }
        }

        [Fact]
        public void ServerBlocksReachTheStageWorldAndShopMirrorsAndAnOlderStageBlockIsDropped()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            // The test waits for generation 1, so the pushed blocks arrive after the initial
            // waiting-room directive has been handled.
            Assert.True(CoreFixture.RunUntilRealtime(() => host.SceneGeneration == 1));
            var road = new RoadCells { Version = 1 };
            road.Cells.Add(new RoadCell { X = 3, Y = 4, Shape = 1, Rotation = 2 });

            // The sequence is stage version 2, road version 1, shop version 1, then a stale stage
            // version 1 and finally road version 2.
            Push(host.LocalClientId, new Envelope { StageState = new StageState { Version = 2, State = 1, KingMood = 40, KingMaxMood = 100 } });
            Push(host.LocalClientId, new Envelope { RoadCells = road });
            Push(host.LocalClientId, new Envelope { ShopState = new ShopState { Version = 1 } });
            // Sent after the newer block, the older one must not wind the stage back.
            Push(host.LocalClientId, new Envelope { StageState = new StageState { Version = 1, State = 3, KingMood = 5 } });
            Push(host.LocalClientId, new Envelope { RoadCells = new RoadCells { Version = 2 } });

            // Road version 2 is sent last, so the test waits for it before reading the other
            // mirrors.
            Assert.True(CoreFixture.RunUntilRealtime(() => host.World.Version == 2));
            // State 1, mood 40 and max mood 100 all come from the version-2 stage block. The stale
            // block's State 3 and mood 5 do not appear.
            Assert.Equal(1, host.Stage.StageState);
            Assert.Equal(40, host.Stage.KingMood);
            Assert.Equal(100, host.Stage.KingMaxMood);
            Assert.Equal(1, host.Stage.Applied);
            Assert.Equal(1U, host.Shop.Snapshot.Version);
        }

        [Fact]
        public void AResultsDirectiveWaitsForTheRunStats()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            Assert.True(CoreFixture.RunUntilRealtime(() => GameManager.Instance.SceneFlow.CurrentAdditiveScene == SceneId.WaitingRoom));

            // The Result directive is pushed with generation 2 and no run stats.
            Push(host.LocalClientId, new Envelope { LoadScene = new LoadScene { SceneId = (int)SceneId.Result, Generation = 2 } });
            // A block sent after the directive shows when the directive has been read.
            Push(host.LocalClientId, new Envelope { ShopState = new ShopState { Version = 1 } });
            // Once the shop snapshot exists, the directive sent before it has been read. The 30
            // extra frames then show that the scene and generation stay unchanged while the client
            // waits.
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Shop.Snapshot != null));
            PlayerLoopHost.RunFrames(30);
            Assert.Equal(SceneId.WaitingRoom, GameManager.Instance.SceneFlow.CurrentAdditiveScene);
            Assert.Equal(1U, host.SceneGeneration);

            var stats = new RunStats { ElapsedSeconds = 61 };
            stats.Entries.Add(new RunStatsEntry { Seat = 0, DisplayName = "Alpha", Stone = 5 });
            // The stats give 61 seconds and one entry for seat 0. Once they arrive, the held
            // directive is carried out: the scene becomes Result, the generation becomes 2 and a
            // ready reply for that generation is logged.
            Push(host.LocalClientId, new Envelope { RunStats = stats });

            Assert.True(CoreFixture.RunUntilRealtime(() => GameManager.Instance.SceneFlow.CurrentAdditiveScene == SceneId.Result));
            Assert.True(host.RunStats.HasResults);
            Assert.Equal(2U, host.SceneGeneration);
            Assert.True(CoreFixture.RunUntilRealtime(() => ServerLog().Contains($"client {host.LocalClientId} ready in scene {(int)SceneId.Result} (generation 2)")));
        }

        [Fact]
        public void ADirectiveForANumberThatIsNoSceneIsAnsweredWithSceneFailed()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            Assert.True(CoreFixture.RunUntilRealtime(() => GameManager.Instance.SceneFlow.CurrentAdditiveScene == SceneId.WaitingRoom));

            // The number 999 names no SceneId. The client answers SceneFailed with the pushed
            // number and generation, and it stays in the waiting room.
            Push(host.LocalClientId, new Envelope { LoadScene = new LoadScene { SceneId = 999, Generation = 2 } });

            Assert.True(CoreFixture.RunUntilRealtime(() => ServerLog().Contains($"client {host.LocalClientId} failed scene 999 (generation 2)")));
            Assert.Equal(SceneId.WaitingRoom, GameManager.Instance.SceneFlow.CurrentAdditiveScene);
        }

        [Fact]
        public void DuringAChallengeResumeATimeoutTriesAgainAndAKickEndsTheSession()
        {
            DedicatedSessionClient host = Connect("Alpha", JoinIntent.Create, null);
            var hostRoom = new DedicatedRoomSession(host);
            // Challenge mode is set before the guest joins and is confirmed through the host's
            // room snapshot.
            hostRoom.RequestMode(RunMode.Challenge);
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Mode == RunMode.Challenge));
            DedicatedSessionClient guest = Connect("Beta", JoinIntent.Join, host.JoinCode);
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.Count == 2));
            // As before, the current session is the guest's, so this readies the guest and lets
            // the host start the parade.
            RoomSession.Current.Roster.RequestReady(true);
            Assert.True(CoreFixture.RunUntilRealtime(() => host.Room.AllGuestsReady()));
            hostRoom.StartParade();
            // The parade's scene directive moves the shared flow to Challenge and brings the guest
            // to generation 2.
            Assert.True(CoreFixture.RunUntilRealtime(() => GameManager.Instance.SceneFlow.CurrentAdditiveScene == SceneId.Challenge
                && guest.SceneGeneration == 2));
            // The run and its stage as the server would send them once the challenge is under way.
            Push(guest.LocalClientId, new Envelope { RunState = new RunState
            {
                Context = new AdvanceContext { RunId = 1, AttemptId = 1 }, Mode = RunMode.Challenge, Version = 1
            } });
            Push(guest.LocalClientId, new Envelope { StageState = new StageState { Version = 1, State = 1 } });
            Assert.True(CoreFixture.RunUntilRealtime(() => guest.Advance.Session.IsChallengeRun && guest.Stage.StageState == 1));
            // The guest's id is captured as the seat to drop, answer and kick, since the server
            // log and later pushes refer to it.
            ulong seat = guest.LocalClientId;
            string ended = null;
            guest.OnEnded += reason => ended = reason;

            Assert.True(server.Drop(seat));
            Assert.True(CoreFixture.RunUntilRealtime(() => guest.IsResuming));
            Assert.True(CoreFixture.RunUntilRealtime(() => ServerLog().Contains($"client {seat} resumed")));
            Assert.True(CoreFixture.RunUntilRealtime(() => guest.IsWelcomed && guest.PendingIncoming == 0));

            // A server timeout while resuming keeps the resume going: the guest comes back once more.
            Push(seat, new Envelope { Disconnect = new Disconnect { Reason = DisconnectReason.Timeout } });
            // Splitting on "client {seat} resumed" gives 3 pieces when the text holds two such
            // lines: the first resume and one more after the timeout. The wait is given 15 as its
            // limit.
            Assert.True(CoreFixture.RunUntilRealtime(() => ServerLog().Split($"client {seat} resumed").Length == 3, 15));
            Assert.True(guest.IsResuming);
            Assert.Null(ended);

            // A kick while resuming ends the session at once with the kick's message.
            hostRoom.RequestKick(seat);
            Assert.True(CoreFixture.RunUntilRealtime(() => ended != null));
            Assert.Equal(DisconnectReasonMapper.Kicked, ended);
            // The kick ends the session at once. Resume stops, the welcome is gone, and OnEnded
            // reports the kick message.
            Assert.False(guest.IsResuming);
            Assert.False(guest.IsWelcomed);
        }
    }
}
