/*
 * OnEnable takes a gameplay-suspension scope from CursorPolicy and OnDisable disposes it, so each
 * enable and disable pair maps onto one acquire and one release.
 */
using System;

using CallaDex.Core;

using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>
    /// 켜져 있는 동안 게임플레이 입력을 멈춘다.
    /// </summary>
    public sealed class GameplayMenuGate : MonoBehaviour
    {
        private IDisposable scope;

        void OnEnable()
        {
            scope = CursorPolicy.SuspendGameplay(false);
        }

        void OnDisable()
        {
            scope?.Dispose();
            scope = null;
        }
    }
}
