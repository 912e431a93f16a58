/*
 * Coroutine for scenes without a GameManager. It finds the input and connection managers if they
 * were left unassigned, then initializes them one after another, input first, waiting for each to
 * finish.
 */
using System.Collections;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// GameManager 가 없는 씬에서 입력 관리자와 접속 관리자를 차례로 초기화한다.
    /// </summary>
    public sealed class NetworkSandboxBootstrap : MonoBehaviour
    {
        [Tooltip("씬의 접속 관리자. 비우면 씬에서 찾는다.")]
        [SerializeField] private ConnectionManager connection;

        [Tooltip("씬의 입력 관리자. 비우면 씬에서 찾는다.")]
        [SerializeField] private InputManager input;

        private IEnumerator Start()
        {
            // GameManager 가 있으면 제품 씬이다. 거기서는 GameManager 가 한다.
            if (GameManager.Instance != null) yield break;

            if (connection == null) connection = FindAnyObjectByType<ConnectionManager>();
            if (input == null) input = FindAnyObjectByType<InputManager>();

            // A missing input manager is skipped. A missing connection manager stops the
            // bootstrap, because no session can be opened without it.
            if (input != null) yield return input.Initialize();

            if (connection == null)
            {
                Debug.LogError("NetworkSandboxBootstrap: ConnectionManager 가 없어 세션을 열 수 없다.", this);
                yield break;
            }

            yield return connection.Initialize();

            Debug.Log("NetworkSandboxBootstrap: 준비 완료. 방 만들기 또는 참가를 누르면 된다.");
        }
    }
}
