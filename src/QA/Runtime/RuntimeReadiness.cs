/*
 * Reports, as a snapshot, whether the common runtime is initialized and whether the current LAN
 * session's services are ready, listing each unmet condition as a message. Checks run in stages
 * and each failing stage returns early, so a runtime that is not ready never reports session
 * readiness.
 */
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Network.Advance;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.QA.Runtime {
    public sealed class RuntimeReadinessSnapshot {
        public bool RuntimeReady { get; }
        public bool SessionServicesReady { get; }
        public IReadOnlyList<string> Missing { get; }
        internal RuntimeReadinessSnapshot(bool runtime,bool session,List<string> missing) {
            RuntimeReady=runtime; SessionServicesReady=session; Missing=missing.AsReadOnly();
        }
    }
    public static class RuntimeReadiness {
        public static RuntimeReadinessSnapshot Inspect(GameManager manager) {
            var missing=new List<string>();
            // Uses the manager's initialization error as the message when there is one.
            if (manager==null || !manager.RuntimeReady) {
                missing.Add(manager?.InitializationError ?? "공통 런타임 초기화 대기");
                return new RuntimeReadinessSnapshot(false,false,missing);
            }
            var connection=manager.Connection;var netcode=NetworkManager.Singleton;
            var authority=AdvanceLink.Ngo;
            // The session stage needs an active connection, listening netcode with a spawn
            // manager, and an active AdvanceLink.Ngo that is also AdvanceLink.Current.
            if (connection==null || !connection.IsSessionActive || netcode==null || !netcode.IsListening ||
                netcode.SpawnManager==null || authority == null || !authority.IsActive ||
                AdvanceLink.Current != authority) {
                missing.Add("현재 LAN 방 연결 없음 (메뉴 QA에는 필요하지 않음)");
                return new RuntimeReadinessSnapshot(true,false,missing);
            }
            // Spawned objects carrying a LobbyRoster count as session roots, and exactly one must
            // exist. Each root's components that implement ISessionReadinessContributor may add
            // their own reasons.
            int roots=0;
            foreach (var spawned in netcode.SpawnManager.SpawnedObjects.Values) {
                var roster=spawned.GetComponent<LobbyRoster>();if (roster==null) continue;roots++;
                var authoritativeSession=spawned.GetComponent<SessionDirector>();
                var spawnDirector=spawned.GetComponent<PlayerSpawnDirector>();
                if (!roster.IsSpawned || authoritativeSession==null || !authoritativeSession.IsSpawned ||
                    spawnDirector==null || !spawnDirector.IsSpawned)
                    missing.Add("현재 연결의 로스터/출발/스폰 서비스 준비 대기");
                var components=spawned.GetComponents<MonoBehaviour>();
                for (int index=0;index<components.Length;index++)
                    if (components[index] is ISessionReadinessContributor contributor &&
                        !contributor.IsReadyFor(authority,out string issue))
                        missing.Add(issue ?? "추가 세션 서비스 준비 대기");
            }
            if (roots != 1) missing.Add("현재 연결의 세션 루트가 없거나 중복됨");
            // Session services are ready only if no reason was collected at any stage.
            return new RuntimeReadinessSnapshot(true,missing.Count==0,missing);
        }
    }
}
