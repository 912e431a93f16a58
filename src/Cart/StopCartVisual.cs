/*
 * Drives the stop cart's physical props from its state: the barrier arm, the signal light, the use
 * lamps, the recharge needles, the upgrade mark and a status text. Its static functions derive the
 * phase, arm angle, lamp state and recharge progress from a state and a time, and
 * StopCartPresentation and StopCartHud call them as well. While the simulation is advancing,
 * Update feeds the cart's state into Present. Present updates the props and then hands the same
 * state to a StopCartHud on this object, adding one if none exists.
 */
using CallaDex.Core;
using TMPro;
using UnityEngine;

namespace CallaDex.Cart
{
    /// <summary>상태에서 표시용 각도·신호를 계산하고 주 조종석과 로컬 표시를 갱신</summary>
    [DisallowMultipleComponent]
    public sealed class StopCartVisual : MonoBehaviour
    {
        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
        private static readonly int BaseColor = Shader.PropertyToID("_BaseColor");
        private static readonly Color Unlit = new Color(0.16f, 0.16f, 0.17f);
        private static readonly Color Dark = new Color(0.03f, 0.03f, 0.03f);
        private static readonly Color Green = new Color(0.3f, 2.4f, 0.45f);
        private static readonly Color Amber = new Color(2.6f, 1.3f, 0.15f);
        private static readonly Color Red = new Color(2.8f, 0.2f, 0.15f);

        public enum Phase { Idle, Slowing, Stopped, Recovering }
        public enum Charge { Hidden, Spent, Recharging, Ready }
        public const float ArmDown = 90f;
        public const float NeedleSweep = 270f;

        [SerializeField] private FunctionalCart cart;
        [SerializeField] private Transform arm;
        [SerializeField] private Renderer signal;
        [SerializeField] private Renderer[] useLamps = new Renderer[2];
        [SerializeField] private Transform[] needles = new Transform[2];
        [SerializeField] private GameObject upgradeMark;
        [SerializeField] private TextMeshPro status;
        private MaterialPropertyBlock block;
        private StopCartHud hud;

        public static Phase PhaseAt(FunctionalCartState state, double now)
        {
            // With the default rules, elapsed 0.4 is Slowing, 3 is Stopped, 6.5 is Recovering and
            // 8 is Idle again; a zero StartedAt or a time before the start also counts as Idle.
            if (!state.Processing || state.StartedAt <= 0d) return Phase.Idle;
            var rules = StopCartRules.Current;
            var elapsed = now - state.StartedAt;
            if (elapsed < 0) return Phase.Idle;
            if (elapsed < rules.decelerateSeconds) return Phase.Slowing;
            if (elapsed < rules.decelerateSeconds + rules.stopSeconds) return Phase.Stopped;
            return elapsed < rules.Duration ? Phase.Recovering : Phase.Idle;
        }

        public static float ArmAngle(FunctionalCartState state, double now)
        {
            var rules = StopCartRules.Current;
            var elapsed = now - state.StartedAt;
            // The arm lowers from 0 to 90 degrees while slowing, holds at 90 while stopped, and
            // rises back during recovery: 7 s into the default timing gives 45.
            return PhaseAt(state, now) switch
            {
                Phase.Slowing => ArmDown * (float)(elapsed / rules.decelerateSeconds),
                Phase.Stopped => ArmDown,
                Phase.Recovering => ArmDown
                    * (1f - (float)((elapsed - rules.decelerateSeconds - rules.stopSeconds)
                                     / rules.recoverSeconds)),
                _ => 0f
            };
        }

        public static Charge LampAt(FunctionalCartState state, double now, int index)
        {
            var limit = StopCartRules.Current.Limit(state.Upgraded);
            // Lamps at or beyond the limit are hidden, so lamp 1 shows only on an upgraded cart.
            if (index >= limit) return Charge.Hidden;
            if (index < state.StopUses) return Charge.Spent;
            return state.StopUses > 0 && now < state.StopReadyAt
                ? Charge.Recharging : Charge.Ready;
        }

        public static float RechargeProgress(FunctionalCartState state, double now)
        {
            var limit = StopCartRules.Current.Limit(state.Upgraded);
            // Unused gives 1 and exhausted gives 0. Otherwise it is the fraction of the single
            // recharge window: ready at 280 with 180 s of recharge starts the window at 100, so
            // time 190 gives 0.5.
            if (state.StopUses == 0) return 1f;
            if (state.StopUses >= limit) return 0f;
            var start = state.StopReadyAt - StopCartRules.Current.rechargeSeconds;
            if (StopCartRules.Current.rechargeSeconds <= 0) return 1f;
            return Mathf.Clamp01(
                (float)((now - start) / StopCartRules.Current.rechargeSeconds));
        }

        public static string StatusText(FunctionalCartState state, double now)
        {
            var rules = StopCartRules.Current;
            var elapsed = now - state.StartedAt;
            switch (PhaseAt(state, now))
            {
                case Phase.Slowing:
                    return "행렬 감속 중";
                case Phase.Stopped:
                    return $"행렬 정지 · {System.Math.Max(0d, rules.decelerateSeconds + rules.stopSeconds - elapsed):0.0}초";
                case Phase.Recovering:
                    return "행렬 복귀 중";
            }
            // Reached only while idle; the phase messages above take precedence over the use
            // count.
            var remaining = rules.Limit(state.Upgraded) - (int)state.StopUses;
            if (remaining <= 0) return "멈춤 수레 · 이번 구간 다 씀";
            if (state.StopUses > 0 && now < state.StopReadyAt)
                return $"멈춤 수레 · 재충전 {state.StopReadyAt - now:0}초 · 남은 {remaining}회";
            return $"멈춤 수레 · 남은 {remaining}회";
        }

        private void Awake()
        {
            if (cart == null) cart = GetComponent<FunctionalCart>();
            block = new MaterialPropertyBlock();
        }

        private void Update()
        {
            // Stops refreshing while simulation time is not advancing.
            if (!SimulationTime.Advancing) return;
            if (cart == null) return;
            Present(cart.State, cart.Now);
        }

        /// <summary>이미 판정된 상태만 받아 표시 서버와 로컬 UI가 같은 화면을 쓰게 함</summary>
        public void Present(FunctionalCartState state, double now)
        {
            if (arm != null)
                arm.localRotation = Quaternion.Euler(ArmAngle(state, now), 0f, 0f);
            var phase = PhaseAt(state, now);
            Glow(signal, phase switch
            {
                Phase.Slowing => Amber,
                Phase.Stopped => Red,
                Phase.Recovering => Green,
                _ => Dark
            });
            for (var index = 0; index < useLamps.Length; index++)
            {
                var lamp = useLamps[index];
                if (lamp == null) continue;
                var charge = LampAt(state, now, index);
                // SetActive is called only when the visibility actually changes.
                if (lamp.gameObject.activeSelf != (charge != Charge.Hidden))
                    lamp.gameObject.SetActive(charge != Charge.Hidden);
                Glow(lamp, charge == Charge.Recharging ? Amber
                    : charge == Charge.Ready ? Green : Dark);
            }
            // Sweeps the needle from -135 to +135 degrees; odd-indexed needles turn the opposite
            // way so each pair mirrors.
            var angle = -135f + NeedleSweep * RechargeProgress(state, now);
            for (var index = 0; index < needles.Length; index++)
                if (needles[index] != null)
                    needles[index].localRotation =
                        Quaternion.Euler(index % 2 == 0 ? angle : -angle, 0f, 0f);
            if (upgradeMark != null && upgradeMark.activeSelf != state.Upgraded)
                upgradeMark.SetActive(state.Upgraded);
            if (status != null)
            {
                status.text = StatusText(state, now);
                // Copies the camera's rotation so the status text faces the viewer.
                if (Camera.main != null) status.transform.rotation = Camera.main.transform.rotation;
            }
            // Reuses an existing StopCartHud on this object before adding a new one; the HUD
            // switches off the status label it is given.
            if (hud == null && !TryGetComponent(out hud)) hud = gameObject.AddComponent<StopCartHud>();
            hud.Present(state, now, status);
        }

        private void Glow(Renderer renderer, Color color)
        {
            if (renderer == null) return;
            block ??= new MaterialPropertyBlock();
            // Reads the renderer's existing block first so that other properties stored in it are
            // kept.
            renderer.GetPropertyBlock(block);
            var lit = color != Dark;
            block.SetColor(EmissionColor, color);
            // Lit base colours are each emission channel times 0.4 plus 0.2, capped at 1: Red
            // (2.8, 0.2, 0.15) gives (1, 0.28, 0.26). Dark falls back to the fixed Unlit grey.
            block.SetColor(BaseColor, lit
                ? new Color(Mathf.Min(1f, color.r * 0.4f + 0.2f), Mathf.Min(1f, color.g * 0.4f + 0.2f),
                    Mathf.Min(1f, color.b * 0.4f + 0.2f))
                : Unlit);
            renderer.SetPropertyBlock(block);
        }
    }
}
