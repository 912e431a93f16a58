/*
 * Keeps one animated bandit body per live bandit in the latest combat state, bound to the current
 * advance link's run and attempt. Bodies retire with a kill flag when a bandit dies, when combat
 * or advance events report it, or when it leaves the snapshot. Event handlers only queue ends;
 * Present applies them first, deletes retiring bodies whose motion has finished, and rebuilds from
 * the snapshot only when its reference changes. Ended ids stay blocked until the run boundary
 * changes or the component is disabled. BanditMotionState holds one bandit's last accepted row,
 * estimates speed from position changes, and times theft and attacks against server time.
 */
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network.Advance;
using CallaDex.Stage;
using CallaDex.Network.Proto;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

namespace CallaDex.Enemy
{
    [DefaultExecutionOrder(1100)]
    public sealed class BanditModelPresenter : MonoBehaviour
    {
        static BanditModelPresenter instance;
        BanditPresentationAssets assets;
        IAdvanceLink link;
        uint run, attempt;
        readonly Dictionary<ulong, BanditBodyView> bodies = new Dictionary<ulong, BanditBodyView>();
        readonly HashSet<ulong> seen = new HashSet<ulong>();
        readonly List<ulong> removed = new List<ulong>();
        /// <summary>
        /// Bodies playing their retirement, already out of bodies; each is deleted once its motion
        /// reports finished or is gone.
        /// </summary>
        readonly List<BanditBodyView> retiring = new List<BanditBodyView>();
        /// <summary>
        /// Ids already ended; later rows for them are ignored until WatchBoundary or OnDisable
        /// clears the set.
        /// </summary>
        readonly HashSet<ulong> ended = new HashSet<ulong>();
        /// <summary>
        /// Ends queued by event callbacks, keyed by id with their kill flag, and applied at the
        /// start of the next Present.
        /// </summary>
        readonly Dictionary<ulong, bool> pendingEnds = new Dictionary<ulong, bool>();
        /// <summary>
        /// Last snapshot applied, compared by reference so the same object is not processed twice.
        /// </summary>
        CombatState last;
        public int Count => bodies.Count;
        StageManager stage;
        float nextStageLookup;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatics() => instance = null;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Install() { if(instance!=null||SystemInfo.graphicsDeviceType==GraphicsDeviceType.Null) return; var host=new GameObject("BanditModelPresenter"); DontDestroyOnLoad(host); host.AddComponent<BanditModelPresenter>(); }
        /// <summary>
        /// Present does nothing past retirement handling while assets is null; a missing asset or
        /// one with no prefab only logs an error.
        /// </summary>
        void Awake() { instance = this; assets=Resources.Load<BanditPresentationAssets>("BanditPresentationAssets"); if(assets==null||!assets.HasAnyPrefab) Debug.LogError("BanditPresentationAssets: 도적 프리팹 참조가 없습니다."); }
        void OnEnable() { SceneManager.sceneLoaded += SceneChanged; CombatEventFeed.Received+=CombatReceived; WatchBoundary(); }
        /// <summary>
        /// Disabling unhooks both feeds and drops every body and ended id.
        /// </summary>
        void OnDisable() { SceneManager.sceneLoaded -= SceneChanged; CombatEventFeed.Received-=CombatReceived; if(link!=null)link.Received-=AdvanceReceived; link=null; Clear(); ended.Clear(); }
        void OnDestroy() { if(instance==this)instance=null; }
        /// <summary>
        /// Only a single-mode load clears bodies; storing the current snapshot as last makes
        /// Present wait for a newer one before rebuilding.
        /// </summary>
        void SceneChanged(Scene scene,LoadSceneMode mode) { stage=null; nextStageLookup=0; if(mode==LoadSceneMode.Single){Clear();last=CombatStateView.Latest;} }
        void LateUpdate() { if(SimulationTime.Advancing)Present(); }

        void Present()
        {
            // Checking the boundary first clears old-run bodies before any queued end or snapshot
            // is applied.
            WatchBoundary();
            // Queued ends are applied before the rebuild, so their ids are already in ended when
            // the snapshot rows are read.
            foreach(var pending in pendingEnds)End(pending.Key,pending.Value);
            pendingEnds.Clear();
            // Walks backwards so RemoveAt does not shift entries still to be checked.
            for(int i=retiring.Count-1;i>=0;i--)
                if(retiring[i]==null||retiring[i].Motion==null||retiring[i].Motion.RetirementFinished){Delete(retiring[i]);retiring.RemoveAt(i);}
            var session=link.Session; var state = CombatStateView.Latest;
            if(stage==null && Time.unscaledTime>=nextStageLookup)
            {
                nextStageLookup=Time.unscaledTime+.25f;
                stage=FindAnyObjectByType<StageManager>();
            }
            // Leaving InProgress destroys active and retiring bodies but keeps ended ids.
            if(stage==null||stage.CurrentState!=StageStateType.InProgress)
            {
                Clear();return;
            }
            if(!session.IsRunActive || state?.Context==null || state.Context.RunId!=run || state.Context.AttemptId!=attempt){Clear();return;}
            // With the same snapshot or no assets there is nothing to rebuild; queued ends and
            // retirements were already handled above.
            if(last==state || assets==null) return;
            last=state; seen.Clear();
            foreach(var row in state.Bandits)
            {
                // A dead row counts as a kill only when hp is 0 or less or the behavior is
                // Defeated; DeathWindup or Collapsing with positive hp ends without the flag.
                if(!BanditMotionState.Alive(row)){End(row.InstanceId,row.Hp<=0 || row.Behavior==BanditBehavior.Defeated);continue;}
                if(ended.Contains(row.InstanceId))continue;
                seen.Add(row.InstanceId);
                var role=(EnemyRole)row.Role;
                // A destroyed body, or one built for another spawn event or role, is deleted
                // without retirement so a fresh one is built below.
                if(bodies.TryGetValue(row.InstanceId,out var body) && (body==null || body.SpawnId!=row.SpawnEventId || body.Role!=role)) Remove(row.InstanceId);
                if(!bodies.TryGetValue(row.InstanceId,out body))
                {
                    // No body is made for a role without a prefab; the row is tried again on the
                    // next snapshot.
                    var prefab=assets.PrefabFor(role);if(prefab==null)continue;
                    var go=Instantiate(prefab,transform);go.name="Bandit "+row.InstanceId;
                    if(!go.TryGetComponent(out body))body=go.AddComponent<BanditBodyView>();
                    body.Bind(row,assets);bodies.Add(row.InstanceId,body);
                }
                else body.Apply(row);
            }
            // Bodies whose ids are missing from this snapshot retire without the kill flag.
            removed.Clear();
            foreach(var pair in bodies)if(!seen.Contains(pair.Key))removed.Add(pair.Key);
            foreach(var id in removed)End(id,false);
        }
        /// <summary>
        /// Rebinds when the link object or its session's run or attempt changes: unhooks the old
        /// link, clears bodies and ended ids, and hooks the new link. Every entry point calls it so
        /// events are never matched against a previous run.
        /// </summary>
        void WatchBoundary()
        {
            var next=AdvanceLink.Current;var session=next.Session;
            if(ReferenceEquals(link,next)&&run==session.RunId&&attempt==session.AttemptId)return;
            if(link!=null)link.Received-=AdvanceReceived;Clear();ended.Clear();
            link=next;run=session.RunId;attempt=session.AttemptId;link.Received+=AdvanceReceived;
        }
        /// <summary>
        /// Rejects contexts while unbound (run 0) or from another run or attempt.
        /// </summary>
        bool Matches(AdvanceContext context)=>context!=null&&run!=0&&context.RunId==run&&context.AttemptId==attempt;
        void CombatReceived(CombatEvent message)
        {
            WatchBoundary();
            if(Matches(message.Context)&&message.Outcome==CombatOutcome.Killed&&message.Target?.Kind==CombatantKind.Bandit)QueueEnd(message.Target.Id,true);
        }
        void AdvanceReceived(Envelope envelope)
        {
            if(envelope?.PayloadCase==Envelope.PayloadOneofCase.BombExploded)
            {
                WatchBoundary();var exploded=envelope.BombExploded;
                // A valid explosion ends its bomber without the kill flag; a zero bomber id is
                // ignored.
                if(exploded.BomberInstanceId!=0&&Matches(exploded.Context)&&AdvanceContract.CheckBombExploded(exploded)==null)QueueEnd(exploded.BomberInstanceId,false);
                return;
            }
            if(envelope?.PayloadCase!=Envelope.PayloadOneofCase.BanditNotice)return;
            WatchBoundary();
            var message=envelope.BanditNotice;
            if(!Matches(message.Context)||AdvanceContract.CheckBanditNotice(message)!=null)return;
            switch(message.Kind)
            {
                // Recovered counts as a kill; escape, no-path return and segment loss end without
                // it; any other kind is ignored.
                case BanditNoticeKind.Recovered:QueueEnd(message.InstanceId,true);break;
                case BanditNoticeKind.Escaped:case BanditNoticeKind.NoPathReturned:case BanditNoticeKind.SegmentLost:QueueEnd(message.InstanceId,false);break;
            }
        }
        /// <summary>
        /// The kill flag is sticky within one frame: Killed queued before Escaped for the same id
        /// still ends as a kill.
        /// </summary>
        void QueueEnd(ulong id,bool killed){pendingEnds[id]=killed||pendingEnds.TryGetValue(id,out var old)&&old;}
        /// <summary>
        /// Each id ends once, and it is marked ended even with no live body, so later rows stay
        /// hidden.
        /// </summary>
        void End(ulong id,bool killed)
        {
            if(!ended.Add(id))return;
            if(!bodies.Remove(id,out var body)||body==null)return;
            body.Retire(killed);retiring.Add(body);
        }
        void Remove(ulong id)
        {
            var body=bodies[id];bodies.Remove(id);if(body==null)return;
            Delete(body);
        }
        /// <summary>
        /// last is reset so the next valid snapshot rebuilds; ended ids are kept, and callers
        /// crossing a run boundary clear them separately.
        /// </summary>
        void Clear()
        {
            foreach(var body in bodies.Values)Delete(body);
            foreach(var body in retiring)Delete(body);
            bodies.Clear();retiring.Clear();pendingEnds.Clear();last=null;
        }
        static void Delete(BanditBodyView body)
        {
            if(body==null)return;
            // Deactivation hides the body at once, since Destroy only takes effect at the end of
            // the frame; outside play mode DestroyImmediate is used.
            body.gameObject.SetActive(false);
            if(Application.isPlaying)Object.Destroy(body.gameObject);else Object.DestroyImmediate(body.gameObject);
        }
    }
    /// <summary>
    /// Tracks one bandit across rows: only rows with the same instance and spawn event are
    /// accepted, and speed comes from how far the position moves between samples.
    /// </summary>
    public sealed class BanditMotionState
    {
        BanditState row;
        double receivedAt;
        double speedSampleAt;
        Vector2 speedPosition;
        float speed;
        /// <summary>
        /// Speed falls to 0 only after at least this long without movement, so a repeated position
        /// between quick updates keeps the last speed.
        /// </summary>
        const double MinimumStationarySeconds=.08;
        public BanditState Snapshot => row;
        public float MoveSpeedLimit => BaseMoveSpeed(row);
        public bool HasGoods=>row?.Stolen!=null&&row.Stolen.InstanceId>0&&row.Stolen.Amount>0;
        public bool CarriesBomb=>row?.Role==BanditRole.Bomber&&Alive(row);
        public bool IsStealing=>(row?.Role==BanditRole.Legacy||row?.Role==BanditRole.Thief)&&row.Behavior==BanditBehavior.Steal&&!HasGoods&&row.TheftCompleteAt>0;
        public static bool Alive(BanditState value)=>value!=null&&value.Hp>0&&value.Behavior!=BanditBehavior.DeathWindup&&value.Behavior!=BanditBehavior.Collapsing&&value.Behavior!=BanditBehavior.Defeated;
        /// <summary>
        /// Rejects non-finite time, rows failing the contract check, rows for a different instance
        /// or spawn event, and rows whose attack sequence went back; a rejected row leaves the
        /// state unchanged and returns false.
        /// </summary>
        public bool Observe(BanditState value,double now)
        {
            if(!double.IsFinite(now)||AdvanceContract.CheckBandit(value)!=null)return false;
            if(row!=null&&(value.InstanceId!=row.InstanceId||value.SpawnEventId!=row.SpawnEventId))return false;
            if(row!=null&&value.AttackSequence<row.AttackSequence)return false;
            var position=new Vector2(value.X,value.Z);
            // Sampling restarts on the first row, when time runs backwards, or when more than 0.3
            // seconds have passed since the last sample.
            if(row==null||now<receivedAt||now-speedSampleAt>.3)
            { speed=0; speedPosition=position; speedSampleAt=now; }
            else
            {
                float distance=Vector2.Distance(speedPosition,position);
                double elapsed=now-speedSampleAt;
                if(distance>.0001f)
                {
                    // Speed is distance over elapsed time, with elapsed at least 0.01, capped at
                    // the row's base speed: 0.3 units in 0.1 seconds gives 3, while 1.5 units
                    // gives 15, clamped to 6 by default.
                    speed=Mathf.Clamp(distance/Mathf.Max(.01f,(float)elapsed),0,BaseMoveSpeed(value));
                    speedPosition=position;speedSampleAt=now;
                }
                else if(elapsed>=MinimumStationarySeconds){speed=0;speedSampleAt=now;}
            }
            if(!Alive(value))speed=0;
            row=value.Clone();receivedAt=now;
            return true;
        }
        public float MoveSpeed(double now)
        {
            // Returns 0 while dead or stealing, when now is before the last accepted row, or more
            // than 0.3 seconds after it, so stale data does not keep a body moving.
            if(!double.IsFinite(now)||!Alive(row)||IsStealing||now<receivedAt||now-receivedAt>.3)return 0;
            return speed;
        }
        /// <summary>
        /// Falls back to 6 when the row is missing or its speed is not positive and finite.
        /// </summary>
        static float BaseMoveSpeed(BanditState value)=>value!=null&&value.MoveSpeed>0&&float.IsFinite(value.MoveSpeed)?value.MoveSpeed:6f;
        /// <summary>
        /// Progress runs over the final second before TheftCompleteAt: with 20, it is 0 at 19, 0.5
        /// at 19.5 and 1 from 20.
        /// </summary>
        public float TheftProgress(double now)=>IsStealing?Mathf.Clamp01((float)((now-(row.TheftCompleteAt-1))/1)):0;
        /// <summary>
        /// A swing lasts the 0.45 seconds from one second before NextAttackAt, with the side taken
        /// from the attack sequence. Bombers never swing, and thieves swing only while chasing a
        /// target with no goods. With NextAttackAt 10, now 9.2 gives elapsed 0.2; now 9.5 falls
        /// outside.
        /// </summary>
        public bool Attack(double now,out float elapsed,out bool right)
        {
            elapsed=0;right=false;
            if(!Alive(row)||row.AttackSequence==0||(!row.AttackPending&&!row.AttackStruck))return false;
            if(row.Role==BanditRole.Bomber)return false;
            if(row.Role==BanditRole.Thief&&(HasGoods||row.Behavior!=BanditBehavior.Chase||row.TargetClientId==0))return false;
            double local=now-(row.NextAttackAt-1);if(local<0||local>=.45)return false;
            elapsed=(float)local;right=CombatAttackMotion.Reverse(row.AttackSequence);return true;
        }
        uint lastSwingSequence;
        /// <summary>
        /// Answers true at most once per attack sequence. The sequence is recorded as soon as the
        /// window opens, even if no swing is eligible, and true needs a pending, unstruck attack
        /// within 0.18 seconds of the window start.
        /// </summary>
        public bool TryConsumeSwing(double now)
        {
            if(!double.IsFinite(now)||row==null||row.AttackSequence<=lastSwingSequence)return false;
            if(now<row.NextAttackAt-1)return false;
            lastSwingSequence=row.AttackSequence;
            return row.AttackPending&&!row.AttackStruck&&Attack(now,out var elapsed,out _)&&elapsed<.18;
        }
        public void Clear(){row=null;receivedAt=speedSampleAt=0;speedPosition=default;speed=0;lastSwingSequence=0;}
    }
}
