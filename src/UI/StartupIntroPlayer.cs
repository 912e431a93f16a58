/*
 * Plays an intro video over everything once, then returns control to a coroutine caller. Create
 * sets the file path, and Play is then started as a coroutine. Play builds an overlay canvas,
 * RawImage, AudioSource and URL-based VideoPlayer on the fly, and waits while polling Escape. The
 * finished, failed and skipped flags end every wait. Player events set the first two, and a double
 * Escape sets the third. IsOver turns a passed deadline into a failure, which caps preparation at
 * 5 s and playback at the video length plus 2 s.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using UnityEngine.Video;

namespace CallaDex.UI
{
    /// <summary>게임 시작 때 타이틀 전에 한 번 틀어 주는 세계관 INTRO.
    ///
    /// 영상은 `Resources`에 굽지 않는다. `StreamingAssets` 파일을 Unity가 URL로 직접 읽는다.
    /// `<see cref="VideoRelativePath"/>`가 기대 경로다.
    ///
    /// 파일이 없거나 재생에 실패하면 경고를 남기고 **넘어간다.** 인트로는 게임 의미 상태를 바꾸지 않는다.</summary>
    public sealed class StartupIntroPlayer : MonoBehaviour
    {
        /// StreamingAssets 아래 기대 경로.
        public const string VideoRelativePath = "Video/CallaDexIntro.mp4";

        /// <summary>
        /// Canvases with a lower sorting order draw beneath the intro.
        /// </summary>
        const int SortingOrder = 1100;
        const float PrepareTimeoutSeconds = 5f;
        const float PlaybackGraceSeconds = 2f;
        /// 이 시간 안에 두 번 누르면 건너뛴다.
        const float SkipWindowSeconds = 1f;

        string videoPath;
        VideoPlayer videoPlayer;
        RawImage screen;
        /// <summary>
        /// Negative infinity keeps the first press from ever counting as the second half of a
        /// double press.
        /// </summary>
        float lastEscapeTime = float.NegativeInfinity;
        bool canSkip;
        bool finished;
        bool failed;
        bool skipped;
        /// <summary>
        /// The same deadline serves both the prepare wait and the playback wait, and it is reset at
        /// the start of each.
        /// </summary>
        float deadline;

        /// 시작 코루틴에 붙여 인트로를 틀고, 끝나면 호출측이 Destroy한다.
        public static StartupIntroPlayer Create(Transform parent)
        {
            GameObject host = new GameObject("StartupIntroPlayer");
            host.transform.SetParent(parent, false);
            StartupIntroPlayer player = host.AddComponent<StartupIntroPlayer>();
            player.videoPath = Path.Combine(Application.streamingAssetsPath, VideoRelativePath);
            return player;
        }

        /// 인트로가 끝나면(또는 실패·건너뜀으로) 끝난다. allowSkip이 false면 Esc를 무시한다.
        public IEnumerator Play(bool allowSkip)
        {
            canSkip = allowSkip;
            // WebGL에서는 파일 확인 없이 바로 재생을 시도한다.
            if (Application.platform != RuntimePlatform.WebGLPlayer && !File.Exists(videoPath))
            {
                Debug.LogWarning($"{nameof(StartupIntroPlayer)}: 인트로 영상이 없어 건너뛴다. ({videoPath})", this);
                yield break;
            }

            BuildScreen();
            videoPlayer.Prepare();
            deadline = Time.realtimeSinceStartup + PrepareTimeoutSeconds;
            // Escape is also read during preparation, so a slow load can be skipped.
            while (!videoPlayer.isPrepared && !IsOver(Time.realtimeSinceStartup))
            {
                PollEscape();
                yield return null;
            }
            if (!IsOver(Time.realtimeSinceStartup))
            {
                // The texture may not exist yet right after preparation. The playback loop
                // attaches it once it appears.
                if (videoPlayer.texture != null)
                {
                    screen.texture = videoPlayer.texture;
                    screen.color = Color.white;
                }
                videoPlayer.Play();
                // A 30-second video gives a deadline 32 s from now.
                deadline = Time.realtimeSinceStartup + (float)videoPlayer.length + PlaybackGraceSeconds;
                while (!IsOver(Time.realtimeSinceStartup))
                {
                    if (screen.texture == null && videoPlayer.texture != null)
                    {
                        screen.texture = videoPlayer.texture;
                        screen.color = Color.white;
                    }
                    PollEscape();
                    yield return null;
                }
            }
            // Stop runs on every path that built the screen, whether the video finished, failed or
            // was skipped.
            videoPlayer.Stop();
        }

        /// Keyboard.current는 Escape 전용 PlayerInput 생성 없이 읽는 얕은 API다.
        void PollEscape()
        {
            Keyboard keyboard = Keyboard.current;
            if (keyboard != null && keyboard.escapeKey.wasPressedThisFrame)
                RegisterEscape(Time.realtimeSinceStartup);
        }

        void RegisterEscape(float now)
        {
            if (!canSkip) return;
            // Presses at 10.0 s and 10.8 s skip the intro. Presses at 10.0 s and 11.5 s do not,
            // and the later press becomes the new reference point.
            if (now - lastEscapeTime <= SkipWindowSeconds) skipped = true;
            lastEscapeTime = now;
        }

        bool IsOver(float now)
        {
            // Only the first timeout logs. Once any flag is set, later calls just report the end.
            if (!finished && !failed && !skipped && now > deadline) Fail("재생이 제시간에 끝나지 않았다.");
            return finished || failed || skipped;
        }

        void Fail(string reason)
        {
            failed = true;
            Debug.LogWarning($"{nameof(StartupIntroPlayer)}: 인트로를 끝까지 틀지 못하고 넘어간다. ({reason})", this);
        }

        void BuildScreen()
        {
            Canvas canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = SortingOrder;

            GameObject holder = new GameObject("Screen");
            holder.transform.SetParent(transform, false);
            screen = holder.AddComponent<RawImage>();
            screen.rectTransform.anchorMin = Vector2.zero;
            screen.rectTransform.anchorMax = Vector2.one;
            screen.rectTransform.offsetMin = Vector2.zero;
            screen.rectTransform.offsetMax = Vector2.zero;
            screen.color = Color.black;   // 첫 프레임 전까지는 검은 화면이다.

            // A listener is added only when the scene has none, so the video's audio can be heard.
            if (FindAnyObjectByType<AudioListener>() == null) gameObject.AddComponent<AudioListener>();
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;

            videoPlayer = gameObject.AddComponent<VideoPlayer>();
            videoPlayer.playOnAwake = false;
            videoPlayer.isLooping = false;
            videoPlayer.source = VideoSource.Url;
            videoPlayer.url = videoPath;
            videoPlayer.renderMode = VideoRenderMode.APIOnly;   // texture를 RawImage에 붙인다
            videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            // Audio track 0 is routed to the AudioSource created just above.
            videoPlayer.SetTargetAudioSource(0, source);

            videoPlayer.errorReceived += (_, message) => Fail(message);
            // Looping is off, so reaching the loop point marks the end of the video.
            videoPlayer.loopPointReached += _ => finished = true;
        }
    }
}
