/*
 * Tests the core services of a started runtime. The audio manager plays a sound on a pooled voice
 * at its position and channel volume, with a concurrency cap. Applied settings are saved and
 * applied again on a second start. A QA launch keeps its own install id in a separate preferences
 * file. The job manager lets only one player hold a job at a time.
 */
using System.IO;
using System.Linq;
using CallaDex.Core;
using CallaDex.Core.Audio;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Core
{
    [Collection("Engine")]
    public class ServicesTests
    {
        [Fact]
        public void ASoundPlaysOnAPooledVoiceAtItsChannelVolumeUntilItEnds()
        {
            CoreFixture.Reset();
            AudioManager audio = CoreFixture.Start().Audio;
            GameSettings.Values values = GameSettings.Current;
            // Preview applies the 0.5 effects volume without saving it.
            values.sfxVolume = 0.5f;
            GameSettings.Preview(values);
            // 4410 samples at 44100 Hz make a clip of 0.1 s.
            AudioClip clip = AudioClip.Create("Hit", 4410, 1, 44100, false);
            var sound = ScriptableObject.CreateInstance<SoundDefinition>();
            CoreFixture.Set(sound, "variants", new[] { clip });
            CoreFixture.Set(sound, "channel", AudioChannel.Sfx);
            // With a cap of one, the second PlayOneShot below adds no voice, so exactly one source
            // is playing.
            CoreFixture.Set(sound, "maxConcurrent", 1);

            audio.PlayOneShot(sound, new Vector3(1, 2, 3));
            audio.PlayOneShot(sound, Vector3.zero);
            AudioSource voice = Assert.Single(audio.GetComponentsInChildren<AudioSource>(), source => source.isPlaying);
            Assert.Same(clip, voice.clip);
            Assert.Equal(new Vector3(1, 2, 3), voice.transform.position);
            // The range accepts the channel's 0.5 or up to 15% below it, i.e. 0.425 to 0.5.
            Assert.InRange(voice.volume, 0.5f * 0.85f, 0.5f);
            Assert.Equal(1, audio.ActiveCount(sound));

            // Half a second outlasts the 0.1 s clip, so the voice has ended and no longer counts.
            PlayerLoopHost.RunSeconds(0.5f);
            Assert.Equal(0, audio.ActiveCount(sound));
        }

        [Fact]
        public void AppliedSettingsReachTheDisplayAndTheListenerAgainOnTheNextStart()
        {
            string data = CoreFixture.Reset();
            GameSettings.Values values = GameSettings.Current;
            values.masterVolume = 0.4f;
            values.targetFrameRate = 144;
            values.screenMode = FullScreenMode.Windowed;
            values.resolutionWidth = 1280;
            values.resolutionHeight = 720;
            // The applied master volume reaches the AudioListener at once.
            Assert.True(GameSettings.Apply(values, out string error), error);
            Assert.Equal(0.4f, AudioListener.volume);

            // A second start on the same data folder reads the settings back, and the start phases
            // apply them again.
            CoreFixture.Reset(data);
            Assert.Equal(0.4f, AudioListener.volume);
            Assert.Equal(144, Application.targetFrameRate);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            Assert.Equal(1280, Screen.width);
        }

        [Fact]
        public void AQaLaunchKeepsItsInstallIdInItsOwnPreferencesFile()
        {
            string data = CoreFixture.Reset();
            string normal = InstallId.Value;
            // Freezing the launch as QA switches the install id to the QA preferences file, which
            // holds a different 32-character id.
            CoreFixture.FreezeQaLaunch();
            string qa = InstallId.Value;
            Assert.NotEqual(normal, qa);
            Assert.Equal(32, qa.Length);
            Assert.Contains(qa, File.ReadAllText(RuntimePreferences.QaFilePath));

            // After a second start on the same folder, the normal id is unchanged and the QA
            // launch reuses its saved id.
            CoreFixture.Reset(data);
            Assert.Equal(normal, InstallId.Value);
            CoreFixture.FreezeQaLaunch();
            Assert.Equal(qa, InstallId.Value);
        }

        [Fact]
        public void AJobIsHeldByOnePlayerAtATime()
        {
            CoreFixture.Reset();
            GameManager manager = CoreFixture.Start();
            manager.PlayerSession.AddPlayer(new PlayerInfo { PlayerId = 1 });
            manager.PlayerSession.AddPlayer(new PlayerInfo { PlayerId = 2 });
            JobManager jobs = manager.Job;
            Assert.True(jobs.TryAssignJob(1, JobType.Miner));
            // Player 2 cannot take the job while player 1 holds it.
            Assert.False(jobs.TryAssignJob(2, JobType.Miner));
            // Assigning JobType.None releases the job, so player 2's next request succeeds.
            Assert.True(jobs.TryAssignJob(1, JobType.None));
            Assert.True(jobs.TryAssignJob(2, JobType.Miner));
            Assert.Equal(JobType.Miner, manager.PlayerSession.Players.Single(p => p.PlayerId == 2).Job);
        }
    }
}
