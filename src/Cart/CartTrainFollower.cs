/*
 * Places a cart behind whatever leads it and keeps it on the lead carriage's trail. Each
 * LateUpdate, while simulation time is advancing, walks the chain of front links to the head and
 * adds up every gap on the way. It then samples the carriage's trail at that total distance and
 * ticks the wheel and hitch visuals, which are created on first use. AttachBehind and Detach
 * rewire the links of other carts so the chain stays unbroken when a cart is inserted or removed.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Cart
{
    public class CartTrainFollower : MonoBehaviour
    {
        /// <summary>
        /// Caps the walk in TryResolveChain, so a loop that never comes back to this cart still
        /// ends and resolves to false.
        /// </summary>
        private const int MaxChainLength = 64;

        [Tooltip("바로 앞에 오는 것. 마차이거나 앞 수레다.")]
        [SerializeField] private Transform front;
        /// <summary>
        /// Trail distance to the front link. It is set from the straight-line spacing in Awake when
        /// still unset, and AttachBehind clamps it to zero or more.
        /// </summary>
        private float gapToFront;
        private CartWheelVisual wheels;
        private CartHitchVisual hitch;
        /// <summary>
        /// Caches the head transform and its KingCarriageMover, so GetComponent runs only when the
        /// head changes. The enabled and active checks still run every frame.
        /// </summary>
        private Transform resolvedHead;
        private KingCarriageMover resolvedCarriage;

        public Transform Front => front;
        public float GapToFront => gapToFront;

        public float DistanceFromCarriage
        {
            get
            {
                float distance = 0f;
                HashSet<CartTrainFollower> seen = new HashSet<CartTrainFollower>();
                // Sums every gap up to the first link without a follower, whether or not that link
                // is a carriage. The HashSet ends the walk at the first repeat. Example: A sits 2
                // behind the carriage and B sits 3 behind A, so B reports 5.
                for (CartTrainFollower cart = this; cart != null && cart.front != null && seen.Add(cart);
                     cart = cart.front.GetComponent<CartTrainFollower>())
                {
                    distance += cart.gapToFront;
                }

                return distance;
            }
        }

        private void Awake()
        {
            SceneObjects<CartTrainFollower>.Register(this);

            // Uses the straight-line distance only when no gap was serialized, so the cart keeps
            // the spacing it was placed at.
            if (front != null && gapToFront <= Mathf.Epsilon)
            {
                gapToFront = Vector3.Distance(transform.position, front.position);
            }
        }

        private void LateUpdate()
        {
            if (!SimulationTime.Advancing) return;
            // When the chain does not resolve, the position stays as it was, but the visuals below
            // still tick.
            if (TryResolveChain(out CarriageTrail trail, out float distance))
                Follow(trail, distance);

            if (wheels == null)
                wheels = new CartWheelVisual(transform);

            wheels.Tick();

            if (hitch == null)
                hitch = new CartHitchVisual(transform);

            // Passes the current front, which is null after Detach.
            hitch.Tick(front);
        }

        private void OnDestroy()
        {
            SceneObjects<CartTrainFollower>.Unregister(this);
            wheels?.Dispose();
            hitch?.Dispose();
        }

        /// <summary>
        /// Keeps the cart's own height and takes only x and z from the sample. The cart faces along
        /// the tangent. Returns false and leaves the transform alone when the trail is null or
        /// sampling fails.
        /// </summary>
        public bool Follow(CarriageTrail trail, float distance)
        {
            if (trail == null ||
                !trail.TrySample(distance, out Vector3 point, out Vector3 tangent)) return false;

            transform.SetPositionAndRotation(
                new Vector3(point.x, transform.position.y, point.z),
                Quaternion.LookRotation(tangent, Vector3.up));

            return true;
        }

        /// <summary>
        /// Trace: this cart has gap 3 to cart A, and A has gap 2 to the carriage, so distance is 3
        /// + 2 = 5 with A's trail. Returns false on a missing link, a loop back to this cart, a
        /// head that is not an enabled, active carriage, or after 64 steps.
        /// </summary>
        private bool TryResolveChain(out CarriageTrail trail, out float distance)
        {
            trail = null;
            distance = 0f;
            CartTrainFollower cart = this;

            for (int i = 0; i < MaxChainLength; i++)
            {
                Transform link = cart.front;
                if (link == null) return false;
                distance += cart.gapToFront;

                CartTrainFollower follower = link.GetComponent<CartTrainFollower>();
                if (follower == null)
                {
                    if (link != resolvedHead)
                    {
                        resolvedHead = link;
                        resolvedCarriage = link.GetComponent<KingCarriageMover>();
                    }

                    if (resolvedCarriage == null || !resolvedCarriage.enabled ||
                        !resolvedCarriage.gameObject.activeInHierarchy)
                        return false;

                    trail = resolvedCarriage.Trail;
                    return true;
                }

                // A chain that loops back to this cart has no head.
                if (follower == this) return false;
                cart = follower;
            }

            return false;
        }

        public void AttachBehind(Transform newFront, float gap)
        {
            // Refuses null, itself and non-finite gaps.
            if (newFront == null || newFront == transform || !float.IsFinite(gap))
                return;

            // Walks forward from newFront. If the walk reaches this cart, attaching would make a
            // loop, so nothing changes.
            HashSet<Transform> guard = new HashSet<Transform>();
            for (Transform link = newFront;
                 link != null && guard.Add(link);
                 link = link.GetComponent<CartTrainFollower>() is var next && next != null ? next.Front : null)
            {
                if (link == transform)
                    return;
            }

            // Re-attaching to the same front only updates the clamped gap and touches no other
            // cart.
            if (front == newFront)
            {
                gapToFront = Mathf.Max(0f, gap);
                return;
            }

            // Finds active carts under newFront's root that trail newFront and re-points them at
            // this cart, so it slots between them. Their own gaps stay unchanged.
            List<CartTrainFollower> adopted = new List<CartTrainFollower>();
            foreach (CartTrainFollower candidate in newFront.root.GetComponentsInChildren<CartTrainFollower>(true))
            {
                if (candidate != this && candidate.gameObject.activeInHierarchy &&
                    candidate.front == newFront)
                    adopted.Add(candidate);
            }

            front = newFront;
            gapToFront = Mathf.Max(0f, gap);

            foreach (CartTrainFollower candidate in adopted)
                candidate.front = transform;
        }

        public void Detach()
        {
            if (front == null) return;

            // Hands followers of this cart over to its former front so the chain closes up. Only
            // carts under that front's root are searched, and their gaps stay as they are.
            foreach (CartTrainFollower candidate in
                     front.root.GetComponentsInChildren<CartTrainFollower>(true))
            {
                if (candidate != this && candidate.front == transform)
                    candidate.front = front;
            }

            front = null;
            // Refreshes the hitch at once with no front instead of waiting for the next
            // LateUpdate.
            hitch?.Tick(null);
        }
    }
}
