/*
 * Lets a stage scene run alone in Play mode. Awake removes stray carriages and finds or creates
 * the StageContext and PlayerSessionManager. Because Awake runs first, Start always has a session
 * to fill. Start does nothing when GameManager already holds a session. Otherwise it registers one
 * PlayerInfo per distinct PlayerCarry id, binds the session to the context and, if autoReady is
 * on, marks every registered player ready.
 */
using System.Collections.Generic;
using UnityEngine;
using CallaDex.Core;
using CallaDex.Player;

namespace CallaDex.Stage
{
    /// <summary>
    /// 스테이지를 StageSelectWindow 없이 단독으로 에디터에서 플레이하기 위한 샌드박스 부트스트랩.
    /// 씬에 직접 두고 Play를 누르면 동작한다.
    ///
    /// 상주 세션이 없을 때 씬의 PlayerCarry마다 PlayerInfo를 채워 세션을 만들고
    /// StageContext에 세션을 바인딩한다.
    /// </summary>
    public class StageSandboxBootstrap : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("이 스테이지의 StageContext. 비우면 씬에서 찾는다.")]
        [SerializeField] private StageContext stageContext;

        [Tooltip("세션 정본. 비우면 씬에서 찾고, 그래도 없으면 이 오브젝트에 하나 만든다.")]
        [SerializeField] private PlayerSessionManager playerSession;

        [Header("Options")]
        [Tooltip("등록하는 플레이어의 소지 한도.")]
        [SerializeField][Min(1)] private int inventoryCapacity = 3;

        [Tooltip("켜면 ReadyZone 을 밟지 않아도 등록 직후 전원을 준비 완료로 처리해 스테이지가 바로 시작된다.")]
        [SerializeField] private bool autoReady = true;

        private void Awake()
        {
            RemoveLegacyStandaloneCarriages();

            if (stageContext == null)
            {
                stageContext = FindAnyObjectByType<StageContext>();
            }

            if (playerSession == null)
            {
                playerSession = FindAnyObjectByType<PlayerSessionManager>();
            }

            if (playerSession == null)
            {
                // Added to this object so Start never sees a null session.
                playerSession = gameObject.AddComponent<PlayerSessionManager>();
            }
        }

        /// <summary>
        /// 씬에 KingTrain이 있으면 그 밖에 따로 놓인 옛 KingCarriage 본체를 지운다.
        /// </summary>
        private static void RemoveLegacyStandaloneCarriages()
        {
            GameObject train = GameObject.Find("KingTrain");
            if (train == null)
            {
                return;
            }

            // Includes inactive objects. Only objects named exactly "KingCarriage" that sit
            // outside the KingTrain hierarchy are removed. Destroy is deferred during play, while
            // DestroyImmediate is used outside it.
            foreach (KingCarriageMover mover in FindObjectsByType<KingCarriageMover>(FindObjectsInactive.Include))
            {
                if (mover == null || mover.transform.IsChildOf(train.transform) || mover.gameObject.name != "KingCarriage")
                {
                    continue;
                }

                if (Application.isPlaying)
                {
                    Destroy(mover.gameObject);
                }
                else
                {
                    DestroyImmediate(mover.gameObject);
                }
            }
        }

        private void Start()
        {
            if (GameManager.Instance != null && GameManager.Instance.PlayerSession != null)
            {
                Debug.Log("StageSandboxBootstrap: 상주 세션이 이미 있어 단독 초기화를 건너뛴다.");
                return;
            }

            // Collects each id once. For example, two PlayerCarry components with id 1 produce a
            // single player.
            var seenIds = new List<int>();
            foreach (PlayerCarry carry in FindObjectsByType<PlayerCarry>())
            {
                if (seenIds.Contains(carry.PlayerId))
                {
                    continue;
                }

                playerSession.AddPlayer(new PlayerInfo
                {
                    PlayerId = carry.PlayerId,
                    DisplayName = $"Sandbox {carry.PlayerId}",
                    InventoryCapacity = inventoryCapacity
                });
                seenIds.Add(carry.PlayerId);
            }

            if (stageContext != null)
            {
                // Only the session is bound here. The other two services are passed as null.
                stageContext.BindPersistentServices(playerSession, null, null);
            }
            else
            {
                Debug.LogWarning("StageSandboxBootstrap: StageContext 를 찾지 못해 상주 서비스를 주입하지 못했다.", this);
            }

            if (autoReady)
            {
                // Marks only the players registered above as ready.
                foreach (int id in seenIds)
                {
                    playerSession.SetReady(id, true);
                }
            }

            Debug.Log($"{nameof(StageSandboxBootstrap)}: 플레이어 {seenIds.Count}명 등록, autoReady={autoReady}.");
        }
    }
}
