namespace RenviRa.Models
{
    /// <summary>
    /// Target table state sent by the hub; RoundId is the round a bet must name.
    /// </summary>
    public class TargetGameState
    {
        public string State { get; set; }
        public string RoundId { get; set; }
    }
}
