/*
 * Checks the reel tables: reel r shows numbers 15r+1 to 15r+15, blur frames come from the
 * last-reel set for reel 4 and from the number-reel set otherwise, and glow frames are named from
 * a symbol.
 */
using System.Linq;
using RenviRa.GaldaLin.Helpers;
using Xunit;

namespace RenviRa.Tests
{
    public class BingoReelConfigTests
    {
        [Fact]
        public void EachReel_ShowsItsColumn_WithBlurAndGlowFrames()
        {
            for (int reel = 0; reel < 5; reel++)
            {
                var symbols = BingoReelConfig.GetReelSymbols(reel);
                Assert.Equal(Enumerable.Range(15 * reel + 1, 15), symbols.Keys.OrderBy(k => k));

                var blurs = reel == 4 ? BingoReelConfig.GetLastReelBlurs() : BingoReelConfig.GetNumberReelBlurs();
                Assert.Contains(BingoReelConfig.GetRandomBlurFrame(reel), blurs);
            }

            Assert.Equal("B_7", BingoReelConfig.GetReelSymbols(0)[7]);
            Assert.Equal("O_glow_75", BingoReelConfig.GetGlowFrame(BingoReelConfig.GetReelSymbols(4)[75]));
        }

        [Fact]
        public void GetReelSymbols_ReturnsCopy_AndRejectsBadIndex()
        {
            // Clearing the returned dictionary leaves the next call's dictionary at 15 entries, so
            // each call hands out its own copy; index 5 is past the five reels.
            BingoReelConfig.GetReelSymbols(0).Clear();
            Assert.Equal(15, BingoReelConfig.GetReelSymbols(0).Count);
            Assert.Throws<System.ArgumentOutOfRangeException>(() => BingoReelConfig.GetReelSymbols(5));
        }
    }
}
