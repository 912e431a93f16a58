/*
 * Each frame while simulation time advances, this mirrors a cart's state onto its scene objects.
 * It spins a moving part, shows one chicken-stage object, toggles and tints steam, and shows stone
 * and sand piles. It also plays a sound once when the chicken turns from Raw to Golden, and writes
 * a status label. Update feeds it the cart's own state, but Present can be called directly with
 * any state and time. Converter carts hand their label to a ConverterCartHud, which is found or
 * added on first use.
 */
using CallaDex.Core.Audio;
using CallaDex.Core;
using TMPro;
using UnityEngine;

namespace CallaDex.Cart
{
    public class FunctionalCartVisual : MonoBehaviour
    {
        [SerializeField] private FunctionalCart cart;
        [SerializeField] private Transform movingPart;
        [SerializeField] private GameObject[] chickenStages;
        [SerializeField] private GameObject[] inputPieces, inputSand, outputStone, outputSand;
        [SerializeField] private ParticleSystem steam;
        [SerializeField] private AudioSource readySound;
        [SerializeField] private TMP_Text status;
        /// <summary>
        /// Together with initialized, this remembers the stage from the previous call. The first
        /// call only records the stage, so a cart that starts out Golden does not play the ready
        /// sound.
        /// </summary>
        private ChickenStage previous;
        private bool initialized;
        /// <summary>
        /// The spin is always built on top of this base rotation, so angles never pile up from
        /// frame to frame.
        /// </summary>
        private Quaternion rest;
        private bool restCaptured;
        private ConverterCartHud converterHud;
        private void Awake()
        {
            SettingsAudioSource.Bind(readySound, AudioChannel.Sfx);
            if (movingPart != null) { rest = movingPart.localRotation; restCaptured = true; }
        }
        private void Update()
        {
            // While simulation time is not advancing, Update does nothing and the visuals freeze.
            // Calling Present directly still works.
            if (!SimulationTime.Advancing) return;
            if (cart == null) return;
            Present(cart.State, cart.Now, true);
        }
        public void Present(FunctionalCartState state, double now, bool sound)
        {
            if ((CartKind)state.Kind == CartKind.Converter && cart != null)
            {
                if (converterHud is null)
                {
                    converterHud = GetComponent<ConverterCartHud>();
                    if (converterHud == null) converterHud = gameObject.AddComponent<ConverterCartHud>();
                }
                converterHud.Initialize(status);
                // Capacity and conversion time come from the upgraded values when the state says
                // the cart is upgraded, and from the base values otherwise.
                converterHud.Present(state, now,
                    state.Upgraded ? cart.UpgradedCapacity : cart.Capacity,
                    state.Upgraded ? cart.UpgradedConvertSeconds : cart.ConvertSeconds);
            }
            // Awake에서 기준 회전을 잡지 못했으면 여기서 잡는다.
            if (!restCaptured && movingPart != null) { rest = movingPart.localRotation; restCaptured = true; }
            // 생닭·완성 단계와 변환 중에만 돌아간다.
            bool cooking = state.Chicken == ChickenStage.Raw || state.Chicken == ChickenStage.Golden;
            // Angle = elapsed seconds × 65 mod 360. For example, 6 s gives 390 % 360 = 30°. The
            // angle is multiplied by 0 unless the chicken is cooking or the cart is processing, so
            // an idle part snaps back to rest.
            if (movingPart != null)
                movingPart.localRotation = rest * Quaternion.AngleAxis(
                    (float)((now - state.StartedAt) * 65.0 % 360.0) * (cooking || state.Processing ? 1 : 0),
                    Vector3.right);
            // Element i is active only when the stage's integer value is i + 1, so a stage value
            // of 0 hides every element.
            if (chickenStages != null)
                for (int i = 0; i < chickenStages.Length; i++)
                    if (chickenStages[i] != null) chickenStages[i].SetActive((int)state.Chicken == i + 1);
            if (steam != null)
            {
                ParticleSystem.EmissionModule emission = steam.emission;
                // Steam keeps emitting for every non-empty stage, including Burnt, which switches
                // it to a dark colour.
                emission.enabled = state.Chicken != ChickenStage.Empty;
                ParticleSystem.MainModule main = steam.main;
                main.startColor = state.Chicken == ChickenStage.Burnt
                    ? new Color(.16f,.14f,.12f,.6f) : new Color(.88f,.89f,.81f,.45f);
            }
            // Each pile shows the count only when its resource type matches. The other pile of the
            // same slot gets 0 and is fully hidden.
            SetCount(inputPieces, state.InputType == ResourceType.Stone ? state.Input : 0);
            SetCount(inputSand, state.InputType == ResourceType.Sand ? state.Input : 0);
            SetCount(outputStone, state.OutputType == ResourceType.Stone ? state.Output : 0);
            SetCount(outputSand, state.OutputType == ResourceType.Sand ? state.Output : 0);
            // The sound needs an earlier recorded stage of Raw, a current stage of Golden, and the
            // sound flag set.
            if (sound && initialized && previous == ChickenStage.Raw && state.Chicken == ChickenStage.Golden)
                readySound?.Play();
            previous = state.Chicken; initialized = true;
            // Converter labels belong to the HUD, so this code stops here for them.
            if (status == null || (CartKind)state.Kind == CartKind.Converter) return;
            // The label turns to face the main camera each call.
            if (Camera.main != null) status.transform.rotation = Camera.main.transform.rotation;
            if ((CartKind)state.Kind == CartKind.Rotisserie)
            {
                // The countdowns are rounded up and clamped at 0. With CookSeconds 30 and 12.2 s
                // elapsed, Raw shows 18초. Golden counts down to CookSeconds + BurnGrace.
                status.text = state.Chicken switch
                {
                    ChickenStage.Empty => "전기구이 · 생닭을 넣어 주세요",
                    ChickenStage.Raw => $"조리 중 · {Mathf.CeilToInt(Mathf.Max(0, cart.CookSeconds - (float)(now - state.StartedAt)))}초",
                    ChickenStage.Golden => $"노릇하게 완성! · {Mathf.CeilToInt(Mathf.Max(0, cart.CookSeconds + cart.BurnGrace - (float)(now - state.StartedAt)))}초 뒤 탑니다",
                    _ => "탄 닭 · 꺼내 주세요"
                };
                return;
            }
            // This runs only for kinds that are neither Converter nor Rotisserie. A ConverterStock
            // of 0 shows both directions. Otherwise the input type picks the arrow, and the
            // countdown appears only while processing.
            status.text = $"{(state.ConverterStock == 0 ? "돌 ↔ 모래" : state.InputType == ResourceType.Stone ? "돌 → 모래" : "모래 → 돌")}\n투입 {state.Input}/{cart.ConverterCapacity} · 완성 {state.Output}/{cart.ConverterCapacity}" + (state.Processing ? $" · {Mathf.CeilToInt(Mathf.Max(0, cart.ConverterSeconds - (float)(now - state.StartedAt)))}초" : "");
        }
        private static void SetCount(GameObject[] pieces, int count)
        {
            if (pieces == null) return;
            // This shows the first count elements and hides the rest. A count at or below zero
            // hides all of them, and a count larger than the array shows all of them.
            for (int i = 0; i < pieces.Length; i++) if (pieces[i] != null) pieces[i].SetActive(i < count);
        }
    }
}
