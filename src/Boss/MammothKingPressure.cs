/*
 * Three small boss helpers. MammothKingPressure turns time spent near the boss into Mood removed,
 * using separate enter and exit distances. MammothMarkNotice shows a short toast when the boss is
 * killed, or when a gather buff newly appears within the same run and attempt. MammothMotionView
 * runs in each LateUpdate while simulation time advances. It reads the displayed encounter,
 * horizontal movement and stun to drive a turning fallback and the animation player.
 */
using System;
using CallaDex.Network;
using CallaDex.Network.Advance;
using UnityEngine;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network.Proto;
using CallaDex.UI;

namespace CallaDex.Boss
{
    // The close-watch drain is a pure accumulator; the caller supplies its
    // clock and this type owns only the presence band.
    public sealed class MammothKingPressure
    {
        readonly MammothKingPressureRules rules;
        /// <summary>
        /// NaN means there is no previous sample, so the first Advance removes nothing.
        /// </summary>
        double lastAt=double.NaN;

        public MammothKingPressure(MammothKingPressureRules rules)
        {
            this.rules=rules??throw new ArgumentNullException(nameof(rules));
        }

        public bool Draining { get; private set; }

        /// <summary>
        /// Mood is charged for the interval that just ended, using the Draining state from the
        /// previous call, before the band is checked again. The band has hysteresis: draining
        /// starts at distance ≤ enterDistance and continues while distance &lt; exitDistance.
        /// Example: draining with lastAt 10, now 10.5 and moodPerSecond 2 returns 1. A clock that
        /// does not move forward returns 0 but still becomes lastAt.
        /// </summary>
        public float Advance(double now,bool active,double distance)
        {
            if(!double.IsFinite(now))return 0;
            // Only the elapsed time while resident in the band changes Mood.
            float removed=Draining&&!double.IsNaN(lastAt)&&now>lastAt?(float)((now-lastAt)*rules.moodPerSecond):0f;
            lastAt=now;
            // An inactive state or a non-finite distance leaves the band at once.
            Draining=active&&double.IsFinite(distance)&&(Draining?distance<rules.exitDistance:distance<=rules.enterDistance);
            return removed;
        }

        public void Reset()
        {
            Draining=false;
            lastAt=double.NaN;
        }
    }

    public static class MammothMarkNotice
    {
        const float Seconds=4;
        static uint run,attempt;static bool buff;
        /// <summary>
        /// Resets the static state and resubscribes before scene load. Removing each handler first
        /// keeps it from being added twice.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Initialize()
        {
            run=attempt=0;buff=false;
            MammothRunRewards.BossKilled-=Show;MammothRunRewards.BossKilled+=Show;
            CombatStateView.Changed-=Changed;CombatStateView.Changed+=Changed;
        }
        static void Changed()
        {
            // The authority skips this, so there the toast can only come from BossKilled.
            if(NetworkAuthority.IsAuthority)return;
            var value=CombatStateView.Latest;
            if(value?.Context==null){run=attempt=0;buff=false;return;}
            // The toast shows only when the buff turns on within the same run and attempt. A first
            // snapshot or a new context just records the values.
            if(run==value.Context.RunId&&attempt==value.Context.AttemptId&&!buff&&value.BossGatherBuff)Show();
            run=value.Context.RunId;attempt=value.Context.AttemptId;buff=value.BossGatherBuff;
        }
        static void Show()
        {
            if(Application.isPlaying)SessionDepartureToast.Ensure().Show("보스 처치: 채집 속도 +15%",Seconds);
        }
    }

    // Drives the mammoth's animator on non-authority clients from the
    // displayed encounter state and the server clock.
    [DisallowMultipleComponent]
    public sealed class MammothMotionView:MonoBehaviour
    {
        MammothEncounter encounter;
        Animator animator;
        Vector3 previousPosition;
        bool hasPosition;
        ulong instance;
        MammothAnimationPlayer motion;
        MammothTurningMotion turning;

        /// <summary>
        /// Rebinding clears the movement baseline and builds new animation helpers. Root motion is
        /// turned off so the clips do not move the transform.
        /// </summary>
        public void Bind(MammothEncounter source,Animator target)
        {
            encounter=source;animator=target;hasPosition=false;
            motion=new MammothAnimationPlayer(animator);
            turning=new MammothTurningMotion(encounter.transform,animator);
            instance=source.InstanceId;
            if(animator!=null)animator.applyRootMotion=false;
        }

        void LateUpdate()
        {
            // Paused time is not presented.
            if(SimulationTime.Advancing)Present();
        }

        void Present()
        {
            if(animator==null||NetworkAuthority.IsAuthority)return;
            // Without a display the animator is frozen.
            if(encounter==null||!encounter.isActiveAndEnabled||!encounter.TryGetDisplay(out var display))
            {animator.speed=0;hasPosition=false;return;}
            // These phases leave the animator untouched and only drop the movement baseline.
            if(display.Phase is BossPhase.Asleep or BossPhase.Waking or BossPhase.Dead)
            {
                hasPosition=false;
                return;
            }

            var position=encounter.transform.position;
            if(instance!=encounter.InstanceId){instance=encounter.InstanceId;turning.Reset();motion.Reset();hasPosition=false;}
            var delta=position-previousPosition;
            // Only horizontal movement counts. More than 1 mm of travel per frame (1e-6 squared)
            // counts as moving.
            bool moving=hasPosition&&(delta.x*delta.x+delta.z*delta.z)>1e-6f;
            previousPosition=position;hasPosition=true;
            double now=CombatPlayers.ServerNow();
            bool stunned=StunView.Active(AdvanceLink.Session?.MovementEffects,CombatantKind.Boss,encounter.InstanceId,now);
            // While stunned, a default attack clock is passed instead of the displayed one.
            var server=stunned?default:MammothAnimationPlayer.AttackClock.Of(display);
            // The turning fallback receives this frame's horizontal distance, not a speed per
            // second.
            var fallback=turning.Advance(SimulationTime.deltaTime,moving,null,stunned,moving?new Vector2(delta.x,delta.z).magnitude:0,server.Busy);
            motion.Evaluate(in server,now,moving,false,fallback,stunned);
        }

        void OnDisable()
        {
            // Freezes the animator and clears state, so re-enabling starts from a fresh baseline.
            if(animator!=null)animator.speed=0;
            hasPosition=false;turning?.Reset();motion?.Reset();
        }
    }
}
