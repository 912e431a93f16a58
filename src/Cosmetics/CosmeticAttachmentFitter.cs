/*
 * Scales and places a head, face or back cosmetic under a bone of a skinned character. TryFit
 * turns the model and anchor scales into per-axis units, then asks Measure for a Shape of the
 * anchor region in that bone's bind-pose space. The Shape is built from vertices whose strongest
 * weight lands on the measured bones, and it is cached per mesh, bone, bone set and texture
 * signature. TryFit sizes the item from the measured width, takes its anchor-space bounds, then
 * picks a slot-specific target: the crown for heads; the eye frame, a tilted forehead or the front
 * depth for faces; and the rear surface for backs.
 */
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

namespace CallaDex.Cosmetics
{
    // 캐릭터와 아이템 에셋의 제작 비율이 달라도 기준 신체형에서 일정한 크기·자리로 나오게 맞추는 계산이다.
    internal static class CosmeticAttachmentFitter
    {
        /// <summary>
        /// Back items divide the measured body width by this value, so a body this wide gives a
        /// scale factor of 1.
        /// </summary>
        private const float ReferenceTorsoWidth = 0.45f;
        private const float ReferenceFaceHeight = 0.14f;
        /// <summary>
        /// Subtracted from the authored back height, so an AttachmentPosition.y equal to this value
        /// leaves the item at 75% of body height.
        /// </summary>
        private const float ReferenceBackHeight = 0.04f;
        /// <summary>
        /// Smallest size or gap treated as nonzero by Positive, the flat-bounds checks and the
        /// crown-height check.
        /// </summary>
        private const float Epsilon = 0.000001f;

        /// <summary>
        /// Only successful measurements are stored, so a mesh that fails is measured again on every
        /// call.
        /// </summary>
        private static readonly Dictionary<(Mesh mesh, int bone, string part), Shape> shapes = new Dictionary<(Mesh mesh, int bone, string part), Shape>();

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetCache()
        {
            // Runs at subsystem registration, so Shape entries measured in an earlier play session
            // aren't reused when the static dictionary survives.
            shapes.Clear();
        }

        /// <summary>
        /// Returns false for any slot but Head, Face and Back, or when skin, model or anchor is
        /// null; item and attachment must be non-null, since they are read without checks.
        /// </summary>
        public static bool TryFit(
            SkinnedMeshRenderer skin, Transform model, Transform anchor, Transform attachment,
            CosmeticItemDefinition item, CosmeticAttachmentProfile profile)
        {
            var head = item.Slot == CosmeticSlot.Head;
            var face = item.Slot == CosmeticSlot.Face;
            if ((!head && !face && item.Slot != CosmeticSlot.Back) || skin == null || model == null || anchor == null)
            {
                return false;
            }

            // Example: a model lossyScale of (2,2,2) and an anchor lossyScale of (0.5,0.5,0.5)
            // give (4,4,4); a zero anchor axis yields 0, which fails the Positive check next.
            var unit = ModelUnits(model, anchor);
            if (!Positive(unit))
            {
                return false;
            }

            // Face items take the head measurement as well, since eyes, crown and face surface
            // exist only in a head Shape.
            var shape = Measure(skin, anchor, head || face);
            if (shape == null)
            {
                return false;
            }

            var originalPosition = attachment.localPosition;
            var originalScale = attachment.localScale;
            var reference = head || face ? 0.71f : ReferenceTorsoWidth;
            // Example for a back item: a measured width of 0.9 with unit.x 1 gives 0.9/0.45 = 2.0,
            // while a width of 1.35 would give 3.0 and be clamped to 2.5.
            var scaleFactor = Mathf.Clamp(shape.Width / unit.x / reference, 0.35f, 2.5f);
            // Zeroing the position first makes the bounds taken next describe the item at no
            // offset, so each target below works as a plain shift of those bounds.
            attachment.localPosition = Vector3.zero;
            // Final scale is the item's per-axis scale, times the model units, times the fit
            // factor, times the profile's slot scale (1 when there is no profile).
            attachment.localScale = Vector3.Scale(item.AttachmentScale, unit) * scaleFactor
                * (profile != null ? profile.FitScale(item.Slot) : 1f);

            // Fails when the scale collapses or no renderer mesh yields finite, non-flat bounds;
            // position and scale go back to their values from before the call.
            if (!Positive(attachment.localScale) || !TryAttachmentBounds(attachment, anchor, out var local))
            {
                attachment.localPosition = originalPosition;
                attachment.localScale = originalScale;
                return false;
            }

            Vector3 target;
            if (head)
            {
                // 관이 머리에 묻히지 않도록 정수리에서 조금 올린다.
                var topLift = Mathf.Min(
                    shape.Bounds.size.y * 0.06f, local.size.y * 0.18f);
                // This moves the bottom centre of the item's bounds onto the crown, then lowers it
                // by topLift; for a 0.25-tall head and a 0.1-tall item the lift is min(0.015,
                // 0.018) = 0.015.
                target = shape.Crown - new Vector3(local.center.x, local.min.y + topLift, local.center.z);
                // Only x takes the authored offset, scaled to model units; height and depth come
                // from the crown alone.
                target.x += item.AttachmentPosition.x * unit.x;
            }
            else if (face)
            {
                var fitScale = profile != null ? profile.FitScale(item.Slot) : 1f;
                // An authored height above 0.19 selects forehead placement instead of eye-level
                // placement.
                var automaticForehead = item.AttachmentPosition.y > 0.19f;
                // 눈 높이에 쓰는 아이템은 찾아낸 두 눈에 테를 맞춘다.
                if (!automaticForehead && shape.LeftEye != null
                    && CosmeticEyeFrameFitter.TryFit(
                        attachment, anchor, shape.LeftEye, shape.RightEye, shape.Face, fitScale * item.AttachmentScale.y))
                {
                    // Once the eye-frame fit succeeds, only the profile offset is written as the
                    // position; the bounds measured above and the target are not used.
                    attachment.localPosition = Vector3.Scale(
                        profile != null ? profile.FitOffset(item.Slot) : Vector3.zero, unit);
                    return true;
                }

                // Without eyes, the eye line falls back to 38% of head height, e.g. 0.095 for a
                // head from 0 to 0.25.
                var y = shape.LeftEye != null ? (shape.LeftEye.Center.y + shape.RightEye.Center.y) * 0.5f
                                              : shape.Bounds.min.y + shape.Bounds.size.y * 0.38f;
                // Example: eyes at 0.1 and a crown at 0.25 give 0.1 + 0.68 × 0.15 = 0.202.
                y = automaticForehead ? Mathf.Lerp(y, shape.Crown.y, 0.68f) : y;
                // Keeps the height between 25% and 92% of head height, i.e. 0.0625 to 0.23 for a
                // 0.25 head, so 0.202 passes unchanged.
                y = Mathf.Clamp(
                    y, shape.Bounds.min.y + shape.Bounds.size.y * 0.25f,
                    shape.Bounds.max.y - shape.Bounds.size.y * 0.08f);
                // 이마 높이로 올린 아이템은 이마 곡면에 기울여 붙인다.
                if (automaticForehead
                    && TryForeheadFit(
                        shape, attachment, anchor, shape.Crown.x, y, item.AttachmentPosition.x * unit.x,
                        out target))
                {
                    // Reached only when the forehead fit succeeds; its rotation stays on the
                    // attachment, and the profile offset is added to its position.
                    attachment.localPosition = target + Vector3.Scale(
                        profile != null ? profile.FitOffset(item.Slot) : Vector3.zero, unit);
                    return true;
                }

                // 넓은 아이템이 얼굴 옆으로 파고들지 않도록 아이템 크기만큼 넓힌 영역의 최대 전면 깊이를 쓴다.
                var front = FrontFootprint(shape, shape.Crown.x, y, local);
                // Gap of 1.5% of head width between the face and the item's rear face.
                var clearance = shape.Width * 0.015f;
                // Centres the item on the head centreline plus the authored x offset, and puts its
                // lowest z, its rear, just in front of the face.
                target = new Vector3(shape.Crown.x + item.AttachmentPosition.x * unit.x - local.center.x,
                    y - local.center.y,
                    front + clearance - local.min.z);
            }
            else
            {
                // Example: a body from 0 to 1.2 with an authored y of 0.04 gives 0.9; each extra
                // authored unit moves it by unit.y × scaleFactor.
                var height = shape.Bounds.min.y + shape.Bounds.size.y * 0.75f
                    + (item.AttachmentPosition.y - ReferenceBackHeight) * unit.y * scaleFactor;
                // With face false, Surface returns a low z quantile, so this is the rear of the
                // torso at that height.
                var front = Surface(shape, height, false);
                // Puts the item's highest z, its front, 1.5% of body width behind the rear
                // surface.
                target = new Vector3(shape.Bounds.center.x + item.AttachmentPosition.x * unit.x - local.center.x,
                    height - local.center.y, front - shape.Width * 0.015f - local.max.z);
            }

            // Profile offsets are authored in model units and are converted per axis, like
            // AttachmentPosition.
            target += Vector3.Scale(
                profile != null ? profile.FitOffset(item.Slot) : Vector3.zero, unit);
            // A non-finite target puts the original position and scale back, so the attachment
            // isn't left at the zeroed position or the new scale.
            if (!Finite(target))
            {
                attachment.localPosition = originalPosition;
                attachment.localScale = originalScale;
                return false;
            }

            attachment.localPosition = target;
            return true;
        }

        /// <summary>
        /// Returns null when the mesh isn't readable, the anchor isn't one of the skin's bones or
        /// has no bindpose, the weights don't match the vertices, or too few usable points remain.
        /// </summary>
        private static Shape Measure(SkinnedMeshRenderer skin, Transform anchor, bool head)
        {
            var mesh = skin.sharedMesh;
            if (mesh == null || !mesh.isReadable)
            {
                return null;
            }
            var bones = skin.bones;
            var target = System.Array.IndexOf(bones, anchor);
            var bindposes = mesh.bindposes;
            if (target < 0 || target >= bindposes.Length)
            {
                return null;
            }

            var broadParts = new bool[bones.Length];
            var headParts = new bool[bones.Length];
            var bodyBones = new List<int>();
            for (var i = 0; i < bones.Length; i++)
            {
                var name = bones[i] != null ? bones[i].name : string.Empty;
                // A head measures only the anchor bone itself, while a body measures the bones
                // with these fixed names.
                broadParts[i] = head
                    ? i == target
                    : (name == "Hips" || name == "Spine" || name == "Chest"
                        || name == "UpperChest" || name == "Body_03");
                // IsChildOf also holds for the anchor itself, so eye candidates include vertices
                // driven by the anchor or any bone below it.
                headParts[i] = head && bones[i] != null && bones[i].IsChildOf(anchor);
                if (broadParts[i])
                {
                    bodyBones.Add(i);
                }
            }

            // Heads add one entry per material slot, so renderers that share a mesh but differ in
            // textures get separate cache entries, since the eye search reads the materials.
            var materialSignature = string.Empty;
            if (head)
            {
                foreach (var material in skin.sharedMaterials)
                {
                    materialSignature += ":"
                        + (material != null && material.mainTexture != null
                            ? material.mainTexture.GetEntityId().ToString() : "none");
                }
            }
            // Example: a body with measured bones 0 and 3 under anchor 2 uses the key (mesh, 2,
            // "0,3").
            var key = (mesh, target, string.Join(",", bodyBones) + materialSignature);
            if (shapes.TryGetValue(key, out var cached))
            {
                return cached;
            }

            var vertices = mesh.vertices;
            // The weights are stored flat in vertex order, and influences gives each vertex's
            // count; influenceCursor walks the flat array in step.
            var influences = mesh.GetBonesPerVertex();
            var weights = mesh.GetAllBoneWeights();
            if (influences.Length != vertices.Length)
            {
                return null;
            }

            // 가장 큰 가중치를 받는 본이 측정 대상인 정점만 쓴다.
            var localToHead = bindposes[target];
            var covered = new List<Vector3>();
            var points = new Vector3[vertices.Length];
            var normals = new Vector3[vertices.Length];
            var eyeLocal = new bool[vertices.Length];
            var eyeCandidate = new bool[vertices.Length];
            var meshNormals = mesh.normals;
            // The inverse transpose keeps normals perpendicular to the surface when the bindpose
            // has non-uniform scale.
            var normalMatrix = localToHead.inverse.transpose;
            var influenceCursor = 0;
            for (var vertex = 0; vertex < influences.Length; vertex++)
            {
                points[vertex] = localToHead.MultiplyPoint3x4(vertices[vertex]);
                if (meshNormals.Length == vertices.Length)
                {
                    normals[vertex] = normalMatrix.MultiplyVector(meshNormals[vertex]).normalized;
                }

                // A tie keeps the first bone listed; a vertex whose weights are all zero keeps -1
                // and joins neither set.
                int strongestBone = -1;
                float strongest = 0f;
                for (var influence = 0; influence < influences[vertex]; influence++)
                {
                    // Running past the weight array means the counts and weights disagree, so the
                    // whole measurement fails.
                    if (influenceCursor >= weights.Length)
                    {
                        return null;
                    }
                    var weight = weights[influenceCursor++];
                    if (weight.weight > strongest)
                    {
                        strongest = weight.weight;
                        strongestBone = weight.boneIndex;
                    }
                }
                if (strongestBone >= 0 && strongestBone < headParts.Length)
                {
                    eyeCandidate[vertex] = headParts[strongestBone];
                }

                if (strongestBone >= 0 && strongestBone < broadParts.Length && broadParts[strongestBone])
                {
                    var point = localToHead.MultiplyPoint3x4(vertices[vertex]);
                    if (Finite(point))
                    {
                        covered.Add(point);
                        // eyeLocal marks vertices that are both measured and finite; it drives
                        // triangle selection and the eye search.
                        eyeLocal[vertex] = true;
                    }
                }
            }

            // With fewer than three points there is no usable volume.
            if (covered.Count < 3)
            {
                return null;
            }

            var body = new Bounds(covered[0], Vector3.zero);
            foreach (var point in covered)
            {
                body.Encapsulate(point);
            }
            // Bounds that are flat on any axis would make later width ratios divide by zero.
            if (body.size.x <= Epsilon || body.size.y <= Epsilon || body.size.z <= Epsilon)
            {
                return null;
            }

            // 떨어진 머리 부품이 폭을 키우지 않도록 측정 정점이 둘 이상인 삼각형만 사용한다.
            var surface = new List<Vector3>();
            // Face triangles are those touching any vertex under the anchor, stored as point
            // triples rather than indices.
            var face = new List<Vector3>();
            var triangles = mesh.triangles;
            for (var i = 0; i + 2 < triangles.Length; i += 3)
            {
                var a = triangles[i];
                var b = triangles[i + 1];
                var c = triangles[i + 2];
                if (head && (eyeCandidate[a] || eyeCandidate[b] || eyeCandidate[c]))
                {
                    face.Add(points[a]);
                    face.Add(points[b]);
                    face.Add(points[c]);
                }
                // Triangles with only one measured vertex are dropped, so stray connecting faces
                // don't enter the surface.
                if ((eyeLocal[a] ? 1 : 0) + (eyeLocal[b] ? 1 : 0) + (eyeLocal[c] ? 1 : 0) >= 2)
                {
                    surface.Add(points[a]);
                    surface.Add(points[b]);
                    surface.Add(points[c]);
                }
            }
            // For a body this raw box is final; a head replaces Bounds, Width and Crown below.
            var measured = new Shape
            {
                Points = covered.ToArray(),
                Triangles = surface.ToArray(),
                Bounds = body,
                Width = body.size.x,
                Crown = body.center
            };
            if (head)
            {
                measured.Face = new CosmeticFaceSurface(face.ToArray());
            }
            if (head)
            {
                // The first crown is taken at the centre of the raw box; a head whose surface
                // doesn't cross that plane is rejected.
                if (!TryScalp(measured, body.center.x, out var initialCrown))
                {
                    return null;
                }
                // 두 눈을 찾았으면 두 눈 사이의 중심선에서 정수리를 다시 잰다.
                CosmeticEyeLandmarks.TryFind(
                    mesh, skin.sharedMaterials, points, normals, eyeLocal,
                    body, initialCrown.y,
                    out measured.LeftEye, out measured.RightEye);
                if (measured.LeftEye != null
                    && TryScalp(measured, (measured.LeftEye.Center.x + measured.RightEye.Center.x) * 0.5f,
                        out var crown))
                {
                    initialCrown = crown;
                }
                // Example: a raw bottom at 0 and a crown at 0.3 give a box centred at y 0.15 and
                // 0.3 tall, so anything above the crown is left out of the height.
                body = new Bounds(
                    new Vector3(body.center.x, (body.min.y + initialCrown.y) * 0.5f, body.center.z),
                    new Vector3(body.size.x, initialCrown.y - body.min.y, body.size.z));
                // 머리 폭과 깊이는 머리 높이 중간 띠의 정점 분위수로 잰다.
                var headPoints = covered.FindAll(point
                    => point.y >= body.min.y + body.size.y * 0.4f
                    && point.y <= body.min.y + body.size.y * 0.75f);
                // A band with fewer than three points falls back to every measured point.
                if (headPoints.Count < 3)
                {
                    headPoints = covered;
                }
                // Example with 101 points: the 3% and 97% quantiles are the 4th and 98th smallest
                // x, trimming three stray points on each side.
                var minimumX = Quantile(headPoints, 0, 0.03f);
                var maximumX = Quantile(headPoints, 0, 0.97f);
                var minimumZ = Quantile(headPoints, 2, 0.08f);
                var maximumZ = Quantile(headPoints, 2, 0.7f);
                var width = maximumX - minimumX;
                var topY = initialCrown.y;
                // A collapsed width, or a crown that isn't above the bottom, rejects the head.
                if (width <= Epsilon || topY <= body.min.y + Epsilon)
                {
                    return null;
                }
                measured.Bounds = new Bounds(
                    new Vector3((minimumX + maximumX) * 0.5f, (body.min.y + topY) * 0.5f, (minimumZ + maximumZ) * 0.5f),
                    new Vector3(width, topY - body.min.y, maximumZ - minimumZ));
                measured.Width = width;
                measured.Crown = initialCrown;
            }
            // Only reached on success, so null results are never stored.
            shapes[key] = measured;
            return measured;
        }

        // 삼각형 모서리가 x 세로면과 만나는 점 중 가장 높은 점을 정수리로 삼는다.
        private static bool TryScalp(Shape shape, float x, out Vector3 scalp)
        {
            // y starts at negative infinity; if no edge crosses the plane it stays there, and
            // Finite makes the method return false.
            scalp = new Vector3(x, float.NegativeInfinity, 0f);
            for (var t = 0; t + 2 < shape.Triangles.Length; t += 3)
            {
                for (var i = 0; i < 3; i++)
                {
                    var a = shape.Triangles[t + i];
                    var b = shape.Triangles[t + (i + 1) % 3];
                    // Skips edges that don't span x and nearly vertical-plane edges, whose
                    // interpolation would divide by almost zero.
                    if (x < Mathf.Min(a.x, b.x) || x > Mathf.Max(a.x, b.x) || Mathf.Abs(b.x - a.x) < 0.00000001f)
                    {
                        continue;
                    }
                    // Example: a = (0,0,0), b = (2,1,0) and x = 0.5 give t = 0.25 and y = 0.25.
                    var point = Vector3.Lerp(a, b, (x - a.x) / (b.x - a.x));
                    if (point.y > scalp.y) scalp = point;
                }
            }
            return Finite(scalp);
        }

        /// <summary>
        /// Face is set only for head shapes, which is what the face branch always measures.
        /// </summary>
        private static float Front(Shape shape, float x, float y)
        {
            return shape.Face.Front(x, y);
        }

        // 아이템 범위의 중심·모서리·변 중점 9곳에서 잰 얼굴 전면 깊이 중 가장 앞쪽을 쓴다.
        private static float FrontFootprint(Shape shape, float x, float y, Bounds attachment)
        {
            // The centre appears twice, at the start and again at vx = vy = 0, which doesn't
            // change the maximum.
            var front = Front(shape, x, y);
            for (var vy = -1; vy <= 1; vy++)
            {
                for (var vx = -1; vx <= 1; vx++)
                {
                    front = Mathf.Max(front, Front(
                        shape, x + vx * attachment.extents.x, y + vy * attachment.extents.y));
                }
            }
            // When no sample returns a finite depth, the fallback is the face-mode quantile of
            // nearby points.
            return float.IsFinite(front) ? front : Surface(shape, y, true);
        }

        // 이마의 국소 법선에 맞춰 아이템을 기울인 뒤, 아이템 중심에 가장 가까운 메시의 뒤쪽 면이
        // 이마 표면 바로 앞에 오도록 놓는다.
        private static bool TryForeheadFit(Shape shape, Transform attachment, Transform anchor,
            float x, float y, float offsetX, out Vector3 position)
        {
            position = default;
            var center = Front(shape, x, y);
            if (!float.IsFinite(center))
            {
                return false;
            }
            // Probes at 1% of head width on each side give central-difference slopes of the face
            // depth.
            var radius = shape.Width * 0.01f;
            var left = Front(shape, x - radius, y);
            var right = Front(shape, x + radius, y);
            var down = Front(shape, x, y - radius);
            var up = Front(shape, x, y + radius);
            // Example: left 0.10 and right 0.08 with radius 0.002 give an x slope of 5; a missing
            // sample makes that axis slope 0.
            var normal = new Vector3(
                float.IsFinite(left) && float.IsFinite(right) ? (left - right) / (2f * radius) : 0f,
                float.IsFinite(down) && float.IsFinite(up) ? (down - up) / (2f * radius) : 0f,
                1f).normalized;
            // Limits the tilt to 45 degrees from straight forward, so steep or noisy slopes can't
            // turn the item sideways.
            normal = Vector3.RotateTowards(Vector3.forward, normal, Mathf.PI / 4f, 0f).normalized;

            var originalRotation = attachment.localRotation;
            var originalPosition = attachment.localPosition;
            // The tilt is applied on top of the existing rotation before bounds are taken, so the
            // bounds describe the tilted item.
            attachment.localRotation = Quaternion.FromToRotation(Vector3.forward, normal) * originalRotation;
            if (!TryAttachmentBounds(attachment, anchor, out var bounds))
            {
                attachment.localRotation = originalRotation;
                return false;
            }

            var nearest = float.PositiveInfinity;
            var back = default(Vector3);
            var found = false;
            // Only MeshRenderer children count here, unlike TryAttachmentBounds, which also reads
            // skinned meshes.
            foreach (var renderer in attachment.GetComponentsInChildren<MeshRenderer>(true))
            {
                var mesh = renderer.GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null)
                {
                    continue;
                }
                var matrix = anchor.worldToLocalMatrix * renderer.transform.localToWorldMatrix;
                var meshBounds = mesh.bounds;
                var meshCenter = matrix.MultiplyPoint3x4(meshBounds.center);
                // Distance is measured across the plane facing the normal, picking the piece that
                // sits most directly over the bounds centre.
                var distance = Vector3.ProjectOnPlane(meshCenter - bounds.center, normal).sqrMagnitude;
                if (distance >= nearest)
                {
                    continue;
                }
                // Sums each box half-axis projected onto the normal, giving the box's
                // half-thickness along it, so back is that piece's rearmost point.
                var depth = Mathf.Abs(Vector3.Dot(normal, matrix.MultiplyVector(Vector3.right * meshBounds.extents.x)))
                    + Mathf.Abs(Vector3.Dot(normal, matrix.MultiplyVector(Vector3.up * meshBounds.extents.y)))
                    + Mathf.Abs(Vector3.Dot(normal, matrix.MultiplyVector(Vector3.forward * meshBounds.extents.z)));
                nearest = distance;
                back = meshCenter - normal * depth;
                found = true;
            }
            if (!found)
            {
                attachment.localRotation = originalRotation;
                return false;
            }

            // Puts that rear point 0.5% of head width in front of the forehead point along the
            // normal, shifted by offsetX.
            position = new Vector3(x + offsetX, y, center) + normal * (shape.Width * 0.005f) - back;
            if (Finite(position))
            {
                // The position is applied only briefly, so Face.Clearance can measure this pose;
                // it is restored afterwards, and the caller writes the final value.
                attachment.localPosition = position;
                position += Vector3.forward * shape.Face.Clearance(
                    attachment, anchor, Vector3.forward, shape.Width * 0.005f);
                attachment.localPosition = originalPosition;
                if (Finite(position))
                {
                    return true;
                }
            }
            // Any failure here puts the rotation back; the position was already restored.
            attachment.localRotation = originalRotation;
            return false;
        }

        // 높이 y 근처 띠의 정점들로 몸 표면의 깊이를 잰다.
        private static float Surface(Shape shape, float y, bool face)
        {
            // Keeps points within 12% of body height of y; face mode also keeps only points 15% to
            // 45% of width from centre, body mode those within 35%.
            var nearest = new List<Vector3>();
            foreach (var point in shape.Points)
            {
                if (Mathf.Abs(point.y - y) > shape.Bounds.size.y * 0.12f)
                {
                    continue;
                }
                var from = Mathf.Abs(point.x - shape.Bounds.center.x) / shape.Width;
                if (face ? from < 0.15f || from > 0.45f : from > 0.35f)
                {
                    continue;
                }
                nearest.Add(point);
            }
            if (nearest.Count == 0)
            {
                // When the band is empty, the 12 points closest by SurfaceDistance stand in.
                foreach (var point in shape.Points)
                {
                    nearest.Add(point);
                }
                nearest.Sort((a, b) => SurfaceDistance(a, shape, y, face).CompareTo(SurfaceDistance(b, shape, y, face)));
                if (nearest.Count > 12) nearest.RemoveRange(12, nearest.Count - 12);
            }
            // 머리카락이나 불연속 mesh 조각이 뒤로 비켜나지 않도록 상위 10% 전면을 대표값으로 쓴다.
            return Quantile(nearest, 2, face ? 0.9f : 0.1f);
        }

        /// <summary>
        /// Example in face mode: a point 0.1 of height off y and 0.4 of width from centre scores
        /// 0.01 + 0.01 = 0.02.
        /// </summary>
        private static float SurfaceDistance(Vector3 point, Shape shape, float y, bool face)
        {
            var height = (point.y - y) / shape.Bounds.size.y;
            var offset = Mathf.Abs(point.x - shape.Bounds.center.x) / shape.Width - (face ? 0.3f : 0f);
            return height * height + offset * offset;
        }

        /// <summary>
        /// Nearest-rank quantile on one axis; example: 5 values at fraction 0.7 give index
        /// round(2.8) = 3, the fourth smallest.
        /// </summary>
        private static float Quantile(List<Vector3> points, int axis, float fraction)
        {
            var values = new float[points.Count];
            for (var i = 0; i < values.Length; i++) values[i] = points[i][axis];
            System.Array.Sort(values);
            var index = Mathf.Clamp(
                Mathf.RoundToInt((values.Length - 1) * fraction), 0, values.Length - 1);
            return values[index];
        }

        // 아이템의 모든 렌더러 메시 범위를 앵커의 local space AABB로 합친다.
        private static bool TryAttachmentBounds(Transform model, Transform anchor, out Bounds bounds)
        {
            bounds = default;
            var initialized = false;
            var worldToLocal = anchor.worldToLocalMatrix;
            // Includes inactive children, and skinned renderers contribute their shared mesh's box
            // rather than their current renderer bounds.
            foreach (var renderer in model.GetComponentsInChildren<Renderer>(true))
            {
                var mesh = renderer is SkinnedMeshRenderer usedInRender
                    ? usedInRender.sharedMesh
                    : renderer.GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null)
                {
                    continue;
                }
                var matrix = worldToLocal * renderer.transform.localToWorldMatrix;
                var local = mesh.bounds;
                for (var corner = 0; corner < 8; corner++)
                {
                    // Bits 0, 1 and 2 of corner choose the x, y and z signs; corner 5 gives (+x,
                    // -y, +z).
                    var point = local.center + Vector3.Scale(local.extents,
                        new Vector3((corner & 1) == 0 ? -1f : 1f, (corner & 2) == 0 ? -1f : 1f, (corner & 4) == 0 ? -1f : 1f));
                    var transformed = matrix.MultiplyPoint3x4(point);
                    if (!Finite(transformed))
                    {
                        // One non-finite corner rejects the whole item.
                        return false;
                    }
                    if (!initialized)
                    {
                        bounds = new Bounds(transformed, Vector3.zero);
                        initialized = true;
                    }
                    else
                    {
                        bounds.Encapsulate(transformed);
                    }
                }
            }
            // Fails when no renderer had a mesh or the merged box is flat on any axis.
            return initialized && Positive(bounds.size);
        }

        internal static Vector3 ModelUnits(Transform model, Transform anchor)
        {
            // Each axis is the model-to-anchor scale ratio, which converts model-unit values into
            // anchor-local lengths.
            var modelScale = model.lossyScale;
            var anchorScale = anchor.lossyScale;
            return new Vector3(
                anchorScale.x != 0f ? Mathf.Abs(modelScale.x / anchorScale.x) : 0f,
                anchorScale.y != 0f ? Mathf.Abs(modelScale.y / anchorScale.y) : 0f,
                anchorScale.z != 0f ? Mathf.Abs(modelScale.z / anchorScale.z) : 0f);
        }

        private static bool Positive(Vector3 value)
        {
            // Also requires finiteness, so NaN and infinite sizes count as not positive.
            return Finite(value) && value.x > Epsilon && value.y > Epsilon && value.z > Epsilon;
        }

        private static bool Finite(Vector3 value)
        {
            return float.IsFinite(value.x) && float.IsFinite(value.y) && float.IsFinite(value.z);
        }

        /// <summary>
        /// Measured region in the anchor's bind-pose space; Face and the eyes are set only for
        /// heads, and Triangles holds flat point triples.
        /// </summary>
        private sealed class Shape
        {
            public Vector3[] Points;
            public Bounds Bounds;
            public float Width;
            public Vector3 Crown;
            public Vector3[] Triangles;
            public CosmeticFaceSurface Face;
            public CosmeticEyeLandmarks.Eye LeftEye;
            public CosmeticEyeLandmarks.Eye RightEye;
        }
    }
}
