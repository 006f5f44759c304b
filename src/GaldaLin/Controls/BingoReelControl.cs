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

        public BingoReelControl(Dictionary<int, string> symbols, string blurFrame)
        {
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

        private void InitializeStrip()
        {
            LayoutStrip();
        }

        private void LayoutStrip()
        {
            int index;
            for (index = 0; index < reelSymbols.Count; index++)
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
            int symbolIndex;
            // This counter hides the stripIndex field. GetIndex still reads the field, so only the
            // slot offset changes per pass.
            for (int stripIndex = 0; stripIndex < reelSymbols.Count; stripIndex++)
            {
                SetTop(reelSymbols[stripIndex], stripIndex * SymbolHeight);
                symbolIndex = GetIndex(stripIndex - StopSymbolIndex);
                SetSymbolImage(reelSymbols[stripIndex], symbolIndex);
            }
        }
    }
}
