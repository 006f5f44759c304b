using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace RenviRa
{
    /// <summary>
    /// Settings read once from GameConfig.json beside the program; the shipped file points at the
    /// stand-in server on this machine. A missing file or key fails on first use.
    /// </summary>
    public static class GameConfig
    {
        private static readonly JObject Settings =
            JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GameConfig.json")));

        public static readonly string BingoJoinUrl = (string)Settings["BingoJoinUrl"];
        public static readonly string BingoUrl = (string)Settings["BingoUrl"];
        public static readonly string ApiKey = (string)Settings["ApiKey"];
        /// <summary>Shared secret that EncryptionHelper derives its key from.</summary>
        public static readonly string EncryptionKey = (string)Settings["EncryptionKey"];
    }
}
