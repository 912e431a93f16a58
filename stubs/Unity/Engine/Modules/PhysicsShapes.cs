// Stand-in for Unity's physics geometry: world-space shapes (sphere/capsule as a segment with a radius, boxes as
// oriented boxes) and the distance, ray and penetration tests the queries use.
using System;

namespace UnityEngine
{
    internal struct PhysicsShape
    {
        public bool IsBox;
        public Vector3 A, B;          // segment (A == B for a sphere)
        public float Radius;
        public Vector3 Center;        // box centre
        public Vector3 AxisX, AxisY, AxisZ;
        public Vector3 Half;

        public static PhysicsShape Sphere(Vector3 c, float r) => new PhysicsShape { A = c, B = c, Radius = r, Center = c };
        public static PhysicsShape Capsule(Vector3 a, Vector3 b, float r) => new PhysicsShape { A = a, B = b, Radius = r, Center = (a + b) * 0.5f };
        public static PhysicsShape Box(Vector3 c, Quaternion rot, Vector3 half)
            => new PhysicsShape
            {
                IsBox = true, Center = c, Half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z)),
                AxisX = rot * Vector3.right, AxisY = rot * Vector3.up, AxisZ = rot * Vector3.forward, A = c, B = c
            };

        public PhysicsShape Translated(Vector3 d)
        {
            PhysicsShape s = this;
            s.A += d; s.B += d; s.Center += d;
            return s;
        }

        public float BoundingRadius => IsBox ? Half.magnitude : (B - A).magnitude * 0.5f + Radius;

        public Bounds WorldBounds
        {
            get
            {
                if (IsBox)
                {
                    Vector3 e = new Vector3(
                        Math.Abs(AxisX.x) * Half.x + Math.Abs(AxisY.x) * Half.y + Math.Abs(AxisZ.x) * Half.z,
                        Math.Abs(AxisX.y) * Half.x + Math.Abs(AxisY.y) * Half.y + Math.Abs(AxisZ.y) * Half.z,
                        Math.Abs(AxisX.z) * Half.x + Math.Abs(AxisY.z) * Half.y + Math.Abs(AxisZ.z) * Half.z);
                    return new Bounds(Center, e * 2f);
                }
                Bounds b = new Bounds(A, Vector3.one * Radius * 2f);
                b.Encapsulate(new Bounds(B, Vector3.one * Radius * 2f));
                return b;
            }
        }

        public Vector3 ToLocal(Vector3 p)
        {
            Vector3 d = p - Center;
            return new Vector3(Vector3.Dot(d, AxisX), Vector3.Dot(d, AxisY), Vector3.Dot(d, AxisZ));
        }
        public Vector3 ToWorld(Vector3 l) => Center + AxisX * l.x + AxisY * l.y + AxisZ * l.z;

        public Vector3 BoxClosest(Vector3 p)
        {
            Vector3 l = ToLocal(p);
            l = new Vector3(Mathf.Clamp(l.x, -Half.x, Half.x), Mathf.Clamp(l.y, -Half.y, Half.y), Mathf.Clamp(l.z, -Half.z, Half.z));
            return ToWorld(l);
        }

        // The closest point of the shape (surface or inside) to p.
        public Vector3 ClosestPoint(Vector3 p)
        {
            if (IsBox) return BoxClosest(p);
            Vector3 c = PhysicsGeometry.ClosestOnSegment(A, B, p);
            Vector3 d = p - c;
            float m = d.magnitude;
            if (m <= Radius) return p;
            return c + d / m * Radius;
        }
    }

    internal static class PhysicsGeometry
    {
        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len = Vector3.Dot(ab, ab);
            if (len < 1e-12f) return a;
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
            return a + ab * t;
        }

        public static void ClosestSegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            if (a <= 1e-12f && e <= 1e-12f) { c1 = p1; c2 = p2; return; }
            if (a <= 1e-12f)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 1e-12f)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom != 0f ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Mathf.Clamp01((b - c) / a); }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        // Closest points between a segment and a box (the distance to a convex set is convex along the segment).
        public static void ClosestSegmentBox(Vector3 a, Vector3 b, PhysicsShape box, out Vector3 onSegment, out Vector3 onBox)
        {
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                Vector3 p1 = Vector3.LerpUnclamped(a, b, m1), p2 = Vector3.LerpUnclamped(a, b, m2);
                float d1 = (box.BoxClosest(p1) - p1).sqrMagnitude, d2 = (box.BoxClosest(p2) - p2).sqrMagnitude;
                if (d1 < d2) hi = m2; else lo = m1;
            }
            onSegment = Vector3.LerpUnclamped(a, b, (lo + hi) * 0.5f);
            onBox = box.BoxClosest(onSegment);
        }

        private static bool BoxBoxSat(PhysicsShape a, PhysicsShape b, out Vector3 axisOut, out float depth)
        {
            Vector3[] aa = { a.AxisX, a.AxisY, a.AxisZ };
            Vector3[] ba = { b.AxisX, b.AxisY, b.AxisZ };
            Vector3 t = b.Center - a.Center;
            depth = float.PositiveInfinity;
            axisOut = Vector3.up;
            for (int k = 0; k < 15; k++)
            {
                Vector3 axis;
                if (k < 3) axis = aa[k];
                else if (k < 6) axis = ba[k - 3];
                else axis = Vector3.Cross(aa[(k - 6) / 3], ba[(k - 6) % 3]);
                float len = axis.magnitude;
                if (len < 1e-6f) continue;
                axis /= len;
                float ra = Math.Abs(Vector3.Dot(a.AxisX, axis)) * a.Half.x + Math.Abs(Vector3.Dot(a.AxisY, axis)) * a.Half.y + Math.Abs(Vector3.Dot(a.AxisZ, axis)) * a.Half.z;
                float rb = Math.Abs(Vector3.Dot(b.AxisX, axis)) * b.Half.x + Math.Abs(Vector3.Dot(b.AxisY, axis)) * b.Half.y + Math.Abs(Vector3.Dot(b.AxisZ, axis)) * b.Half.z;
                float dist = Vector3.Dot(t, axis);
                float overlap = ra + rb - Math.Abs(dist);
                if (overlap < 0f) return false;
                if (overlap < depth)
                {
                    depth = overlap;
                    // Points from b towards a.
                    axisOut = dist > 0f ? -axis : axis;
                }
            }
            return true;
        }

        public static bool Overlaps(PhysicsShape a, PhysicsShape b)
        {
            if (a.IsBox && b.IsBox) return BoxBoxSat(a, b, out _, out _);
            if (a.IsBox || b.IsBox)
            {
                PhysicsShape box = a.IsBox ? a : b, seg = a.IsBox ? b : a;
                ClosestSegmentBox(seg.A, seg.B, box, out Vector3 ps, out Vector3 pb);
                return (ps - pb).sqrMagnitude <= seg.Radius * seg.Radius;
            }
            ClosestSegmentSegment(a.A, a.B, b.A, b.B, out Vector3 c1, out Vector3 c2);
            float r = a.Radius + b.Radius;
            return (c1 - c2).sqrMagnitude <= r * r;
        }

        // The direction and distance that move a out of b; false when they do not overlap.
        public static bool Penetration(PhysicsShape a, PhysicsShape b, out Vector3 direction, out float distance)
        {
            direction = Vector3.zero;
            distance = 0f;
            if (a.IsBox && b.IsBox)
            {
                if (!BoxBoxSat(a, b, out Vector3 axis, out float depth)) return false;
                direction = axis;
                distance = depth;
                return depth > 0f;
            }
            if (!a.IsBox && !b.IsBox)
            {
                ClosestSegmentSegment(a.A, a.B, b.A, b.B, out Vector3 c1, out Vector3 c2);
                Vector3 d = c1 - c2;
                float m = d.magnitude;
                float r = a.Radius + b.Radius;
                if (m >= r) return false;
                direction = m > 1e-6f ? d / m : FallbackDirection(a.Center - b.Center);
                distance = r - m;
                return true;
            }
            bool aIsBox = a.IsBox;
            PhysicsShape box = aIsBox ? a : b, seg = aIsBox ? b : a;
            ClosestSegmentBox(seg.A, seg.B, box, out Vector3 ps, out Vector3 pb);
            Vector3 delta = ps - pb;
            float dist = delta.magnitude;
            Vector3 dir;
            float pen;
            if (dist > 1e-6f)
            {
                if (dist >= seg.Radius) return false;
                dir = delta / dist;
                pen = seg.Radius - dist;
            }
            else
            {
                // Inside the box: leave through the nearest face.
                Vector3 l = box.ToLocal(ps);
                float ex = box.Half.x - Math.Abs(l.x), ey = box.Half.y - Math.Abs(l.y), ez = box.Half.z - Math.Abs(l.z);
                if (ex <= ey && ex <= ez) { dir = box.AxisX * (l.x >= 0f ? 1f : -1f); pen = ex + seg.Radius; }
                else if (ey <= ez) { dir = box.AxisY * (l.y >= 0f ? 1f : -1f); pen = ey + seg.Radius; }
                else { dir = box.AxisZ * (l.z >= 0f ? 1f : -1f); pen = ez + seg.Radius; }
            }
            direction = aIsBox ? -dir : dir;
            distance = pen;
            return true;
        }

        private static Vector3 FallbackDirection(Vector3 d) => d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;

        // Ray against a shape; false when the origin starts inside it or it is missed.
        public static bool Raycast(PhysicsShape s, Vector3 origin, Vector3 dir, float maxDistance, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if (s.IsBox)
            {
                Vector3 o = s.ToLocal(origin);
                Vector3 d = new Vector3(Vector3.Dot(dir, s.AxisX), Vector3.Dot(dir, s.AxisY), Vector3.Dot(dir, s.AxisZ));
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1;
                float sign = 1f;
                for (int i = 0; i < 3; i++)
                {
                    float h = s.Half[i];
                    if (Math.Abs(d[i]) < 1e-12f)
                    {
                        if (o[i] < -h || o[i] > h) return false;
                        continue;
                    }
                    float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
                    float n = -1f;
                    if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; n = 1f; }
                    if (t1 > tmin) { tmin = t1; axis = i; sign = n; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) return false;
                }
                if (tmin < 0f || tmin > maxDistance || axis < 0) return false;
                t = tmin;
                Vector3 ax = axis == 0 ? s.AxisX : axis == 1 ? s.AxisY : s.AxisZ;
                normal = ax * sign;
                return true;
            }
            // Segment with radius: the nearest of the two caps and the side.
            float best = float.PositiveInfinity;
            Vector3 bestNormal = Vector3.zero;
            if (SphereHit(s.A, s.Radius, origin, dir, out float ta) && ta < best) { best = ta; bestNormal = (origin + dir * ta - s.A).normalized; }
            if (SphereHit(s.B, s.Radius, origin, dir, out float tb) && tb < best) { best = tb; bestNormal = (origin + dir * tb - s.B).normalized; }
            Vector3 axisV = s.B - s.A;
            float len = axisV.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = axisV / len;
                Vector3 oc = origin - s.A;
                Vector3 dPerp = dir - u * Vector3.Dot(dir, u);
                Vector3 oPerp = oc - u * Vector3.Dot(oc, u);
                float qa = Vector3.Dot(dPerp, dPerp), qb = 2f * Vector3.Dot(dPerp, oPerp), qc = Vector3.Dot(oPerp, oPerp) - s.Radius * s.Radius;
                if (qa > 1e-12f && qc > 0f)
                {
                    float disc = qb * qb - 4f * qa * qc;
                    if (disc >= 0f)
                    {
                        float tc = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
                        if (tc >= 0f && tc < best)
                        {
                            Vector3 p = origin + dir * tc;
                            float along = Vector3.Dot(p - s.A, u);
                            if (along >= 0f && along <= len)
                            {
                                best = tc;
                                bestNormal = (p - (s.A + u * along)).normalized;
                            }
                        }
                    }
                }
            }
            if (float.IsPositiveInfinity(best) || best > maxDistance) return false;
            // Started inside the capsule or sphere.
            Vector3 core = ClosestOnSegment(s.A, s.B, origin);
            if ((origin - core).sqrMagnitude < s.Radius * s.Radius) return false;
            t = best;
            normal = bestNormal;
            return true;
        }

        private static bool SphereHit(Vector3 c, float r, Vector3 o, Vector3 d, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) return false;
            return true;
        }

        // Sweeps a shape along dir and finds the first contact with target (not one it starts in).
        public static bool Sweep(PhysicsShape cast, Vector3 dir, float maxDistance, PhysicsShape target, out float hitDistance, out bool startsInside)
        {
            hitDistance = 0f;
            startsInside = Overlaps(cast, target);
            if (startsInside) return true;
            // Broad phase: the cast's bounding sphere against the target's.
            float reach = cast.BoundingRadius + target.BoundingRadius;
            Vector3 m = cast.Center - target.Center;
            float b = Vector3.Dot(m, dir);
            float c = Vector3.Dot(m, m) - reach * reach;
            float disc = b * b - c;
            if (disc < 0f) return false;
            float root = (float)Math.Sqrt(disc);
            float t0 = Math.Max(0f, -b - root), t1 = Math.Min(maxDistance, -b + root);
            if (t0 > t1) return false;
            float smallest = cast.IsBox ? Math.Min(cast.Half.x, Math.Min(cast.Half.y, cast.Half.z)) : cast.Radius;
            float targetSmall = target.IsBox ? Math.Min(target.Half.x, Math.Min(target.Half.y, target.Half.z)) : target.Radius;
            float step = Math.Max(0.005f, Math.Max(smallest, targetSmall) * 0.5f);
            int steps = Math.Min(4000, (int)Math.Ceiling((t1 - t0) / step) + 1);
            step = steps > 1 ? (t1 - t0) / (steps - 1) : 0f;
            float prev = t0;
            // The first contact is found by testing overlap at evenly spaced distances, at most
            // 4000 of them, and then halving the last gap 24 times, rather than computed directly
            // as Unity's sweeps do; hitDistance is the overlapping end of the final halved
            // interval.
            for (int i = 0; i < steps; i++)
            {
                float t = t0 + step * i;
                if (Overlaps(cast.Translated(dir * t), target))
                {
                    float lo = i == 0 ? t0 : prev, hi = t;
                    for (int k = 0; k < 24; k++)
                    {
                        float mid = (lo + hi) * 0.5f;
                        if (Overlaps(cast.Translated(dir * mid), target)) hi = mid; else lo = mid;
                    }
                    hitDistance = hi;
                    return true;
                }
                prev = t;
            }
            return false;
        }
    }
}
