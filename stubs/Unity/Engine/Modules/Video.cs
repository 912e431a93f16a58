// Stand-in for Unity's video module: nothing is decoded; a prepared video plays to its end at once and raises
// its events (a looping one stays on its first frame).
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }
    public enum VideoAspectRatio { NoScaling = 0, FitVertically = 1, FitHorizontally = 2, FitInside = 3, FitOutside = 4, Stretch = 5 }
    public enum VideoTimeSource { AudioDSPTimeSource = 0, GameTimeSource = 1 }
    public enum VideoTimeReference { Freerun = 0, InternalTime = 1, ExternalTime = 2 }

    public sealed class VideoClip : Object
    {
        public string originalPath { get; set; } = string.Empty;
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30.0;
        public double length { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
        public uint pixelAspectRatioNumerator { get; set; } = 1;
        public uint pixelAspectRatioDenominator { get; set; } = 1;
        public ushort audioTrackCount { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);
        public delegate void TimeEventHandler(VideoPlayer source, double seconds);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler started;
        public event EventHandler frameDropped;
        public event ErrorEventHandler errorReceived;
        public event EventHandler seekCompleted;
        public event TimeEventHandler clockResyncOccurred;
        public event FrameReadyEventHandler frameReady;

        private readonly AudioSource[] targets = new AudioSource[8];
        private bool playing;
        private bool paused;
        private bool prepared;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
        public VideoTimeReference timeReference { get; set; }
        public VideoTimeSource timeSource { get; set; }
        public Camera targetCamera { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public RenderTexture targetTexture { get; set; }
        public Renderer targetMaterialRenderer { get; set; }
        public string targetMaterialProperty { get; set; } = "_MainTex";
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public double externalReferenceTime { get; set; }
        public ushort controlledAudioTrackCount { get; set; } = 1;
        public bool canSetTime => true;
        public bool canSetPlaybackSpeed => true;
        public bool canStep => true;
        public bool isPrepared => prepared;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public double time { get; set; }
        public long frame { get; set; } = -1;
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        public float frameRate => clip != null ? (float)clip.frameRate : 0f;
        public double length => clip != null ? clip.length : 0.0;
        public uint width => clip != null ? clip.width : 0;
        public uint height => clip != null ? clip.height : 0;
        public double clockTime => time;
        public Texture texture => renderMode == VideoRenderMode.RenderTexture ? targetTexture : null;
        public ushort audioTrackCount => clip != null ? clip.audioTrackCount : (ushort)0;

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { if (trackIndex < targets.Length) targets[trackIndex] = source; }
        public AudioSource GetTargetAudioSource(ushort trackIndex) => trackIndex < targets.Length ? targets[trackIndex] : null;
        public void EnableAudioTrack(ushort trackIndex, bool enabled) { }
        public bool IsAudioTrackEnabled(ushort trackIndex) => true;
        public void SetDirectAudioVolume(ushort trackIndex, float volume) { }
        public float GetDirectAudioVolume(ushort trackIndex) => 1f;
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }
        public bool GetDirectAudioMute(ushort trackIndex) => false;

        // Play On Awake starts a video that has a source when the player becomes enabled and active.
        internal override void OnEngineEnable()
        {
            base.OnEngineEnable();
            bool hasSource = source == VideoSource.VideoClip ? clip != null : !string.IsNullOrEmpty(url);
            if (playOnAwake && hasSource) Play();
        }

        private string Problem()
        {
            if (source == VideoSource.VideoClip) return clip == null ? "No video clip." : null;
            if (string.IsNullOrEmpty(url)) return "No URL.";
            string path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = new Uri(path).LocalPath;
            else if (path.Contains("://")) return null;
            return File.Exists(path) ? null : "Cannot read file " + url;
        }

        public void Prepare()
        {
            if (prepared) return;
            string problem = Problem();
            if (problem != null)
            {
                errorReceived?.Invoke(this, problem);
                return;
            }
            prepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            Prepare();
            if (!prepared) return;
            bool wasPaused = paused;
            playing = true;
            paused = false;
            if (wasPaused) return;
            frame = 0;
            time = 0;
            started?.Invoke(this);
            if (sendFrameReadyEvents) frameReady?.Invoke(this, 0);
            if (isLooping) return;
            // Nothing to decode: the end arrives at once.
            time = length;
            frame = (long)frameCount - 1;
            playing = false;
            loopPointReached?.Invoke(this);
        }

        public void Pause()
        {
            if (!prepared) Prepare();
            if (playing) paused = true;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            prepared = false;
            time = 0;
            frame = -1;
        }

        public void StepForward()
        {
            frame++;
            if (sendFrameReadyEvents) frameReady?.Invoke(this, frame);
        }
    }
}
