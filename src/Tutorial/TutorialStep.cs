/*
 * Holds the serialized data for one tutorial step. It names the trigger that finishes the step,
 * the on-screen text, and an optional tool or resource filter. Optional fields show the text only
 * near a grid cell or spawn the bot. Two derived properties classify the trigger: whether it is
 * one of the scripted scenario triggers, and which main objective heading it belongs under.
 */
using CallaDex.Core;
using CallaDex.Resource;
using UnityEngine;

namespace CallaDex.Tutorial
{
    /// <summary>
    /// 튜토리얼을 이루는 단계 하나.
    ///
    /// 같은 트리거를 RequiredCount에 적힌 횟수만큼 채워야 다음 단계로 넘어가고,
    /// Gate를 켜면 그 칸 근처에서만 문구가 뜬다.
    /// </summary>
    [System.Serializable]
    public class TutorialStep
    {
        // ── 1층: 무엇을 가르치는가 (글로벌) ──

        [Tooltip("이 단계를 끝낼 사건.")]
        public TutorialTrigger Trigger;

        [Tooltip("화면에 띄울 문구. 조작 키는 {input:Player/Interact}처럼 동작 경로로 쓴다.")]
        [TextArea(1, 3)]
        public string Text = "";

        [Tooltip("PickUpTool 일 때 쥘 도구 종류.")]
        public ToolType Tool = ToolType.Pickaxe;

        [Tooltip("Gather 일 때 캘 자원 종류.")]
        public ResourceType Resource;

        // ── 2층: 어디서 한 번만 등장하는가 (지역/시나리오) ──

        [Header("표시 조건 (선택)")]
        [Tooltip("켜면 플레이어가 아래 칸 근처에 왔을 때만 문구가 뜬다.")]
        public bool UseGate;
        [Tooltip("문구를 띄울 기준 칸(격자 좌표).")]
        public Vector2Int GateCell;
        [Tooltip("기준 칸에서 이 거리(유닛) 안에 들어오면 문구가 뜬다. 격자 한 칸이 2유닛이다.")]
        [Min(1f)]
        public float GateRadius = 12f;

        [Header("연출 (선택)")]
        [Tooltip("이 단계가 시작될 때 쓰러진 봇을 등장시킨다. 소생 단계 앞에 하나만 켠다.")]
        public bool SpawnBot;
        /// <summary>
        /// Exactly the four triggers that TutorialScenario inserts and judges in IsSatisfied.
        /// </summary>
        public bool IsScenarioCheckpoint =>
            Trigger == TutorialTrigger.ExecutionWarning ||
            Trigger == TutorialTrigger.MoodRecovered ||
            Trigger == TutorialTrigger.BanditAmbush ||
            Trigger == TutorialTrigger.DefeatBandit;
        /// <summary>
        /// PickUpTool and Gather choose by Tool or Resource. A sword goes to the bandit heading, an
        /// axe to the bridge, and anything else to the road. Wood goes to the bridge, other
        /// resources to the road. Any unlisted trigger falls to the cart heading.
        /// </summary>
        public string MainObjective =>
            Trigger switch
            {
                TutorialTrigger.Move or TutorialTrigger.Sprint => "기본 이동 익히기",
                TutorialTrigger.SendPing or TutorialTrigger.SendEmoji => "동료와 소통하기",
                TutorialTrigger.InstallBridge => "다리를 놓아 강 건너기",
                TutorialTrigger.ExecutionWarning or TutorialTrigger.MoodRecovered => "공물로 왕의 기분 회복하기",
                TutorialTrigger.PickUpTool =>
                    Tool == ToolType.Sword
                    ? "도적을 물리치고 동료 구하기"
                    : Tool == ToolType.Axe
                    ? "다리를 놓아 강 건너기" : "도로를 만들어 길 잇기",
                TutorialTrigger.BanditAmbush or TutorialTrigger.DefeatBandit =>
                    "도적을 물리치고 동료 구하기",
                TutorialTrigger.Gather =>
                    Resource == ResourceType.Wood ? "다리를 놓아 강 건너기" : "도로를 만들어 길 잇기",
                TutorialTrigger.StoreInCart or
                TutorialTrigger.CraftProduced or TutorialTrigger.InstallRoad or
                TutorialTrigger.DropItem or TutorialTrigger.PickUpRoadTile =>
                    "도로를 만들어 길 잇기",
                TutorialTrigger.PickUpLoot or TutorialTrigger.Donate or
                TutorialTrigger.OpenChest => "공물을 바쳐 왕의 기분 높이기",
                TutorialTrigger.CarryCorpse or TutorialTrigger.Revive => "쓰러진 동료 구하기",
                _ => "왕의 마차를 성문까지 이끌기",
            };

        /// <summary>
        /// Matches on the trigger alone; Tool, Resource and the gate are not checked here.
        /// </summary>
        public bool Wants(TutorialTrigger trigger) => Trigger == trigger;

        [Tooltip("조건을 채운 뒤 다음 단계로 넘어가기 전에 문구를 남겨 둘 시간(초).\n" +
                 "0 이면 곧바로 넘어간다. 방금 한 일이 무엇이었는지 읽을 틈을 준다.")]
        [Min(0f)]
        public float HoldSeconds = 1.2f;

        /// <summary>
        /// Move counts distance in units, so a value of 5 needs five units of movement.
        /// </summary>
        [Tooltip("사건이 몇 번 일어나야 끝나는지. Move 는 유닛 단위 거리로 읽는다.")]
        [Min(1)]
        public int RequiredCount = 1;
    }
}
