/*
 * Serializable settings for one gameplay stage, filled in the inspector or through the
 * constructor, offering only read-only access.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>
    /// 한 개의 Gameplay Stage 를 구성하는 "설정" 만 담는 순수 데이터.
    /// 단계 번호, 씬 식별자와 이름/경로, 배치 데이터를 담는다.
    /// </summary>
    [System.Serializable]
    public sealed class StageDefinition
    {
        /// <summary>
        /// Min(1) only limits inspector edits; the constructor clamps in code, so 0 or -5 becomes
        /// 1.
        /// </summary>
        [SerializeField, Min(1)] private int stageNumber = 1;
        [SerializeField] private SceneId sceneId = SceneId.Gameplay;
        [SerializeField] private string sceneName;
        [SerializeField] private string scenePath;
        [SerializeField] private StageLayoutData layoutData;

        public int StageNumber => stageNumber;
        public SceneId SceneId => sceneId;
        public string SceneName => sceneName;
        public string ScenePath => scenePath;
        public StageLayoutData LayoutData => layoutData;

        /// <summary>
        /// Null, empty and whitespace-only strings all count as absent, so "  " gives false.
        /// </summary>
        public bool HasSceneName => !string.IsNullOrWhiteSpace(sceneName);
        public bool HasScenePath => !string.IsNullOrWhiteSpace(scenePath);

        /// <summary>
        /// Keeps the field defaults: stage 1 and SceneId.Gameplay, with no names, path or layout.
        /// </summary>
        public StageDefinition()
        {
        }

        public StageDefinition(
            int stageNumber,
            SceneId sceneId,
            string sceneName,
            string scenePath,
            StageLayoutData layoutData = null)
        {
            this.stageNumber = Mathf.Max(1, stageNumber);
            this.sceneId = sceneId;
            this.sceneName = sceneName;
            this.scenePath = scenePath;
            this.layoutData = layoutData;
        }
    }
}
