/*
 * Fits a three-piece eye frame, two lenses and a bridge between them, to detected eyes and the
 * face surface. TryFit orders the three renderers by their centre x in anchor space and treats the
 * middle one as the bridge only when both outer pieces are at least twice as tall. Each lens is
 * scaled to its eye, turned along the eye's horizontal normal and pushed out past the eye and the
 * nearby face. Each lens then reports an attachment point shifted toward the other lens. A new
 * square tube is built between those points, lifted off the face where needed, and replaces the
 * bridge's mesh. The fitting is done in the anchor's local space, and the results are converted to
 * world or mesh space at the end.
 */
using System;
using UnityEngine;

namespace CallaDex.Cosmetics
{
    /// <summary>안경 세트(렌즈 + 브리지 + 렌즈)를 찾은 눈 위치와 얼굴 표면에 맞춘다.</summary>
    internal static class CosmeticEyeFrameFitter
    {
        /// <summary>
        /// Returns false and changes nothing when the set is not exactly three renderers, an eye is
        /// missing, the scale is not positive, a mesh is missing or the height test fails. Once the
        /// lenses are fitted, it returns true.
        /// </summary>
        internal static bool TryFit(Transform root, Transform anchor,
            CosmeticEyeLandmarks.Eye left, CosmeticEyeLandmarks.Eye right,
            CosmeticFaceSurface face, float scale)
        {
            var renderers = root.GetComponentsInChildren<MeshRenderer>(true);
            if (renderers.Length != 3 || left == null || right == null || scale <= 0f)
                return false;
            // After sorting, index 0 is the lower-x lens, 1 the bridge and 2 the higher-x lens.
            // This matches TryFind, whose left eye has the smaller x.
            Array.Sort(renderers, (a, b) =>
                BoundsInAnchor(a, anchor).center.x.CompareTo(BoundsInAnchor(b, anchor).center.x));
            var bridgeFilter = renderers[1].GetComponent<MeshFilter>();
            if (bridgeFilter == null || bridgeFilter.sharedMesh == null
                || renderers[0].GetComponent<MeshFilter>()?.sharedMesh == null
                || renderers[2].GetComponent<MeshFilter>()?.sharedMesh == null)
                return false;
            var center = BoundsInAnchor(renderers[1], anchor);
            // A 0.4-tall bridge, for example, needs both lenses to be at least 0.8 tall.
            if (BoundsInAnchor(renderers[0], anchor).size.y < center.size.y * 2f
                || BoundsInAnchor(renderers[2], anchor).size.y < center.size.y * 2f)
                return false;
            var leftLens = FitLens(renderers[0], anchor, left, face, scale, true);
            var rightLens = FitLens(renderers[2], anchor, right, face, scale, false);
            // The tube's half-width is 4.5% of the taller eye, times scale; eye heights of 0.2 and
            // 0.22 at scale 1 give 0.0099.
            var radius = Mathf.Max(left.Height, right.Height) * 0.045f * scale;
            // The bridge is computed in anchor space; this matrix carries its vertices into the
            // bridge transform's local space.
            var mesh = Bridge(leftLens, rightLens, radius, face.Front,
                bridgeFilter.transform.worldToLocalMatrix * anchor.localToWorldMatrix);
            bridgeFilter.sharedMesh = mesh;
            bridgeFilter.gameObject.AddComponent<CosmeticOwnedMesh>().Own(mesh);
            return true;
        }

        /// <summary>
        /// Scales, turns and moves one lens, then returns in anchor space the point where the
        /// bridge should meet it. The scale multiplies the current local scale, so the result
        /// depends on the pose the lens already has.
        /// </summary>
        private static Vector3 FitLens(MeshRenderer renderer, Transform anchor,
            CosmeticEyeLandmarks.Eye eye, CosmeticFaceSurface face, float scale, bool left)
        {
            var before = BoundsInAnchor(renderer, anchor);
            var height = eye.Height * 1.18f * scale;
            // Makes the lens's anchor-space height 1.18 × eye height × scale; a 0.5-tall lens on a
            // 0.3-tall eye at scale 1 is scaled by 0.354 / 0.5 = 0.708.
            renderer.transform.localScale *= height / before.size.y;
            // Only the horizontal part of the eye normal is used, so the lens turns sideways but
            // does not tilt up or down.
            var normal = new Vector3(eye.Normal.x, 0, eye.Normal.z).normalized;
            var fromAnchor = anchor.forward;
            var toAnchor = anchor.TransformDirection(normal);
            // The turn from anchor forward to the eye normal is taken in world space and applied
            // on top of the lens's current rotation.
            renderer.transform.rotation = Quaternion.FromToRotation(fromAnchor, toAnchor) * renderer.transform.rotation;
            var lensBounds = renderer.GetComponent<MeshFilter>().sharedMesh.bounds;
            var matrix = anchor.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
            var lensCenter = matrix.MultiplyPoint3x4(lensBounds.center);
            // This is half the lens box's depth along the normal: the sum of each rotated, scaled
            // extent projected onto it. That lets the back of the lens, not its centre, rest in
            // front of the eye.
            var targetCenterRadius = Mathf.Abs(Vector3.Dot(normal, matrix.MultiplyVector(Vector3.right * lensBounds.extents.x)))
                + Mathf.Abs(Vector3.Dot(normal, matrix.MultiplyVector(Vector3.up * lensBounds.extents.y)))
                + Mathf.Abs(Vector3.Dot(normal, matrix.MultiplyVector(Vector3.forward * lensBounds.extents.z)));
            // The centre sits in front of the eye's farthest point by that half depth plus 3.5% of
            // the eye height.
            var targetCenter = eye.Center + normal * (eye.Surface + targetCenterRadius + eye.Height * 0.035f);
            renderer.transform.position += anchor.TransformVector(targetCenter - lensCenter);
            // ‘눈 표면 + 고정 여유’만으로는 렌즈가 주변 얼굴을 파고들 수 있어 얼굴 표면과의 간격을 따로 확보한다.
            var faceClearance = normal * face.Clearance(renderer.transform, anchor, normal, eye.Height * 0.035f);
            renderer.transform.position += anchor.TransformVector(faceClearance);
            targetCenter += faceClearance;
            var after = BoundsInAnchor(renderer, anchor);
            // For a normal of +z, Cross(up, normal) is +x, so the left lens's point moves +x and
            // the right lens's moves −x, each by 0.38 of the fitted lens height.
            var outward = Vector3.Cross(Vector3.up, normal).normalized * (left ? 1f : -1f);
            return targetCenter + outward * after.size.y * 0.38f;
        }

        /// <summary>
        /// Builds a square tube of 33 rings along the line from start to end. front gives the
        /// face's forward limit at an (x, y), and middle rings clear it by 1.5 radii. Each of the
        /// 32 spans adds 4 quads, or 24 indices, and the two end caps add 12, so the total is 32 ×
        /// 24 + 12 = 780 indices.
        /// </summary>
        private static Mesh Bridge(Vector3 start, Vector3 end, float radius, Func<float, float, float> front, Matrix4x4 toLocal)
        {
            const int steps = 32;
            var profile = new Vector3[steps + 1];
            for (var i = 0; i <= steps; i++)
            {
                var t = i / (float)steps;
                var point = Vector3.Lerp(start, end, t);
                // Samples a 3 × 3 grid across the tube's width and height and keeps the highest
                // face front; a non-finite result leaves the point on the straight line.
                var neededFront = float.NegativeInfinity;
                for (var y = -1; y <= 1; y++)
                    for (var side = -1; side <= 1; side++)
                        neededFront = Mathf.Max(neededFront, front(point.x + side * radius, point.y + y * radius));
                // 양 끝은 렌즈에 붙여 두고, 사이 점만 얼굴 앞으로 띄운다.
                if (i > 0 && i < steps && float.IsFinite(neededFront))
                    point.z = Mathf.Max(point.z, neededFront + radius * 1.5f);
                profile[i] = point;
            }
            var vertices = new Vector3[(steps + 1) * 4];
            var triangles = new int[steps * 24 + 12];
            var n = 0;
            for (var i = 0; i <= steps; i++)
            {
                // Uses a central difference along the profile, one-sided at the two ends. Crossing
                // it with up gives the sideways half-width vector of the ring.
                var tangent = profile[Mathf.Min(i + 1, steps)] - profile[Mathf.Max(0, i - 1)];
                var cross = Vector3.Cross(tangent.normalized, Vector3.up).normalized * radius;
                var up = Vector3.up * radius;
                vertices[i * 4] = toLocal.MultiplyPoint3x4(profile[i] + up + cross);
                vertices[i * 4 + 1] = toLocal.MultiplyPoint3x4(profile[i] - up + cross);
                vertices[i * 4 + 2] = toLocal.MultiplyPoint3x4(profile[i] - up - cross);
                vertices[i * 4 + 3] = toLocal.MultiplyPoint3x4(profile[i] + up - cross);
                if (i == steps) continue;
                for (var k = 0; k < 4; k++)
                {
                    // Joins corners k and k + 1 of ring i to the same corners of ring i + 1 with
                    // two triangles.
                    var a = i * 4 + k; var b = i * 4 + (k + 1) % 4;
                    var c = a + 4; var d = b + 4;
                    triangles[n++] = a; triangles[n++] = b; triangles[n++] = c;
                    triangles[n++] = b; triangles[n++] = d; triangles[n++] = c;
                }
            }
            // End caps close the first ring and the last ring.
            triangles[n++] = 0; triangles[n++] = 2; triangles[n++] = 1;
            triangles[n++] = 0; triangles[n++] = 3; triangles[n++] = 2;
            var lastStart = steps * 4;
            triangles[n++] = lastStart; triangles[n++] = lastStart + 1; triangles[n++] = lastStart + 2;
            triangles[n++] = lastStart; triangles[n++] = lastStart + 2; triangles[n++] = lastStart + 3;
            var all = new Mesh { name = "Cosmetic fitted eye frame", vertices = vertices, triangles = triangles };
            all.RecalculateNormals();
            all.RecalculateBounds();
            return all;
        }

        /// <summary>
        /// Axis-aligned box in anchor space around all eight transformed corners of the mesh
        /// bounds, so rotation and scale count. A renderer without a mesh gives a zero-size box at
        /// the origin.
        /// </summary>
        private static Bounds BoundsInAnchor(MeshRenderer renderer, Transform anchor)
        {
            var mesh = renderer.GetComponent<MeshFilter>()?.sharedMesh;
            if (mesh == null) return default;
            var matrix = anchor.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
            var box = mesh.bounds;
            var bounds = new Bounds(matrix.MultiplyPoint3x4(box.center), Vector3.zero);
            for (var corner = 0; corner < 8; corner++)
            {
                bounds.Encapsulate(matrix.MultiplyPoint3x4(box.center + Vector3.Scale(box.extents, new Vector3(
                    (corner & 1) == 0 ? -1f : 1f,
                    (corner & 2) == 0 ? -1f : 1f,
                    (corner & 4) == 0 ? -1f : 1f))));
            }
            return bounds;
        }
    }
}
