/*
 * Holds the combat sound definitions for each weapon, plus guard and kill sounds. The presenter
 * loads this asset with Resources.Load, and PlaySwing loads it through PresentationResourceCache,
 * both at ResourcePath. Swing and Hit map a weapon number to a definition, sending any unmatched
 * weapon to the hand sound. Sound maps a plan's sound kind to one definition.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using UnityEngine;

namespace CallaDex.Combat
{
    /// <summary>
    /// The code-reachable combat voices: swing, hit, guard, kill.
    /// </summary>
    [CreateAssetMenu(menuName = "CallaDex/Combat Feedback Profile", fileName = "CombatFeedbackProfile")]
    public sealed class CombatFeedbackProfile : ScriptableObject
    {
        /// <summary>
        /// Both loaders use this path, so the asset must have this name under a Resources folder.
        /// </summary>
        public const string ResourcePath = "CombatFeedbackProfile";

        [Header("휘두르기 (수단별 3변형)")]
        [SerializeField] SoundDefinition swordSwing;
        [Header("휘두르기 (수단별 3변형)")]
        [SerializeField] SoundDefinition axeSwing;
        [Header("휘두르기 (수단별 3변형)")]
        [SerializeField] SoundDefinition pickaxeSwing;
        [Header("휘두르기 (수단별 3변형)")]
        [SerializeField] SoundDefinition shovelSwing;
        [Header("휘두르기 (수단별 3변형)")]
        [SerializeField] SoundDefinition handSwing;
        [Header("명중음 (수단별)")]
        [SerializeField] SoundDefinition swordHit;
        [SerializeField] SoundDefinition axeHit;
        [SerializeField] SoundDefinition pickaxeHit;
        [SerializeField] SoundDefinition shovelHit;
        [SerializeField] SoundDefinition handHit;
        [Header("방어·처치")]
        [Tooltip("보호 중 피격. 명중음 대신 낮게 울린다.")]
        [SerializeField] SoundDefinition guard;
        [Tooltip("처치. 일반 명중음과 구별되는 짧은 소리.")]
        [SerializeField] SoundDefinition kill;

        /// <summary>
        /// Any weapon without its own swing, the bow included, plays the hand swing.
        /// </summary>
        public SoundDefinition Swing(int weapon) => weapon switch
        {
            WeaponKind.Sword => swordSwing,
            WeaponKind.Axe => axeSwing,
            WeaponKind.Pickaxe => pickaxeSwing,
            WeaponKind.Shovel => shovelSwing,
            _ => handSwing
        };

        /// <summary>The locally played swing for a confirmed attack. With no profile the swing stays
        /// silent.</summary>
        public static void PlaySwing(int weapon, Transform body)
        {
            // Outside play mode, or when there is no body to play at, the method returns without
            // loading the profile.
            if (!Application.isPlaying || body == null) return;
            var profile = PresentationResourceCache<CombatFeedbackProfile>.Load(ResourcePath);
            if (profile == null) return;
            var audio = AudioManager.Resolve();
            if (audio != null) audio.PlayOneShot(profile.Swing(weapon), body);
        }

        /// <summary>Cuts every combat voice still sounding.</summary>
        public void StopVoices(AudioManager audio)
        {
            if (audio == null) return;
            // The list names every serialized voice, so any new voice field has to be added here
            // before Clear can stop it.
            foreach (var sound in new[] { swordSwing, axeSwing, pickaxeSwing, shovelSwing, handSwing, swordHit, axeHit, pickaxeHit, shovelHit, handHit, guard, kill })
                audio.StopOneShots(sound);
        }

        /// <summary>The one locally played note for a plan sound; Weapon selects the matching hit.</summary>
        public SoundDefinition Sound(CombatFeedbackSound sound, int weapon) => sound switch
        {
            CombatFeedbackSound.Hit => Hit(weapon),
            CombatFeedbackSound.Guard => guard,
            CombatFeedbackSound.Kill => kill,
            _ => null
        };

        /// <summary>
        /// The hit sound for a weapon; a bow hit uses the bow's embed sound.
        /// </summary>
        public SoundDefinition Hit(int weapon) => weapon switch
        {
            WeaponKind.Bow => BowEmbedSound(),
            WeaponKind.Sword => swordHit,
            WeaponKind.Axe => axeHit,
            WeaponKind.Pickaxe => pickaxeHit,
            WeaponKind.Shovel => shovelHit,
            _ => handHit
        };

        /// <summary>
        /// This returns null when the bow assets cannot be loaded, which leaves the hit silent.
        /// </summary>
        static SoundDefinition BowEmbedSound()
        {
            var assets = BowPresentationAssets.Load();
            return assets != null ? assets.embedSound : null;
        }
    }
}
