/*
 * Points the player at the current tutorial goal. Every 0.2 seconds of unscaled time, Refresh
 * reads the TutorialDirector's current step. Unless the presentation is paused or the step is
 * already satisfied, TryResolveTarget turns that step into a world point by running a search
 * chosen by its trigger, and Nearest does each closest-object search. The point either moves a
 * pulsing beam-and-ring marker built by CreateVisual, or, when the target is a resource node, that
 * node goes to TutorialResourceOutline and the marker stays hidden. The static TryResolveTarget
 * overloads need no instance, so other code can call them too.
 */
using CallaDex.Cart;
using CallaDex.Core;
using CallaDex.Items;
using CallaDex.Resource;
using CallaDex.Stage;
using UnityEngine;
using TMPro;

namespace CallaDex.Tutorial
{
    public sealed class TutorialObjectiveBeacon : MonoBehaviour
    {
        [SerializeField] private Material beamMaterial;
        [SerializeField] private TMP_Text directionHint;
        private readonly TutorialResourceOutline resourceOutline = new TutorialResourceOutline();
        private TutorialDirector director;
        private GameObject visual;
        private LineRenderer ring;
        private float nextRefresh;
        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when the marker is active or when the
        /// outline holds a target.
        /// </summary>
        public bool IsVisible => visual != null && visual.activeSelf || resourceOutline.HasTarget;
        public Vector3 TargetPosition { get; private set; }
        private void OnEnable() { if (directionHint != null) directionHint.gameObject.SetActive(false); }
        private void Start() { director = FindAnyObjectByType<TutorialDirector>(); CreateVisual(); }
        private void Update()
        {
            // Uses unscaled time, so the scene searches keep running while the time scale is zero.
            // The 0.2 second throttle also keeps them from running every frame.
            if (Time.unscaledTime >= nextRefresh) { nextRefresh = Time.unscaledTime + 0.2f; Refresh(); }
            // The ring pulses: width = 0.055 + 0.02 × (1 + sin(3t)), which runs from 0.055 to
            // 0.095 with a period of about 2.09 seconds.
            if (visual != null && visual.activeSelf) ring.widthMultiplier = 0.055f + 0.02f * (1f + Mathf.Sin(Time.unscaledTime * 3f));
        }
        public void Refresh()
        {
            // Start may find no director, so each refresh looks again until one appears.
            if (director == null) director = FindAnyObjectByType<TutorialDirector>();
            if (visual == null) CreateVisual();
            var player = Player.LocalPlayer.Find();
            Vector3 point = default; ResourceNode highlightedResource = null;
            // Every check must pass; if any fails, point stays default and nothing is highlighted.
            var visible = director != null && player != null && !director.IsPresentationPaused && !director.IsCurrentStepSatisfied && TryResolveTarget(director.CurrentStep, player, out point, out highlightedResource);
            // A corpse target sits the marker almost flush with the ground (0.03); every other
            // target lifts it 0.15.
            if (visible) { TargetPosition = point; float height = director.CurrentStep.Trigger == TutorialTrigger.CarryCorpse ? 0.03f : 0.15f; visual.transform.position = point + Vector3.up * height; }
            resourceOutline.Apply(visible ? highlightedResource : null);
            // When a resource node is found, the outline alone marks it, so the beam is hidden
            // even though visible is true.
            visual.SetActive(visible && highlightedResource == null);
        }
        public static bool TryResolveTarget(CallaDex.Tutorial.TutorialStep step, Transform player, out Vector3 point) =>
            TryResolveTarget(step, player, out point, out _);

        /// <summary>
        /// Picks a search by the step's trigger. Many triggers first check what the player holds
        /// and point at the missing prerequisite instead. Returns false when nothing qualifies or
        /// the trigger has no case.
        /// </summary>
        public static bool TryResolveTarget(CallaDex.Tutorial.TutorialStep step, Transform player, out Vector3 point, out ResourceNode resource)
        {
            resource = null; point = default;
            if (step == null || player == null) return false;
            var origin = player.position;
            switch (step.Trigger)
            {
                case TutorialTrigger.PickUpTool: return FindItem(ItemCategory.Tool, step.Tool, origin, out point);
                case TutorialTrigger.Gather:
                    var gatherer = player.GetComponentInChildren<ResourceGatherer>();
                    var requiredTool = ToolResourceMap.GetRequiredTool(step.Resource);
                    // Without a gatherer, or with the wrong tool in hand, the target becomes a
                    // pickup of the tool this resource needs.
                    if (gatherer == null || gatherer.HeldTool != requiredTool) return FindItem(ItemCategory.Tool, requiredTool, origin, out point);
                    return Nearest(origin, (ResourceNode n) => !n.IsDepleted && n.Definition != null && n.Definition.ResourceType == step.Resource, out point, out resource);
                case TutorialTrigger.StoreInCart: return Nearest(origin, (TrainCart c) => c.Role == CartRole.Combine, out point);
                case TutorialTrigger.CraftProduced: return Nearest(origin, (TrainCart c) => c.Role == CartRole.Craft, out point);
                case TutorialTrigger.PickUpRoadTile:
                    if (FindItem(ItemCategory.RoadTile, ToolType.None, origin, out point)) return true;
                    // With no loose road tile lying around, any cart output pickup point serves as
                    // the target.
                    return Nearest(origin, (CartOutputPickupPoint _) => true, out point);
                case TutorialTrigger.InstallRoad:
                    var installer = player.GetComponentInChildren<RoadInstaller>();
                    if (installer == null || !installer.HasTileInHand)
                    {
                        if (FindItem(ItemCategory.RoadTile, ToolType.None, origin, out point)) return true;
                        return Nearest(origin, (CartOutputPickupPoint _) => true, out point);
                    }
                    // Once a tile is in hand, the target becomes the closest cell next to the
                    // chain tip where a piece can legally go.
                    var chain = FindAnyObjectByType<RoadChain>(); var validator = FindAnyObjectByType<RoadPlacementValidator>();
                    if (chain == null || !chain.HasTip || validator == null) return false;
                    var best = float.PositiveInfinity; var found = false;
                    foreach (var offset in new[] { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right })
                    {
                        var cell = chain.Tip + offset;
                        // Tries both rotations of a straight piece. Each of the four neighbours
                        // counts if either rotation passes the validator, so up to eight checks
                        // run.
                        for (var rot = 0; rot < 2; rot++)
                        {
                            if (validator.EvaluateCell(cell, new RoadTilePiece(RoadTileShape.Straight, rot), default) != RoadPlacementBlockReason.None) continue;
                            var p = RoadGrid.CellToWorld(cell, 0.1f); var distance = (p - origin).sqrMagnitude;
                            if (distance < best) { best = distance; point = p; found = true; }
                        }
                    }
                    return found;
                case TutorialTrigger.InstallBridge:
                    var carry = player.GetComponentInChildren<CallaDex.Player.PlayerCarry>();
                    // Fewer than two held wood sends the player through a chain of fallbacks:
                    // loose wood first, then a wood node if an axe is held, otherwise an axe.
                    if (carry == null || carry.HeldResourceType != ResourceType.Wood || carry.HeldAmount < 2)
                    {
                        if (Nearest(origin, (ItemPickup p) => p.IsInteractable && p.GetComponent<Item>() is { Category: ItemCategory.Resource, ResourceType: ResourceType.Wood }, out point)) return true;
                        var heldGatherer = player.GetComponentInChildren<ResourceGatherer>();
                        return heldGatherer != null && heldGatherer.HeldTool == ToolType.Axe
                            ? Nearest(origin, (ResourceNode n) => !n.IsDepleted && n.Definition != null && n.Definition.ResourceType == ResourceType.Wood, out point, out resource)
                            : FindItem(ItemCategory.Tool, ToolType.Axe, origin, out point);
                    }
                    var bridge = FindAnyObjectByType<BridgeManager>(); if (bridge == null) return false;
                    var bestBridge = float.PositiveInfinity; var foundBridge = false;
                    // Scans a 7×7 window around the step's gate cell (49 cells). A strict
                    // less-than keeps the first of equally close cells.
                    for (var dx = -3; dx <= 3; dx++)
                    for (var dy = -3; dy <= 3; dy++)
                    {
                        var cell = step.GateCell + new Vector2Int(dx, dy);
                        if (bridge.Evaluate(cell) != BridgePlacementBlockReason.None) continue;
                        var p = RoadGrid.CellToWorld(cell, 0.1f); var distance = (p - origin).sqrMagnitude; if (distance >= bestBridge) continue;
                        point = p; bestBridge = distance; foundBridge = true;
                    }
                    return foundBridge;
                case TutorialTrigger.OpenChest: return Nearest(origin, (LootChest c) => !c.IsOpened, out point);
                case TutorialTrigger.PickUpLoot: return FindItem(ItemCategory.Loot, ToolType.None, origin, out point);
                case TutorialTrigger.Donate: return Nearest(origin, (TributeDonationPoint c) => c.IsInteractable, out point);
                case TutorialTrigger.CarryCorpse: return Nearest(origin, (Player.PlayerCorpse c) => c.IsInteractable, out point);
                case TutorialTrigger.Revive: return Nearest(origin, (ReviveCart _) => true, out point);
                case TutorialTrigger.DefeatBandit: return Nearest(origin, (Enemy.BanditBodyView b) => b.IsCombatAlive, out point);
            }
            return false;
        }
        /// <summary>
        /// Only tool pickups are filtered by tool type; for other categories the tool argument is
        /// ignored.
        /// </summary>
        private static bool FindItem(ItemCategory category, ToolType tool, Vector3 origin, out Vector3 point)
        {
            return Nearest(origin, (ItemPickup pickup) =>
            {
                var item = pickup.GetComponent<Item>();
                return pickup.IsInteractable && item != null && item.Category == category &&
                       (category != ItemCategory.Tool || item.ToolType == tool);
            }, out point);
        }
        private static bool Nearest<T>(Vector3 origin, System.Func<T,bool> matches, out Vector3 point) where T:Component =>
            Nearest(origin,matches,out point,out _);
        /// <summary>
        /// Squared distances rank candidates without square roots. FindObjectsSortMode.None leaves
        /// scan order unspecified, so ties go to whichever candidate comes first. The point is
        /// default and the target null when nothing matches.
        /// </summary>
        private static bool Nearest<T>(Vector3 origin, System.Func<T,bool> matches, out Vector3 point, out T target) where T:Component
        {
            target = null; point=default; float best=float.PositiveInfinity; var found=false;
            foreach (var candidate in FindObjectsByType<T>(FindObjectsSortMode.None)) {
                if (!matches(candidate)) continue;
                Vector3 pos;
                // Resource nodes report the interaction point closest to the player and corpses
                // report their ground marker. Every other component uses its transform position.
                if (candidate is ResourceNode node)
                    pos = node.ClosestInteractionPoint(origin);
                else if (candidate is CallaDex.Player.PlayerCorpse corpse)
                    pos = corpse.GroundMarkerPosition;
                else
                    pos = candidate.transform.position;
                var distance = (pos-origin).sqrMagnitude; if (distance>=best) continue; best=distance; point=pos; target=candidate; found=true;
            }
            return found;
        }
        private void CreateVisual()
        {
            // Layer 2 is Unity's built-in Ignore Raycast layer, so the marker does not catch
            // raycasts.
            visual = new GameObject("CurrentTutorialTarget"); visual.transform.SetParent(transform,false); visual.layer=2;
            // The glow and core beams both run 16 units straight up from the marker's origin.
            AddLine("Glow",0.85f,new Color(0.25f,1f,0.85f,0.16f),new[]{Vector3.zero,Vector3.up*16f});
            AddLine("Core",0.14f,new Color(0.6f,1f,0.92f,0.95f),new[]{Vector3.zero,Vector3.up*16f});
            // The 49 points give 48 segments. Point 48 lands at angle 2π and so repeats point 0,
            // which closes the circle of radius 0.8.
            var points=new Vector3[49]; for(int i=0;i<points.Length;i++){float a=i*Mathf.PI*2f/48f; points[i]=new Vector3(Mathf.Cos(a)*0.8f,0.02f,Mathf.Sin(a)*0.8f);}
            ring=AddLine("TargetRing",0.08f,new Color(0.35f,1f,0.8f,1f),points); visual.SetActive(false);
        }
        /// <summary>
        /// Every line shares beamMaterial, and its positions are local to the marker, so moving the
        /// marker moves all three lines.
        /// </summary>
        private LineRenderer AddLine(string name,float width,Color color,Vector3[] points)
        {
            var go=new GameObject(name){ layer=2 }; go.transform.SetParent(visual.transform,false);
            var line=go.AddComponent<LineRenderer>(); line.sharedMaterial=beamMaterial; line.useWorldSpace=false; line.positionCount=points.Length; line.SetPositions(points); line.widthMultiplier=width; line.startColor=line.endColor=color;
            var block = new MaterialPropertyBlock();
            block.SetColor("_BaseColor", color);
            line.SetPropertyBlock(block);
            // Only two-point lines, the vertical beams, get _FadeTop set to 1; the ring gets 0.
            block.SetFloat("_FadeTop", points.Length == 2 ? 1f : 0f);
            line.SetPropertyBlock(block);
            line.shadowCastingMode=UnityEngine.Rendering.ShadowCastingMode.Off; line.receiveShadows=false; return line;
        }
        /// <summary>
        /// Clears the outline and hides the marker and the hint so nothing stays on screen while
        /// disabled.
        /// </summary>
        private void OnDisable() { resourceOutline.Clear(); if(visual!=null)visual.SetActive(false); if(directionHint!=null)directionHint.gameObject.SetActive(false); }
    }
}
