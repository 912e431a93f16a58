/*
 * Shared network enums for characters, relay transports, room leave reasons, notices and phases,
 * session modes and states, and team and voice signals, all with explicit values.
 */
namespace CallaDex.Network
{
    /// <summary>
    /// Eight characters at 0 to 7; Fox is 0, so a default CharacterId is Fox, and an int outside 0
    /// to 7 cast here names no character.
    /// </summary>
    public enum CharacterId
    {
        Fox = 0,
        Rabbit = 1,
        Cat = 2,
        Rodent = 3,
        RedPanda = 4,
        Lizard = 5,
        Platypus = 6,
        Axolotl = 7
    }

    public enum RelayConnectionType
    {
        Dtls = 0,
        Udp = 1,
        Wss = 2
    }

    public enum RoomLeaveReason
    {
        Quit = 0,
        ToMenu = 1,
        AppQuit = 2
    }

    public enum RoomNotice
    {
        None = 0,
        Joined = 1,
        Left = 2,
        Kicked = 3,
        FriendlyFireOn = 4,
        FriendlyFireOff = 5
    }

    public enum RoomPhase
    {
        None = 0,
        WaitingRoom = 1,
        Departing = 2,
        Stage = 3
    }

    public enum SessionMode
    {
        Relay = 0,
        Direct = 1,
        Dedicated = 2
    }

    public enum SessionState
    {
        Offline = 0,
        Connecting = 1,
        Room = 2,
        InGame = 3
    }

    /// <summary>
    /// Ping is 0, so a default TeamSignalKind reads as Ping rather than as no signal, unlike
    /// VoiceSignalKind, whose 0 is None.
    /// </summary>
    public enum TeamSignalKind
    {
        Ping = 0,
        Stone = 1,
        Sand = 2,
        Road = 3,
        Bridge = 4,
        Help = 5,
        No = 6,
        Yes = 7,
        Swear = 8
    }

    public enum VoiceSignalKind
    {
        None = 0,
        Offer = 1,
        Answer = 2,
        IceCandidate = 3,
        HangUp = 4
    }
}
