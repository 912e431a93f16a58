/*
 * Subscribes to a TrainCart's stored and produced events while enabled. Each event plays the
 * matching SoundDefinition as a one-shot through an AudioManager at this transform; an unset
 * definition stays silent.
 */
using CallaDex.Core;
using CallaDex.Core.Audio;
using UnityEngine;

namespace CallaDex.Cart
{
    // Plays a cart's own sounds — resource loaded in, product pushed out — at its own position.
    [DisallowMultipleComponent]
    public sealed class CartSoundPlayer : MonoBehaviour
    {
        [Tooltip("자원이 수레에 들어갈 때.")]
        [SerializeField] private SoundDefinition resourceStored;
        [Tooltip("완성품이 나올 때. 이 소리가 생산 리듬을 만든다.")]
        [SerializeField] private SoundDefinition produced;
        [Tooltip("비우면 이 오브젝트나 부모에서 찾는다.")]
        [SerializeField] private TrainCart cart;
        [Tooltip("비우면 GameManager.Instance.Audio 를 쓴다.")]
        [SerializeField] private AudioManager audioManager;

        private AudioManager boundAudio;

        private void Awake()
        {
            // The cart is looked up in Awake because Awake runs before OnEnable subscribes.
            // GetComponentInParent also checks this object, and if no cart is found the component
            // never subscribes.
            if (cart == null)
                cart = GetComponentInParent<TrainCart>();
        }

        private void OnEnable()
        {
            if (cart == null) return;
            cart.OnResourceStored += HandleStored;
            cart.OnProduced += HandleProduced;
        }

        private void OnDisable()
        {
            // Mirrors OnEnable, so a disabled or destroyed player is no longer called by the cart.
            if (cart == null) return;
            cart.OnResourceStored -= HandleStored;
            cart.OnProduced -= HandleProduced;
        }

        private void HandleStored(TrainCart source, ResourceType resource, int amount) { Play(resourceStored); }
        private void HandleProduced(TrainCart source, int amount) { Play(produced); }

        private void Play(SoundDefinition sound)
        {
            if (sound == null) return;
            // Passes the inspector manager when set, otherwise the one stored from the last call.
            // Whatever Resolve returns is kept in boundAudio, and a null result skips the sound.
            boundAudio = AudioManager.Resolve(audioManager != null ? audioManager : boundAudio);
            if (boundAudio == null) return;
            boundAudio.PlayOneShot(sound, transform);
        }
    }
}
