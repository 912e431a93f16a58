/*
 * Tracks which cosmetic item ids a player owns and which item is worn in each slot, and spawns
 * each worn item's prefab under a bone of the character. TryEquip, Unequip, ApplyReplicatedOutfit
 * and ResetRun change the equipped map and call ApplyAttachment. ApplyAttachment destroys the
 * slot's old model, places the new one with CosmeticAttachmentFitter and an optional
 * CosmeticAttachmentProfile, and records its renderers. Each LateUpdate copies the body renderer's
 * enabled state to those renderers and switches them to shadows-only while the body is,
 * remembering their modes for restoring. OnChanged is raised after ownership or outfit changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CallaDex.Core;
using CallaDex.Player;
using UnityEngine;
using UnityEngine.Rendering;

namespace CallaDex.Cosmetics
{
    /// <summary>
    /// 이 플레이어가 어떤 모습을 하고 섰는가.
    ///
    /// 가진 아이템과 입은 아이템을 슬롯별로 들고 있고, 입은 아이템의 모델(Prefab)을
    /// 캐릭터 뼈 아래에 붙인다. 붙인 모델은 몸 렌더러의 표시·그림자 상태를 따른다.
    /// </summary>
    [DisallowMultipleComponent]
    [DefaultExecutionOrder(150)]
    public class PlayerCosmetics : MonoBehaviour
    {
        /// <summary>
        /// Once found through the body skin, ResolveCharacterRoot caches it here.
        /// </summary>
        [Tooltip("착용한 모델을 붙일 캐릭터 루트. 비우면 이 오브젝트 아래에서 스킨 메시를 찾아 쓴다.")]
        [SerializeField] private Transform characterRoot;

        /// <summary>
        /// Ownership is rebuilt from this list in Awake and again in ResetRun.
        /// </summary>
        [Tooltip("처음부터 가지고 있는 아이템. 상점을 안 거쳐도 착용할 수 있다.")]
        [SerializeField] private List<CosmeticItemDefinition> startingItems = new List<CosmeticItemDefinition>();

        /// <summary>
        /// Holds item ids, not definitions. Owns also accepts ids the team's UpgradePoints reports
        /// as owned.
        /// </summary>
        private readonly HashSet<string> owned = new HashSet<string>();
        /// <summary>
        /// Holds at most one item per slot. TryEquip also keeps slots that share an EquipmentSlot
        /// mutually exclusive.
        /// </summary>
        private readonly Dictionary<CosmeticSlot, CosmeticItemDefinition>
            equipped = new Dictionary<CosmeticSlot, CosmeticItemDefinition>();
        private readonly Dictionary<CosmeticSlot, GameObject> spawnedAttachments = new Dictionary<CosmeticSlot, GameObject>();
        /// <summary>
        /// Includes inactive children, and LateUpdate does nothing while this is empty.
        /// </summary>
        private readonly Dictionary<CosmeticSlot, Renderer[]> attachmentRenderers
            = new Dictionary<CosmeticSlot, Renderer[]>();
        /// <summary>
        /// Stores the original shadow mode of each renderer forced to shadows-only, so
        /// RestoreAttachments can put it back.
        /// </summary>
        private readonly Dictionary<Renderer, ShadowCastingMode> hiddenAttachments
            = new Dictionary<Renderer, ShadowCastingMode>();
        /// <summary>
        /// Cached body renderer whose state attachments mirror; looked up again only while null.
        /// </summary>
        private Renderer bodyVisibilitySource;

        public event Action OnChanged;
        public const float HatSink = 0.06f;
        public const float ReferenceSkullWidth = 0.71f;
        public const float MinHatFit = 0.35f;
        public const float MaxHatFit = 2.5f;

        private void Awake()
        {
            foreach (CosmeticItemDefinition item in startingItems)
            {
                if (item != null) owned.Add(item.ItemId);
            }
        }

        /// <summary>몸 렌더러가 켜지거나 꺼지고 그림자만 남는 상태를 부착물에도 그대로 맞춘다.</summary>
        private void LateUpdate()
        {
            if (attachmentRenderers.Count == 0) return;
            if (bodyVisibilitySource == null) bodyVisibilitySource = BodySkin;
            if (bodyVisibilitySource == null) return;

            // Attachments are switched on and off with the body, for example when the body
            // renderer is hidden.
            bool visible = bodyVisibilitySource.enabled;
            foreach (Renderer[] renderers in attachmentRenderers.Values)
            {
                foreach (Renderer renderer in renderers)
                {
                    if (renderer != null && renderer.enabled != visible) renderer.enabled = visible;
                }
            }
            // A shadows-only body makes attachments shadows-only too; any other mode restores
            // their remembered modes.
            if (bodyVisibilitySource.shadowCastingMode == ShadowCastingMode.ShadowsOnly)
                HideAttachments();
            else
                RestoreAttachments();
        }

        /// <summary>
        /// Restores shadow modes so attachments are not left shadows-only while LateUpdate isn't
        /// running.
        /// </summary>
        private void OnDisable()
        {
            RestoreAttachments();
        }

        private void HideAttachments()
        {
            foreach (Renderer[] renderers in attachmentRenderers.Values)
                foreach (Renderer renderer in renderers)
                {
                    // Renderers already shadows-only are skipped, which keeps later frames from
                    // overwriting the recorded original with ShadowsOnly.
                    if (renderer == null || renderer.shadowCastingMode == ShadowCastingMode.ShadowsOnly) continue;
                    hiddenAttachments[renderer] = renderer.shadowCastingMode;
                    renderer.shadowCastingMode = ShadowCastingMode.ShadowsOnly;
                }
        }

        private void RestoreAttachments()
        {
            if (hiddenAttachments.Count == 0) return;
            foreach (KeyValuePair<Renderer, ShadowCastingMode> item in hiddenAttachments)
                if (item.Key != null) item.Key.shadowCastingMode = item.Value;
            // After restoring, the record is emptied so the next hide captures fresh originals.
            hiddenAttachments.Clear();
        }

        /// <summary>
        /// Local ownership and team ownership through UpgradePoints both count. A missing
        /// GameManager or UpgradePoints means only local ownership.
        /// </summary>
        public bool Owns(CosmeticItemDefinition item)
            => item != null && (owned.Contains(item.ItemId) ||
                (GameManager.Instance?.UpgradePoints?.OwnsCosmetic(item.ItemId) ?? false));

        /// <summary>
        /// 다른 플레이어에게서 받은 소유 목록과 착용 세 칸으로 이 플레이어의 모습을 맞춘다.
        /// </summary>
        public void ApplyReplicatedOutfit(IEnumerable<string> ownership,
            IList<string> outfit)
        {
            CosmeticCatalog catalog = CosmeticCatalog.Default;
            // Nothing changes unless a catalog exists and exactly three outfit entries arrive.
            // Ownership is then replaced outright, not merged.
            if (catalog == null || outfit == null || outfit.Count != 3) return;
            owned.Clear();
            foreach (string id in ownership) owned.Add(id);
            // First pass: any slot whose worn item differs from the entry at its EquipmentSlot
            // index is unequipped. Several CosmeticSlot values can map to the same index.
            foreach (CosmeticSlot slot in
                (CosmeticSlot[])Enum.GetValues(typeof(CosmeticSlot)))
            {
                CosmeticItemDefinition current = GetEquipped(slot);
                CosmeticItemDefinition expected = catalog.Find(
                    outfit[(int)CosmeticOutfitDraft.EquipmentSlot(slot)]);
                if (current != null && current != expected) Unequip(slot);
            }
            // Second pass: each id the catalog finds is added to owned so TryEquip's ownership
            // check passes. Ids the catalog doesn't find are skipped.
            foreach (string id in outfit)
            {
                CosmeticItemDefinition item = catalog.Find(id);
                if (item != null) { owned.Add(id); TryEquip(item); }
            }
            // Raised once more after any events already fired by TryEquip and Unequip.
            OnChanged?.Invoke();
        }

        public void NotifyTeamOwnershipChanged() => OnChanged?.Invoke();

        public CosmeticItemDefinition GetEquipped(CosmeticSlot slot)
            => equipped.TryGetValue(slot, out CosmeticItemDefinition item) ? item : null;

        public bool IsEquipped(CosmeticItemDefinition item)
            => item != null && GetEquipped(item.Slot) == item;

        public void GrantOwnership(CosmeticItemDefinition item)
        {
            // An id that is already owned raises no event.
            if (item == null || !owned.Add(item.ItemId)) return;
            OnChanged?.Invoke();
        }

        public bool TryEquip(CosmeticItemDefinition item)
        {
            if (item == null || !Owns(item)) return false;
            // Re-equipping the worn item succeeds without rebuilding the model or raising
            // OnChanged.
            if (GetEquipped(item.Slot) == item) return true;

            CosmeticSlot exclusiveSlot = CosmeticOutfitDraft.EquipmentSlot(item.Slot);
            // The keys are copied because Unequip removes from equipped inside the loop. Any other
            // worn slot mapped to the same EquipmentSlot is cleared, so two items never occupy one
            // equipment position.
            foreach (CosmeticSlot worn in new List<CosmeticSlot>(equipped.Keys))
                if (worn != item.Slot && CosmeticOutfitDraft.EquipmentSlot(worn) == exclusiveSlot)
                    Unequip(worn);
            equipped[item.Slot] = item;
            ApplyAttachment(item.Slot, item);
            OnChanged?.Invoke();
            return true;
        }

        public bool Unequip(CosmeticSlot slot)
        {
            // An empty slot returns false and raises nothing.
            if (!equipped.Remove(slot)) return false;
            ApplyAttachment(slot, null);
            OnChanged?.Invoke();
            return true;
        }

        public IEnumerable<KeyValuePair<CosmeticSlot, CosmeticItemDefinition>>
            EquippedItems => equipped;

        /// <summary>
        /// 입고 있던 옷을 벗기고 소유 목록을 처음부터 가진 아이템으로 되돌린다.
        /// </summary>
        public void ResetRun()
        {
            // Models are torn down per slot before clearing. Body thereby also resets the clothing
            // colour, and only one OnChanged fires at the end.
            foreach (CosmeticSlot worn in new List<CosmeticSlot>(equipped.Keys))
                ApplyAttachment(worn, null);
            equipped.Clear();
            owned.Clear();
            foreach (CosmeticItemDefinition item in startingItems)
                if (item != null) owned.Add(item.ItemId);
            OnChanged?.Invoke();
        }

        /// <summary>
        /// The slot's existing model is always removed first, so passing a null item simply clears
        /// the slot.
        /// </summary>
        private void ApplyAttachment(CosmeticSlot slot, CosmeticItemDefinition item)
        {
            if (spawnedAttachments.TryGetValue(slot, out GameObject oldAttachment)
                && oldAttachment != null)
            {
                // Deactivated first because Destroy takes effect only at the end of the frame.
                // DestroyImmediate is used outside play mode, where Destroy cannot be used.
                oldAttachment.SetActive(false);
                if (Application.isPlaying) Destroy(oldAttachment);
                else DestroyImmediate(oldAttachment);
            }
            spawnedAttachments.Remove(slot);
            attachmentRenderers.Remove(slot);
            // Called even with a null item, so leaving the Body slot reverts the clothing colour.
            if (slot == CosmeticSlot.Body) ApplyClothingColor(item);

            if (item == null || item.AttachmentPrefab == null) return;

            Transform anchor = ResolveAnchor(slot);
            // The equipped entry stays in place even though no model is attached.
            if (anchor == null)
            {
                Debug.LogWarning($"PlayerCosmetics: {slot} 를 붙일 자리를 찾지 못해 모델을 달지 않았다. " +
                                 "착용 기록은 남는다.", this);
                return;
            }

            // Every child, including inactive ones, takes the layer of the bone it hangs from.
            GameObject attachment = Instantiate(item.AttachmentPrefab, anchor);
            attachment.name = $"Cosmetic_{slot}_{item.ItemId}";
            foreach (Transform transform in attachment.GetComponentsInChildren<Transform>(true))
                transform.gameObject.layer = anchor.gameObject.layer;
            Transform character = ResolveCharacterRoot();
            // 소켓은 소켓 크기 그대로가 아니라 모델이 있는 값 공간으로 옮겨 읽는다.
            Vector3 units = CosmeticAttachmentFitter.ModelUnits(character, anchor);
            var profile = GetComponent<CosmeticAttachmentProfile>();
            Vector3 slotOffset = profile != null ? profile.Offset(slot) : Vector3.zero;
            // Position is item position plus profile offset, then scaled per axis by units; scale
            // works the same way, times the profile's factor. For example, units of 0.01 on each
            // axis turn position (0,10,0) into (0,0.1,0).
            attachment.transform.localPosition = Vector3.Scale(item.AttachmentPosition + slotOffset, units);
            attachment.transform.localRotation = Quaternion.Euler(item.AttachmentEuler);
            attachment.transform.localScale = Vector3.Scale(item.AttachmentScale, units) *
                (profile != null ? profile.Scale(slot) : 1f);
            // Automatic fitting runs after the manual placement, unless a profile turns it off.
            if (profile == null || profile.AutomaticFitting)
                CosmeticAttachmentFitter.TryFit(BodySkin, character, anchor,
                    attachment.transform, item, profile);
            spawnedAttachments[slot] = attachment;
            // Recorded so LateUpdate can mirror the body's visibility and shadow mode onto this
            // model.
            attachmentRenderers[slot] = attachment.GetComponentsInChildren<Renderer>(true);
        }

        /// <summary>
        /// 슬롯에서 빠질 때도 불러 옷 색을 되돌려 놓는다.
        /// </summary>
        private void ApplyClothingColor(CosmeticItemDefinition item)
        {
            // The colour component is added only when the item actually changes clothing colour.
            // An existing one is applied with the item, null included, to revert.
            var color = GetComponent<CosmeticClothingColor>();
            if (color == null && item != null && item.ChangesClothingColor)
                color = gameObject.AddComponent<CosmeticClothingColor>();
            if (color != null) color.Apply(item);
        }

        /// <summary>
        /// Bone names are tried in order, and the first name found anywhere under the root wins, so
        /// UpperChest beats Chest. Head and Face share the Head bone, and any other slot gets no
        /// anchor.
        /// </summary>
        private Transform ResolveAnchor(CosmeticSlot slot)
        {
            Transform root = ResolveCharacterRoot();
            if (root == null) return null;

            string[] names;
            switch (slot)
            {
                case CosmeticSlot.Head: names = new[] { "Head" }; break;
                case CosmeticSlot.Face: names = new[] { "Head" }; break;
                case CosmeticSlot.Body: names = new[] { "UpperChest", "Chest", "Body_03", "Spine" }; break;
                case CosmeticSlot.Back: names = new[] { "UpperChest", "Chest", "Body_03", "Spine" }; break;
                default: names = Array.Empty<string>(); break;
            }

            // The root itself and inactive children are searched too.
            Transform[] candidates = root.GetComponentsInChildren<Transform>(true);
            foreach (string name in names)
                foreach (Transform candidate in candidates)
                    if (candidate.name == name) return candidate;
            return null;
        }

        private Transform ResolveCharacterRoot()
        {
            if (characterRoot != null) return characterRoot;
            SkinnedMeshRenderer body = BodySkin;
            if (body != null)
            {
                // The parent of the body skin is taken as the root, or the skin itself if it has
                // no parent.
                characterRoot = body.transform.parent != null
                    ? body.transform.parent : body.transform;
                return characterRoot;
            }
            // This fallback is not cached, so a later call can still find the body and cache a
            // better root.
            return transform;
        }

        /// <summary>
        /// Looked up again on every access, PlayerLook first, then the first skinned mesh in
        /// children.
        /// </summary>
        private SkinnedMeshRenderer BodySkin => FindBodySkin(this);

        /// <summary>몸은 PlayerLook 의 BodyRenderer → 자식 SkinnedMeshRenderer 순서로 찾는다.</summary>
        internal static SkinnedMeshRenderer FindBodySkin(Component owner)
            => owner.GetComponent<PlayerLook>()?.BodyRenderer as SkinnedMeshRenderer
               ?? owner.GetComponentInChildren<SkinnedMeshRenderer>(true);
    }
}
