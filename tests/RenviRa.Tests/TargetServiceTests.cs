/*
 * Tests the target game's client: the join call over HTTP against a loopback HttpListener, and how
 * hub payload JSON maps onto the target models. The join test runs the server side on a task that
 * decrypts the request with the same EncryptionHelper instance the client uses and returns what it
 * saw, so the test can compare it after the call ends.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RenviRa.Models;
using RenviRa.TargetGame;
using Xunit;

namespace RenviRa.Tests
{
    public class TargetServiceTests
    {
        [Fact]
        public async Task Join_PostsEncryptedRequestWithApiKey_AndDecryptsReply()
        {
            // Port 0 makes the OS pick a free port; the probe is stopped so HttpListener can take
            // it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/join/";
            using var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();

            // The server runs as its own task so it can accept the request while join is awaited
            // below.
            var served = Task.Run(async () =>
            {
                var context = await listener.GetContextAsync();
                string body = await new StreamReader(context.Request.InputStream).ReadToEndAsync();
                var received = JsonConvert.DeserializeObject<TargetJoinRequest>(EncryptionHelper.Instance.Decrypt(body));
                string apiKey = context.Request.Headers["X-Api-Key"];
                // The reply comes as a JSON string literal, which the service must unquote.
                var reply = new TargetJoinResponse { Success = true, Message = "Joined.", Balance = 2500m };
                byte[] bytes = Encoding.UTF8.GetBytes("\"" + EncryptionHelper.Instance.Encrypt(JsonConvert.SerializeObject(reply)) + "\"");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                return (received, apiKey);
            });

            var response = await new TargetService().join(url, "player7", 9001L, "1.2.3", "token-x");
            // join has returned, so the server task has already replied; awaiting it gives the
            // decrypted request and the key header.
            var (request, key) = await served;

            // The API key comes from GameConfig, not from any argument passed to join.
            Assert.Equal(GameConfig.ApiKey, key);
            Assert.Equal("player7", request.PlayerId);
            Assert.Equal(9001L, request.SessionId);
            Assert.Equal("1.2.3", request.Version);
            Assert.Equal("token-x", request.AccessToken);
            Assert.True(response.Success);
            Assert.Equal(2500m, response.Balance);
        }

        [Fact]
        public void HubPayloads_FillPrivateFieldsByName_AndBetEntriesSendTheirFields()
        {
            // Read as the hub handlers read them: the payload's JSON text into the model.
            var result = JsonConvert.DeserializeObject<TargetBetResult>("{\"totalRounds\":3,\"numOfHandCards\":2000,\"numOfQiptCards\":7000}");
            var accepted = JsonConvert.DeserializeObject<TargetBetAccepted>("{\"message\":\"Bet accepted.\",\"liveBalance\":998000}");
            var state = JsonConvert.DeserializeObject<TargetPlayerGameState>(
                "{\"gameId\":2,\"betResultList\":[{\"isCombo\":1,\"theOdd\":3.5}],\"IsShowCallResult\":true,\"betSerialNo\":1}");

            Assert.Equal(3, result.TotalRounds);
            // JSON names need not match the member names: numOfHandCards fills principal and
            // numOfQiptCards fills Payouts.
            Assert.Equal(2000m, result.principal);
            Assert.Equal(7000m, result.Payouts);
            Assert.Equal("Bet accepted.", accepted.GetMessage);
            Assert.Equal(998000m, accepted.GetLiveBalance);
            Assert.True(state.GetIsShowCallResult);
            // theOdd fills GetODD, and serializing the entry writes isCombo and then theOdd in
            // that order.
            Assert.Equal(3.5m, state.GetBetEntryList[0].GetODD);
            // SendBetAsync serializes the entries it is given; the server reads the same names.
            Assert.Equal("{\"isCombo\":1,\"theOdd\":3.5}", JsonConvert.SerializeObject(state.GetBetEntryList[0]));
        }
    }
}
