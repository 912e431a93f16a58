/*
 * Presents one bomb's replicated state in the world and doubles as its ground pickup target. Each
 * Present call takes a position from the registry. When a player or bandit holds the bomb, it
 * rebinds that position to the holder, and it hides the object if the holder can't be found. It
 * then drives the fuse HUD, the optional model and the danger grid. Awake must run before Present,
 * because it creates the collider, HUD and grid that Present writes to.
 */
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;
namespace CallaDex.Cart
{
    public sealed class BombWorldView : MonoBehaviour, IInteractable
    {
        public Transform Transform => transform;
        public string InteractionPrompt => "폭탄 집기";
        /// <summary>
        /// False until a first Present has stored a state; after that, true only while the bomb
        /// lies on the ground and is not in a flight marked as flying.
        /// </summary>
        public bool IsInteractable => state != null && state.HolderKind == HolderKind.Ground
            && state.Flight is not { Flying: true };
        public bool Interact(GameObject actor) =>
            IsInteractable && BombCarryService.Pickup(actor, state.InstanceId);
        public void Present(BombState next, double now, bool canReport)
        {
            // Two points are tracked: position is where the danger grid is centred, and anchor is
            // where this transform is placed; they only diverge while the bomb is held.
            var position = BombRegistry.PositionAt(next, now);
            var anchor = position;
            if (next.HolderKind == HolderKind.Player)
            {
                var actor = CombatPlayers.Find(next.HolderId);
                if (actor == null) { gameObject.SetActive(false); return; }
                var look = actor.GetComponent<Player.PlayerLook>();
                var body = look?.BodyRenderer;
                // The anchor is the body renderer's bounds centre lowered by 0.15, or the actor's
                // pivot if it has no body renderer, then pushed 0.45 along the actor's forward, so
                // the bomb shows in front of the player while the danger grid stays at the
                // player's feet.
                anchor = (body != null ? body.bounds.center - Vector3.up * 0.15f : actor.transform.position)
                    + actor.transform.forward * 0.45f;
                position = actor.transform.position;
            }
            else if (next.HolderKind == HolderKind.Bandit)
            {
                var body = CombatBodies.Find(new CombatantRef
                {
                    Kind = CombatantKind.Bandit,
                    Id = next.HolderId,
                });
                if (body == null) { gameObject.SetActive(false); return; }
                position = body.transform.position;
                anchor = position + Vector3.up * 0.8f;
            }
            gameObject.SetActive(true);
            // Impacts are reported only when the caller allows it; the contact tracker decides
            // whether this frame produced one.
            if (canReport && contact.TryReport(next, now, transform, out var impact))
                BombCarryService.ReportImpact(next.InstanceId, impact);
            // While flying, a pending contact position overrides the anchor computed from the
            // flight.
            if (next.Flight is { Flying: true } && contact.PendingPosition.HasValue)
                anchor = contact.PendingPosition.Value;
            // On the ground the danger grid follows the anchor, including any pending contact
            // position.
            if (next.HolderKind == HolderKind.Ground) position = anchor;
            // A clone is kept so that IsInteractable and Interact read the presented snapshot, not
            // the caller's object.
            state = next.Clone();
            transform.position = anchor;
            pickup.enabled = IsInteractable;
            fuse.Present(next, now);
            model?.Present(next, now);
            danger.Present(position, next.RadiusCells, BombFuseHud.Remaining(next, now));
        }
        BombState state;
        readonly BombFlightContact contact = new();
        SphereCollider pickup;
        BombFuseHud fuse;
        BombPresentation model;
        BombDangerGrid danger;
        /// <summary>
        /// Builds the pickup sphere, fuse HUD, model and danger-cell child once; a missing model
        /// resource leaves model null, which Present tolerates.
        /// </summary>
        void Awake()
        {
            pickup = gameObject.AddComponent<SphereCollider>();
            pickup.radius = 0.22f;
            fuse = gameObject.AddComponent<BombFuseHud>();
            var asset = Resources.Load<GameObject>("Bomb/BombModel");
            if (asset != null)
                model = Instantiate(asset, transform).GetComponent<BombPresentation>();
            var cells = new GameObject("Danger cells");
            cells.transform.SetParent(transform, false);
            danger = cells.AddComponent<BombDangerGrid>();
        }
    }
}
