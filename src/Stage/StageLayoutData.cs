/*
 * Stores one stage's grid size, goal cell, river cells and mountain cells, either edited as an
 * asset or filled from a JSON text asset. FillFromSource parses the JSON with JsonUtility, checks
 * the grid size, stage number and cell bounds, and only then hands the values to Fill, which
 * replaces every stored field. CreateFromSource wraps this in a fresh instance and destroys that
 * instance again if parsing throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Stage
{
    [CreateAssetMenu(menuName = "CallaDex/Stage Layout Data", fileName = "StageLayoutData")]
    public class StageLayoutData : ScriptableObject
    {
        [Header("스테이지")]
        [SerializeField, Min(1)] private int stageNumber = 1;
        [Tooltip("격자 크기(칸). RoadPlacementValidator 가 쓰는 값과 같아야 한다.")]
        [SerializeField] private Vector2Int gridSize = new Vector2Int(50, 50);

        [Header("경로")]
        [Tooltip("왕 마차가 닿아야 할 칸. 여기에 올라서면 행차가 끝난다. (-1,-1) 이면 목적지가 없다.")]
        [SerializeField] private Vector2Int goalCell = new Vector2Int(-1, -1);

        [Header("셀")]
        [Tooltip("강이 흐르는 칸. 다리를 놓기 전에는 통행도 도로 설치도 막힌다.")]
        [SerializeField] private List<Vector2Int> riverCells = new List<Vector2Int>();
        [Tooltip("돌산이 있는 칸. 캘 수 없으므로 영구히 막힌다.")]
        [SerializeField] private List<Vector2Int> mountainCells = new List<Vector2Int>();

        [Tooltip("이 맵의 배치 JSON. 같은 번호의 독립 제작 씬은 자신의 원본을 지정한다. 비우면 기존 StageData/stageN-layout을 사용한다.")]
        [SerializeField] private TextAsset sourceLayout;
        [SerializeField] private int originY;

        public int StageNumber => stageNumber;
        /// <summary>
        /// An assigned sourceLayout wins. Otherwise the path comes from the stage number, so stage
        /// 3 loads StageData/stage3-layout through the presentation cache.
        /// </summary>
        public TextAsset SourceLayout => sourceLayout != null
            ? sourceLayout
            : Combat.PresentationResourceCache<TextAsset>.Load($"StageData/stage{stageNumber}-layout");
        public Vector2Int GridSize => gridSize;
        public int OriginY => originY;
        public Vector2Int GoalCell => goalCell;
        public IReadOnlyList<Vector2Int> RiverCells => riverCells;
        public IReadOnlyList<Vector2Int> MountainCells => mountainCells;
        /// <summary>
        /// A negative coordinate on either axis means there is no goal.
        /// </summary>
        public bool HasGoal => goalCell.x >= 0 && goalCell.y >= 0;

        public void FillFromSource(int stage, TextAsset source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            var data = JsonUtility.FromJson<LayoutSource>(source.text);
            // A gridHeight of zero means a square grid. A missing grid field reads as zero and is
            // rejected.
            if (data == null || data.grid <= 0 || data.gridHeight < 0)
                throw new ArgumentException($"{source.name}: 올바른 격자 크기가 필요합니다.", nameof(source));
            // A stage number of zero in the JSON is accepted for any requested stage; any other
            // value must match.
            if (data.stageNumber != 0 && data.stageNumber != stage)
                throw new ArgumentException($"{source.name}: 요청한 스테이지 {stage}와 원본 번호 {data.stageNumber}가 다릅니다.", nameof(source));
            // Example: grid 40 with gridHeight 0 gives 40×40, while grid 40 with gridHeight 30
            // gives 40×30.
            var grid = new Vector2Int(data.grid, data.gridHeight > 0 ? data.gridHeight : data.grid);
            var goal = data.goal == null ? new Vector2Int(-1, -1) : new Vector2Int(data.goal.x, data.goal.y);
            // An out-of-range goal silently becomes no goal, whereas out-of-range terrain cells
            // throw.
            if (goal.x < 0 || goal.y < 0 || goal.x >= grid.x || goal.y >= grid.y)
                goal = new Vector2Int(-1, -1);
            var river = ReadCells(data.river, grid, source.name);
            var mountain = ReadCells(data.mountain, grid, source.name);
            // Runs only after every check has passed, so a bad source leaves the stored data
            // untouched. Fill's default originY of 0 replaces any earlier origin.
            Fill(stage, grid, goal, river, mountain);
            // Remembered so that SourceLayout returns this exact asset afterwards.
            sourceLayout = source;
        }

        public static StageLayoutData CreateFromSource(int stage, TextAsset source)
        {
            var result = CreateInstance<StageLayoutData>();
            result.name = $"Stage{stage}LayoutData";
            try
            {
                result.FillFromSource(stage, source);
                return result;
            }
            catch
            {
                if (Application.isPlaying)
                    Destroy(result);
                else
                    DestroyImmediate(result);
                throw;
            }
        }

        [Serializable]
        private sealed class LayoutSource
        {
            public int stageNumber;
            public int grid;
            public int gridHeight;
            public LayoutCell goal = new LayoutCell { x = -1, y = -1 };
            public LayoutCell[] river;
            public LayoutCell[] mountain;
        }

        [Serializable]
        private sealed class LayoutCell
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// A null array yields an empty list. A null entry, or any cell outside 0..grid-1 on either
        /// axis, rejects the whole source; for example, x = 50 in a 50-wide grid.
        /// </summary>
        private static List<Vector2Int> ReadCells(LayoutCell[] cells, Vector2Int grid, string sourceName)
        {
            var result = new List<Vector2Int>();
            if (cells == null)
                return result;
            foreach (var cell in cells)
            {
                if (cell == null || cell.x < 0 || cell.y < 0 || cell.x >= grid.x || cell.y >= grid.y)
                    throw new ArgumentException($"{sourceName}: 지형 칸이 격자 범위를 벗어났습니다.");
                result.Add(new Vector2Int(cell.x, cell.y));
            }
            return result;
        }

        /// <summary>
        /// Performs no validation. River and mountain are copied into new lists, so later changes
        /// to the caller's collections do not reach this asset; duplicates are kept as given.
        /// </summary>
        public void Fill(int stage, Vector2Int grid, Vector2Int goal, IEnumerable<Vector2Int> river, IEnumerable<Vector2Int> mountain, int originY = 0)
        {
            stageNumber = stage;
            gridSize = grid;
            this.originY = originY;
            goalCell = goal;
            riverCells = new List<Vector2Int>(river);
            mountainCells = new List<Vector2Int>(mountain);
        }
    }
}
