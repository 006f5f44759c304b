/*
 * Tests the client that validates a player's session over HTTP, with a real HttpListener on
 * loopback acting as the server. Each test starts the service call, accepts its one request on the
 * listener, answers it with Reply, and only then awaits the call. One test checks the method, both
 * headers, the JSON body and the parsed reply; the other checks that a non-success status becomes
 * an exception.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RenviRa.GaldaLin;
using Xunit;

namespace RenviRa.Tests
{
    public class BingoAuthServiceTests
    {
        /// <summary>
        /// Starts a listener on 127.0.0.1 at a free port.
        /// </summary>
        private static HttpListener StartListener(out string url)
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped right away so
            // HttpListener can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash, and the same string is the URL the
            // service posts to.
            url = $"http://127.0.0.1:{port}/join/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            return listener;
        }

        private static void Reply(HttpListenerContext context, int status, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            // Closing the response sends it; until then the awaiting client gets no reply.
            context.Response.Close();
        }

        [Fact]
        public async Task ValidateSession_PostsTheRequestWithBothHeaders_AndReadsTheReply()
        {
            using var listener = StartListener(out var url);
            var service = new BingoAuthService("key-1", "A1.0.0.67", "Windows");

            var call = service.ValidateSessionAsync(url, "player7", "tok", 42);
            // The call is already in flight, so this accepts its request; the body is read before
            // replying.
            var context = await listener.GetContextAsync();
            string body = new StreamReader(context.Request.InputStream).ReadToEnd();
            Reply(context, 200, "{\"Message\":\"ok\",\"Balance\":25000,\"Code\":0,\"MemberId\":3,\"AccountId\":\"player7\",\"Status\":\"Active\"}");
            var reply = await call;

            Assert.Equal("POST", context.Request.HttpMethod);
            Assert.Equal("Windows", context.Request.Headers["X-Client-Type"]);
            Assert.Equal("key-1", context.Request.Headers["X-Api-Key"]);
            var sent = JObject.Parse(body);
            Assert.Equal("player7", (string)sent["PlayerId"]);
            // SessionId must go out as a JSON number, not as a string such as "42".
            Assert.Equal(JTokenType.Integer, sent["SessionId"].Type);
            Assert.Equal(42L, (long)sent["SessionId"]);
            Assert.Equal("tok", (string)sent["AccessToken"]);
            Assert.Equal("A1.0.0.67", (string)sent["Version"]);

            Assert.Equal(0, reply.Code);
            Assert.Equal("Active", reply.Status);
            Assert.Equal(25000m, reply.Balance);
            Assert.Equal(3, reply.MemberId);
            Assert.Equal("player7", reply.AccountId);
        }

        [Fact]
        public async Task ValidateSession_NonSuccessStatus_ThrowsWithStatusAndBody()
        {
            using var listener = StartListener(out var url);
            var service = new BingoAuthService("wrong", "A1.0.0.67", "Windows");

            var call = service.ValidateSessionAsync(url, "player7", "tok", 42);
            Reply(await listener.GetContextAsync(), 401, "bad api key");

            // ThrowsAsync needs the exact type Exception, not a subclass; the message must carry
            // the name of status 401 and the reply body.
            var ex = await Assert.ThrowsAsync<Exception>(() => call);
            Assert.Contains("Unauthorized", ex.Message);
            Assert.Contains("bad api key", ex.Message);
        }
    }
}
