/*
 * Draws a thin bar from a cart to the cart in front of it. At construction it picks a renderer to
 * copy material and lighting settings from, measures the cart's front anchor in its own local
 * space, and creates an inactive child cube; if either step fails there is no bar, and Tick and
 * Dispose do nothing. Tick re-measures the front cart's rear anchor only when the front transform
 * changes, then converts both anchors to world space each call and stretches the cube between
 * them. Chassis detection depends on mesh names and on skipping inactive, ClimbGuard and HitchBar
 * branches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CallaDex.Cart
{
    public sealed class CartHitchVisual : System.IDisposable
    {
        readonly Transform cart;
        readonly Transform bar;
        readonly Vector3 cartAnchor;
        /// <summary>
        /// The transform that frontAnchor was measured for; setting it to null forces the next Tick
        /// to measure again.
        /// </summary>
        Transform previousFront;
        Vector3 frontAnchor;

        public CartHitchVisual(Transform cart)
        {
            this.cart = cart;
            // Prefer a chassis renderer as the bar's material source; fall back to any
            // visible renderer of the cart.
            MeshRenderer sample = null;
            foreach (MeshRenderer renderer in ChassisRenderers(cart))
            {
                sample = renderer;
                break;
            }

            if (sample == null)
            {
                foreach (MeshRenderer renderer in cart.GetComponentsInChildren<MeshRenderer>(true))
                {
                    if (renderer.enabled && !Excluded(renderer.transform, cart))
                    {
                        sample = renderer;
                        break;
                    }
                }
            }

            // cartAnchor is measured only once, so later changes to the cart's parts do not move
            // it.
            if (sample == null || !TryAnchor(cart, true, out cartAnchor))
            {
                return;
            }

            GameObject bar = new GameObject("HitchBar")
            {
                layer = cart.gameObject.layer
            };
            // Stays hidden until Tick finds a valid span.
            bar.SetActive(false);
            this.bar = bar.transform;
            this.bar.SetParent(cart, false);
            bar.AddComponent<MeshFilter>().sharedMesh =
                Resources.GetBuiltinResource<Mesh>("Cube.fbx");
            MeshRenderer barRenderer = bar.AddComponent<MeshRenderer>();
            // Only the sample's first material is used.
            barRenderer.sharedMaterial = sample.sharedMaterials[0];
            barRenderer.shadowCastingMode = sample.shadowCastingMode;
            barRenderer.receiveShadows = sample.receiveShadows;
            barRenderer.lightProbeUsage = sample.lightProbeUsage;
            barRenderer.reflectionProbeUsage = sample.reflectionProbeUsage;
        }

        // Stretches the bar from this cart's front face to the rear face of the cart ahead.
        public void Tick(Transform front)
        {
            if (bar == null)
            {
                return;
            }
            if (front == null)
            {
                bar.gameObject.SetActive(false);
                previousFront = null;
                return;
            }
            // The anchor is stored in the front cart's local space, so the front cart moving does
            // not require measuring it again.
            if (front != previousFront)
            {
                if (!TryAnchor(front, false, out frontAnchor))
                {
                    previousFront = null;
                    bar.gameObject.SetActive(false);
                    return;
                }
                previousFront = front;
            }

            Vector3 begin = cart.TransformPoint(cartAnchor);
            Vector3 end = front.TransformPoint(frontAnchor);
            Vector3 span = end - begin;
            // A squared length of 1e-6 is a span of 0.001, and below that LookRotation would have
            // no usable direction.
            if (span.sqrMagnitude <= 0.000001f)
            {
                bar.gameObject.SetActive(false);
                return;
            }

            bar.SetPositionAndRotation((begin + end) * 0.5f,
                Quaternion.LookRotation(span, Vector3.up));
            // Resetting localScale exposes the inherited scale alone, so the division gives a
            // world thickness of 0.08 and a world length equal to the span. For example, parent
            // scale 2 and span 3 give local (0.04, 0.04, 1.5) on the unit cube.
            bar.localScale = Vector3.one;
            Vector3 scale = bar.lossyScale;
            bar.localScale = new Vector3(0.08f / scale.x, 0.08f / scale.y,
                span.magnitude / scale.z);
            bar.gameObject.SetActive(true);
        }

        // Yields the enabled renderers of recognised chassis meshes, skipping wheels and excluded parts.
        static IEnumerable<MeshRenderer> ChassisRenderers(Transform root)
        {
            foreach (MeshFilter filter in root.GetComponentsInChildren<MeshFilter>(true))
            {
                if (filter.sharedMesh == null || Excluded(filter.transform, root))
                {
                    continue;
                }
                bool wheel = false;
                // Walks from the filter up to root, so a RollingWheel ancestor at any depth
                // disqualifies the mesh.
                for (Transform transform = filter.transform; transform != root; transform = transform.parent)
                {
                    if (transform.name.StartsWith("RollingWheel"))
                    {
                        wheel = true;
                        break;
                    }
                }
                if (wheel)
                {
                    continue;
                }
                string mesh = filter.sharedMesh.name;
                // Accepts four chassis mesh names, each with or without the " body" suffix.
                if (mesh != "WoodenWagon" && mesh != "WoodenWagon body"
                    && mesh != "CoffinChassis" && mesh != "CoffinChassis body"
                    && mesh != "Craft wagon open bed" && mesh != "Craft wagon open bed body"
                    && mesh != "RoyalCarriage" && mesh != "RoyalCarriage body")
                {
                    continue;
                }
                if (!filter.TryGetComponent(out MeshRenderer renderer) || !renderer.enabled)
                {
                    continue;
                }
                yield return renderer;
            }
        }

        // Gives the centre of the chassis's front or rear face in the root's local space, at a fixed height.
        static bool TryAnchor(Transform root, bool forward, out Vector3 anchor)
        {
            Bounds bounds = default;
            bool found = false;
            bool hasChassis = false;

            void Include(MeshRenderer renderer)
            {
                // Transforms the eight local-bounds corners into root space, which gives a
                // root-aligned box that is independent of the cart's world rotation.
                Bounds local = renderer.localBounds;
                Matrix4x4 toRoot = root.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
                for (int i = 0; i < 8; i++)
                {
                    // Bits 0, 1 and 2 of i choose the sign on x, y and z, so i = 5 gives (+, -,
                    // +).
                    Vector3 corner = toRoot.MultiplyPoint3x4(local.center
                        + Vector3.Scale(local.extents,
                            new Vector3((i & 1) == 0 ? -1 : 1,
                                (i & 2) == 0 ? -1 : 1,
                                (i & 4) == 0 ? -1 : 1)));
                    if (!found)
                    {
                        bounds = new Bounds(corner, Vector3.zero);
                        found = true;
                    }
                    else
                    {
                        bounds.Encapsulate(corner);
                    }
                }
            }

            foreach (MeshRenderer renderer in ChassisRenderers(root))
            {
                hasChassis = true;
                Include(renderer);
                // Wheels placed directly under the chassis count toward its bounds.
                foreach (Transform child in renderer.transform)
                {
                    if (!child.name.StartsWith("RollingWheel")
                        || Excluded(child, root)
                        || !child.TryGetComponent(out MeshRenderer wheel)
                        || !wheel.enabled)
                    {
                        continue;
                    }
                    Include(wheel);
                }
            }

            // Fall back to every visible renderer for carts without a recognised chassis mesh.
            if (!hasChassis)
            {
                foreach (MeshRenderer renderer in root.GetComponentsInChildren<MeshRenderer>(true))
                {
                    if (renderer.enabled && !Excluded(renderer.transform, root))
                    {
                        Include(renderer);
                    }
                }
            }

            // The height is fixed at 0.4 in root-local units whatever the bounds are. Forward
            // picks the front face at max z, and otherwise the rear at min z; when nothing was
            // found, the anchor comes from empty bounds and false is returned.
            anchor = new Vector3(bounds.center.x, 0.4f, forward ? bounds.max.z : bounds.min.z);
            return found;
        }

        static bool Excluded(Transform child, Transform root)
        {
            for (Transform transform = child; transform != root; transform = transform.parent)
            {
                // Checking activeSelf on each step up to root covers every inactive ancestor
                // within the cart.
                if (!transform.gameObject.activeSelf || transform.name == "ClimbGuard"
                    || transform.name == "HitchBar")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the bar object is destroyed; the cube mesh and the material are built-in or shared
        /// and are left alone.
        /// </summary>
        public void Dispose()
        {
            if (bar == null)
            {
                return;
            }
            if (Application.isPlaying)
            {
                Object.Destroy(bar.gameObject);
            }
            else
            {
                Object.DestroyImmediate(bar.gameObject);
            }
        }
    }
}
