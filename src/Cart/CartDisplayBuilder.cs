/*
 * Produces an inert display copy of a cart prefab under an anchor. The prefab is instantiated
 * under an inactive staging object, so its components do not wake while they are stripped. It is
 * then reparented to the anchor, scaled uniformly to a target height, and moved so that its lowest
 * renderer bound rests at the anchor's height. Fit must precede SitOn, because scaling changes the
 * bounds SitOn measures. Clear empties an anchor of earlier copies.
 */
using UnityEngine;

namespace CallaDex.Cart
{
    // Builds a scaled, component-free display copy of a cart prefab.
    public static class CartDisplayBuilder
    {
        public static GameObject Build(GameObject prefab,
            Transform anchor,
            float targetHeight,
            string name)
        {
            if (prefab == null || anchor == null)
            {
                return null;
            }

            var staging = new GameObject("CartDisplayStaging");
            staging.SetActive(false);
            GameObject copy = Object.Instantiate(prefab, staging.transform);
            copy.name = string.IsNullOrWhiteSpace(name) ? prefab.name : name;
            // Runs while the copy still has its ReviveCart component, since Strip removes every
            // MonoBehaviour next.
            if (copy.GetComponent<ReviveCart>() != null)
            {
                ReviveCartCoffinVisual.EnsureAttached(copy.transform);
            }

            Strip(copy);
            // Moving the copy out of the inactive staging object lets it become active if the
            // anchor is active.
            copy.transform.SetParent(anchor, false);
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localRotation = Quaternion.identity;
            // The copy has already left staging, so even the deferred play-mode Destroy cannot
            // take it along.
            Destroy(staging);

            Fit(copy, targetHeight);
            SitOn(copy, anchor);
            return copy;
        }

        // Removes display children while retaining the target transform itself.
        public static void Clear(Transform anchor)
        {
            if (anchor == null)
            {
                return;
            }

            // Iterates backwards because DestroyImmediate in the editor detaches children at once,
            // which shifts the indices that come after.
            for (int i = anchor.childCount - 1; i >= 0; i--)
            {
                Destroy(anchor.GetChild(i).gameObject);
            }
        }

        static void Strip(GameObject copy)
        {
            // Remove every MonoBehaviour, rigidbody and collider before scaling or
            // grounding uses the resulting copy's renderer bounds.
            for (int pass = 0; pass < 4; pass++)
            {
                // Up to four passes are made because Unity will not destroy a component that
                // another still requires; once the dependents are gone, a later pass can remove
                // it.
                MonoBehaviour[] behaviours = copy.GetComponentsInChildren<MonoBehaviour>(true);
                if (behaviours.Length == 0)
                {
                    break;
                }

                for (int i = behaviours.Length - 1; i >= 0; i--)
                {
                    if (behaviours[i] != null)
                    {
                        Object.DestroyImmediate(behaviours[i]);
                    }
                }
            }

            foreach (Rigidbody body in copy.GetComponentsInChildren<Rigidbody>(true))
            {
                if (body != null)
                {
                    Object.DestroyImmediate(body);
                }
            }
            foreach (Collider collider in copy.GetComponentsInChildren<Collider>(true))
            {
                if (collider != null)
                {
                    Object.DestroyImmediate(collider);
                }
            }
        }

        /// <summary>
        /// Uses the world-space height, so scale inherited from the anchor is already included. For
        /// example, a measured height of 2 with target 1 halves localScale; zero-height or
        /// rendererless copies are left unchanged.
        /// </summary>
        static void Fit(GameObject copy, float targetHeight)
        {
            if (targetHeight <= 0f)
            {
                return;
            }

            if (!TryMeasure(copy, out Bounds bounds))
            {
                return;
            }
            float height = bounds.size.y;
            if (height <= Mathf.Epsilon)
            {
                return;
            }

            copy.transform.localScale *= targetHeight / height;
        }

        static void SitOn(GameObject copy, Transform anchor)
        {
            if (!TryMeasure(copy, out Bounds bounds))
            {
                return;
            }
            // If the lowest bound is 0.3 above the anchor, offset is 0.3 and the copy moves down
            // by 0.3; a negative offset raises it.
            float offset = bounds.min.y - anchor.position.y;
            copy.transform.position -= Vector3.up * offset;
        }

        static bool TryMeasure(GameObject copy, out Bounds bounds)
        {
            bounds = new Bounds();
            // Only active renderers count, so a copy under an inactive anchor measures as nothing
            // and is neither scaled nor grounded.
            Renderer[] renderers = copy.GetComponentsInChildren<Renderer>(false);
            if (renderers.Length == 0)
            {
                return false;
            }

            bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                bounds.Encapsulate(renderers[i].bounds);
            }
            return true;
        }

        static void Destroy(Object target)
        {
            if (target == null)
            {
                return;
            }
            if (Application.isPlaying)
            {
                Object.Destroy(target);
            }
            else
            {
                Object.DestroyImmediate(target);
            }
        }
    }
}
