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
        /// Never assigned in this class, so it stays null until a setter elsewhere in the type
        /// runs, despite the non-nullable declaration.
        /// </summary>
        public string RoundId { get; private set; }

        public int RoundNumber { get; private set; }

        /// <summary>
        /// Read MsLeft together with TotalMs; nothing here keeps MsLeft within zero and TotalMs.
        /// </summary>
        public int MsLeft { get; private set; }

        public int TotalMs { get; private set; }

        public BingoConnectionState ConnectionState { get; private set; }
    }
}
