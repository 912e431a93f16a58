/*
 * Builds and drives the helper's visuals. Awake picks the character, copies its prefab's body into
 * an inactive child, switches off the copy's scripts and colliders, and scales it to a fixed
 * height. It also creates the tool pivot, caption and command icon. Refresh receives mode,
 * command, tool, speed and cargo amount, and rebuilds the tool and cargo objects only when those
 * values change. LateUpdate faces the caption and icon toward the camera, advances the work
 * animation and pins the tool pivot to the right-hand bone. Refresh relies on the objects that
 * Awake creates.
 */
using System.Collections.Generic;
using System.Linq;
using CallaDex.Core;
using CallaDex.Network;
using CallaDex.Player;
using CallaDex.Resource;
using CallaDex.UI;
using Unity.Netcode;
using TMPro;
using UnityEngine;

namespace CallaDex.Bot
{
    /// <summary>
    /// Visuals of the single-player helper: character body, held tool, status caption,
    /// command icon and carried materials.
    /// </summary>
    public sealed class SoloBotView : MonoBehaviour
    {
        private Animator animator;
        private readonly List<int> groundedParameters = new List<int>();
        private readonly List<int> motionParameters = new List<int>();
        private readonly List<int> speedParameters = new List<int>();
        private readonly List<int> walkingParameters = new List<int>();
        private RuntimeAnimatorController cachedController;
        private Transform body;
        private Transform toolPivot;
        private GameObject held;
        private TMP_Text caption;
        private SpriteRenderer icon;
        private TeamSignalAssets assets;
        private HeldToolVisual toolTemplate;
        private PlayerToolWorkAnimation workAnimation;
        private Transform hand;
        private Vector3 previous;
        private int mode;
        /// <summary>
        /// The -1 sentinel matches no real tool, so the first Refresh always passes the change
        /// check, even for ToolType.None.
        /// </summary>
        private ToolType shownTool = (ToolType)(-1);
        private GameObject cargoVisual;
        /// <summary>
        /// Starting at -1 and 0 equals the "no cargo" result of RefreshCargo, so an empty first
        /// call builds nothing.
        /// </summary>
        private int shownCargo = -1, shownCargoAmount;
        public CharacterId Character { get; private set; }
        /// <summary>
        /// The roster is re-read on every access. Awake reads it once.
        /// </summary>
        public static CharacterId CurrentCharacter => SelectCharacter(RoomSession.Current.Roster.Entries());
        public static CharacterId SelectCharacter(IEnumerable<PlayerLobbyState> players)
        {
            // A null roster, or one where no player chose Fox, yields Rodent.
            return players != null && players.Any(p => p.Character == (int)CharacterId.Fox) ?
                CharacterId.Fox : CharacterId.Rodent;
        }

        public static Animator SelectBodyAnimator(GameObject prefab)
        {
            if (prefab == null) return null;
            // Prefab variants may contain a separate HeldToolVisual Animator.
            foreach (Animator a in prefab.GetComponentsInChildren<Animator>(true))
                if (a.GetComponentInParent<HeldToolVisual>(true) == null) return a;
            return null;
        }

        private void Awake()
        {
            assets = Resources.Load<TeamSignalAssets>("TeamSignalAssets");
            Character = CurrentCharacter;  // Fixed at spawn.
            var prefab = assets != null && assets.characters != null ? assets.characters.PrefabFor(Character) : null;
            Animator source = SelectBodyAnimator(prefab != null ? prefab.gameObject : null);
            toolTemplate = prefab != null ? prefab.GetComponentInChildren<HeldToolVisual>(true) : null;

            if (source != null)
            {
                var visual = new GameObject("HelperVisual");
                visual.transform.SetParent(transform, false);
                visual.SetActive(false); // Keep the copy inactive until its components are disabled.
                body = Instantiate(source.gameObject, visual.transform).transform;
                body.localPosition = Vector3.zero;
                body.localRotation = Quaternion.identity;
                // Disabling them before the copy is activated keeps the prefab's OnEnable, Start
                // and Update from running on this visual-only copy.
                foreach (var c in body.GetComponentsInChildren<MonoBehaviour>(true)) c.enabled = false;
                foreach (var c in body.GetComponentsInChildren<Collider>(true)) c.enabled = false;
                animator = body.GetComponent<Animator>();
                // Root motion is switched off so clips cannot move the helper. AlwaysAnimate keeps
                // the bones, and so the hand pin, updating when the model is off screen.
                animator.applyRootMotion = false;
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                visual.SetActive(true);
                Renderer[] renderers = body.GetComponentsInChildren<Renderer>();
                if (renderers.Length > 0)
                {
                    Bounds bounds = renderers[0].bounds;
                    foreach (Renderer r in renderers.Skip(1)) bounds.Encapsulate(r.bounds);
                    // This guards against dividing by a near-zero height.
                    if (bounds.size.y > 0.01f)
                    {
                        // A 2.9-unit-tall model gets a scale of 0.5, so it ends up 1.45 units
                        // tall.
                        float scale = 1.45f / bounds.size.y;
                        visual.transform.localScale = Vector3.one * scale;
                        // The world-space bounds are measured at scale 1. If the lowest point is
                        // 0.2 below the root and the scale is 0.5, the visual is raised by 0.1 so
                        // its feet sit at the root.
                        visual.transform.localPosition = Vector3.up * (transform.position.y - bounds.min.y) * scale;
                    }
                }
            }
            else
            {
                // This fallback runs when no usable animator exists. animator stays null, so
                // animation parameters and hand pinning are skipped.
                body = GameObject.CreatePrimitive(PrimitiveType.Capsule).transform;
                body.SetParent(transform, false);
                body.localPosition = Vector3.up * .7f;
                body.localScale = new Vector3(.6f, .7f, .6f);
                Destroy(body.GetComponent<Collider>());
            }

            toolPivot = new GameObject("HelperTool").transform;
            toolPivot.SetParent(transform, false);
            toolPivot.localPosition = new Vector3(0.42f, .9f, .35f);
            // The component is added disabled. LateUpdate drives it by calling Advance directly.
            workAnimation = gameObject.AddComponent<PlayerToolWorkAnimation>(); workAnimation.enabled = false;
            var status = new GameObject("HelperStatus"); status.transform.SetParent(transform, false);
            status.transform.localPosition = Vector3.up * 2.15f;
            caption = status.AddComponent<TextMeshPro>(); caption.text = "채집 도우미";
            caption.fontSize = 2f; caption.alignment = TextAlignmentOptions.Center;
            caption.rectTransform.sizeDelta = new Vector2(3f, .5f);
            if (assets != null && assets.font != null) caption.font = assets.font;
            caption.color = new Color(1f, .9f, .6f);
            var cue = new GameObject("HelperCommand"); cue.transform.SetParent(transform, false);
            cue.transform.localPosition = new Vector3(0, 1.75f, 0); icon = cue.AddComponent<SpriteRenderer>(); icon.sortingOrder = 20;
            // This seeds the movement check in Refresh.
            previous = transform.position;
        }

        /// <summary>Updates the caption, command icon, animation, held tool and carried materials.</summary>
        public void Refresh(int nextMode, int command, ToolType tool, float speed, int cargoAmount = 0)
        {
            mode = nextMode;
            // Each mode listed here has its own text. Any other mode, such as 1 to 3 or above 12,
            // gets the default label.
            caption.text = mode == 4 ? "작업 불가 · 재명령 필요" : mode == 0 ? "채집 도우미 · 대기" :
                mode == 5 ? "채집 도우미 · 호출 이동 중" :
                mode == 6 ? "재료 가지러 가는 중" :
                mode == 7 || mode == 8 ? "조합수레로 운반 중" :
                mode == 9 ? "재료·길 기다리는 중" :
                mode >= 10 && mode <= 12 ? "수레 자리 기다리는 중" :
            "채집 도우미";
            // Modes 7 and 10 show resource 0, modes 8 and 11 show resource 1, and every other mode
            // clears the cargo.
            RefreshCargo(mode == 7 || mode == 10 ? 0 : mode == 8 || mode == 11 ? 1 : -1, cargoAmount);
            caption.color = mode == 4 ? new Color(1f, 0.45f, 0.4f) : new Color(1f, 0.9f, 0.6f);
            // Mode 4 replaces the command icon with icon 6.
            icon.sprite = assets != null ? assets.Icon(mode == 4 ? 6 : command) : null;
            // The sprite's larger side is scaled to 0.48 units, so a 0.96-wide sprite gets a scale
            // of 0.5.
            if (icon.sprite != null) icon.transform.localScale = Vector3.one * (0.48f / Mathf.Max(icon.sprite.bounds.size.x, icon.sprite.bounds.size.y));
            // Walking is judged from movement since the previous Refresh, not per frame. The
            // threshold is about 0.003 units.
            Vector3 step = transform.position - previous; bool walking = step.sqrMagnitude > 0.00001f;
            if (animator != null)
            {
                // Parameter hashes are rebuilt whenever the controller differs from the one they
                // were cached for.
                if (cachedController != animator.runtimeAnimatorController) CacheParameters();
                foreach (int hash in groundedParameters) animator.SetBool(hash, true);
                foreach (int hash in motionParameters) animator.SetFloat(hash, 1);
                foreach (int hash in speedParameters) animator.SetFloat(hash, walking ? speed : 0);
                foreach (int hash in walkingParameters) animator.SetBool(hash, walking);
            }
            previous = transform.position;
            // Only a changed tool destroys and recreates the held visual.
            if (shownTool == tool) return;
            shownTool = tool;
            if (held != null) Destroy(held);
            if (tool == ToolType.None) return;
            held = toolTemplate != null ? toolTemplate.CreateDetachedVisual(tool, toolPivot) : null;
            if (held == null) return;
            foreach (Collider c in held.GetComponentsInChildren<Collider>()) c.enabled = false;
            foreach (MonoBehaviour c in held.GetComponentsInChildren<MonoBehaviour>()) c.enabled = false;
        }

        private void LateUpdate()
        {
            // Captions, animation and the hand pin stay frozen while simulation time is not
            // advancing.
            if (!SimulationTime.Advancing) return;
            Camera cam = Camera.main;
            if (cam != null) { caption.transform.rotation = cam.transform.rotation; icon.transform.rotation = cam.transform.rotation; }
            // The work animation receives the tool only in mode 3. Every other mode passes None.
            workAnimation.Advance(mode == 3 ? shownTool : ToolType.None, SimulationTime.deltaTime, 1f);
            // The bone is looked up lazily because it only exists once a humanoid animator is
            // initialized, and it is cached after that. Non-humanoid bodies keep the pivot's fixed
            // local offset.
            if (hand == null && animator != null && animator.isHuman && animator.isInitialized)
                hand = animator.GetBoneTransform(HumanBodyBones.RightHand);
            if (hand != null) toolPivot.SetPositionAndRotation(hand.position + hand.rotation * new Vector3(-.01f, .07f, .005f), hand.rotation * Quaternion.Euler(0, 0, 90));
        }

        private void CacheParameters()
        {
            cachedController = animator.runtimeAnimatorController;
            groundedParameters.Clear(); motionParameters.Clear(); speedParameters.Clear(); walkingParameters.Clear();
            foreach (var p in animator.parameters)
            {
                // Names are matched case-insensitively. Several parameters may match the same
                // role, and each one is driven.
                string n = p.name.ToLowerInvariant();
                if (p.type == AnimatorControllerParameterType.Bool && n == "grounded") groundedParameters.Add(p.nameHash);
                if (p.type == AnimatorControllerParameterType.Float && n == "motionspeed") motionParameters.Add(p.nameHash);
                if (p.type == AnimatorControllerParameterType.Float && (n == "speed" || n == "movespeed")) speedParameters.Add(p.nameHash);
                if (p.type == AnimatorControllerParameterType.Bool && (n == "ismoving" || n == "iswalking" || n == "walking")) walkingParameters.Add(p.nameHash);
            }
        }

        private void RefreshCargo(int resource, int amount)
        {
            // Carried amounts are clamped to 1..3, so 5 shows 3 and 0 shows 1. No cargo forces 0.
            amount = resource < 0 ? 0 : Mathf.Clamp(amount, 1, 3);
            if (shownCargo == resource && shownCargoAmount == amount) return;
            // The shown state is recorded before the lookup. If the mesh or renderer is missing,
            // nothing is retried until the resource or amount changes.
            shownCargo = resource; shownCargoAmount = amount;
            if (cargoVisual != null) Destroy(cargoVisual);
            if (resource < 0) return;
            var item = FindAnyObjectByType<CallaDex.Items.ItemSpawner>(); var product = item != null ? item.Resolve((ResourceType)resource) : null;
            var src = product != null ? product.WorldPrefab : null; var sourceFilter = src != null ? src.GetComponent<MeshFilter>() : null;
            var mesh = sourceFilter != null ? sourceFilter.sharedMesh : null; var mat = src != null ? src.GetComponent<MeshRenderer>() : null;
            if (mesh == null || mat == null) return;
            cargoVisual = new GameObject("HelperCarriedResource"); cargoVisual.transform.SetParent(transform, false);
            // The widest horizontal side is scaled to 0.42, so a mesh 2 units wide gets a scale of
            // 0.21.
            float scale = 0.42f / Mathf.Max(.001f, Mathf.Max(mesh.bounds.size.x, mesh.bounds.size.z));
            for (int i = 0; i < amount; i++) { var part = new GameObject("Resource", typeof(MeshFilter), typeof(MeshRenderer)); part.transform.SetParent(cargoVisual.transform, false);
                // Copies stack 0.2 apart upward. Subtracting the scaled mesh centre places each
                // copy's centre at the offset.
                part.transform.localScale = Vector3.one * scale; part.transform.localPosition = new Vector3(0f, 0.78f + i * 0.2f, 0.5f) - mesh.bounds.center * scale;
                part.GetComponent<MeshFilter>().sharedMesh = mesh; part.GetComponent<MeshRenderer>().sharedMaterials = mat.sharedMaterials; }
        }
    }
}
