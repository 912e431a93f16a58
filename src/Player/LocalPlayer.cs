using CallaDex.Core;
using CallaDex.Network;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.Player
{
    /// <summary>
    /// 이 클라이언트가 조작하는 플레이어 루트를 찾는다. 전용 서버 세션, 네트워크 세션,
    /// 메인 카메라의 부모, 씬의 첫 플레이어 순으로 본다.
    /// </summary>
    public static class LocalPlayer
    {
        /// <summary>이 클라이언트 조작 플레이어 루트. 없으면 null.</summary>
        public static Transform Find()
        {
            // 전용 서버 세션이 살아 있으면 로컬로 표시된 플레이어만 본다.
            if (NetworkAuthority.Dedicated is { IsSessionActive: true })
            {
                // A live dedicated session wins. With no local identity it returns null instead of
                // trying the later fallbacks.
                foreach (var identity in SceneObjects<DedicatedPlayerIdentity>.Active)
                {
                    if (identity.IsLocal)
                        return identity.transform;
                }

                return null;
            }

            var manager = NetworkManager.Singleton;

            // While Netcode is listening, only the spawned local player counts. Null means not
            // spawned yet, not "look in the scene".
            if (manager != null && manager.IsListening && manager.SpawnManager != null)
            {
                var playerObject = manager.SpawnManager.GetLocalPlayerObject();
                return playerObject == null ? null : playerObject.transform;
            }

            var camera = Camera.main;
            if (camera != null)
            {
                // Walks up from the main camera to the first ancestor carrying PlayerLook.
                for (Transform current = camera.transform; current != null; current = current.parent)
                {
                    if (current.GetComponent<PlayerLook>() != null)
                        return current;
                }
            }

            // Offline fallbacks take whichever instance is found first, so with several players
            // the choice is arbitrary.
            var look = SceneObjects<PlayerLook>.FindFirst();
            if (look != null)
                return look.transform;

            var movement = SceneObjects<PlayerMovement>.FindFirst();
            return movement == null ? null : movement.transform;
        }
    }
}
