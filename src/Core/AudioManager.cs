/*
 * Plays looping background music through two AudioSources that crossfade into each other, and
 * short one-shot sounds through a fixed pool of child AudioSources. Resolve finds an instance or
 * creates one. Initialize builds the voice pool, and Play also builds it on demand. LateUpdate
 * drives both halves each frame: it steps BGM fade levels and ducking on unscaled time, frees
 * pooled voices whose sources have stopped, and moves voices that follow a transform. Loudness
 * goes through SettingsAudioSource bindings per AudioChannel, and one-shots are released whenever
 * any scene unloads.
 */
using System.Collections;
using System.Collections.Generic;
using CallaDex.Core.Audio;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace CallaDex.Core
{
    public class AudioManager : MonoBehaviour, IInitializable
    {
        /// <summary>넘겨받은 것 → GameManager 의 것 → 장면에 있는 것 순서로 찾고,
        /// 어디에도 없으면 만들어서라도 넘겨 준다.</summary>
        public static AudioManager Resolve(AudioManager preferred = null)
        {
            // The lookup order is the explicit argument, then GameManager's Audio, then any
            // AudioManager already in the scene. Only when all three are missing is a new one
            // created and kept across scene loads.
            if (preferred != null) return preferred;
            if (GameManager.Instance != null && GameManager.Instance.Audio != null)
                return GameManager.Instance.Audio;
            AudioManager existing = Object.FindAnyObjectByType<AudioManager>();
            if (existing != null) return existing;
            var go = new GameObject("AudioManager (자동 생성)");
            var manager = go.AddComponent<AudioManager>();
            Object.DontDestroyOnLoad(go);
            Debug.LogWarning(
                "AudioManager 를 찾지 못해 자동으로 만들었다. Bootstrap 을 거치는 정식 흐름에서는 이 " +
                "경고가 나오면 안 된다 — 나온다면 GameManager 의 Audio 연결이 끊긴 것이다.", manager);
            return manager;
        }

        /// <summary>
        /// While enabled, any scene unload releases every pooled one-shot, whichever scene it was.
        /// Sounds then don't keep following transforms from the unloaded scene.
        /// </summary>
        private void OnEnable() => SceneManager.sceneUnloaded += HandleSceneUnloaded;
        private void OnDisable() => SceneManager.sceneUnloaded -= HandleSceneUnloaded;
        private void HandleSceneUnloaded(Scene scene) => StopAllOneShots();

        [Header("효과음 풀")]
        [Tooltip("동시에 울릴 수 있는 단발 소리의 총량. 넘으면 가장 오래된 것부터 거둔다.")]
        [SerializeField, Min(1)] private int voiceCount = 24;

        /// <summary>
        /// A voice counts as free when its Sound is null. Rent, Release, ActiveCount and LateUpdate
        /// all rely on that marker.
        /// </summary>
        private readonly List<Voice> voices = new List<Voice>();
        /// <summary>
        /// Holds one picker per SoundDefinition. PickerFor creates each one lazily, and it is
        /// dropped only by StopOneShots, so a sound's variant-picking state carries over between
        /// plays until then.
        /// </summary>
        private readonly Dictionary<SoundDefinition, SoundVariantPicker> pickers =
            new Dictionary<SoundDefinition, SoundVariantPicker>();

        private void Awake() => SceneObjects<AudioManager>.Register(this);
        private void OnDestroy() => SceneObjects<AudioManager>.Unregister(this);

        public IEnumerator Initialize()
        {
            BuildPool();
            yield break;
        }

        private void BuildPool()
        {
            // poolRoot doubles as the built flag, so Initialize and every Play call can call this
            // repeatedly without duplicating voices.
            if (poolRoot != null) return;
            var root = new GameObject("SfxVoices");
            root.transform.SetParent(transform, false);
            poolRoot = root.transform;

            // At least one voice is made even if voiceCount is zero or below. The default of 24
            // gives children Voice_00 through Voice_23.
            for (int i = 0; i < Mathf.Max(1, voiceCount); i++)
            {
                var go = new GameObject($"Voice_{i:00}");
                go.transform.SetParent(poolRoot, false);
                AudioSource source = go.AddComponent<AudioSource>();
                source.playOnAwake = false;
                source.loop = false;
                voices.Add(new Voice { Source = source });
            }
        }

        /// <summary>지금 도는 배경음. 없으면 null.</summary>
        public AudioClip CurrentBgm
            => risingBgm != null && risingBgm.Source != null ? risingBgm.Source.clip : null;

        /// <summary>
        /// risingBgm is null after StopBgm or FadeOutBgm, so this reports false while a fading-out
        /// track is still audible.
        /// </summary>
        public bool IsBgmPlaying
            => risingBgm != null && risingBgm.Source != null && risingBgm.Source.isPlaying;

        private void EnsureBgmSources()
        {
            // bgmA doubles as the created flag. A serialized bgmSource is reused as the first
            // voice, and the secondary source is always created here at runtime.
            if (bgmA != null) return;
            if (bgmSource == null)
            {
                var go = new GameObject("BgmSource");
                go.transform.SetParent(transform, false);
                bgmSource = go.AddComponent<AudioSource>();
            }
            bgmA = MakeBgmVoice(bgmSource);
            var secondary = new GameObject("BgmSource_Secondary");
            secondary.transform.SetParent(transform, false);
            bgmB = MakeBgmVoice(secondary.AddComponent<AudioSource>());
        }

        /// <summary>
        /// Both BGM sources start silent, looping and 2D. Their audible level is then set only
        /// through the bound SettingsAudioSource in CrossfadeBgm and StepBgmVoice.
        /// </summary>
        private BgmVoice MakeBgmVoice(AudioSource source)
        {
            source.playOnAwake = false;
            source.loop = true;
            source.volume = 0f;
            source.spatialBlend = 0f;
            source.outputAudioMixerGroup = bgmMixerGroup;
            return new BgmVoice
            {
                Source = source,
                Volume = SettingsAudioSource.Bind(source, AudioChannel.Bgm)
            };
        }

        // 곡이 바뀔 때 소리를 끊지 않고 넘긴다.
        public void PlayBgm(AudioClip clip, bool loop = true) => CrossfadeBgm(clip, 0f, 1f, loop);

        public void CrossfadeBgm(AudioClip clip, float fadeSeconds = 1.5f,
                                 float volumeScale = 1f, bool loop = true)
        {
            EnsureBgmSources();
            // Both voices share a single fade length, so a new call also changes the speed of any
            // fade already running.
            bgmFadeSeconds = Mathf.Max(0f, fadeSeconds);

            // A null clip fades out whatever is playing instead of starting anything.
            if (clip == null)
            {
                FadeOutBgm(bgmFadeSeconds);
                return;
            }

            // 같은 곡이 이미 올라와 도는 중이면 새로 시작하지 않는다.
            if (risingBgm != null && risingBgm.Source != null && risingBgm.Source.clip == clip
                && risingBgm.Source.isPlaying)
            {
                // Only the loudness is refreshed here. The track keeps its playback position
                // instead of restarting.
                risingBgm.Scale = volumeScale;
                risingBgm.Target = 1f;
                return;
            }

            // The voice that is not currently rising gets the new clip, and the other is told to
            // fade to zero. On the first call risingBgm is null, so A is picked and B fades. A
            // later call with a different clip picks B and fades A. The chosen voice's clip is
            // replaced even if it was still fading out an earlier track.
            BgmVoice next = risingBgm == bgmA ? bgmB : bgmA;
            (next == bgmA ? bgmB : bgmA).Target = 0f;

            next.Source.clip = clip;
            next.Source.loop = loop;
            next.Source.outputAudioMixerGroup = bgmMixerGroup;
            next.Scale = volumeScale;
            next.Target = 1f;
            // With a zero fade, as PlayBgm passes, the new track starts at full level at once.
            // Otherwise it starts silent and LateUpdate raises it.
            next.Level = bgmFadeSeconds > 0f ? 0f : 1f;
            // The final volume is level times per-track scale times the current duck. For example,
            // level 0.5, scale 0.8 and duck 0.5 give 0.2. Setting it before Play keeps the first
            // frame from being loud.
            next.Volume.SetVolume(next.Level * next.Scale * bgmDuck);
            next.Source.Play();
            risingBgm = next;
        }

        /// <summary>
        /// Cuts both voices at once with no fade, unlike FadeOutBgm.
        /// </summary>
        public void StopBgm()
        {
            EnsureBgmSources();
            StopBgmVoice(bgmA);
            StopBgmVoice(bgmB);
            risingBgm = null;
        }

        /// <summary>
        /// Only the targets change here. LateUpdate lowers the levels, and StepBgmVoice stops each
        /// source once it reaches zero.
        /// </summary>
        public void FadeOutBgm(float fadeSeconds = 1.5f)
        {
            EnsureBgmSources();
            bgmFadeSeconds = Mathf.Max(0f, fadeSeconds);
            bgmA.Target = 0f;
            bgmB.Target = 0f;
            risingBgm = null;
        }

        /// <summary>배경음을 한 겹 낮춘다. amount 는 남길 음량 비율(0~1)이다.</summary>
        public void SetBgmDuck(float amount, float speed = 4f)
        {
            // The duck multiplies every BGM volume and moves toward its target at speed units per
            // unscaled second. For example, amount 0.3 at speed 4 goes from 1 to 0.3 in about
            // 0.175 s. The 0.01 floor keeps a zero speed from freezing it.
            bgmDuckTarget = Mathf.Clamp01(amount);
            bgmDuckSpeed = Mathf.Max(0.01f, speed);
        }

        /// <summary>
        /// Resetting level and target means a later crossfade onto this voice starts from silence.
        /// </summary>
        private static void StopBgmVoice(BgmVoice voice)
        {
            if (voice == null || voice.Source == null) return;
            voice.Source.Stop();
            voice.Source.clip = null;
            voice.Level = 0f;
            voice.Target = 0f;
        }

        private void UpdateBgm()
        {
            // Nothing is stepped until some BGM call has created the voices.
            if (bgmA == null) return;
            bgmDuck = Mathf.MoveTowards(bgmDuck, bgmDuckTarget, bgmDuckSpeed * Time.unscaledDeltaTime);
            // step is the share of full level moved per frame. A 1.5 s fade with a 0.02 s frame
            // gives about 0.0133, so 0 to 1 takes 1.5 s, and a zero fade snaps in one frame.
            // Unscaled time keeps fades running when timeScale is zero.
            float step = bgmFadeSeconds > 0f ? Time.unscaledDeltaTime / bgmFadeSeconds : 1f;
            StepBgmVoice(bgmA, step);
            StepBgmVoice(bgmB, step);
        }

        private void StepBgmVoice(BgmVoice voice, float step)
        {
            if (voice.Source == null) return;
            voice.Level = Mathf.MoveTowards(voice.Level, voice.Target, step);

            // A voice that reached silence with a zero target is stopped and its clip cleared. Its
            // volume is not written again.
            if (voice.Level <= 0f && voice.Target <= 0f)
            {
                if (voice.Source.isPlaying) StopBgmVoice(voice);
                return;
            }
            voice.Volume.SetVolume(voice.Level * voice.Scale * bgmDuck);
        }

        /// <summary>
        /// Plays at a fixed world position; the voice does not move afterward.
        /// </summary>
        public void PlayOneShot(SoundDefinition sound, Vector3 position, float volumeScale = 1f)
            => Play(sound, position, null, volumeScale);

        public void PlayOneShot(SoundDefinition sound, Transform follow)
        {
            // Nothing plays without a transform to follow.
            if (follow == null) return;
            Play(sound, follow.position, follow, 1f);
        }

        /// <summary>화면 효과음. 위치를 두지 않아 3D 감쇠를 받지 않는다.</summary>
        public void PlayUi(SoundDefinition sound)
        {
            // Uses the Ui channel instead of the sound's own channel, and forces 2D after Play has
            // set everything else. voice is null when the play was refused.
            Voice voice = Play(sound, Vector3.zero, null, 1f, AudioChannel.Ui);
            if (voice != null) voice.Source.spatialBlend = 0f;
        }

        /// <summary>울리고 있는 단발 소리를 전부 거둔다.</summary>
        public void StopAllOneShots()
        {
            // Releasing an already free voice just stops it again. Pickers are kept here, unlike
            // in StopOneShots.
            for (int i = 0; i < voices.Count; i++) Release(voices[i]);
        }

        /// <summary>해당 소리만 거둔다.</summary>
        public void StopOneShots(SoundDefinition sound)
        {
            if (sound == null) return;
            foreach (Voice voice in voices)
                if (voice.Sound == sound) Release(voice);
            // Dropping the picker resets this sound's variant selection for its next play.
            pickers.Remove(sound);
        }

        /// <summary>
        /// Counts voices that still hold this sound. LateUpdate frees finished ones, so a sound
        /// that ended this frame counts until LateUpdate runs.
        /// </summary>
        public int ActiveCount(SoundDefinition sound)
        {
            if (sound == null) return 0;
            var count = 0;
            for (var i = 0; i < voices.Count; i++)
                if (voices[i].Sound == sound) count++;
            return count;
        }

        private Voice Play(SoundDefinition sound, Vector3 position, Transform follow,
                           float volumeScale = 1f, AudioChannel? channel = null)
        {
            BuildPool();
            if (sound == null || !sound.HasClips) return null;
            // The per-sound cap is checked before renting, so a capped sound never steals the
            // oldest voice from another sound.
            if (ActiveCount(sound) >= sound.MaxConcurrent) return null;

            // Rent may stop the oldest playing voice to make room.
            Voice voice = Rent();
            if (voice == null) return null;

            AudioClip clip = sound.PickClip(PickerFor(sound));
            // If no clip comes back, null is returned after Rent, so a voice taken from the oldest
            // sound stays stopped and free.
            if (clip == null) return null;

            // The clip, pitch, volume and loop set after this call take precedence over whatever
            // ApplyTo sets on the source.
            sound.ApplyTo(voice.Source);
            voice.Source.clip = clip;
            voice.Source.pitch = sound.NextPitch();
            // Bound on every play because the channel can differ per call, as PlayUi shows. The
            // volume is NextVolume times volumeScale, with volumeScale clamped at zero.
            SettingsAudioSource.Bind(voice.Source, channel ?? sound.Channel)
                .SetVolume(sound.NextVolume() * Mathf.Max(0f, volumeScale));
            voice.Source.loop = false;
            voice.Source.transform.position = position;
            voice.Sound = sound;
            voice.Follow = follow;
            // Unscaled start time is what Rent compares to pick the oldest voice.
            voice.StartedAt = Time.unscaledTime;
            voice.Source.Play();
            return voice;
        }

        /// <summary>풀에 남는 자리가 없으면 가장 오래된 목소리를 거둔다 — 방금 난 소리가
        /// 안 들리는 것보다 낫다.</summary>
        private Voice Rent()
        {
            // The first free voice wins. If every voice is busy, the one with the smallest
            // StartedAt is released and reused, so among starts at 3.0, 1.2 and 2.5 the 1.2 voice
            // is taken. Null comes back only from an empty pool.
            Voice oldest = null;
            for (var i = 0; i < voices.Count; i++)
            {
                Voice voice = voices[i];
                if (voice.Sound == null) return voice;
                if (oldest == null || voice.StartedAt < oldest.StartedAt) oldest = voice;
            }
            if (oldest != null) Release(oldest);
            return oldest;
        }

        /// <summary>
        /// The null check covers an AudioSource destroyed under the voice. Clearing Sound is what
        /// marks the voice free.
        /// </summary>
        private void Release(Voice voice)
        {
            if (voice.Source != null)
            {
                voice.Source.Stop();
                voice.Source.clip = null;
            }
            voice.Sound = null;
            voice.Follow = null;
        }

        private SoundVariantPicker PickerFor(SoundDefinition sound)
        {
            if (pickers.TryGetValue(sound, out SoundVariantPicker picker)) return picker;
            picker = new SoundVariantPicker();
            pickers[sound] = picker;
            return picker;
        }

        /// <summary>
        /// Runs after Update, so followed transforms have already moved this frame when voices copy
        /// their positions.
        /// </summary>
        private void LateUpdate()
        {
            UpdateBgm();

            for (int i = 0; i < voices.Count; i++)
            {
                Voice voice = voices[i];
                if (voice.Sound == null) continue;

                // Voices whose sound finished or whose source was destroyed are freed here, which
                // is how ActiveCount and Rent see them as available.
                if (voice.Source == null || !voice.Source.isPlaying)
                {
                    Release(voice);
                    continue;
                }

                if (voice.Follow != null)
                    voice.Source.transform.position = voice.Follow.position;
            }
        }

        /// <summary>
        /// Bypasses the pool, caps and pickers, and plays only if a serialized sfxSource is
        /// assigned.
        /// </summary>
        [System.Obsolete("SoundDefinition 을 받는 PlayOneShot 을 쓸 것. 이 경로는 2D 라 위치가 없다.")]
        public void PlaySfx(AudioClip clip)
        {
            if (sfxSource == null || clip == null) return;
            SettingsAudioSource.Bind(sfxSource, AudioChannel.Sfx);
            sfxSource.PlayOneShot(clip);
        }

        [Header("BGM")]
        [Tooltip("배경음 소스. 크로스페이드에 쓸 두 번째 소스는 실행 중에 스스로 만든다.")]
        [SerializeField] private AudioSource bgmSource;
        [Tooltip("배경음이 나갈 믹서 그룹. 비워 두면 기본 출력으로 나간다 - 없어도 소리는 들린다.")]
        [SerializeField] private AudioMixerGroup bgmMixerGroup;

        [Tooltip("남겨 둔 예전 2D 소스. 새 코드는 PlayOneShot 을 쓴다.")]
        [SerializeField] private AudioSource sfxSource;

        private Transform poolRoot;

        /// <summary>
        /// Shared fade length for both BGM voices. It is set by each CrossfadeBgm or FadeOutBgm
        /// call.
        /// </summary>
        private float bgmFadeSeconds = 1.5f;
        /// <summary>
        /// Current duck multiplier; 1 means no ducking. It moves toward bgmDuckTarget in UpdateBgm.
        /// </summary>
        private float bgmDuck = 1f;
        private float bgmDuckTarget = 1f;
        private float bgmDuckSpeed = 4f;

        /// <summary>
        /// risingBgm is the voice fading in or holding. It is null when no track is meant to be
        /// heard.
        /// </summary>
        private BgmVoice bgmA, bgmB, risingBgm;

        private sealed class BgmVoice
        {
            public AudioSource Source;
            public SettingsAudioSource Volume;
            public float Level;          // 현재 음량 0~1 (음향 설정·덕킹이 따로 걸린다)
            /// <summary>
            /// The level this voice moves toward, set only to 0 or 1.
            /// </summary>
            public float Target;
            public float Scale = 1f;     // 곡마다 타고난 세기
        }

        private sealed class Voice
        {
            public AudioSource Source;
            /// <summary>
            /// Null means the voice is free for Rent.
            /// </summary>
            public SoundDefinition Sound;
            public Transform Follow;
            public float StartedAt;     // Time.unscaledTime — timeScale 에 휘둘리지 않는 시각
        }
    }
}
