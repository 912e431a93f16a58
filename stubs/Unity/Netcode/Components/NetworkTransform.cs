// Stand-in for Netcode's NetworkTransform: holds its sync settings; the object is shared in the process, so state applies to the transform directly.
using System;
using UnityEngine;

namespace Unity.Netcode.Components
{
    [DisallowMultipleComponent]
    public class NetworkTransform : NetworkBehaviour
    {
        public enum AuthorityModes
        {
            Server,
            Owner
        }

        public AuthorityModes AuthorityMode = AuthorityModes.Server;
        public bool SyncPositionX = true, SyncPositionY = true, SyncPositionZ = true;
        public bool SyncRotAngleX = true, SyncRotAngleY = true, SyncRotAngleZ = true;
        public bool SyncScaleX = true, SyncScaleY = true, SyncScaleZ = true;
        public float PositionThreshold = 0.001f;
        public float RotAngleThreshold = 0.01f;
        public float ScaleThreshold = 0.01f;
        public bool UseQuaternionSynchronization;
        public bool UseQuaternionCompression;
        public bool UseHalfFloatPrecision;
        public bool InLocalSpace;
        public bool Interpolate = true;
        public bool SlerpPosition;

        /// <summary>The server's check of a change an owner asks for: it returns what the server accepts.</summary>
        public Func<Vector3, Quaternion, Vector3, (Vector3 pos, Quaternion rotOut, Vector3 scale)> OnClientRequestChange;

        protected virtual bool OnIsServerAuthoritative() => AuthorityMode == AuthorityModes.Server;

        public override void OnNetworkSpawn()
        {
        }

        public override void OnNetworkDespawn()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnFixedUpdate()
        {
        }

        protected virtual void Update()
        {
            if (IsSpawned) OnUpdate();
        }

        protected virtual void FixedUpdate()
        {
            if (IsSpawned) OnFixedUpdate();
        }

        /// <summary>
        /// This stub ignores teleportDisabled and writes the values straight to the transform.
        /// Netcode's NetworkTransform instead has the authority send them as new state, teleporting
        /// without interpolation when teleportDisabled is false.
        /// </summary>
        public void SetState(Vector3? posIn = null, Quaternion? rotIn = null, Vector3? scaleIn = null, bool teleportDisabled = true)
        {
            if (!IsSpawned) return;
            if (posIn.HasValue)
            {
                if (InLocalSpace) transform.localPosition = posIn.Value;
                else transform.position = posIn.Value;
            }
            if (rotIn.HasValue)
            {
                if (InLocalSpace) transform.localRotation = rotIn.Value;
                else transform.rotation = rotIn.Value;
            }
            if (scaleIn.HasValue) transform.localScale = scaleIn.Value;
        }
    }
}
