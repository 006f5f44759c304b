#nullable enable
using System;

namespace RenviRa.GaldaLin
{
    /// <summary>
    /// Finite state machine holding the client-side state of a bingo game round.
    /// </summary>
    public sealed class BingoFSM
    {
        #region static‐component
        /// <summary>
        /// Lazy&lt;T&gt; with the default mode is thread-safe, so the first access to Instance from
        /// any thread creates exactly one BingoFSM and every later caller gets that same object.
        /// </summary>
        private static readonly Lazy<BingoFSM> _instance =
                    new(() => new BingoFSM());
        #endregion static‐component

        // ------------------------------------------------------------
        // Singleton Access
        // ------------------------------------------------------------
        public static BingoFSM Instance => _instance.Value;

        // ------------------------------------------------------------
        // State
        // ------------------------------------------------------------
        public BingoGameState State { get; private set; }

        /// <summary>
        /// Null until the first round starts, despite the non-nullable declaration.
        /// </summary>
        public string RoundId { get; private set; }

        public int RoundNumber { get; private set; }

        /// <summary>
        /// Read MsLeft together with TotalMs; nothing here keeps MsLeft within zero and TotalMs.
        /// </summary>
        public int MsLeft { get; private set; }

        public int TotalMs { get; private set; }

        public BingoConnectionState ConnectionState { get; private set; }

        /// <summary>
        /// Betting is open only in the betting state while time is left.
        /// </summary>
        public bool CanBet => State == BingoGameState.Betting && MsLeft > 0;

        public void SetConnectionState(BingoConnectionState state) => ConnectionState = state;

        public void StartRound(string roundId, int secondsLeft)
        {
            State = BingoGameState.Betting;
            RoundId = roundId;
            TotalMs = MsLeft = secondsLeft * 1000;
        }

        /// <summary>
        /// Applies a countdown tick of the current round; a tick of another (older) round is
        /// ignored and false returned.
        /// </summary>
        public bool ApplyTick(string roundId, int secondsLeft)
        {
            if (roundId != RoundId) return false;
            MsLeft = secondsLeft * 1000;
            return true;
        }

        public void EndRound(int roundNumber)
        {
            State = BingoGameState.Result;
            RoundNumber = roundNumber;
            MsLeft = 0;
        }

        public void Reset()
        {
            State = BingoGameState.Idle;
            RoundId = null!;
            RoundNumber = 0;
            MsLeft = 0;
            TotalMs = 0;
            ConnectionState = BingoConnectionState.Disconnected;
        }
    }

    public enum BingoGameState { Idle, Betting, Result }

    public enum BingoConnectionState { Disconnected, Connecting, Connected, Reconnecting, Failed }
}
