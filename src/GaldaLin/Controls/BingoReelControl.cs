using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace RenviRa.GaldaLin.Controls
{
    public partial class BingoReelControl : Canvas
    {
        public const double SymbolWidth = 88;
        public const double SymbolHeight = 82;
        public const double ReelWidth = 88;
        /// <summary>
        /// Five slots of SymbolHeight, 5 × 82 = 410.
        /// </summary>
        public const double ReelHeight = 410;
        /// <summary>
        /// The slot that shows the symbol at stripIndex. Slots above it show earlier keys and slots
        /// below show later ones.
        /// </summary>
        private const int StopSymbolIndex = 2;

        private readonly string atlasKey;
        private readonly Dictionary<int, string> symbols;
        private readonly List<int> symbolKeys;
        private readonly string blurFrame;
        private readonly List<ReelSymbolControl> reelSymbols;
        private readonly Stopwatch clock;
        private int stripIndex;
        private bool spinning;
        private bool landed;
        private int targetKey;
        private int targetIndex;
        private double totalDistance;
        private double travelledDistance;
        private double spinDuration;
        private double blurExitDistance;
        private bool blurExitReached;
        private TaskCompletionSource<bool> spinCompletion;

        public event Action ReelStopped;

        public BingoReelControl(string atlasKey, Dictionary<int, string> symbols, string blurFrame)
        {
            this.atlasKey = atlasKey;
            this.symbols = symbols;
            // Key order is fixed here, and every index on the strip refers to this list.
            symbolKeys = new List<int>(symbols.Keys);
            this.blurFrame = blurFrame;
            reelSymbols = new List<ReelSymbolControl>();
            clock = new Stopwatch();
            Width = ReelWidth;
            Height = ReelHeight;
            BuildSymbols(blurFrame);
            InitializeStrip();
        }

        /// <summary>
        /// One symbol per slot; the strip moves by whole slots, so no slot is ever half shown. The
        /// blur frame is shown by ApplySymbolState while the reel spins.
        /// </summary>
        private void BuildSymbols(string blurFrame)
        {
            for (int slot = 0; slot < ReelHeight / SymbolHeight; slot++)
            {
                var symbol = new ReelSymbolControl(atlasKey) { Width = SymbolWidth, Height = SymbolHeight };
                reelSymbols.Add(symbol);
                Children.Add(symbol);
            }
        }

        private void ApplySymbolState(ReelSymbolControl symbol)
        {
            // Blurred from the start of a spin until the strip nears its stop.
            symbol.SetBlur(spinning && !blurExitReached ? blurFrame : null);
        }

        /// <summary>
        /// Shows the number in the stop slot at once, without spinning.
        /// </summary>
        public void ShowSymbol(int number)
        {
            stripIndex = symbolKeys.IndexOf(number);
            LayoutStrip();
        }

        /// <summary>
        /// Spins at least two turns and lands the target number in the stop slot after durationMs;
        /// the task completes when the reel has landed. Tick moves the strip.
        /// </summary>
        public Task SpinToAsync(int targetNumber, double durationMs)
        {
            int count = symbolKeys.Count;
            targetKey = targetNumber;
            targetIndex = symbolKeys.IndexOf(targetKey);
            spinDuration = durationMs;
            // The strip moves towards earlier keys, so the distance counts down to the target.
            totalDistance = 2 * count + ((stripIndex - targetIndex) % count + count) % count;
            travelledDistance = 0;
            // The last three slots pass unblurred, so the player sees the numbers settle.
            blurExitDistance = totalDistance - 3;
            blurExitReached = false;
            landed = false;
            spinning = true;
            spinCompletion = new TaskCompletionSource<bool>();
            clock.Restart();
            ApplyAllSymbolStates();
            return spinCompletion.Task;
        }

        /// <summary>
        /// Called every 80 ms by the container. The clock decides how far the strip has moved, so
        /// the reel lands on time however the ticks fall.
        /// </summary>
        public void Tick()
        {
            if (!spinning) return;

            double progress = Math.Min(1.0, clock.ElapsedMilliseconds / spinDuration);
            int steps = (int)(totalDistance * progress - travelledDistance);
            travelledDistance += steps;
            stripIndex = GetIndex(-steps);
            blurExitReached = travelledDistance >= blurExitDistance;
            landed = progress >= 1.0;
            if (landed)
            {
                stripIndex = targetIndex;
                spinning = false;
                clock.Stop();
            }
            LayoutStrip();
            if (!landed) return;
            ReelStopped?.Invoke();
            spinCompletion.TrySetResult(true);
        }

        private void InitializeStrip()
        {
            LayoutStrip();
        }

        private void LayoutStrip()
        {
            for (int index = 0; index < reelSymbols.Count; index++)
            {
                SetTop(reelSymbols[index], index * SymbolHeight);
                SetSymbolImage(reelSymbols[index], GetIndex(index - StopSymbolIndex));
            }
        }

        /// <summary>
        /// Wraps stripIndex plus offset into 0..count-1, because C# % keeps the sign of the
        /// dividend. With stripIndex 0, offset -2 and 5 keys, -2 % 5 is -2, which becomes 3. An
        /// empty symbol map makes count zero and the % throws.
        /// </summary>
        private int GetIndex(int offset)
        {
            int count = symbolKeys.Count;
            int value = (stripIndex + offset) % count;
            return value < 0 ? value + count : value;
        }

        private void SetSymbolImage(ReelSymbolControl symbol, int index)
        {
            int key = symbolKeys[index];
            // Passes the list position, not the key.
            symbol.SetSymbol(symbols[key], index);
            ApplySymbolState(symbol);
        }

        public void ApplyAllSymbolStates()
        {
            foreach (ReelSymbolControl symbol in reelSymbols)
            {
                ApplySymbolState(symbol);
            }
        }

        public void SnapCenter()
        {
            // GetIndex reads the stripIndex field, so only the slot offset changes per pass.
            for (int slot = 0; slot < reelSymbols.Count; slot++)
            {
                SetTop(reelSymbols[slot], slot * SymbolHeight);
                SetSymbolImage(reelSymbols[slot], GetIndex(slot - StopSymbolIndex));
            }
        }
    }
}
