namespace RenviRa.Models
{
    /// <summary>
    /// Join request, sent encrypted; SessionId is a long, so it serializes as a JSON number.
    /// </summary>
    public class TargetJoinRequest
    {
        public string PlayerId { get; set; }
        public long SessionId { get; set; }
        public string Version { get; set; }
        public string AccessToken { get; set; }
    }
}
