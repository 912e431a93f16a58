/*
 * Builds the text and rules for the team upgrade shop. PlayerUpgradeShopRules maps each kind to a
 * name, tab and effect lines, and Comparison merges two stages' effect text line by line. Present
 * wraps a TeamUpgradeStage row and the balance into a PlayerUpgradeShopItem, whose constructor
 * derives the target stage, cost, whether buying is allowed, and every caption. No item ever
 * offers a refund.
 */
using System;
using System.Collections.Generic;
using CallaDex.Combat;
using CallaDex.Items;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using CallaDex.Player;
using CallaDex.Resource;

namespace CallaDex.UI
{
    public static class PlayerUpgradeShopRules
    {
        public static readonly IReadOnlyList<TeamUpgradeKind> DisplayOrder=Array.AsReadOnly(new[]{TeamUpgradeKind.Sword,TeamUpgradeKind.Bow,TeamUpgradeKind.Pickaxe,TeamUpgradeKind.Shovel,TeamUpgradeKind.Axe,TeamUpgradeKind.Carry,TeamUpgradeKind.Throw,TeamUpgradeKind.Sprint,TeamUpgradeKind.Tribute});
        private static readonly string[] Names={"","검","곡괭이","삽","도끼","운반","던지기","달리기","헌납","활"};
        /// <summary>
        /// Indexes Names by the enum's integer value. Values out of range clamp to the first or
        /// last entry.
        /// </summary>
        public static string Name(TeamUpgradeKind kind)=>Names[Math.Clamp((int)kind,0,Names.Length-1)];
        // SHOP TAB
        public static int Tab(TeamUpgradeKind kind)=>kind is >=TeamUpgradeKind.Sword and<=TeamUpgradeKind.Axe or TeamUpgradeKind.Bow?0:1;
        public static string Category(TeamUpgradeKind kind)=>Tab(kind)==0?"무기":Name(kind);
        // DETAIL
        public static string Effect(TeamUpgradeKind kind,uint stage)
        {
            if(kind==TeamUpgradeKind.Bow)return "완전 당김 피해  "+ArrowRules.MaxDamage(stage).ToString("0.##")+(stage>=3?"\n완전 당김 명중 시 2초간 30% 둔화":"");
            // Sword uses weapon index 4 and other kinds use their enum value minus one, as passed
            // to FinalWeaponDamage.
            int weapon=kind==TeamUpgradeKind.Sword?4:(int)kind-1;
            // Kinds whose value is 4 or less get a damage line. All but Sword add a gather-time
            // line, where a factor of 0.85 would print as 85%.
            if((int)kind<=4)
            {
                string line="공격력  "+CombatHealthRules.FinalWeaponDamage(weapon,stage).ToString("0.##");
                return kind==TeamUpgradeKind.Sword
                    ?line+(stage>=3?"\n명중 시 25% 확률로 1초 기절":"")
                    :line+"\n채집 시간  "+(GatherUpgradeRules.TimeFactor(stage)*100).ToString("0")+"%";
            }
            return kind switch
            {
                TeamUpgradeKind.Carry=>"재료·도로  "+(3+(stage!=0?1:0)).ToString("0")+"개",
                TeamUpgradeKind.Throw=>"최대 거리  ×"+PlayerThrowRules.Current.Multiplier(stage).ToString("0.0"),
                TeamUpgradeKind.Sprint=>"속도  "+(SprintUpgradeRules.SpeedMultiplier(stage)*100).ToString("0")+"%\n소모  "+(SprintUpgradeRules.DrainMultiplier(stage)*100).ToString("0")+"%\n회복  "+(SprintUpgradeRules.RecoveryMultiplier(stage)*100).ToString("0")+"%",
                TeamUpgradeKind.Tribute=>"기분 회복  +"+(TributeRules.Recovery(1,(int)stage)-1).ToString("0")+"%p\n기분 초과 버프  +10%·초과량만큼 지속",
                _=>""
            };
        }
        /// <summary>
        /// Keeps each line's label from the earlier stage and appends the later value after the
        /// first double space. For example "X  10" and "X  12" give "X  10 → 12". Later lines with
        /// no earlier counterpart, such as the stage-3 bonus line, are kept whole.
        /// </summary>
        public static string Comparison(TeamUpgradeKind kind,uint from,uint to)
        {
            string before=Effect(kind,from); if(from==to)return before;
            string[] old=before.Split('\n'),next=Effect(kind,to).Split('\n');
            for(int i=0;i<next.Length;i++) if(i<old.Length){int start=next[i].IndexOf("  ",StringComparison.Ordinal);next[i]=old[i]+" → "+(start<0?next[i]:next[i].Substring(start+2));}
            return string.Join("\n",next);
        }
        /// <summary>
        /// Being busy and the shop being closed both block buying in the same way.
        /// </summary>
        public static PlayerUpgradeShopItem Present(TeamUpgradeStage row,int balance,uint selectedStage=0,bool busy=false,bool closed=false)=>new(row,balance,selectedStage,busy||closed);
        // PLAYER COPY
        public static string Rejection(TradeRejectReason reason)=>Rejection(reason,TradeAction.Purchase);
        // PURCHASE ONLY
        public static string Rejection(TradeRejectReason reason,TradeAction action)=>reason switch
        {
            TradeRejectReason.InsufficientFunds=>"도토리 부족",
            TradeRejectReason.InDebt=>"빚을 먼저 갚아야 해요",
            TradeRejectReason.Locked=>"출발 중에는 거래할 수 없어요",
            TradeRejectReason.MaxStage=>"최대 강화",
            TradeRejectReason.Prerequisite=>"이전 단계부터 구매해요",
            TradeRejectReason.NotUnlocked=>"먼저 해금해요",
            TradeRejectReason.NotRefundable=>"구매 후에는 취소하거나 환불할 수 없어요",
            TradeRejectReason.StaleVersion=>"팀 구매가 바뀌었어요. 다시 선택해요",
            TradeRejectReason.StageMismatch=>"선택한 단계가 바뀌었어요. 다시 선택해요",
            TradeRejectReason.StaleAttempt=>"지난 구간의 요청이에요. 다시 선택해요",
            _=>"지금은 구매할 수 없어요"
        };
    }
    public readonly struct PlayerUpgradeShopItem
    {
        public readonly uint Max,Target;
        public readonly bool Locked,Acquired,AtMax,CanBuy,CanRefund;
        public readonly int? Cost,RefundCost;
        public readonly string Stages,Progress,Effects,BuyCaption,RefundCaption,Hint,RefundHint;
        internal PlayerUpgradeShopItem(TeamUpgradeStage row,int balance,uint selection,bool blocked)
        {
            Max=AdvanceRules.MaxStage(row.Kind);Locked=row.PendingLocked;
            // PENDING CAP
            AtMax=!Locked&&row.Pending>=Max;Target=Locked?0:selection>0?selection:Math.Min(row.Pending+1,Max);
            // With a selection, a stage at or below Pending counts as acquired. For example,
            // selection 2 with Pending 3 is acquired.
            Acquired=!Locked&&(selection>0?row.Pending>=Target:AtMax);
            // Locked rows price the unlock. Acquired rows have no cost.
            Cost=Locked?TeamUpgradeRules.UnlockPrice(row.Kind):Acquired?null:TeamUpgradeRules.Price(row.Kind,Target);
            // PURCHASE ONLY
            CanBuy=!blocked&&!Acquired&&Cost.HasValue&&balance>=Cost.Value&&balance>=0&&(Locked||Target==row.Pending+1);
            RefundCost=null;CanRefund=false;
            Stages="현재 적용 "+StageLabel(row.ConfirmedLocked,row.Confirmed)+" · 구매 "+StageLabel(Locked,row.Pending)+"\n최대 "+Max+"단계";
            Progress=Locked?"잠금 · 해금 필요":AtMax?"최대 강화":Acquired?"강화 완료":row.Pending==0&&TeamUpgradeAuthority.RequiresUnlock(row.Kind)?"해금됨 · 0 → 1단계":(Target-1)+" → "+Target+"단계";
            // An acquired target compares with itself, giving plain text. A selection compares
            // with the stage below it. Otherwise Pending is compared with Target.
            Effects=Locked?PlayerUpgradeShopRules.Effect(row.Kind,0):PlayerUpgradeShopRules.Comparison(row.Kind,Acquired?Target:selection>0?Target-1:row.Pending,Target);
            BuyCaption=Locked?"해금   "+Cost+" 도토리":Acquired?Progress:"강화   "+Cost+" 도토리";
            RefundCaption="환불 불가";RefundHint="도토리를 지불한 구매는 취소하거나 환불할 수 없어요";
            // HINT
            Hint=Acquired?"":!Locked&&Target>row.Pending+1?"이전 단계 필요":balance<0?"빚을 먼저 갚아야 해요":Cost.HasValue&&balance<Cost.Value?"도토리 부족":Locked?"해금 후 1단계부터 강화해요":"";
        }
        private static string StageLabel(bool locked,uint stage)=>locked?"잠금":stage+"단계";
    }
}
