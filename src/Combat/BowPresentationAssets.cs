/*
 * Loads the bow's presentation asset from Resources through a per-type cache that is emptied
 * whenever a scene loads or unloads or the runtime starts. It also maps bow sound cues to their
 * sound definitions and plays them at a world point.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using CallaDex.Player;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Combat
{
    internal static class PresentationResourceLifetime
    {
        /// <summary>
        /// Each cache compares its own version with this one and clears itself when they differ.
        /// </summary>
        internal static int Version;

        static PresentationResourceLifetime()
        {
            SceneManager.sceneLoaded += (_, _) => Version++;
            SceneManager.sceneUnloaded += _ => Version++;
        }

        /// <summary>
        /// SubsystemRegistration runs at startup, so caches left from an earlier play session are
        /// dropped as well.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        internal static void Invalidate() => Version++;
    }

    internal static class PresentationResourceCache<T> where T : UnityEngine.Object
    {
        static readonly System.Collections.Generic.Dictionary<string, T> Values = new();
        static int version = -1;
        internal static int LoadCount { get; private set; }

        internal static T Load(string path)
        {
            if (version != PresentationResourceLifetime.Version)
            {
                Values.Clear();
                version = PresentationResourceLifetime.Version;
            }
            // A stored result is reused if it is a real null, so a missing resource is not
            // searched for again, or if it is a live object. A destroyed Unity object compares
            // equal to null while its reference does not, so it falls through and is loaded again.
            if (Values.TryGetValue(path, out var cached) && ((object)cached == null || cached != null)) return cached;
            // Counts actual Resources.Load calls, not cache hits.
            LoadCount++;
            return Values[path] = UnityEngine.Resources.Load<T>(path);
        }
    }

    public sealed class BowPresentationAssets : ScriptableObject
    {
        public GameObject arrow;
        public AnimationClip idle, draw, release;
        public SoundDefinition drawSound, fullDrawSound, releaseSound, embedSound;
        public static BowPresentationAssets Load() => PresentationResourceCache<BowPresentationAssets>.Load("BowPresentationAssets");
        /// <summary>
        /// Any cue other than the three listed maps to embedSound.
        /// </summary>
        public SoundDefinition Sound(BowSound cue) => cue switch
        {
            BowSound.Draw => drawSound,
            BowSound.FullDraw => fullDrawSound,
            BowSound.Release => releaseSound,
            _ => embedSound
        };
        public void Play(BowSound cue, Vector3 point)
        {
            var sound = Sound(cue);
            // Nothing plays outside play mode or when the cue has no sound assigned.
            if (!Application.isPlaying || sound == null) return;
            var audio = AudioManager.Resolve(null);
            if (audio != null) audio.PlayOneShot(sound, point, 1);
        }
    }
}
