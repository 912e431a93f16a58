/*
 * Decides what an enemy tries to steal and runs the one-second theft timer until a holding is
 * taken. The static Select ranks candidates. The instance keeps Target and CompleteAt shared
 * across SetTarget, Prepare, Due and Accept. Accept succeeds only once Prepare has set a due time
 * that has passed. After that, nothing is targeted or timed until ReleaseStolen gets the stored
 * id.
 */
using System;
using System.Collections.Generic;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Enemy{
    public sealed partial class EnemyTheft
    {
        public const float Range=1.5f;
        public const double Duration=1;
        Holding stolen;
        public EnemyTheftCandidate? Target{get;private set;}
        public double? CompleteAt{get;private set;}
        public Holding Stolen=>stolen?.Clone();
        public bool HasStolen=>stolen!=null;

        public static int Priority(Holding holding)
        {
            // A null holding, instance id 0 or non-positive amount ranks -1, which means it is
            // excluded.
            return holding==null||holding.InstanceId==0||holding.Amount<=0
                ?-1:PriorityForShape(holding.Category,holding.Amount,holding.Resource,holding.ItemIndex);
        }

        public static int PriorityForShape(int category,int amount,int resource,int itemIndex)
        {
            if(amount<=0)return -1;
            // Lower ranks win. A single category-3 item with a valid index ranks 0, and a
            // category-2 stack of up to three ranks 1.
            if(category==3&&amount==1&&itemIndex>=0)return 0;
            if(category==2&&amount<=3)return 1;
            return -1;
        }

        public static EnemyTheftCandidate? Select(IEnumerable<EnemyTheftCandidate> candidates,Func<Vector2,float?> route,Func<int,float> moodBonus=null)
        {
            EnemyTheftCandidate? selected=null;
            int rank=int.MaxValue;
            float distance=0,mood=0;
            foreach(EnemyTheftCandidate candidate in candidates){
                // Bases rank 2 and chests rank 3 or 4, so any eligible held item ranked 0 or 1
                // beats them.
                int next=candidate.Source is EnemyTheftSource.ParaidBase or EnemyTheftSource.KingBase?2
                    :candidate.Source==EnemyTheftSource.Chest?candidate.Holding.Category==4?3:4
                    :Priority(candidate.Holding);
                if(next<0||candidate.GroundId==0)continue;
                float? value=route(candidate.Position);
                if(!value.HasValue||!float.IsFinite(value.Value)||value.Value<0)continue;
                float bonus=next==0&&moodBonus!=null?moodBonus(candidate.Holding.ItemIndex):0;
                // Ties break on a higher mood bonus (nonzero only for rank 0), then a shorter
                // route, then a lower instance id. Two rank-0 items with bonuses 0 and 0.5 pick
                // the 0.5 one even if it is farther.
                if(selected.HasValue&&!(next<rank||(next==rank&&
                    (bonus>mood||(bonus==mood&&(value.Value<distance||(value.Value==distance&&
                    candidate.Holding.InstanceId<selected.Value.Holding.InstanceId)))))))continue;
                selected=candidate;
                rank=next;
                mood=bonus;
                distance=value.Value;
            }
            return selected;
        }

        public void SetTarget(EnemyTheftCandidate? target)
        {
            if(stolen!=null)return;
            // The timer survives when Same matches, or when both targets are the same base with
            // equal id and holding. A null on either side resets it.
            bool changed=!Target.HasValue||!target.HasValue||
                !Same(Target.Value,target.Value)&&
                (!(Target.Value.Source is EnemyTheftSource.ParaidBase or EnemyTheftSource.KingBase)||
                    Target.Value.Source!=target.Value.Source||
                    Target.Value.SourceId!=target.Value.SourceId||
                    !Equals(Target.Value.Holding,target.Value.Holding));
            if(changed)CompleteAt=null;
            Target=target;
        }

        public bool Prepare(double now,Vector2 position,bool available)
        {
            if(stolen!=null||!available||!Target.HasValue||!double.IsFinite(now)||
                (position-Target.Value.Position).sqrMagnitude>Range*Range)
            {
                CompleteAt=null;
                return false;
            }
            // Leaving range clears the timer, so the full Duration restarts. Starting at 10 sets
            // 11, and a call at 10.5 keeps 11.
            double at=CompleteAt??now+Duration;
            CompleteAt=at;
            return true;
        }

        public bool Due(double now)
        {
            return CompleteAt.HasValue&&double.IsFinite(now)&&now>=CompleteAt.Value;
        }

        public bool Accept(double now,Holding holding)
        {
            if(stolen!=null||!Due(now)||!Target.HasValue||
                (Target.Value.Source!=EnemyTheftSource.Chest&&!Equals(Target.Value.Holding,holding)))return false;
            stolen=holding.Clone();
            Cancel();
            return true;
        }

        public void Cancel()
        {
            Target=null;
            CompleteAt=null;
        }

        public void SetCompletionAt(double at)
        {
            if(Target.HasValue&&double.IsFinite(at))CompleteAt=at;
        }

        public bool ReleaseStolen(ulong instanceId)
        {
            // A mismatched id keeps the holding and returns false.
            if(stolen==null||stolen.InstanceId!=instanceId)return false;
            stolen=null;
            return true;
        }
    }
}
