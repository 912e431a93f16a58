/*
 * Builds the main menu background under its own transform: a full-stretch still image, or a flat
 * dark green fill when no still is given, then an optional looping muted video in play mode, then
 * a horizontal gradient shade for menu readability. The video renders into a RenderTexture whose
 * image stays hidden until the first frame is ready and is hidden again on an error, leaving the
 * still visible. The player pauses and resumes with the component, and OnDestroy unsubscribes and
 * destroys the textures it created.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace CallaDex.UI
{
    public sealed class MainMenuBackdrop : MonoBehaviour
    {
        VideoPlayer player;
        RenderTexture videoTexture;
        RawImage movie;
        AspectRatioFitter movieFit;
        Texture2D shadeTexture;

        public void Build(Texture2D still, VideoClip clip) => Build(still, clip, null);
        public void Build(Texture2D still, string url) => Build(still, null, url);

        void Build(Texture2D still, VideoClip clip, string url)
        {
            // The still stretches to the parent, and Fit then keeps its aspect inside the parent.
            var sceneryRect = JourneyUi.Rect(transform, "Scenery", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);
            var scenery = sceneryRect.gameObject.AddComponent<RawImage>();
            scenery.texture = still;
            scenery.color = still != null
                ? Color.white
                : new Color32(35, 49, 32, 255);
            scenery.raycastTarget = false;
            if (still != null) Fit(sceneryRect, still.width / (float)still.height);

            if (clip != null || !string.IsNullOrEmpty(url))
            {
                // In edit mode only the still and the shade are built.
                var realtime = Application.isPlaying;
                if (realtime)
                {
                    var rect = JourneyUi.Rect(transform, "Character animation", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero);
                    movie = rect.gameObject.AddComponent<RawImage>();
                    movie.raycastTarget = false;
                    movie.enabled = false; // 첫 실제 프레임이 화면에 가지 않으면 아무것도 그리지 않는다
                    // URL sources start with a 16:9 guess that Prepared corrects once the video is
                    // prepared.
                    var aspect = clip != null && clip.height > 0 ? clip.width / (float)clip.height : 1.7777778f;
                    movieFit = Fit(rect, aspect);

                    // Width is fixed at 1920 and height follows the aspect: 16:9 gives 1080, never
                    // below 1.
                    videoTexture = new RenderTexture(1920, Mathf.Max(1, Mathf.RoundToInt(1920f / aspect)), 0);
                    videoTexture.Create();
                    movie.texture = videoTexture;

                    player = gameObject.AddComponent<VideoPlayer>();
                    player.playOnAwake = false;
                    if (clip != null) { player.source = VideoSource.VideoClip; player.clip = clip; }
                    else
                    {
                        player.source = VideoSource.Url;
                        player.url = url;
                        // Only URL sources need this, since a clip's size is known before
                        // playback.
                        player.prepareCompleted += Prepared;
                    }
                    player.isLooping = true;
                    player.audioOutputMode = VideoAudioOutputMode.None;
                    player.renderMode = VideoRenderMode.RenderTexture;
                    player.targetTexture = videoTexture;
                    player.waitForFirstFrame = true;
                    // Frame events are wanted only for the first frame; FirstFrame turns them off.
                    player.sendFrameReadyEvents = true;
                    player.frameReady += FirstFrame;
                    player.errorReceived += Failed;
                    player.Play();
                }
            }

            shadeTexture = new Texture2D(128, 1, TextureFormat.RGBA32, false) { name = "Menu readability gradient" };
            shadeTexture.wrapMode = TextureWrapMode.Clamp;
            for (var x = 0; x < shadeTexture.width; x++)
            {
                // Alpha stays 0.81 up to 22% of the width and eases to 0.015 by 64%; at 43%
                // InverseLerp and SmoothStep both give 0.5, so alpha ≈ 0.41.
                var percent = x / (float)(shadeTexture.width - 1);
                var t = Mathf.SmoothStep(0f, 1f, Mathf.InverseLerp(0.22f, 0.64f, percent));
                shadeTexture.SetPixel(x, 0, new Color(0.035f, 0.06f, 0.035f, Mathf.Lerp(0.81f, 0.015f, t)));
            }
            shadeTexture.Apply();
            var shade = JourneyUi.Rect(transform, "Readability shade", Vector2.zero, Vector2.one, Vector2.zero, Vector2.zero)
                .gameObject.AddComponent<RawImage>();
            shade.texture = shadeTexture;
            shade.raycastTarget = false;
        }

        /// <summary>
        /// FitInParent keeps the aspect and fits the whole rect within its parent.
        /// </summary>
        static AspectRatioFitter Fit(RectTransform rect, float aspect)
        {
            var fitter = rect.gameObject.AddComponent<AspectRatioFitter>();
            fitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            fitter.aspectRatio = aspect;
            return fitter;
        }

        void Prepared(VideoPlayer source)
        {
            // Only the display aspect changes; the RenderTexture keeps its first size.
            if (source.height > 0) movieFit.aspectRatio = source.width / (float)source.height;
        }

        void FirstFrame(VideoPlayer source, long frame)
        {
            movie.enabled = true;
            // Later frames need no event once the image is shown.
            source.sendFrameReadyEvents = false;
        }

        void Failed(VideoPlayer source, string message)
        {
            movie.enabled = false;
            Debug.LogWarning("Menu animation unavailable; showing the still background. " + message, this);
        }

        void OnDisable() { if (player != null) player.Pause(); }
        void OnEnable() { if (player != null) player.Play(); }

        /// <summary>
        /// Handlers are removed and the target detached before the texture is released and
        /// destroyed.
        /// </summary>
        void OnDestroy()
        {
            if (player != null)
            {
                player.frameReady -= FirstFrame;
                player.errorReceived -= Failed;
                player.prepareCompleted -= Prepared;
                player.Stop();
                player.targetTexture = null;
            }
            if (videoTexture != null)
            {
                videoTexture.Release();
                Release(videoTexture);
            }
            if (shadeTexture != null) Release(shadeTexture);
        }

        /// <summary>
        /// Destroy is used in play mode, DestroyImmediate in edit mode.
        /// </summary>
        static void Release(Object value)
        {
            if (Application.isPlaying) Destroy(value);
            else DestroyImmediate(value);
        }
    }
}
