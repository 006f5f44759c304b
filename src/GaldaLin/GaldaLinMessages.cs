/*
 * Holds the game's fixed message texts and a set of plain data classes for round, state, bet,
 * error and win information. The classes have only public get/set properties with no constructors,
 * initializers or logic, so any validation or defaulting happens wherever they are filled. Unset
 * numbers stay zero and unset strings and lists stay null.
 */
using System;
using System.Collections.Generic;

namespace RenviRa.GaldaLin
{
    #region Message Constants

    /// <summary>
    /// These are const fields, so C# copies their values into every assembly that reads them.
    /// Changing a text means rebuilding those callers as well, not just this one.
    /// </summary>
    public static class BingoMessages
    {
        public const string SelectChip = "Please select a chip to place your bet.";
        public const string InsufficientBalance = "Insufficient balance for that stake.";
        public const string PlacingBet = "Placing Bet...";
        public const string BetAccepted = "Your Bet Has Been Accepted.";
        public const string BetFailed = "Bet placement failed.";
        public const string BetTimeOver = "Bet time Over";
        public const string ReelSpin = "FOR AMUSEMENT ONLY NO CASE VALUE";
        public const string Win = "Congratulations! Your winning points have been added to your score!";
        public const string Loss = "Better Luck Next Time!";
        public const string Connecting = "Connecting to server...";
        public const string ConnectFailed = "Failed to connect: Invalid player session or status.";
        public const string Reconnecting = "Reconnecting to server...";
        public const string Unauthorized = "Session expired or unauthorized. Returning to login screen...";
        public const string None = "";
    }

    #endregion

    #region Server Response Models

    /// <summary>
    /// MinBet and MaxBet are int here, while BingoState carries MinBet as decimal. Code that copies
    /// between the two needs a conversion.
    /// </summary>
    public class BingoRoundStarted
    {
        public string Status { get; set; }
        public int TimeLeft { get; set; }
        public string RoundId { get; set; }
        public int TargetIndex { get; set; }
        public int P2pLeftReels { get; set; }
        /// <summary>
        /// Stays null unless assigned, so readers should check for null before iterating.
        /// </summary>
        public List<int> AvailableChips { get; set; }
        public int MinBet { get; set; }
        public int MaxBet { get; set; }
    }

    public class BingoRoundTick
    {
        public string Status { get; set; }
        public string RoundId { get; set; }
        public int TimeLeft { get; set; }
        public int TargetIndex { get; set; }
    }

    public class BingoState
    {
        public string CurrentState { get; set; }
        public decimal Balance { get; set; }
        public string RoundId { get; set; }
        public string CurrentBetRoundId { get; set; }
        public string CurrentTarget { get; set; }
        public List<int> AvailableChips { get; set; }
        public decimal MinBet { get; set; }
        /// <summary>
        /// If this is never assigned it holds DateTime.MinValue. The property type does not force
        /// DateTimeKind.Utc.
        /// </summary>
        public DateTime ServerTimeUtc { get; set; }
        /// <summary>
        /// This is an int, not a DateTime, so it cannot be compared directly with ServerTimeUtc.
        /// </summary>
        public int RoundEndsAt { get; set; }
        public string Status { get; set; }
        public int TotalPlacedPoints { get; set; }
        public int TotalWonPoints { get; set; }
    }

    public class BetConfirmed
    {
        public decimal NewBalance { get; set; }
    }

    public class BingoError
    {
        public string Message { get; set; }
    }

    #endregion

    #region Other
    public class BingoWin
    {
        public string Status { get; set; }
        public decimal WinAmount { get; set; }
        public decimal NewBalance { get; set; }
        /// <summary>
        /// Each inner list holds ints. Both the outer list and its inner lists can be null when
        /// unset.
        /// </summary>
        public List<List<int>> Win_List { get; set; }
        public int Line_Count { get; set; }
    }
    #endregion
}
