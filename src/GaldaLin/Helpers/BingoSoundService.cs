namespace RenviRa.GaldaLin.Helpers
{
    /// <summary>
    /// The bingo game's sounds. Each clip is loaded on its first play; Load returns at once for a
    /// clip it already holds.
    /// </summary>
    public static class BingoSoundService
    {
        public static void PlaySpin() => Play("spin", true);
        public static void StopSpin() => SoundManager.Stop("spin");
        public static void PlayReelStop() => Play("reel_stop", false);
        public static void PlayWin() => Play("win", false);
        public static void PlayChip() => Play("chip", false);
        public static void StopAll() => SoundManager.Stop();

        private static void Play(string id, bool loop)
        {
            if (!SoundManager.Load(id, 1.0, loop, loop)) return;
            if (loop) SoundManager.PlayLoop(id);
            else SoundManager.Play(id);
        }
    }
}
