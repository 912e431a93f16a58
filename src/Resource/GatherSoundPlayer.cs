/*
 * Plays a looping hit sound on this object while its player is gathering, choosing the clip by
 * resource type. Each advancing frame it reads the gathered resource as an int, with -1 meaning
 * none. It takes that value from the spawned network player, or else from the local gatherer's
 * target definition. It restarts the emitter only when the resource changes or the emitter has
 * stopped. ActiveResource records what is playing, and StopLoop clears it.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// 캐는 소리를 낸다.
    ///
    /// 왜 여기서 내나: 소리는 그걸 내는 사람의 자리에서 난다. 네가 광석을 캐면 다른 사람이
    /// 너한테서 캐는 소리를 듣는다. 누가 누구를 캐는지는 자원마다 다를 수 있으니
    /// <see cref="ResourceNodeDefinition"/>이 소리를 가지지 않게 한다.
    ///
    /// 로컬에서는 도착한 <see cref="ResourceGatherer"/>를 보고, 멀티에서는 상태만 이어받은
    /// <see cref="NetworkPlayer.GatheringResource"/>를 본다. 소리는 배우 위치에서 난다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class GatherSoundPlayer : MonoBehaviour
    {
        /// <summary>
        /// A field left empty makes that resource play nothing, because Update then stops the loop.
        /// </summary>
        [Header("자원별 타격 소리")]
        [SerializeField] private SoundDefinition stoneHit;
        [SerializeField] private SoundDefinition sandHit;
        [SerializeField] private SoundDefinition woodHit;

        [Header("참조")]
        [Tooltip("비우면 이 오브젝트에 만든다. 캐는 사람 자리에서 소리가 나야 한다.")]
        [SerializeField] private IntervalSoundEmitter emitter;

        [Tooltip("비우면 이 오브젝트에서 찾는다.")]
        [SerializeField] private NetworkPlayer networkPlayer;

        [Tooltip("세션이 없는 단독 실행용 폴백. 비우면 이 오브젝트에서 찾는다.")]
        [SerializeField] private ResourceGatherer localGatherer;

        /// <summary>
        /// Null while silent; it is set only after Play, which lets Update skip restarting the same
        /// sound.
        /// </summary>
        public ResourceType? ActiveResource { get; private set; }

        private void Awake()
        {
            if (networkPlayer == null) networkPlayer = GetComponent<NetworkPlayer>();
            if (localGatherer == null) localGatherer = GetComponent<ResourceGatherer>();
            if (emitter == null) emitter = GetComponent<IntervalSoundEmitter>();
            // After Awake the emitter is never null, so Update and StopLoop rely on it.
            if (emitter == null) emitter = gameObject.AddComponent<IntervalSoundEmitter>();
        }

        private void OnDisable() => StopLoop();

        private void Update()
        {
            // While paused, both ActiveResource and the emitter are left exactly as they were.
            if (!SimulationTime.Advancing) return;

            int mode = ReadGatheringResource();
            if (mode == -1) { StopLoop(); return; }
            var resource = (ResourceType)mode;

            var sound = SoundFor(resource);
            if (sound == null) { StopLoop(); return; }

            // If the emitter stopped on its own, it is started again for the same resource.
            if (ActiveResource == resource && emitter.IsRunning) return;

            emitter.SetSound(sound);
            emitter.Play();
            ActiveResource = resource;
        }

        private int ReadGatheringResource()
        {
            // A spawned network player overrides the local gatherer, even when both are present.
            if (networkPlayer != null && networkPlayer.IsSpawned)
                return networkPlayer.GatheringResource;

            if (localGatherer == null || !localGatherer.isActiveAndEnabled || !localGatherer.IsGathering) return -1;
            var target = localGatherer.Target;
            var def = target != null ? target.Definition : null;
            return def != null ? (int)def.ResourceType : -1;
        }

        private void StopLoop()
        {
            // Returning early keeps emitter.Stop from being called on every idle frame.
            if (!ActiveResource.HasValue) return;
            if (emitter != null) emitter.Stop();
            ActiveResource = null;
        }

        private SoundDefinition SoundFor(ResourceType type)
        {
            switch (type)
            {
                case ResourceType.Stone: return stoneHit;
                case ResourceType.Sand: return sandHit;
                case ResourceType.Wood: return woodHit;
            }
            return null;
        }
    }
}
