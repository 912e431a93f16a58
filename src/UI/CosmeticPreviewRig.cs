/*
 * Renders a stripped copy of the player's character into a RenderTexture that a RawImage displays.
 * Show clones the body under an inactive holder, strips it down and adds a fresh PlayerCosmetics.
 * It then poses the copy, moves it onto the preview layer and applies the actor's current outfit
 * through SetOutfit. Refresh runs Frame, which stores focus, halfHeight and radius for
 * PositionCamera. Rotate, Zoom and LateUpdate later adjust the copy or the camera from that state.
 * Show reads the portrait modes, so UseShopPortrait or UseResultPortrait must be called before it,
 * while Hide and OnDestroy switch rendering off and release the copy and the texture.
 */
using System.Collections.Generic;
using System.Linq;
using CallaDex.Cosmetics;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Puts a copy of the player's own body on a stage and shows what is equipped on it.
    ///
    /// The body is a clone of the real, already-built character. The camera renders only
    /// while the preview is shown.
    /// </summary>
    public class CosmeticPreviewRig : MonoBehaviour
    {
        [SerializeField] private RawImage targetImage;
        [SerializeField] private Camera previewCamera;
        [SerializeField] private Transform stage;
        /// <summary>
        /// Pixel length of the texture's longer side; EnsureTexture scales the shorter side by the
        /// target image's aspect.
        /// </summary>
        [SerializeField] private int resolution = 768;
        /// <summary>
        /// Multiplies only the perspective camera distance; the shop portrait path does not use it.
        /// </summary>
        [SerializeField] private float framingPadding = 1.1f;
        [SerializeField] private TMP_Text equippedLabel;

        private RenderTexture texture;
        private GameObject clone;
        private PlayerCosmetics outfit;
        /// <summary>
        /// False until Frame has measured the current copy; PositionCamera does nothing while it is
        /// false, so a zoom before the first Refresh changes only the stored value.
        /// </summary>
        private bool framed;
        /// <summary>
        /// Framing results from Frame: focus sits on the pivot's vertical axis at the bounds'
        /// vertical centre, halfHeight is half the bounds height, and radius is the horizontal
        /// distance from the pivot to the farthest bounds corner.
        /// </summary>
        private Vector3 focus;
        private float halfHeight;
        private float radius;
        /// <summary>
        /// 1 is the full framing, and lower values move the camera closer down to MinZoom; Show
        /// resets it to 1.
        /// </summary>
        private float zoom = 1f;
        private bool shopPortrait;
        private bool resultPortrait;
        /// <summary>
        /// Seat and unscaled seconds handed to ResultPortraitPose.Facing, which LateUpdate uses to
        /// set the copy's rotation each frame.
        /// </summary>
        private int resultSeat;
        private float resultElapsed;
        private Light portraitLight;

        /// <summary>
        /// Only sets the flags; Show applies the seat pose when it builds the next copy, and
        /// LateUpdate keeps turning any copy while the flag stays set.
        /// </summary>
        public void UseResultPortrait(int seat)
        {
            resultPortrait = true;
            resultSeat = seat;
        }

        private const string PreviewLayerName = "CosmeticPreview";
        private const string AttachmentPrefix = "Cosmetic_";
        /// <summary>
        /// Starting at 1 with steps of 0.1, six zoom-ins reach 0.5 and the seventh is clamped at
        /// 0.45. ZoomStep is also added to the orthographic camera distance.
        /// </summary>
        private const float MinZoom = 0.45f;
        private const float ZoomStep = 0.1f;

        /// <summary>
        /// Adds one directional light under the stage. The lookup by name means repeated calls do
        /// not stack lights.
        /// </summary>
        public void UseShopPortrait()
        {
            shopPortrait = true;
            if (stage == null || stage.Find("Shop portrait light") != null)
            {
                return;
            }

            GameObject lightObject = new GameObject("Shop portrait light", typeof(Light));
            lightObject.transform.SetParent(stage, false);
            // The light shines along -stage.forward, the same direction the camera looks, tipped
            // slightly downward.
            lightObject.transform.rotation = Quaternion.LookRotation(-stage.forward + Vector3.down * 0.3f);
            Light light = lightObject.GetComponent<Light>();
            portraitLight = light;
            light.type = LightType.Directional;
            light.intensity = 1.5f;
            light.color = new Color(1f, 0.96f, 0.88f);
            light.shadows = LightShadows.None;
            int layer = LayerMask.NameToLayer(PreviewLayerName);
            // Lights only the preview layer; if that layer does not exist the mask is 0 and the
            // light affects nothing.
            light.cullingMask = layer >= 0 ? 1 << layer : 0;
        }

        public GameObject Character => clone;
        public Camera Camera => previewCamera;

        /// <summary>
        /// Copies the actor's own body into the stage rather than building a second one, so
        /// whatever the wardrobe is wearing is already correct.
        /// </summary>
        public void Show(PlayerCosmetics actor)
        {
            SkinnedMeshRenderer skin = actor != null ? PlayerCosmetics.FindBodySkin(actor) : null;
            // With no body skin or no stage there is nothing to copy, so any earlier preview is
            // hidden instead.
            if (skin == null || stage == null)
            {
                Hide();
                return;
            }

            // The old copy is deactivated at once, because in play mode Destroy removes it only at
            // the end of the frame.
            if (clone != null)
            {
                clone.SetActive(false);
                Release(clone);
            }

            Transform root = AvatarRoot(actor, skin);
            // The copy is built under an inactive throwaway container, so its scripts are
            // stripped before any of them wakes.
            GameObject holder = new GameObject("PreviewHolder");
            holder.SetActive(false);
            // The copy keeps the source's local transform values and stays inactive while its
            // holder is inactive.
            clone = Instantiate(root.gameObject, holder.transform, false);
            clone.name = "PreviewCharacter";
            // Strip pairs source and copy renderers by index, which holds because the copy was
            // just instantiated from the same hierarchy.
            Strip(actor, root, skin);
            // Added after Strip, which would otherwise remove it along with the other scripts;
            // SetOutfit drives this component.
            outfit = clone.AddComponent<PlayerCosmetics>();
            // Moving the copy out from under the inactive holder lets it activate with the stage.
            // The now-empty holder is then released.
            clone.transform.SetParent(stage, false);
            Release(holder);
            clone.transform.localPosition = Vector3.zero;
            clone.transform.localRotation = Quaternion.identity;
            // The local scale is set from the source's world scale, so under an unscaled stage the
            // copy matches the real character's size.
            clone.transform.localScale = root.lossyScale;
            resultElapsed = 0f;
            // Every animator, inactive ones included, gets the seat pose, and the facing starts
            // from zero elapsed time.
            if (resultPortrait)
            {
                foreach (Animator animator in clone.GetComponentsInChildren<Animator>(true))
                {
                    ResultPortraitPose.Apply(animator, resultSeat);
                }

                clone.transform.localRotation = ResultPortraitPose.Facing(resultSeat, resultElapsed);
            }

            if (shopPortrait)
            {
                // Freeze each copy on its own idle at t=0 instead of letting the Animator run.
                foreach (Animator animator in clone.GetComponentsInChildren<Animator>())
                {
                    // Animators without a controller are skipped and keep running.
                    if (animator.runtimeAnimatorController == null)
                    {
                        continue;
                    }

                    // The first clip whose name contains "idle" in any letter case is used. If
                    // there is none, the animator is still disabled and the copy keeps its current
                    // pose.
                    AnimationClip idle = animator.runtimeAnimatorController.animationClips
                        .FirstOrDefault(clip => clip.name.IndexOf("idle", System.StringComparison.OrdinalIgnoreCase) >= 0);
                    animator.applyRootMotion = false;
                    if (idle != null)
                    {
                        idle.SampleAnimation(animator.gameObject, 0f);
                    }

                    animator.enabled = false;
                }
            }

            // Every transform, inactive ones included, moves to the preview layer so the camera
            // and the portrait light can cull to it. If the layer is missing, the copy keeps its
            // original layers.
            int layer = LayerMask.NameToLayer(PreviewLayerName);
            if (layer >= 0)
            {
                foreach (Transform tr in clone.GetComponentsInChildren<Transform>(true))
                {
                    tr.gameObject.layer = layer;
                }
            }

            // Each Show starts at full framing and unframed, so the camera waits until Refresh
            // measures the new copy.
            zoom = 1f;
            framed = false;
            EnsureTexture();
            if (previewCamera != null)
            {
                previewCamera.enabled = true;
            }

            if (portraitLight != null)
            {
                portraitLight.enabled = true;
            }

            // The actor's current outfit is loaded into a draft and applied, and that also runs
            // Refresh and the framing.
            var draft = new CosmeticOutfitDraft();
            draft.Load(actor);
            SetOutfit(draft);
        }

        /// <summary>
        /// Shows the whole outfit at once: removes whatever is not wanted and equips what is.
        /// </summary>
        public void SetOutfit(CosmeticOutfitDraft draft)
        {
            if (outfit == null || draft == null)
            {
                return;
            }

            // First, each CosmeticSlot value is checked, and a slot whose item is not in the draft
            // is unequipped. Then every wanted item is granted and equipped on the copy's own
            // PlayerCosmetics.
            List<CosmeticItemDefinition> wanted = new List<CosmeticItemDefinition>(draft.Items);
            foreach (CosmeticSlot slot in System.Enum.GetValues(typeof(CosmeticSlot)))
            {
                CosmeticItemDefinition item = outfit.GetEquipped(slot);
                if (item != null && !wanted.Contains(item))
                {
                    outfit.Unequip(slot);
                }
            }

            foreach (CosmeticItemDefinition item in wanted)
            {
                outfit.GrantOwnership(item);
                outfit.TryEquip(item);
            }

            Refresh();
        }

        public void Rotate(float degrees)
        {
            if (clone != null)
            {
                // Turns about the world up axis. Frame measures at identity rotation, so spinning
                // never changes the framing.
                clone.transform.Rotate(0f, degrees, 0f, Space.World);
            }
        }

        public void Zoom(float steps)
        {
            // Positive steps move closer: from 1, one step gives 0.9, and the result is clamped
            // between 0.45 and 1.
            zoom = Mathf.Clamp(zoom - steps * ZoomStep, MinZoom, 1f);
            PositionCamera();
        }

        private void LateUpdate()
        {
            if (!resultPortrait || clone == null || previewCamera == null || !previewCamera.enabled)
            {
                return;
            }

            // Unscaled time keeps the portrait turning when Time.timeScale is zero or changed.
            resultElapsed += Time.unscaledDeltaTime;
            clone.transform.localRotation = ResultPortraitPose.Facing(resultSeat, resultElapsed);
        }

        private void EnsureTexture()
        {
            // Matches the RawImage's aspect with the longer side at resolution. A 400 by 200 image
            // gives aspect 2 and a 768 by 384 texture, a 200 by 400 image gives 384 by 768, and a
            // missing or zero-sized image gives 768 square.
            Rect permissionBounds = targetImage != null ? targetImage.rectTransform.rect : new Rect();
            float aspect = permissionBounds.width > 0f && permissionBounds.height > 0f
                ? permissionBounds.width / permissionBounds.height
                : 1f;
            int width = aspect >= 1f ? resolution : Mathf.Max(1, Mathf.RoundToInt(resolution * aspect));
            int height = aspect >= 1f ? Mathf.Max(1, Mathf.RoundToInt(resolution / aspect)) : resolution;
            // A texture of the wrong size is detached from the camera before it is released and
            // rebuilt; a texture of the right size is reused.
            if (texture != null && (texture.width != width || texture.height != height))
            {
                if (previewCamera != null)
                {
                    previewCamera.targetTexture = null;
                }

                Release(texture);
                texture = null;
            }

            if (texture == null)
            {
                // The 24-bit depth buffer lets the 3D copy render with depth testing.
                texture = new RenderTexture(width, height, 24)
                {
                    name = PreviewLayerName,
                };
            }

            if (targetImage != null)
            {
                targetImage.texture = texture;
            }

            if (previewCamera != null)
            {
                previewCamera.targetTexture = texture;
            }
        }

        private void Refresh()
        {
            if (clone == null)
            {
                return;
            }

            // Renderers that only cast shadows on the real character are drawn in full here.
            foreach (Renderer renderer in clone.GetComponentsInChildren<Renderer>(true))
            {
                if (renderer.shadowCastingMode == ShadowCastingMode.ShadowsOnly)
                {
                    renderer.shadowCastingMode = ShadowCastingMode.On;
                }
            }

            // Framing runs again on each Refresh because equipped items change the bounds.
            Frame();
            if (equippedLabel != null)
            {
                // Writes one line per equipped slot, with the slot name and the item's display
                // name joined by a middle dot.
                equippedLabel.text = string.Join("\n", outfit.EquippedItems.Select(pair =>
                    CosmeticSlotNames.Korean(pair.Key) + " · " + pair.Value.DisplayName));
            }
        }

        /// <summary>
        /// Walks up from the skinned mesh to the child of the actor that holds it; if the mesh
        /// is not under the actor, the mesh itself is the root.
        /// </summary>
        private static Transform AvatarRoot(PlayerCosmetics actor, SkinnedMeshRenderer skin)
        {
            // For a skin at Actor/Model/Mesh, the loop stops at Model, whose parent is the actor.
            Transform root = skin.transform;
            while (root.parent != null && root.parent != actor.transform)
            {
                root = root.parent;
            }

            // If the walk reached a scene root without meeting the actor, only the skin's own
            // object is copied.
            return root.parent == actor.transform ? root : skin.transform;
        }

        /// <summary>
        /// Restores the clothing's original meshes, drops every cosmetic attachment and every
        /// component but transforms, renderers, mesh filters and animators, then copies the
        /// actor's attachment profile onto the copy.
        /// </summary>
        private void Strip(PlayerCosmetics actor, Transform source, SkinnedMeshRenderer skin)
        {
            SkinnedMeshRenderer[] sources = source.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            SkinnedMeshRenderer[] copies = clone.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            CosmeticClothingColor clothingColor = actor.GetComponentInChildren<CosmeticClothingColor>(true);
            for (int i = 0; i < copies.Length; i++)
            {
                // Where the clothing colour component has an original mesh for the source, the
                // copy gets that mesh back. Extra materials are trimmed, so a mesh with 2
                // submeshes and 3 materials keeps the first 2.
                Mesh clothMesh = clothingColor != null ? clothingColor.OriginalMesh(sources[i]) : null;
                if (clothMesh != null && clothMesh != copies[i].sharedMesh)
                {
                    copies[i].sharedMesh = clothMesh;
                    Material[] clothMaterials = copies[i].sharedMaterials;
                    if (clothMaterials.Length > clothMesh.subMeshCount)
                    {
                        System.Array.Resize(ref clothMaterials, clothMesh.subMeshCount);
                        copies[i].sharedMaterials = clothMaterials;
                    }
                }

                if (sources[i] != skin)
                {
                    continue;
                }

                // The body skin is always shown and moved to the front of its hierarchy.
                copies[i].enabled = true;
                // Each transform from the skin up to just below the copy's root becomes first
                // among its siblings; the renderer arrays were already taken, so the index pairing
                // is unaffected.
                for (Transform step = copies[i].transform; step != clone.transform; step = step.parent)
                {
                    step.SetAsFirstSibling();
                }
            }

            foreach (Transform transform in clone.GetComponentsInChildren<Transform>(true))
            {
                // Attachments are matched by the Cosmetic_ prefix, ordinal and case-sensitive. The
                // null check skips objects already destroyed along with an attached parent, and
                // the copy's root is never removed.
                if (transform != null && transform != clone.transform && transform.name.StartsWith(AttachmentPrefix, System.StringComparison.Ordinal))
                {
                    Object.DestroyImmediate(transform.gameObject);
                }
            }

            Component[] components = clone.GetComponentsInChildren<Component>(true);
            // Destroyed entries turn null, so the check skips components removed earlier in this
            // pass.
            for (int i = components.Length - 1; i >= 0; i--)
            {
                if (components[i] != null
                    && !(components[i] is Transform)
                    && !(components[i] is Renderer)
                    && !(components[i] is MeshFilter)
                    && !(components[i] is Animator))
                {
                    Object.DestroyImmediate(components[i]);
                }
            }

            // Done after the strip, so whatever CopyTo puts on the copy is not removed by it.
            CosmeticAttachmentProfile profile = actor.GetComponent<CosmeticAttachmentProfile>();
            if (profile != null)
            {
                profile.CopyTo(clone);
            }
        }

        /// <summary>
        /// Frames the body at its own standing pose, with every cosmetic attached.
        /// </summary>
        private void Frame()
        {
            // Only active renderers are counted, so hidden parts do not widen the frame; with
            // none, framing stays unset and the camera is not moved.
            Renderer[] renderers = clone.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
            {
                return;
            }

            // Measure under an identity rotation so the bounds do not depend on the current yaw.
            Quaternion saved = clone.transform.localRotation;
            clone.transform.localRotation = Quaternion.identity;
            Bounds bounds = renderers[0].bounds;
            foreach (Renderer renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }
            clone.transform.localRotation = saved;

            Vector3 pivot = clone.transform.position;
            // For bounds from x -0.3 to 0.5 and z -0.2 to 0.2 around a pivot at the origin,
            // extentX is 0.5, extentZ is 0.2 and radius is about 0.54, the farthest the copy can
            // reach while spinning.
            float extentX = Mathf.Max(Mathf.Abs(bounds.min.x - pivot.x), Mathf.Abs(bounds.max.x - pivot.x));
            float extentZ = Mathf.Max(Mathf.Abs(bounds.min.z - pivot.z), Mathf.Abs(bounds.max.z - pivot.z));
            radius = Mathf.Sqrt(extentX * extentX + extentZ * extentZ);
            halfHeight = bounds.extents.y;
            focus = new Vector3(pivot.x, bounds.center.y, pivot.z);
            framed = true;
            PositionCamera();
        }

        private void PositionCamera()
        {
            if (previewCamera == null || !framed)
            {
                return;
            }

            // Tangent of half the vertical field of view, used by the perspective distance below.
            float tan = Mathf.Tan(previewCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = texture != null ? (float)texture.width / texture.height : previewCamera.aspect;
            if (shopPortrait)
            {
                previewCamera.orthographic = true;
                // An outfit with attachments of its own gets the wider frame.
                bool hasKitAttachments = outfit != null
                    && outfit.EquippedItems.Any(pair => pair.Value.AttachmentPrefab != null);
                float widthFactor = hasKitAttachments ? 1.25f : 1f;
                // The size fits the height or the width, whichever needs more. For halfHeight 1,
                // radius 0.5 and aspect 1 this is max(1.06, 0.45) = 1.06, or 1.325 with kit
                // attachments, then scaled by zoom.
                previewCamera.orthographicSize = Mathf.Max(halfHeight * 1.06f, radius / aspect * 0.9f) * widthFactor * zoom;
                // In orthographic mode the distance does not change the size, so the camera is
                // simply placed far out, five times the larger extent plus 0.1, with a very near
                // clip plane.
                float halfDepth = Mathf.Max(radius, halfHeight) * 5f + ZoomStep;
                previewCamera.nearClipPlane = 0.001f;
                previewCamera.transform.SetPositionAndRotation(
                    focus + stage.forward * halfDepth,
                    Quaternion.LookRotation(-stage.forward, Vector3.up));
                return;
            }

            // This distance fits halfHeight vertically or radius horizontally, with padding, plus
            // radius so a spun copy's nearest point stays ahead of the camera. For halfHeight 1,
            // radius 0.5, a 60 degree field of view and aspect 1: max(1.73, 0.87) × 1.1 + 0.5 ≈
            // 2.41.
            float verticalDistance = Mathf.Max(halfHeight / tan, radius / (tan * aspect)) * framingPadding + radius;
            // Goes from 0 at zoom 1 to 1 at MinZoom, and at zoom 0.7 it is about 0.55. The aim
            // rises by up to 0.6 halfHeight above centre, so a close zoom centres on the upper
            // body.
            float closeup = Mathf.InverseLerp(1f, MinZoom, zoom);
            Vector3 target = focus + Vector3.up * (halfHeight * 0.6f * closeup);
            previewCamera.transform.SetPositionAndRotation(
                target + stage.forward * (verticalDistance * zoom),
                Quaternion.LookRotation(-stage.forward, Vector3.up));
        }

        /// <summary>
        /// The camera and the light always switch off. The copy is destroyed and the framing state
        /// cleared only while playing.
        /// </summary>
        public void Hide()
        {
            if (previewCamera != null)
            {
                previewCamera.enabled = false;
            }

            if (portraitLight != null)
            {
                portraitLight.enabled = false;
            }

            if (clone == null || !Application.isPlaying)
            {
                return;
            }

            Destroy(clone);
            clone = null;
            outfit = null;
            framed = false;
        }

        private void OnDisable()
        {
            // Disabling the rig stops the preview camera from rendering into the texture.
            Hide();
        }

        private void OnDestroy()
        {
            // The image is cleared only if it still shows this rig's texture, and the camera is
            // detached before the texture is released.
            if (targetImage != null && targetImage.texture == texture)
            {
                targetImage.texture = null;
            }

            if (previewCamera != null)
            {
                previewCamera.targetTexture = null;
            }

            if (texture != null)
            {
                Release(texture);
            }
        }

        /// <summary>
        /// In play mode, Destroy removes the object at the end of the frame; outside play mode,
        /// DestroyImmediate removes it at once.
        /// </summary>
        private static void Release(Object value)
        {
            if (Application.isPlaying)
            {
                Destroy(value);
            }
            else
            {
                DestroyImmediate(value);
            }
        }
    }
}
