using UnityEngine;

namespace CallaDex.Core.Audio
{
    /// <summary>
    /// 멈추지 않고 도는 소리.
    ///
    /// 용도: 펄럭이는 깃발, 바람 소리, 마을 앰비언스처럼 듣는 동안 계속 있어야
    /// 하는 것. SoundDefinition 의 '반복' 값은 여기서 쓰이지 않는다 — 반복은
    /// 이 소리가 돌 뿐이다.
    ///
    /// 켜고 끌 때 볼륨을 짧게 오르내리게 했다. 뚝 끊기면 잘못 고장난 장치처럼
    /// 들린다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class LoopingSoundEmitter : MonoBehaviour
    {
        [Tooltip("울릴 소리. 변주가 여러 개면 첫 재생에 하나를 골라 계속 돈다.")]
        [SerializeField] SoundDefinition sound;

        [Tooltip("비우면 이 오브젝트에 AudioSource 를 스스로 만든다.")]
        [SerializeField] AudioSource source;

        [Tooltip("활성화되면 바로 돌기 시작할지. 바람처럼 항상 나는 소리에 켠다.")]
        [SerializeField] bool playOnEnable;

        [Tooltip("켜고 끌 때 볼륨이 오르내리는 시간(초). 0 이면 뚝 끊긴다.")]
        [SerializeField, Min(0f)] float fadeSeconds = 0.25f;

        readonly SoundVariantPicker picker = new SoundVariantPicker();
        float intensity = 1f;
        float fade;
        bool wantPlaying;
        SettingsAudioSource volume;

        public bool IsPlaying => source != null && source.isPlaying;
        public bool WantPlaying => wantPlaying;
        public SoundDefinition Sound => sound;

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
            StopImmediate();
        }

        void EnsureSource()
        {
            if (source != null) return;
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = true;
        }

        public void Play()
        {
            EnsureSource();
            if (sound == null || !sound.HasClips) return;
            wantPlaying = true;
            // If the source is already sounding, this only restores wantPlaying so that a fade-out
            // in progress turns back into a fade-in.
            if (source.isPlaying) return;
            var clip = sound.PickClip(picker);
            if (clip == null) return;
            sound.ApplyTo(source);
            // Keep the binding so Update can scale its base volume by the fade without changing
            // the player's channel setting.
            volume = SettingsAudioSource.Bind(source, sound.Channel);
            source.clip = clip;
            source.loop = true;
            // 처음 켜질 때는 0 에서 올라간다.
            volume.SetVolume(0f);
            source.Play();
        }

        public void Stop()
        {
            wantPlaying = false;
            // fadeSeconds 가 0 이어도 Update 가 다음 프레임에 멈춘다.
        }

        public void StopImmediate()
        {
            wantPlaying = false;
            fade = 0f;
            if (source != null) source.Stop();
        }

        /// <summary>
        /// 강도 0~1. 펄럭이는 밀도: 0 이면 거의 멈추고 1 이면 바람이 세다.
        /// 피치와 볼륨을 함께 올린다.
        /// </summary>
        public void SetIntensity(float value)
        {
            intensity = Mathf.Clamp01(value);
        }

        public void SetSound(SoundDefinition next)
        {
            if (sound == next) return;
            sound = next;
            picker.Reset();
            // 재생 중이면 멈추고, 아직 켜 두길 원하면 새 소리로 다시 켠다.
            if (source == null || !source.isPlaying) return;
            // The new sound starts at zero volume and fades in again, because Play sets the volume
            // to 0.
            source.Stop();
            if (wantPlaying) Play();
        }

        void Update()
        {
            if (source == null || sound == null) return;
            // Example: fadeSeconds 0.25 at 60 fps moves fade about 0.067 per frame, so a full fade
            // takes 15 frames.
            var step = fadeSeconds > 0f ? Time.deltaTime / fadeSeconds : 1f;
            fade = Mathf.MoveTowards(fade, wantPlaying ? 1f : 0f, step);

            if (!source.isPlaying)
            {
                // 멈춘 뒤에도 wantPlaying 이면 다시 켠다.
                if (wantPlaying) Play();
                return;
            }
            if (!wantPlaying && fade <= 0f)
            {
                source.Stop();
                return;
            }
            // Covers a source that was already playing before Play ever bound it.
            if (volume == null) volume = SettingsAudioSource.Bind(source, sound.Channel);
            // Example: volumeRange 0.85 to 1 at intensity 0.5 with fade 0.5 gives a base volume of
            // about 0.46 before the channel gain.
            volume.SetVolume(Mathf.Lerp(sound.QuietestVolume, sound.LoudestVolume, intensity) * fade);
            source.pitch = Mathf.Lerp(sound.LowestPitch, sound.HighestPitch, intensity);
        }
    }
}
