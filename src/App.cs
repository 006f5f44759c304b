using System;
using System.Windows;

namespace RenviRa
{
    /// <summary>
    /// Starts the bingo window with the player id, session id and token given on the command line.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var menu = new MenuScreen
            {
                UserId = args.Length > 0 ? args[0] : string.Empty,
                SessionId = args.Length > 1 && int.TryParse(args[1], out var sessionId) ? sessionId : 0,
                AuthToken = args.Length > 2 ? args[2] : string.Empty
            };
            var window = new GaldaLin.GaldaLin { MenuForm = menu };
            new App().Run(window);
        }
    }
}
