/*
 * Drops a fruit transform from a fixed height to its local origin over a fixed time, advancing
 * only while simulation time advances. It also gives a matrix that cancels the drop for parts
 * under the fruit.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Items
{
    public sealed class AcornDropVisual : MonoBehaviour
    {
        private const float Duration = 0.45f;
        private const float SpawnHeight = 2.28f;

        [SerializeField] private Transform fruit;

        private float elapsed;

        public bool IsFalling => elapsed < Duration;

        internal Matrix4x4 GroundingMatrix(Transform part)
        {
            var matrix = part.localToWorldMatrix;
            // IsChildOf also holds for the fruit itself; parts outside it keep their real matrix.
            if (fruit == null || fruit.parent == null || !part.IsChildOf(fruit))
            {
                return matrix;
            }

            // The fruit's local drop offset is turned into a world-space vector through its
            // parent, then taken off the translation so the part reads as already landed.
            var offset = fruit.parent.TransformVector(fruit.localPosition);
            matrix.m03 -= offset.x;
            matrix.m13 -= offset.y;
            matrix.m23 -= offset.z;
            return matrix;
        }

        private void OnEnable()
        {
            elapsed = 0f;
            Apply();
        }

        private void Update()
        {
            if (SimulationTime.Advancing)
            {
                Tick(SimulationTime.deltaTime);
            }
        }

        public void Tick(float deltaTime)
        {
            if (!float.IsFinite(deltaTime) || deltaTime <= 0f)
            {
                return;
            }

            // Capping at Duration ends the fall for good, so IsFalling stays false until OnEnable
            // resets elapsed.
            elapsed = Mathf.Min(Duration, elapsed + deltaTime);
            Apply();
        }

        private void Apply()
        {
            if (fruit == null)
            {
                return;
            }

            float t = Mathf.Clamp01(elapsed / Duration);
            // Ease-in curve: at elapsed 0.225, t is 0.5 and the height is 2.28 × 0.75 = 1.71.
            fruit.localPosition = Vector3.up * (SpawnHeight * (1f - t * t));
        }
    }
}
