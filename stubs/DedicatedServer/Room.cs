// Stand-in for the game's dedicated server: a room, its members and the room requests.
using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;

namespace CallaDex.DedicatedServerStandIn
{
    sealed class Member
    {
        public Room Room;
        public ulong ClientId;
        public int Seat;
        public bool Ready;
        public bool Microphone;
        public string DisplayName;
        public int Character;
        public string ResumeToken;
        public Connection Connection;
        public int SceneId;
        public uint SceneGeneration;
        /// <summary>The room's scene has been sent since the welcome.</summary>
        public bool SceneSent;
    }

    sealed class Room
    {
        // Scene ids the client resolves (CallaDex.Core.SceneId).
        public const int WaitingRoomScene = 8;
        public const int GameplayScene = 3;
        public const int EndlessScene = 13;
        public const int ChallengeScene = 14;
        public const int CharacterCount = 8;
        const int MaxNameLength = 20;
        const int MaxChatLength = 120;

        readonly StandInServer server;
        readonly List<Member> members = new List<Member>();

        public Room(StandInServer server, string code, int maxPlayers)
        {
            this.server = server;
            Code = code;
            MaxPlayers = maxPlayers;
        }

        public string Code { get; }
        public int MaxPlayers { get; }
        public RoomPhase Phase { get; private set; } = RoomPhase.Waiting;
        public ulong HostClientId { get; private set; }
        public uint Version { get; private set; }
        public bool FriendlyFire { get; private set; }
        public RunMode Mode { get; private set; } = RunMode.Campaign;
        public uint SettingsVersion { get; private set; } = 1;
        public int SceneId { get; private set; } = WaitingRoomScene;
        public uint Generation { get; private set; } = 1;
        public int Count => members.Count;

        public bool Contains(Member member) => members.Contains(member);

        public Member Add(ulong clientId, string displayName, string resumeToken, Connection connection)
        {
            var member = new Member
            {
                Room = this,
                ClientId = clientId,
                Seat = FreeSeat(),
                DisplayName = Name(displayName, clientId),
                Character = FreeCharacter(0, 1),
                ResumeToken = resumeToken,
                Connection = connection
            };
            members.Add(member);
            if (HostClientId == 0) HostClientId = clientId;
            Version++;
            return member;
        }

        /// <summary>The joiner already has this version in its welcome; the others get it now.</summary>
        public void AnnounceJoin(Member joined)
        {
            foreach (var member in members)
            {
                if (member == joined) continue;
                member.Connection?.Send(Notice(ChatNotice.Joined, joined));
                member.Connection?.Send(new Envelope { RoomSnapshot = Snapshot() });
            }
        }

        public bool TryResume(string token, Connection connection, out Member member)
        {
            member = members.Find(m => m.ResumeToken == token && m.Connection == null);
            if (member == null) return false;
            member.Connection = connection;
            return true;
        }

        public void Remove(Member member, ChatNotice notice)
        {
            if (!members.Remove(member)) return;
            member.Connection = null;
            if (HostClientId == member.ClientId)
            {
                HostClientId = 0;
                foreach (var other in members)
                    if (HostClientId == 0 || other.Seat < Seat(HostClientId)) HostClientId = other.ClientId;
            }
            Broadcast(Notice(notice, member));
            BroadcastSnapshot();
        }

        /// <summary>Room requests, chat and relays. False for kinds the stand-in does not serve.</summary>
        public bool Handle(Member member, Envelope envelope)
        {
            bool host = member.ClientId == HostClientId;
            switch (envelope.PayloadCase)
            {
                case Envelope.PayloadOneofCase.SetReady:
                    if (Phase == RoomPhase.Waiting && envelope.SetReady.SettingsVersion == SettingsVersion)
                        member.Ready = envelope.SetReady.Ready;
                    BroadcastSnapshot();
                    return true;
                case Envelope.PayloadOneofCase.SetCharacter:
                {
                    int character = envelope.SetCharacter.Character;
                    if (character >= 0 && character < CharacterCount && Owner(character) == null)
                        member.Character = character;
                    BroadcastSnapshot();
                    return true;
                }
                case Envelope.PayloadOneofCase.StepCharacter:
                {
                    int direction = Math.Sign(envelope.StepCharacter.Direction);
                    if (direction != 0)
                        member.Character = FreeCharacter(member.Character + direction, direction, member);
                    BroadcastSnapshot();
                    return true;
                }
                case Envelope.PayloadOneofCase.SetDisplayName:
                    member.DisplayName = Name(envelope.SetDisplayName.DisplayName, member.ClientId);
                    BroadcastSnapshot();
                    return true;
                case Envelope.PayloadOneofCase.SetMicrophone:
                    member.Microphone = envelope.SetMicrophone.Enabled;
                    BroadcastSnapshot();
                    return true;
                case Envelope.PayloadOneofCase.KickMember:
                {
                    var target = members.Find(m => m.ClientId == envelope.KickMember.ClientId);
                    if (host && target != null && target != member)
                    {
                        var connection = target.Connection;
                        if (connection != null)
                        {
                            connection.Send(new Envelope { Disconnect = new Disconnect { Reason = DisconnectReason.Kicked } });
                            connection.Member = null;
                            connection.CloseAfterFlush();
                        }
                        server.Write($"client {target.ClientId} kicked from room {Code}");
                        Remove(target, ChatNotice.Kicked);
                    }
                    else BroadcastSnapshot();
                    return true;
                }
                case Envelope.PayloadOneofCase.SetRoomSettings:
                {
                    var request = envelope.SetRoomSettings;
                    if (host && Phase == RoomPhase.Waiting && request.ExpectedVersion == SettingsVersion)
                    {
                        var mode = request.Mode != RunMode.Unspecified ? request.Mode
                            : request.Endless ? RunMode.Endless : RunMode.Campaign;
                        bool friendlyFireChanged = request.FriendlyFire != FriendlyFire;
                        Mode = mode;
                        FriendlyFire = request.FriendlyFire;
                        SettingsVersion++;
                        if (friendlyFireChanged)
                            Broadcast(Notice(FriendlyFire ? ChatNotice.FriendlyFireOn : ChatNotice.FriendlyFireOff, member));
                    }
                    BroadcastSnapshot();
                    return true;
                }
                case Envelope.PayloadOneofCase.StartParade:
                    if (host && Phase == RoomPhase.Waiting && envelope.StartParade.SettingsVersion == SettingsVersion
                        && members.TrueForAll(m => m.ClientId == HostClientId || m.Ready))
                    {
                        Phase = RoomPhase.InGame;
                        BroadcastSnapshot();
                        LoadScene(Mode == RunMode.Endless ? EndlessScene : Mode == RunMode.Challenge ? ChallengeScene : GameplayScene);
                    }
                    else BroadcastSnapshot();
                    return true;
                case Envelope.PayloadOneofCase.ReturnToRoom:
                    if (Phase != RoomPhase.Waiting)
                    {
                        Phase = RoomPhase.Waiting;
                        foreach (var other in members) other.Ready = false;
                        BroadcastSnapshot();
                        LoadScene(WaitingRoomScene);
                    }
                    else BroadcastSnapshot();
                    return true;
                case Envelope.PayloadOneofCase.ChatRequest:
                {
                    var text = (envelope.ChatRequest.Text ?? string.Empty).Trim();
                    if (text.Length == 0 || text.Length > MaxChatLength) return true;
                    Broadcast(new Envelope
                    {
                        ChatMessage = new ChatMessage { ClientId = member.ClientId, DisplayName = member.DisplayName, Text = text }
                    });
                    return true;
                }
                case Envelope.PayloadOneofCase.TeamSignalRequest:
                {
                    var request = envelope.TeamSignalRequest;
                    if (request.Generation != Generation) return true;
                    Broadcast(new Envelope
                    {
                        TeamSignalMessage = new TeamSignalMessage
                        {
                            Generation = Generation, ClientId = member.ClientId, Seat = member.Seat,
                            Kind = request.Kind, X = request.X, Y = request.Y, Z = request.Z
                        }
                    });
                    return true;
                }
                case Envelope.PayloadOneofCase.VoiceSignalRequest:
                {
                    var request = envelope.VoiceSignalRequest;
                    var target = members.Find(m => m.ClientId == request.TargetClientId);
                    target?.Connection?.Send(new Envelope
                    {
                        VoiceSignalMessage = new VoiceSignalMessage
                        {
                            FromClientId = member.ClientId, Kind = request.Kind, Sdp = request.Sdp,
                            Candidate = request.Candidate, SdpMid = request.SdpMid, SdpMlineIndex = request.SdpMlineIndex
                        }
                    });
                    return true;
                }
                default:
                    return false;
            }
        }

        public Envelope LoadSceneEnvelope() =>
            new Envelope { LoadScene = new LoadScene { SceneId = SceneId, Generation = Generation } };

        void LoadScene(int sceneId)
        {
            SceneId = sceneId;
            Generation++;
            server.Write($"room {Code} loads scene {sceneId} (generation {Generation})");
            Broadcast(LoadSceneEnvelope());
        }

        public RoomSnapshot Snapshot()
        {
            var snapshot = new RoomSnapshot
            {
                RoomCode = Code,
                Phase = Phase,
                HostClientId = HostClientId,
                MaxPlayers = (uint)MaxPlayers,
                Version = Version,
                Settings = new RoomSettings
                {
                    Endless = Mode == RunMode.Endless,
                    Mode = Mode,
                    FriendlyFire = FriendlyFire,
                    SettingsVersion = SettingsVersion
                }
            };
            foreach (var member in members)
            {
                snapshot.Members.Add(new RoomMember
                {
                    ClientId = member.ClientId,
                    Seat = member.Seat,
                    Ready = member.Ready,
                    Host = member.ClientId == HostClientId,
                    MicrophoneEnabled = member.Microphone,
                    DisplayName = member.DisplayName,
                    Character = member.Character
                });
            }
            return snapshot;
        }

        void BroadcastSnapshot()
        {
            Version++;
            Broadcast(new Envelope { RoomSnapshot = Snapshot() });
        }

        void Broadcast(Envelope envelope)
        {
            foreach (var member in members) member.Connection?.Send(envelope.Clone());
        }

        static Envelope Notice(ChatNotice notice, Member about) =>
            new Envelope { ChatMessage = new ChatMessage { ClientId = about.ClientId, DisplayName = about.DisplayName, Notice = notice } };

        int Seat(ulong clientId) => members.Find(m => m.ClientId == clientId)?.Seat ?? int.MaxValue;

        int FreeSeat()
        {
            for (int seat = 0; ; seat++)
                if (!members.Exists(m => m.Seat == seat)) return seat;
        }

        Member Owner(int character) => members.Find(m => m.Character == character);

        // First character from start on in the given direction that nobody else holds.
        int FreeCharacter(int start, int direction, Member self = null)
        {
            for (int i = 0; i < CharacterCount; i++)
            {
                int character = ((start + direction * i) % CharacterCount + CharacterCount) % CharacterCount;
                var owner = Owner(character);
                if (owner == null || owner == self) return character;
            }
            return self?.Character ?? 0;
        }

        static string Name(string requested, ulong clientId)
        {
            var name = (requested ?? string.Empty).Trim();
            if (name.Length > MaxNameLength) name = name.Substring(0, MaxNameLength);
            return name.Length > 0 ? name : $"Player {clientId}";
        }
    }
}
