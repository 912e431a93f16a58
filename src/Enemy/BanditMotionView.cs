/*
 * Draws a bandit's pose from its latest server snapshot. Observe feeds each row to a
 * BanditMotionState and swaps between carried goods and a bomb prop. LateUpdate calls Present with
 * the server clock, which drives a manually updated PlayableGraph over the model's controller and
 * then bends bones by hand for the attack, theft, carry and bomb poses. Each hand-set bone is
 * recorded first and written back by RestoreFrame at the start of Update, Present and Observe, so
 * overrides do not stack across frames. Bind must run before the rest, and after Retire the view
 * plays a timed fall-and-shrink and ignores later snapshots.
 */
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace CallaDex.Enemy
{
    // 몬스터의 최신 스냅샷을 받아 이동·공격·도둑질·폭탄 포즈를 그린다.
    [DefaultExecutionOrder(1150)]
    [DisallowMultipleComponent]
    public sealed class BanditMotionView : MonoBehaviour
    {
        Animator animator;
        BanditPresentationAssets assets;
        readonly BanditMotionState state = new BanditMotionState();
        readonly BanditCarryVisual carry = new BanditCarryVisual();
        /// <summary>
        /// Local pose of each bone as it was before this frame's first hand override. Save adds a
        /// bone only once, so a bone aimed twice in one frame still restores to its animated pose.
        /// </summary>
        readonly Dictionary<Transform, Pose> saved = new Dictionary<Transform, Pose>();
        /// <summary>
        /// The model transform and the local position, rotation and scale captured at Bind. The
        /// retirement animation offsets from these stored values rather than the current ones, so
        /// it does not compound each frame.
        /// </summary>
        Transform visual;
        Vector3 visualPosition;
        Vector3 visualScale;
        Quaternion visualRotation;
        PlayableGraph graph;
        AnimatorControllerPlayable locomotion;
        Player.PlayerToolWorkAnimation attackMotion;
        /// <summary>
        /// Bomb prop attached to the model's bomb socket, or null when no bomb is shown.
        /// </summary>
        GameObject carriedBomb;
        bool hasSpeed;
        bool originalEnabled;
        bool retiring;
        bool defeated;
        AnimatorCullingMode originalCulling;
        double retiredAt;
        /// <summary>
        /// NaN means no speed has been pushed through SetMovementSpeed, and Present then falls back
        /// to the speed the motion state derives.
        /// </summary>
        float movementSpeed = float.NaN;
        /// <summary>
        /// Speed actually written to the controller, eased toward the target in Present so the gait
        /// does not jump.
        /// </summary>
        float shownSpeed;

        public BanditMotionState State => state;
        public int CarriedCount => carry.Count;
        public bool ShowsBomb => carriedBomb != null && carriedBomb.activeSelf;
        public bool Retired => retiring;
        public float MovementSpeed => movementSpeed;
        /// <summary>
        /// Becomes true once the retirement animation has run its full length in unscaled time:
        /// 0.45 s after a kill and 0.2 s otherwise, the same durations PresentRetirement normalizes
        /// by.
        /// </summary>
        public bool RetirementFinished =>
            retiring && SimulationTime.unscaledTimeAsDouble - retiredAt >= (defeated ? 0.45 : 0.2);

        /// <summary>
        /// Uses the stage replication clock first, then the advance link authority, and falls back
        /// to local simulation time only when neither exists.
        /// </summary>
        public static double ServerNow =>
            StageReplication.Current?.ServerNow ?? AdvanceLink.Current.Authority?.Now ?? SimulationTime.timeAsDouble;

        /// <summary>
        /// Attaches the model and resets speed tracking. With a null model it stops after the
        /// reset, leaving no attack player and no captured visual. The tool-work animation is
        /// reused or added, but it stays disabled and is switched to external attacks, so only
        /// Present drives it.
        /// </summary>
        public void Bind(Animator model, BanditPresentationAssets profile)
        {
            shownSpeed = 0f;
            movementSpeed = float.NaN;
            animator = model;
            assets = profile;
            if (animator == null) return;
            attackMotion = GetComponent<Player.PlayerToolWorkAnimation>()
                ?? gameObject.AddComponent<Player.PlayerToolWorkAnimation>();
            attackMotion.enabled = false;
            attackMotion.UseExternalAttacks();
            // The enabled state and culling mode are stored here so OnDisable can put them back
            // after they are changed below.
            originalEnabled = animator.enabled;
            originalCulling = animator.cullingMode;
            // Root motion is off so clips never move the model, and AlwaysAnimate keeps the
            // animator updating when it is not visible.
            animator.applyRootMotion = false;
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            visual = animator.transform;
            visualPosition = visual.localPosition;
            visualRotation = visual.localRotation;
            visualScale = visual.localScale;
        }

        // 서버 스냅샷을 받아 운반물과 폭탄 표시를 갱신한다.
        public bool Observe(BanditState row, double now)
        {
            // A row after Retire, or a row the state rejects, changes nothing and returns false.
            // Otherwise the previous overrides are undone before the props change.
            if (retiring || !state.Observe(row, now)) return false;
            RestoreFrame();
            if (state.CarriesBomb)
            {
                // A bomb replaces any stolen goods. The bomb prop is created once and kept until
                // ClearBomb, and it stays absent if the model has no socket.
                carry.Clear();
                if (carriedBomb == null)
                {
                    Transform bombSocket = BanditBombVisual.Socket(animator);
                    if (bombSocket is not null) carriedBomb = BanditBombVisual.Create(bombSocket, 0.48f);
                }
            }
            else
            {
                // Without a bomb, the goods shown follow the snapshot's stolen list while the
                // bandit is alive and are removed once it is not.
                ClearBomb();
                if (BanditMotionState.Alive(state.Snapshot))
                    carry.Present(animator, assets, state.Snapshot.Stolen);
                else
                    carry.Clear();
            }
            return true;
        }

        void Update()
        {
            // Undoes last frame's hand overrides early in the frame, and only while simulation
            // time advances; LateUpdate applies them again.
            if (SimulationTime.Advancing) RestoreFrame();
        }

        void LateUpdate()
        {
            // Posing runs late in the frame at the server clock. While simulation time is paused
            // neither restore nor present runs, so the last pose is held.
            if (SimulationTime.Advancing) Present(ServerNow, SimulationTime.deltaTime);
        }

        // 네트워크 위치와 별개로 이동 애니메이션을 틱당 같은 걸음으로 고른다.
        public void SetMovementSpeed(float speed)
        {
            // Infinite or NaN input becomes 0 instead of returning to the derived speed. For
            // example, with a limit of 4 a speed of 7 is stored as 4.
            movementSpeed = float.IsFinite(speed) ? Mathf.Clamp(speed, 0f, state.MoveSpeedLimit) : 0f;
        }

        public void Present(double now, float deltaTime = 0f)
        {
            // Restoring first means that graph evaluation and the overrides below start from clean
            // bones.
            RestoreFrame();
            // 퇴장 연출에는 Animator 갱신이 필요 없다.
            if (retiring)
            {
                PresentRetirement();
                return;
            }
            // Nothing is drawn for a dead snapshot, a missing animator or a non-finite clock.
            if (!double.IsFinite(now) || !BanditMotionState.Alive(state.Snapshot) || animator == null) return;
            // The graph is built lazily and retried on each call until the animator is
            // initialized, humanoid and has a controller.
            if (!graph.IsValid()) BuildGraph();
            if (!graph.IsValid()) return;
            float delta = float.IsFinite(deltaTime) ? Mathf.Max(0f, deltaTime) : 0f;
            float targetSpeed = float.IsNaN(movementSpeed) ? state.MoveSpeed(now) : movementSpeed;
            // Speed eases at 60 units per second. At a deltaTime of 1/60 it moves 1 per frame, so
            // going from 0 to 3 takes three frames. The value is set only when the controller has
            // a float Speed parameter.
            shownSpeed = Mathf.MoveTowards(shownSpeed, targetSpeed, delta * 60f);
            if (hasSpeed) locomotion.SetFloat("Speed", shownSpeed);
            // Because the graph is in manual time mode, the controller advances only by this
            // delta, and a frame with delta 0 re-evaluates without moving.
            graph.Evaluate(delta);

            bool attacking = state.Attack(now, out float progress, out bool hit);
            // The swing sound plays once for each swing the state hands out. It is independent of
            // whether an attack pose is shown this frame.
            if (state.TryConsumeSwing(now))
                CombatFeedbackProfile.PlaySwing(WeaponKind.Sword, transform);
            if (attacking)
            {
                // The attack pose is pushed into the tool-work animation at the state's progress,
                // and the theft lean below is skipped while attacking.
                attackMotion.PlayAttack(Resource.ToolType.Sword, progress, hit);
                attackMotion.Advance(Resource.ToolType.None, 0f, 1f);
            }
            if (state.IsStealing && !attacking) PoseTheft(state.TheftProgress(now));
            if (state.HasGoods) PoseCarry();
            // A bomb carrier takes the left-arm carry pose and also raises the right arm, using
            // the carry directions mirrored on x.
            if (state.CarriesBomb)
            {
                PoseCarry();
                Aim(HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm, new Vector3(0.35f, -0.75f, 0.4f), 1f);
                Aim(HumanBodyBones.RightLowerArm, HumanBodyBones.RightHand, new Vector3(-0.1f, 0.3f, 0.9f), 1f);
            }
        }

        void BuildGraph()
        {
            // Returns without a graph when the model is not ready, and Present tries again next
            // frame. hasSpeed is read from the live animator, so a controller without a float
            // Speed parameter is still animated but its speed is never set.
            if (!animator.isInitialized || !animator.isHuman || animator.runtimeAnimatorController == null) return;
            hasSpeed = System.Array.Exists(animator.parameters,
                p => p.name == "Speed" && p.type == AnimatorControllerParameterType.Float);
            graph = PlayableGraph.Create("Bandit motion");
            // Manual update mode keeps the graph from advancing on its own; Present advances it
            // through graph.Evaluate.
            graph.SetTimeUpdateMode(DirectorUpdateMode.Manual);
            locomotion = AnimatorControllerPlayable.Create(graph, animator.runtimeAnimatorController);
            var output = AnimationPlayableOutput.Create(graph, "Bandit pose", animator);
            output.SetSourcePlayable(locomotion);
            graph.Play();
        }

        void PoseTheft(float progress)
        {
            // Lean rises smoothly over the first 70 percent of the theft and then falls linearly
            // to 0.55. Progress 0.35 gives SmoothStep at 0.5, which is 0.5, and progress 0.85
            // gives a lerp at 0.5 from 1 to 0.55, which is 0.775.
            float lean = progress < 0.7f ? Mathf.SmoothStep(0f, 1f, progress / 0.7f)
                : Mathf.Lerp(1f, 0.55f, (progress - 0.7f) / 0.3f);
            Transform root = Bone(HumanBodyBones.Hips);
            Transform spine = Bone(HumanBodyBones.Spine);
            Save(root);
            Save(spine);
            // The hips sink by up to 0.12 units and the spine pitches by up to 25 degrees about
            // the bandit's right axis. Both are saved first as local values, so Restore undoes
            // these world-space changes.
            if (root != null) root.position -= Vector3.up * (0.12f * lean);
            if (spine != null) spine.rotation = Quaternion.AngleAxis(25f * lean, transform.right) * spine.rotation;
            // The left arm reaches with the full lean, while the right upper arm follows at 60
            // percent of it.
            Aim(HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm, new Vector3(-0.3f, -0.55f, 0.75f), lean);
            Aim(HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand, new Vector3(0.1f, -0.45f, 0.9f), lean);
            Aim(HumanBodyBones.RightUpperArm, HumanBodyBones.RightLowerArm, new Vector3(0.3f, -0.5f, 0.75f), lean * 0.6f);
        }

        void PoseCarry()
        {
            // Holds the left arm at full weight for carrying goods or a bomb.
            Aim(HumanBodyBones.LeftUpperArm, HumanBodyBones.LeftLowerArm, new Vector3(-0.35f, -0.75f, 0.4f), 1f);
            Aim(HumanBodyBones.LeftLowerArm, HumanBodyBones.LeftHand, new Vector3(0.1f, 0.3f, 0.9f), 1f);
        }

        Transform Bone(HumanBodyBones bone)
        {
            // Returns null for a non-humanoid or uninitialized animator, and every caller skips
            // null bones.
            return animator.isHuman && animator.isInitialized ? animator.GetBoneTransform(bone) : null;
        }

        void Save(Transform bone)
        {
            // The first save in a frame wins, which keeps the pre-override pose. Null bones are
            // ignored.
            if (bone != null && !saved.ContainsKey(bone)) saved.Add(bone, new Pose(bone.localPosition, bone.localRotation));
        }

        void Aim(HumanBodyBones from, HumanBodyBones to, Vector3 direction, float weight)
        {
            // Rotates bone a so the segment from a to b points along direction, which is given in
            // the bandit's local space. A weight of 0 keeps the current rotation and 1 applies the
            // full turn. Only a is saved because only a is written.
            Transform a = Bone(from), b = Bone(to);
            if (a == null || b == null) return;
            Save(a);
            var target = Quaternion.FromToRotation(
                b.position - a.position, transform.TransformDirection(direction.normalized)) * a.rotation;
            a.rotation = Quaternion.Slerp(a.rotation, target, weight);
        }

        void Restore()
        {
            // Writes the saved local poses back and empties the record, skipping bones that have
            // been destroyed.
            foreach (KeyValuePair<Transform, Pose> entry in saved)
            {
                if (entry.Key == null) continue;
                entry.Key.localPosition = entry.Value.position;
                entry.Key.localRotation = entry.Value.rotation;
            }
            saved.Clear();
        }

        // 저장한 관절 자세와 공격 재생기를 되돌려 포즈가 다음 프레임으로 새지 않게 한다.
        void RestoreFrame()
        {
            Restore();
            // attackMotion is null when Bind received no animator, so the call is guarded.
            attackMotion?.StopAttack();
        }

        // 퇴장 중인 몬스터는 이후 스냅샷을 무시한다.
        public void Retire(bool killed)
        {
            // Only the first call counts, so the kill flag and start time stay fixed. The snapshot
            // state, props and graph are dropped and the Animator is disabled, which leaves the
            // visual transform to PresentRetirement.
            if (retiring) return;
            retiring = true;
            defeated = killed;
            retiredAt = SimulationTime.unscaledTimeAsDouble;
            movementSpeed = shownSpeed = 0f;
            RestoreFrame();
            carry.Clear();
            ClearBomb();
            state.Clear();
            if (graph.IsValid()) graph.Destroy();
            if (animator != null) animator.enabled = false;
        }

        void PresentRetirement()
        {
            if (visual == null) return;
            // t runs from 0 to 1 over the retirement duration. For example, 0.3 s after a kill
            // gives t = 0.667 and fall ≈ 0.74.
            float t = Mathf.Clamp01((float)((SimulationTime.unscaledTimeAsDouble - retiredAt) / (defeated ? 0.45 : 0.2)));
            float fall = Mathf.SmoothStep(0f, 1f, t);
            visual.localRotation = visualRotation * Quaternion.Euler(0f, 0f, defeated ? fall * 85f : 0f);
            visual.localPosition = visualPosition + Vector3.down * (defeated ? 0.12f * fall : 0f);
            // A defeat sinks and rolls 85 degrees first and shrinks only in the last 45 percent of
            // the time, while a plain retirement just shrinks along the fall curve. At t = 0.667
            // after a kill, vanish ≈ 0.26, so the scale is about 0.74 of the original.
            float vanish = defeated ? Mathf.Clamp01((t - 0.55f) / 0.45f) : fall;
            visual.localScale = visualScale * (1f - vanish);
        }

        void OnDisable()
        {
            // Removes the overrides, props and graph, then hands the animator back with the
            // enabled state and culling mode captured in Bind.
            RestoreFrame();
            carry.Clear();
            ClearBomb();
            if (graph.IsValid()) graph.Destroy();
            if (animator != null)
            {
                animator.enabled = originalEnabled;
                animator.cullingMode = originalCulling;
            }
        }

        void ClearBomb()
        {
            // The field is nulled so the next bomb snapshot creates a fresh prop.
            BanditBombVisual.Delete(carriedBomb);
            carriedBomb = null;
        }
    }
}
