/*
 * Holds one bet as an integer bet type and a decimal amount.
 */
namespace RenviRa.RouletteGame
{
    public class BetEntry
    {
        public int BetType { get; set; }
        public decimal Amount { get; set; }
    }
}
