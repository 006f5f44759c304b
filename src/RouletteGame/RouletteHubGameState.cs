/*
 * Holds a state, countdown, bets key, winner, integer result and activity time.
 */
using System;

namespace RenviRa.RouletteGame
{
    public class RouletteHubGameState
    {
        public string State { get; set; }
        public int SubscriptionCountdown { get; set; }
        public string BetsKey { get; set; }
        public string Winner { get; set; }
        public int Result { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime ActivityTime { get; set; }
    }
}
