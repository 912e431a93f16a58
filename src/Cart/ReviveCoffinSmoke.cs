/*
 * Adds a smoke effect to a cart and fires fixed one-shot puffs from it. EnsureAttached returns an
 * existing component under the cart, including inactive ones, or instantiates the resource prefab
 * as a child. Burst clears old particles, then emits 22 particles whose positions, velocities,
 * sizes and lifetimes come only from their index, so every burst looks the same. Clear stops and
 * removes particles, and also runs on disable.
 */
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>관 위로 수명이 짧은 연기 파티클을 일정한 방사형 모양으로 뿜는다.</summary>
    public sealed class ReviveCoffinSmoke : MonoBehaviour
    {
        public const string ResourcePath = "ReviveCoffin/ReviveSmoke";

        [SerializeField] private ParticleSystem smoke;

        public static ReviveCoffinSmoke EnsureAttached(Transform cart)
        {
            ReviveCoffinSmoke existing = cart.GetComponentInChildren<ReviveCoffinSmoke>(true);
            if (existing != null)
            {
                return existing;
            }
            GameObject prefab = Resources.Load<GameObject>(ResourcePath);
            // Returns null when the prefab cannot be loaded or has no ReviveCoffinSmoke component.
            return prefab != null
                ? Object.Instantiate(prefab, cart, false).GetComponent<ReviveCoffinSmoke>()
                : null;
        }

        public void Burst()
        {
            if (smoke == null)
            {
                return;
            }
            // Clearing first keeps rapid bursts from piling up.
            Clear();
            smoke.Play(false);
            const int count = 22;
            for (int i = 0; i < count; i++)
            {
                // Each particle turns by the same fixed angle from the previous one, so directions
                // spread around the circle instead of clustering.
                float angle = i * 137.50776f * Mathf.Deg2Rad;
                // band ranges from 0.35 to 1. For example, at i = 3, 21 % 19 = 2 gives 0.35 + 0.65
                // × 2/18 ≈ 0.42.
                float band = 0.35f + 0.65f * ((i * 7 % 19) / 18f);
                Vector3 outward = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
                // Start points lie on an ellipse, 0.46 wide on x and 0.82 on z, at heights from
                // 1.30 to 1.46.
                Vector3 start = new Vector3(
                    outward.x * 0.46f * band,
                    1.30f + (i % 3) * 0.08f,
                    outward.z * 0.82f * band);
                Vector3 velocity = outward * (0.85f + (i % 4) * 0.22f) +
                    Vector3.up * (1.05f + (i % 5) * 0.16f);
                float value = 0.87f + (i % 4) * 0.035f;
                // The start point and velocity are local to the smoke object and are turned into
                // world space with its transform before emitting.
                var emit = new ParticleSystem.EmitParams
                {
                    position = transform.TransformPoint(start),
                    velocity = transform.rotation * velocity,
                    startSize = 0.42f + (i % 5) * 0.07f,
                    startLifetime = 0.95f + (i % 4) * 0.16f,
                    startColor = new Color(value, value * 0.99f, 1f, 0.92f),
                    rotation3D = new Vector3(i * 37f, i * 61f, i * 19f)
                };
                smoke.Emit(emit, 1);
            }
        }

        public void Clear()
        {
            if (smoke != null)
            {
                smoke.Stop(false, ParticleSystemStopBehavior.StopEmittingAndClear);
            }
        }

        private void OnDisable()
        {
            Clear();
        }
    }
}
