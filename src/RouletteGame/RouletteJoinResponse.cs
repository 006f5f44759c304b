/*
 * Returns an integer result, an integer maximum bet amount and player info.
 */
namespace RenviRa.RouletteGame
{
    public class RouletteJoinResponse
    {
        public int Result { get; set; }
        public int MaxBetAmount { get; set; }
        public RoulettePlayerInfo PlayerInfo { get; set; }
    }
}
