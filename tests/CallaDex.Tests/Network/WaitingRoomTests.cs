/*
 * Tests the waiting room rules that the host's LobbyRoster keeps. OpenRoomWithGuest starts the
 * game, hosts a direct room, loads the waiting room and has a second in-process peer join; it
 * returns the director once the roster holds two entries, and CloseRoom undoes all of this. RPC
 * handlers are called directly on the host's roster, with RpcParams naming the guest as sender, so
 * each test sees the host's decision at once. The rules covered are readiness tied to the settings
 * version, settings that change only at the host's request, and the relay of chat and voice
 * signals.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Tests.Core;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using RoomPhase = CallaDex.Network.RoomPhase;
using VoiceSignalKind = CallaDex.Network.VoiceSignalKind;
using VoiceSignalMessage = CallaDex.Network.VoiceSignalMessage;

namespace CallaDex.Tests.Network
{
    [Collection("Engine")]
    public class WaitingRoomTests
    {
        /// <summary>
        /// The game's own start hosts a room and opens the waiting room; a guest of the same process
        /// joins it. Returns the director of the session root.
        /// </summary>
        internal static SessionDirector OpenRoomWithGuest(out GameManager manager, out SessionTests.Peer guest)
        {
            CoreFixture.Reset();
            manager = CoreFixture.Start();
            guest = SessionTests.NewPeer("RoomGuest", 7777);
            // The guest stands for another process: scene changes of this one leave it alone.
            Object.DontDestroyOnLoad(guest.Root);
            // In this process the host's connection stays the active one (the newcomer's Awake took it).
            typeof(ConnectionManager).GetField("active", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, manager.Connection);
            Assert.True(SessionTests.Await(manager.Connection.HostAsync(SessionMode.Direct)).Success);
            Assert.True(manager.SceneFlow.LoadScene(SceneId.WaitingRoom));
            SessionDirector director = Object.FindAnyObjectByType<SessionDirector>();
            // Copied into a local because C# does not let a lambda capture an out parameter.
            GameManager started = manager;
            Assert.True(PlayerLoopHost.RunUntil(() => director.CurrentPhase == RoomPhase.WaitingRoom
                && !started.SceneFlow.IsTransitioning, 600));
            SessionResult joined = SessionTests.Await(guest.Connection.JoinAsync("127.0.0.1:7777", SessionMode.Direct, awaitApproval: true));
            Assert.True(joined.Success, joined.Error);
            PlayerLoopHost.RunFrames(2);
            // The roster holds two entries, the host and the guest, before the director is handed
            // back.
            Assert.Equal(2, director.Roster.Count);
            return director;
        }

        internal static void CloseRoom(GameManager manager, SessionTests.Peer guest)
        {
            // The null-conditional calls let this run from finally even when setup failed before
            // the manager or the guest was assigned; the guest leaves first, then the host.
            guest?.Connection.Leave();
            manager?.Connection.Leave();
            PlayerLoopHost.RunFrames(2);
            // Only the guest's root is destroyed here; the manager's objects are not touched.
            if (guest != null) Object.DestroyImmediate(guest.Root);
        }

        [Fact]
        public void GuestReadiesAndOnlyTheHostsSettingsRequestChangesTheRoomAndUnreadiesIt()
        {
            GameManager manager = null;
            SessionTests.Peer guest = null;
            var notices = new List<RoomNotice>();
            Action<RoomNotice, string> onNotice = (notice, _) => notices.Add(notice);
            var requests = new List<ulong>();
            Action<ulong, Envelope> onRequest = (sender, _) => requests.Add(sender);
            NgoAdvanceLink hostLink = null;
            try
            {
                SessionDirector director = OpenRoomWithGuest(out manager, out guest);
                LobbyRoster roster = director.Roster;
                RoomChat.NoticeReceived += onNotice;
                ulong guestId = guest.Netcode.LocalClientId;
                var fromGuest = new RpcParams { Receive = new RpcReceiveParams { SenderClientId = guestId } };
                // The guest readies against the current settings version, so AllGuestsReady holds
                // before any settings change.
                roster.RequestReadyToggleRpc(true, roster.SettingsVersion, fromGuest);
                Assert.True(roster.AllGuestsReady());

                // A guest's settings request crosses the advance link to the host, which refuses it.
                hostLink = NgoAdvanceLink.For((NetworkManager)typeof(ConnectionManager)
                    .GetField("netcode", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager.Connection));
                hostLink.RequestReceived += onRequest;
                NgoAdvanceLink.For(guest.Netcode).SendToAuthority(new Envelope
                {
                    SetRoomSettings = new SetRoomSettings { FriendlyFire = true, Mode = RunMode.Challenge, ExpectedVersion = roster.SettingsVersion }
                });
                // Three frames are pumped so the guest's envelope reaches the host's link.
                PlayerLoopHost.RunFrames(3);
                // The request is seen as coming from the guest, converted to an advance player id,
                // yet friendly fire, mode and readiness all stay as they were.
                Assert.Equal(new[] { AdvancePlayerId.FromNgo(guestId) }, requests);
                Assert.False(roster.FriendlyFire);
                Assert.Equal(RunMode.Campaign, roster.Mode);
                Assert.True(roster.AllGuestsReady());

                // The host's own requests change the room: each bumps the version and un-readies everyone.
                roster.RequestMode(RunMode.Challenge);
                Assert.Equal(RunMode.Challenge, roster.Mode);
                Assert.False(roster.AllGuestsReady());
                roster.RequestFriendlyFire(true);
                Assert.True(roster.FriendlyFire);
                Assert.Equal(2u, roster.SettingsVersion);
                // Only the friendly-fire change produces a notice for this handler; the mode
                // change adds none.
                Assert.Equal(new[] { RoomNotice.FriendlyFireOn }, notices);

                // A ready built on settings the guest has not seen is refused.
                roster.RequestReadyToggleRpc(true, 1u, fromGuest);
                Assert.False(roster.AllGuestsReady());
                roster.RequestReadyToggleRpc(true, roster.SettingsVersion, fromGuest);
                Assert.True(roster.AllGuestsReady());
            }
            finally
            {
                RoomChat.NoticeReceived -= onNotice;
                if (hostLink != null) hostLink.RequestReceived -= onRequest;
                CloseRoom(manager, guest);
            }
        }

        [Fact]
        public void TheHostsRosterRelaysAGuestsChatAndVoiceSignal()
        {
            GameManager manager = null;
            SessionTests.Peer guest = null;
            var chat = new List<string>();
            Action<string, string> onChat = (name, text) => chat.Add(name + ": " + text);
            var voice = new List<VoiceSignalMessage>();
            Action<VoiceSignalMessage> onVoice = voice.Add;
            try
            {
                SessionDirector director = OpenRoomWithGuest(out manager, out guest);
                LobbyRoster roster = director.Roster;
                RoomChat.Received += onChat;
                VoiceSignal.Received += onVoice;
                ulong guestId = guest.Netcode.LocalClientId;
                var fromGuest = new RpcParams { Receive = new RpcReceiveParams { SenderClientId = guestId } };
                Assert.True(roster.TryGet(guestId, out PlayerLobbyState entry));

                // Chat goes out under the sender's roster name, at most once a second.
                roster.SendChatRpc(new FixedString512Bytes("가자"), fromGuest);
                roster.SendChatRpc(new FixedString512Bytes("또"), fromGuest);
                // Only the first of the two back-to-back messages reaches the handler, formatted
                // as the roster's display name, a colon, then the text.
                Assert.Equal(new[] { entry.DisplayName + ": 가자" }, chat);

                // A voice offer reaches its target marked with the sender the host saw; one a guest
                // addresses to itself is dropped.
                roster.SendVoiceSignalRpc(guestId, (int)VoiceSignalKind.Offer, "v=0", null, null, 0, fromGuest);
                roster.SendVoiceSignalRpc(NetworkManager.ServerClientId, (int)VoiceSignalKind.Offer, "v=0", null, null, 0, fromGuest);
                VoiceSignalMessage offer = Assert.Single(voice);
                Assert.Equal(guestId, offer.FromClientId);
                Assert.Equal(VoiceSignalKind.Offer, offer.Kind);
                Assert.Equal("v=0", offer.Sdp);
            }
            finally
            {
                RoomChat.Received -= onChat;
                VoiceSignal.Received -= onVoice;
                CloseRoom(manager, guest);
            }
        }
    }
}
