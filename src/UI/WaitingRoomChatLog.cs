/*
 * Keeps a rolling log of at most 50 lines that mixes player chat with system notices, exposed as
 * one newline-joined string. Observe compares each member snapshot with the previous one to
 * announce joins, leaves, ready changes, gaining host and departure changes. Revision increases on
 * every added line and on Clear, so a reader can tell when Text changed.
 */
using System.Collections.Generic;
using CallaDex.Network;

namespace CallaDex.UI
{
    public sealed class WaitingRoomChatLog
    {
        /// <summary>
        /// Append drops the oldest line once the log is over this size; adding a 51st line removes
        /// the first.
        /// </summary>
        public const int Capacity = 50;
        private readonly Queue<string> lines = new Queue<string>();
        private Dictionary<ulong, Member> members = new Dictionary<ulong, Member>();
        private bool initialized;
        private RoomPhase phase;

        public readonly struct Member
        {
            public readonly ulong Id; public readonly string Name;
            public readonly bool Ready; public readonly bool Host;
            public Member(ulong id, string name, bool ready, bool host)
            { Id = id; Name = RoomChatRules.DisplayName(name); Ready = ready; Host = host; }
        }
        public int Revision { get; private set; }
        public int Count => lines.Count;
        public string Text => string.Join("\n", lines);
        /// <summary>
        /// Resetting initialized makes the next Observe post the welcome line again instead of
        /// announcing every member as newly joined.
        /// </summary>
        public void Clear() { lines.Clear(); members.Clear(); initialized = false; phase = RoomPhase.None; Revision++; }
        public void Chat(string name, string text)
        { if (RoomChatRules.IsValid(text)) Append(RoomChatRules.DisplayName(name) + ": " + text); }
        // 일반 채팅과 시스템 공지를 한 목록에 넣되 접두어로 시각 구분한다.
        public void System(string text) => Append("[시스템] " + text);
        private void Append(string text)
        { lines.Enqueue(text); while (lines.Count > Capacity) lines.Dequeue(); Revision++; }
        /// <summary>
        /// The first call only posts the welcome line. After that, it reports who left, who joined,
        /// ready changes and newly gained host. For phases, it posts a notice on entering
        /// departure, and on going from departure back to the waiting room. Duplicate ids in the
        /// snapshot keep their last entry.
        /// </summary>
        public void Observe(IEnumerable<Member> snapshot, RoomPhase currentPhase)
        {
            var next = new Dictionary<ulong, Member>();
            foreach (var m in snapshot) next[m.Id] = m;
            if (!initialized) System("대기실에 입장했습니다. Enter로 팀원들과 대화하세요.");
            else
            {
                foreach (var old in members.Values)
                    if (!next.ContainsKey(old.Id)) System(old.Name + " 님이 퇴장했습니다.");
                foreach (var now in next.Values)
                    if (!members.TryGetValue(now.Id, out var old)) System(now.Name + " 님이 입장했습니다.");
                    else { if (old.Ready != now.Ready) System(now.Name + " 님이 준비를 " + (now.Ready ? "완료" : "취소") + "했습니다.");
                        if (!old.Host && now.Host) System(now.Name + " 님이 방장이 되었습니다."); }
                if (phase != currentPhase)
                    if (currentPhase == RoomPhase.Departing) System("곧 출발합니다. 채팅 입력을 마칩니다.");
                    else if (phase == RoomPhase.Departing && currentPhase == RoomPhase.WaitingRoom) System("출발이 취소되었습니다. 다시 준비해 주세요.");
            }
            // Storing this snapshot and phase makes the next call compare against them.
            initialized = true; members = next; phase = currentPhase;
        }
    }
}
