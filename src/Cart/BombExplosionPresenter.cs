using CallaDex.Core;
using CallaDex.Core.Audio;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Cart
{
    /// <summary>
    /// Shows explosion effects and sound for accepted BombExploded packets, and clears them at
    /// every run, attempt, scene or stage-end boundary.
    /// </summary>
    public sealed class BombExplosionPresenter : MonoBehaviour
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Install()
        {
            // The effect is a match presentation of packet-driven feedback, not
            // a hidden double of a scene-specific server system. Install once as
            // a scene root so every joining or restored participant has it.
            if (FindAnyObjectByType<BombExplosionPresenter>() != null) return;
            var owner = new GameObject("BombExplosionPresenter");
            DontDestroyOnLoad(owner);
            owner.AddComponent<BombExplosionPresenter>();
        }

        private IAdvanceLink link;
        private uint run, attempt;
        private SoundDefinition sound;
        public int PlayedCount { get; private set; }
        public int ActiveEffects => transform.childCount;

        private void Awake()
        {
            sound = Resources.Load<SoundDefinition>("Bomb/ExplosionSound");
            // Play bootstrap targets every active match scene. Clear our one
            // shared owner directly on every scene boundary; do not substitute a
            // named stage such as the mob stage for the whole network match.
            SceneManager.sceneLoaded += SceneLoaded;
        }

        private void SceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Additive loads keep effects; only a full scene replacement clears them.
            if (mode == LoadSceneMode.Single) Clear();
        }

        private void Update()
        {
            // Queued networking can still deliver a packet while the shared
            // timeline is frozen for a menu. Do not parent a new effect under an
            // unscaled presenter during that boundary.
            if (!SimulationTime.Advancing) return;
            // When the link changes, unsubscribe from the old one before clearing, so no effect
            // from the old link arrives after the clear.
            if (!ReferenceEquals(link, AdvanceLink.Current))
            {
                if (link != null) link.Received -= Receive;
                Clear();
                link = AdvanceLink.Current;
                if (link != null) link.Received += Receive;
            }
            Boundary();
            var stage = SceneObjects<StageManager>.FindAny();
            // Effects are cleared whenever no run is active or the stage has succeeded or failed.
            if (link?.Session.IsRunActive != true || stage != null
                && stage.CurrentState is StageStateType.Clear or StageStateType.Failed)
                Clear();
        }

        private void Boundary()
        {
            // Run 0 and attempt 0 stand for no session, so losing the link also counts as a
            // boundary.
            uint newRun = link?.Session.RunId ?? 0;
            uint newAttempt = link?.Session.AttemptId ?? 0;
            if (newRun == run && newAttempt == attempt) return;
            Clear(); run = newRun; attempt = newAttempt;
        }

        /// <summary>Pure deterministic admission without Unity audio/effect state.</summary>
        public static bool Accept(AdvanceSession session, BombExploded explosion)
            => AdvanceContract.CheckBombExploded(explosion) == null
            && session != null && session.Accepts(explosion.Context)
            && session.TryMarkEvent(explosion.EventId);

        private void Receive(Envelope envelope)
        {
            var event_ = envelope?.BombExploded;
            if (event_ == null || !Accept(link?.Session, event_)) return;
            // Boundary runs before spawning, so a packet from a new attempt first clears effects
            // from the old one.
            Boundary();
            // Effects are only shown while the stage is still in progress.
            var stage = SceneObjects<StageManager>.FindAny();
            if (stage != null && stage.CurrentState != StageStateType.InProgress) return;
            var prefab = Resources.Load<GameObject>("Bomb/Explosion");
            if (prefab == null) return;
            var point = new Vector3(event_.X, 0.3f, event_.Z);
            var effect = Instantiate(prefab, point, Quaternion.identity, transform);
            // Radius two is drawn 1.35 times larger; every other radius uses scale 1.
            effect.transform.localScale = Vector3.one * (event_.RadiusCells == 2 ? 1.35f : 1f);
            // The reusable component leaves nothing behind. A finite particle
            // set therefore cannot accumulate after repeated mob-stage blasts.
            GameEffectLifetime.DestroyAfter(effect, 1.7f);
            // PlayedCount counts accepted, spawned explosions, even when no audio manager is
            // found.
            Core.AudioManager.Resolve(null)?.PlayOneShot(sound, point, 1f);
            PlayedCount++;
        }

        public void Clear()
        {
            foreach (Transform child in transform)
            {
                // Deactivate before destroy: an in-flight particle effect must
                // not survive into the next match as a visible stale explosion.
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
            // Like the effect, its sound may still be playing. Scene
            // replacement should not depend on that source finishing naturally.
            if (sound != null)
            {
                var audio = SceneObjects<Core.AudioManager>.FindAny();
                if (audio != null) audio.StopOneShots(sound);
            }
        }
        private void OnDestroy()
        {
            if (link != null) link.Received -= Receive;
            SceneManager.sceneLoaded -= SceneLoaded;
            Clear();
        }
    }
}
