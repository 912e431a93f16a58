/*
 * Plays a one-shot sound at a cell when the RoadManager reports a tile placed or removed, or the
 * BridgeManager reports a bridge built. Subscriptions are made in OnEnable and removed in
 * OnDisable. Every event goes through PlayAt, which stays silent during a warm-up after enabling
 * and for events beyond a per-frame count, so loads and syncs that lay many tiles at once do not
 * stack sounds.
 */
#nullable disable
using CallaDex.Core;
using CallaDex.Core.Audio;
using UnityEngine;

namespace CallaDex.Stage
{
    // 도로·다리가 놓이고 걷힐 때 제자리에서 소리를 낸다.
    [DisallowMultipleComponent]
    public sealed class RoadSoundPlayer : MonoBehaviour
    {
        [Header("소리")]
        [SerializeField] private SoundDefinition roadPlaced;
        [SerializeField] private SoundDefinition roadRemoved;
        [SerializeField] private SoundDefinition bridgeBuilt;

        [Header("참조")]
        [Tooltip("비우면 부모에서, 없으면 씬에서 찾는다.")]
        [SerializeField] private RoadManager roadManager;
        [SerializeField] private BridgeManager bridgeManager;
        [Tooltip("비우면 GameManager.Instance.Audio 를 쓴다.")]
        [SerializeField] private AudioManager audioManager;

        [Header("뭉텅이 억제")]
        [Tooltip("활성화 직후 이 시간 동안은 소리를 내지 않는다(초). 씬에 놓인 시작 배치를 거른다.")]
        [SerializeField, Min(0f)] private float warmupSeconds = 0.75f;
        [Tooltip("한 프레임에 이 수를 넘게 놓이면 동기화로 보고 그 프레임을 통째로 버린다.")]
        [SerializeField, Min(1)] private int bulkPlacementThreshold = 3;
        [Tooltip("소리가 나는 높이(m). 타일은 바닥이라 살짝 띄우는 편이 잘 들린다.")]
        [SerializeField] private float soundHeight = 0.3f;

        private AudioManager boundAudio;
        /// <summary>
        /// Unscaled time at which sounds start, set on each enable. For example, enabling at 5.0
        /// with a 0.75 s warm-up stays silent until 5.75.
        /// </summary>
        private float readyAt;
        /// <summary>
        /// -1 matches no real frame, so the first counted call starts a fresh count.
        /// </summary>
        private int frameCount = -1;
        private int placementsThisFrame;

        public bool IsWarmedUp => Time.unscaledTime >= readyAt;

        private void OnEnable()
        {
            readyAt = Time.unscaledTime + warmupSeconds;
            if (roadManager == null)
            {
                roadManager = GetComponentInParent<RoadManager>(true);
            }
            if (roadManager == null)
            {
                roadManager = FindAnyObjectByType<RoadManager>();
            }
            if (bridgeManager == null)
            {
                bridgeManager = FindAnyObjectByType<BridgeManager>();
            }
            if (roadManager != null)
            {
                roadManager.OnRoadTilePlaced += HandleRoadPlaced;
                roadManager.OnRoadTileRemoved += HandleRoadRemoved;
            }
            if (bridgeManager != null)
            {
                bridgeManager.OnBridgeBuilt += HandleBridgeBuilt;
            }
        }

        private void OnDisable()
        {
            if (roadManager != null)
            {
                roadManager.OnRoadTilePlaced -= HandleRoadPlaced;
                roadManager.OnRoadTileRemoved -= HandleRoadRemoved;
            }
            if (bridgeManager != null)
            {
                bridgeManager.OnBridgeBuilt -= HandleBridgeBuilt;
            }
        }

        private void HandleRoadPlaced(Vector2Int cell, RoadTilePiece piece) => PlayAt(roadPlaced, cell);

        private void HandleRoadRemoved(Vector2Int cell, RoadTilePiece piece) => PlayAt(roadRemoved, cell);

        private void HandleBridgeBuilt(Vector2Int cell) => PlayAt(bridgeBuilt, cell);

        private void PlayAt(SoundDefinition sound, Vector2Int cell)
        {
            if (sound == null || !IsWarmedUp)
            {
                return;
            }
            // The count covers placement, removal and bridge events alike, but only those that
            // passed the null and warm-up checks.
            if (IsBulkFrame())
            {
                return;
            }
            // An explicit audioManager takes precedence; otherwise the previously bound one is
            // passed to AudioManager.Resolve, and playback stops if that yields null.
            boundAudio = AudioManager.Resolve(audioManager != null ? audioManager : boundAudio);
            if (boundAudio == null)
            {
                return;
            }
            boundAudio.PlayOneShot(sound, RoadGrid.CellToWorld(cell, soundHeight));
        }

        // 한 프레임에 여럿 놓이면 일괄 복원이거나 놓을 때마다 실행되는 재계산이다.
        // 처리는 그대로 일어나고 소리만 건너뛴다.
        private bool IsBulkFrame()
        {
            if (frameCount != Time.frameCount)
            {
                frameCount = Time.frameCount;
                placementsThisFrame = 0;
            }
            placementsThisFrame++;
            // With a threshold of 3, the first three calls in a frame still play and the fourth
            // and later are silent; sounds already played in that frame are not withdrawn.
            return placementsThisFrame > bulkPlacementThreshold;
        }
    }
}
