/*
 * Lays out the bingo cards, reels, chip selector, last-results board, status texts and betting
 * buttons at fixed coordinates, and turns mouse clicks and shortcut calls into view model
 * commands. Once OnWindowsInit binds the view model, each property or collection change redraws
 * stakes, balance, timer and button states through Refresh. A new PlayerResult instead starts an
 * asynchronous reveal that spins the reels in batches of five, marks matching cells on every card,
 * then lights the win cells and shows each card's total. A generation counter, raised when a round
 * starts, lets an older reveal notice it is out of date and stop touching the cards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using RenviRa.GaldaLin.Helpers;
using RenviRa.GaldaLin.Managers;
using RenviRa.GaldaLin.Resources;
using RenviRa.GaldaLin.ViewModels;

namespace RenviRa.GaldaLin.Controls
{
    public class BingoGameScene : GameScene
    {
        private const double DefaultFontSize = 12d;
        /// <summary>
        /// Cards are drawn at this scale so that all of them fit in one row above the reels.
        /// </summary>
        private const double BoardScale = 0.6;
        /// <summary>
        /// Number of cells on one card; loops walk cells by a flat index from zero up to this
        /// count.
        /// </summary>
        private const int Cells = BingoBoardLayouts.Rows * BingoBoardLayouts.Columns;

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
        /// <summary>
        /// Holds every betting button, so one switch enables or disables them all.
        /// </summary>
        private Canvas _betPanel;

        private BingoGridControl[] _boards;
        /// <summary>
        /// Indexed as [card][row][column], holding the number printed on each cell; MarkDrawn
        /// searches it to find where a drawn number sits.
        /// </summary>
        private int[][][] _boardNumbers;

        private int[] _revealNumbers;
        private bool _revealInProgress;
        private bool _resultShowing;
        /// <summary>
        /// Raised on every round start; a reveal captures it at the start and stops acting once the
        /// two differ.
        /// </summary>
        private int _resultGeneration;
        /// <summary>
        /// Win data of the result being revealed, applied only after every reel has landed.
        /// </summary>
        private List<ChartResult> _pendingWinCells;

        private BingoReelsContainerControl _reels;

        private readonly DispatcherTimer _betRepeatTimer;
        /// <summary>
        /// -1 means no card is being held down, so the repeat tick stakes nothing.
        /// </summary>
        private int _betRepeatChart = -1;

        private ChipSelectorControl _chipSelector;
        private LastResultControls _lastResults;

        public event Action OnOk;

        public BingoGameScene(BingoViewModel viewModel)
        {
            _viewModel = viewModel;
            Width = 900;
            Height = 740;
            // Inherited by every text in the scene that sets no font of its own.
            TextElement.SetFontFamily(this, AssetManager.GetFont(AssetManager.DefaultSkin.FontKey));
            TextElement.SetFontSize(this, DefaultFontSize);

            _timerBlinkTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(250) };
            _timerBlinkTimer.Tick += (s, e) =>
            {
                _timerBlinkRed = !_timerBlinkRed;
                // A null outline removes the red, so the text alternates between outlined and
                // plain every 250 ms.
                _timerText.SetTextOutline(_timerBlinkRed ? Brushes.Red : null);
            };
            // While the mouse is held on a card, the chip is staked again on every tick.
            _betRepeatTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
            _betRepeatTimer.Tick += (s, e) =>
            {
                if (_betRepeatChart >= 0) _viewModel.BetOnChart(_betRepeatChart);
            };

            BuildBoards();

            _reels = Place(this, new BingoReelsContainerControl(), BingoReelsContainerControl.DefaultX, BingoReelsContainerControl.DefaultY);
            // Without initial numbers the reels keep whatever they show by default.
            if (_viewModel.InitialReelNumbers != null) _reels.ShowNumbers(_viewModel.InitialReelNumbers);

            _chipSelector = Place(this, new ChipSelectorControl(), ChipSelectorControl.DefaultX, ChipSelectorControl.DefaultY);
            _chipSelector.ChipSelected += coin =>
            {
                _viewModel.SelectedCoin = coin;
                BingoSoundService.PlayChip();
            };

            // The board places itself at its default spot.
            _lastResults = new LastResultControls();
            Children.Add(_lastResults);

            _messageBoxText = Place(this, new SpriteTextControl(this) { Width = 400, Height = 40 }, 250, 8);
            _timerText = Place(this, new SpriteTextControl(this) { Width = 120, Height = 44 }, 20, 300);
            _totalBetText = Place(this, new SpriteTextControl(this) { Width = 220, Height = 44 }, 180, 300);
            _scoreText = Place(this, new SpriteTextControl(this) { Width = 220, Height = 44 }, 420, 300);
            _winnerText = Place(this, new SpriteTextControl(this) { Width = 220, Height = 44 }, 660, 300);

            _betPanel = Place(this, new Canvas(), 560, 606);
            _prevBetButton = AddButton(_betPanel, "REBET", 0, 0, 160, 64, () => Execute(_viewModel.RepeatBetCommand));
            _betButton = AddButton(_betPanel, "BET", 170, 0, 160, 64, () => Execute(_viewModel.BetCommand));
            AddButton(_betPanel, "ALL", 0, 76, 77, 48, () => Execute(_viewModel.SelectAllCommand));
            AddButton(_betPanel, "CLEAR", 84, 76, 77, 48, () => Execute(_viewModel.ClearCommand));
            AddButton(_betPanel, "+", 168, 76, 77, 48, () => Execute(_viewModel.IncreaseBetCommand));
            AddButton(_betPanel, "-", 252, 76, 77, 48, () => Execute(_viewModel.DecreaseBetCommand));
            // Escape belongs to the window, so the scene's own way out is this button.
            AddButton(this, "X", 852, 4, 40, 40, () =>
            {
                // OnOk is raised only when the player confirms with Yes.
                if (MessageBox.Show("Leave the game?", "Exit", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    OnOk?.Invoke();
            });
        }

        /// <summary>
        /// The texts work from here on, so the view model is bound only now.
        /// </summary>
        protected override void OnWindowsInit()
        {
            base.OnWindowsInit();
            _viewModel.PropertyChanged += (s, e) =>
            {
                // The reveal is started without awaiting, so the handler returns at once; every
                // other property change redraws the whole status area.
                if (e.PropertyName == nameof(BingoViewModel.PlayerResult)) _ = RevealResultAsync(_viewModel.PlayerResult);
                else Refresh();
            };
            _viewModel.ChartBets.CollectionChanged += (s, e) => Refresh();
            _viewModel.LastResults.CollectionChanged += (s, e) => _lastResults.SetResults(_viewModel.LastResults);
            _viewModel.RoundStarted += round =>
            {
                // A reveal still running sees the new generation and stops.
                _resultGeneration++;
                ClearResult();
                Refresh();
            };
            Refresh();
            _lastResults.SetResults(_viewModel.LastResults);
        }

        public void ClearResultOnSpaceBar()
        {
            if (_resultShowing) ClearResult();
        }

        public void TriggerEnterShortcut()
        {
            // The state machine decides whether betting is open; Execute then also checks the
            // command's own CanExecute.
            if (BingoFSM.Instance.CanBet) Execute(_viewModel.BetCommand);
        }

        private void BuildBoards()
        {
            int[,] layouts = BingoBoardLayouts.GetLayouts();
            _boards = new BingoGridControl[BingoBoardLayouts.Count];
            _boardNumbers = new int[BingoBoardLayouts.Count][][];
            for (int chart = 0; chart < _boards.Length; chart++)
            {
                // Copying the loop variable gives each card's handlers their own index; the for
                // variable itself is shared and would read as the final count when a handler runs.
                int board = chart;
                // Rebuilds the flat layout row by row: for a five-column card, row 1 column 2
                // reads flat index 1 * 5 + 2 = 7.
                _boardNumbers[board] = Enumerable.Range(0, BingoBoardLayouts.Rows)
                    .Select(row => Enumerable.Range(0, BingoBoardLayouts.Columns).Select(column => layouts[board, row * BingoBoardLayouts.Columns + column]).ToArray())
                    .ToArray();
                // Cards sit 220 apart starting at x 20, so card 2 lands at x 460; the 0.6 scale
                // keeps each within that spacing.
                _boards[board] = Place(this, new BingoGridControl(BingoBoardLayouts.Rows, BingoBoardLayouts.Columns), 20 + board * 220, 56);
                _boards[board].RenderTransform = new ScaleTransform(BoardScale, BoardScale);
                _boards[board].Build(_boardNumbers[board]);
                // The first stake goes in immediately on press; the repeat timer adds more only
                // while the button stays down.
                _boards[board].MouseLeftButtonDown += (s, e) =>
                {
                    _viewModel.BetOnChart(board);
                    _betRepeatChart = board;
                    _betRepeatTimer.Start();
                };
                // Both release and leaving the card end the repeat, so dragging off a card does
                // not keep staking.
                _boards[board].MouseLeftButtonUp += (s, e) => StopBetRepeat();
                _boards[board].MouseLeave += (s, e) => StopBetRepeat();
            }
        }

        private void StopBetRepeat()
        {
            _betRepeatTimer.Stop();
            _betRepeatChart = -1;
        }

        private void Refresh()
        {
            int totalBet = 0;
            // Reads ChartBets by card index, so it needs at least one entry per card.
            for (int i = 0; i < _boards.Length; i++)
            {
                _boards[i].SetBet(_viewModel.ChartBets[i]);
                totalBet += _viewModel.ChartBets[i];
            }
            // "N0" shows whole numbers with group separators and no decimals.
            _totalBetText.SetText("Total Bet " + totalBet.ToString("N0"));
            _scoreText.SetText("Score " + _viewModel.Balance.ToString("N0"));
            _winnerText.SetText("Win " + _viewModel.WinAmount.ToString("N0"));
            _timerText.SetText(_viewModel.TimeLeft.ToString());
            _messageBoxText.SetText(_viewModel.MessageText);

            bool canBet = BingoFSM.Instance.CanBet;
            _chipSelector.SetEnabled(canBet);
            _betPanel.IsEnabled = canBet;
            // The bet button pulses while stakes wait to be sent.
            _betButton.SetPulse(canBet && totalBet > 0 && !_viewModel.HasBetThisRound);
            // The timer blinks red over the last five seconds of betting.
            bool blink = canBet && _viewModel.TimeLeft <= 5;
            // Setting IsEnabled starts or stops the blink timer.
            _timerBlinkTimer.IsEnabled = blink;
            // When blinking stops on a red phase, the outline is removed here so the timer does
            // not stay red.
            if (!blink && _timerBlinkRed)
            {
                _timerBlinkRed = false;
                _timerText.SetTextOutline(null);
            }
        }

        /// <summary>
        /// Spins the reels five numbers at a time, marking each card's drawn cells as each reel
        /// lands, then lights the win lines and shows each card's win.
        /// </summary>
        private async Task RevealResultAsync(BingoResult result)
        {
            // A result that arrives while a reveal is running is dropped, as is one without draw
            // numbers.
            if (result?.RandomDrawNums == null || _revealInProgress) return;

            int generation = _resultGeneration;
            ClearResult();
            _revealInProgress = true;
            // Works on its own array copy of the draw numbers.
            _revealNumbers = result.RandomDrawNums.ToArray();
            _pendingWinCells = result.Charts;
            BingoSoundService.PlaySpin();
            // Batches start at 0, 5, 10 and so on: twelve numbers spin as 5, 5 and 2, and the loop
            // quits before the next batch once the generation moves on.
            for (int start = 0; start < _revealNumbers.Length && generation == _resultGeneration; start += 5)
            {
                int[] targets = _revealNumbers.Skip(start).Take(5).ToArray();
                await _reels.SpinReelsSequentiallyAsync(targets, reel =>
                {
                    // The callback receives the index of the reel that just stopped, which picks
                    // that reel's number from the batch.
                    if (generation != _resultGeneration) return;
                    BingoSoundService.PlayReelStop();
                    MarkDrawn(targets[reel]);
                });
            }
            BingoSoundService.StopSpin();
            // The flag is cleared even for an outdated reveal, so the next result can start.
            _revealInProgress = false;
            // A newer round has begun and cleared the cards itself.
            if (generation != _resultGeneration) return;

            decimal totalWin = 0;
            // A missing chart list or missing wins count as empty, leaving every card's win at
            // zero.
            foreach (ChartResult chart in _pendingWinCells ?? [])
            {
                decimal chartWin = 0;
                foreach (BingoWin win in chart.Wins ?? [])
                {
                    chartWin += win.WinAmount;
                    // Each win holds lines of flat cell indices; all cells of all its lines are
                    // lit, with shared cells simply lit again.
                    foreach (int cell in (win.Win_List ?? []).SelectMany(line => line))
                        _boards[chart.Number].SetTileState(cell, "win");
                }
                // chart.Number selects the card, and its win is shown even when it is zero.
                _boards[chart.Number].SetText(chartWin.ToString("N0"));
                totalWin += chartWin;
            }
            if (totalWin > 0) BingoSoundService.PlayWin();
            _resultShowing = true;
            // Reached only when the reveal finished for the current round.
            _viewModel.CompleteResultReveal();
        }

        private void MarkDrawn(int number)
        {
            // Splits the flat index into row and column: with five columns, cell 7 is row 1,
            // column 2. Every occurrence on every card is marked.
            for (int board = 0; board < _boards.Length; board++)
                for (int cell = 0; cell < Cells; cell++)
                    if (_boardNumbers[board][cell / BingoBoardLayouts.Columns][cell % BingoBoardLayouts.Columns] == number)
                        _boards[board].SetTileState(cell, "marked");
        }

        /// <summary>
        /// Clears the marks, the win lines and the win texts.
        /// </summary>
        private void ClearResult()
        {
            foreach (var board in _boards)
            {
                // Clears the win text and lines before setting every cell back to normal.
                board.ResetWin();
                for (int cell = 0; cell < Cells; cell++) board.SetTileState(cell, "normal");
            }
            _resultShowing = false;
        }

        private SpriteButtonControl AddButton(Panel parent, string caption, double x, double y, double width, double height, Action onClick)
        {
            // All buttons share the same sprite sheet and glow image; only size, place and caption
            // differ.
            var button = Place(parent, new SpriteButtonControl("Buttons", "button", "button_glow") { Width = width, Height = height }, x, y);
            button.SetText(caption);
            // The action runs on mouse release over the button, not on press.
            button.MouseLeftButtonUp += (s, e) => onClick();
            return button;
        }

        private static void Execute(ICommand command)
        {
            // A command that cannot run is silently skipped, so disabled actions do nothing.
            if (command.CanExecute(null)) command.Execute(null);
        }

        private static T Place<T>(Panel parent, T element, double x, double y) where T : UIElement
        {
            // Sets the canvas position before adding, and returns the element with its own type so
            // callers can keep it in a typed field.
            Canvas.SetLeft(element, x);
            Canvas.SetTop(element, y);
            parent.Children.Add(element);
            return element;
        }
    }
}
