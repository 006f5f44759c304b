using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using NewWcfService;
using RenviRa.GaldaLin.Helpers;
using RenviRa.GaldaLin.Resources;
using RenviRa.GaldaLin.ViewModels;

namespace RenviRa.GaldaLin.Controls
{
    /// <summary>
    /// Canvas that lays out the bingo round screen: cards, reels, timer, chips and result displays.
    /// </summary>
    public class BingoGameScene : Canvas
    {
        private const double DefaultFontSize = 12d;

        private readonly BingoViewModel _viewModel;
        private SpriteTextControl _messageBoxText;
        private SpriteTextControl _totalBetText;
        private SpriteTextControl _scoreText;
        private SpriteTextControl _winnerText;
        private SpriteTextControl _timerText;
        private readonly DispatcherTimer _timerBlinkTimer;
        private bool _timerBlinkRed;
        private SpriteButtonControl _betButton;
        private SpriteButtonControl _prevBetButton;

        private BingoGridControl[] _boards;
        /// <summary>
        /// Per board, the rows of cell numbers, indexed [board][row][column].
        /// </summary>
        private int[][][] _boardNumbers;

        private int[] _revealNumbers;
        private bool _revealInProgress;
        private bool _resultShowing;
        /// <summary>
        /// Lets a delayed result step see that a newer round has begun and stop.
        /// </summary>
        private int _resultGeneration;
        private List<ChartResult> _pendingWinCells;

        private BingoReelsContainerControl _reels;

        private readonly DispatcherTimer _betRepeatTimer;
        /// <summary>
        /// Holds -1 when no chart is queued for bet repeat.
        /// </summary>
        private int _betRepeatChart = -1;

        private ChipSelectorControl _chipSelector;
        private LastResultControls _lastResults;

        /// <summary>
        /// Raised when the player confirms to leave the scene.
        /// </summary>
        public event Action OnOk;
    }
}
