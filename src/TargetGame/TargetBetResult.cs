/*
 * Read-only data shapes for a betting game's results, state, bet replies and bet entries, filled
 * by Newtonsoft.Json deserialization. With MemberSerialization.Fields, the serializer reads and
 * writes the private fields by their own names and ignores the properties, so renaming a field
 * changes its JSON key. Nothing in these classes assigns the fields; the getters only expose what
 * deserialization stored.
 */
using System.Collections.Generic;
namespace RenviRa.TargetGame {
    //遊戲回傳結果
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public class TargetBetResult
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int? totalRounds;
        //局數(支)
        public int? TotalRounds
        {
            get { return totalRounds; }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal numOfHandCards;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal numOfQiptCards;
        //本金額
        public decimal principal
        {
            get { return this.numOfHandCards; }
        }
        //派彩金額
        public decimal Payouts
        {
            get { return this.numOfQiptCards; }
        }
    }
    //遊戲狀態
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public class TargetPlayerGameState
    {
        public decimal GameId
        {
            get { return this.gameId; }
        }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal gameId;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<TargetBetEntry> betResultList;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool IsShowCallResult;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private long betSerialNo;
        public List<TargetBetEntry> GetBetEntryList
        {
            // When the field is null, each read returns a fresh empty list that is not stored.
            // Items added to that list are lost, and the null field still serializes as null.
            get { return betResultList ?? new List<TargetBetEntry>(); }
        }
        //是否需要顯示開牌結果
        public bool GetIsShowCallResult
        {
            get { return this.IsShowCallResult; }
        }
        public long GetBetSerialNo
        {
            get { return this.betSerialNo; }
        }
    }
    //下注回應
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public class TargetBetAccepted
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string message;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal liveBalance;
        /// <summary>錯誤話句</summary>
        public string GetMessage
        {
            get { return message; }
        }

        public decimal GetLiveBalance
        {
            get { return this.liveBalance; }
        }
    }
    //下注
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public class TargetBetEntry
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int isCombo;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private decimal theOdd;

        public int GetIsCombo
        {
            get { return isCombo; }
        }
        ///<summary>賠率</summary>
        public decimal GetODD
        {
            get { return theOdd; }
        }
    }
}
