/*
 * Animates a coffin lid closing and the coffin shaking, and hides the renderers of whatever
 * occupant is inside. The constructor finds the coffin and lid by child path and records their
 * rest pose and open lid rotation. Advance is called each frame: while the occupant is active,
 * closed moves toward 1 and the occupant stays hidden; otherwise closed moves toward 0 and
 * renderers are restored. Shaking fades in only once the lid is almost shut. Dispose restores the
 * renderers and the rest pose.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>관 뚜껑의 닫힘·관의 흔들림과, 관에 든 시신의 렌더러 숨김을 담당한다.</summary>
    public sealed class ReviveCoffinMotion : System.IDisposable
    {
        /// <summary>
        /// Step size in Advance is deltaTime / LidDuration, so a full open-to-closed sweep takes
        /// 0.55 seconds.
        /// </summary>
        public const float LidDuration = 0.55f;

        private readonly Transform coffin;
        private readonly Transform lid;
        private readonly Vector3 restPosition;
        private readonly Quaternion restRotation;
        private readonly Quaternion openRotation;
        /// <summary>
        /// Maps each hidden renderer to its own forceRenderingOff value from before hiding, so a
        /// restore returns that value rather than forcing false.
        /// </summary>
        private readonly Dictionary<Renderer, bool> hidden = new Dictionary<Renderer, bool>();
        private readonly List<Renderer> renderers = new List<Renderer>();
        private Transform occupant;
        /// <summary>
        /// 0 is fully open and 1 is fully closed.
        /// </summary>
        private float closed;
        private float shakeWeight;

        public float ClosedAmount => closed;

        public ReviveCoffinMotion(Transform cart)
        {
            // If the coffin is missing, the lid and rest pose stay at default values, and Advance
            // only tracks closed.
            coffin = cart.Find("CoffinVisual/Coffin");
            if (coffin == null)
            {
                return;
            }

            lid = coffin.Find("CoffinLid");
            restPosition = coffin.localPosition;
            restRotation = coffin.localRotation;
            if (lid != null)
            {
                openRotation = lid.localRotation;
            }
        }

        public void SetOccupant(Transform next)
        {
            if (occupant == next)
            {
                return;
            }

            // The previous occupant is made visible again before the new one is hidden.
            RestoreRenderers();
            occupant = next;
            ConcealOccupant();
        }

        public void Advance(float deltaTime, double elapsed)
        {
            bool closing = occupant != null && occupant.gameObject.activeInHierarchy;
            if (!closing)
            {
                RestoreRenderers();
            }
            else
            {
                // Hiding again each frame catches renderers added later. Entries already in the
                // map keep their first recorded value.
                ConcealOccupant();
            }

            // For example, a deltaTime of 0.1 moves closed by about 0.18 per frame, so the lid
            // shuts in about six frames.
            closed = Mathf.MoveTowards(closed, closing ? 1f : 0f, Mathf.Max(0f, deltaTime) / LidDuration);
            float ease = Mathf.SmoothStep(0f, 1f, closed);
            if (lid != null)
            {
                lid.localRotation = Quaternion.Slerp(openRotation, Quaternion.identity, ease);
            }

            // Targets 1 only while closing with closed at 0.99 or more. At a rate of 7 per second,
            // full weight comes in about 0.14 seconds and fades out at the same rate.
            shakeWeight = Mathf.MoveTowards(shakeWeight,
                closing && closed >= 0.99f ? 1f : 0f,
                Mathf.Max(0f, deltaTime) * 7f);
            if (coffin == null)
            {
                return;
            }

            // Wrapping elapsed at 1000 keeps the float passed to the sine functions small.
            float t = (float)(elapsed % 1000.0);
            // Keeps only the positive half of the sine and cubes it, giving sharp, spaced knocks
            // that are zero half of the time.
            float pulse = Mathf.Pow(Mathf.Max(0f, Mathf.Sin(t * 4.7f)), 3f) * shakeWeight;
            Quaternion impact = Quaternion.Euler(
                Mathf.Sin(t * 27f + 0.8f) * pulse * 2.2f,
                Mathf.Sin(t * 19f) * pulse,
                Mathf.Sin(t * 34f) * pulse * 5f);
            Vector3 pivot = Vector3.up * 0.88f;
            coffin.localRotation = restRotation * impact;
            // The offset makes the coffin appear to rotate about a point 0.88 above its origin,
            // and adds a small upward bounce of at most 0.04 times pulse.
            coffin.localPosition = restPosition +
                restRotation * (pivot - impact * pivot) +
                Vector3.up * (Mathf.Abs(Mathf.Sin(t * 22f)) * pulse * 0.04f);
        }

        private void ConcealOccupant()
        {
            // Without a lid nothing is hidden, so the occupant stays visible.
            if (occupant == null || coffin == null || lid == null)
            {
                return;
            }

            renderers.Clear();
            occupant.GetComponentsInChildren(true, renderers);
            foreach (Renderer renderer in renderers)
            {
                if (!hidden.ContainsKey(renderer))
                {
                    hidden.Add(renderer, renderer.forceRenderingOff);
                }
                renderer.forceRenderingOff = true;
            }
        }

        private void RestoreRenderers()
        {
            foreach (KeyValuePair<Renderer, bool> pair in hidden)
            {
                // Renderers destroyed while hidden are skipped; the map is still cleared
                // afterwards.
                if (pair.Key != null)
                {
                    pair.Key.forceRenderingOff = pair.Value;
                }
            }
            hidden.Clear();
        }

        public void Dispose()
        {
            RestoreRenderers();
            occupant = null;
            if (lid != null)
            {
                lid.localRotation = openRotation;
            }
            if (coffin != null)
            {
                coffin.localPosition = restPosition;
                coffin.localRotation = restRotation;
            }
        }
    }
}
