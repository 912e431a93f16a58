using UnityEngine;

namespace CallaDex.Core.Audio
{
    /// <summary>
    /// 정해진 간격으로 울리는 소리(간헐 재생).
    ///
    /// 용도: 채집 노드의 타격음처럼 플레이어가 행위를 누르고 있는 동안 일정한
    /// 박자로 나야 하는 것. 간격은 SoundDefinition 그대로 — '무작위 요소가 많은
    /// 노드는 소리 간격도 길게'라는 요구가 이 값으로 바로 닿는다.
    ///
    /// 이 클래스는 '소리가 난다'만 안다. 어떤 간격이 맞는지(획득 속도·남은 양)는
    /// 호출하는 쪽이 SoundDefinition 값과 IntervalScale 로 넘긴다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class IntervalSoundEmitter : MonoBehaviour
    {
        [Tooltip("울릴 소리. 간격은 이 정의의 '반복' 항목에서 온다.")]
        [SerializeField] SoundDefinition sound;

        [Tooltip("비우면 이 오브젝트에 AudioSource 를 스스로 만든다.")]
        [SerializeField] AudioSource source;

        [Tooltip("활성화되면 바로 시작할지. 앰비언트처럼 항상 나는 것에 켠다.")]
        [SerializeField] bool playOnEnable;
        [Tooltip("첫 소리를 시작 즉시 낼지. 채집 타격처럼 반응이 바로 와야 하는 것에 켠다.")]
        [SerializeField] bool fireOnStart = true;

        /// <summary>
        /// One picker per emitter, so the no-immediate-repeat rule holds per emitter, not across
        /// emitters sharing a definition.
        /// </summary>
        readonly SoundVariantPicker picker = new SoundVariantPicker();
        float nextAt;
        bool running;

        public bool IsRunning => running;

        /// <summary>
        /// 호출하는 쪽이 채움: 획득 속도가 빠를수록 다음 소리가 가까워진다.
        /// 간격 범위를 SoundDefinition 에 두는 것은 그대로 — 여기는 '빨라진다'는
        /// 속도만 받는다. 1 이면 그대로.
        /// </summary>
        public float IntervalScale { get; set; } = 1f;

        void Awake()
        {
            EnsureSource();
        }

        void OnEnable()
        {
            if (playOnEnable) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        void EnsureSource()
        {
            if (source != null) return;
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = false;
        }

        public void Play()
        {
            EnsureSource();
            // Calling Play while already running keeps the current countdown instead of restarting
            // it.
            if (sound == null || running) return;
            running = true;
            // 시작 직후의 첫 소리는 바로 낸다 — 누르자마자 반응이 없으면 버튼이
            // 안 눌린 것처럼 느껴진다.
            nextAt = fireOnStart ? 0f : ScaledInterval();
        }

        public void Stop()
        {
            running = false;
        }

        /// <summary>타격처럼 실제 행위 한 번에 소리 한 번을 걸 때.</summary>
        public void PlayOnce()
        {
            EnsureSource();
            if (sound == null || !sound.HasClips) return;
            var clip = sound.PickClip(picker);
            if (clip == null) return;
            sound.ApplyTo(source);
            // Bind returns the existing binding on repeat calls, so calling it on every shot adds
            // no extra components or listeners.
            SettingsAudioSource.Bind(source, sound.Channel);
            source.pitch = sound.NextPitch();
            source.PlayOneShot(clip, sound.NextVolume());
        }

        /// <summary>
        /// 도구가 바뀌거나 노드 종류가 바뀔 때 소리를 갈아 끼운다. 타이머는
        /// 새 간격으로 다시 잰다 — 이전 도구의 남은 시간을 그대로 물려받지 않는다.
        /// </summary>
        public void SetSound(SoundDefinition next)
        {
            if (sound == next) return;
            sound = next;
            picker.Reset();
            if (running && sound != null) nextAt = ScaledInterval();
        }

        void Update()
        {
            if (!running || sound == null) return;
            nextAt -= Time.deltaTime;
            if (nextAt > 0f) return;
            // The interval is drawn anew on every shot, so a range like 0.4 to 1.2 gives an uneven
            // beat rather than a fixed one.
            nextAt = ScaledInterval();
            PlayOnce();
        }

        float ScaledInterval()
        {
            // 0 으로 나누거나 프레임 안에 수십 번 울리는 것을 막는 하한.
            return Mathf.Max(0.02f, sound.NextInterval() * Mathf.Max(0.01f, IntervalScale));
        }
    }
}
