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
