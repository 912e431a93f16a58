/*
 * Fills a stage title label and a mission label with text. The stage number comes from the
 * obstruction map's layout, then from the stage registry by scene name, then from a serialized
 * fallback. Start writes both labels. Update keeps retrying the title each frame until a layout
 * has been found or no stage label exists. BindViews swaps in labels at runtime, resets that
 * progress and applies both labels at once.
 */
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using TMPro;
using UnityEngine;

namespace CallaDex.UI
{
    /// <summary>스테이지 제목과 행차 안내.
    ///
    /// 0번은 튜토리얼, 그 이후는 `N스테이지/부제`다. 번호는 씬 이름이 아니라 배치 데이터가
    /// 정한다.
    ///
    /// 행차 목표 이름이나 지표 수치는 박을 데이터가 없으니 비워 둔다. 진행 안내를 각 씬에
    /// 글자로 굽지 않는 것이 이 소품의 몫이다.</summary>
    [DisallowMultipleComponent]
    public sealed class StageHeaderView : MonoBehaviour
    {
        [Header("References")]
        [Tooltip("스테이지 이름을 쓸 곳. 첫 줄이 이름, 둘째 줄이 부제다.")]
        [SerializeField] TMP_Text stageLabel;
        [Tooltip("행차 안내를 쓸 곳. 첫 줄이 머리말, 둘째 줄이 본문이다.")]
        [SerializeField] TMP_Text missionLabel;
        [Tooltip("스테이지 번호를 읽어 올 곳. 비우면 씬에서 찾는다.")]
        [SerializeField] StageObstructionMap obstructionMap;

        [Header("스테이지 이름")]
        [Tooltip("0번 스테이지에 쓸 이름. 번호를 그대로 쓰면 \"0스테이지\"가 된다.")]
        [SerializeField] string tutorialTitle = "튜토리얼";
        [Tooltip("1번 이상에 쓸 이름 형식. {0} 자리에 번호가 들어간다.")]
        [SerializeField] string stageTitleFormat = "{0} 스테이지";
        [Tooltip("이름 아래 한 줄. 비우면 둘째 줄을 넣지 않는다.")]
        [SerializeField] string subtitle = "";
        [Tooltip("레이아웃을 끝내 못 찾았을 때 쓸 번호. 스테이지 흐름이 없는 검증용 씬 몫이다.")]
        [SerializeField, Min(0)] int fallbackStageNumber = 1;

        [Header("행차 안내")]
        [Tooltip("안내의 머리말.")]
        [SerializeField] string missionHeading = "이번 행차";
        [Tooltip("안내 본문. 이 스테이지가 무엇을 시키는지 한두 줄로 적는다.")]
        [SerializeField, TextArea(1, 3)] string missionBody = "길을 이어 왕의 마차를 도착지까지 모시세요.";

        bool stageApplied;
        bool compactHeader;

        /// <summary>
        /// A failed search stores null, so every later access searches the scene again until a map
        /// appears.
        /// </summary>
        StageObstructionMap Obstructions =>
            obstructionMap != null ? obstructionMap : obstructionMap = FindAnyObjectByType<StageObstructionMap>();

        /// <summary>
        /// Clearing stageApplied makes Update keep retrying the title for the new label. In compact
        /// mode the title becomes "STAGE N" with no subtitle line.
        /// </summary>
        internal void BindViews(TMP_Text stage, TMP_Text mission = null, bool compact = false)
        {
            stageLabel = stage;
            missionLabel = mission;
            compactHeader = compact;
            stageApplied = false;
            ApplyMission();
            TryApplyStage();
        }

        /// <summary>레이아웃이 없는 검증용 씬도 이 함수 하나로 숫자를 얻는다. 번호를 외우는 곳은 여기 하나다.</summary>
        int FallbackStageNumber()
        {
            // A registry entry for this scene wins over the serialized fallbackStageNumber.
            if (StageDefinitionRegistry.LoadDefault().TryGetStageBySceneName(gameObject.scene.name, out StageDefinition def))
                return def.StageNumber;
            return fallbackStageNumber;
        }

        void Start()
        {
            ApplyMission();
            TryApplyStage();
        }

        void Update()
        {
            // Once a layout-based title has been written, the per-frame retry stops.
            if (stageApplied) return;
            TryApplyStage();
        }

        /// <summary>머리말과 본문을 두 줄로 안내에 쓴다.</summary>
        void ApplyMission()
        {
            if (missionLabel == null) return;
            missionLabel.text = Join(missionHeading, missionBody);
        }

        void TryApplyStage()
        {
            // With no label there is nothing to write, so the component is marked as done to stop
            // polling.
            if (stageLabel == null) { stageApplied = true; return; }

            // 정비소는 스테이지가 아니다 — 레이아웃이 있어도 번호로 부르지 않는다.
            if (SceneFlowManager.TryParseSceneId(gameObject.scene.name, out SceneId sceneId)
                && sceneId == SceneId.Maintenance)
            {
                // This check runs before any layout lookup, so the maintenance scene never gets a
                // stage number.
                stageLabel.text = "정비소";
                stageApplied = true;
                return;
            }

            StageObstructionMap map = Obstructions;
            StageLayoutData layout = map != null ? map.Layout : null;
            // 레이아웃이 기준이다. Inspector에서 번호를 손으로 박지 않는다.
            int stageNumber = layout != null ? layout.StageNumber : FallbackStageNumber();
            string title;
            // A Challenge run shows the challenge title whatever the layout number is.
            if (stageNumber == ChallengeChunkContract.LayoutNumber || AdvanceLink.Session.Run?.Mode == RunMode.Challenge)
                title = "도전 모드";
            else if (stageNumber == EndlessFlatMap.LayoutNumber)
                title = string.Format("무한 행차 · {0}구간", AdvanceLink.Session.Run?.Segment ?? 1u);
            else
                title = compactHeader ? TitleFor(stageNumber) : Join(TitleFor(stageNumber), subtitle);
            // A title built from the fallback number is still written. It is replaced on a later
            // frame once a layout is found.
            stageLabel.text = title;

            // 레이아웃이 아직 없으면 다음 프레임에 다시 시도한다.
            if (layout != null) stageApplied = true;
        }

        string TitleFor(int stageNumber)
        {
            // 100은 발표 전용 번호다.
            if (stageNumber == 100) return "발표 시연";
            // Any number 0 or below uses tutorialTitle. Otherwise 3 becomes "STAGE 3" in compact
            // mode and "3 스테이지" with the default format.
            return stageNumber <= 0 ? tutorialTitle : compactHeader ? $"STAGE {stageNumber}" : string.Format(stageTitleFormat, stageNumber);
        }

        static string Join(string first, string second)
        {
            // A blank second part yields a single line. The default empty subtitle therefore
            // leaves just the title.
            return string.IsNullOrWhiteSpace(second) ? first : first + "\n" + second;
        }
    }
}
