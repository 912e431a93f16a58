/*
 * Wires a click sound, and optionally a hover sound, onto every Button under a scan root,
 * including inactive ones. It rescans on an unscaled timer so that buttons created later also get
 * wired. Playback goes through an AudioManager that is found when a sound plays. Confirm, cancel
 * and tick only sound when other code calls their methods. A UiHoverSound component placed on each
 * button forwards pointer-enter events back to the binder.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using CallaDex.Core;
using CallaDex.Core.Audio;

namespace CallaDex.UI
{
    [DisallowMultipleComponent]
    public sealed class UiSoundBinder : MonoBehaviour
    {
        [Header("소리")]
        [SerializeField] private SoundDefinition click;
        [SerializeField] private SoundDefinition hover;
        [Tooltip("확정·취소는 코드에서 직접 부른다. 버튼 자동 배선과 겹치지 않는다.")]
        [SerializeField] private SoundDefinition confirm;
        [SerializeField] private SoundDefinition cancel;
        [Tooltip("카운트다운이 1초 줄 때마다.")]
        [SerializeField] private SoundDefinition tick;

        [Header("배선")]
        [SerializeField, Tooltip("비우면 이 오브젝트 아래를 훑는다. 꺼져 있는 것도 포함한다.")]
        private Transform scanRoot;
        [SerializeField, Tooltip("비우면 GameManager.Instance.Audio 를 쓴다.")]
        private AudioManager audioManager;
        [SerializeField, Tooltip("마우스를 올렸을 때도 소리를 낼지. 버튼이 촘촘하면 시끄러울 수 있다.")]
        private bool bindHover = true;
        [SerializeField, Tooltip("버튼이 늘었는지 다시 훑는 간격(초). 0 이면 다시 훑지 않는다."), Min(0f)]
        private float rescanInterval = 0.5f;

        public int BoundButtonCount { get; private set; }
        private AudioManager boundAudio;
        private float nextScanAt;

        private void OnEnable()
        {
            Bind();
            // Bind has just run, so the first rescan waits one full interval.
            nextScanAt = rescanInterval;
        }

        private void Update()
        {
            if (rescanInterval <= 0f) return;
            // Unscaled time keeps rescans going while Time.timeScale is zero.
            nextScanAt -= Time.unscaledDeltaTime;
            if (nextScanAt > 0f) return;
            nextScanAt = rescanInterval;
            Bind();
        }

        public void Bind()
        {
            Button[] buttons = (scanRoot != null ? scanRoot : transform)
                .GetComponentsInChildren<Button>(true);
            // Reset on every pass, so the count reflects only the latest scan of non-null buttons.
            BoundButtonCount = 0;
            foreach (Button button in buttons)
            {
                if (button == null) continue;
                // Removing before adding keeps repeated scans from stacking listeners, so each
                // click plays once.
                button.onClick.RemoveListener(PlayClick);
                button.onClick.AddListener(PlayClick);
                ++BoundButtonCount;
                if (bindHover) BindHover(button.gameObject);
            }
        }

        private void BindHover(GameObject target)
        {
            // With no hover sound assigned, no component is added to the button.
            if (hover == null) return;
            UiHoverSound sound = target.GetComponent<UiHoverSound>();
            if (sound == null) sound = target.AddComponent<UiHoverSound>();
            sound.Bind(this);
        }

        public void PlayClick() => Play(click);
        public void PlayHover() => Play(hover);
        public void PlayConfirm() => Play(confirm);
        public void PlayCancel() => Play(cancel);
        public void PlayTick() => Play(tick);

        private void Play(SoundDefinition sound)
        {
            if (sound == null) return;
            // An assigned audioManager wins. Otherwise the previously resolved manager is passed
            // back to Resolve, and the result is cached for later calls.
            boundAudio = AudioManager.Resolve(audioManager != null ? audioManager : boundAudio);
            if (boundAudio == null) return;
            boundAudio.PlayUi(sound);
        }
    }

    /// <summary>
    /// Sits on each bound button and plays the binder's hover sound when the pointer enters.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class UiHoverSound : MonoBehaviour, IPointerEnterHandler
    {
        private UiSoundBinder binder;

        public void Bind(UiSoundBinder owner) => binder = owner;

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (binder != null) binder.PlayHover();
        }
    }
}
