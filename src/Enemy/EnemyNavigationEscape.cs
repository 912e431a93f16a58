/*
 * Chooses an escape exit at most once every 0.25 s of the caller's clock. An exit, once chosen,
 * stays selected while it remains routable. If it stays unreachable for 3 s and another exit is
 * reachable, the nearest one replaces it. If no exit is reachable for 10 s, AllExitsBlocked is
 * reported. NaN timers mean a condition is not running, and a clock that moves backwards resets
 * everything.
 */
using System;
using UnityEngine;

namespace CallaDex.Enemy
{
    /// <summary>Centralized, throttled return/escape selector with stale-route and sticky-exit rules.</summary>
    public sealed class EnemyNavigationEscape
    {
        public const double ReplanSeconds = 0.25, AlternativeSeconds = 3, BlockedSeconds = 10;
        private double nextPlan = 0, missingExit = double.NaN, allBlocked = double.NaN, lastTime = double.NaN;
        public Vector2Int? Exit { get; private set; }
        public EnemyNavigationRoute Route { get; private set; }
        public void Reset() { Exit = null; Route = null; nextPlan = 0; missingExit = allBlocked = lastTime = double.NaN; }
        public EnemyEscapePathStatus Update(double now, Func<EnemyNavigation> capture)
        {
            if (double.IsNaN(now) || double.IsInfinity(now)) return EnemyEscapePathStatus.InvalidNavigation;
            if (!double.IsNaN(lastTime) && now < lastTime) Reset();
            lastTime = now;
            if (now < nextPlan) return EnemyEscapePathStatus.WaitingForReplan;
            nextPlan = now + ReplanSeconds;
            // capture runs only when a replan is due. Route stays null unless this call returns
            // Ready.
            var navigation = capture(); Route = null;
            if (navigation == null || navigation.Status != EnemySearchStatus.Complete) { missingExit = allBlocked = double.NaN; return EnemyEscapePathStatus.InvalidNavigation; }
            var reachable = navigation.TryNearestExit(out var nearest);
            // allBlocked records when exits first became unreachable and is cleared as soon as any
            // exit is reachable.
            if (reachable) allBlocked = double.NaN; else if (double.IsNaN(allBlocked)) allBlocked = now;
            if (Exit.HasValue && navigation.TryExit(Exit.Value, out var sticky)) { Route = sticky; missingExit = double.NaN; return EnemyEscapePathStatus.Ready; }
            if (!Exit.HasValue && reachable) { Exit = nearest.Destination; Route = nearest; missingExit = double.NaN; return EnemyEscapePathStatus.Ready; }
            // The timer starts the first time the chosen exit fails, or when no exit has been
            // chosen yet and none is reachable. For example, a failure at t = 5 allows a switch
            // from t = 8.
            if (double.IsNaN(missingExit)) missingExit = now;
            if (reachable && now - missingExit >= AlternativeSeconds) { Exit = nearest.Destination; Route = nearest; missingExit = double.NaN; return EnemyEscapePathStatus.Ready; }
            if (!double.IsNaN(allBlocked) && now - allBlocked >= BlockedSeconds) return EnemyEscapePathStatus.AllExitsBlocked;
            return EnemyEscapePathStatus.WaitingForExit;
        }
    }
}
