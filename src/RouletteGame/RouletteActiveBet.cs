/*
 * Pairs an integer bet option with its decimal bet amount.
 */
namespace RenviRa.RouletteGame
{
    public class RouletteActiveBet
    {
        public int BetOption { get; set; }
        public decimal BetAmount { get; set; }
    }
}
