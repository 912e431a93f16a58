using UnityEngine;

namespace CallaDex.Core.Audio
{
    /// <summary>
    /// 설정 저장 값을 실제 AudioSource 에 적용한다.
    ///
    /// 기준 볼륨과 채널 볼륨이 곱해진다 — 따로 놀지 않는다.
    /// 상시 재생 소스는 그 뒤에 자기 페이드를 덧곱할 수 있도록 기준값을 분리했다.
    /// </summary>
    public sealed class SettingsAudioSource : MonoBehaviour
    {
        [SerializeField] AudioSource source;
        [SerializeField] AudioChannel channel;
        [SerializeField, Range(0f, 1f)] float baseVolume = 1f;

        public AudioChannel Channel => channel;
        public float BaseVolume => baseVolume;

        /// <summary>
        /// 이미 묶인 소스라면 그대로 돌려준다 — 매 발사마다 변경 이벤트를
        /// 쌓지 않는다.
        /// </summary>
        public static SettingsAudioSource Bind(AudioSource source, AudioChannel channel)
        {
            if (source == null) return null;
            // Match on the stored source, because one GameObject can hold several AudioSources,
            // each with its own binding.
            foreach (var existing in source.GetComponents<SettingsAudioSource>())
            {
                if (existing.source != source) continue;
                existing.channel = channel;
                existing.Refresh();
                return existing;
            }
            // The source's current volume becomes the base, so an inspector volume is kept and the
            // channel gain multiplies it.
            var baseVolume = source.volume;
            var bound = source.gameObject.AddComponent<SettingsAudioSource>();
            bound.source = source;
            bound.channel = channel;
            bound.SetVolume(baseVolume);
            return bound;
        }

        public void SetVolume(float value)
        {
            baseVolume = Mathf.Clamp01(value);
            Refresh();
        }

        void OnEnable()
        {
            // Subscribe in OnEnable and remove in OnDisable so a disabled or destroyed binding is
            // never called on a settings change.
            GameSettings.Changed += Refresh;
            Refresh();
        }

        void OnDisable()
        {
            GameSettings.Changed -= Refresh;
        }

        void Refresh()
        {
            if (source != null) source.volume = baseVolume * Gain(channel, GameSettings.Current);
        }

        public static float Gain(AudioChannel channel, GameSettings.Values values)
        {
            switch (channel)
            {
                case AudioChannel.Bgm: return values.bgmVolume;
                case AudioChannel.Ambience: return values.ambienceVolume;
                case AudioChannel.Ui: return values.uiVolume;
                case AudioChannel.Voice: return values.voiceVolume;
                // Any channel without its own case, including Sfx, uses the SFX volume.
                default: return values.sfxVolume;
            }
        }
    }
}
