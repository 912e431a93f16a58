/*
 * Adds sound to a stage scene by cloning named children of one Resources prefab under the objects
 * they serve. Ensure finds the king and road managers when they are not passed in. It then spawns
 * a piece only when the stage's scene lacks the matching sound component, so calling it again adds
 * nothing new. Every search covers just that scene, inactive objects included. The ambience piece
 * is detached to the scene root after it is cloned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Core.Audio;

namespace CallaDex.Stage
{
    /// <summary>
    /// 스테이지 씬에 소리를 채우는 공통 도구 묶음.
    /// 프리팹에 모아 둔 소리 부품을 씬의 장치 아래에 복제해 붙인다.
    /// </summary>
    public static class StageSoundRig
    {
        /// <summary>부품을 모아 둔 프리팹.</summary>
        public const string ResourcePath = "Audio/StageSounds";

        /// <summary>
        /// Each name must match a direct child of the prefab, because Spawn looks pieces up with
        /// Transform.Find. A missing child is skipped without a warning.
        /// </summary>
        public const string KingMoodPiece = "KingMoodSound";
        public const string RoadPiece = "RoadSound";
        public const string AmbiencePiece = "Ambience";
        public const string CarriagePiece = "CarriageSound";
        public const string CartPiece = "CartSound";

        /// <summary>이 묶음이 맡는 부품 전부.</summary>
        public static IReadOnlyList<string> Pieces { get; } = new[]
        {
            KingMoodPiece, RoadPiece, AmbiencePiece, CarriagePiece, CartPiece,
        };

        /// <summary>
        /// <see cref="KingManager"/>와 <see cref="RoadManager"/>는 인자로 넘기지 않아도 씬에 있으면 스스로 찾는다.
        /// 씬에 같은 소리 부품이 이미 있으면 그 부품은 스폰하지 않는다 — 부품을 두 번 내면 소리가 이중으로 난다.
        /// 환경음은 스테이지 아래에 만든 뒤 부모에서 떼어 낸다.
        /// </summary>
        public static void Ensure(Component stage, KingManager king, RoadManager road)
        {
            if (stage == null)
            {
                return;
            }

            var rig = Resources.Load<GameObject>(ResourcePath);
            if (rig == null)
            {
                Debug.LogWarning($"{nameof(StageSoundRig)}: Resources/{ResourcePath} 프리팹이 없어 스테이지 소리를 채우지 못했다.", stage);
                return;
            }

            Scene scene = stage.gameObject.scene;
            if (king == null)
            {
                king = FirstInScene<KingManager>(scene);
            }

            if (road == null)
            {
                road = FirstInScene<RoadManager>(scene);
            }

            // The check covers the whole scene, so one existing KingMoodSoundPlayer anywhere stops
            // the spawn.
            if (king != null && FirstInScene<KingMoodSoundPlayer>(scene) == null)
            {
                Spawn(rig, KingMoodPiece, king.transform);
            }

            if (road != null && FirstInScene<RoadSoundPlayer>(scene) == null)
            {
                Spawn(rig, RoadPiece, road.transform);
            }

            // Only the first carriage mover found gets a carriage sound.
            KingCarriageMover mover = FirstInScene<KingCarriageMover>(scene);
            if (mover != null && FirstInScene<CarriageSoundPlayer>(scene) == null)
            {
                Spawn(rig, CarriagePiece, mover.transform);
            }

            // Checked per cart rather than per scene. With three carts where one already has a
            // CartSoundPlayer, two copies are spawned.
            foreach (TrainCart cart in InScene<TrainCart>(scene))
            {
                if (cart.GetComponentInChildren<CartSoundPlayer>(true) == null)
                {
                    Spawn(rig, CartPiece, cart.transform);
                }
            }

            if (!HasAmbience(rig, scene))
            {
                GameObject rope = Spawn(rig, AmbiencePiece, stage.transform);
                if (rope != null)
                {
                    // With worldPositionStays false, the clone keeps its local pose values as
                    // world values once it sits at the root.
                    rope.transform.SetParent(null, false);
                }
            }
        }

        /// <summary>환경음은 한 씬에 하나다 — 같은 소리를 내는 루프가 이미 있으면 새로 깔지 않는다.</summary>
        private static bool HasAmbience(GameObject rig, Scene scene)
        {
            Transform piece = rig.transform.Find(AmbiencePiece);
            LoopingSoundEmitter emitter = piece != null ? piece.GetComponent<LoopingSoundEmitter>() : null;
            if (emitter == null)
            {
                // Reporting true here means ambience is never spawned when the prefab's piece has
                // no emitter.
                return true; // 프리팹에 비교할 기준이 없다.
            }

            foreach (LoopingSoundEmitter existing in InScene<LoopingSoundEmitter>(scene))
            {
                // Any looping emitter whose Sound matches the prefab's counts as existing
                // ambience, whatever object it sits on.
                if (existing.Sound == emitter.Sound)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clones the piece with its prefab-local pose relative to the parent. Returns null when
        /// the piece is absent.
        /// </summary>
        private static GameObject Spawn(GameObject rig, string piece, Transform parent)
        {
            Transform source = rig.transform.Find(piece);
            if (source == null)
            {
                return null;
            }

            // 복제본의 이름을 원본 그대로 둔다.
            GameObject copy = Object.Instantiate(source.gameObject, parent, false);
            copy.name = source.name;
            return copy;
        }

        private static T FirstInScene<T>(Scene scene) where T : Component
        {
            foreach (T found in InScene<T>(scene))
            {
                return found;
            }

            return null;
        }

        /// <summary>
        /// Lazy and empty for an invalid scene. FirstInScene stops at the first hit, in root-object
        /// order.
        /// </summary>
        private static IEnumerable<T> InScene<T>(Scene scene) where T : Component
        {
            if (!scene.IsValid())
            {
                yield break;
            }

            foreach (GameObject root in scene.GetRootGameObjects())
            {
                foreach (T found in root.GetComponentsInChildren<T>(true))
                {
                    yield return found;
                }
            }
        }
    }
}
