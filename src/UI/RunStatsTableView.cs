/*
 * Fills a table of prepared rows with per-player run records and a team summary line, and marks
 * the top value of each column. Each frame Bind picks a source to watch: the welcomed dedicated
 * client's run-stats state, or else the local tracker instance. When the source changes, Refresh
 * runs, and change events from the source also call Refresh. Refresh reads only from RunResults,
 * so the subscription decides when the table redraws, not what it reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CallaDex.Network;
using CallaDex.Network.Dedicated;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CallaDex.UI
{
    /// <summary>
    /// 행차 기록표. `RunResults.Snapshot()`의 한 사람을 한 줄에 채우고, 항목별 1등 값을
    /// 강조색으로 칠한다.
    ///
    /// dedicated 서버에 접속해 환영을 받은 클라이언트는 서버가 보낸 기록 상태를, 아니면 로컬
    /// tracker를 구독해 값이 바뀔 때마다 다시 그린다.
    /// </summary>
    public class RunStatsTableView : MonoBehaviour
    {
        /// <summary>
        /// Widgets for one table line, set in the inspector. A text slot may be left empty because
        /// Set skips null targets.
        /// </summary>
        [Serializable]
        public class Row
        {
            public GameObject Root;
            public TMP_Text Name;
            public TMP_Text Stone;
            public TMP_Text Sand;
            public TMP_Text Wood;
            public TMP_Text Carried;
            public TMP_Text Roads;
            public TMP_Text Distance;
            public TMP_Text Executions;
        }

        /// <summary>좌석 순서대로의 줄. 좌석 수만큼 미리 만들어 둔다.</summary>
        [Tooltip("좌석 순서대로의 줄. 좌석 수만큼 미리 만들어 둔다.")]
        [SerializeField] Row[] rows = Array.Empty<Row>();

        /// <summary>
        /// FormatTeamSummary fills {0} to {4} with acorns earned, spent, refunded, final balance
        /// and retries, in that order.
        /// </summary>
        [SerializeField] string teamSummaryFormat = "팀 도토리  모음 {0} · 사용 {1} · 환불 {2} · 남음 {3}  |  재도전 {4}회";

        [SerializeField] string titlePlain = "우리의 행차 기록";
        /// <summary>{0} 자리에 총 시간(예: 12분 4초)이 들어간다.</summary>
        [Tooltip("{0} 자리에 총 시간(예: 12분 4초)이 들어간다.")]
        [SerializeField] string titleWithTime = "우리의 행차 기록 · 총 {0}";

        [Header("열 구분선")]
        /// <summary>열 사이 세로선. 기록이 없으면 머리줄 높이까지만 그어 빈 표가 휑하지 않게 한다.</summary>
        [Tooltip("열 사이 세로선. 기록이 없으면 머리줄 높이까지만 그어 빈 표가 휑하지 않게 한다.")]
        [SerializeField] RectTransform[] dividers = Array.Empty<RectTransform>();
        /// <summary>
        /// Refresh gives every divider the full height when there is at least one record, and the
        /// header height when the snapshot is empty.
        /// </summary>
        [SerializeField] float dividerFullHeight = 278f;
        [SerializeField] float dividerHeaderHeight = 54f;

        [Tooltip("기록이 없을 때 띄울 문구. 비우면 아무것도 안 뜬다.")]
        [SerializeField] TMP_Text emptyNotice;
        [Tooltip("기록표 제목. 서버가 확정한 총 시간이 있으면 시간을 붙인다.")]
        [Header("제목")]
        [SerializeField] TMP_Text titleLabel;
        [SerializeField] TMP_Text teamSummaryLabel;

        [Header("이탈 표시")]
        /// <summary>판 도중 나간 사람 이름 옆에 붙는 글자.</summary>
        [Tooltip("판 도중 나간 사람 이름 옆에 붙는 글자.")]
        [SerializeField] string leftTag = "탈주";
        /// <summary>
        /// Written with its alpha into a TMP mark tag behind the left tag. The ink below is written
        /// without alpha.
        /// </summary>
        [SerializeField] Color leftTagPlate = new Color32(143, 48, 54, 38);
        [SerializeField] Color leftTagInk = new Color32(120, 74, 74, 255);
        /// <summary>이탈 표시 글자 크기(이름 대비 %).</summary>
        [Tooltip("이탈 표시 글자 크기(이름 대비 %).")]
        [SerializeField] float leftTagScale = 76f;

        /// <summary>보통 값의 색. 밝은 나무 판 위라 짙어야 읽힌다 (ink-brown, 대비 13.2).</summary>
        [Tooltip("보통 값의 색. 밝은 나무 판 위라 짙어야 읽힌다 (ink-brown, 대비 13.2).")]
        [SerializeField] Color normalColor = new Color32(43, 28, 18, 255);
        /// <summary>
        /// 그 항목의 1등 색. 팔레트가 강조·경고로 정의한 색이다 (royal-red, 대비 6.4).
        /// </summary>
        [Tooltip("그 항목의 1등 색. 팔레트가 강조·경고로 정의한 색이다 (royal-red, 대비 6.4).")]
        [SerializeField] Color bestColor = new Color32(143, 48, 54, 255);

        /// <summary>
        /// At most one of these is non-null: the remote state when the client is welcomed,
        /// otherwise the local tracker instance.
        /// </summary>
        RunStatsTracker bound;
        DedicatedRunStatsState dedicated;

        /// <summary>유령을 판별하는 글자가 한 곳에서 나오도록 한다.</summary>
        public string LeftTag => leftTag;

        public event Action OnRefreshed;

        /// <summary>
        /// Theme colors overwrite the serialized normal and best colors on every enable, so
        /// inspector values for these two are replaced before the first draw.
        /// </summary>
        void OnEnable()
        {
            ResultNotebook.Apply(transform);
            normalColor = JourneyTheme.Ink;
            bestColor = JourneyTheme.Danger;
            Bind();
            Refresh();
        }

        void OnDisable()
        {
            // Both subscriptions are dropped so a disabled table is not redrawn. OnEnable binds
            // again.
            Unbind();
        }

        void Update()
        {
            // Polling catches a change of source, such as the client becoming welcomed during a
            // run. Bind returns true only then, so Refresh does not run every frame.
            if (Bind()) Refresh();
        }

        bool Bind()
        {
            DedicatedSessionClient client = DedicatedSessionClient.Active;
            DedicatedRunStatsState remote = client != null && client.IsWelcomed
                ? client.RunStats
                : null;
            RunStatsTracker local = remote is null
                ? RunStatsTracker.Instance
                : null;
            // If neither source changed, the existing subscription stays. Otherwise the old
            // handlers are removed first, so Refresh is never added twice to the same event.
            if (bound == local && ReferenceEquals(dedicated, remote)) return false;

            Unbind();
            bound = local;
            dedicated = remote;
            if (bound != null) bound.OnStatsChanged += Refresh;
            if (dedicated is not null) dedicated.OnChanged += Refresh;
            return true;
        }

        void Unbind()
        {
            if (bound != null) bound.OnStatsChanged -= Refresh;
            if (dedicated is not null) dedicated.OnChanged -= Refresh;
            bound = null;
            dedicated = null;
        }

        public void Refresh()
        {
            // Each call rebuilds the whole table from a fresh snapshot. Row i shows snapshot entry
            // i, extra rows are hidden, and entries past the row count are not drawn.
            List<PlayerRunStats> snap = RunResults.Snapshot();

            if (emptyNotice != null) emptyNotice.gameObject.SetActive(snap.Count == 0);

            // Time is added only when positive. For example, 724 seconds puts "12분 4초" into the
            // title.
            if (titleLabel != null)
                titleLabel.text = RunResults.ElapsedSeconds > 0f
                    ? string.Format(titleWithTime, Duration(RunResults.ElapsedSeconds))
                    : titlePlain;

            if (teamSummaryLabel != null)
            {
                TeamRunEconomy? team = RunResults.Team;
                // The summary needs at least one record and a team value. Otherwise the label is
                // hidden and its old text stays.
                teamSummaryLabel.gameObject.SetActive(snap.Count > 0 && team.HasValue);
                if (snap.Count > 0 && team.HasValue)
                    teamSummaryLabel.text = FormatTeamSummary(team.Value, teamSummaryFormat, RunResults.ForwardDistanceCm);
            }

            // 기록이 없으면 구분선도 머리줄 높이까지만 그어 빈 표가 휑하지 않게 한다.
            foreach (RectTransform divider in dividers)
            {
                if (divider == null) continue;
                divider.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                    snap.Count == 0 ? dividerHeaderHeight : dividerFullHeight);
            }

            // 항목별 1등은 값이 0이면 주지 않는다 — 아무 기록이 없는 사람은 1등이 아니다.
            int bestStone = 0;
            int bestSand = 0;
            int bestWood = 0;
            int bestCarried = 0;
            int bestRoads = 0;
            float bestDistance = 0f;
            int bestExecutions = 0;
            // Ties share the highlight, since every value equal to the maximum is marked. The
            // exact == on DistanceMoved matches because bestDistance is one of the snapshot's own
            // values, or 0, which is excluded.
            foreach (PlayerRunStats s in snap)
            {
                bestStone = Math.Max(bestStone, s.Stone);
                bestSand = Math.Max(bestSand, s.Sand);
                bestWood = Math.Max(bestWood, s.Wood);
                bestCarried = Math.Max(bestCarried, s.Carried);
                bestRoads = Math.Max(bestRoads, s.RoadsPlaced);
                bestDistance = Mathf.Max(bestDistance, s.DistanceMoved);
                bestExecutions = Math.Max(bestExecutions, s.Executions);
            }

            for (int i = 0; i < rows.Length; i++)
            {
                Row row = rows[i];
                // A row without Root is skipped rather than hidden, so it keeps whatever state it
                // had.
                if (row == null || row.Root == null) continue;
                bool filled = i < snap.Count;
                row.Root.SetActive(filled);
                if (!filled) continue;

                PlayerRunStats s = snap[i];
                Set(row.Name, NameCell(s), false);
                Set(row.Stone, s.Stone.ToString(), s.Stone > 0 && s.Stone == bestStone);
                Set(row.Sand, s.Sand.ToString(), s.Sand > 0 && s.Sand == bestSand);
                Set(row.Wood, s.Wood.ToString(), s.Wood > 0 && s.Wood == bestWood);
                Set(row.Carried, s.Carried.ToString(), s.Carried > 0 && s.Carried == bestCarried);
                Set(row.Roads, s.RoadsPlaced.ToString(), s.RoadsPlaced > 0 && s.RoadsPlaced == bestRoads);
                Set(row.Distance, Meters(s.DistanceMoved),
                    s.DistanceMoved > 0f && s.DistanceMoved == bestDistance);
                Set(row.Executions, s.Executions.ToString(), s.Executions > 0 && s.Executions == bestExecutions);
            }

            OnRefreshed?.Invoke();
        }

        /// <summary>
        /// Text, color and weight are set together, so a cell that loses first place goes back to
        /// normal color and regular weight.
        /// </summary>
        void Set(TMP_Text target, string text, bool best)
        {
            if (target == null) return;
            target.text = text;
            target.color = best ? bestColor : normalColor;
            JourneyTypography.ApplyWeight(target, best ? FontWeight.Bold : FontWeight.Regular);
        }

        string NameCell(PlayerRunStats s)
        {
            // The name and the tag both pass through SafeText, so their characters cannot open
            // tags, while the wrapping tags added here still render.
            string name = SafeText(RunResults.NameOf(s));
            if (!s.Left) return name;
            string plate = ColorUtility.ToHtmlStringRGBA(leftTagPlate);
            string ink = ColorUtility.ToHtmlStringRGB(leftTagInk);
            return name + $"  <size={leftTagScale}%><mark=#{plate}>"
                   + $"<color=#{ink}>{SafeText(leftTag)}</color>"
                   + "</mark></size>";
        }

        /// <summary>밖에서 온 글자를 판에 그대로 띄우기 전에 리치 텍스트 태그로 읽히지 않게 바꾼다.</summary>
        public static string SafeText(string text)
        {
            // Angle brackets become fullwidth forms, so "<b>" shows as "＜b＞" instead of bolding.
            // Null becomes an empty string.
            return (text ?? string.Empty).Replace("<", "＜").Replace(">", "＞");
        }

        static string Meters(float distance)
        {
            // Rounded to whole metres, so 12.6 becomes "13m".
            return $"{Mathf.RoundToInt(distance)}m";
        }

        /// <summary>
        /// 팀표. 재도전 횟수는 참가 지표가 아니라 도전 운의 지표라는 점을 화면에도 분리해 둔다.
        /// </summary>
        public static string FormatTeamSummary(
            TeamRunEconomy team,
            string format,
            uint? forwardDistanceCm = null)
        {
            string summary = string.Format(
                format,
                team.AcornsEarned,
                team.AcornsSpent,
                team.AcornsRefunded,
                team.FinalBalance,
                team.Retries);

            // The distance is in centimetres, and integer division drops the remainder. N0 with
            // the invariant culture groups thousands with commas, so 123456 cm shows "1,234 m". A
            // null distance leaves this part off.
            return forwardDistanceCm is uint distance
                ? summary + $"  |  전진 거리 {(distance / 100U).ToString("N0", CultureInfo.InvariantCulture)} m"
                : summary;
        }

        static string Duration(float seconds)
        {
            // Seconds are rounded first and then split, so 59.6 becomes 60 and prints "1분 0초".
            // Values below 60 show seconds only.
            int total = Mathf.RoundToInt(seconds);
            if (total < 60) return $"{total}초";
            return $"{total / 60}분 {total % 60}초";
        }
    }
}
