/*
 * Checks that SoundManager loads sounds by id from the folder given to Initialize, and that
 * Initialize rejects a folder that does not exist.
 */
using System.IO;
using NAudio.Wave;
using RenviRa.GaldaLin.Helpers;
using Xunit;

namespace RenviRa.Tests
{
    public class SoundManagerTests
    {
        [Fact]
        public void Load_ReadsWavFromInitializedFolder_AndFailsForMissingId()
        {
            // 4410 bytes of silence is 2205 16-bit samples, which is 0.1 s at 22050 Hz.
            var folder = Directory.CreateTempSubdirectory().FullName;
            // Mono at 22050 Hz, so loading resamples and widens to the mixer format.
            using (var writer = new WaveFileWriter(Path.Combine(folder, "beep.wav"), new WaveFormat(22050, 16, 1)))
                writer.Write(new byte[4410], 0, 4410);

            SoundManager.Initialize(folder);

            // The id is the file name without .wav; an unknown id returns false instead of
            // throwing.
            Assert.True(SoundManager.Load("beep", 1.0, false, false));
            Assert.False(SoundManager.Load("absent", 1.0, false, false));
        }

        [Fact]
        public void Initialize_MissingFolder_Throws()
        {
            Assert.Throws<DirectoryNotFoundException>(() => SoundManager.Initialize(Path.Combine(Path.GetTempPath(), "no-such-sound-folder")));
        }
    }
}
