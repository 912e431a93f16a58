/*
 * Overrides a humanoid rig's arm, spine and neck bones after animation to show tool work, throws,
 * melee attacks and a bow aim pose. LateUpdate picks the working tool and speed from a remote
 * interpolator, from network state or from the local gatherer, and Advance then runs the first
 * mode that applies: bow aim, throw, attack abort, attack, then looping work. Each pose first
 * caches the bones' local rotations, and Restore writes them back at the start of the next Advance
 * or in Update, so overrides never pile onto the animated pose. The bow pose also measures a body
 * capsule and a head box from the skinned mesh, which keep the hands off the body and drive
 * IsBowNockPathClear.
 */
using System;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.Rendering;
using CallaDex.Core;
using CallaDex.Combat;
using CallaDex.Resource;

namespace CallaDex.Player
{
    [DefaultExecutionOrder(105)][DisallowMultipleComponent]
    public sealed class PlayerToolWorkAnimation:MonoBehaviour
    {
        static readonly Unity.Profiling.ProfilerMarker BowPoseMarker=new Unity.Profiling.ProfilerMarker("PlayerToolWorkAnimation.BowPose");
        static readonly Unity.Profiling.ProfilerMarker BowMeasureBodyMarker=new Unity.Profiling.ProfilerMarker("PlayerToolWorkAnimation.BowMeasureBody");
        static readonly Unity.Profiling.ProfilerMarker BowClearHandMarker=new Unity.Profiling.ProfilerMarker("PlayerToolWorkAnimation.BowClearHand");
        /// <summary>
        /// bowLook caches the PlayerLook lookup. bowLookMissing together with bowLookVersion stops
        /// repeated GetComponent calls until the SceneObjects version changes.
        /// </summary>
        PlayerLook bowLook;
        bool bowLookMissing;
        int bowLookVersion;
        Animator animator;
        Transform upper,lower,hand;
        Quaternion upperRest,lowerRest,handRest;
        Transform leftUpper,leftLower,leftHand,rightShoulder,leftShoulder,spine,chest,neck;
        /// <summary>
        /// Slot order set in Bind: 0 spine, 1 chest, 2 neck, 3 to 5 the left arm chain, 6 right
        /// shoulder, 7 left shoulder. bodyRest holds their local rotations at the same indices.
        /// </summary>
        readonly Transform[] bodyJoints=new Transform[8];
        readonly Quaternion[] bodyRest=new Quaternion[8];
        /// <summary>
        /// The first index is the side (0 right, 1 left). The second index is thumb, index or
        /// middle intermediate, in the order of BowFingerBones.
        /// </summary>
        readonly Transform[,] bowFingerTips=new Transform[2,3];
        readonly Transform[] bowMiddleProximal=new Transform[2];
        /// <summary>
        /// Holds per-side results of ClearBowHand. x is the deepest body penetration measured at
        /// the unrotated pose. y is the forearm yaw in degrees that the search applied. Both are
        /// zeroed at the start of every Advance.
        /// </summary>
        readonly Vector2[] bowHandClearance=new Vector2[2];
        /// <summary>
        /// These flags mark whether the cached rest rotations are valid. Without them, Restore
        /// would write stale rotations onto bones that were not posed this frame.
        /// </summary>
        bool posed;
        bool bodyPosed;
        /// <summary>
        /// These are bone-to-plane offsets and bend-plane signs captured once by ArmBasis in Bind.
        /// SolveArmAt needs them to map a solved plane back onto each bone's own axes.
        /// </summary>
        Quaternion rightUpperBasis,rightLowerBasis,leftUpperBasis,leftLowerBasis;
        float rightPlaneSign,leftPlaneSign;
        /// <summary>
        /// The capsule ends, head origin and head rotation are stored in root-local space, so they
        /// follow the player's movement without being measured again.
        /// </summary>
        Vector3 bowBodyBottom,bowBodyTop,bowHeadOrigin;
        Quaternion bowHeadRotation;
        Bounds bowHeadShape;
        float bowBodyRadius,bowClearance,bowReach;
        bool bowBodyBound;
        /// <summary>
        /// These form the key of the last body measurement. BindBowBody measures again only when
        /// the skin, mesh or lossy scale changes.
        /// </summary>
        SkinnedMeshRenderer bowMeasuredSkin;
        Mesh bowMeasuredMesh;
        Vector3 bowMeasuredScale;
        SwordClipMotion swordClip;
        /// <summary>
        /// throwTime and attackTime start at their durations, so neither a throw nor an attack
        /// plays at spawn. abortElapsed of -1 means no abort is running.
        /// </summary>
        float throwTime=.45f,attackTime=.45f,abortElapsed=-1,phase,weight;
        ToolType tool;
        ResourceGatherer gatherer;
        RemoteTransformInterpolator remote;
        NetworkPlayer network;
        PlayerExecutionState execution;
        PlayerEmote emote;
        PlayerAttackInput attack;
        BowPosePresenter bowPresentation;
        public const float ThrowDuration=.45f;
        public static float BowArmElevation=50,BowDrawArmElevation=45,BowArmSplay=20,BowDrawElbowYaw=15,BowForearmElevation=20;
        public const float BowMinimumElbowAngle=70,BowMaximumWristBend=30,BowHandThicknessRatio=.03f,BowHandLengthRatio=.3f;
        public const float AttackDuration=.45f;
        float abortDuration,abortWeight,pauseRemaining;
        ToolType attackTool;bool reverseSlash,external;
        public const float RejectReturnSeconds=.08f;
        /// <summary>
        /// A throw plays while throwTime is below ThrowDuration. PlayThrow resets the time, and
        /// Advance counts it up to the end.
        /// </summary>
        public bool IsThrowing=>throwTime<ThrowDuration;
        internal int BodyMeasureCount{get;private set;}
        public float AttackElapsed=>attackTime;
        public bool ReverseSlash=>reverseSlash;
        /// <summary>
        /// In external mode, LateUpdate passes ToolType.None to Advance, so only throws and attacks
        /// started by other callers are shown.
        /// </summary>
        public void UseExternalAttacks(){external=true;StopAttack();}
        public bool IsAttacking=>attackTime<AttackDuration;
        public void PlayThrow(float elapsed=0){throwTime=Mathf.Clamp(elapsed,0,ThrowDuration);}
        /// <summary>
        /// Starting an attack clears any abort or pause left over from the previous attack.
        /// </summary>
        public void PlayAttack(ToolType weapon,float elapsed=0,bool reverse=false){reverseSlash=reverse;attackTool=weapon;attackTime=Mathf.Clamp(elapsed,0,AttackDuration);abortElapsed=-1;pauseRemaining=0;}
        public void StopAttack(){Restore();phase=weight=0;tool=ToolType.None;attackTime=AttackDuration;abortElapsed=-1;pauseRemaining=0;}
        public bool IsAttackPaused=>IsAttacking&&pauseRemaining>0;
        /// <summary>
        /// The call is ignored when no attack is playing, when an abort is running, or when seconds
        /// is not positive (this includes NaN). Pauses take the maximum instead of adding up: 0.05
        /// s left plus a request for 0.1 s gives 0.1 s.
        /// </summary>
        public void PauseAttack(float seconds){if(!IsAttacking||abortElapsed>=0||!(seconds>0))return;pauseRemaining=Mathf.Max(pauseRemaining,seconds);}
        /// <summary>
        /// Freezes the current weight and fades it to zero over the given duration. The 0.01 s
        /// floor keeps the division in Advance away from zero.
        /// </summary>
        public void AbortAttack(float seconds){if(!IsAttacking||abortElapsed>=0)return;abortElapsed=0;abortDuration=Mathf.Max(.01f,seconds);abortWeight=weight;pauseRemaining=0;}
        public ToolType WorkingTool=>tool;public float Phase=>phase;
        /// <summary>
        /// Returns the held tool only while the gatherer is active and working, and the player is
        /// neither executed nor emoting. In every other case it returns ToolType.None.
        /// </summary>
        public static ToolType ReadLocalTool(GameObject player){var g=player.GetComponent<ResourceGatherer>();return g!=null&&g.isActiveAndEnabled&&g.IsWorking&&(player.GetComponent<PlayerExecutionState>()?.IsExecuted!=true&&player.GetComponent<PlayerEmote>()?.IsPlaying!=true)?g.HeldTool:ToolType.None;}
        void Awake(){gatherer=GetComponent<ResourceGatherer>();network=GetComponent<NetworkPlayer>();execution=GetComponent<PlayerExecutionState>();emote=GetComponent<PlayerEmote>();}
        /// <summary>
        /// Undoes last frame's override before animation and other scripts run this frame. Restore
        /// clears posed, so the Restore call at the start of Advance then does nothing.
        /// </summary>
        void Update(){if(SimulationTime.Advancing)Restore();}
        /// <summary>
        /// Removing the handler before adding it keeps a single subscription across repeated
        /// enables.
        /// </summary>
        void OnEnable(){bowLookMissing=false;if(gatherer==null)gatherer=GetComponent<ResourceGatherer>();if(gatherer!=null){gatherer.OnHeldToolChanged-=EquipmentChanged;gatherer.OnHeldToolChanged+=EquipmentChanged;}}
        void EquipmentChanged(ToolType value)=>StopAttack();
        /// <summary>
        /// Dropping the bow caches makes the next enable look up PlayerLook again, remeasure the
        /// body and refetch the finger bones.
        /// </summary>
        void OnDisable(){if(gatherer!=null)gatherer.OnHeldToolChanged-=EquipmentChanged;ResetPose();bowBodyBound=false;bowLook=null;bowLookMissing=false;bowMeasuredSkin=null;bowMeasuredMesh=null;Array.Clear(bowFingerTips,0,bowFingerTips.Length);Array.Clear(bowMiddleProximal,0,bowMiddleProximal.Length);bowHandClearance[0]=bowHandClearance[1]=Vector2.zero;}
        void ResetPose(){Restore();phase=weight=0;tool=ToolType.None;throwTime=AttackDuration;StopAttack();}
        /// <summary>
        /// Removes the handlers that BindLocalAttack added. When attack is still null, nothing was
        /// ever subscribed.
        /// </summary>
        void OnDestroy()
        {
            if(attack==null)return;
            attack.Cadence.Started-=HandleAttackStarted;
            attack.Cadence.Canceled-=HandleAttackCanceled;
            attack.AttackRejected-=HandleAttackRejected;
            attack.AttackConfirmed-=HandleAttackConfirmed;
        }
        /// <summary>
        /// Subscribes once, and only on the local-player path of LateUpdate, so remote copies never
        /// react to local attack input.
        /// </summary>
        void BindLocalAttack()
        {
            if(attack!=null)return;
            attack=PlayerAttackInput.Ensure(gameObject);
            attack.Cadence.Started+=HandleAttackStarted;
            attack.Cadence.Canceled+=HandleAttackCanceled;
            attack.AttackRejected+=HandleAttackRejected;
            attack.AttackConfirmed+=HandleAttackConfirmed;
        }
        /// <summary>
        /// The slash direction comes from the presentation id in the attack outbox.
        /// </summary>
        void HandleAttackStarted(AttackInputEvent attackEvent)=>PlayAttack(attackEvent.Tool,reverse:CombatAttackMotion.Reverse(attack.Outbox.PresentationId));
        void HandleAttackCanceled(AttackInputEvent attackEvent)=>StopAttack();
        void HandleAttackRejected(AttackInputEvent attackEvent)=>AbortAttack(RejectReturnSeconds);
        /// <summary>
        /// The pause length comes from the attacker's hit-feedback rules for the confirmed
        /// resolution.
        /// </summary>
        void HandleAttackConfirmed(AttackResolution resolution)=>PauseAttack(CombatFeedbackRules.ForAttacker(in resolution, 0f).PauseSeconds);
        void LateUpdate()
        {
            if(!SimulationTime.Advancing)return;
            // In external mode, the executed, emote and tool-source checks below are skipped.
            if(external){Advance(ToolType.None,SimulationTime.deltaTime,1);return;}
            if(execution!=null&&execution.IsExecuted){ResetPose();return;}
            if(remote==null)remote=GetComponent<RemoteTransformInterpolator>();
            // Sources are tried in order: the remote interpolator first, then a spawned non-owner
            // network copy, where a gathering resource of -1 means no tool, and otherwise the
            // local gatherer.
            ToolType value;float speed=1;if(remote!=null){value=remote.CurrentWorkingTool;speed=remote.CurrentWorkSpeed;}
            else if(network!=null&&network.IsSpawned&&!network.IsOwner){value=network.GatheringResource==-1?ToolType.None:ToolResourceMap.GetRequiredTool((ResourceType)network.GatheringResource);speed=GatherUpgradeRules.SpeedFor(value);}
            else{value=ReadLocalTool(gameObject);if(gatherer!=null)speed=gatherer.GatherSpeedMultiplier;BindLocalAttack();}
            // While an emote plays, any throw or attack is cut short and no work pose is shown.
            if(emote!=null&&emote.IsPlaying){value=ToolType.None;throwTime=ThrowDuration;attackTime=AttackDuration;}
            Advance(value,SimulationTime.deltaTime,speed);
        }
        public void Advance(ToolType workingTool,float deltaTime,float speed=1)
        {
            // Restore must run first, because every branch below caches the current local
            // rotations as the next rest pose.
            Restore();bowHandClearance[0]=bowHandClearance[1]=Vector2.zero;
            if(bowPresentation==null)bowPresentation=GetComponent<BowPosePresenter>();
            // Bow aim takes priority over all other modes whenever its aim weight is above zero.
            float bow=bowPresentation!=null?bowPresentation.Pose.AimWeight(bowPresentation.Now):0;
            if(bow>0&&!external)
            {
                using(BowPoseMarker.Auto())
                {
                    tool=ToolType.Bow;weight=bow;
                    // When the rig is not bound yet, tool and weight are still set, but no bone is
                    // changed.
                    if(!Bind())return;
                    upperRest=upper.localRotation;lowerRest=lower.localRotation;handRest=hand.localRotation;posed=true;
                    for(int i=0;i<bodyJoints.Length;i++)if(bodyJoints[i]!=null)bodyRest[i]=bodyJoints[i].localRotation;
                    bodyPosed=true;
                    // The body is bound before the arms are posed, because PoseBowArm reads
                    // bowBodyRadius, bowBodyTop and bowClearance.
                    BindBowBody();
                    PoseBowShoulder(rightShoulder,upper,1);
                    PoseBowShoulder(leftShoulder,leftUpper,-1);
                    // While drawing, the left arm follows the live charge. After release, it holds
                    // the charge the shot was released at.
                    float arming=bowPresentation.Pose.Drawing?bowPresentation.Pose.Charge(bowPresentation.Now):bowPresentation.Pose.ReleasedCharge;
                    PoseBowArm(upper,lower,hand,1,0);
                    PoseBowArm(leftUpper,leftLower,leftHand,-1,BowPresentationRules.Ease(arming));
                    // Hands are cleared after both arms are posed, because the search rotates each
                    // forearm away from the final pose.
                    ClearBowHand(lower,0,1);ClearBowHand(leftLower,1,-1);
                }
                return;
            }
            // Leaving the bow pose drops its weight at once, so the work blend starts again from
            // zero.
            if(tool==ToolType.Bow){tool=ToolType.None;weight=phase=0;}
            if(IsThrowing)
            {
                // Weight is cleared before Bind, so an early return leaves no throw weight behind
                // for the work blend to ramp from.
                throwTime=Mathf.Min(ThrowDuration,throwTime+deltaTime);tool=ToolType.None;weight=0;
                if(!IsThrowing||!Bind())return;
                upperRest=upper.localRotation;lowerRest=lower.localRotation;handRest=hand.localRotation;posed=true;
                // Weight follows a half sine over the throw. At throwTime 0.225 the progress is
                // 0.5 and the weight is 1, and the upper-arm target y is 0.25 - 0.3 = -0.05.
                float progress=throwTime/ThrowDuration;weight=Mathf.Sin(progress*Mathf.PI);
                Aim(upper,lower,new Vector3(.25f,.25f-progress*.6f,1));
                Aim(lower,hand,new Vector3(-.1f,.1f-progress*.35f,1));
                // The weight is zeroed again, so a throw never leaks its blend into later frames.
                weight=0;return;
            }
            // An abort plays only while no tool work is active. Working with a tool falls through
            // to the work branch, which clears the attack.
            if(IsAttacking&&workingTool==ToolType.None&&abortElapsed>=0)
            {
                // The weight fades linearly from abortWeight. With abortWeight 0.8, a duration of
                // 0.08 and 0.04 s elapsed, the weight is 0.4.
                abortElapsed+=deltaTime;weight=abortWeight*Mathf.Clamp01(1-abortElapsed/abortDuration);
                if(abortElapsed>=abortDuration){StopAttack();phase=weight=0;tool=ToolType.None;return;}
                if(!Bind())return;
                PoseAttack();
                return;
            }
            if(IsAttacking&&workingTool==ToolType.None)
            {
                float step=deltaTime;
                // A pause consumes deltaTime before the attack clock does. With 0.03 s of pause
                // left and a deltaTime of 0.05, 0.03 is held and the clock moves 0.02.
                if(pauseRemaining>0){var held=Mathf.Min(pauseRemaining,step);pauseRemaining-=held;step-=held;}
                attackTime=Mathf.Min(AttackDuration,attackTime+step);float progress=attackTime/AttackDuration;tool=attackTool;phase=progress;weight=CombatAttackMotion.Weight(attackTime);
                // On the frame the attack ends, no pose is applied and the tool resets to None.
                if(!IsAttacking){phase=weight=0;tool=ToolType.None;return;}
                if(!Bind())return;
                PoseAttack();
                return;
            }
            // Work mode ends any attack. Switching to a different tool restarts its cycle at phase
            // 0.
            attackTime=AttackDuration;abortElapsed=-1;pauseRemaining=0;if(workingTool!=ToolType.None&&workingTool!=tool)phase=0;if(workingTool!=ToolType.None)tool=workingTool;
            // Weight ramps toward 1 while working and toward 0 otherwise, taking 0.1 s for a full
            // change.
            weight=Mathf.MoveTowards(weight,workingTool==ToolType.None?0:1,deltaTime/.1f);
            if(weight<=0){tool=ToolType.None;return;}
            // Speed is clamped to the range 0.1 to 10, and the phase wraps into [0,1). For
            // example, with a 0.8 s cycle, speed 2 and a deltaTime of 0.016, the phase moves by
            // 0.04.
            phase=Mathf.Repeat(phase+deltaTime*Mathf.Clamp(speed,.1f,10)/FirstPersonToolMotion.Duration(tool),1);
            if(!Bind())return;
            PoseWork();
        }
        void PoseAttack()
        {
            // The sword is driven by clip motion and returns before any rest rotations are cached.
            // Restore undoes it through swordClip.Restore.
            if(attackTool==ToolType.Sword)
            {
                if(swordClip==null)swordClip=new SwordClipMotion(animator);
                swordClip.Apply(attackTime,reverseSlash,weight);
                return;
            }
            upperRest=upper.localRotation;lowerRest=lower.localRotation;handRest=hand.localRotation;posed=true;
            for(int i=0;i<bodyJoints.Length;i++)if(bodyJoints[i]!=null)bodyRest[i]=bodyJoints[i].localRotation;
            bodyPosed=true;
            var f=CombatThirdPersonMotion.Evaluate(attackTool,attackTime,reverseSlash);
            // Spine and chest split the body turn 0.45 to 0.55. The neck turns against it, so the
            // head keeps its facing.
            Turn(spine,f.body*.45f);Turn(chest,f.body*.55f);Turn(neck,new Vector3(-f.body.x*.65f,-f.body.y*.75f,-f.body.z*.65f));
            SolveArm(upper,lower,hand,f.right,new Vector3(1,-.6f,-.25f),rightUpperBasis,rightLowerBasis,rightPlaneSign);
            if(leftUpper!=null&&leftLower!=null&&leftHand!=null)SolveArm(leftUpper,leftLower,leftHand,f.left,new Vector3(-1,-.6f,-.25f),leftUpperBasis,leftLowerBasis,leftPlaneSign);
            if(attackTool==ToolType.None)return;
            // The blade pitch and yaw give a forward direction and a down-facing up vector. The
            // blade roll then spins that up vector about the blade direction.
            Vector3 direction=transform.TransformDirection(Quaternion.Euler(f.blade.x,f.blade.y,0)*Vector3.forward),up=transform.TransformDirection(Quaternion.Euler(f.blade.x,f.blade.y,0)*Vector3.down);
            up=Quaternion.AngleAxis(f.blade.z,direction)*up;
            // The hand faces along the cross product of the reversed blade direction and the up
            // vector, then blends in by weight.
            Quaternion grip=Quaternion.LookRotation(Vector3.Cross(-direction,up),up);
            hand.rotation=Quaternion.Slerp(hand.rotation,grip,weight);
        }
        /// <summary>
        /// The Euler angles are given in root space. Conjugating by the root rotation turns them
        /// into a world-space delta, which is applied on top of the bone's current rotation.
        /// </summary>
        void Turn(Transform bone,Vector3 euler)
        {
            if(bone==null)return;
            var delta=transform.rotation*Quaternion.Euler(euler)*Quaternion.Inverse(transform.rotation);
            bone.rotation=Quaternion.Slerp(bone.rotation,delta*bone.rotation,weight);
        }
        /// <summary>
        /// The target direction is given in root space and scaled by the arm's current total
        /// length, so a unit target means a fully extended arm.
        /// </summary>
        void SolveArm(Transform shoulder,Transform elbow,Transform wrist,Vector3 target,Vector3 pole,Quaternion upperBasis,Quaternion lowerBasis,float planeSign)
        {
            var reach=Vector3.Distance(shoulder.position,elbow.position)+Vector3.Distance(elbow.position,wrist.position);
            SolveArmAt(shoulder,elbow,wrist,shoulder.position+transform.TransformDirection(target)*reach,transform.TransformDirection(pole),upperBasis,lowerBasis,planeSign);
        }
        void PoseBowArm(Transform arm,Transform forearm,Transform wrist,float side,float pull)
        {
            if(arm==null||forearm==null||wrist==null)return;
            // The right (bow) arm is raised by BowArmElevation and the left (draw) arm by
            // BowDrawArmElevation.
            float lift=(side>0?BowArmElevation:BowDrawArmElevation)*Mathf.Deg2Rad;
            float upper=Vector3.Distance(arm.position,forearm.position);
            // This finds the yaw whose sideways sweep of the upper arm reaches the capsule radius
            // plus clearance past the shoulder's sideways offset. The sine is clamped from below
            // by sin(BowArmSplay), so the arm is always splayed at least that much.
            float chest=Mathf.Asin(Mathf.Clamp((bowBodyRadius+bowClearance-side*(BowLocal(arm.position).x-bowBodyTop.x))/Mathf.Max(.0001f,upper*Mathf.Sin(lift)),Mathf.Sin(BowArmSplay*Mathf.Deg2Rad),1));
            // As the draw pull goes from 0 to 1, the left elbow swings from the clearance yaw to
            // BowDrawElbowYaw.
            if(side<0)chest=Mathf.Lerp(chest,BowDrawElbowYaw*Mathf.Deg2Rad,pull);
            Aim(arm,forearm,BowArmDirection(side,chest));
            float droop=BowForearmElevation*Mathf.Deg2Rad;
            // The forearm points mostly down, tipped forward by BowForearmElevation.
            Aim(forearm,wrist,new Vector3(0,-Mathf.Cos(droop),Mathf.Sin(droop)));
            var upperDirection=forearm.position-arm.position;var forearmDirection=wrist.position-forearm.position;
            // When the elbow folds tighter than BowMinimumElbowAngle, the forearm is turned back
            // toward the upper-arm direction until the limit holds.
            if(Vector3.Angle(-upperDirection,forearmDirection)<BowMinimumElbowAngle){var dir=Vector3.RotateTowards(upperDirection.normalized,forearmDirection.normalized,(180-BowMinimumElbowAngle)*Mathf.Deg2Rad,0);forearm.rotation=Quaternion.FromToRotation(forearmDirection,dir)*forearm.rotation;}
            // This turns the wrist's up axis along the forearm, then limits any bend left over
            // beyond BowMaximumWristBend.
            var hand=wrist.position-forearm.position;var grip=Quaternion.FromToRotation(wrist.up,hand)*wrist.rotation;
            wrist.rotation=Quaternion.Slerp(wrist.rotation,grip,weight);
            float bend=Vector3.Angle(wrist.up,hand);
            if(bend>BowMaximumWristBend)wrist.rotation=Quaternion.Slerp(wrist.rotation,grip,1-BowMaximumWristBend/bend);
        }
        /// <summary>
        /// Returns a root-local direction. For side 1 with a 50° lift and a 20° yaw, it gives about
        /// (0.26, -0.64, 0.72).
        /// </summary>
        static Vector3 BowArmDirection(float side,float yaw){float lift=(side>0?BowArmElevation:BowDrawArmElevation)*Mathf.Deg2Rad;return new Vector3(side*Mathf.Sin(lift)*Mathf.Sin(yaw),-Mathf.Cos(lift),Mathf.Sin(lift)*Mathf.Cos(yaw));}
        /// <summary>
        /// Yaws the forearm about the root's up axis until the wrist and the fingertips clear the
        /// body capsule and the head box. It returns false when the hand already fits but is
        /// skipped, or when no angle up to 15 times the weight fits.
        /// </summary>
        bool ClearBowHand(Transform forearm,int side,float sign)
        {
            using(BowClearHandMarker.Auto())
            {
                var arm=side==0?upper:leftUpper;var wrist=side==0?hand:leftHand;
                if(forearm==null||arm==null||wrist==null||weight<=0)return false;
                var look=ResolveBowLook();
                // When the body renders only as shadows, such as for a first-person owner, no
                // clearance is applied.
                if(look!=null&&look.BodyRenderer!=null&&look.BodyRenderer.shadowCastingMode==ShadowCastingMode.ShadowsOnly)return false;
                float padding=bowReach*BowHandThicknessRatio;var box=new Bounds(bowHeadShape.center,bowHeadShape.size+Vector3.one*(padding*2));var inverseHead=Quaternion.Inverse(bowHeadRotation);
                var forearmRotation=forearm.rotation;var pivot=forearm.position;var axis=transform.up;
                var wristPosition=wrist.position;var wristUp=wrist.up;var upperDirection=arm.position-pivot;
                var origin=transform.position;var inverseRoot=Quaternion.Inverse(transform.rotation);
                var tip0=bowFingerTips[side,0];var tip1=bowFingerTips[side,1];var tip2=bowFingerTips[side,2];
                bool hasTip0=tip0!=null,hasTip1=tip1!=null,hasTip2=tip2!=null;
                var point0=hasTip0?tip0.position:Vector3.zero;var point1=hasTip1?tip1.position:Vector3.zero;var point2=hasTip2?tip2.position:Vector3.zero;
                bool hasTip=hasTip0||hasTip1||hasTip2;var proximal=bowMiddleProximal[side];var hasMiddle=!hasTip&&proximal!=null;
                var middlePosition=hasMiddle?proximal.position:Vector3.zero;
                // When every ancestor has uniform scale, rotating points about the pivot matches
                // rotating the forearm. Otherwise the rotation is conjugated through the parent's
                // matrices to follow its skew.
                var parent=forearm.parent;bool rigid=true;for(var p=parent;p!=null;p=p.parent){var s=p.localScale;if(s.x!=s.y||s.x!=s.z){rigid=false;break;}}
                var parentToWorld=rigid?Matrix4x4.identity:parent.localToWorldMatrix;var worldToParent=rigid?Matrix4x4.identity:parent.worldToLocalMatrix;
                var parentRotation=rigid?Quaternion.identity:parent.rotation;var inverseParent=Quaternion.Inverse(parentRotation);
                // Fits tests whether the hand is clear at a given yaw. Points are moved as if the
                // forearm were rotated, without touching any transform.
                bool Fits(float angle)
                {
                    var rotation=Quaternion.AngleAxis(sign*angle,axis);var pointRotation=rigid?Matrix4x4.identity:parentToWorld*Matrix4x4.Rotate(inverseParent*rotation*parentRotation)*worldToParent;
                    Vector3 Point(Vector3 point)=>angle==0?point:pivot+(rigid?rotation*(point-pivot):pointRotation.MultiplyVector(point-pivot));
                    var wristTarget=Point(wristPosition);var direction=wristTarget-pivot;
                    // A rotated candidate is rejected when it breaks the elbow or wrist limits
                    // that PoseBowArm enforces.
                    if(angle>0&&(Vector3.Angle(upperDirection,direction)<BowMinimumElbowAngle||Vector3.Angle(rotation*wristUp,direction)>BowMaximumWristBend+.001f))return false;
                    var depth=float.NegativeInfinity;bool Clearance(Vector3 world)
                    {
                        var local=inverseRoot*(world-origin);
                        float d=bowBodyRadius+padding-SegmentDistance(local,local,bowBodyBottom,bowBodyTop);
                        depth=Mathf.Max(depth,d);
                        // A point counts as clear when it lies at least 0.001 outside the padded
                        // capsule and outside the padded head box. depth records the worst
                        // penetration.
                        return d<=-.001f&&!box.Contains(inverseHead*(local-bowHeadOrigin));
                    }
                    bool free=Clearance(wristTarget);
                    if(hasTip0)free&=Clearance(Point(point0));
                    if(hasTip1)free&=Clearance(Point(point1));
                    if(hasTip2)free&=Clearance(Point(point2));
                    // Without fingertip bones, a single point one hand-length along the hand
                    // direction stands in for the fingers, taken toward the middle proximal bone
                    // when it exists.
                    if(!hasTip)
                    {
                        Vector3 extent=hasMiddle?Point(middlePosition)-wristTarget:direction;
                        if(extent.sqrMagnitude<1e-10f)extent=direction;
                        free&=Clearance(wristTarget+extent.normalized*(bowReach*BowHandLengthRatio));
                    }
                    if(angle==0)bowHandClearance[side].x=depth;
                    return free;
                }
                if(Fits(0))return true;
                float lo=0,hi=0;bool found=false;
                // This is a coarse outward search in steps of weight degrees. At weight 1, it
                // tries 1° up to 15°.
                for(int i=1;i<=15;i++){hi=i*weight;if(Fits(hi)){found=true;break;}lo=hi;}
                if(!found)return false;
                // Twelve bisection steps shrink the bracket by a factor of 4096. The clear end hi
                // is kept.
                for(int i=0;i<12;i++){float mid=(lo+hi)*.5f;if(Fits(mid))hi=mid;else lo=mid;}
                forearm.rotation=Quaternion.AngleAxis(sign*hi,axis)*forearmRotation;bowHandClearance[side].y=hi;return true;
            }
        }
        Vector3 BowLocal(Vector3 point)=>Quaternion.Inverse(transform.rotation)*(point-transform.position);
        Vector3 BowWorld(Vector3 point)=>transform.position+transform.rotation*point;
        public void GetBowBodyCapsule(out Vector3 bottom,out Vector3 top,out float radius){bottom=BowWorld(bowBodyBottom);top=BowWorld(bowBodyTop);radius=bowBodyRadius;}
        public void GetBowHeadBox(out Vector3 center,out Quaternion rotation,out Vector3 extents){center=BowWorld(bowHeadOrigin+bowHeadRotation*bowHeadShape.center);rotation=transform.rotation*bowHeadRotation;extents=bowHeadShape.extents;}
        /// <summary>
        /// A relative tolerance treats tiny floating-point drift in lossyScale as no change.
        /// </summary>
        static bool SameScale(Vector3 a,Vector3 b)=>(a-b).sqrMagnitude<=1e-8f*Mathf.Max(1,a.sqrMagnitude);
        PlayerLook ResolveBowLook()
        {
            if(bowLook!=null)return bowLook;int version=SceneObjects<PlayerLook>.Version;
            // A cached miss is kept only while playing with an active object and an unchanged
            // scene version. Otherwise the lookup is tried again.
            if(!bowLookMissing||bowLookVersion!=version||!Application.isPlaying||!gameObject.activeInHierarchy)
            {bowLook=GetComponent<PlayerLook>();bowLookMissing=bowLook==null;bowLookVersion=version;}
            return bowLook;
        }
        void BindBowBody()
        {
            Transform[] bones;
            var hips=animator.GetBoneTransform(HumanBodyBones.Hips);var head=animator.GetBoneTransform(HumanBodyBones.Head);var upperChest=animator.GetBoneTransform(HumanBodyBones.UpperChest);
            // These local functions read bones, which is assigned only just before the vertex loop
            // that calls them.
            float Torso(int k){if(k<0||k>=bones.Length||(bones[k]!=hips&&bones[k]!=spine&&bones[k]!=chest&&bones[k]!=upperChest))return 0;return 1;}
            float Head(int i){if(i<0||i>=bones.Length||bones[i]==null||head==null||(bones[i]!=head&&!bones[i].IsChildOf(head)))return 0;return 1;}
            // The capsule is made vertical in root space: the top takes the bottom's x and z.
            bowBodyBottom=BowLocal(hips!=null?hips.position:spine.position);bowBodyTop=BowLocal(chest!=null?chest.position:upper.position);bowBodyTop.x=bowBodyBottom.x;bowBodyTop.z=bowBodyBottom.z;
            var headBone=head!=null?head:neck;bowHeadOrigin=BowLocal(headBone.position);bowHeadRotation=Quaternion.Inverse(transform.rotation)*headBone.rotation;
            var look=ResolveBowLook();var skin=look!=null?look.BodyRenderer as SkinnedMeshRenderer:null;var mesh=skin!=null?skin.sharedMesh:null;
            Vector3 scale=skin!=null?skin.transform.lossyScale:Vector3.one;
            // Measurement is skipped when the same skin, mesh and scale were already measured. The
            // capsule ends and the head pose above still refresh every call.
            if(bowBodyBound&&bowMeasuredSkin==skin&&bowMeasuredMesh==mesh&&SameScale(bowMeasuredScale,scale))return;
            bowBodyBound=true;bowMeasuredSkin=skin;bowMeasuredMesh=mesh;bowMeasuredScale=scale;BodyMeasureCount++;
            for(int side=0;side<2;side++){for(int finger=0;finger<3;finger++)bowFingerTips[side,finger]=animator.GetBoneTransform(BowFingerBones[side,finger]);bowMiddleProximal[side]=animator.GetBoneTransform(side==0?HumanBodyBones.RightMiddleProximal:HumanBodyBones.LeftMiddleProximal);}
            bowReach=Vector3.Distance(upper.position,lower.position)+Vector3.Distance(lower.position,hand.position);
            if(leftUpper!=null&&leftLower!=null&&leftHand!=null)bowReach=Mathf.Min(bowReach,Vector3.Distance(leftUpper.position,leftLower.position)+Vector3.Distance(leftLower.position,leftHand.position));
            // These are fallback sizes taken from arm lengths and shoulder width, used when the
            // mesh can't be read or has no torso or head vertices.
            bowClearance=bowReach*RejectReturnSeconds;bowBodyRadius=Vector3.Distance(upper.position,leftUpper!=null?leftUpper.position:spine.position)*BowHandLengthRatio;bowHeadShape=new Bounds(Vector3.zero,Vector3.one*bowReach*1.3f);
            if(skin==null||mesh==null||!mesh.isReadable)return;
            using(BowMeasureBodyMarker.Auto())
            {
            bones=skin.bones;var weights=skin.sharedMesh.boneWeights;var vertices=BowMeshGeometry.WorldVertices(skin);float radius=0;Bounds HeadShape=default;bool HasHead=false;
            float neckY=BowLocal((neck!=null?neck:headBone).position).y;
            for(int v=0;v<vertices.Length&&v<weights.Length;v++)
            {
                // t is the share of a vertex's skin weight that belongs to hips, spine, chest or
                // upper chest. h is the share that belongs to the head or its children.
                var w=weights[v];float t=Torso(w.boneIndex0)*w.weight0+Torso(w.boneIndex1)*w.weight1+Torso(w.boneIndex2)*w.weight2+Torso(w.boneIndex3)*w.weight3;
                float h=Head(w.boneIndex0)*w.weight0+Head(w.boneIndex1)*w.weight1+Head(w.boneIndex2)*w.weight2+Head(w.boneIndex3)*w.weight3;
                var world=vertices[v];var p=BowLocal(world);
                // The radius is the widest horizontal distance from the capsule axis among torso
                // vertices between the hips and the neck.
                if(t>=.5f&&p.y>=bowBodyBottom.y&&p.y<=neckY)radius=Mathf.Max(radius,new Vector2(p.x-bowBodyTop.x,p.z-bowBodyTop.z).magnitude);
                // Head vertices are boxed in the head bone's local space, which matches
                // bowHeadRotation.
                if(h>=.5f){var local=Quaternion.Inverse(headBone.rotation)*(world-headBone.position);if(!HasHead){HeadShape=new Bounds(local,Vector3.zero);HasHead=true;}else HeadShape.Encapsulate(local);}
            }
            if(radius>0)bowBodyRadius=radius;if(HasHead)bowHeadShape=HeadShape;
            }
        }
        /// <summary>
        /// Returns true when the segment stays outside the body capsule by bowClearance and does
        /// not touch the head box grown by bowClearance. Before the body is bound, it always
        /// returns true.
        /// </summary>
        public bool IsBowNockPathClear(Vector3 from,Vector3 to)
        {
            if(!bowBodyBound)return true;
            var a=BowLocal(from);var b=BowLocal(to);
            if(SegmentDistance(a,b,bowBodyBottom,bowBodyTop)<bowBodyRadius+bowClearance)return false;
            var inverse=Quaternion.Inverse(bowHeadRotation);a=inverse*(a-bowHeadOrigin);b=inverse*(b-bowHeadOrigin);
            var box=new Bounds(bowHeadShape.center,bowHeadShape.size+Vector3.one*(bowClearance*2));
            if(box.Contains(a)||box.Contains(b))return false;
            // When neither endpoint is inside the box, the segment is blocked only if the ray hits
            // the box within the segment's length.
            var direction=b-a;float distance;return direction.sqrMagnitude<1e-10f||!box.IntersectRay(new Ray(a,direction.normalized),out distance)||distance>direction.magnitude;
        }
        /// <summary>
        /// Closest distance between segments p0-p1 and q0-q1. Degenerate segments of squared length
        /// under 1e-10 are treated as points.
        /// </summary>
        static float SegmentDistance(Vector3 p0,Vector3 p1,Vector3 q0,Vector3 q1)
        {
            var u=p1-p0;var v=q1-q0;var w=p0-q0;float a=Vector3.Dot(u,u),b=Vector3.Dot(v,v),c=Vector3.Dot(u,v),d=Vector3.Dot(u,w),e=Vector3.Dot(v,w);
            float s,t;
            if(a<1e-10f){s=0;t=b>1e-10f?Mathf.Clamp01(e/b):0;}
            else if(b<1e-10f){t=0;s=Mathf.Clamp01(-d/a);}
            else
            {
                // Near-parallel segments have a denominator close to zero and start from s = 0. t
                // then follows from s and is clamped at 0 or 1 below, after which s is recomputed.
                float denominator=a*b-c*c;s=denominator>1e-10f?Mathf.Clamp01((c*e-b*d)/denominator):0;t=(c*s+e)/b;
                if(t<0){t=0;s=Mathf.Clamp01(-d/a);}else if(t>1){t=1;s=Mathf.Clamp01((c-d)/a);}
            }
            return (w+u*s-v*t).magnitude;
        }
        void PoseBowShoulder(Transform shoulder,Transform arm,float side){if(shoulder!=null&&arm!=null)Aim(shoulder,arm,new Vector3(side,0,0));}
        /// <summary>
        /// Two-bone solve by the law of cosines. The elbow lies on the bend direction of the pole,
        /// and bones are matched to the solved plane through the stored bases.
        /// </summary>
        void SolveArmAt(Transform shoulder,Transform elbow,Transform wrist,Vector3 target,Vector3 pole,Quaternion upperBasis,Quaternion lowerBasis,float planeSign)
        {
            float upperLength=Vector3.Distance(shoulder.position,elbow.position),lowerLength=Vector3.Distance(elbow.position,wrist.position);
            if(upperLength<.0001f||lowerLength<.0001f)return;
            var axis=target-shoulder.position;
            // The distance is clamped so that a triangle always exists, and the arm never reaches
            // more than 98% of full extension.
            float d=Mathf.Clamp(axis.magnitude,Mathf.Abs(upperLength-lowerLength)+.001f,(upperLength+lowerLength)*.98f);
            var direction=axis.normalized;
            var bend=Vector3.ProjectOnPlane(pole,direction).normalized;
            // x is how far along the shoulder-to-target axis the elbow sits. For lengths 0.3 and
            // 0.25 at d = 0.4, x = (0.09 - 0.0625 + 0.16) / 0.8 ≈ 0.234.
            float x=(upperLength*upperLength-lowerLength*lowerLength+d*d)/(2*d);
            float height=Mathf.Sqrt(Mathf.Max(0,upperLength*upperLength-x*x));
            var wristTarget=shoulder.position+direction*d;
            var elbowTarget=shoulder.position+direction*x+bend*height;
            var normal=Vector3.Cross(elbowTarget-shoulder.position,wristTarget-elbowTarget).normalized*planeSign;
            var upperRotation=Quaternion.LookRotation(normal,elbowTarget-shoulder.position)*upperBasis;
            var lowerRotation=Quaternion.LookRotation(normal,wristTarget-elbowTarget)*lowerBasis;
            shoulder.rotation=Quaternion.Slerp(shoulder.rotation,upperRotation,weight);
            elbow.rotation=Quaternion.Slerp(elbow.rotation,lowerRotation,weight);
        }
        /// <summary>
        /// Records how each arm bone sits relative to its bend-plane frame at bind time. The
        /// plane's sign is matched to the bend implied by the given pole.
        /// </summary>
        void ArmBasis(Transform shoulder,Transform elbow,Transform wrist,Vector3 pole,out Quaternion upperBasis,out Quaternion lowerBasis,out float sign)
        {
            upperBasis=lowerBasis=Quaternion.identity;sign=1;if(shoulder==null||elbow==null||wrist==null)return;
            var upperDirection=elbow.position-shoulder.position;var lowerDirection=wrist.position-elbow.position;
            // A straight arm has no bend plane, so the root's forward axis is tried, then its up
            // axis.
            var normal=Vector3.Cross(upperDirection,lowerDirection);if(normal.sqrMagnitude<1e-8f)normal=Vector3.Cross(upperDirection,transform.forward);if(normal.sqrMagnitude<1e-8f)normal=Vector3.Cross(upperDirection,transform.up);normal.Normalize();
            var authoredBend=transform.TransformDirection(-Vector3.Cross(Vector3.forward,pole));sign=Vector3.Dot(normal,authoredBend)<0?-1f:1f;
            upperBasis=Quaternion.Inverse(Quaternion.LookRotation(normal,upperDirection))*shoulder.rotation;
            lowerBasis=Quaternion.Inverse(Quaternion.LookRotation(normal,lowerDirection))*elbow.rotation;
        }
        void PoseWork()
        {
            upperRest=upper.localRotation;lowerRest=lower.localRotation;handRest=hand.localRotation;posed=true;
            // The swing rises over phase 0 to 0.3, falls quadratically until 0.48, then recovers
            // to 0.25 by the end. At phase 0.39, swing = 1 - 0.5² = 0.75.
            float swing=phase<.3f?Mathf.SmoothStep(0,1,phase/.3f):phase<.48f?1-Mathf.Pow((phase-.3f)/.18f,2):Mathf.SmoothStep(0,1,(phase-.48f)/.52f)*.25f;
            Vector3 target,pole;
            // The shovel ignores swing and scoops once per cycle along a sine.
            if(tool==ToolType.Shovel){float scoop=Mathf.Sin(phase*Mathf.PI*2);target=new Vector3(.25f,-.65f+.3f*scoop,.8f);pole=new Vector3(0,-.25f+.65f*scoop,1);}
            else if(tool==ToolType.Axe){target=new Vector3(.25f+.6f*swing,-.3f+.6f*swing,.8f);pole=new Vector3(-.7f+1.4f*swing,.1f,1);}
            else {target=new Vector3(.25f,-.65f+1.5f*swing,.65f);pole=new Vector3(0,-.6f+1.7f*swing,1);}
            Aim(upper,lower,target);Aim(lower,hand,pole);
        }
        /// <summary>
        /// Rotates the bone so that the direction to its child points along the root-space
        /// direction, blended by weight.
        /// </summary>
        void Aim(Transform bone,Transform tip,Vector3 direction)
        {var delta=Quaternion.FromToRotation(tip.position-bone.position,transform.TransformDirection(direction.normalized))*bone.rotation;bone.rotation=Quaternion.Slerp(bone.rotation,delta,weight);}
        /// <summary>
        /// Looks up bones only when one of the right-arm bones is missing. Rebinding clears
        /// bowBodyBound, so the body is measured again for the new bones.
        /// </summary>
        bool Bind()
        {
            if(upper!=null&&lower!=null&&hand!=null)return true;
            if(animator==null)animator=GetComponentInChildren<Animator>();
            if(animator==null||!animator.isHuman||!animator.isInitialized)return false;
            bowBodyBound=false;
            upper=animator.GetBoneTransform(HumanBodyBones.RightUpperArm);lower=animator.GetBoneTransform(HumanBodyBones.RightLowerArm);hand=animator.GetBoneTransform(HumanBodyBones.RightHand);
            leftUpper=animator.GetBoneTransform(HumanBodyBones.LeftUpperArm);leftLower=animator.GetBoneTransform(HumanBodyBones.LeftLowerArm);leftHand=animator.GetBoneTransform(HumanBodyBones.LeftHand);
            rightShoulder=animator.GetBoneTransform(HumanBodyBones.RightShoulder);leftShoulder=animator.GetBoneTransform(HumanBodyBones.LeftShoulder);spine=animator.GetBoneTransform(HumanBodyBones.Spine);chest=animator.GetBoneTransform(HumanBodyBones.Chest);neck=animator.GetBoneTransform(HumanBodyBones.Neck);
            bodyJoints[0]=spine;bodyJoints[1]=chest;bodyJoints[2]=neck;bodyJoints[3]=leftUpper;bodyJoints[4]=leftLower;bodyJoints[5]=leftHand;bodyJoints[6]=rightShoulder;bodyJoints[7]=leftShoulder;
            // The same poles as SolveArm in PoseAttack are used, so the sign stored here matches
            // the bend requested there.
            ArmBasis(upper,lower,hand,new Vector3(1,-.6f,-.25f),out rightUpperBasis,out rightLowerBasis,out rightPlaneSign);
            ArmBasis(leftUpper,leftLower,leftHand,new Vector3(-1,-.6f,-.25f),out leftUpperBasis,out leftLowerBasis,out leftPlaneSign);
            return upper!=null&&lower!=null&&hand!=null;
        }
        /// <summary>
        /// Puts back the rotations cached by the last pose. Body joints are restored only when the
        /// last pose cached them.
        /// </summary>
        void Restore()
        {
            swordClip?.Restore();
            if(!posed)return;
            if(upper!=null)upper.localRotation=upperRest;
            if(lower!=null)lower.localRotation=lowerRest;
            if(hand!=null)hand.localRotation=handRest;
            if(bodyPosed)for(int i=0;i<bodyJoints.Length;i++)if(bodyJoints[i]!=null)bodyJoints[i].localRotation=bodyRest[i];
            bodyPosed=false;posed=false;
        }
        static readonly HumanBodyBones[,] BowFingerBones={{HumanBodyBones.RightThumbIntermediate,HumanBodyBones.RightIndexIntermediate,HumanBodyBones.RightMiddleIntermediate},{HumanBodyBones.LeftThumbIntermediate,HumanBodyBones.LeftIndexIntermediate,HumanBodyBones.LeftMiddleIntermediate}};
    }
}
