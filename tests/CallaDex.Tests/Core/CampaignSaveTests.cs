/*
 * Covers the campaign save slots and the save session. Leaving Gameplay for Result clears both the
 * current and the pending save. The store holds at most five saves and refuses a sixth write.
 * Names of 21 characters are refused and surrounding spaces are trimmed, and a second delete of
 * the same id fails. The last test maps save data to its network resume message without starting
 * the engine.
 */
using System.Linq;
using CallaDex.Core;
using UnityEngine;
using Xunit;

namespace CallaDex.Tests.Core
{
    [Collection("Engine")]
    public class CampaignSaveTests
    {
        /// <summary>
        /// Starts a new session under the name and writes it. The write must succeed. The session's
        /// data is returned so callers can use its id.
        /// </summary>
        static CampaignSaveData Save(string name)
        {
            CampaignSaveSession.BeginNew(name);
            CampaignSaveData save = CampaignSaveSession.Current;
            Assert.True(CampaignSaveSession.Write(save));
            return save;
        }

        [Fact]
        public void LeavingGameplayEndsTheCampaignSession()
        {
            CoreFixture.Reset();
            var manager = new GameObject("GameManager").AddComponent<GameManager>();
            manager.RequestState(GameStateType.Gameplay);
            CampaignSaveSession.BeginNew("행차 1");
            // A pending load is set as well, so the test can show that leaving Gameplay clears it
            // along with the current session.
            CampaignSaveSession.PendingLoad = CampaignSaveSession.Current;
            manager.RequestState(GameStateType.Result);
            Assert.Null(CampaignSaveSession.Current);
            Assert.Null(CampaignSaveSession.PendingLoad);
        }

        [Fact]
        public void SlotsListRenameDeleteAndRefuseASixthSave()
        {
            CoreFixture.Reset();
            CampaignSaveData first = Save("행차 1");
            // With the first save, five slots now exist, and IsFull treats a count of five as
            // full.
            for (int i = 2; i <= 5; i++) Save("행차 " + i);
            Assert.True(CampaignSaveRules.IsFull(CampaignSaveStore.List().Count));
            // Given names ending 1 to 5, the next default name uses the number one past them.
            Assert.Equal("행차 6", CampaignSaveRules.NextDefaultName(CampaignSaveStore.List().Select(s => s.name)));

            CampaignSaveSession.BeginNew("행차 6");
            // The store is full, so the write is refused and the count below stays at five.
            Assert.False(CampaignSaveSession.Write(CampaignSaveSession.Current));
            Assert.Equal(5, CampaignSaveStore.List().Count);

            // A 21-character name is rejected; the next rename shows that leading and trailing
            // spaces are trimmed before storing.
            Assert.False(CampaignSaveStore.Rename(first.id, new string('가', 21)));
            Assert.True(CampaignSaveStore.Rename(first.id, "  왕의 행차  "));
            Assert.Contains(CampaignSaveStore.List(), s => s.id == first.id && s.name == "왕의 행차");

            Assert.True(CampaignSaveStore.Delete(first.id));
            // Deleting an id that is already gone returns false rather than succeeding again.
            Assert.False(CampaignSaveStore.Delete(first.id));
            Assert.DoesNotContain(CampaignSaveStore.List(), s => s.id == first.id);
        }

        [Fact]
        public void ResumeMessageCarriesTheSave()
        {
            // No engine reset is needed; ToProto is checked as a pure conversion, with int fields
            // read back as uint where the message uses them.
            var save = new CampaignSaveData { id = "0123456789abcdef0123456789abcdef", clearedStage = 2, departed = true, acorns = 7 };
            save.purchasedCarts.Add(3);
            save.cartUpgrades.Add(new CampaignSaveUpgrade { id = 1, level = 2 });
            var resume = CampaignSave.ToProto(save);
            Assert.Equal(2u, resume.ClearedStage);
            Assert.True(resume.Departed);
            Assert.Equal(7, resume.Acorns);
            Assert.Equal(new[] { 3 }, resume.PurchasedCarts.ToArray());
            Assert.Equal(2u, resume.CartUpgrades[0].Level);
            // A null save converts to a null message.
            Assert.Null(CampaignSave.ToProto(null));
        }
    }
}
