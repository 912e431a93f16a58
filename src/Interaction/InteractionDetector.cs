/*
 * Each frame, this picks the single object the owning actor can interact with, and raises
 * OnTargetChanged only when the chosen reference changes. Refresh first checks that the actor may
 * act at all, then honours a focus held by a sibling component, then tries an exact ray from the
 * aim transform, then a thin sphere cast, and finally falls back to an overlap sphere around the
 * origin, filtered by view angle. Every candidate goes through EvaluateTarget, which combines the
 * shared range and angle rules, the availability gates and two occlusion rays. Rejected candidates
 * set LastBlockReason and a prompt candidate, so UI can explain why nothing is usable. The passing
 * list is rebuilt by each pick pass and read by Uncover right afterwards.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Interaction
{
    /// <summary>
    /// Raycast/카메라 방향과 Detection Angle을 결합해 현재 상호작용 대상을 선택한다.
    /// 키 입력 자체는 처리하지 않고 대상 변경 이벤트만 발행해 입력/UI와 분리한다.
    /// </summary>
    public class InteractionDetector : MonoBehaviour
    {
        /// <summary>
        /// Applied through Mathf.Min with the range passed to EvaluateTarget; zero makes every
        /// target OutOfRange. It is also the radius of the proximity overlap sphere.
        /// </summary>
        [SerializeField] [Min(0f)] private float detectionRange = 3f;
        /// <summary>
        /// Combined by Mathf.Min with the caller's angle before being handed to
        /// InteractionRules.Evaluate.
        /// </summary>
        [SerializeField] [Range(0f, 360f)] private float detectionAngle = 120f;
        /// <summary>
        /// A full cone width: checks compare against half of it, so 12 allows 6 degrees either side
        /// of the view direction. Zero skips the sphere-cast pass and the proximity fallback.
        /// </summary>
        [SerializeField] [Range(0f, 90f)] private float aimAssistAngle = 12f;
        /// <summary>
        /// Planar distance limit for third-person proximity picks; zero or less disables the
        /// proximity fallback in third person.
        /// </summary>
        [SerializeField] [Min(0f)] private float nearFeetAssistRange = 1.25f;
        /// <summary>
        /// Tested against each collider's original layer, so an object moved to a highlight layer
        /// still matches. The physics query mask is widened with the highlight layers for the same
        /// reason.
        /// </summary>
        [SerializeField] private LayerMask interactableLayers = ~0;

        [Tooltip("가림 검사에는 대상 레이어와 별도로 벽·지형을 포함한다.")]
        [SerializeField] private LayerMask obstacleLayers = ~0;
        /// <summary>
        /// Used for the aim and proximity queries only; the occlusion queries always ignore
        /// triggers.
        /// </summary>
        [SerializeField] private QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.Collide;
        /// <summary>
        /// Only the starting capacity: both buffers double whenever a query fills them.
        /// </summary>
        [SerializeField] [Min(1f)] private int maxColliders = 16;
        /// <summary>
        /// Radius of the second, lenient aim pass; zero skips that pass.
        /// </summary>
        [SerializeField] [Min(0f)] private float aimAssistRadius = 0.1f;

        /// <summary>
        /// When unassigned, the detector's own transform is used as the proximity centre.
        /// </summary>
        [SerializeField] private Transform origin;
        /// <summary>
        /// Fallback aim transform, used when no PlayerLook view transform is available.
        /// </summary>
        [SerializeField] private Transform aimOrigin;
        /// <summary>
        /// Last fallback for AimOrigin; if this is also unset, Refresh aims from Origin.
        /// </summary>
        [SerializeField] private Transform aimPriority;

        private PlayerLook playerLook;
        private Collider[] colliderBuffer;
        private RaycastHit[] hitBuffer;
        /// <summary>
        /// Candidates that passed the most recent pick pass, with their hit or planar distance;
        /// Uncover reads it immediately afterwards.
        /// </summary>
        private readonly List<(IInteractable candidate, float distance)> passing = new();
        private IInteractable currentTarget;
        /// <summary>
        /// Nearest rejected candidate whose reason the UI should show; cleared at the start of
        /// every Refresh.
        /// </summary>
        private IInteractable promptCandidate;
        private float promptDistance;
        private IInteractable recentTarget;
        /// <summary>
        /// Starts at negative infinity, so the age check in RecentTarget fails until a target has
        /// been set.
        /// </summary>
        private double recentTargetAt = double.NegativeInfinity;

        private Transform Origin => origin != null ? origin : transform;
        /// <summary>
        /// Priority is the PlayerLook view transform, then aimOrigin, then aimPriority; the result
        /// can be null.
        /// </summary>
        private Transform AimOrigin => playerLook != null && playerLook.ViewTransform != null
            ? playerLook.ViewTransform
            : aimOrigin != null ? aimOrigin : aimPriority;
        private bool IsThirdPerson => playerLook != null && !playerLook.IsFirstPerson;

        /// <summary>
        /// Unity's overloaded == reports destroyed objects as null, so a destroyed target reads as
        /// null before the next Refresh clears it.
        /// </summary>
        public IInteractable CurrentTarget => currentTarget is UnityEngine.Object unityTarget && unityTarget == null
            ? null
            : currentTarget;
        /// <summary>
        /// The current target takes precedence; otherwise the rejected prompt candidate is exposed,
        /// also filtered for destruction.
        /// </summary>
        public IInteractable PromptTarget => CurrentTarget ?? (promptCandidate is UnityEngine.Object prompt && prompt == null
            ? null
            : promptCandidate);
        public InteractionBlockReason LastBlockReason { get; private set; } = InteractionBlockReason.NoTarget;
        public event Action<IInteractable> OnTargetChanged;

        private void Awake()
        {
            playerLook = GetComponentInParent<PlayerLook>();
            // Both buffers get at least one slot, because the grow loops double the length and a
            // zero length would never grow.
            colliderBuffer = new Collider[Mathf.Max(1, maxColliders)];
            hitBuffer = new RaycastHit[Mathf.Max(1, maxColliders)];
        }

        private void Update() => Refresh();
        /// <summary>
        /// Clears the prompt and the target; SetTarget raises OnTargetChanged(null) only if a
        /// target was set.
        /// </summary>
        private void OnDisable()
        {
            promptCandidate = null;
            SetTarget(null, InteractionBlockReason.NoTarget);
        }

        /// <summary>
        /// The detector's own object and its children are never candidates and never count as
        /// obstacles.
        /// </summary>
        private bool IsSelf(Transform candidate) => candidate == transform || candidate.IsChildOf(transform);
        /// <summary>
        /// The first occlusion ray starts here, at a fixed half unit above the actor.
        /// </summary>
        private Vector3 ActorEye => transform.position + Vector3.up * 0.5f;

        public InteractionBlockReason EvaluateActor()
        {
            // Blocked when the component is inactive, the actor is not controllable, gameplay
            // input is blocked, or a parent PlayerExecutionState reports executed. A missing state
            // component counts as not executed, because ?. yields null and null != true.
            if (!(isActiveAndEnabled && PlayerOwnership.CanControl(this) && !InputManager.GameplayBlocked
                && GetComponentInParent<PlayerExecutionState>()?.IsExecuted != true))
                return InteractionBlockReason.ActorBlocked;
            return InteractionBlockReason.None;
        }

        /// <summary>
        /// Checks run in a fixed order: actor, range guard, shared rules, self, availability, actor
        /// gate, then occlusion from the eye and from the aim. The first failure is returned.
        /// </summary>
        public InteractionBlockReason EvaluateTarget(IInteractable candidate, float range, float angle)
        {
            var actorReason = EvaluateActor();
            if (actorReason != InteractionBlockReason.None) return actorReason;
            // Guards against a zero range before Mathf.Min would pass it to the rules.
            if (detectionRange <= 0f || range <= 0f) return InteractionBlockReason.OutOfRange;
            var reason = InteractionRules.Evaluate(candidate, transform.position,
                playerLook != null ? playerLook.PlanarForward : transform.forward,
                Mathf.Min(detectionRange, range), Mathf.Min(detectionAngle, angle));
            if (reason != InteractionBlockReason.None)
            {
                // 사망 몸체 등 단순 점유 차단처럼 해소되면 곧바로 사용할 수 있는 것은
                // '찾지 못함'이 아니라 거부 이유여야 조준 안내가 막힌 이유를 보인다.
                if (reason == InteractionBlockReason.Unavailable
                    && candidate is Behaviour { isActiveAndEnabled: true }
                    && candidate is IInteractionAvailability gate)
                {
                    // Only an enabled Behaviour that is both Unavailable by rule and
                    // availability-gated may replace the generic reason with its own non-None one.
                    var held = gate.EvaluateAvailability(gameObject);
                    if (held != InteractionBlockReason.None) return held;
                }
                return reason;
            }
            // NoTarget rather than a rejection, so callers treat the actor's own parts as not a
            // candidate at all.
            if (IsSelf(candidate.Transform)) return InteractionBlockReason.NoTarget;
            if (candidate is IInteractionAvailability availability)
            {
                reason = availability.EvaluateAvailability(gameObject);
                if (reason != InteractionBlockReason.None) return reason;
            }
            // 사망자에게는 '이미 사용됨'이 아니라 '지금은 처리 불가'를 돌려준다.
            if (candidate is IInteractionActorGated gated && !gated.CanInteract(gameObject))
                return InteractionBlockReason.Unavailable;

            // Both rays must be clear. With no aim transform, only the eye ray is tested.
            var origin = ActorEye;
            if (BlockedBetween(origin, VisiblePoint(candidate, origin), candidate)) return InteractionBlockReason.Occluded;
            var aim = AimOrigin;
            return aim != null && BlockedBetween(aim.position, VisiblePoint(candidate, aim.position), candidate)
                ? InteractionBlockReason.Occluded : InteractionBlockReason.None;
        }

        /// <summary>
        /// Reports whether a solid obstacle lies between the points, ignoring the actor, the
        /// target's own colliders, climb guards and executed bodies.
        /// </summary>
        private bool BlockedBetween(Vector3 from, Vector3 to, IInteractable target)
        {
            var delta = to - from;
            // Near-zero length: normalising would fail, so coincident points count as unblocked.
            if (delta.sqrMagnitude < 0.000001f) return false;
            foreach (var hit in Physics.RaycastAll(from, delta.normalized, delta.magnitude,
                         HighlightLayerSwap.IncludeHighlightLayers(obstacleLayers), QueryTriggerInteraction.Ignore))
            {
                // The query mask includes the highlight layers, so each hit is re-filtered by its
                // original layer.
                if (hit.collider != null && MatchesLayer(hit.collider, obstacleLayers) && !IsSelf(hit.collider.transform)
                    && !IsPartOfTarget(hit.collider.transform, target) && !Stage.StageRiverBlocker.IsClimbGuard(hit.collider) && !IsFallenBody(hit.collider)) return true;
            }
            var includedObstacles = HighlightLayerSwap.IncludeHighlightLayers(obstacleLayers);
            // RaycastAll does not report a collider that already contains the start point. A tiny
            // overlap sphere combined with ClosestPoint equal to the start detects that case.
            foreach (var nearby in Physics.OverlapSphere(from, 0.005f, includedObstacles, QueryTriggerInteraction.Ignore))
            {
                if (MatchesLayer(nearby, obstacleLayers) && !IsSelf(nearby.transform) && !IsPartOfTarget(nearby.transform, target)
                    && !Stage.StageRiverBlocker.IsClimbGuard(nearby) && !IsFallenBody(nearby)
                    && (nearby.ClosestPoint(from) - from).sqrMagnitude < 0.000001f) return true;
            }
            return false;
        }

        private static bool IsFallenBody(Collider collider) =>
            collider.GetComponentInParent<PlayerExecutionState>() is { IsExecuted: true };

        /// <summary>
        /// A hit belongs to the target if it is the target's transform, under it, or under its
        /// separate interaction body.
        /// </summary>
        private static bool IsPartOfTarget(Transform candidate, IInteractable target) =>
            candidate == target.Transform || candidate.IsChildOf(target.Transform)
            || (target is IInteractionBodyProvider body && body.InteractionBody != null
                && candidate.IsChildOf(body.InteractionBody));

        // 선택된 대상에 붙은 모든 충돌체 중 가장 가까운 면을 사용한다.
        private static Vector3 VisiblePoint(IInteractable target, Vector3 from)
        {
            // The rule point is the result when the target has no enabled, active collider.
            var result = InteractionRules.ResolveInteractionPoint(target, from);
            var bestDistance = float.PositiveInfinity;
            foreach (var collider in target.Transform.GetComponentsInChildren<Collider>())
            {
                if (!collider.enabled || !collider.gameObject.activeInHierarchy) continue;
                // Collider.ClosestPoint only supports box, sphere, capsule and convex mesh
                // colliders, so terrain and concave meshes use their bounds box instead.
                var point = collider is TerrainCollider or MeshCollider { convex: false }
                    ? collider.bounds.ClosestPoint(from) : collider.ClosestPoint(from);
                var distance = (point - from).sqrMagnitude;
                if (distance < bestDistance) { bestDistance = distance; result = point; }
            }
            return result;
        }

        public void Refresh()
        {
            promptCandidate = null;
            promptDistance = float.PositiveInfinity;
            var actorReason = EvaluateActor();
            if (actorReason != InteractionBlockReason.None) { SetTarget(null, actorReason); return; }
            // The first enabled focus holder that reports a focus decides the outcome, whether it
            // passes or not, and the scan stops there.
            foreach (var behaviour in GetComponents<MonoBehaviour>())
            {
                if (behaviour is IInteractionFocusHolder holder && behaviour.isActiveAndEnabled
                    && holder.TryGetHeldFocus(out var focused))
                {
                    // 가까운 차단 대상이 멀리 있는 정상 대상을 가리지 않도록 판정이 성공한
                    // 표적만 고정하고, 실패한 표적은 안내 이유로만 남긴다.
                    var fixedReason = EvaluateTarget(focused, detectionRange, detectionAngle);
                    // NoTarget means the focused object is not a candidate at all, so it is not
                    // offered as a prompt either.
                    promptCandidate = fixedReason == InteractionBlockReason.NoTarget ? null : focused;
                    SetTarget(fixedReason == InteractionBlockReason.None ? focused : null, fixedReason);
                    return;
                }
            }
            // Reset so the single-argument RememberReason can record the first rejection of this
            // frame.
            LastBlockReason = InteractionBlockReason.NoTarget;
            var aim = AimOrigin != null ? AimOrigin : Origin;
            // Widens the ray so it reaches past the actor from a camera behind it. For example, an
            // aim 4 units away with a range of 3 gives 4 + 3 + 1 = 8. EvaluateTarget still
            // enforces the real range from the actor.
            var maxRange = Vector3.Distance(aim.position, transform.position) + detectionRange + 1f;
            // 1) 1차는 정확한 조준. 명확한 대상 판별을 위해 유지한다.
            if (TryPickByAim(aim, maxRange, 0f, out var picked)
                || (aimAssistRadius > 0f && aimAssistAngle > 0f && TryPickByAim(aim, maxRange, aimAssistRadius, out picked)))
            { SetTarget(picked, InteractionBlockReason.None); return; }

            RefreshByProximity(aim);
        }

        /// <summary>
        /// Casts along aim.forward, keeps the nearest passing hit, and records rejections with
        /// their hit distance.
        /// </summary>
        private bool TryPickByAim(Transform aim, float range, float radius, out IInteractable picked)
        {
            picked = null;
            int count;
            while (true)
            {
                count = radius > 0f
                    ? Physics.SphereCastNonAlloc(aim.position, radius, aim.forward, hitBuffer, range,
                        HighlightLayerSwap.IncludeHighlightLayers(interactableLayers), triggerInteraction)
                    : Physics.RaycastNonAlloc(aim.position, aim.forward, hitBuffer, range,
                        HighlightLayerSwap.IncludeHighlightLayers(interactableLayers), triggerInteraction);
                // A full buffer may have dropped hits, so the query repeats with twice the
                // capacity, for example 16 then 32.
                if (count < hitBuffer.Length) break;
                Array.Resize(ref hitBuffer, hitBuffer.Length * 2);
            }
            float best = float.PositiveInfinity;
            passing.Clear();
            for (var i = 0; i < count; i++)
            {
                var collider = hitBuffer[i].collider;
                if (collider == null || !MatchesLayer(collider, interactableLayers) || IsSelf(collider.transform)) continue;
                foreach (var candidate in Candidates(collider))
                {
                    var taggedReason = EvaluateTarget(candidate, detectionRange, detectionAngle);
                    // Extra checks for the sphere pass only, because a radius can catch objects
                    // the exact ray would miss.
                    if (taggedReason == InteractionBlockReason.None && radius > 0f)
                    {
                        // 직접 조준 전용 대상은 관대한 조준 캡슐에서는 잡히지
                        // 않고 1단계의 정밀 광선에서만 받아들인다.
                        if (candidate is IDirectAimOnly) taggedReason = InteractionBlockReason.DirectAimRequired;
                        else if (Vector3.Angle(aim.forward, VisiblePoint(candidate, aim.position) - aim.position) > aimAssistAngle * 0.5f)
                            taggedReason = InteractionBlockReason.NotFacing;
                    }
                    if (taggedReason != InteractionBlockReason.None) { RememberReason(candidate, taggedReason, hitBuffer[i].distance); continue; }
                    passing.Add((candidate, hitBuffer[i].distance));
                    if (hitBuffer[i].distance < best) { best = hitBuffer[i].distance; picked = candidate; }
                }
            }
            // Runs after all hits so that passing is complete.
            picked = Uncover(picked);
            return picked != null;
        }

        // 앞쪽 표면에 가려진 대상은 표면을 덮는 대상을 선택해 멀리서부터 사용하게 한다.
        private IInteractable Uncover(IInteractable picked)
        {
            // Only a cover target is swapped; any other pick is returned as is.
            if (picked is not IInteractionCover cover) return picked;
            IInteractable result = null;
            float best = float.PositiveInfinity;
            foreach (var (candidate, distance) in passing)
            {
                // Other covers are skipped, and so are candidates whose position the cover does
                // not include.
                if (candidate is IInteractionCover || candidate.Transform == null || !cover.Covers(candidate.Transform.position))
                    continue;
                if (distance < best) { result = candidate; best = distance; }
            }
            // If nothing under the cover passed, the cover itself stays selected.
            return result ?? picked;
        }

        /// <summary>
        /// Walks up from the collider to the nearest transform that carries IInteractable
        /// components, yields all of them, and stops at that level.
        /// </summary>
        private static IEnumerable<IInteractable> Candidates(Collider collider)
        {
            for (var parent = collider.transform; parent != null; parent = parent.parent)
            {
                var found = false;
                foreach (var behaviour in parent.GetComponents<MonoBehaviour>())
                    if (behaviour is IInteractable candidate) { found = true; yield return candidate; }
                if (found) yield break;
            }
        }

        private static bool MatchesLayer(Collider collider, LayerMask mask)
            => (mask.value & (1 << HighlightLayerSwap.OriginalLayer(collider.gameObject))) != 0;

        // 보완 조준은 시야 방향의 후보에게만 적용하고, 3인칭에서는 발치 거리 임계도 통과해야 한다.
        private void RefreshByProximity(Transform aim)
        {
            // Third person judges direction on the ground plane from the actor; first person
            // judges it from the aim transform.
            var nonFirst = IsThirdPerson;
            // The fallback is disabled here; the reason left by the aim passes is kept.
            if (aimAssistAngle <= 0f || (nonFirst && nearFeetAssistRange <= 0f)) { SetTarget(null, LastBlockReason); return; }
            int count;
            while (true)
            {
                count = Physics.OverlapSphereNonAlloc(Origin.position, detectionRange, colliderBuffer,
                    HighlightLayerSwap.IncludeHighlightLayers(interactableLayers), triggerInteraction);
                if (count < colliderBuffer.Length) break;
                Array.Resize(ref colliderBuffer, colliderBuffer.Length * 2);
            }
            IInteractable picked = null;
            var best = float.PositiveInfinity;
            passing.Clear();
            for (var i = 0; i < count; i++)
            {
                var collider = colliderBuffer[i];
                if (collider == null || !MatchesLayer(collider, interactableLayers) || IsSelf(collider.transform)) continue;
                foreach (var candidate in Candidates(collider))
                {
                    var reason = EvaluateTarget(candidate, detectionRange, detectionAngle);
                    if (reason == InteractionBlockReason.None && candidate is IDirectAimOnly)
                        reason = InteractionBlockReason.DirectAimRequired;
                    // Distance is planar, measured from the actor to the rule point, and is used
                    // both for ranking and for the near-feet limit.
                    var point = InteractionRules.ResolveInteractionPoint(candidate, transform.position);
                    var distance = InteractionRules.PlanarDistance(transform.position, point);
                    if (reason == InteractionBlockReason.None)
                    {
                        var toTarget = nonFirst ? Vector3.ProjectOnPlane(point - transform.position, Vector3.up)
                            : VisiblePoint(candidate, aim.position) - aim.position;
                        // 수평 보조는 평면 시야를, 1인칭은 시점을 기준으로 접근각을 유지한다.
                        var assistDir = nonFirst && playerLook != null ? playerLook.PlanarForward : aim.forward;
                        if (Vector3.Angle(assistDir, toTarget) > aimAssistAngle * 0.5f)
                            reason = InteractionBlockReason.NotFacing;
                        // 3인칭은 전체 탐지 거리가 아니라 근처 보완의 짧은 범위만 받는다.
                        else if (nonFirst && distance > nearFeetAssistRange)
                            reason = InteractionBlockReason.OutOfRange;
                    }
                    if (reason != InteractionBlockReason.None)
                    {
                        // Only fills LastBlockReason if nothing was recorded yet, so a reason
                        // already tied to a prompt candidate is kept.
                        RememberReason(reason);
                        // A prompt candidate picked by an aim pass takes precedence over proximity
                        // prompts.
                        if (promptCandidate == null && candidate.Transform != null && candidate.Transform.gameObject.activeInHierarchy)
                        {
                            var promptToTarget = nonFirst ? Vector3.ProjectOnPlane(point - transform.position, Vector3.up)
                                : VisiblePoint(candidate, aim.position) - aim.position;
                            // 안내 후보도 같은 시야 방향과 발치 보완 규칙으로 정해,
                            // UI가 이 후보의 거부 사유를 이어받아 안내하게 한다.
                            var promptDir = nonFirst && playerLook != null ? playerLook.PlanarForward : aim.forward;
                            // The same angle and near-feet tests as the pass check, so only
                            // candidates that would otherwise have been eligible get a prompt.
                            if (Vector3.Angle(promptDir, promptToTarget) <= aimAssistAngle * 0.5f && (!nonFirst || distance <= nearFeetAssistRange))
                                RememberReason(candidate, reason, distance);
                        }
                        continue;
                    }
                    passing.Add((candidate, distance));
                    if (distance < best) { best = distance; picked = candidate; }
                }
            }
            picked = Uncover(picked);
            // With no pick, the last recorded rejection becomes the reason.
            SetTarget(picked, picked != null ? InteractionBlockReason.None : LastBlockReason);
        }

        private void RememberReason(InteractionBlockReason reason)
        {
            if (LastBlockReason == InteractionBlockReason.NoTarget) LastBlockReason = reason;
        }

        // 판정에 실패한 후보 중 가장 가까운 대상에만 안내 이유를 귀속한다.
        private void RememberReason(IInteractable candidate, InteractionBlockReason reason, float distance)
        {
            // NoTarget is never shown. A candidate must be strictly closer than the current
            // prompt, so on a tie the earlier one stays.
            if (reason == InteractionBlockReason.NoTarget || distance >= promptDistance) return;
            promptCandidate = candidate;
            promptDistance = distance;
            LastBlockReason = reason;
        }

        /// <summary>
        /// Uses realtime, so a paused or scaled timeScale does not age the target.
        /// </summary>
        public IInteractable RecentTarget(double maxAgeSeconds)
        {
            return recentTarget is UnityEngine.Object unityTarget && unityTarget == null
                || Time.realtimeSinceStartupAsDouble - recentTargetAt > maxAgeSeconds
                ? null
                : recentTarget;
        }

        /// <summary>
        /// Always updates LastBlockReason and the recent-target timestamp; the event fires only
        /// when the reference actually changes.
        /// </summary>
        private void SetTarget(IInteractable next, InteractionBlockReason reason)
        {
            LastBlockReason = reason;
            if (next != null)
            {
                recentTarget = next;
                recentTargetAt = Time.realtimeSinceStartupAsDouble;
            }
            if (ReferenceEquals(next, currentTarget)) return;
            currentTarget = next;
            OnTargetChanged?.Invoke(next);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.cyan;
            // Shows the proximity sphere radius only, not the aim ray length.
            Gizmos.DrawWireSphere(Origin.position, detectionRange);
        }
    }
}
