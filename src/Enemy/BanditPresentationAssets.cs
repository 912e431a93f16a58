/*
 * Picks the model prefab for an enemy role. A role-specific prefab is used when it is set, differs
 * from the shared one and passes validation; otherwise the shared legacy prefab is used if it
 * passes, and otherwise the result is null. Validation checks for an active root, an enabled
 * Animator with a valid humanoid Avatar, and a controller with a float Speed parameter. Aggressors
 * and thieves also need an active CarrySocket. Each failure is logged once per role, model and
 * reason.
 */
using System.Collections.Generic;
using CallaDex.Items;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

namespace CallaDex.Enemy
{
    // 역할별 모델은 Animator+Humanoid 검증을 통과할 때만 선택된다.
    // 역할별 모델이 없으면 기존 청설모 모델로 시연한다.
    public sealed class BanditPresentationAssets : ScriptableObject
    {
        [Tooltip("기존 청설모 도적. 역할별 모델이 아직 없으면 이 모델을 사용한다.")]
        public GameObject prefab;
        public Items.ItemCatalog itemCatalog;
        [Header("역할별 모델 (비워 두면 기존 청설모 도적 사용)")]
        public GameObject aggressorPrefab;
        public GameObject thiefPrefab;
        public GameObject bomberPrefab;
        /// <summary>
        /// Records the (role, model, reason) failures already logged, so repeated PrefabFor calls
        /// on this asset warn only once per combination.
        /// </summary>
        readonly HashSet<(EnemyRole role, GameObject model, string reason)> reported =
            new HashSet<(EnemyRole role, GameObject model, string reason)>();

        public bool HasAnyPrefab =>
            prefab != null || aggressorPrefab != null || thiefPrefab != null || bomberPrefab != null;

        public GameObject PrefabFor(EnemyRole role)
        {
            GameObject specific = role switch
            {
                EnemyRole.Aggressor => aggressorPrefab,
                EnemyRole.Thief => thiefPrefab,
                EnemyRole.Bomber => bomberPrefab,
                _ => null
            };
            // A role prefab that is the same object as the shared one skips straight to the shared
            // check instead of being validated twice.
            if (specific != null && specific != prefab)
            {
                if (ValidatePrefab(specific, role, out string specificReason)) return specific;
                if (reported.Add((role, specific, specificReason)))
                    Debug.LogWarning(
                        $"BanditPresentationAssets: {role} 모델 '{specific.name}'을 사용할 수 없습니다 " +
                        $"({specificReason}). 기존 청설모 모델을 사용합니다.", this);
            }

            // The shared prefab is checked as Legacy, which skips the CarrySocket requirement. If
            // it also fails, an error is logged once and the caller gets null.
            if (ValidatePrefab(prefab, EnemyRole.Legacy, out string reason)) return prefab;
            if (reported.Add((EnemyRole.Legacy, prefab, reason)))
                Debug.LogError("BanditPresentationAssets: 공통 대체 모델을 사용할 수 없습니다 (" +
                    reason + "). 도적 모델 참조를 확인하세요.", this);
            return null;
        }

        // 시연 전에 공격·도둑질·폭탄 포즈에 필요한 Animator/Humanoid/CarrySocket을 확인한다.
        static bool ValidatePrefab(GameObject model, EnemyRole role, out string reason)
        {
            reason = null;
            if (model == null)
            {
                reason = "프리팹 참조 없음";
                return false;
            }
            if (!model.activeSelf)
            {
                reason = "모델 루트 비활성";
                return false;
            }
            // BanditMotionView는 몸체 Animator 하나로 공격·도둑질·운반 포즈를 그린다.
            Animator animator = model.GetComponentInChildren<Animator>();
            if (animator == null || !animator.enabled)
            {
                reason = "활성 Animator 없음";
                return false;
            }
            Avatar avatar = animator.avatar;
            if (avatar == null || !avatar.isValid || !avatar.isHuman)
            {
                reason = "유효한 Humanoid Avatar 없음";
                return false;
            }
            if (animator.runtimeAnimatorController == null)
            {
                reason = "애니메이션 컨트롤러 없음";
                return false;
            }
            if (!HasSpeedParameter(animator.runtimeAnimatorController))
            {
                reason = "애니메이션 컨트롤러의 float Speed 파라미터 없음";
                return false;
            }

            // Legacy and bomber models need no CarrySocket. For aggressors and thieves the socket
            // is searched under the Animator, including inactive children.
            if (role != EnemyRole.Aggressor && role != EnemyRole.Thief) return true;
            foreach (Transform child in animator.GetComponentsInChildren<Transform>(true))
            {
                // The first transform named CarrySocket decides the result, and later ones are not
                // tried.
                if (child.name != "CarrySocket") continue;
                // CarrySocket 자체와 상위 경로가 모두 활성이어야 부착에 쓸 수 있다.
                for (Transform current = child; current != null; current = current.parent)
                {
                    if (!current.gameObject.activeSelf) { reason = "CarrySocket 또는 상위 몸체 비활성"; return false; }
                    // The walk checks each level up to and including the model root, then stops,
                    // so the model's own parents are not examined.
                    if (current == model.transform) break;
                }
                return true;
            }
            reason = "Animator 아래 CarrySocket 없음";
            return false;
        }

        // 평가하지 않고 컨트롤러에서 만든 그래프는 바로 폐기한다.
        static bool HasSpeedParameter(RuntimeAnimatorController controller)
        {
            // Parameters are read through a temporary controller playable. The finally block
            // destroys the graph on every exit, including the early returns.
            PlayableGraph graph = PlayableGraph.Create("Bandit asset validation");
            try
            {
                AnimatorControllerPlayable playable = AnimatorControllerPlayable.Create(graph, controller);
                if (!playable.IsValid()) return false;
                for (int i = 0; i < playable.GetParameterCount(); i++)
                {
                    AnimatorControllerParameter parameter = playable.GetParameter(i);
                    if (parameter.name == "Speed" &&
                        parameter.type == AnimatorControllerParameterType.Float) return true;
                }
                return false;
            }
            finally
            {
                if (graph.IsValid()) graph.Destroy();
            }
        }
    }
}
