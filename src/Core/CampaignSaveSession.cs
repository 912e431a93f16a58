using System;
using System.Collections.Generic;
using CallaDex.Cart;

namespace CallaDex.Core
{
    /// <summary>
    /// The campaign the host is playing: the save it writes to (Current) and the save the next
    /// departure resumes from (PendingLoad). Leaving the run clears both.
    /// </summary>
    public static class CampaignSaveSession
    {
        public static CampaignSaveData Current { get; private set; }
        public static CampaignSaveData PendingLoad { get; set; }

        /// <summary>Starts a new campaign under a fresh id; nothing is on disk until the first snapshot.</summary>
        public static void BeginNew(string name)
        {
            Current = new CampaignSaveData
            {
                id = Guid.NewGuid().ToString("N"),
                name = name,
                updatedUnixSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
            };
            PendingLoad = null;
        }

        /// <summary>Continues a saved campaign: later snapshots overwrite it, and the next departure resumes it.</summary>
        public static void BeginLoad(CampaignSaveData save)
        {
            Current = save;
            PendingLoad = save;
        }

        public static void Clear()
        {
            Current = null;
            PendingLoad = null;
        }

        /// <summary>
        /// The run's progress as a save of the current campaign, or null without a campaign or the
        /// economy services. stageCleared marks the arrival in the next stage after a departure
        /// (the save's departed flag): the stage now in play is not cleared yet. In Maintenance the
        /// stage just played counts as cleared, unless Maintenance retries it after a failure.
        /// </summary>
        public static CampaignSaveData Snapshot(GameManager manager, bool stageCleared)
        {
            if (Current == null || manager == null || manager.UpgradePoints == null
                || manager.CartRoster == null || manager.CartUpgrades == null)
                return null;
            bool stageInPlay = stageCleared || manager.MaintenanceRetriesStage;
            var snapshot = new CampaignSaveData
            {
                id = Current.id,
                name = Current.name,
                updatedUnixSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                clearedStage = Math.Max(0, manager.CurrentStageIndex - (stageInPlay ? 1 : 0)),
                departed = stageCleared,
                acorns = manager.UpgradePoints.Balance,
                purchasedCarts = new List<int>(),
                cartUpgrades = new List<CampaignSaveUpgrade>(),
            };
            foreach (CartKind kind in manager.CartRoster.PurchasedCarts) snapshot.purchasedCarts.Add((int)kind);
            foreach (CartUpgradeId id in Enum.GetValues(typeof(CartUpgradeId)))
            {
                int level = id == CartUpgradeId.None ? 0 : manager.CartUpgrades.GetCommittedLevel(id);
                if (level > 0) snapshot.cartUpgrades.Add(new CampaignSaveUpgrade { id = (int)id, level = level });
            }
            return snapshot;
        }

        /// <summary>Stores a snapshot of the current campaign; a null snapshot or another campaign's is ignored.</summary>
        public static bool Write(CampaignSaveData snapshot)
        {
            if (snapshot == null || Current == null || snapshot.id != Current.id) return false;
            if (!CampaignSaveStore.Write(snapshot)) return false;
            Current = snapshot;
            return true;
        }
    }
}
