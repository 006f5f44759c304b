/*
 * Reports a string key for active bets plus deducted and commission amounts.
 */
namespace RenviRa.RouletteGame
{
    public class RouletteBetResult
    {
        public string ActiveBetsKey { get; set; }
        public decimal Deducted { get; set; }
        public decimal Commission { get; set; }
    }
}
