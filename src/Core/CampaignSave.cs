using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Core
{
    /// <summary>저장된 보유 강화물 한 칸 (id → 단계).</summary>
    [Serializable]
    public sealed class CampaignSaveUpgrade
    {
        /// <summary>
        /// Keyed by id; a list of pairs is used because Unity's JsonUtility cannot store a
        /// dictionary.
        /// </summary>
        public int id;
        public int level;
    }

    /// <summary>캠페인 진행을 디스크에 남기는 저장 데이터.</summary>
    [Serializable]
    public sealed class CampaignSaveData
    {
        /// <summary>포맷 버전.</summary>
        public int version = 1;

        public string id;
        public string name;

        /// <summary>마지막 갱신 시각 (Unix 초, UTC)</summary>
        public long updatedUnixSeconds;

        /// <summary>클리어한 전장 수</summary>
        public int clearedStage;

        public bool departed;

        public int acorns;

        public List<int> purchasedCarts = new List<int>();
        public List<CampaignSaveUpgrade> cartUpgrades = new List<CampaignSaveUpgrade>();
    }
}

namespace CallaDex.Core
{
    /// <summary>캠페인 저장을 전용 서버로 보내는 이어하기 메시지로 옮긴다.</summary>
    public static class CampaignSave
    {
        /// <summary>A missing save gives null, so a hello without a resume carries none.</summary>
        public static CallaDex.Network.Proto.CampaignResume ToProto(CampaignSaveData data)
        {
            if (data == null) return null;
            var resume = new CallaDex.Network.Proto.CampaignResume
            {
                ClearedStage = (uint)Math.Max(0, data.clearedStage),
                Departed = data.departed,
                Acorns = data.acorns,
            };
            if (data.purchasedCarts != null) resume.PurchasedCarts.Add(data.purchasedCarts);
            if (data.cartUpgrades != null)
                foreach (CampaignSaveUpgrade upgrade in data.cartUpgrades)
                    if (upgrade != null)
                        resume.CartUpgrades.Add(new CallaDex.Network.Proto.CampaignResumeUpgrade
                        {
                            Id = upgrade.id,
                            Level = (uint)Math.Max(0, upgrade.level),
                        });
            return resume;
        }
    }
}
