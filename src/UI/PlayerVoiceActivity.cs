/*
 * Keeps a process-wide set of client ids that are currently speaking, and raises Changed only when
 * a client's state actually flips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.UI
{
    // 누가 말하고 있는지를 아바타 쪽에 알리기 위한 상태.
    public static class PlayerVoiceActivity
    {
        private static readonly HashSet<ulong> speaking = new HashSet<ulong>();

        public static event Action<ulong, bool> Changed;

        public static bool IsSpeaking(ulong clientId) => speaking.Contains(clientId);

        public static void SetSpeaking(ulong clientId, bool value)
        {
            // Add and Remove return false when nothing changes, so repeating the same value raises
            // no event.
            if (value ? !speaking.Add(clientId) : !speaking.Remove(clientId)) return;
            Changed?.Invoke(clientId, value);
        }

        public static void Clear()
        {
            // Iterates over a copy, because SetSpeaking removes entries from the set during the
            // loop.
            foreach (var clientId in new List<ulong>(speaking)) SetSpeaking(clientId, false);
        }

        /// <summary>
        /// Empties the set and drops subscribers when the runtime initializes, so static state does
        /// not carry over between play sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Reset()
        {
            speaking.Clear();
            Changed = null;
        }
    }
}
