/*
 * Checks two ambience components in a running player loop. Campfire starts its looping bed at the
 * ambience volume, plays crackles and varies its light. PlayerFollowLight stays dark until a
 * PlayerLook object exists, then lights up above it.
 */
using CallaDex.Core;
using CallaDex.Environment;
using CallaDex.Player;
using CallaDex.Tests.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Environment
{
    [Collection("Engine")]
    public class AmbienceTests
    {
        [Fact]
        public void CampfireFlickersItsLightAndCracklesOverItsBed()
        {
            CoreFixture.Reset();
            var root = new GameObject("Campfire");
            // Kept inactive until every field is wired, so the Campfire starts with its light and
            // sources already set.
            root.SetActive(false);
            var light = new GameObject("FireLight").AddComponent<Light>();
            light.transform.SetParent(root.transform, false);
            var bed = root.AddComponent<AudioSource>();
            bed.playOnAwake = false;
            bed.clip = AudioClip.Create("Bed", 44100, 1, 44100, false);
            var crackle = new GameObject("Crackle").AddComponent<AudioSource>();
            crackle.transform.SetParent(root.transform, false);
            var fire = root.AddComponent<Campfire>();
            CoreFixture.Set(fire, "fireLight", light);
            CoreFixture.Set(fire, "bedSource", bed);
            CoreFixture.Set(fire, "crackleSource", crackle);
            // This crackle clip is 441000 samples at 44100 Hz, which makes it ten seconds long, so
            // it is still playing when checked two seconds in.
            CoreFixture.Set(fire, "crackleClips", new[] { AudioClip.Create("Crackle", 441000, 1, 44100, false) });
            root.SetActive(true);

            Assert.True(bed.isPlaying);
            Assert.True(bed.loop);
            Assert.Equal(GameSettings.Current.ambienceVolume, bed.volume);
            PlayerLoopHost.RunSeconds(2f);
            Assert.True(crackle.isPlaying);
            float before = light.intensity;
            // The intensity must lie within 42 percent of 2.4 either way, roughly 1.39 to 3.41.
            Assert.InRange(before, 2.4f * 0.58f, 2.4f * 1.42f);
            PlayerLoopHost.RunSeconds(0.5f);
            Assert.NotEqual(before, light.intensity);
        }

        [Fact]
        public void FollowLightTurnsOnOverTheLocalPlayer()
        {
            CoreFixture.Reset();
            var glow = new GameObject("PlayerFollowLight").AddComponent<PlayerFollowLight>();
            PlayerLoopHost.RunSeconds(0.6f);
            Assert.False(glow.GetComponent<Light>().enabled);

            var player = new GameObject("Player");
            // With the player standing at (4, 0, 2), the light should sit 1.6 units above, at (4,
            // 1.6, 2).
            player.transform.position = new Vector3(4, 0, 2);
            player.AddComponent<PlayerLook>();
            PlayerLoopHost.RunSeconds(0.6f);
            Assert.True(glow.GetComponent<Light>().enabled);
            Assert.Equal(new Vector3(4, 1.6f, 2), glow.transform.position);
        }
    }
}
