/*
 * Connects a WPF client to a game server, first over HTTP and then over a SignalR hub. join posts
 * an encrypted JSON request with an API key header and decrypts the quoted cipher text in the
 * reply, and ConnectAsync then builds a hub connection whose query string carries the encrypted
 * player id, the token and the session id. RegisterHubHandlers maps the hub's push messages onto
 * this class's events, and every event is raised through RaiseOnUiThread so subscribers run on the
 * dispatcher thread. SendBetAsync needs an open connection, and Disconnect and Dispose stop and
 * release the single shared _hub.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using log4net;
using RenviRa.Models;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Threading;


namespace RenviRa.TargetGame
{
    public class TargetService : IDisposable
    {
        /// <summary>
        /// The one live connection: ConnectAsync replaces it, and SendBetAsync, Disconnect and
        /// Dispose all read it.
        /// </summary>
        private HubConnection _hub;
        /// <summary>
        /// Makes repeated Dispose calls do nothing after the first.
        /// </summary>
        private bool _disposed = false;

        public event Action<string> OnError;
        public event Action<TargetGameState> OnStateReceived;
        public event Action<TargetBetResult> OnBetResult;
        public event Action<TargetPlayerGameState> OnWalletSynced;
        public event Action<TargetBetAccepted> OnBetAccepted;
        public event Action<string> OnClientMsg;
        public event Action<string> OnHotMsg;
        public event Action<string> OnHallMsg;
        public event Action<Exception> ConnectionFailed;

        /// <summary>
        /// Returns null on every failure path after raising OnError, so callers only need a null
        /// check; success needs a reply body that decrypts to TargetJoinResponse JSON.
        /// </summary>
        public async Task<TargetJoinResponse> join(string joinUrl, string playerId, long sessionId, string version, string accessToken)
        {
            try
            {
                // A fresh client per call, so the API key header added below is never duplicated
                // across calls.
                using (var http = new HttpClient())
                {
                    http.Timeout = TimeSpan.FromSeconds(30);

                    var body = new TargetJoinRequest
                    {
                        PlayerId = playerId,
                        SessionId = sessionId,
                        Version = version,
                        AccessToken = accessToken
                    };

                    var inputJsonString = JsonConvert.SerializeObject(body);
                    // The whole request JSON is encrypted, so the body sent under the JSON content
                    // type is cipher text, not a JSON object.
                    var encryptedString = EncryptionHelper.Instance.Encrypt(inputJsonString);
                    var content = new StringContent(encryptedString, Encoding.UTF8, "application/json");

                    Console.WriteLine("[Join] POST " + joinUrl + " body: " + await content.ReadAsStringAsync().ConfigureAwait(false));

                    http.DefaultRequestHeaders.Add("X-Api-Key", GameConfig.ApiKey);

                    var response = await http.PostAsync(joinUrl, content).ConfigureAwait(false);
                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (!response.IsSuccessStatusCode)
                    {
                        // This template lets Newtonsoft read only an error field from the failure
                        // body; a body that isn't JSON throws here and ends in the generic catch
                        // message instead.
                        var anon = new
                        {
                            error = (string)null
                        };
                        var parsed = JsonConvert.DeserializeAnonymousType(json, anon);
                        // For a 401 reply of {"message":"x"}, error is null, so the text becomes
                        // "Join failed: HTTP Unauthorized"; with {"error":"Session expired"} that
                        // string is passed through unchanged.
                        var msg = parsed?.error ?? string.Format("Join failed: HTTP {0}", response.StatusCode);
                        RaiseOnUiThread(() => OnError?.Invoke(msg));
                        return null;
                    }

                    // The server sends the cipher as a JSON string literal, so surrounding
                    // whitespace and quotes are removed before decrypting: "\"abc==\"\n" becomes
                    // abc==. Escape sequences inside the string are not unescaped.
                    var cipherText = json.Trim().Trim('"');
                    var plainText = EncryptionHelper.Instance.Decrypt(cipherText);
                    return JsonConvert.DeserializeObject<TargetJoinResponse>(plainText);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[Join] " + ex.GetType().Name + ": " + ex.Message);
                RaiseOnUiThread(() => OnError?.Invoke("Join request failed."));
                return null;
            }
        }

        /// <summary>
        /// Returns early only when already Connected; a hub that failed to start or is Connecting or
        /// Reconnecting is disposed and replaced by a new one.
        /// </summary>
        public async Task ConnectAsync(string hubUrl, string playerId, long sessionId, string token)
        {
            if (_hub != null && _hub.State == HubConnectionState.Connected)
                return;

            try
            {
                // A trailing slash is dropped before the query is appended, a null token is sent
                // as an empty value, and the encrypted player id is URL-escaped because cipher
                // text can contain '+', '/' or '='.
                var url = hubUrl.TrimEnd('/')
                    + "?playerId=" + Uri.EscapeDataString(EncryptionHelper.Instance.Encrypt(playerId))
                    + "&token=" + Uri.EscapeDataString(token ?? string.Empty)
                    + "&sessionId=" + sessionId.ToString();

                var builder = new HubConnectionBuilder();
                builder.WithUrl(url);
                // The old connection is disposed before the field is overwritten so it isn't left
                // running alongside the new one.
                if (_hub != null)
                    await _hub.DisposeAsync().ConfigureAwait(false);
                _hub = builder.Build();

                // Handlers are attached before StartAsync so a message pushed right after the
                // handshake is not dropped for lack of a handler.
                RegisterHubHandlers();

                // Closed also fires after a graceful StopAsync from Disconnect, with a null
                // exception, so ConnectionFailed subscribers must accept null.
                _hub.Closed += ex =>
                {
                    Console.WriteLine("Connection closed: " + ex?.Message);
                    RaiseOnUiThread(() => ConnectionFailed?.Invoke(ex));
                    return Task.CompletedTask;
                };

                await _hub.StartAsync().ConfigureAwait(false);
                Console.WriteLine("Connected: " + _hub.ConnectionId);
            }
            catch (Exception ex)
            {
                // A start failure goes through the same ConnectionFailed event as a later close,
                // and _hub keeps the failed connection until the next ConnectAsync replaces it.
                Console.WriteLine("Connect failed: " + ex.Message);
                RaiseOnUiThread(() => ConnectionFailed?.Invoke(ex));
            }
        }

        public async Task SendBetAsync(string playerId, string roundId, System.Collections.Generic.List<TargetBetEntry> entries)
        {
            // No event is raised here, so the caller gets no sign that the bet was skipped apart
            // from the console line.
            if (_hub == null || _hub.State != HubConnectionState.Connected)
            {
                Console.WriteLine("SendBet skipped: connection not established");
                return;
            }

            try
            {
                // The anonymous object takes its property names from the parameters, so the server
                // receives playerId, roundId and entries in camel case.
                var payload = JsonConvert.SerializeObject(new { playerId, roundId, entries });
                Console.WriteLine("SendBet payload: " + payload);
                var encrypted = EncryptionHelper.Instance.Encrypt(payload);

                // InvokeAsync completes only when the server method returns; a server-side
                // exception or a lost connection lands in the catch and is reported through
                // OnClientMsg, not OnError.
                await _hub.InvokeAsync("SendBet", encrypted).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                var msg = "SendBet failed: " + ex.GetType().Name + " - " + ex.Message;
                Console.WriteLine("SendBet error: " + ex.Message);
                RaiseOnUiThread(() => OnClientMsg?.Invoke(msg));
            }
        }

        private void RegisterHubHandlers()
        {
            // _Assets and _Time are only logged and raise no event.
            _hub.On<object>("_Assets", asset =>
            {
                Console.WriteLine("_Assets: " + asset.ToString());
            });
            _hub.On<object>("_Time", time =>
            {
                Console.WriteLine("_Time: " + time.ToString());
            });
            _hub.On<string>("ClientMsg", message =>
            {
                Console.WriteLine("ClientMsg: " + message);
                RaiseOnUiThread(() => OnClientMsg?.Invoke(message));
            });
            _hub.On<string>("HotMsg", message =>
            {
                Console.WriteLine("HotMsg: " + message);
                RaiseOnUiThread(() => OnHotMsg?.Invoke(message));
            });
            // HotNotice and HotMsg both feed OnHotMsg, so subscribers can't tell them apart.
            _hub.On<string>("HotNotice", message =>
            {
                Console.WriteLine("HotNotice: " + message);
                RaiseOnUiThread(() => OnHotMsg?.Invoke(message));
            });
            _hub.On<string>("HallMsg", reason =>
            {
                Console.WriteLine("HallMsg: " + reason);
                RaiseOnUiThread(() => OnHallMsg?.Invoke(reason));
            });
            // Object payloads are turned back into JSON text with ToString and parsed again with
            // Newtonsoft into the model. A null result raises no event, and parse errors are only
            // logged, so a malformed state message is dropped silently.
            _hub.On<object>("GameState", payload =>
            {
                try
                {
                    var state = JsonConvert.DeserializeObject<TargetGameState>(payload.ToString());
                    if (state == null)
                        return;
                    RaiseOnUiThread(() => OnStateReceived?.Invoke(state));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("GameState error: " + ex.Message);
                }
            });
            _hub.On<object>("BetResult", payload =>
            {
                try
                {
                    var result = JsonConvert.DeserializeObject<TargetBetResult>(payload.ToString());
                    if (result == null)
                        return;
                    RaiseOnUiThread(() => OnBetResult?.Invoke(result));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("BetResult error: " + ex.Message);
                }
            });
            _hub.On<object>("WalletSynced", payload =>
            {
                try
                {
                    var state = JsonConvert.DeserializeObject<TargetPlayerGameState>(payload.ToString());
                    if (state == null)
                        return;
                    RaiseOnUiThread(() => OnWalletSynced?.Invoke(state));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("WalletSynced error: " + ex.Message);
                }
            });
            _hub.On<object>("BetAccepted", payload =>
            {
                try
                {
                    var accepted = JsonConvert.DeserializeObject<TargetBetAccepted>(payload.ToString());
                    if (accepted == null)
                        return;
                    Console.WriteLine(string.Format("BetAccepted: {0}, balance {1}", accepted.GetMessage, accepted.GetLiveBalance));
                    RaiseOnUiThread(() => OnBetAccepted?.Invoke(accepted));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("BetAccepted error: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// Only the disposing path does work, stopping the connection through Disconnect before
        /// releasing it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    Disconnect();
                    _hub?.DisposeAsync();
                }
                _disposed = true;
            }
        }

        public void Disconnect()
        {
            try
            {
                // Waits synchronously for the stop; a connection already Disconnected is skipped,
                // and stop errors are only logged so Dispose can go on.
                if (_hub != null && _hub.State != HubConnectionState.Disconnected)
                    _hub.StopAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Disconnect error: " + ex.Message);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the action inline when already on the dispatcher thread; otherwise it is queued
        /// with BeginInvoke so hub callback threads don't wait for the UI. It needs a running WPF
        /// Application, because Application.Current is read without a null check, and a null action
        /// is ignored.
        /// </summary>
        public static void RaiseOnUiThread(Action action)
        {
            if (action != null)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;

                if (dispatcher.CheckAccess())
                    action();
                else
                    dispatcher.BeginInvoke(action);
            }
        }
    }
}
