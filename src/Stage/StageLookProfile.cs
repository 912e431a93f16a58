/*
 * Holds one serialized StageLookSettings value in an asset and exposes it through a read-only
 * Settings property.
 */
using UnityEngine;

namespace CallaDex.Stage
{
    [CreateAssetMenu(menuName = "CallaDex/Stage/Stage Look Profile", fileName = "StageLookProfile")]
    public sealed class StageLookProfile : ScriptableObject
    {
        [SerializeField] private StageLookSettings settings;
        public StageLookSettings Settings => settings;
    }
}
