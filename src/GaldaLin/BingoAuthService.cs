/*
 * Validates a player's existing session against a bingo join endpoint. ValidateSessionAsync builds
 * a BingoLoginRequest from the caller's player id, access token and session id, plus the version
 * passed to the constructor. It posts this as UTF-8 JSON with client-type and API-key headers,
 * then deserializes the reply into a BingoLoginResponse. The nested classes are the JSON shapes
 * for these calls.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenviRa.GaldaLin.Helpers;

namespace RenviRa.GaldaLin
{
    public class BingoAuthService
    {
        /// <summary>
        /// Static, so every instance sends through the same client. The client-type and key headers
        /// are therefore added to each HttpRequestMessage, not to this shared client's default
        /// headers, so services built with different keys don't overwrite each other.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();
        private const string ClientTypeHeader = "X-Client-Type";
        private const string ApiKeyHeader = "X-Api-Key";
        private readonly string _versionNumber;
        private readonly string _clientType;
        private readonly string _apiKey;
        private static readonly EncryptionHelper Crypto;

        /// <summary>
        /// The values are stored as given and read on every ValidateSessionAsync call: the version
        /// goes into the request body, and the client type and key go into headers.
        /// </summary>
        public BingoAuthService(string apiKey, string versionNumber, string clientType)
        {
            _apiKey = apiKey;
            _versionNumber = versionNumber;
            _clientType = clientType;
        }

        public class EncryptedRequest
        {
            public string Data { get; set; }
        }

        public class EncryptedResponse
        {
            public string Data { get; set; }
        }
        
        public class LoginRequest
        {
            public string UserName { get; set; }
            public string Password { get; set; }
            public string VersionNumber { get; set; }
            public string Culture { get; set; }
        }
        
        public class BingoLoginRequest
        {
            public string PlayerId { get; set; }
            public long SessionId { get; set; }
            public string AccessToken { get; set; }
            public string Version { get; set; }
        }

        public class LoginResponse
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public string OperatorName { get; set; }
            public string Status { get; set; }
            public bool IsPasswordTemporary { get; set; }
            public decimal Balance { get; set; }
            public long SessionId { get; set; }
            public DateTime ValidUntil { get; set; }
            public string Currency { get; set; }
            public string CurrencyMinorUnitName { get; set; }
            public string CurrencyMajorUnitName { get; set; }
            public int TotalDecimals { get; set; }
            /// <summary>
            /// The hub's access token.
            /// </summary>
            public string Token { get; set; }
        }

        public class BingoLoginResponse
        {
            public string Message { get; set; }
            public decimal Balance { get; set; }
            public int Code { get; set; }
            public int MemberId { get; set; }
            public int ChildMemberId { get; set; }
            public string AccountId { get; set; }
            public string Status { get; set; }
        }

        /// <summary>
        /// Returns the deserialized body when the status is 2xx; any other status throws with the
        /// status code and raw body in the message. Send failures and malformed JSON are rethrown
        /// as a plain Exception, with the original kept as InnerException.
        /// </summary>
        public async Task<BingoLoginResponse> ValidateSessionAsync(
            string joinBingoEndpoint,
            string playerId,
            string accessToken,
            long sessionId)
        {
            var request = new BingoLoginRequest
            {
                PlayerId = playerId,
                AccessToken = accessToken,
                SessionId = sessionId,
                Version = _versionNumber
            };
            
            string response;
            try
            {
                var jsonRequest = JsonConvert.SerializeObject(request);
                using (var httpRequest = new HttpRequestMessage(
                    HttpMethod.Post, joinBingoEndpoint))
                {
                    httpRequest.Content = new StringContent(
                        jsonRequest,
                        Encoding.UTF8,
                        "application/json");

                    httpRequest.Headers.Add(ClientTypeHeader, _clientType);
                    httpRequest.Headers.Add(ApiKeyHeader, _apiKey);

                    using (var httpResponse = await Client.SendAsync(httpRequest))
                    {
                        // The body is read before the status check so that the error message can
                        // include whatever the server sent back.
                        response = await httpResponse.Content.ReadAsStringAsync();

                        if (!httpResponse.IsSuccessStatusCode)
                        {
                            // This plain Exception is neither an HttpRequestException nor a
                            // JsonException, so it passes through the catch blocks below
                            // unchanged.
                            throw new Exception($"API Error: {httpResponse.StatusCode.ToString()} - {response}");
                        }

                        return JsonConvert.DeserializeObject<BingoLoginResponse>(response);
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                // Covers failures from SendAsync, such as connection errors, before any response
                // exists.
                throw new Exception("API request failed", ex);
            }
            catch (JsonException ex)
            {
                // Raised when a success body can't be parsed into BingoLoginResponse.
                throw new Exception("Error processing response", ex);
            }
        }
    }
}
