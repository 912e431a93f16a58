// Stand-in for Unity's audio module: sources and clips keep their state and a play clock; no sound is made.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioSourceCurveType { CustomRolloff = 0, SpatialBlend = 1, ReverbZoneMix = 2, Spread = 3 }
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);

        private float[] m_Data = Array.Empty<float>();
        private PCMReaderCallback reader;

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? samples / (float)frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => Create(name, lengthSamples, channels, frequency, stream, null, null);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0.");
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0.");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0.");
            AudioClip clip = new AudioClip
            {
                name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                m_Data = new float[lengthSamples * channels], reader = pcmreadercallback
            };
            // A streamed clip never has its reader callback called, and the set-position callback
            // is dropped, whereas Unity calls both while the clip streams.
            if (pcmreadercallback != null && !stream) pcmreadercallback(clip.m_Data);
            return clip;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || m_Data.Length == 0) return false;
            int start = ((offsetSamples % samples) + samples) % samples * channels;
            for (int i = 0; i < data.Length; i++) m_Data[(start + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private bool m_Mute;
        private bool playing;
        private bool paused;
        private double startedAt;
        private double pausedOffset;
        private readonly List<(AudioClip clip, double start)> oneShots = new List<(AudioClip, double)>();
        private readonly Dictionary<AudioSourceCurveType, AnimationCurve> curves = new Dictionary<AudioSourceCurveType, AnimationCurve>();

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        private static double Now => Time.unscaledTimeAsDouble;

        // Play On Awake starts the clip whenever the source becomes enabled and active; disabling stops it.
        internal override void OnEngineEnable()
        {
            base.OnEngineEnable();
            if (m_PlayOnAwake && m_Clip != null) Play();
        }
        internal override void OnEngineDisable()
        {
            base.OnEngineDisable();
            Stop();
        }
        private double Elapsed => paused ? pausedOffset : pausedOffset + (Now - startedAt) * Math.Abs(m_Pitch);

        public bool isPlaying
        {
            get
            {
                oneShots.RemoveAll(s => s.clip == null || Now - s.start >= s.clip.length / Math.Max(0.01f, Math.Abs(m_Pitch)));
                if (oneShots.Count > 0 && !paused) return true;
                if (!playing || paused || m_Clip == null) return false;
                if (m_Loop) return true;
                if (Elapsed >= m_Clip.length)
                {
                    playing = false;
                    return false;
                }
                return true;
            }
        }

        public float time
        {
            get
            {
                if (m_Clip == null || m_Clip.length <= 0f || (!playing && !paused)) return 0f;
                double e = Elapsed;
                return (float)(m_Loop ? e % m_Clip.length : Math.Min(e, m_Clip.length));
            }
            set
            {
                pausedOffset = Math.Max(0f, value);
                startedAt = Now;
            }
        }
        public int timeSamples
        {
            get => m_Clip != null ? Math.Min(m_Clip.samples - 1, (int)(time * m_Clip.frequency)) : 0;
            set { if (m_Clip != null && m_Clip.frequency > 0) time = value / (float)m_Clip.frequency; }
        }

        public void Play()
        {
            if (m_Clip == null) return;
            playing = true;
            paused = false;
            pausedOffset = 0;
            startedAt = Now;
        }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// volumeScale is ignored here, unlike Unity, which scales the one-shot's volume by it; the
        /// clip only enters the list that isPlaying checks against its start time and length.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            oneShots.Add((clip, Now));
        }
        public void Stop()
        {
            playing = false;
            paused = false;
            pausedOffset = 0;
            oneShots.Clear();
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize;
        public int sampleRate;
        public int numRealVoices;
        public int numVirtualVoices;
    }

    public sealed class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        private static AudioConfiguration config = new AudioConfiguration
        {
            speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000, numRealVoices = 32, numVirtualVoices = 512
        };

        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

        public static int outputSampleRate => config.sampleRate;
        /// <summary>
        /// Always returns true and reports no device change, while Unity restarts its audio system
        /// with the new configuration and can return false when that fails.
        /// </summary>
        public static bool Reset(AudioConfiguration configuration)
        {
            config = configuration;
            OnAudioConfigurationChanged?.Invoke(false);
            return true;
        }
    }

    // There is no capture hardware here: no device is listed, and a started recording is a silent clip.
    public sealed class Microphone
    {
        private sealed class Recording
        {
            public AudioClip clip;
            public bool loop;
            public double start;
        }

        private static readonly Dictionary<string, Recording> recordings = new Dictionary<string, Recording>();

        public static string[] devices => Array.Empty<string>();

        private static string Key(string deviceName) => deviceName ?? string.Empty;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (lengthSec <= 0 || frequency <= 0) return null;
            AudioClip clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            recordings[Key(deviceName)] = new Recording { clip = clip, loop = loop, start = Time.realtimeSinceStartupAsDouble };
            return clip;
        }
        public static void End(string deviceName) => recordings.Remove(Key(deviceName));
        public static bool IsRecording(string deviceName)
        {
            if (!recordings.TryGetValue(Key(deviceName), out Recording r)) return false;
            if (!r.loop && (Time.realtimeSinceStartupAsDouble - r.start) * r.clip.frequency >= r.clip.samples)
            {
                recordings.Remove(Key(deviceName));
                return false;
            }
            return true;
        }
        public static int GetPosition(string deviceName)
        {
            if (!recordings.TryGetValue(Key(deviceName), out Recording r) || r.clip == null) return 0;
            long pos = (long)((Time.realtimeSinceStartupAsDouble - r.start) * r.clip.frequency);
            return r.loop ? (int)(pos % r.clip.samples) : (int)Math.Min(pos, r.clip.samples);
        }
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            minFreq = 0;
            maxFreq = 0;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
