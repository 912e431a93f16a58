using System;
using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>
    /// 소생 수레에 관 비주얼을 덧씌운다. 런타임에 Resources에서 관 프리팹(ResourcePath)을 읽어
    /// 수레의 자식으로 붙이고, 수레에 실린 시신을 관 안에 맞춰 눕힌다.
    /// </summary>
    public static class ReviveCartCoffinVisual
    {
        public const string ResourcePath = "ReviveCoffin/ReviveCoffinVisual";
        public const string InstanceName = "CoffinVisual";

        /// <summary>
        /// 관이 아직 없으면 관 프리팹을 수레의 자식으로 붙인다.
        /// </summary>
        public static void EnsureAttached(Transform cart)
        {
            // Looked up by child name, so calling this again on every OnEnable never adds a second
            // coffin.
            if (cart.Find(InstanceName) != null)
            {
                return;
            }

            GameObject source = Resources.Load<GameObject>(ResourcePath);
            if (source == null)
            {
                return;
            }

            // Instantiated with worldPositionStays false, so the prefab's local pose is kept
            // relative to the cart.
            GameObject instance = UnityEngine.Object.Instantiate(source, cart, false);
            instance.name = InstanceName;

            // 예전 Visual 자식은 관과 겹쳐 보이므로 지우지 않고 끄기만 한다.
            Transform legacy = cart.Find("Visual") ?? cart.Find("visual");
            if (legacy != null)
            {
                legacy.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 수레에 실린 시신의 방향과 높이를 관에 맞춘다.
        /// </summary>
        public static void SeatCorpse(PlayerCorpse corpse, Transform cart)
        {
            // Without an attached coffin the corpse's pose is left untouched.
            if (cart.Find(InstanceName) == null)
            {
                return;
            }

            PlayerExecutionState state = corpse.ExecutionState;
            Transform body = state.transform;

            // 몸을 눕히지 않고 방향만 수레에 맞춘다.
            Vector3 heading = body.right;
            // Heading angle of the body's right axis around Y, matching the sign of eulerAngles.y.
            // DeltaAngle gives the shortest turn, for example 350 to 10 degrees is a 20 degree
            // turn.
            float headingAngle = Mathf.Atan2(-heading.z, heading.x) * Mathf.Rad2Deg;
            body.rotation = Quaternion.AngleAxis(
                Mathf.DeltaAngle(headingAngle, cart.eulerAngles.y), Vector3.up) * body.rotation;

            // Applies the turned rotation at the current position before measuring the bounds.
            state.MoveDownedTo(body.position);

            // 스키닝된 정점을 수레 기준으로 모아 바운드를 재고, 바운드 중심을 관 축에 맞추고
            // 최저 정점을 관 윗면(0.94)에 대는 위치로 한 번에 옮긴다.
            Mesh baked = new Mesh();
            try
            {
                bool haveBounds = false;
                Bounds bounds = default;
                SkinnedMeshRenderer[] renderers = body.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    SkinnedMeshRenderer renderer = renderers[i];
                    if (renderer.sharedMesh == null)
                    {
                        continue;
                    }

                    // Baked vertices are carried into cart-local space, so the bounds are measured
                    // along the cart's own axes.
                    renderer.BakeMesh(baked, true);
                    var toCart = cart.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
                    foreach (Vector3 vertex in baked.vertices)
                    {
                        Vector3 p = toCart.MultiplyPoint3x4(vertex);
                        if (!haveBounds)
                        {
                            bounds = new Bounds(p, Vector3.zero);
                            haveBounds = true;
                        }
                        else
                        {
                            bounds.Encapsulate(p);
                        }
                    }
                }

                if (!haveBounds)
                {
                    return;
                }

                // Moves the bounds center to the cart's x = 0, z = 0 and lifts the lowest vertex
                // to y = 0.94. For example min.y = 0.5 gives a lift of 0.44.
                Vector3 targetInCart = new Vector3(-bounds.center.x, 0.94f - bounds.min.y, -bounds.center.z);
                state.MoveDownedTo(body.position + cart.TransformVector(targetInCart));
            }
            finally
            {
                // The temporary mesh is always destroyed. Edit mode needs DestroyImmediate because
                // deferred Destroy is for play mode.
                if (Application.isPlaying)
                {
                    UnityEngine.Object.Destroy(baked);
                }
                else
                {
                    UnityEngine.Object.DestroyImmediate(baked);
                }
            }
        }
    }
}
