/*
 * Keeps a state string, an integer countdown and a winner string.
 */
namespace RenviRa.RouletteGame
{
    public class RouletteGameState
    {
        public string State { get; set; }
        public int Countdown { get; set; }
        public string Winner { get; set; }
    }
}
