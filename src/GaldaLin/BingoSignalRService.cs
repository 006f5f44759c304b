using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace RenviRa.GaldaLin
{
    public partial class BingoSignalRService : IDisposable
    {
        private HubConnection _connection;
        private bool _shutdown;
        private string _playerId;
        private readonly Dispatcher _dispatcher;

        public event Action<BingoState> OnBingoState;
        public event Action<BingoRoundStarted> OnBingoRoundStarted;
        public event Action<BingoRoundTick> OnBingoRoundTick;
        public event Action<BetConfirmed> OnBetConfirmed;
        public event Action<BingoResult> OnBingoResult;
        public event Action<BingoResult> OnRoundCancelled;
        public event Action<BingoError> OnBetRejected;
        public event Action<BingoError> OnBingoError;
        public event Action<string> OnReAuth;
        public event Action OnReconnecting;
        public event Action OnReconnected;
        public event Action OnDisconnected;
        public event Action<Exception> OnConnectionFailed;

        public BingoSignalRService(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Connects to the hub with the player's id, token, session and client type in the query
        /// string. Returns false, after raising OnConnectionFailed, when the start fails.
        /// </summary>
        public async Task<bool> ConnectAsync(string hubUrl, string playerId, string token, long sessionId, string clientType)
        {
            _playerId = playerId;
            _shutdown = false;
            var url = hubUrl.TrimEnd('/')
                + "?playerId=" + Uri.EscapeDataString(_playerId ?? string.Empty)
                + "&token=" + Uri.EscapeDataString(token ?? string.Empty)
                + "&sessionId=" + Uri.EscapeDataString(sessionId.ToString())
                + "&clientType=" + Uri.EscapeDataString(clientType ?? string.Empty);

            _connection = new HubConnectionBuilder()
                .WithUrl(url, HttpTransportType.WebSockets | HttpTransportType.LongPolling)
                .WithAutomaticReconnect()
                .Build();

            // Handlers are registered before StartAsync so the BingoState sent on connect is kept.
            Register("BingoState", () => OnBingoState);
            Register("BingoRoundStarted", () => OnBingoRoundStarted);
            Register("BingoRoundTick", () => OnBingoRoundTick);
            Register("BetConfirmed", () => OnBetConfirmed);
            Register("BingoResult", () => OnBingoResult);
            Register("RoundCancelled", () => OnRoundCancelled);
            Register("BetRejected", () => OnBetRejected);
            Register("BingoError", () => OnBingoError);
            Register("ReAuth", () => OnReAuth);

            _connection.Reconnecting += _ =>
            {
                RunOnUiThread(() => OnReconnecting?.Invoke());
                return Task.CompletedTask;
            };
            _connection.Reconnected += _ =>
            {
                RunOnUiThread(() => OnReconnected?.Invoke());
                return Task.CompletedTask;
            };
            // A close after our own stop is no failure; any other close ends the game's link.
            _connection.Closed += ex =>
            {
                if (_shutdown) return Task.CompletedTask;
                if (ex == null) RunOnUiThread(() => OnDisconnected?.Invoke());
                else RunOnUiThread(() => OnConnectionFailed?.Invoke(ex));
                return Task.CompletedTask;
            };

            try
            {
                await _connection.StartAsync();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[Bingo] Connect failed: " + ex.Message);
                RunOnUiThread(() => OnConnectionFailed?.Invoke(ex));
                return false;
            }
        }

        /// <summary>
        /// Sends one stake per card for the round; a failed send throws to the caller.
        /// </summary>
        public Task PlaceBetAsync(string roundId, int[] stakes)
        {
            return _connection.InvokeAsync("PlaceBet", roundId, stakes);
        }

        /// <summary>
        /// Safe to call when never connected.
        /// </summary>
        public async Task DisconnectAsync()
        {
            _shutdown = true;
            if (_connection == null) return;
            try
            {
                await _connection.StopAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine("[Bingo] Disconnect failed: " + ex.Message);
            }
        }

        public void Dispose()
        {
            _shutdown = true;
            // DisposeAsync is started but not awaited.
            _connection?.DisposeAsync();
        }

        private void Register<T>(string target, Func<Action<T>> handler)
        {
            _connection.On<System.Text.Json.JsonElement>(target, plainPayload =>
            {
                // Read the handler at arrival, not at registration, so listeners added after
                // Register still get the message.
                var action = handler();
                // The payload arrives as a JSON element; its raw text is read as T with Newtonsoft
                // (a JSON string keeps its quotes, so a string payload reads as well).
                Dispatch(action, JsonConvert.DeserializeObject<T>(plainPayload.GetRawText()));
            });
        }

        private void Dispatch<T>(Action<T> action, T data)
        {
            // No listeners: the message is dropped without touching the UI thread.
            if (action == null) return;
            // Listeners run on the UI thread, so they can update WPF controls directly.
            RunOnUiThread(() => action(data));
        }

        private void RunOnUiThread(Action action)
        {
            if (_dispatcher.CheckAccess()) action();
            else _dispatcher.BeginInvoke(action);
        }
    }
}
