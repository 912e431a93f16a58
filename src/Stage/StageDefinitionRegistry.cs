/*
 * Holds the playable stages and the demo stage, and answers lookups by scene id, by scene name,
 * and for the first stage. LoadDefault prefers the registry asset under Resources. When that asset
 * is missing, it builds a registry in memory from DefaultStages and DefaultDemo, gives each copy a
 * layout read from a per-stage text asset, and caches it in a static field for later calls. Every
 * stage lookup goes through ActiveStages. The demo stage is checked first and separately, so that
 * filter never hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CallaDex.Combat;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    [CreateAssetMenu(menuName = "CallaDex/Stage Definition Registry", fileName = "StageDefinitionRegistry")]
    public sealed class StageDefinitionRegistry : ScriptableObject
    {
        public const string ResourcesPath = "StageDefinitionRegistry";
        public const string AssetPath = "Assets/Resources/StageDefinitionRegistry.asset";
        /// <summary>
        /// Stage numbers and SceneId values do not follow the same order: stage 3 maps to
        /// SupplyRoute, stage 4 to Stage3 and stage 7 to Stage4. Lookups must therefore go by the
        /// SceneId field, never by the enum member's name.
        /// </summary>
        public static IReadOnlyList<StageDefinition> DefaultStages { get; } = Array.AsReadOnly(new[]
        {
            new StageDefinition(1, SceneId.Gameplay, "Stage1", "Assets/Scenes/Production/Stage1.unity"),
            new StageDefinition(2, SceneId.Stage2, "Stage2", "Assets/Scenes/Production/Stage2.unity"),
            new StageDefinition(3, SceneId.SupplyRoute, "Stage3", "Assets/Scenes/Production/Stage3.unity"),
            new StageDefinition(4, SceneId.Stage3, "Stage4", "Assets/Scenes/Production/Stage4.unity"),
            new StageDefinition(5, SceneId.SpringChapter2, "Stage5", "Assets/Scenes/Production/Stage5.unity"),
            new StageDefinition(6, SceneId.LegacySummer, "Stage6", "Assets/Scenes/Production/Stage6.unity"),
            new StageDefinition(7, SceneId.Stage4, "Stage7", "Assets/Scenes/Production/Stage7.unity"),
            new StageDefinition(8, SceneId.WinterWolf, "Stage8", "Assets/Scenes/Production/Stage8.unity")
        });
        /// <summary>
        /// Stage number 100 also drives the fallback layout path, so the demo reads
        /// StageData/stage100-layout.
        /// </summary>
        public static StageDefinition DefaultDemo { get; } =
            new StageDefinition(100, SceneId.Demo, "DemoStage", "Assets/Scenes/Production/DemoStage.unity");
        /// <summary>
        /// Built only when the Resources asset is missing, then reused by every later LoadDefault
        /// call.
        /// </summary>
        private static StageDefinitionRegistry fallback;

        [SerializeField] private List<StageDefinition> stages = new List<StageDefinition>();
        [SerializeField] private StageDefinition demoStage;

        public StageDefinition Demo => demoStage;
        public IReadOnlyList<StageDefinition> Stages => stages;
        /// <summary>
        /// Rebuilt on every access. It drops null and scene-less entries, keeps only stages 1 to 4
        /// when DemoBuild.Enabled is set, and sorts by stage number, so index 0 is the lowest
        /// stage. The lookups below read it once into a local instead of re-evaluating it inside
        /// the loop.
        /// </summary>
        public IReadOnlyList<StageDefinition> ActiveStages => stages
            .Where(stage => stage != null && stage.HasSceneName)
            .Where(stage => !DemoBuild.Enabled || (stage.StageNumber >= 1 && stage.StageNumber <= 4))
            .OrderBy(stage => stage.StageNumber)
            .ToArray();

        public static StageDefinitionRegistry LoadDefault()
        {
            // Whenever the Resources asset exists it wins, and the fallback is not consulted at
            // all.
            var loaded = Resources.Load<StageDefinitionRegistry>(ResourcesPath);
            if (loaded != null)
                return loaded;
            if (fallback == null)
                fallback = CreateFallback();
            return fallback;
        }

        public bool TryGetStage(SceneId sceneId, out StageDefinition definition)
        {
            // The demo stage is answered before the filtered list, so it is found even in a demo
            // build whose 1-to-4 filter would drop stage 100. If no demo is set, Demo falls
            // through to the normal search.
            if (sceneId == SceneId.Demo && demoStage != null)
            {
                definition = demoStage;
                return true;
            }

            var activeStages = ActiveStages;
            // If two active entries share a SceneId, the one with the lower stage number is
            // returned.
            for (var index = 0; index < activeStages.Count; index++)
            {
                var stage = activeStages[index];
                if (stage.SceneId != sceneId)
                    continue;
                definition = stage;
                return true;
            }

            definition = null;
            return false;
        }

        public bool TryGetStageBySceneName(string sceneName, out StageDefinition definition)
        {
            // Names compare ignoring case, so "stage1" finds the "Stage1" entry.
            if (demoStage != null && string.Equals(sceneName, demoStage.SceneName, StringComparison.OrdinalIgnoreCase))
            {
                definition = demoStage;
                return true;
            }

            var activeStages = ActiveStages;
            for (var index = 0; index < activeStages.Count; index++)
            {
                var stage = activeStages[index];
                if (!string.Equals(stage.SceneName, sceneName, StringComparison.OrdinalIgnoreCase))
                    continue;
                definition = stage;
                return true;
            }

            definition = null;
            return false;
        }

        /// <summary>
        /// Returns false when the filter leaves nothing, for example an empty list or, in a demo
        /// build, no stage numbered 1 to 4.
        /// </summary>
        public bool TryGetFirstStage(out StageDefinition definition)
        {
            var activeStages = ActiveStages;
            if (activeStages.Count > 0)
            {
                definition = activeStages[0];
                return true;
            }

            definition = null;
            return false;
        }

        private static StageDefinitionRegistry CreateFallback()
        {
            // If any layout fails to load, the exception escapes before fallback is assigned, so
            // the next LoadDefault call tries the whole build again.
            var result = CreateInstance<StageDefinitionRegistry>();
            result.hideFlags = HideFlags.HideAndDontSave;
            foreach (var stage in DefaultStages)
                result.stages.Add(CreateFallbackStage(stage));
            result.demoStage = CreateFallbackStage(DefaultDemo);
            return result;
        }

        /// <summary>
        /// Copies the definition instead of reusing it, because the copy must carry a layout built
        /// from StageData/stage{N}-layout. CreateFromSource throws if that asset is missing or
        /// malformed.
        /// </summary>
        private static StageDefinition CreateFallbackStage(StageDefinition stage)
        {
            var source = Resources.Load<TextAsset>($"StageData/stage{stage.StageNumber}-layout");
            var layout = StageLayoutData.CreateFromSource(stage.StageNumber, source);
            // Hidden and unsaved like the registry itself, so the generated layout neither shows
            // in the hierarchy nor gets written to disk.
            layout.hideFlags = HideFlags.HideAndDontSave;
            return new StageDefinition(
                stage.StageNumber,
                stage.SceneId,
                stage.SceneName,
                stage.ScenePath,
                layout);
        }
    }
}
