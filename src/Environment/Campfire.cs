/*
 * Animates a campfire's light and sound each frame. Awake records the light's starting local
 * position and a random noise offset. OnEnable routes both audio sources through the ambience
 * settings channel and starts the looping bed, which OnDisable stops. Update sets the light's
 * intensity and position from Perlin noise over scaled time, then counts down to the next crackle,
 * which plays a random clip at a random pitch and volume and may emit sparks.
 */
using CallaDex.Core.Audio;
using UnityEngine;

namespace CallaDex.Environment
{
    /// <summary>
    /// 모닥불. 밝기 두 층의 흔들림, 광원의 떨림, 타닥 소리와 불티를 함께 움직여 불이 살아 보이게 한다.
    /// 이 스크립트는 밝기와 간격만 흔들고 모양은 그대로 둔다.
    /// </summary>
    [DisallowMultipleComponent]
    public class Campfire : MonoBehaviour
    {
        [Header("불빛")]
        [SerializeField] private Light fireLight;

        [Tooltip("흔들림의 중심이 되는 밝기. 실제 밝기는 이 값 위아래로 움직인다.")]
        [SerializeField, Min(0f)] private float baseIntensity = 2.4f;
        [Tooltip("밝기가 흔들리는 폭의 비율. 0이면 고정, 1이면 0~2배 사이를 오간다.")]
        [SerializeField, Range(0f, 1f)] private float flickerAmount = 0.42f;
        [Tooltip("흔들림 속도. 너무 빠르면 형광등처럼 보인다.")]
        [SerializeField, Min(0.01f)] private float flickerSpeed = 1.7f;
        [Tooltip("광원이 좌우로 떠는 거리(m). 그림자가 미세하게 움직여 불이 살아 보인다.")]
        [SerializeField, Min(0f)] private float positionJitter = 0.04f;

        [Header("소리")]
        [Tooltip("끊김 없이 도는 화염 베드.")]
        [SerializeField] private AudioSource bedSource;
        [Tooltip("타닥 소리를 재생할 원샷 전용 소스. 베드와 나눠야 서로 끊지 않는다.")]
        [SerializeField] private AudioSource crackleSource;
        [SerializeField] private AudioClip[] crackleClips;
        [Tooltip("타닥 소리 사이 간격의 최소·최대(초).")]
        [SerializeField] private Vector2 crackleInterval = new Vector2(0.22f, 1.7f);
        [Tooltip("재생마다 무작위로 바꾸는 음정 범위. 같은 파일도 다르게 들린다.")]
        [SerializeField] private Vector2 cracklePitch = new Vector2(0.86f, 1.2f);
        [SerializeField] private Vector2 crackleVolume = new Vector2(0.4f, 1f);

        [Header("불티")]
        [SerializeField] private ParticleSystem sparks;
        [Tooltip("타닥 소리가 날 때 불티가 함께 튈 확률. 소리와 그림이 같이 움직인다.")]
        [SerializeField, Range(0f, 1f)] private float sparkBurstChance = 0.55f;
        [SerializeField] private Vector2Int sparkBurst = new Vector2Int(2, 7);

        private Vector3 lightHome;
        private float noiseOffset;
        private float nextCrackle;
        private int lastClipIndex = -1;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, filling the light
        /// and spark references from children.
        /// </summary>
        private void Reset()
        {
            fireLight = GetComponentInChildren<Light>();
            sparks = GetComponentInChildren<ParticleSystem>();
        }

        private void Awake()
        {
            if (fireLight != null)
            {
                lightHome = fireLight.transform.localPosition;
            }

            // 불마다 같은 무늬로 흔들리면 둘이 되는 순간 들킨다.
            noiseOffset = Random.value * 128f;
            // The first crackle also waits a random interval, so fires started together do not
            // crackle in step.
            nextCrackle = Random.Range(crackleInterval.x, crackleInterval.y);
        }

        private void OnEnable()
        {
            SettingsAudioSource.Bind(bedSource, AudioChannel.Ambience);
            SettingsAudioSource.Bind(crackleSource, AudioChannel.Ambience);
            // Starts only when a clip is assigned and the bed is not already playing, so
            // re-enabling does not restart it.
            if (bedSource != null && bedSource.clip != null && !bedSource.isPlaying)
            {
                bedSource.loop = true;
                bedSource.Play();
            }
        }

        private void OnDisable()
        {
            if (bedSource != null && bedSource.isPlaying)
            {
                bedSource.Stop();
            }
        }

        private void Update()
        {
            float dt = Time.deltaTime;
            UpdateLight();
            UpdateCrackle(dt);
        }

        private void UpdateLight()
        {
            if (fireLight == null)
            {
                return;
            }

            // Time.time is scaled time, so the flicker freezes while the time scale is zero.
            float t = Time.time * flickerSpeed + noiseOffset;
            // 두 층. 느린 파형에 빠른 파형을 얹어 단순한 맥박으로 보이지 않게 한다.
            float slow = Mathf.PerlinNoise(t, 0.5f);
            float fast = Mathf.PerlinNoise(t * 3.9f, 7.3f);
            float mix = slow * 0.68f + fast * 0.32f;

            // Maps mix 0..1 to a band around baseIntensity: with the defaults, mix 0 gives 2.4 ×
            // 0.58 ≈ 1.39, 0.5 gives 2.4, and 1 gives about 3.41.
            fireLight.intensity = baseIntensity * (1f + (mix - 0.5f) * 2f * flickerAmount);

            if (positionJitter > 0f)
            {
                // Separate noise rows keep the x and z offsets from moving together; each offset
                // of about ±0.5 is scaled to ±positionJitter, ±0.04 m by default.
                float ox = Mathf.PerlinNoise(t * 1.3f, 21.7f) - 0.5f;
                float oz = Mathf.PerlinNoise(t * 1.3f, 48.2f) - 0.5f;
                fireLight.transform.localPosition =
                    lightHome + new Vector3(ox, 0f, oz) * (positionJitter * 2f);
            }
        }

        /// <summary>
        /// 타닥거림은 주기적이지 않다. 간격과 크기를 무작위로 골라 같은 패턴이 반복되지 않게 한다.
        /// 소리가 나는 순간 불티도 함께 나온다 — 눈에 보이는 것과 들리는 것이 엇갈리기 시작하면 불이 아니다.
        /// </summary>
        private void UpdateCrackle(float dt)
        {
            if (crackleSource == null || crackleClips == null || crackleClips.Length == 0)
            {
                return;
            }

            nextCrackle -= dt;
            if (nextCrackle > 0f)
            {
                return;
            }

            // The next interval is chosen before the clip, so a null pick still waits a full
            // interval.
            nextCrackle = Random.Range(crackleInterval.x, crackleInterval.y);

            AudioClip clip = PickClip();
            if (clip == null)
            {
                return;
            }

            // Pitch is set on the shared crackle source before each one-shot.
            crackleSource.pitch = Random.Range(cracklePitch.x, cracklePitch.y);
            crackleSource.PlayOneShot(clip, Random.Range(crackleVolume.x, crackleVolume.y));

            if (sparks != null && Random.value < sparkBurstChance)
            {
                // Integer Random.Range excludes its maximum, hence the + 1: the default (2, 7)
                // emits 2 to 7 sparks.
                sparks.Emit(Random.Range(sparkBurst.x, sparkBurst.y + 1));
            }
        }

        /// <summary>직전과 다른 파일을 고른다. 같은 타닥이 연달아 울리면 반복이 드러난다.</summary>
        private AudioClip PickClip()
        {
            if (crackleClips.Length == 1)
            {
                return crackleClips[0];
            }

            // Makes up to four tries for a non-null clip other than the last one. The fallback may
            // repeat the last clip or return null, which UpdateCrackle skips, and it does not
            // update lastClipIndex.
            for (int i = 0; i < 4; i++)
            {
                int next = Random.Range(0, crackleClips.Length);
                if (next == lastClipIndex || crackleClips[next] == null)
                {
                    continue;
                }

                lastClipIndex = next;
                return crackleClips[next];
            }

            return crackleClips[Random.Range(0, crackleClips.Length)];
        }
    }
}
