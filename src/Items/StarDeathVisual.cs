/*
 * Animates a ring, a set of orbiting motes and a shader phase from a time value. Update feeds it
 * simulation time only while time advances, and Evaluate can also be called directly to pose the
 * effect at any given time.
 */
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Items
{
// Star 폭주 대비.
public sealed class StarDeathVisual : MonoBehaviour
{
    [SerializeField] Transform ring;
    [SerializeField] Transform[] motes;
    [SerializeField] Renderer lightField;

    static readonly int Phase = Shader.PropertyToID("_Phase");
    MaterialPropertyBlock lightProperties;
    void Update()
    {
        if (SimulationTime.Advancing) Evaluate(SimulationTime.time);
    }

    public void Evaluate(float seconds)
    {
        if (lightField != null)
        {
            // Unity Renderer.material은 읽기만 해도 인스턴스화할 수 있다.
            // 공유 material을 보존하고 instance당 MaterialPropertyBlock만 갱신한다.
            lightProperties ??= new MaterialPropertyBlock();
            lightField.GetPropertyBlock(lightProperties);
            lightProperties.SetFloat(Phase, seconds);
            lightField.SetPropertyBlock(lightProperties);
        }
        // 18 degrees per second is one full turn every 20 seconds.
        if (ring != null) ring.localRotation = Quaternion.Euler(0f, seconds * 18f, 0f);
        if (motes == null) return;
        for (var index = 0; index < motes.Length; index++)
        {
            if (motes[index] == null) continue;
            // Each mote's cycle is offset by its share of the mote count, and a cycle lasts 1 /
            // 0.22 ≈ 4.5 seconds.
            var normalized = Mathf.Repeat(seconds * 0.22f + index / (float)motes.Length, 1f);
            // Index times a fixed angle spreads the motes' starting angles, and one cycle adds a
            // full revolution.
            var angle = index * 2.39996f + normalized * Mathf.PI * 2f;
            // Over each cycle the orbit shrinks from 0.29 to 0.095 while the scale rises from zero
            // to 0.012 and back, so motes spiral inward and vanish before wrapping to the outer
            // radius.
            var radius = Mathf.Lerp(0.29f, 0.095f, normalized);
            motes[index].localPosition = new Vector3(
                Mathf.Cos(angle) * radius, 0.015f * Mathf.Sin(angle * 2f), Mathf.Sin(angle) * radius);
            motes[index].localScale = Vector3.one * (0.012f * Mathf.Sin(normalized * Mathf.PI));
        }
    }
}
}
