/*
 * Drives the look of an acorn tree from its ResourceNode's gather count. An increase plays a short
 * rotational shake with a hit or fall sound, and a decrease snaps straight back to the rest pose.
 * CountChanged starts a shake by resetting elapsed and setting duration. Tick then advances the
 * shake each simulated frame until duration runs out. At that point ApplyRestState re-syncs the
 * fruit, model and collider with the node's depletion. A duration of zero means no shake is
 * running.
 */
using CallaDex.Core.Audio;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Resource
{
    /// <summary>Shakes the acorn tree on each hit and hides it once the node is depleted.</summary>
    [DisallowMultipleComponent, RequireComponent(typeof(ResourceNode))]
    public sealed class AcornTreeVisual : MonoBehaviour
    {
        [SerializeField] private Transform aliveVisual;
        [SerializeField] private GameObject hangingFruit;
        [SerializeField] private Collider interactionCollider;
        [SerializeField] private SoundDefinition hitSound;
        [SerializeField] private SoundDefinition fallSound;

        private ResourceNode node;
        /// <summary>
        /// Local rotation captured on enable; every shake is applied relative to it and restored
        /// when the shake ends.
        /// </summary>
        private Quaternion restRotation;
        /// <summary>
        /// Last count this component displayed, used to tell increases from decreases.
        /// </summary>
        private int shownCount;
        private float elapsed;
        private float duration;
        private bool finishing;

        public bool IsShaking => duration > 0f;

        private void OnEnable()
        {
            node = GetComponent<ResourceNode>();
            restRotation = aliveVisual != null
                ? aliveVisual.localRotation
                : Quaternion.identity;
            shownCount = node.GatheredCount;
            node.OnGatherCountChanged += CountChanged;
            ApplyRestState();
        }

        private void OnDisable()
        {
            if (node != null)
                node.OnGatherCountChanged -= CountChanged;
            duration = 0f;
            if (aliveVisual != null)
                aliveVisual.localRotation = restRotation;
        }

        private void CountChanged(int count)
        {
            var increased = count > shownCount;
            // Evaluated against the previous shownCount: if that count had already reached the
            // definition's GatherCount, a further increase only updates state and plays no shake
            // or sound.
            var stalePending = node.Definition != null &&
                shownCount >= node.Definition.GatherCount;
            shownCount = count;
            if (interactionCollider != null)
                interactionCollider.enabled = !node.IsDepleted;
            // Decreases and unchanged counts cancel any running shake and redraw the rest state
            // immediately.
            if (!increased)
            {
                duration = 0f;
                ApplyRestState();
                return;
            }
            if (stalePending)
                return;

            // The hit that depletes the node gets the longer, stronger fall shake (0.45 s,
            // amplitude 9) and hides the hanging fruit at once; other hits use 0.28 s and
            // amplitude 3.
            finishing = node.IsDepleted;
            if (hangingFruit != null) hangingFruit.SetActive(!finishing);
            elapsed = 0f;
            duration = finishing ? 0.45f : 0.28f;
            if (aliveVisual != null)
            {
                // Reactivated because the rest state hides the model once the node is depleted; it
                // stays visible for the fall shake and is hidden again when the shake finishes.
                aliveVisual.gameObject.SetActive(true);
                aliveVisual.localRotation = restRotation;
            }
            // Sound is skipped outside play mode. AudioManager.Resolve receives the game's audio
            // when a GameManager exists and null otherwise, and the null-conditional skips
            // playback when nothing is returned.
            if (Application.isPlaying)
            {
                var sound = finishing ? fallSound : hitSound;
                if (sound != null)
                    AudioManager.Resolve(GameManager.Instance != null
                            ? GameManager.Instance.Audio
                            : null)
                        ?.PlayOneShot(sound, transform.position + Vector3.up * 1.5f);
            }
        }

        private void Update()
        {
            // Runs only while simulation time advances, so pausing freezes the shake mid-way.
            if (SimulationTime.Advancing)
                Tick(SimulationTime.deltaTime);
        }

        /// <summary>
        /// Steps the shake by an explicit delta; non-finite, zero or negative deltas are ignored.
        /// </summary>
        public void Tick(float deltaTime)
        {
            if (duration <= 0f || !float.IsFinite(deltaTime) || deltaTime <= 0f)
                return;
            // Clamping elapsed to duration makes the final step land exactly on progress 1.
            elapsed = Mathf.Min(duration, elapsed + deltaTime);
            var progress = elapsed / duration;
            // Damped oscillation in degrees: one and a half sine cycles fading to zero. At
            // progress 0.5 on a normal hit, sin(1.5π) × 0.5 × 3 = -1.5 degrees; at progress 1 it
            // is 0, so the pose ends at rest.
            var shake = Mathf.Sin(progress * Mathf.PI * 3f) *
                (1f - progress) *
                (finishing ? 9f : 3f);
            if (aliveVisual != null)
                aliveVisual.localRotation = restRotation *
                    Quaternion.Euler(shake, 0f, shake * (shownCount % 2 == 0 ? 0.4f : -0.4f));
            if (elapsed < duration) return;
            duration = 0f;
            ApplyRestState();
        }

        private void ApplyRestState()
        {
            if (hangingFruit != null) hangingFruit.SetActive(!node.IsDepleted);
            if (aliveVisual != null)
            {
                aliveVisual.localRotation = restRotation;
                aliveVisual.gameObject.SetActive(!node.IsDepleted);
            }
            if (interactionCollider != null)
                interactionCollider.enabled = !node.IsDepleted;
        }
    }
}
