namespace RenviRa.Models
{
    /// <summary>
    /// Join reply, received encrypted; Message says why when Success is false.
    /// </summary>
    public class TargetJoinResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public decimal Balance { get; set; }
    }
}
