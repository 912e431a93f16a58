/*
 * Builds the Korean status strings used by HUD code and decides which instant-harvest envelopes
 * become short-lived popups. EffectStatusText formats slow and stun lines. SprintChargeStatus
 * turns successive sprint-charge readings into a steady label or a timed flash.
 * InstantHarvestPopups keeps at most one timed popup for each resource node.
 */
using System;
using CallaDex.Network;
using CallaDex.Network.Proto;
using CallaDex.Network.Advance;
using UnityEngine;

namespace CallaDex.UI
{
    public static class EffectStatusText
    {
        public static string Combat(CombatEffectView view,bool stun=true)
        {
            var stunned=stun&&view.Stunned?"기절 "+Seconds(view.StunRemaining):"";
            // A slow rate of 0.25 is shown as -25%.
            var slowed=view.Slowed?$"둔화 -{Mathf.RoundToInt(view.SlowRate*100)}% {Seconds(view.SlowRemaining)}":"";
            return stunned.Length>0&&slowed.Length>0?stunned+" · "+slowed:stunned+slowed;
        }
        /// <summary>
        /// Rounds up to tenths with a floor of 0.1 s: 2.34 gives 2.4, the small epsilon keeps an
        /// exact 2.3 at 2.3, and 0 or less gives 0.1.
        /// </summary>
        public static string Seconds(double remaining)=>
            (Math.Max(1,Math.Ceiling(remaining*10d-0.000001))/10d).ToString("0.0")+"초";
    }
    public sealed class SprintChargeStatus
    {
        public const double UsedSeconds=1.5,RechargedSeconds=2;
        bool known,wasAvailable,wasRecovering;double flashUntil;string flash="";
        public string Observe(bool hasCharge,bool available,bool recovering,float staminaRatio,double now)
        {
            if(!hasCharge){known=false;flash="";return "";}
            // The first reading after a reset only records state, so no flash fires for a charge
            // that was already spent.
            if(known){
                // Losing the charge while stamina is above zero flashes for 1.5 s; regaining it
                // after recovering flashes for 2 s.
                if(wasAvailable&&!available&&staminaRatio>0f)Flash("즉시 회복! 스태미너 100",now+UsedSeconds);
                else if(!wasAvailable&&available&&wasRecovering)Flash("즉시 회복 재충전 완료",now+RechargedSeconds);
            }
            known=true;wasAvailable=available;wasRecovering=recovering;
            // An active flash overrides the steady text until flashUntil; the recharge text floors
            // the ratio, so 0.456 shows 45/100.
            if(flash.Length>0&&now<flashUntil)return flash;
            flash="";return available?"즉시 회복 준비됨":recovering?
                $"즉시 회복 재충전 중 {Mathf.FloorToInt(Mathf.Clamp01(staminaRatio)*100)}/100":"";
        }
        void Flash(string text,double until){flash=text;flashUntil=until;}
    }
    /// <summary>Client-side envelope admission/presentation for instant harvests.</summary>
    public sealed class InstantHarvestPopups
    {
        public const double VisibleSeconds=1.2;
        readonly System.Collections.Generic.List<Popup> popups=new();
        public System.Collections.Generic.IReadOnlyList<Popup> Active=>popups;
        /// <summary>
        /// Because of short-circuiting, TryMarkEvent is reached only after the contract check, a
        /// non-null session and acceptance of the context all pass.
        /// </summary>
        public static bool Accept(AdvanceSession session,InstantHarvest harvest)=>
            AdvanceContract.CheckInstantHarvest(harvest)==null&&session!=null&&
            session.Accepts(harvest.Context)&&session.TryMarkEvent(harvest.EventId);
        public bool Receive(AdvanceSession session,InstantHarvest harvest,double now)
        {
            if(!Accept(session,harvest))return false;
            // A repeat for the same node replaces its popup and restarts the 1.2 s window.
            popups.RemoveAll(p=>p.NodeId==harvest.NodeId);popups.Add(new Popup(harvest.NodeId,now+VisibleSeconds));
            return true;
        }
        /// <summary>
        /// A popup expires as soon as now reaches Until.
        /// </summary>
        public void Expire(double now)=>popups.RemoveAll(p=>now>=p.Until);
        public void Clear()=>popups.Clear();
        public readonly struct Popup{public readonly int NodeId;public readonly double Until;
            public Popup(int node,double until){NodeId=node;Until=until;}}
    }
}
