using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using System;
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
        public event Action OnReconnected;
        public event Action OnDisconnected;
        public event Action<Exception> OnConnectionFailed;

        private void Register<T>(string target, Func<Action<T>> handler)
        {
            _connection.On<object>(target, plainPayload =>
            {
                // Read the handler at arrival, not at registration, so listeners added after
                // Register still get the message.
                var action = handler();
                // The cast needs the payload to already be a T; a mismatched payload throws here.
                Dispatch(action, (T)plainPayload);
            });
        }

        private void Dispatch<T>(Action<T> action, T data)
        {
            // No listeners: the message is dropped without touching the UI thread.
            if (action == null) return;
            // Listeners run on the UI thread, so they can update WPF controls directly.
            RunOnUiThread(() => action(data));
        }
    }
}
