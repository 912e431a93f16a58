/*
 * Plays a one-shot sound at the player's position when PlayerExecutionState reports an execution
 * or a revival. Awake fills in the execution state before OnEnable subscribes to its two events,
 * and OnDisable removes both handlers.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using UnityEngine;

namespace CallaDex.Player
{
    // 처형·되살림 순간의 짧은 소리를 AudioManager의 PlayOneShot으로 낸다.
    [DisallowMultipleComponent]
    public sealed class PlayerSoundPlayer : MonoBehaviour
    {
        [Tooltip("처형당하는 순간.")]
        [SerializeField] private SoundDefinition executed;

        [Tooltip("되살아나는 순간.")]
        [SerializeField] private SoundDefinition revived;

        [Tooltip("비우면 이 오브젝트에서 찾는다.")]
        [SerializeField] private PlayerExecutionState executionState;

        [Tooltip("비우면 GameManager.Instance.Audio 를 쓴다.")]
        [SerializeField] private AudioManager audioManager;

        private AudioManager boundAudio;

        private void Awake()
        {
            if (executionState == null)
                executionState = GetComponent<PlayerExecutionState>();
        }

        private void OnEnable()
        {
            if (executionState == null) return;
            executionState.OnExecuted += HandleExecuted;
            executionState.OnRevived += HandleRevived;
        }

        private void OnDisable()
        {
            if (executionState == null) return;
            executionState.OnExecuted -= HandleExecuted;
            executionState.OnRevived -= HandleRevived;
        }

        private void HandleExecuted(PlayerExecutionState source)
        {
            Play(executed);
        }

        private void HandleRevived(PlayerExecutionState source)
        {
            Play(revived);
        }

        private void Play(SoundDefinition sound)
        {
            if (sound == null) return;
            // The audio manager is resolved again on every play. The serialized one is passed in
            // when set, and otherwise the last resolved one is passed, and the result is cached.
            boundAudio = AudioManager.Resolve(audioManager != null ? audioManager : boundAudio);
            if (boundAudio == null) return;
            boundAudio.PlayOneShot(sound, transform.position, 1f);
        }
    }
}
