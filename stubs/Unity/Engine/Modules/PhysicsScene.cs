// Stand-in for Unity's PhysicsScene: every scene here shares the one default physics world, so its queries are
// Physics' queries.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public struct PhysicsScene : IEquatable<PhysicsScene>
    {
        internal int handle;

        public void Simulate(float step) => Physics.Simulate(step);

        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.Raycast(origin, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public int Raycast(Vector3 origin, Vector3 direction, RaycastHit[] raycastHits, float maxDistance = Mathf.Infinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Physics.RaycastNonAlloc(origin, direction, raycastHits, maxDistance, layerMask, queryTriggerInteraction);

        public bool Equals(PhysicsScene other) => handle == other.handle;
        public override bool Equals(object other) => other is PhysicsScene p && Equals(p);
        public override int GetHashCode() => handle;
        public override string ToString() => "(" + handle + ")";
    }

    public static class PhysicsSceneExtensions
    {
        /// <summary>
        /// Every scene gives the shared default physics scene here, unlike Unity, where a scene
        /// loaded with its own local 3D physics has a separate physics scene.
        /// </summary>
        public static PhysicsScene GetPhysicsScene(this Scene scene) => Physics.defaultPhysicsScene;
    }
}
