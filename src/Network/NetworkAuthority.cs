/*
 * Chooses the network authority that the static shortcuts read from, and works it out again on
 * every access so that no choice is cached.
 */
using System;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>지금의 권위자. 로컬에서는 진입점을 고른다.</summary>
    public static class NetworkAuthority
    {
        /// <summary>다른 진입점의 권위자.</summary>
        public static INetworkAuthority Dedicated { get; set; }

        /// <summary>접속 관리자가 없을 때 쓰는 권위자.</summary>
        private static readonly StandaloneAuthority Standalone = new StandaloneAuthority();

        public static INetworkAuthority Current
        {
            get
            {
                // A Dedicated authority counts only while its session is active. Otherwise an
                // active ConnectionManager is used, and otherwise the standalone fallback, so
                // Current is never null.
                var d = Dedicated;
                if (d != null && d.IsSessionActive) return d;
                var nc = ConnectionManager.Active;
                if (nc != null) return nc;
                return Standalone;
            }
        }

        /// <summary>세션 없이 혼자 돌 때의 권위자.</summary>
        private sealed class StandaloneAuthority : INetworkAuthority
        {
            /// <summary>
            /// With no session, the local game is its own authority with client id 0. Its events
            /// never fire, because add and remove drop the handler.
            /// </summary>
            public bool IsAuthority => true;
            public bool IsSessionActive => false;
            public ulong LocalClientId => 0;
            public event System.Action OnAuthorityGained { add { } remove { } }
            public event Action<ulong> OnClientConnected { add { } remove { } }
            public event Action<ulong> OnClientDisconnected { add { } remove { } }
        }

        public static bool IsAuthority => Current.IsAuthority;
        public static bool IsSessionActive => Current.IsSessionActive;
        public static bool IsRoomHost => Current.IsRoomHost;
        public static ulong LocalClientId => Current.LocalClientId;
    }
}
