using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using RenviRa.GaldaLin.Helpers;
using System.Threading.Tasks;

namespace RenviRa.GaldaLin.Controls
{
    // ═══════════════════════════════════════════════════════════════════════
    // BingoReelsContainerControl — The 5 reel cylinders + symbols
    // Position: X=127, Y=362 relative to Puttuv.fla
    // Each reel: 88px wide, 410px tall, 5 symbols + overflow
    // ═══════════════════════════════════════════════════════════════════════
    public partial class BingoReelsContainerControl : Canvas
    {
        // Reel positions in content space
        public const double DefaultX = 127;
        public const double DefaultY = 362;
        public const double WidthSize = 771;
        public const double HeightSize = 241;

        // Reel geometry
        public const double ReelStartX = 70;   // Left edge of first reel
        public const double ReelWidth = 88;    // Each reel cylinder width
        public const double SymbolHeight = 82; // Each symbol height
        public const double ReelHeight = 410;  // Total reel cylinder height
        public const double ReelGap = 20;      // Gap between reels
        private Canvas reelLayer;
        private readonly List<BingoReelControl> reels = new List<BingoReelControl>();
        private DispatcherTimer spinTimer;

        /// <summary>
        /// Raised with the reel index when a reel has landed.
        /// </summary>
        public event Action<int> ReelStopped;

        // Reel X offsets in content space (from Flash, adjusted for our container)
        private static readonly double[] ReelXOffsets = new double[]
        {
            0,      // Reel 1
            108,    // Reel 2
            216,    // Reel 3
            324,    // Reel 4
            432     // Reel 5
        };

        public BingoReelsContainerControl()
        {
            Width = WidthSize;
            Height = HeightSize;

            // The background is added before the reel layer, so the frame comes first in the child
            // order.
            BuildBackground();
            CreateReelLayer();
            BuildReels();
        }

        /// <summary>
        /// Reels are rendered above the reel background, so the cylinders and symbols remain visible.
        /// </summary>
        private void CreateReelLayer()
        {
            // Clip to the visible reel area
            var clipRect = new Rect(0, 0, WidthSize, HeightSize);
            // The layer is clipped to the container, so symbols that overflow the 410px reel
            // height beyond the 241px window stay hidden.
            reelLayer = new Canvas
            {
                Width = WidthSize,
                Height = HeightSize,
                ClipToBounds = true,
                Clip = new RectangleGeometry(clipRect)
            };
            Canvas.SetLeft(reelLayer, 0);
            Canvas.SetTop(reelLayer, 0);
            // The reel layer sits at Z-index 1, above the background frame at 0, so the reels draw
            // over the frame.
            Panel.SetZIndex(reelLayer, 1);
            Children.Add(reelLayer);
        }
        private void BuildReels()
        {
            for (int reelIndex = 0; reelIndex < 5; reelIndex++)
            {
                // The loop variable is copied so each ReelStopped handler reports its own reel
                // index rather than the final loop value.
                int index = reelIndex;
                var symbols = BingoReelConfig.GetReelSymbols(reelIndex);
                string blurFrame = BingoReelConfig.GetRandomBlurFrame(reelIndex);

                var reel = new BingoReelControl("BingoReelsContainerControl", symbols, blurFrame);
                Canvas.SetLeft(reel, ReelXOffsets[reelIndex]);
                Canvas.SetTop(reel, 0);
                Panel.SetZIndex(reel, 0);
                reelLayer.Children.Add(reel);
                // The container's ReelStopped fires on the reel's ReelStopped, separately from the
                // per-call onReelStopped callback, so listeners may hear each stop twice.
                reel.ReelStopped += () => ReelStopped?.Invoke(index);
                reels.Add(reel);
            }
        }

        /// <summary>
        /// Static reel background frame from the Flash Reels export.
        /// </summary>
        private void BuildBackground()
        {
            var bg = new SpriteAnimationControl("BingoReelsContainerControl")
            {
                Width = WidthSize,
                Height = HeightSize
            };
            bg.SetFrame("Reel");

            Canvas.SetLeft(bg, 0);
            Canvas.SetTop(bg, 0);
            Panel.SetZIndex(bg, 0);
            Children.Add(bg);
        }
        /// <summary>
        /// Start the timer that drives reel stopping animations
        /// </summary>
        private void StartSpinTimer()
        {
            // A second spin while the timer is still running reuses it, so OnSpinTick is never
            // attached twice.
            if (spinTimer != null) return;

            spinTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(80)
            };
            spinTimer.Tick += OnSpinTick;
            spinTimer.Start();
        }

        private void StopSpinTimer()
        {
            if (spinTimer == null) return;

            spinTimer.Stop();
            spinTimer.Tick -= OnSpinTick;
            spinTimer = null;
        }

        /// <summary>
        /// Shows each reel's number at once, reel i taking numbers[i].
        /// </summary>
        public void ShowNumbers(int[] numbers)
        {
            for (int i = 0; i < Math.Min(numbers.Length, reels.Count); i++)
            {
                reels[i].ShowSymbol(numbers[i]);
            }
        }

        private void OnSpinTick(object sender, EventArgs e)
        {
            foreach (var reel in reels)
            {
                reel.Tick();
            }
        }

        /// <summary>
        /// Spin all reels together; each reel stops a little later than the one before it.
        /// </summary>
        public async Task SpinReelsSequentiallyAsync(int[] targets, Action<int> onReelStopped)
        {
            // A null or empty target list starts no timer and spins nothing.
            if (targets == null || targets.Length == 0) return;

            // Extra targets beyond the reel count are ignored; fewer targets spin only the leading
            // reels and leave the rest untouched.
            int count = Math.Min(targets.Length, reels.Count);
            var tasks = new List<Task>();
            for (int i = 0; i < count; i++)
            {
                // Reel i stops 270 ms after reel i-1: reel 0 at 2000 ms, reel 4 at 2000 + 4*270 =
                // 3080 ms, which gives the staggered landing.
                double duration = 2000.0 + (i * 270.0);
                tasks.Add(SpinReelAsync(i, targets[i], duration, onReelStopped));
            }

            // The timer starts only after every SpinReelAsync call has begun, and it keeps ticking
            // until the slowest reel has finished.
            StartSpinTimer();
            await Task.WhenAll(tasks);
            // The timer stops only after all reels have landed, so an early reel can't halt the
            // animation of the others.
            StopSpinTimer();
        }

        /// <summary>
        /// Spin one reel to the target symbol and report it once it has stopped.
        /// </summary>
        public async Task SpinReelAsync(int reelIndex, int targetSymbol, double durationMs, Action<int> onReelStopped)
        {
            // Indices outside 0..4 return without spinning, matching the five reels built in
            // BuildReels.
            if (reelIndex < 0 || reelIndex >= 5) return;

            var reel = reels[reelIndex];
            if (reel == null) return;

            await reel.SpinToAsync(targetSymbol, durationMs);
            onReelStopped?.Invoke(reelIndex);
        }
        public void SetGaldaLinSymbol()
        {
            // no galdalin symbol
        }
    }
}
