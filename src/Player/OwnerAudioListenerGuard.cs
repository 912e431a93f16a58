/*
 * Keeps an AudioListener available for the owner: when no other active, enabled AudioListener
 * exists, it creates a listener on a child of the mount and enables it, and it disables that
 * listener once another one is active. Refresh runs on construction, on every scene load, and from
 * Tick, which the owner must call regularly. Dispose must be called to unsubscribe from the static
 * sceneLoaded event and destroy the created object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CallaDex.Player
{
    public sealed class OwnerAudioListenerGuard : System.IDisposable
    {
        private readonly Transform mount;
        private AudioListener fallback;
        private AudioListener sceneListener;
        /// <summary>
        /// Unscaled time after which Tick may rescan the scene; each Refresh sets it 0.5 s ahead.
        /// </summary>
        private double nextSearchAt;

        public OwnerAudioListenerGuard(Transform mount)
        {
            this.mount = mount;
            SceneManager.sceneLoaded += SceneLoaded;
            Refresh();
        }

        public void Tick()
        {
            if (mount == null) return;

            // While the fallback is active, a cheap check of the main camera runs first, so the
            // common case avoids scanning every listener in the scene.
            if (fallback != null && fallback.enabled)
            {
                Camera main = Camera.main;
                if (main != null && main.TryGetComponent(out AudioListener found) && found.isActiveAndEnabled)
                {
                    sceneListener = found;
                    fallback.enabled = false;
                    return;
                }
            }
            if (sceneListener != null && sceneListener.isActiveAndEnabled) return;
            // Rescan when no listener is active at all, or when the throttle has expired; e.g. a
            // Refresh at t=10.0 sets 10.5, so Ticks at 10.3 do nothing and a Tick at 10.5 rescans.
            if (fallback == null || !fallback.enabled || Time.unscaledTimeAsDouble >= nextSearchAt)
                Refresh();
        }

        private void SceneLoaded(Scene scene, LoadSceneMode mode) { Refresh(); }

        private void Refresh()
        {
            if (mount == null) return;
            nextSearchAt = Time.unscaledTimeAsDouble + 0.5;
            sceneListener = null;
            foreach (AudioListener listener in Object.FindObjectsByType<AudioListener>())
            {
                // The fallback is skipped so it never counts as the scene listener; the first
                // other active listener found wins.
                if (listener == fallback || !listener.isActiveAndEnabled) continue;
                sceneListener = listener;
                break;
            }
            if (sceneListener != null)
            {
                if (fallback != null) fallback.enabled = false;
                return;
            }
            if (fallback == null)
            {
                GameObject holder = new GameObject("OwnerFallbackAudioListener");
                // worldPositionStays is false, so the listener sits exactly at the mount's
                // position.
                holder.transform.SetParent(mount, false);
                fallback = holder.AddComponent<AudioListener>();
            }
            fallback.enabled = true;
        }

        public void Dispose()
        {
            SceneManager.sceneLoaded -= SceneLoaded;
            if (fallback != null)
            {
                fallback.enabled = false;
                // Destroy is deferred to the end of the frame, so the listener is disabled first
                // to stop it at once.
                Object.Destroy(fallback.gameObject);
            }
            fallback = null;
        }
    }
}
