/*
 * Exercises the bingo round state machine through its shared instance: starting a round opens
 * betting with its time in milliseconds, ticks update the time left only for the current round,
 * and ending a round moves to the result state. Connection state is tracked apart from rounds,
 * survives round changes and is cleared by Reset.
 */
using RenviRa.GaldaLin;
using Xunit;

namespace RenviRa.Tests
{
    /// <summary>
    /// BingoFSM is a singleton: every test resets it, and the tests stay in this one class so
    /// they never run in parallel.
    /// </summary>
    public class BingoFsmTests
    {
        private static BingoFSM Fresh()
        {
            // Reset is needed because Instance keeps whatever state earlier tests left in it.
            var fsm = BingoFSM.Instance;
            fsm.Reset();
            return fsm;
        }

        [Fact]
        public void ConnectionState_IsKept_AndResetClearsTheRoundAndConnection()
        {
            var fsm = Fresh();
            fsm.SetConnectionState(BingoConnectionState.Connected);
            fsm.StartRound("r1", 20);
            fsm.EndRound(7);
            Assert.Equal(BingoConnectionState.Connected, fsm.ConnectionState);

            fsm.Reset();

            Assert.Equal(BingoConnectionState.Disconnected, fsm.ConnectionState);
            Assert.Equal(BingoGameState.Idle, fsm.State);
            Assert.Null(fsm.RoundId);
            Assert.Equal(0, fsm.RoundNumber);
            Assert.Equal(0, fsm.MsLeft);
            Assert.Equal(0, fsm.TotalMs);
        }

        [Fact]
        public void NewRound_OpensBettingWithItsTime()
        {
            var fsm = Fresh();
            Assert.False(fsm.CanBet);

            fsm.StartRound("r1", 20);

            Assert.Equal(BingoGameState.Betting, fsm.State);
            Assert.Equal("r1", fsm.RoundId);
            // StartRound takes seconds: 20 becomes 20000 ms, both as time left and as total.
            Assert.Equal(20000, fsm.MsLeft);
            Assert.Equal(20000, fsm.TotalMs);
            Assert.True(fsm.CanBet);
        }

        [Fact]
        public void Tick_OfCurrentRound_IsApplied_AndBettingClosesWhenNoTimeIsLeft()
        {
            var fsm = Fresh();
            fsm.StartRound("r1", 20);

            // A tick for the current round returns true and sets the time left to 5000 ms while
            // the total stays 20000.
            Assert.True(fsm.ApplyTick("r1", 5));
            Assert.Equal(5000, fsm.MsLeft);
            Assert.Equal(20000, fsm.TotalMs);
            Assert.True(fsm.CanBet);

            Assert.True(fsm.ApplyTick("r1", 0));
            Assert.False(fsm.CanBet);
        }

        [Fact]
        public void Tick_OfOlderRound_IsIgnored()
        {
            var fsm = Fresh();
            fsm.StartRound("r1", 20);
            fsm.StartRound("r2", 15);

            // Starting r2 replaced r1, so a late tick for r1 returns false and leaves r2's 15000
            // ms untouched.
            Assert.False(fsm.ApplyTick("r1", 3));
            Assert.Equal(15000, fsm.MsLeft);
            Assert.True(fsm.CanBet);
        }

        [Fact]
        public void EndedRound_ClosesBetting_AndKeepsItsNumber()
        {
            var fsm = Fresh();
            fsm.StartRound("r1", 20);

            // The argument becomes RoundNumber, and the result state closes betting.
            fsm.EndRound(12);

            Assert.Equal(BingoGameState.Result, fsm.State);
            Assert.Equal(12, fsm.RoundNumber);
            Assert.False(fsm.CanBet);
        }
    }
}
