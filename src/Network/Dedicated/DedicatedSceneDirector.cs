using System;
using CallaDex.Core;
using CallaDex.Network.Proto;
using CallaDex.Stage;
using CallaDex.UI;
using UnityEngine;

namespace CallaDex.Network.Dedicated
{
    // Serves LoadScene by driving SceneFlowManager.LoadSceneAsCommanded - the server's word, not
    // a transition chain this client re-derives. The SceneReady or SceneFailed this answers with
    // carries the directive's scene and generation, so the server can tell which directive the
    // answer belongs to.
    public sealed class DedicatedSceneDirector
    {
        private readonly DedicatedSessionClient client;

        // The directive being served, held between "load started" and "scene reported ready"
        // because the report goes back only once SceneFlowManager confirms the load, and the
        // OnSceneLoaded event gives us the target's id but not which directive asked for it.
        private LoadScene pending;
        /// <summary>
        /// Only meaningful while pending is non-null; its value is stale after the directive has
        /// been answered.
        /// </summary>
        private SceneId pendingScene;
        /// <summary>
        /// Held so that Unbind detaches from the same manager it attached to, even if GameManager's
        /// SceneFlow changes later.
        /// </summary>
        private SceneFlowManager boundFlow;

        public DedicatedSceneDirector(DedicatedSessionClient client)
        {
            this.client = client ?? throw new ArgumentNullException(nameof(client));
        }

        // Handle one LoadScene directive. Safe to call for a scene that is already showing: the
        // ready report is still sent without reloading, which keeps a retry from wedging the
        // server waiting on a confirmation that would otherwise never come.
        public void OnDirective(LoadScene directive)
        {
            if (directive == null)
            {
                return;
            }

            if (!TryResolve(directive.SceneId, out SceneId sceneId))
            {
                Answer(directive, succeeded: false, detail: $"모르는 SceneId {directive.SceneId}");
                return;
            }

            // When a SceneHost is present it takes over fully. SceneFlowManager is not used and
            // the answer follows TryEnterScene straight away.
            if (client.SceneHost != null)
            {
                bool enteredGameplay = client.SceneHost.TryEnterScene(sceneId);
                if (enteredGameplay && sceneId == SceneId.WaitingRoom)
                {
                    PlayerSessionManager session = PlayerSessionManager.Resolve();
                    // Player session data is cleared only after the waiting room was actually
                    // entered.
                    if (session != null) session.ClearForWaitingRoom();
                }
                Answer(directive, enteredGameplay, enteredGameplay ? null : "이 실행 모드에서 지원하지 않는 씬입니다.");
                return;
            }

            SceneFlowManager flow = ResolveFlow();
            if (flow == null)
            {
                Answer(directive, succeeded: false, detail: "SceneFlowManager 를 찾지 못했다");
                return;
            }

            // Already showing that scene - no reload, but the report still goes back so the
            // server does not sit waiting on a load that this client has just decided not to do.
            if (flow.CurrentAdditiveScene == sceneId)
            {
                if (sceneId == SceneId.WaitingRoom)
                {
                    client.Advance.Session.Journey.ReturnedToWaitingRoom();
                }

                if (sceneId == SceneId.WaitingRoom || sceneId == SceneId.Maintenance)
                {
                    EndlessRecoveryNotice.ShowIfNeeded();
                }

                Answer(directive, succeeded: true, detail: null);
                return;
            }

            // Any earlier directive is dropped without an answer. A load for it that finishes
            // later is ignored, because only one directive is ever pending.
            Unbind();
            pending = directive;
            pendingScene = sceneId;
            // Bind must come before LoadSceneAsCommanded, since the load may raise OnSceneLoaded
            // before that call returns.
            Bind(flow);

            // A commanded load does not carry the game state, so request the one that goes with
            // the target scene before loading it.
            RequestState(sceneId);

            if (!flow.LoadSceneAsCommanded(sceneId, true))
            {
                // No load was started - nothing will arrive as OnSceneLoaded/OnSceneLoadFailed,
                // so answer here or the server waits forever.
                LoadScene abandoned = pending;
                // Unbind must run before Answer, so that a late event cannot answer the same
                // directive a second time.
                Unbind();
                pending = null;
                Answer(abandoned, succeeded: false, detail: "씬 전환을 시작하지 못했다");
            }
        }

        // Forget whatever is in flight. A load completing after this point is not reported.
        public void Reset()
        {
            Unbind();
            pending = null;
        }

        private static SceneFlowManager ResolveFlow()
        {
            return GameManager.Instance != null ? GameManager.Instance.SceneFlow : null;
        }

        // The state the client should be in when the server brings up this scene in commanded
        // mode.
        private static void RequestState(SceneId sceneId)
        {
            GameManager manager = GameManager.Instance;
            if (manager == null)
            {
                return;
            }

            switch (sceneId)
            {
                case SceneId.Gameplay:
                case SceneId.Endless:
                case SceneId.Challenge:
                case SceneId.Maintenance:
                case SceneId.Stage2:
                case SceneId.Stage3:
                case SceneId.Demo:
                case SceneId.Stage4:
                case SceneId.SupplyRoute:
                case SceneId.SpringChapter2:
                case SceneId.LegacySummer:
                case SceneId.WinterWolf:
                    manager.RequestState(GameStateType.Gameplay);
                    break;
                case SceneId.WaitingRoom:
                    manager.RequestState(GameStateType.WaitingRoom);
                    break;
                case SceneId.Result:
                    manager.RequestState(GameStateType.Result);
                    break;
                    // Tutorial and any other scene request no state.
            }
        }

        private void Bind(SceneFlowManager flow)
        {
            boundFlow = flow;
            flow.OnSceneLoaded += HandleLoaded;
            flow.OnSceneLoadFailed += HandleFailed;
        }

        private void Unbind()
        {
            if (boundFlow == null)
            {
                return;
            }

            boundFlow.OnSceneLoaded -= HandleLoaded;
            boundFlow.OnSceneLoadFailed -= HandleFailed;
            boundFlow = null;
        }

        private void HandleLoaded(SceneId loaded)
        {
            // An event for a different scene, such as a load this director did not start, is
            // ignored and leaves the directive pending.
            if (pending == null || loaded != pendingScene)
            {
                return;
            }

            LoadScene directive = pending;
            // Unbind and clear pending before sending, so each directive gets exactly one answer.
            Unbind();
            pending = null;

            // The Endless scene reports ready only once its map view says it is ready; every
            // other scene is ready as soon as it has loaded.
            EndlessMapView view = loaded == SceneId.Endless
                ? UnityEngine.Object.FindAnyObjectByType<EndlessMapView>()
                : null;
            // FindAnyObjectByType runs right when the load event fires. If the map view is
            // missing, or not Ready at that moment, the load is reported as a failure, not
            // retried.
            bool ready = loaded != SceneId.Endless || (view != null && view.Ready);
            Answer(directive, ready, ready ? null : "무한 맵 검증에 실패했습니다.");
        }

        private void HandleFailed(SceneId failed, string reason)
        {
            if (pending == null || failed != pendingScene)
            {
                return;
            }

            LoadScene directive = pending;
            Unbind();
            pending = null;
            // The reason text from SceneFlowManager is forwarded as is; Answer replaces a null
            // reason with an empty string.
            Answer(directive, succeeded: false, detail: reason);
        }

        private void Answer(LoadScene directive, bool succeeded, string detail)
        {
            if (succeeded)
            {
                // Echo scene and generation exactly, so the report is recognized as belonging to
                // the directive that asked for it.
                client.Send(new Envelope
                {
                    SceneReady = new SceneReady
                    {
                        SceneId = directive.SceneId,
                        Generation = directive.Generation,
                    },
                });
                return;
            }

            Debug.LogError(
                $"{nameof(DedicatedSceneDirector)}: SceneId {directive.SceneId} 를 올리지 못했다 - {detail}");
            // The server is still waiting on this exact directive - answering the failure lets it
            // react with a named reason instead of waiting on a ready report that will not come.
            client.Send(new Envelope
            {
                SceneFailed = new SceneFailed
                {
                    SceneId = directive.SceneId,
                    Generation = directive.Generation,
                    Detail = detail ?? string.Empty,
                },
            });
        }

        // Casting an integer straight off the wire would accept a value ahead of this build's
        // enum - the explicit check turns an unknown number into a refused directive.
        private static bool TryResolve(int sceneId, out SceneId resolved)
        {
            if (Enum.IsDefined(typeof(SceneId), sceneId))
            {
                resolved = (SceneId)sceneId;
                return true;
            }

            // This value is only filled in because the out parameter must be set; callers check
            // the return value and never use it.
            resolved = SceneId.Bootstrap;
            return false;
        }
    }
}
