/*
 * Plays a sound at this object's position, plus an offset, when the node reports a confirmed
 * gather or depletion. The node is found on this object or a parent in Awake. Events are
 * subscribed only while enabled, and without a node nothing plays. The audio manager is resolved
 * again on each play.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>
    /// 노드 하나의 채집 확정·고갈 소리를 재생한다.
    ///
    /// 정말로 캤다고 확정됐을 때와, 마지막 한 번을 캐서 노드가 사라질 때를 맡는다.
    /// 노드마다 하나씩 붙어 그 노드 자리에서 소리를 낸다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class ResourceNodeSoundPlayer : MonoBehaviour
    {
        [Tooltip("채집 1회가 확정될 때. 캐는 도중의 타격음(GatherSoundPlayer)과는 다른 소리다.")]
        [SerializeField] private SoundDefinition gatherConfirmed;

        [Tooltip("다 캐서 노드가 사라질 때. 나무가 쓰러지거나 바위가 부서지는 소리.")]
        [SerializeField] private SoundDefinition depleted;

        [Tooltip("소리가 나는 자리의 보정(m). 큰 바위는 중심이 땅속이라 올려 주는 편이 낫다.")]
        [SerializeField] private Vector3 offset = Vector3.zero;

        [Tooltip("비우면 이 오브젝트나 부모에서 찾는다.")]
        [SerializeField] private ResourceNode node;

        [Tooltip("비우면 GameManager.Instance.Audio 를 쓴다.")]
        [SerializeField] private AudioManager audioManager;

        private AudioManager boundAudio;

        /// <summary>확정 채집 횟수(재생 성공 여부와 무관하게 이벤트 수신 횟수).</summary>
        public int ConfirmedCount { get; private set; }

        private void Awake()
        {
            if (node == null) node = GetComponentInParent<ResourceNode>();
        }

        private void OnEnable()
        {
            if (node == null) return;
            node.OnGatherConfirmed += HandleConfirmed;
            node.OnDepleted += HandleDepleted;
        }

        private void OnDisable()
        {
            if (node == null) return;
            node.OnGatherConfirmed -= HandleConfirmed;
            node.OnDepleted -= HandleDepleted;
        }

        private void HandleConfirmed(ResourceNode source)
        {
            ConfirmedCount++;
            Play(gatherConfirmed);
        }

        private void HandleDepleted(ResourceNode source)
        {
            Play(depleted);
        }

        private void Play(SoundDefinition sound)
        {
            if (sound == null) return;
            // Resolve is given the inspector manager when one is set, otherwise the last one
            // bound. The result is kept for the next play, and a null result skips the sound.
            boundAudio = AudioManager.Resolve(audioManager != null ? audioManager : boundAudio);
            if (boundAudio == null) return;

            boundAudio.PlayOneShot(sound, transform.position + offset, 1f);
        }
    }
}
