// Stand-in for Unity's video module: nothing is decoded; a prepared video plays to its end at once and raises
// its events (a looping one stays on its first frame).
using System;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoClip : Object
    {
        public ulong frameCount { get; set; }
        public double length { get; set; }
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event EventHandler started;
        public event ErrorEventHandler errorReceived;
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
        public RenderTexture targetTexture { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool waitForFirstFrame { get; set; } = true;
        public bool sendFrameReadyEvents { get; set; }
        public bool isPrepared => prepared;
        public double time { get; set; }
        public long frame { get; set; } = -1;
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        public double length => clip != null ? clip.length : 0.0;
        public uint width => clip != null ? clip.width : 0;
        public uint height => clip != null ? clip.height : 0;
        public Texture texture => renderMode == VideoRenderMode.RenderTexture ? targetTexture : null;

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { if (trackIndex < targets.Length) targets[trackIndex] = source; }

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
            // Only file paths are checked for existence; a URL with any other scheme counts as
            // readable here, whereas Unity tries to load it and reports an error when that fails.
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = new Uri(path).LocalPath;
            else if (path.Contains("://")) return null;
            return File.Exists(path) ? null : "Cannot read file " + url;
        }

        public void Prepare()
        {
            // Finishes inside the call and raises prepareCompleted or errorReceived before
            // returning; Unity prepares in the background and raises these events later.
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
            // Only frame 0 gets a frameReady event in this stub; Unity raises one for every
            // decoded frame while sendFrameReadyEvents is on.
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
    }
}
