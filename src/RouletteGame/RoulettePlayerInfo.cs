namespace RenviRa.RouletteGame
{
    /// <summary>
    /// Player details of a join response; nothing reads its members yet, so it holds none.
    /// </summary>
    public class RoulettePlayerInfo
    {
    }
}
