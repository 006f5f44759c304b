/*
 * Holds the state of a bingo game for a WPF view: a stake for each card, the drawn numbers, recent
 * results, the balance and win amount, and the commands the view binds to. Most property setters
 * raise PropertyChanged only when the value changes; PlayerResult and TimeLeft raise it on every
 * set. The money has two values: ActualBalance is the real balance, and Balance is the one shown.
 * A 900 ms eased count-up moves Balance toward ActualBalance while WinAmount drains to zero. A
 * one-second result animation timer holds back ApplyPendingLastRound until it fires.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Threading;
using RenviRa.GaldaLin.Helpers;
using RenviRa.GaldaLin.Models;

namespace RenviRa.GaldaLin.ViewModels
{
    public partial class BingoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once in the constructor and exposed only through the read-only SignalRService
        /// property.
        /// </summary>
        private BingoSignalRService _signalRService;

        /// <summary>
        /// One stake per board layout, indexed like BingoBoardLayouts; the constructor fills it
        /// with zeros.
        /// </summary>
        private readonly ObservableCollection<int> _chartBets = new ObservableCollection<int>();
        private readonly ObservableCollection<int> _drawnNumbers = new ObservableCollection<int>();
        private readonly ObservableCollection<int> _lastDrawnNumbers = new ObservableCollection<int>();
        private readonly ObservableCollection<int[]> _lastResults = new ObservableCollection<int[]>();
        private int _lastRoundNumber;
        private int _lastBonusSlot;
        private BingoResult _playerResult;
        private string _sessionId;
        private int _selectedCoin;
        private decimal _balance;
        /// <summary>
        /// Drives the count-up animation; each tick reads _countUpClock, so the 900 ms duration
        /// does not depend on how often ticks arrive.
        /// </summary>
        private readonly DispatcherTimer _balanceCountUpTimer;
        private decimal _countUpFrom;
        private decimal _countUpTo;
        private readonly Stopwatch _countUpClock = new Stopwatch();
        private decimal _winCountUpFrom;
        private bool _countingUp;
        private decimal _actualBalance;
        private int _minBet;
        private int _maxBetPerChart;
        private int _autoBetMs;
        private decimal _winAmount;
        private int _bonusSlot;
        private bool _hasBetThisRound;
        private bool _isBusy;
        private string _messageText = string.Empty;
        private bool _isResultAnimationPlaying;
        private readonly ICommand _betCommand;
        private readonly ICommand _repeatBetCommand;
        private readonly ICommand _selectAllCommand;
        private readonly ICommand _clearCommand;
        private readonly ICommand _increaseBetCommand;
        private readonly ICommand _decreaseBetCommand;
        private int _betInProgressFlag;
        private readonly DispatcherTimer _resultAnimationTimer;
        private bool _sessionEndedRaised;
        private int[] _lastBet;
        private bool _betActivated;
        private BingoRoundStarted _pendingLastRound;
        private decimal _pendingWinAmount;
        private bool _pendingResult;
        private int _timeLeft;

        public event Action<string> SessionEnded;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised when a round is applied: at once, or after the result animation that held it.
        /// </summary>
        public event Action<BingoRoundStarted> RoundStarted;

        public BingoSignalRService SignalRService => _signalRService;

        public ObservableCollection<int> ChartBets => _chartBets;
        public ObservableCollection<int> DrawnNumbers => _drawnNumbers;
        public ObservableCollection<int> LastDrawnNumbers => _lastDrawnNumbers;
        public ObservableCollection<int[]> LastResults => _lastResults;
        public int LastRoundNumber { get => _lastRoundNumber; set { if (_lastRoundNumber == value) return; _lastRoundNumber = value; OnPropertyChanged(); } }
        public int LastBonusSlot { get => _lastBonusSlot; set { if (_lastBonusSlot == value) return; _lastBonusSlot = value; OnPropertyChanged(); } }
        public BingoResult PlayerResult { get => _playerResult; private set { _playerResult = value; OnPropertyChanged(); } }
        public string SessionId { get => _sessionId; set { if (_sessionId == value) return; _sessionId = value; OnPropertyChanged(); } }
        public int SelectedCoin { get => _selectedCoin; set { if (_selectedCoin == value) return; _selectedCoin = value; OnPropertyChanged(); } }
        public decimal Balance { get => _balance; set { if (_balance == value) return; _balance = value; OnPropertyChanged(); } }
        public decimal ActualBalance { get => _actualBalance; private set { if (_actualBalance == value) return; _actualBalance = value; OnPropertyChanged(); } }
        public int MinBet { get => _minBet; set { if (_minBet == value) return; _minBet = value; OnPropertyChanged(); } }
        public int MaxBetPerChart { get => _maxBetPerChart; set { if (_maxBetPerChart == value) return; _maxBetPerChart = value; OnPropertyChanged(); } }
        public int AutoBetMs { get => _autoBetMs; set { if (_autoBetMs == value) return; _autoBetMs = value; OnPropertyChanged(); } }
        public decimal WinAmount { get => _winAmount; private set { if (_winAmount == value) return; _winAmount = value; OnPropertyChanged(); } }
        public int BonusSlot { get => _bonusSlot; private set { if (_bonusSlot == value) return; _bonusSlot = value; OnPropertyChanged(); } }
        public bool HasBetThisRound { get => _hasBetThisRound; private set { if (_hasBetThisRound == value) return; _hasBetThisRound = value; OnPropertyChanged(); } }
        public bool IsBusy { get => _isBusy; set { if (_isBusy == value) return; _isBusy = value; OnPropertyChanged(); } }
        public string MessageText { get => _messageText; set { if (_messageText == value) return; _messageText = value; OnPropertyChanged(); } }
        public bool IsResultAnimationPlaying { get => _isResultAnimationPlaying; private set { if (_isResultAnimationPlaying == value) return; _isResultAnimationPlaying = value; OnPropertyChanged(); } }
        public bool PlayedLastRound { get; private set; }
        public int[] InitialReelNumbers { get; private set; }
        /// <summary>
        /// Seconds left in the open round; raised on every tick and round.
        /// </summary>
        public int TimeLeft { get => _timeLeft; private set { _timeLeft = value; OnPropertyChanged(); } }

        /// <summary>
        /// Derived from the stake limits, so with MinBet 10 and MaxBetPerChart 50 it is 500.
        /// </summary>
        public int MaxBet => MinBet * MaxBetPerChart;
        public ICommand BetCommand => _betCommand;
        public ICommand RepeatBetCommand => _repeatBetCommand;
        public ICommand SelectAllCommand => _selectAllCommand;
        public ICommand ClearCommand => _clearCommand;
        public ICommand IncreaseBetCommand => _increaseBetCommand;
        public ICommand DecreaseBetCommand => _decreaseBetCommand;

        public BingoViewModel()
        {
            _betCommand = new RelayCommand(_ => PlaceBetAsync());
            _repeatBetCommand = new RelayCommand(_ => RepeatBet());
            _selectAllCommand = new RelayCommand(_ => BetAllCharts());
            _clearCommand = new RelayCommand(_ => ClearAllBets());
            _increaseBetCommand = new RelayCommand(_ => IncreaseBet());
            _decreaseBetCommand = new RelayCommand(_ => DecreaseBet());
            // The service gets the dispatcher of the thread running this constructor.
            _signalRService = new BingoSignalRService(Dispatcher.CurrentDispatcher);
            // Adds one zero stake per layout, so card indexes line up with BingoBoardLayouts from
            // the start.
            for (int i = 0; i < BingoBoardLayouts.Count; i++) _chartBets.Add(0);
            // Stakes left on the cards unsent are placed once this much of the round is left.
            AutoBetMs = 1000;
            // Before any result each reel shows a number of its column.
            InitialReelNumbers = Enumerable.Range(0, 5).Select(c => c * 15 + 1 + Random.Shared.Next(15)).ToArray();

            // Render priority with a 1 ms interval makes the timer tick about as often as the
            // dispatcher allows, for a smooth count-up.
            _balanceCountUpTimer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = TimeSpan.FromMilliseconds(1)
            };
            _balanceCountUpTimer.Tick += BalanceCountUpTimer_Tick;

            // Acts as a one-shot delay: its handler stops it on the first tick.
            _resultAnimationTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(1000)
            };
            _resultAnimationTimer.Tick += (s, _) =>
            {
                // Stopping comes first so the handler runs only once per Start. The flag is
                // cleared before the held round is applied, so ApplyPendingLastRound sees that the
                // animation is over.
                _resultAnimationTimer.Stop();
                IsResultAnimationPlaying = false;
                ApplyPendingLastRound();
            };
        }

        /// <summary>
        /// With isAnimation true only ActualBalance moves. The shown Balance keeps its old value
        /// until StartBalanceCountUp carries it across.
        /// </summary>
        private void SetActualBalance(decimal newBalance, bool isAnimation)
        {
            ActualBalance = newBalance;

            if (isAnimation == false)
            {
                Balance = newBalance;
            }
        }

        /// <summary>
        /// Any running count-up is stopped first, so a restart begins from whatever Balance is
        /// shown at that moment. With no positive win, Balance jumps straight to ActualBalance and
        /// WinAmount to 0. Otherwise the start balance, target and win are saved and the clock
        /// restarts from zero.
        /// </summary>
        private void StartBalanceCountUp()
        {
            StopBalanceCountUp();

            if (WinAmount <= 0m)
            {
                ApplyCountUpFrame(ActualBalance, 0m);
                return;
            }

            _countUpFrom = Balance;
            _countUpTo = ActualBalance;
            _winCountUpFrom = WinAmount;
            _countingUp = true;
            _countUpClock.Restart();
            _balanceCountUpTimer.Start();
        }

        /// <summary>
        /// The clock is reset rather than only stopped, so ElapsedMilliseconds reads 0 until the
        /// next Restart.
        /// </summary>
        private void StopBalanceCountUp()
        {
            _balanceCountUpTimer.Stop();
            _countUpClock.Reset();
            _countingUp = false;
        }

        /// <summary>
        /// Once 900 ms have passed, the last frame sets the exact target and a zero win, so
        /// rounding in the eased steps never leaves a stray remainder. Example: Balance 100,
        /// ActualBalance 150, win 50. At 450 ms t is 0.5 and progress is 0.75, so Balance shows
        /// 137.5 and WinAmount shows 12.5.
        /// </summary>
        private void BalanceCountUpTimer_Tick(object sender, EventArgs e)
        {
            if (_countUpClock.ElapsedMilliseconds >= 900)
            {
                StopBalanceCountUp();
                ApplyCountUpFrame(_countUpTo, 0m);
                return;
            }

            decimal progress = EaseOutQuad((decimal)_countUpClock.ElapsedMilliseconds / 900m);
            ApplyCountUpFrame(_countUpFrom + (_countUpTo - _countUpFrom) * progress, _winCountUpFrom - _winCountUpFrom * progress);
        }

        /// <summary>
        /// Sets both values together so the shown balance and shown win always come from the same
        /// frame.
        /// </summary>
        private void ApplyCountUpFrame(decimal balance, decimal win)
        {
            Balance = balance;
            WinAmount = win;
        }

        /// <summary>
        /// 1 - (1 - t)^2: fast at first, slowing to the end; 0.5 gives 0.75.
        /// </summary>
        private static decimal EaseOutQuad(decimal t) => 1m - (1m - t) * (1m - t);

        /// <summary>
        /// CallerMemberName fills in the name of the calling property, so setters pass no argument.
        /// Listeners are skipped when none are attached.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
