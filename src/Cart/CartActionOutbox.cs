/*
 * Sends cart action requests from the client to the authority over the current advance link. Each
 * request gets a number from a counter, and the returned id can be matched against a later result.
 */
using CallaDex.Network.Proto;
using CallaDex.Network.Advance;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 상호작용 표현이 서버 권한의 기능 마차에 보내는 요청 — 확장 메시지
    /// CartActionRequest 한 길이다.
    /// </summary>
    public static class CartActionOutbox
    {
        private static uint lastRequestId;

        /// <summary>
        /// Resets the counter when Unity registers subsystems, so a new play session numbers
        /// requests from 1 again. Pre-increment means the first id sent is 1.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            lastRequestId = 0;
        }

        /// <summary>요청을 보내고 식별자를 돌려준다.</summary>
        public static uint Send(CartKind kind, CartAction action)
        {
            IAdvanceLink link = AdvanceLink.Current;
            uint id = ++lastRequestId;
            link.SendToAuthority(new Envelope
            {
                Reliable = true,
                CartActionRequest = new CartActionRequest
                {
                    Context = link.Session.Context,
                    RequestId = id,
                    CartKind = (int)kind,
                    Action = action
                }
            });
            return id;
        }
    }
}
