namespace RenviRa
{
    /// <summary>
    /// The logged-in player's credentials, as the start hands them to the game windows.
    /// </summary>
    public class MenuScreen
    {
        public string UserId { get; set; }
        public int SessionId { get; set; }
        public string AuthToken { get; set; }
    }
}
