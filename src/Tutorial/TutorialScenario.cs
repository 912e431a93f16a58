/*
 * Adds scripted crisis and ambush steps to a tutorial step list, then plays those events out each
 * frame while the tutorial director sits on them. Bind must run first. It stores the director,
 * companion bot and king, may open a local run, locks the scene's donation points and hooks
 * Cleanup to the director's finish event. Update follows the director's current step: it arms the
 * execution warning, restores donation points on Donate, spawns the bandit on the ambush step and
 * points it at the bot, then at the local player. IsSatisfied reports completion of the four
 * scripted triggers, and Cleanup undoes the side effects once.
 */
using System;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Enemy;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;

namespace CallaDex.Tutorial
{
    /// <summary>
    /// 튜토리얼 단계표에 실제 사건을 명시적으로 연결한다.
    /// 경고/위기 모먼트와 야영지 도적은 정해진 튜토리얼 단계 안에서만 내부적으로 만들어진다.
    /// </summary>
    public sealed class TutorialScenario : MonoBehaviour
    {
        private TutorialDirector director;
        private TutorialBot friend;
        private KingManager king;
        private ExecutionManager execution;
        private EnemySpawnService enemies;
        private EnemyBandit bandit;
        private BanditBodyView banditView;
        /// <summary>
        /// Set when the bandit's hp reaches zero, so the view is retired and scheduled for
        /// destruction only once.
        /// </summary>
        private bool banditRetired;
        /// <summary>
        /// Set only when Bind opened the run itself. ownedRun holds that run's id so Cleanup never
        /// ends a run started elsewhere.
        /// </summary>
        private AdvanceAuthority ownedAuthority;
        private uint ownedRun;
        /// <summary>
        /// Compared by reference with the director's current step to detect a step change.
        /// enteredAt stamps that change and is stamped again when the ambush spawns.
        /// </summary>
        private TutorialStep entered;
        private double enteredAt;
        private double friendFellAt;
        private bool warningStarted;
        private bool cleaned;
        /// <summary>
        /// Each donation point of this scene with its interactable state as found at Bind. It is
        /// restored and then cleared.
        /// </summary>
        private readonly List<(TributeDonationPoint point, bool interactable)> donationPoints = new();

        public EnemyBandit Bandit => bandit;
        /// <summary>
        /// True only after the bot has gone down and the local player's gatherer holds a sword.
        /// </summary>
        public bool CanDamageBandit =>
            friend != null && friend.IsDown &&
            LocalPlayer.Find()?.GetComponent<ResourceGatherer>()?.HeldTool == ToolType.Sword;

        /// <summary>
        /// Server time when stage replication is present, otherwise local simulation time. Every
        /// delay in this class is measured with it.
        /// </summary>
        private static double Now =>
            StageReplication.Current?.ServerNow ?? SimulationTime.timeAsDouble;

        /// <summary>
        /// A list that already has an ExecutionWarning step is returned as is, so extending twice
        /// adds nothing. Otherwise one step is inserted after each InstallBridge step, and four
        /// after each Donate step: MoodRecovered, BanditAmbush, PickUpTool with a sword, then
        /// DefeatBandit. For example, [InstallBridge, Donate] becomes six steps.
        /// </summary>
        public static TutorialStep[] ExtendSteps(TutorialStep[] source)
        {
            if (source == null) return Array.Empty<TutorialStep>();
            foreach (TutorialStep step in source)
                if (step != null && step.Trigger == TutorialTrigger.ExecutionWarning)
                    return source;

            var extended = new List<TutorialStep>();
            foreach (TutorialStep step in source)
            {
                extended.Add(step);
                // Null entries are copied through and never get steps inserted after them.
                if (step != null && step.Trigger == TutorialTrigger.InstallBridge)
                    extended.Add(new TutorialStep
                    {
                        Trigger = TutorialTrigger.ExecutionWarning,
                        HoldSeconds = 1f,
                        Text = "왕의 기분이 20이 되어 처형 대상을 뽑습니다. 공물을 바쳐 위기를 넘기세요.",
                    });
                if (step?.Trigger == TutorialTrigger.Donate)
                {
                    extended.Add(new TutorialStep
                    {
                        Trigger = TutorialTrigger.MoodRecovered,
                        HoldSeconds = 2f,
                        Text = "공물을 바쳐 왕의 기분이 회복되었습니다.",
                    });
                    extended.Add(new TutorialStep
                    {
                        Trigger = TutorialTrigger.BanditAmbush,
                        HoldSeconds = .8f,
                        Text = "도적이 나타났습니다! 동료가 공격받고 있어요.",
                    });
                    extended.Add(new TutorialStep
                    {
                        Trigger = TutorialTrigger.PickUpTool,
                        Tool = ToolType.Sword,
                        Text = "도구가 놓인 곳에서 {input:Player/Interact} 로 칼을 집으세요.",
                    });
                    extended.Add(new TutorialStep
                    {
                        Trigger = TutorialTrigger.DefeatBandit,
                        Text = "칼을 들고 {input:Player/Attack} 으로 도적을 처치하세요.",
                    });
                }
            }
            return extended.ToArray();
        }

        /// <summary>
        /// A run is opened only when no network session is active and the authority has no active
        /// run. It starts in campaign mode with attempt 1, and the run id is remembered. Donation
        /// points in this scene stop accepting more until the Donate step restores them.
        /// </summary>
        public void Bind(TutorialDirector owner, TutorialBot companion, KingManager mood)
        {
            director = owner;
            friend = companion;
            king = mood;
            AdvanceAuthority current = AdvanceLink.Current.Authority;
            if (!NetworkAuthority.IsSessionActive && current != null && !current.Ledger.IsRunActive)
            {
                current.BeginRun(CallaDex.Network.Proto.RunMode.Campaign, false);
                current.BeginAttempt(1);
                ownedAuthority = current;
                ownedRun = current.Ledger.Context.RunId;
            }
            execution = FindInScene<ExecutionManager>();
            director.OnFinished += Cleanup;
            foreach (TributeDonationPoint point in
                     UnityEngine.Object.FindObjectsByType<TributeDonationPoint>(FindObjectsSortMode.None))
            {
                if (point.gameObject.scene != gameObject.scene) continue;
                donationPoints.Add((point, point.IsInteractable));
                point.SetAcceptsMore(false);
            }
        }

        /// <summary>
        /// Returns the first component of type T, inactive ones included, whose object is in this
        /// component's scene, or null.
        /// </summary>
        private T FindInScene<T>() where T : UnityEngine.Component
        {
            foreach (T target in UnityEngine.Object.FindObjectsByType<T>(
                         FindObjectsInactive.Include, FindObjectsSortMode.None))
                if (target.gameObject.scene == gameObject.scene)
                    return target;
            return null;
        }

        private void Update()
        {
            // Nothing runs after cleanup or finish, while the presentation is paused, or while
            // simulation time is not advancing.
            if (cleaned || director == null || director.IsFinished ||
                director.IsPresentationPaused || !SimulationTime.Advancing)
                return;
            TutorialStep step = director.CurrentStep;
            // Step entry effects run once per step. ExecutionWarning turns on the execution
            // warning, sets the king's mood to 20 and records warningStarted. Donate gives the
            // donation points back their saved state.
            if (!ReferenceEquals(step, entered))
            {
                entered = step;
                enteredAt = Now;
                if (step?.Trigger == TutorialTrigger.ExecutionWarning)
                {
                    execution?.SetTutorialWarning(true);
                    king?.SetMood(20f);
                    warningStarted = true;
                }
                if (step?.Trigger == TutorialTrigger.Donate) RestoreDonationPoints();
            }
            // Retried every frame until a bandit exists, because TryStartAmbush can return without
            // spawning one.
            if (step?.Trigger == TutorialTrigger.BanditAmbush && bandit == null)
                TryStartAmbush();
            if (bandit == null || friend == null) return;

            // While the bot is standing, the bandit senses only the bot at its ground position.
            // Its first attack starts once 2 seconds have passed since enteredAt and no attack
            // sequence has begun. A strike that lands drops the bot, stamps friendFellAt for the
            // BanditAmbush check and releases the target.
            if (!friend.IsDown && !friend.IsRevived)
            {
                var at = new Vector2(friend.Position.x, friend.Position.z);
                bandit.Sense(Now, new[]
                {
                    new EnemyBanditPlayer((ulong)friend.PlayerId, at, true, 0),
                }, p => Vector2.Distance(bandit.Position, p), (_, _) => true);
                bandit.FaceToward(at);
                if (Now - enteredAt >= 2 && bandit.AttackSequence == 0)
                    bandit.MarkAttackStarted(Now);
                bandit.TrackAttackAim(Now, at);
                if (bandit.TakeDueStrike(Now, out _))
                {
                    friend.Fall();
                    friendFellAt = Now;
                    bandit.ReleaseUnavailableTarget();
                }
            }
            // Once the bot is down, a living bandit senses and faces the local player, who is
            // reported under player id 1.
            if (friend.IsDown && bandit.Hp > 0f &&
                LocalPlayer.Find() is { } player)
            {
                var p = new Vector2(player.position.x, player.position.z);
                bandit.Sense(Now, new[] { new EnemyBanditPlayer(1, p, true, 0) },
                    point => Vector2.Distance(bandit.Position, point), (_, _) => true);
                bandit.FaceToward(p);
            }
            // The corpse was locked when the ambush started. It is unlocked only after the bandit
            // dies and while the step is DefeatBandit or CarryCorpse.
            if (bandit.Hp <= 0f && friend.Corpse != null &&
                (step?.Trigger == TutorialTrigger.DefeatBandit ||
                 step?.Trigger == TutorialTrigger.CarryCorpse))
                friend.Corpse.InteractionLocked = false;
            // The view copies the bandit's state every frame. At death it is retired once and
            // destroyed 2 seconds later.
            if (banditView != null && !banditRetired)
            {
                if (bandit.Hp <= 0f)
                {
                    banditRetired = true;
                    banditView.Retire(true);
                    Destroy(banditView.gameObject, 2f);
                }
                else banditView.Apply(EnemySpawnWire.ToProto(bandit));
            }
        }

        /// <summary>
        /// Searches 24 directions 15 degrees apart, a full circle starting at the player's facing.
        /// For example, at yaw 90 the value i=2 tests 120 degrees. The near point lies 3 units out
        /// at ground height, and the far point 1.2 units beyond it. At the first direction where
        /// both segments are passable, the bandit appears at the far point and the bot stands at
        /// the near point, facing along the direction.
        /// </summary>
        private void TryStartAmbush()
        {
            Transform player = LocalPlayer.Find();
            StageObstructionMap map = FindInScene<StageObstructionMap>();
            enemies = EnemySpawnService.Instance;
            // A missing piece returns with no bandit, so Update tries again next frame.
            if (player == null || friend == null || enemies == null || map == null) return;
            var navigation = new EnemyNavigationWorld(map);
            BanditPresentationAssets assets = Resources.Load<BanditPresentationAssets>(
                "BanditPresentationAssets");
            GameObject prefab = assets != null ? assets.PrefabFor(EnemyRole.Aggressor) : null;
            if (prefab == null) return;
            for (int i = 0; i < 24; i++)
            {
                Vector3 dir = Quaternion.Euler(
                    0, player.eulerAngles.y + i * 15, 0) * Vector3.forward;
                var near = player.position + dir * 3f;
                near.y = 0;
                var far = near + dir * 1.2f;
                if (!navigation.CanMove(player.position, near) ||
                    !navigation.CanMove(near, far)) continue;
                bandit = enemies.BeginTutorialEncounter(this, far);
                if (bandit == null) return;
                var view = UnityEngine.Object.Instantiate(prefab, transform);
                banditView = view.GetComponent<BanditBodyView>();
                // A prefab without a BanditBodyView is given one.
                if (banditView == null) banditView = view.AddComponent<BanditBodyView>();
                banditView.Bind(EnemySpawnWire.ToProto(bandit), assets);
                friend.AppearAlive(near, Quaternion.LookRotation(dir).eulerAngles.y);
                if (friend.Corpse != null) friend.Corpse.InteractionLocked = true;
                // Restarts the 2-second delay before the first attack so it counts from the spawn.
                enteredAt = Now;
                return;
            }
        }

        /// <summary>
        /// ExecutionWarning needs an execution target seat of 0 or more and 4 seconds on the step.
        /// MoodRecovered needs the warning to have run and mood above 20. BanditAmbush waits 1.2
        /// seconds after the bot fell. Any other trigger gives false.
        /// </summary>
        public bool IsSatisfied(TutorialTrigger trigger) => trigger switch
        {
            TutorialTrigger.ExecutionWarning => warningStarted && execution != null &&
                                                execution.ExecutionTargetSeat >= 0 &&
                                                Now - enteredAt >= 4,
            TutorialTrigger.MoodRecovered => warningStarted && king != null &&
                                             king.CurrentMood > 20f,
            TutorialTrigger.BanditAmbush => friend != null && friend.IsDown &&
                                            Now - friendFellAt >= 1.2,
            TutorialTrigger.DefeatBandit => bandit != null && bandit.Hp <= 0f,
            _ => false,
        };

        /// <summary>
        /// The list is cleared after restoring, so later calls do nothing. Destroyed points are
        /// skipped.
        /// </summary>
        private void RestoreDonationPoints()
        {
            foreach ((TributeDonationPoint point, bool interactable) in donationPoints)
                if (point != null) point.SetAcceptsMore(interactable);
            donationPoints.Clear();
        }

        private void Cleanup()
        {
            // OnFinished, OnDisable and OnDestroy can each call this; the flag keeps it to one
            // run. Because the flag stays set, Update also stops for good.
            if (cleaned) return;
            cleaned = true;
            execution?.SetTutorialWarning(false);
            enemies?.EndTutorialEncounter(this);
            if (banditView != null) Destroy(banditView.gameObject);
            if (friend != null && friend.Corpse != null)
                friend.Corpse.InteractionLocked = false;
            RestoreDonationPoints();
            // The run is ended only if it is still the one Bind opened.
            if (ownedAuthority != null && ownedAuthority.Ledger.IsRunActive &&
                ownedAuthority.Ledger.Context.RunId == ownedRun)
                ownedAuthority.EndRun();
        }

        private void OnDisable() => Cleanup();

        private void OnDestroy()
        {
            Cleanup();
            // Unsubscribes so the director no longer holds this component.
            if (director != null) director.OnFinished -= Cleanup;
        }
    }
}
