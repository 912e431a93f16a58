/*
 * Decides whether starting the parade from a waiting room should first show the solo guide.
 * Request starts at once unless the local host is alone, the guide is not hidden and this room was
 * not already acknowledged. In that case it keeps the room pending and returns true so the caller
 * can show the guide. Continue starts the parade only if the pending room is still eligible and
 * unchanged, then remembers it as acknowledged.
 */
using CallaDex.Network;
namespace CallaDex.UI
{
    public sealed class SoloGuideDeparture
    {
        IRoomSession pending, acknowledgedRoom;
        string roomCode, acknowledgedCode;
        ulong owner, acknowledgedOwner;
        public bool IsPending { get { return pending != null; } }
        /// <summary>
        /// Eligible only for an active room with a ready roster, in the waiting phase, not started
        /// and with no departure deadline, where the local client is host and every guest is ready.
        /// </summary>
        public static bool CanStart(IRoomSession room) { return room?.IsActive == true && room.IsRosterReady && room.Phase == RoomPhase.WaitingRoom && !room.GameStarted && room.DepartureDeadline == null && room.Roster.TryGet(room.LocalClientId, out var local) && local.IsHost && room.Roster.AllGuestsReady(); }
        public bool CanContinue { get { return CanStart(pending) && pending.Roster.Count == 1 && pending.JoinCode == roomCode && pending.LocalClientId == owner; } }
        public bool Request(IRoomSession room, bool hidden)
        {
            if (IsPending || !CanStart(room)) return false;
            bool alreadyAcknowledged = ReferenceEquals(room, acknowledgedRoom) && room.JoinCode == acknowledgedCode && room.LocalClientId == acknowledgedOwner;
            // Returns false both after starting directly and after refusing, so true means only
            // "guide needed".
            if (room.Roster.Count != 1 || hidden || alreadyAcknowledged) { room.StartParade(); return false; }
            pending = room; roomCode = room.JoinCode; owner = room.LocalClientId; return true;
        }
        public void Continue()
        {
            // Cancel runs before the check so the pending state clears even when the room can no
            // longer start.
            bool canStart = CanContinue; var departing = pending; Cancel(); if (!canStart) return;
            acknowledgedRoom = departing; acknowledgedCode = departing.JoinCode; acknowledgedOwner = departing.LocalClientId;
            departing.StartParade();
        }
        public void Cancel() { pending = null; roomCode = null; }
    }
}
