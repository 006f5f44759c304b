using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RenviRa.GaldaLin.ViewModels
{
    /// <summary>
    /// The hub side of the view model: connection, rounds, bets and results.
    /// </summary>
    public partial class BingoViewModel
    {
        public void BeginConnecting()
        {
            MessageText = BingoMessages.Connecting;
            BingoFSM.Instance.SetConnectionState(BingoConnectionState.Connecting);
        }

        /// <summary>
        /// Checks the join reply, takes the balance from it and the session from the login, then
        /// connects the hub. The join's AccountId is the player id the hub is given.
        /// </summary>
        public async Task ConnectAsync(string hubUrl, BingoAuthService.LoginResponse login, BingoAuthService.BingoLoginResponse join, string clientType)
        {
            // Only code 0 with an active status is a join the server accepted.
            if (join == null || join.Code != 0 || join.Status != "Active")
            {
                HandleConnectionLost(null);
                return;
            }

            SetActualBalance(join.Balance, false);
            SessionId = login.SessionId.ToString();

            _signalRService.OnBingoState += state => SetActualBalance(state.Balance, false);
            _signalRService.OnBingoRoundStarted += HandleRoundStarted;
            _signalRService.OnBingoRoundTick += HandleRoundTick;
            _signalRService.OnBetConfirmed += HandleBetConfirmed;
            _signalRService.OnBetRejected += _ => MessageText = BingoMessages.BetFailed;
            _signalRService.OnBingoResult += HandleResult;
            _signalRService.OnRoundCancelled += HandleRoundCancelled;
            _signalRService.OnBingoError += error => MessageText = error.Message;
            _signalRService.OnReAuth += EndSession;
            _signalRService.OnReconnecting += () =>
            {
                MessageText = BingoMessages.Reconnecting;
                BingoFSM.Instance.SetConnectionState(BingoConnectionState.Reconnecting);
            };
            _signalRService.OnReconnected += () =>
            {
                MessageText = BingoMessages.None;
                BingoFSM.Instance.SetConnectionState(BingoConnectionState.Connected);
            };
            _signalRService.OnDisconnected += () => HandleConnectionLost(null);
            _signalRService.OnConnectionFailed += HandleConnectionLost;

            // A ReAuth handled before the connect returned has ended the session; its state and message stay.
            if (await _signalRService.ConnectAsync(hubUrl, join.AccountId, login.Token, login.SessionId, clientType) && !_sessionEndedRaised)
            {
                BingoFSM.Instance.SetConnectionState(BingoConnectionState.Connected);
                MessageText = BingoMessages.None;
            }
        }

        /// <summary>
        /// A refused join or a lost connection; one whose error says unauthorized ends the session.
        /// </summary>
        private void HandleConnectionLost(Exception ex)
        {
            if (_sessionEndedRaised) return;
            string error = ex?.Message ?? string.Empty;
            if (error.Contains("401") || error.IndexOf("unauthorized", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                EndSession(error);
                return;
            }
            MessageText = BingoMessages.ConnectFailed;
            BingoFSM.Instance.SetConnectionState(BingoConnectionState.Failed);
        }

        /// <summary>
        /// SessionEnded is raised once, however many messages end the session.
        /// </summary>
        private void EndSession(string reason)
        {
            MessageText = BingoMessages.Unauthorized;
            BingoFSM.Instance.SetConnectionState(BingoConnectionState.Disconnected);
            if (_sessionEndedRaised) return;
            _sessionEndedRaised = true;
            SessionEnded?.Invoke(reason);
        }

        private void HandleRoundStarted(BingoRoundStarted round)
        {
            // A round that opens while a result still plays is held; ApplyPendingLastRound starts it.
            if (IsResultAnimationPlaying)
            {
                _pendingLastRound = round;
                return;
            }
            ApplyRound(round);
        }

        /// <summary>
        /// The round sent again after a reconnect (same RoundId) keeps its bet and stakes.
        /// </summary>
        private void ApplyRound(BingoRoundStarted round)
        {
            bool sameRound = round.RoundId == BingoFSM.Instance.RoundId;
            BingoFSM.Instance.StartRound(round.RoundId, round.TimeLeft);
            MinBet = round.MinBet;
            MaxBetPerChart = round.MaxBet;
            LastBonusSlot = BonusSlot;
            BonusSlot = round.TargetIndex;
            TimeLeft = round.TimeLeft;
            if (!sameRound)
            {
                HasBetThisRound = false;
                _betActivated = false;
                for (int i = 0; i < ChartBets.Count; i++)
                    if (ChartBets[i] != 0) ChartBets[i] = 0;
            }
            MessageText = BingoMessages.None;
            RoundStarted?.Invoke(round);
        }

        private void ApplyPendingLastRound()
        {
            var round = _pendingLastRound;
            _pendingLastRound = null;
            if (round != null) ApplyRound(round);
        }

        private void HandleRoundTick(BingoRoundTick tick)
        {
            var fsm = BingoFSM.Instance;
            if (!fsm.ApplyTick(tick.RoundId, tick.TimeLeft)) return;
            TimeLeft = tick.TimeLeft;
            BonusSlot = tick.TargetIndex;
            if (!fsm.CanBet && !HasBetThisRound) MessageText = BingoMessages.BetTimeOver;
            if (_betActivated && fsm.CanBet && fsm.MsLeft <= AutoBetMs) _ = PlaceBetAsync();
        }

        private async Task PlaceBetAsync()
        {
            var fsm = BingoFSM.Instance;
            if (!fsm.CanBet)
            {
                MessageText = BingoMessages.BetTimeOver;
                return;
            }
            if (HasBetThisRound) return;
            int[] stakes = ChartBets.ToArray();
            if (stakes.Sum() == 0)
            {
                MessageText = BingoMessages.SelectChip;
                return;
            }
            // Only one send at a time; a second press while one is out does nothing.
            if (Interlocked.CompareExchange(ref _betInProgressFlag, 1, 0) != 0) return;
            try
            {
                IsBusy = true;
                _betActivated = false;
                MessageText = BingoMessages.PlacingBet;
                // BetConfirmed or BetRejected answers it.
                await _signalRService.PlaceBetAsync(fsm.RoundId, stakes);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[Bingo] PlaceBet failed: " + ex.Message);
                MessageText = BingoMessages.BetFailed;
            }
            finally
            {
                IsBusy = false;
                Interlocked.Exchange(ref _betInProgressFlag, 0);
            }
        }

        private void HandleBetConfirmed(BetConfirmed confirmed)
        {
            // Stakes cannot change once sent, so the cards hold what was confirmed.
            _lastBet = ChartBets.ToArray();
            HasBetThisRound = true;
            SetActualBalance(confirmed.NewBalance, false);
            MessageText = BingoMessages.BetAccepted;
        }

        /// <summary>
        /// A click on a card; while betting is closed the card takes no stake and the message stays.
        /// </summary>
        public void BetOnChart(int chart)
        {
            if (!BingoFSM.Instance.CanBet) return;
            if (SelectedCoin <= 0)
            {
                MessageText = BingoMessages.SelectChip;
                return;
            }
            int[] stakes = ChartBets.ToArray();
            stakes[chart] += SelectedCoin;
            ApplyStakes(stakes);
        }

        private void BetAllCharts()
        {
            if (SelectedCoin <= 0)
            {
                MessageText = BingoMessages.SelectChip;
                return;
            }
            ApplyStakes(ChartBets.Select(b => b + SelectedCoin).ToArray());
        }

        private void RepeatBet()
        {
            if (_lastBet != null) ApplyStakes(_lastBet.ToArray());
        }

        private void ClearAllBets() => ApplyStakes(new int[ChartBets.Count]);

        private void IncreaseBet() => ApplyStakes(ChartBets.Select(b => b > 0 ? b + MinBet : 0).ToArray());

        private void DecreaseBet() => ApplyStakes(ChartBets.Select(b => b > MinBet ? b - MinBet : 0).ToArray());

        /// <summary>
        /// Puts the stakes on the cards while the round is open and no bet is sent: each stake is
        /// 0 or within MinBet and MaxBet; a total past the balance changes nothing.
        /// </summary>
        private void ApplyStakes(int[] stakes)
        {
            if (!BingoFSM.Instance.CanBet)
            {
                MessageText = BingoMessages.BetTimeOver;
                return;
            }
            if (HasBetThisRound || IsBusy) return;
            for (int i = 0; i < stakes.Length; i++)
                if (stakes[i] > 0) stakes[i] = Math.Min(Math.Max(stakes[i], MinBet), MaxBet);
            if (stakes.Sum() > ActualBalance)
            {
                MessageText = BingoMessages.InsufficientBalance;
                return;
            }
            for (int i = 0; i < stakes.Length; i++)
                if (ChartBets[i] != stakes[i]) ChartBets[i] = stakes[i];
            _betActivated = stakes.Sum() > 0;
            MessageText = BingoMessages.None;
        }

        private void HandleResult(BingoResult result)
        {
            BingoFSM.Instance.EndRound(result.Number);
            PlayedLastRound = HasBetThisRound;
            IsResultAnimationPlaying = true;
            _pendingResult = true;
            _pendingWinAmount = result.SubTotalAmount;
            MessageText = BingoMessages.ReelSpin;

            LastDrawnNumbers.Clear();
            foreach (int n in DrawnNumbers) LastDrawnNumbers.Add(n);
            DrawnNumbers.Clear();
            foreach (int n in result.RandomDrawNums ?? Enumerable.Empty<int>()) DrawnNumbers.Add(n);

            // The real balance moves now; the shown one counts up once the reveal completes.
            if (result.Wins != null && result.Wins.Count > 0) SetActualBalance(result.Wins[0].NewBalance, true);
            PlayerResult = result;
        }

        /// <summary>
        /// Called by the scene when its reveal of PlayerResult has finished.
        /// </summary>
        public void CompleteResultReveal()
        {
            if (!_pendingResult) return;
            _pendingResult = false;
            WinAmount = _pendingWinAmount;
            // The round goes onto the last results only now, with its win text and balance.
            LastRoundNumber = PlayerResult.Number;
            LastResults.Insert(0, new[] { PlayerResult.Number, (int)_pendingWinAmount });
            while (LastResults.Count > 9) LastResults.RemoveAt(LastResults.Count - 1);
            if (PlayedLastRound) MessageText = WinAmount > 0 ? BingoMessages.Win : BingoMessages.Loss;
            StartBalanceCountUp();
            _resultAnimationTimer.Start();
        }

        /// <summary>
        /// The server refunds the round's stakes; the confirmed ones go back on the balance.
        /// </summary>
        private void HandleRoundCancelled(BingoResult result)
        {
            BingoFSM.Instance.EndRound(result.Number);
            if (HasBetThisRound) SetActualBalance(ActualBalance + _lastBet.Sum(), false);
            HasBetThisRound = false;
            _betActivated = false;
            for (int i = 0; i < ChartBets.Count; i++)
                if (ChartBets[i] != 0) ChartBets[i] = 0;
            TimeLeft = 0;
        }
    }
}
