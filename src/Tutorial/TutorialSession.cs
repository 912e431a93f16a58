/*
 * On Start, registers each PlayerCarry in the scene that is not under a TutorialBot into the
 * GameManager's player session. Each entry gets a seat-based name and the configured inventory
 * capacity, and is optionally set ready. OnDestroy removes only those seats. Without a GameManager
 * or session, nothing is registered.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Tutorial
{
    /// <summary>
    /// 튜토리얼 씬에 배치된 플레이어를 세션 로스터에 등록하고,
    /// 씬이 사라질 때 등록한 자리를 다시 내린다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class TutorialSession : MonoBehaviour
    {
        [Tooltip("등록하는 플레이어의 소지 한도. StageSandboxBootstrap 의 같은 값과 맞춘다.")]
        [SerializeField, Min(1)] private int inventoryCapacity = 3;
        [Tooltip("등록 직후 준비 완료로 둔다. 단독 실행의 autoReady 와 같은 뜻이다.")]
        [SerializeField] private bool autoReady = true;

        private const string LogTag = "TutorialSession";

        private PlayerSessionManager session;
        private readonly List<int> registered = new();

        private void Start()
        {
            var gm = GameManager.Instance;
            if (gm == null || gm.PlayerSession == null) return;
            session = gm.PlayerSession;

            // 씬에 미리 배치된 사람들을 로스터에 올린다. 봇은 올리지 않는다.
            foreach (var target in Object.FindObjectsByType<PlayerCarry>(
                         FindObjectsInactive.Include, FindObjectsSortMode.None))
            {
                if (target == null || target.GetComponentInParent<TutorialBot>() != null)
                    continue;
                int seat = target.PlayerId;
                // Seats already added here or already in the session are skipped. A duplicate
                // PlayerId registers once, and existing entries are neither replaced nor later
                // removed.
                if (registered.Contains(seat) || session.FindBySeat(seat) != null) continue;
                session.AddPlayer(new PlayerInfo
                {
                    PlayerId = seat,
                    DisplayName = $"Tutorial {seat}",
                    InventoryCapacity = inventoryCapacity,
                });
                registered.Add(seat);
                if (autoReady) session.SetReady(seat, true);
            }

            Debug.Log($"{LogTag}: 상주 로스터에 플레이어 {registered.Count}명 등록.", this);
        }

        /// <summary>
        /// Only seats this component added are removed.
        /// </summary>
        private void OnDestroy()
        {
            if (session == null) return;
            for (int i = 0; i < registered.Count; i++)
                session.RemovePlayer(registered[i]);
            registered.Clear();
            session = null;
        }
    }
}
