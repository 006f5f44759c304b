/*
 * Carries a message string with the player's new amount as a decimal.
 */
namespace RenviRa.RouletteGame
{
    public class BetsConfirmedResult
    {
        public string Message { get; set; }
        public decimal NewPlayerAmount { get; set; }
    }
}
