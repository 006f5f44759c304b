/*
 * Bundles a hub game state with a paid flag, the player's active bets, and decimal won and
 * commission amounts.
 */
using System.Collections.Generic;

namespace RenviRa.RouletteGame
{
    public class PlayerGameStateResult
    {
        public RouletteHubGameState CurrentGameState { get; set; }
        public bool BetsPaid { get; set; }
        /// <summary>
        /// No initializer, so this stays null until a caller assigns a list.
        /// </summary>
        public List<RouletteActiveBet> ActiveBets { get; set; }
        public decimal WonAmount { get; set; }
        public decimal Commission { get; set; }
    }
}
