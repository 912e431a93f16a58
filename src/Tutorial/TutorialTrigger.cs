/*
 * Names the player actions and game events a tutorial can key on, with None as the zero default.
 * Values are implicit, so inserting a member shifts every later number.
 */
using UnityEngine;
using CallaDex.Core;
using CallaDex.UI;

namespace CallaDex.Tutorial
{
    public enum TutorialTrigger
    {
        None,
        Move,
        Sprint,
        PickUpTool,
        Gather,
        StoreInCart,
        CraftProduced,
        InstallRoad,
        InstallBridge,
        PickUpLoot,
        Donate,
        CarryCorpse,
        Revive,
        DropItem,
        OpenChest,
        PickUpRoadTile,
        SendPing,
        SendEmoji,
        ExecutionWarning,
        MoodRecovered,
        BanditAmbush,
        DefeatBandit
    }
}
