/*
 * Turns a chair mannequin into a pickable character slot. The interaction system reads the prompt,
 * range and interactability, and Interact sends a request for this character to the roster that
 * WaitingRoomContext supplied through Bind. WaitingRoomContext also pushes ownership and
 * game-start flags in through SetOwned and SetGameStarted, which hide the mannequin and block
 * further picks. The station registers itself under its character in Awake, so it is only bound if
 * it is registered when the context attaches to a session.
 */
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using Unity.Netcode;
using UnityEngine;

namespace CallaDex.WaitingRoom
{
    /// <summary>
    /// 대기실 의자에 앉아 있는 캐릭터. 비어 있으면 누구나 이 자리를 골라
    /// "행차하기 (으)로" 할 수 있고, 이미 다른 사람이 가져간 자리에는 더 이상 상호작용할 수 없다.
    /// 누가 이 캐릭터를 가져가면 의자 위의 마네킹을 숨긴다.
    /// </summary>
    [DisallowMultipleComponent]
    public sealed class CharacterPickStation : MonoBehaviour, IInteractable, IInteractionRangeLimited
    {
        [Tooltip("이 자리가 주는 캐릭터.")]
        [SerializeField]
        private CharacterId character;

        [Tooltip("의자에 앉아 있는 마네킹. 누가 이 캐릭터를 가져가면 숨긴다.")]
        [SerializeField]
        private GameObject mannequin;

        [Tooltip("표시 이름을 얻을 카탈로그. 비우면 열거형 이름을 쓴다.")]
        [SerializeField]
        private CharacterCatalog catalog;

        private IRoomRoster roster;
        private bool owned;
        private bool gameStarted;

        public CharacterId Character
        {
            get { return character; }
        }

        public Transform Transform
        {
            // Interaction targeting and TryGetStationPosition use the mannequin's transform when
            // one is assigned, and this object's transform otherwise.
            get { return mannequin != null ? mannequin.transform : transform; }
        }

        public string InteractionPrompt
        {
            // With no catalog the prompt uses the enum name, so the particle is chosen from the
            // last character of that name.
            get { return KoreanParticle.EuroRo(DisplayName) + " 행차하기"; }
        }

        public bool IsInteractable
        {
            // All three conditions must hold, so a character rejected by DemoBuild is never
            // pickable, even when nobody owns it.
            get { return DemoBuild.IsCharacterAllowed(character) && !owned && !gameStarted; }
        }

        public float MaxInteractionRange
        {
            get { return 3.0f; }
        }

        private string DisplayName
        {
            get { return catalog != null ? catalog.DisplayNameFor(character) : character.ToString(); }
        }

        private void Awake()
        {
            WaitingRoomContext.RegisterStation(this);
        }

        private void OnDestroy()
        {
            WaitingRoomContext.UnregisterStation(this);
        }

        private void Start()
        {
            // Reapplies the flag at scene start so the mannequin's visibility matches it even if
            // SetOwned was never called; a disallowed character's mannequin is hidden here.
            SetOwned(owned);
        }

        /// <summary>WaitingRoomContext 만 부른다. 선택(RequestCharacter)은 이 로스터를 경유한다.</summary>
        public void Bind(IRoomRoster value)
        {
            roster = value;
        }

        public void SetOwned(bool value)
        {
            owned = value;
            if (mannequin != null)
            {
                // The mannequin is shown only for an allowed character that nobody owns.
                mannequin.SetActive(DemoBuild.IsCharacterAllowed(character) && !value);
            }
        }

        public void SetGameStarted(bool value)
        {
            gameStarted = value;
        }

        /// <summary>
        /// 상호작용한 액터를 소유한 클라이언트만 이 자리의 캐릭터를 요청한다.
        /// </summary>
        public bool Interact(GameObject actor)
        {
            // Without a bound roster there is nowhere to send the request, so interaction fails
            // until WaitingRoomContext calls Bind.
            if (!IsInteractable || roster == null || actor == null)
            {
                return false;
            }

            NetworkObject network = actor.GetComponentInParent<NetworkObject>();
            // The NetworkObject is looked up on the actor or its parents, and an actor without one
            // also fails.
            if (network == null || !network.IsOwner)
            {
                return false;
            }

            // The request carries the enum's integer value. The roster decides whether it
            // succeeds, and the resulting ownership comes back through SetOwned.
            roster.RequestCharacter((int)character);
            return true;
        }
    }
}
