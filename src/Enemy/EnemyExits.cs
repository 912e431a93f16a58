/*
 * Maps stage numbers to designated enemy exit cells, read once from a JSON text resource and then
 * cached. For returns null when a stage has no entry, which differs from an empty array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Enemy
{
    /// <summary>Designated exit cells per stage, loaded once from a resource file.</summary>
    public static class EnemyExits
    {
        [Serializable]
        private sealed class CellData { public int x; public int y; }

        [Serializable]
        private sealed class StageData { public int stageNumber; public CellData[] exits; }

        [Serializable]
        private sealed class FileData { public StageData[] stages; }

        private static Dictionary<int, Vector2Int[]> byStage;

        /// <summary>
        /// Clears the cache at subsystem registration, so each play session re-reads the resource
        /// even when statics survive between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics() => byStage = null;

        public static IReadOnlyList<Vector2Int> For(int stageNumber)
        {
            if (byStage == null)
            {
                byStage = new Dictionary<int, Vector2Int[]>();
                var text = Resources.Load<TextAsset>("StageData/enemy-exits");
                // A missing asset or a file without stages leaves an empty map, so every stage
                // then returns null.
                foreach (var stage in (text != null ? JsonUtility.FromJson<FileData>(text.text)?.stages : null) ?? Array.Empty<StageData>())
                {
                    // A stage with no exits list gets an empty array, meaning no exits. A stage
                    // number that appears twice keeps its later entry.
                    var cells = new Vector2Int[stage.exits?.Length ?? 0];
                    for (var index = 0; index < cells.Length; index++) cells[index] = new Vector2Int(stage.exits[index].x, stage.exits[index].y);
                    byStage[stage.stageNumber] = cells;
                }
            }
            return byStage.TryGetValue(stageNumber, out var exits) ? exits : null;
        }
    }
}
