using CallaDex.Core;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    /// <summary>
    /// 정비 장면에서 로컬 몸이 출발 구역 안에 있는지를 서버에 알린다. 인원과 출발 시각은 서버가
    /// 세어 MaintenanceState 로 돌려준다. 바뀔 때만 보낸다.
    /// </summary>
    public sealed class DedicatedMaintenanceSync
    {
        private readonly DedicatedSessionClient client;
        private MaintenanceContext context;
        /// <summary>
        /// Null until the first report in this scene, so the first sample is always sent.
        /// </summary>
        private bool? reportedInside;

        public DedicatedMaintenanceSync(DedicatedSessionClient client)
        {
            this.client = client;
        }

        public void Tick()
        {
            if (!client.IsWelcomed || client.IsResuming) return;
            if (CurrentScene != SceneId.Maintenance) return;

            if (context == null) context = Object.FindAnyObjectByType<MaintenanceContext>();
            GameObject local = client.Players.Local;
            if (context == null || local == null) return;

            bool inside = MaintenanceContext.ContainsPlayer(context.Area, local.transform.position);
            if (reportedInside == inside) return;
            reportedInside = inside;
            client.Stage.RequestMaintenanceReady(inside);
        }

        // Every scene change starts over: the next maintenance visit reports its first sample again.
        public void Reset()
        {
            context = null;
            reportedInside = null;
        }

        private SceneId? CurrentScene
        {
            get
            {
                if (client.SceneHost != null) return client.SceneHost.CurrentScene;
                SceneFlowManager flow = GameManager.Instance != null ? GameManager.Instance.SceneFlow : null;
                return flow != null ? flow.CurrentAdditiveScene : (SceneId?)null;
            }
        }
    }
}
