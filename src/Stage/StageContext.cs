/*
 * Holds one stage scene's managers as serialized references and exposes most of them read-only to
 * other systems. BindPersistentServices hands the player session, upgrade point wallet and cart
 * upgrades to whichever managers are assigned. The context registers itself with GameManager when
 * enabled, retries in Start if it is not yet the active stage, and unregisters when disabled.
 */
using CallaDex.Core;
using CallaDex.Cart;
using CallaDex.Items;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 하나의 Gameplay Additive Scene 안에서 stage 시스템들이 공통으로 참조하는 World 단위.
    ///
    /// stage-local StageManager/KingManager/RoadManager/BridgeManager/ItemManager/
    /// ExecutionManager/ReadyZone/RevivalCartManager 를 묶어 두고,
    /// 영속 서비스를 이들에 연결한다.
    /// </summary>
    public class StageContext : MonoBehaviour
    {
        [SerializeField] private StageManager stageManager;
        [SerializeField] private KingManager kingManager;
        [SerializeField] private RoadManager roadManager;
        [SerializeField] private BridgeManager bridgeManager;
        [SerializeField] private ItemManager itemManager;
        [SerializeField] private ExecutionManager executionManager;
        [SerializeField] private ReadyZone readyZone;
        [SerializeField] private RevivalCartManager revivalCartManager;

        public StageManager Stage => stageManager;
        public KingManager King => kingManager;
        public RoadManager Road => roadManager;
        public BridgeManager Bridge => bridgeManager;
        public ItemManager Item => itemManager;
        public ExecutionManager Execution => executionManager;
        public RevivalCartManager Revival => revivalCartManager;

        /// <summary>
        /// Each call is null-conditional, so a scene that leaves some managers unassigned just
        /// skips them; besides the persistent services, the stage manager is bound into the
        /// execution manager and the revival cart manager into the stage manager.
        /// </summary>
        public void BindPersistentServices(
            PlayerSessionManager playerSession,
            UpgradePointWallet upgradePoints,
            CartUpgradeManager cartUpgrades)
        {
            executionManager?.BindStage(stageManager);
            executionManager?.BindPlayerSession(playerSession);
            stageManager?.BindRevivalCart(revivalCartManager);
            stageManager?.BindPlayerSession(playerSession);
            stageManager?.BindUpgradePoints(upgradePoints);
            kingManager?.BindPlayerSession(playerSession);
            kingManager?.BindUpgrades(cartUpgrades);
            stageManager?.BindUpgrades(cartUpgrades);
            readyZone?.BindPlayerSession(playerSession);
            revivalCartManager?.BindPlayerSession(playerSession);
        }

        private void OnEnable()
        {
            // Adding only when absent keeps repeated enables from stacking score hosts.
            if (GetComponent<ChallengeScoreHost>() == null)
            {
                gameObject.AddComponent<ChallengeScoreHost>();
            }
            // With no GameManager instance, registration is skipped here, and Start skips it too.
            GameManager.Instance?.RegisterStageContext(this);
        }

        private void Start()
        {
            // OnEnable 에서 활성 stage 로 등록되지 않았으면 Start 에서 한 번 더 등록한다.
            if (GameManager.Instance != null
                && GameManager.Instance.ActiveStage != this)
            {
                GameManager.Instance.RegisterStageContext(this);
            }
        }

        private void OnDisable()
        {
            // Unregistering on each disable means a re-enabled context registers again through
            // OnEnable.
            GameManager.Instance?.UnregisterStageContext(this);
        }
    }
}
