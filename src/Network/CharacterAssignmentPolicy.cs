/*
 * Stateless rules for choosing characters from a list of claims, each pairing a client id with a
 * character. They decide whether a requested character may be taken, which free character comes
 * first, next, or at a given position, and who owns one. A character counts as free only if
 * DemoBuild.IsCharacterAllowed accepts it and no claim names it. Every search walks
 * CharacterIds.All in its fixed order, and ownership is found by scanning the claims each time.
 */
using System.Collections.Generic;
using CallaDex.Core;
using UnityEngine;

namespace CallaDex.Network
{
    /// <summary>
    /// 캐릭터 자리 선점의 판정 규칙. 무엇이 차지했고 누가 몰았는지는 네트워크 상태가 안다.
    /// 이 규칙은 같은 입력에 같은 답을 낼 뿐이다.
    /// </summary>
    public static class CharacterAssignmentPolicy
    {
        public const float DefaultReachDistance = 3f;

        public static bool IsWithinReach(Vector3 actorPosition, Vector3 stationPosition, float maxDistance)
        {
            // A maxDistance of zero or less turns the reach check off, so every position counts as
            // within reach.
            if (maxDistance <= 0f)
                return true;
            // Y(수직)는 빼고 — 층/상하 차이에 자리를 놓치면 안 된다.
            float dx = actorPosition.x - stationPosition.x;
            float dz = actorPosition.z - stationPosition.z;
            // Squared distances avoid a square root. For example, dx 2 and dz 2 give 8, which fits
            // a reach of 3 (9) but not a reach of 2.5 (6.25).
            return (dx * dx + dz * dz) <= maxDistance * maxDistance;
        }

        public readonly struct Claim
        {
            public readonly ulong       ClientId;
            public readonly CharacterId Character;

            public Claim(ulong clientId, CharacterId character)
            {
                ClientId  = clientId;
                Character = character;
            }
        }

        /// <summary>정해진 순서에서 첫 비는 캐릭터. 새 몰이는 Fox(0)에서 시작한다.</summary>
        public static CharacterId LowestFree(IReadOnlyList<Claim> claims)
        {
            for (int i = 0; i < CharacterIds.All.Length; i++)
            {
                if (DemoBuild.IsCharacterAllowed(CharacterIds.All[i]) && !IsOwned(claims, CharacterIds.All[i]))
                    return CharacterIds.All[i];
            }
            // When every allowed character is taken, the first entry of All is returned anyway, so
            // the result may already be owned.
            return CharacterIds.All[0];
        }

        /// <summary>선점 요청을 받아도 되는지 — 출발 전, 임명 전, 비는 자리만.</summary>
        public static bool CanClaim(
            IReadOnlyList<Claim> claims,
            int                  rawCharacter,
            bool                 gameStarted,
            bool                 requesterReady,
            out CharacterId      character)
        {
            // character is set before any check so it has a value on every false return.
            character = CharacterId.Fox;
            if (gameStarted)
                return false;
            if (requesterReady)
                return false;
            // The raw int is range-checked before the cast, because casting any int to an enum
            // succeeds.
            if (!CharacterIds.IsDefined(rawCharacter))
                return false;
            character = (CharacterId)rawCharacter;
            return DemoBuild.IsCharacterAllowed(character) && !IsOwned(claims, character);
        }

        /// <summary>+1 / -1 만큼 가다가 비는 자리를 만난 곳. 전부 찼으면 거짓.</summary>
        public static bool TryStep(
            IReadOnlyList<Claim> claims,
            CharacterId          current,
            int                  direction,
            out CharacterId      character)
        {
            character = current;
            if (direction == 0)
                return false;

            int count = CharacterIds.All.Length;
            int step  = direction > 0 ? 1 : -1;
            // IndexOf falls back to 0 for a character not in All, so the search then starts from
            // the first entry.
            int start = IndexOf(current);
            // offset stops one short of count, so the current character itself is never returned,
            // even when it is the only free one.
            for (int offset = 1; offset < count; offset++)
            {
                // Adding count before the second modulo keeps the index non-negative when stepping
                // backwards. With 8 characters, start 0 and step -1 at offset 1 give (-1 % 8 + 8)
                // % 8 = 7, the last entry.
                CharacterId candidate = CharacterIds.All[((start + step * offset) % count + count) % count];
                if (DemoBuild.IsCharacterAllowed(candidate) && !IsOwned(claims, candidate))
                {
                    character = candidate;
                    return true;
                }
            }
            return false;
        }

        /// <summary>허용된 캐릭터 중 아직 비는 자리 수.</summary>
        public static int CountFree(IReadOnlyList<Claim> claims)
        {
            int free = 0;
            for (int i = 0; i < CharacterIds.All.Length; i++)
            {
                if (DemoBuild.IsCharacterAllowed(CharacterIds.All[i]) && !IsOwned(claims, CharacterIds.All[i]))
                    free++;
            }
            return free;
        }

        /// <summary>참가자 순서(index, 모듈러)로 정해진 순서상 index번째 비는 자리. 빠져나가서 비면 남은 사람 순서가 당겨진다.</summary>
        public static CharacterId FreeAt(IReadOnlyList<Claim> claims, int index)
        {
            int free = CountFree(claims);
            if (free == 0)
                return CharacterIds.All[0];

            // The double modulo maps any index, negative ones included, onto the free slots. With
            // 3 free, index 4 gives 1 and index -1 gives 2, and that many free characters are then
            // skipped in All order.
            int target = ((index % free) + free) % free;
            for (int i = 0; i < CharacterIds.All.Length; i++)
            {
                if (DemoBuild.IsCharacterAllowed(CharacterIds.All[i]) && !IsOwned(claims, CharacterIds.All[i]))
                {
                    if (target == 0)
                        return CharacterIds.All[i];
                    target--;
                }
            }
            return CharacterIds.All[0];
        }

        public static bool TryGetOwner(IReadOnlyList<Claim> claims, CharacterId character, out ulong clientId)
        {
            clientId = 0UL;
            // A null claims list is treated as empty. The other methods check ownership through
            // here, so with null claims they see every character as unowned.
            if (claims == null)
                return false;
            for (int i = 0; i < claims.Count; i++)
            {
                // The first matching claim wins, so if two claims name the same character only the
                // earlier client id is reported.
                if (claims[i].Character == character)
                {
                    clientId = claims[i].ClientId;
                    return true;
                }
            }
            return false;
        }

        static bool IsOwned(IReadOnlyList<Claim> claims, CharacterId character)
        {
            return TryGetOwner(claims, character, out _);
        }

        static int IndexOf(CharacterId character)
        {
            for (int i = 0; i < CharacterIds.All.Length; i++)
            {
                if (CharacterIds.All[i] == character)
                    return i;
            }
            return 0;
        }
    }
}
