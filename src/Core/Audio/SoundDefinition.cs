using System;
using UnityEngine;
using UnityEngine.Audio;

namespace CallaDex.Core.Audio
{
    /// <summary>
    /// 소리 하나의 완전한 정의: 어떤 클립 중 무엇을 어떤 음정·음량으로, 어떤
    /// 거리·출력에, 얼마나 겹쳐 나고, 간헐 소리라면 어떤 간격으로 낼지.
    ///
    /// 발사체·채집 도구·이펙트가 각자 AudioClip 을 직접 잡지 않고 이것을 본다 —
    /// 같은 계열 소리를 한 곳에서 고를 수 있게 하기 위해서다.
    /// </summary>
    [CreateAssetMenu(menuName = "CallaDex/Sound Definition", fileName = "SD_")]
    public sealed class SoundDefinition : ScriptableObject
    {
        [Header("클립")]
        [Tooltip("같은 사건에 번갈아 쓸 변주들. 하나만 넣어도 되지만 반복이 금방 귀에 걸린다.")]
        [SerializeField] AudioClip[] variants;

        [Header("출력")]
        [Tooltip("설정 화면에서 이 소리의 음량을 조절할 항목.")]
        [SerializeField] AudioChannel channel;
        [Tooltip("믹서 그룹. 비워 두면 기본 출력으로 나간다 — 믹서가 없어도 소리는 들린다.")]
        [SerializeField] AudioMixerGroup mixerGroup;

        [Tooltip("재생마다 무작위로 고르는 음정 범위. 같은 파일도 다르게 들린다.")]
        [SerializeField] Vector2 pitchRange = new Vector2(0.94f, 1.06f);
        [Tooltip("재생마다 무작위로 고르는 볼륨 범위.")]
        [SerializeField] Vector2 volumeRange = new Vector2(0.85f, 1f);

        [Header("공간")]
        [Tooltip("0 이면 2D(화면 전체에서 같은 크기), 1 이면 완전한 3D. UI 와 본인 전용 소리는 0.")]
        [SerializeField, Range(0f, 1f)] float spatialBlend = 1f;
        [Tooltip("이 거리 안에서는 감쇠하지 않는다. 소리의 '몸집'이다.")]
        [SerializeField, Min(0.01f)] float minDistance = 2f;
        [Tooltip("이 거리 밖에서는 들리지 않는다. 격자 한 칸이 2유닛이므로 칸 수로 환산해 잡는다.")]
        [SerializeField, Min(0.02f)] float maxDistance = 30f;
        [Tooltip("거리에 따른 감쇠 방식. Linear 는 최대 거리에서 확실히 0 이 되고, Logarithmic 은 더 현실적이다.")]
        [SerializeField] AudioRolloffMode rolloff = AudioRolloffMode.Linear;

        [Header("겹침")]
        [Tooltip("이 소리가 동시에 울릴 수 있는 최대 개수. 넘으면 새 요청을 버려서 소리가 뭉개지지 않게 한다.")]
        [SerializeField, Min(1)] int maxConcurrent = 4;

        [Header("반복")]
        [Tooltip("간헐 재생에서 다음 소리까지의 간격(초) 최소·최대. 루프와 단발 원샷에는 쓰이지 않는다.")]
        [SerializeField] Vector2 interval = new Vector2(0.4f, 1.2f);

        /// <summary>
        /// 무작위 재생마다 따로 뽑는 스트림이다.
        /// </summary>
        static System.Random audioRandom = new System.Random();

        /// <summary>
        /// Runs before scene load, so the random stream is recreated even when domain reload is
        /// disabled in the editor.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetRandom() => audioRandom = new System.Random();

        static float AudioRange(float min, float max) => min + (max - min) * (float)audioRandom.NextDouble();

        public AudioClip[] Variants => variants;
        public AudioChannel Channel => channel;
        public AudioMixerGroup MixerGroup => mixerGroup;
        public float SpatialBlend => spatialBlend;
        public float MaxDistance => maxDistance;
        /// <summary>
        /// Clamps to at least 1 even if the serialized value is edited below the Min attribute.
        /// </summary>
        public int MaxConcurrent => Mathf.Max(1, maxConcurrent);
        /// <summary>
        /// The range can be entered in either order; Min and Max keep the lowest and highest
        /// correct either way.
        /// </summary>
        public float QuietestVolume => Mathf.Min(volumeRange.x, volumeRange.y);
        public float LoudestVolume => Mathf.Max(volumeRange.x, volumeRange.y);
        public float LowestPitch => Mathf.Min(pitchRange.x, pitchRange.y);
        public float HighestPitch => Mathf.Max(pitchRange.x, pitchRange.y);

        public bool HasClips
        {
            get
            {
                if (variants == null) return false;
                for (var i = 0; i < variants.Length; ++i)
                {
                    if (variants[i] != null) return true;
                }
                return false;
            }
        }

        public int VariantCount => variants == null ? 0 : variants.Length;

        /// <summary>
        /// 뽑기 정책은 SoundVariantPicker 에서만 온다 — 방금 나온 변주는 바로
        /// 다시 나오지 않는다. 빈 칸을 뽑으면 네 번까지 다시 뽑고, 그래도 없으면
        /// 첫 유효 변주를 돌려준다.
        /// </summary>
        public AudioClip PickClip(SoundVariantPicker picker)
        {
            if (variants == null || variants.Length == 0) return null;
            if (picker == null) return FirstNonNull();
            // A bounded retry: with empty slots in the array, picking could otherwise loop for a
            // long time. After four misses it falls back to a fixed clip.
            for (var attempt = 0; attempt < 4; ++attempt)
            {
                var index = picker.Pick(variants.Length, AudioRandomRange);
                // Pick returns NoIndex only when count is at most 0, which the length check above
                // already rules out.
                if (index < 0) break;
                if (variants[index] != null) return variants[index];
            }
            // This fallback bypasses the picker, so LastIndex still points at the last empty slot
            // that was drawn.
            return FirstNonNull();
        }

        public float NextPitch() => AudioRange(LowestPitch, HighestPitch);

        public float NextVolume() => AudioRange(QuietestVolume, LoudestVolume);

        public float NextInterval() => AudioRange(Mathf.Min(interval.x, interval.y), Mathf.Max(interval.x, interval.y));

        /// <summary>
        /// 공간·혼합 설정을 AudioSource 에 적용한다. 음정·음량은 호출하는 쪽이
        /// NextPitch/NextVolume 로 뽑아 넘긴다.
        /// </summary>
        public void ApplyTo(AudioSource source)
        {
            if (source == null) return;
            source.outputAudioMixerGroup = mixerGroup;
            source.spatialBlend = spatialBlend;
            source.rolloffMode = rolloff;
            source.minDistance = minDistance;
            // Keeps maxDistance strictly above minDistance, even if minDistance was set larger
            // than maxDistance.
            source.maxDistance = Mathf.Max(maxDistance, minDistance + 0.01f);
            // 도플러는 근거리 액션 게임에서 음정만 흔들어 방향 단서를 헷갈리게 한다.
            source.dopplerLevel = 0f;
        }

        AudioClip FirstNonNull()
        {
            for (var i = 0; i < variants.Length; ++i)
            {
                if (variants[i] != null) return variants[i];
            }
            return null;
        }

        /// <summary>
        /// Next(n) returns a value in [0, n), which meets the contract that Pick requires of
        /// randomRange.
        /// </summary>
        static int AudioRandomRange(int maxExclusive) => audioRandom.Next(maxExclusive);
    }
}
