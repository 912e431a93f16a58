/*
 * Marks the king's carriage. On Awake it registers in the scene registry, falls back to a child
 * named "visual" for its visual root, applies the shared carriage appearance and attaches the face
 * blush. It unregisters when destroyed.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Stage
{
    [DisallowMultipleComponent]
    public sealed class KingCarriage : MonoBehaviour
    {
        [SerializeField, Min(0f)] private float frontProbeDistance = 2f;
        [SerializeField] private Transform visualRoot;

        public float FrontProbeDistance => frontProbeDistance;
        public Transform VisualRoot => visualRoot;

        private void OnDestroy()
        {
            SceneObjects<KingCarriage>.Unregister(this);
        }

        private void Awake()
        {
            SceneObjects<KingCarriage>.Register(this);
            if (visualRoot == null)
            {
                visualRoot = transform.Find("visual");
            }
            EnsureSharedAppearance();
            KingFaceBlush.Attach(this);
        }

        /// <summary>
        /// Public so the shared appearance can be applied again after Awake.
        /// </summary>
        public void EnsureSharedAppearance()
        {
            RoyalCarriageAppearance.Apply(this);
        }
    }
}
