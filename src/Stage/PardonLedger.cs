using System;
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Enemy;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using UnityEngine;

namespace CallaDex.Stage
{
    /// <summary>쓰러진 뒤 용서를 받기까지의 10초 대기 시간. 시뮬레이션 시간으로 측정한다.</summary>
    public struct PardonClock
    {
        /// <summary>
        /// Tick caps accumulated waiting at this value.
        /// </summary>
        public const double WaitSeconds = 10d;
        double waited, lastAt; PardonBody lastBody; bool hasLast;
        public double Waited => waited;
        public static bool Paused(PardonBody body) => body is PardonBody.Carried or PardonBody.Reviving;
        public void Tick(double now, PardonBody body)
        {
            // 비정상 시각은 무시한다.
            if (double.IsNaN(now) || double.IsInfinity(now)) return;
            // Being alive clears all state, so the next downing starts a fresh wait.
            if (body == PardonBody.Alive) { this = default; return; }
            // 살아나면 0으로 리셋하고, 바닥에 쓰러져 있던 동안만 누적한다. 들림/부활 중에는 멈춘다.
            if (hasLast && lastBody == PardonBody.Ground && now > lastAt) waited = Math.Min(WaitSeconds, waited + (now - lastAt));
            lastAt = now; lastBody = body; hasLast = true;
        }
    }

    /// <summary>
    /// 용서 사용 횟수 장부.
    /// 같은 구간을 다시 시도하면 구간에 들어설 때의 사용 횟수로 되돌린다.
    /// </summary>
    public sealed class PardonLedger
    {
        /// <summary>
        /// uses holds current counts; entry is the snapshot taken when the current segment was
        /// entered.
        /// </summary>
        Dictionary<ulong, uint> uses = new(), entry = new();
        uint runId, segment;
        public uint Uses(ulong playerId) => uses.TryGetValue(playerId, out uint n) ? n : 0;
        public uint NextCost(ulong playerId) => PardonRules.Cost(Uses(playerId));
        public void OpenAttempt(uint run, uint segmentNumber)
        {
            // A new run clears all counts.
            if (run != runId) { uses = new(); entry = new(); runId = run; segment = segmentNumber; return; }
            // 같은 구간 재시도는 진입 시점 기록으로 되돌리고, 새 구간이면 현재 기록을 진입 시점으로 저장한다.
            if (segmentNumber == segment) uses = new(entry);
            else { segment = segmentNumber; entry = new(uses); }
        }
        public uint Settle(ulong playerId)
        {
            uint cost = NextCost(playerId);
            // The returned cost is priced on the count before this use.
            uses[playerId] = Uses(playerId) + 1u;
            return cost;
        }
    }

    public static class PardonRules
    {
        // 0,1,1,2,2,3,3,...; 최대 3
        public static uint Cost(uint uses) => Math.Min(3u, (uses + 1u) / 2u);

        public static PardonReject? Check(PardonClock clock, PardonBody body, int connected, int survivors)
        {
            switch (body)
            {
                case PardonBody.Alive: return PardonReject.NotDead;
                case PardonBody.Carried: return PardonReject.Carried;
                case PardonBody.Reviving: return PardonReject.Reviving;
                default:
                    // Needs at least two connected players and at least one survivor.
                    if (connected < 2) return PardonReject.TooFewPlayers;
                    if (survivors == 0) return PardonReject.NoSurvivor;
                    // A small epsilon lets a wait that ends at exactly ten seconds pass despite
                    // rounding.
                    return clock.Waited + 1e-9 < PardonClock.WaitSeconds ? PardonReject.Waiting : null;
            }
        }
    }

    /// <summary>
    /// 용서 후 다시 설 수 없는 위치를 거부한다. 격자 장애물, 수레 몸체 접촉 반경,
    /// 적·폭탄 위험 범위, 안전한 발판 지오메트리를 모두 본다.
    /// </summary>
    public static class PardonSafePosition
    {
        /// <summary>
        /// 중심에서 2~6 거리 링의 후보를 가까운 순으로 평가한다. 안전 판정은 호출자가 제공한다.
        /// 전부 불가능하면 false를 돌려준다.
        /// </summary>
        public static bool TryPick(Vector3 center, Vector2Int size, Func<Vector2Int, Vector3, bool> safe, out Vector3 position)
        {
            position = default;
            // Non-finite centres would give invalid cells, so no spot is picked.
            if (!float.IsFinite(center.x) || !float.IsFinite(center.z)) return false;
            Vector2Int origin = RoadGrid.WorldToCell(center);
            List<(float dist2, Vector2Int cell, Vector3 point)> ring = new();
            // A 4-cell square is scanned, and only points 2 to 6 units from the centre (squared 4
            // to 36) are kept.
            for (int x = origin.x - 4; x <= origin.x + 4; x++)
                for (int y = origin.y - 4; y <= origin.y + 4; y++)
                {
                    // Cells outside the grid are skipped.
                    if (x < 0 || y < 0 || x >= size.x || y >= size.y) continue;
                    Vector2Int cell = new(x, y);
                    Vector3 point = RoadGrid.CellToWorld(cell, 0);
                    float d = (point.x - center.x) * (point.x - center.x) + (point.z - center.z) * (point.z - center.z);
                    if (d >= 4f && d <= 36f) ring.Add((d, cell, point));
                }
            // 후보 순서가 호출마다 같도록 거리, x, y 순으로 정렬한다.
            ring.Sort((a, b) =>
            {
                int n = a.dist2.CompareTo(b.dist2);
                if (n == 0) n = a.cell.x.CompareTo(b.cell.x);
                return n != 0 ? n : a.cell.y.CompareTo(b.cell.y);
            });
            foreach (var (_, cell, point) in ring)
                if (safe(cell, point)) { position = point; return true; }
            return false;
        }

        /// <summary>부활 수레 주변에서 월드 차단과 현재 위험 요소를 함께 본 배치 판정.</summary>
        public static bool TryFind(GameObject applicant, IAdvanceLink link, out Vector3 position)
        {
            position = default;
            StageObstructionMap map = UnityEngine.Object.FindAnyObjectByType<StageObstructionMap>();
            Cart.ReviveCart rc = UnityEngine.Object.FindAnyObjectByType<Cart.ReviveCart>();
            // Fails when there is no map or revive cart, or when the cart is in a different scene
            // than the applicant.
            if (map == null || map.Layout == null || rc == null || rc.gameObject.scene != applicant.scene) return false;
            // 방금 옮긴 콜라이더 위치를 물리 판정에 반영한다.
            Physics.SyncTransforms();
            var players = new List<(ulong id, GameObject go)>(Combat.SceneCombatWorld.Players(link));
            Cart.CartTrainFollower[] vehicles = UnityEngine.Object.FindObjectsByType<Cart.CartTrainFollower>(FindObjectsSortMode.None);
            KingCarriage king = UnityEngine.Object.FindAnyObjectByType<KingCarriage>();
            (Vector3 point, bool ok) chosen = (default, false);
            // The callback records the grounded, raised point, because TryPick only returns the
            // flat cell point.
            if (!TryPick(rc.transform.position, map.GridSize, (cell, point) =>
                {
                    if (map.IsRiver(cell) || map.IsMountain(cell) || map.HasStandingNode(cell)) return false;
                    // 수레와 왕의 마차 근처 후보는 거부한다.
                    foreach (Cart.CartTrainFollower vehicle in vehicles)
                        if (HorizontalDistance(point, vehicle.transform.position) < 2f) return false;
                    if (king != null && HorizontalDistance(point, king.transform.position) < 2f) return false;
                    foreach ((ulong id, GameObject go) in players)
                        if (go != applicant && HorizontalDistance(point, go.transform.position) < 1f) return false;
                    if (EnemySpawnService.Instance != null)
                        foreach (EnemyBandit bandit in EnemySpawnService.Instance.Bandits)
                            if (bandit.Hp > 0f && Vector2.Distance(new(point.x, point.z), bandit.Position) < 2.5f) return false;
                    // 터질 예정인 폭탄의 영향권 안 칸은 거부한다.
                    foreach (BombState bomb in link.Authority.Bombs.Bombs)
                    {
                        // Bombs without a scheduled explosion are ignored.
                        if (bomb.ExplodeAt <= 0) continue;
                        Vector3 hazard;
                        if (bomb.HolderKind == HolderKind.Ground) hazard = BombRegistry.PositionAt(bomb, link.Authority.Now);
                        else if (bomb.HolderKind == HolderKind.Player)
                        {
                            GameObject holder = null;
                            foreach ((ulong id, GameObject go) in players) if (id == bomb.HolderId) holder = go;
                            // A player-held bomb whose holder cannot be found rejects the cell.
                            if (holder == null) return false; // 보유자를 찾을 수 없으면 안전하다고 볼 수 없다.
                            hazard = holder.transform.position;
                        }
                        else if (bomb.HolderKind == HolderKind.Bandit && EnemySpawnService.Instance != null &&
                                 EnemySpawnService.Instance.TryGetCombatBandit(bomb.HolderId, out StrikePoint holder, out _, out _, out _))
                            hazard = new((float)holder.X, 0, (float)holder.Z);
                        else return false;
                        Vector2Int c = RoadGrid.WorldToCell(hazard);
                        // Uses Chebyshev distance in cells, so the danger area is a square.
                        if (Math.Max(Math.Abs(cell.x - c.x), Math.Abs(cell.y - c.y)) <= bomb.RadiusCells) return false;
                    }
                    // TryPick 은 평면 점만 고른다. 실제 트리거 제외 지면과 안전 발판 지오메트리를 확인한다.
                    if (!TryGround(point, applicant.transform, out point)) return false;
                    Collider[] overlapped = Physics.OverlapCapsule(point + Vector3.up * .5f, point + Vector3.up * 1.5f,
                        0.45f, ~0, QueryTriggerInteraction.Ignore);
                    // 몸체가 다른 콜라이더와 겹치면 탈락한다.
                    foreach (Collider collider in overlapped)
                        if (collider.enabled && !collider.transform.IsChildOf(applicant.transform)) return false;
                    // Spawns one unit above the ground, matching the capsule's base.
                    chosen = (point + Vector3.up, true);
                    return true;
                }, out _)) return false;
            position = chosen.point;
            return true;
        }
        static bool TryGround(Vector3 point, Transform applicant, out Vector3 ground)
        {
            ground = default;
            RaycastHit best = default; bool found = false;
            // 신청자 자신을 제외한 가장 가까운 지면을 찾는다.
            foreach (RaycastHit hit in Physics.RaycastAll(point + Vector3.up * 3f, Vector3.down, 6f,
                ~0, QueryTriggerInteraction.Ignore))
                if (hit.collider != null && !hit.collider.transform.IsChildOf(applicant) &&
                    (!found || hit.distance < best.distance)) { best = hit; found = true; }
            // 각도만으로 판정하면 절벽 벽면이나 높은 바위 윗면을 칸의 안전 발판으로 오인한다. 실제 위치의 높이차도 요구한다.
            if (!found || best.normal.y < 0.7f || Mathf.Abs(best.point.y - point.y) > 0.5f || Resource.PlayerDropController.IsBlocker(best.collider) ||
                best.collider.GetComponentInParent<Cart.CartTrainFollower>() != null ||
                best.collider.GetComponentInParent<Cart.FunctionalCart>() != null ||
                best.collider.GetComponentInParent<PlayerExecutionState>() != null) return false; // 동반자·장비·시체 위 출현 금지
            ground = best.point;
            return true;
        }
        static float HorizontalDistance(Vector3 a, Vector3 b) => Vector2.Distance(new(a.x, a.z), new(b.x, b.z));
    }
}
