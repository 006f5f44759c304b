namespace RenviRa.GaldaLin.Managers
{
    /// <summary>
    /// Settings shared by the scene's controls.
    /// </summary>
    public static class GameModel
    {
        /// <summary>
        /// Prefix of the scene's own atlas keys.
        /// </summary>
        public const string SCENE_DIR = "galdalin/scene/";
    }
}
