/*
 * Holds the scope from CursorPolicy.SuspendGameplay(false) from construction until Dispose, which
 * disposes it once; later Dispose calls do nothing.
 */
using System;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>살아 있는 동안 로컬 게임플레이 조작을 멈춰 둔다.</summary>
    public sealed class LocalPlayerControlsSuspension : IDisposable
    {
        IDisposable scope;

        public LocalPlayerControlsSuspension(Transform player = null)
        {
            scope = CursorPolicy.SuspendGameplay(false);
        }

        public void Dispose()
        {
            scope?.Dispose();
            scope = null;
        }
    }
}
