/*
 * Exercises the client end to end against an in-process StandInServer bound to a free port. xUnit
 * builds a new instance per test, so each test gets a fresh server and client, and Dispose stops
 * the server. Every wait for an event pumps Process() through ProcessUntil with a ten-second
 * deadline. The tests cover connecting and zone refusal, and how responses and errors are routed.
 * They also check ping byte counts, disconnects from either side, and elastic reconnects.
 */
using System;
using System.Threading;
using Fennec.Client.XDO;
using Fennec.Stubs;
using Xunit;

namespace Fennec.Client.Tests {
    /// <summary>
    /// The client's jobs against the stand-in server, started in-process on a free port.
    /// </summary>
    public class ClientTests : IDisposable {
        /// <summary>
        /// Port 0 lets the system choose a free port, which is read back through Port after Start.
        /// </summary>
        private readonly StandInServer server = new StandInServer(0, "lobby");
        private readonly Client client;

        public ClientTests() {
            this.server.Start();
            // Port is only meaningful after Start has bound the listener, hence this order.
            this.client = new Client("localhost", this.server.Port);
        }

        public void Dispose() {
            // Stop resets every open connection, which also ends the client's socket.
            this.server.Stop();
        }

        /// <summary>
        /// Calls Process() until the condition holds or a deadline passes.
        /// </summary>
        private void ProcessUntil(Func<bool> done) {
            // Ten seconds bound each wait, so a missing event fails the test instead of hanging
            // it.
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < deadline) {
                this.client.Process();
                Thread.Sleep(1);
            }
            // The condition is checked once more after the loop, so reaching the deadline gives a
            // "timed out" failure.
            Assert.True(done(), "timed out");
        }

        private void Connect() {
            bool connected = false;
            // Connect's callback is the only signal used; Process() must run for it to fire.
            this.client.Connect("lobby", (c, e) => connected = true);
            this.ProcessUntil(() => connected);
        }

        [Fact]
        public void ConnectGivesTokenAndDataBack() {
            ClientEventArgs args = null;
            // The server returns the table sent with init unchanged, which is why "me" is read
            // back from args.Data.
            this.client.Connect("lobby", new XTable().AsString(0, "me"), (c, e) => args = e);
            this.ProcessUntil(() => args != null);
            Assert.True(this.client.IsConnected);
            Assert.False(string.IsNullOrEmpty(this.client.SessionToken));
            Assert.Equal("me", args.Data.GetString(0));
        }

        [Fact]
        public void ZoneNotServedGivesBadZoneAndDisconnect() {
            ErrorEventArgs error = null;
            bool disconnected = false;
            this.client.ErrorHandler = (c, e) => error = e;
            this.client.Disconnected += (c, e) => disconnected = true;
            // The server serves only "lobby". For this zone it sends a BAD_ZONE error, then a
            // disconnect, then closes, so both handlers fire.
            this.client.Connect("nowhere");
            this.ProcessUntil(() => disconnected);
            Assert.Equal(ErrorCodes.BAD_ZONE, error.Code);
            Assert.False(this.client.IsConnected);
        }

        [Fact]
        public void ResponsesMatchTheirRequestsByUid() {
            this.Connect();
            string[] got = new string[2];
            foreach (string word in new[] { "a", "b" }) {
                // The server echoes each request's UID, which is how each response finds its
                // callback. The tag "tag a" or "tag b" picks the slot.
                this.client.SendRequest("echo", new XTable().AsString(0, word), (c, e) => got[e.Tag.Equals("tag a") ? 0 : 1] = e.Data.GetString(0), null, "tag " + word);
            }
            this.ProcessUntil(() => got[0] != null && got[1] != null);
            // Slots are filled by tag, so the check holds in whatever order the replies arrive.
            Assert.Equal(new[] { "a", "b" }, got);
        }

        [Fact]
        public void ResponsesWithNoCallbackGoToHandlerByCommandElseDefault() {
            this.Connect();
            ResponseEventArgs byCommand = null, byDefault = null;
            // A new XString instance serves as key and matches later lookups by value.
            this.client.ResponseHandlers[new XString("echo")] = (c, e) => byCommand = e;
            this.client.ResponseHandler = (c, e) => byDefault = e;
            this.client.SendRequest("echo", new XTable().AsInt(0, 1));
            this.ProcessUntil(() => byCommand != null);
            // With the command entry gone, the second echo can only reach the default
            // ResponseHandler.
            this.client.ResponseHandlers.Remove(new XString("echo"));
            this.client.SendRequest("echo", new XTable().AsInt(0, 2));
            this.ProcessUntil(() => byDefault != null);
            Assert.Equal(1, byCommand.Data.GetInt(0));
            Assert.Equal(new XString("echo"), byDefault.Command);
            Assert.Equal(2, byDefault.Data.GetInt(0));
        }

        [Fact]
        public void ErrorsGoToCallbackElseHandlerByCodeElseDefault() {
            this.Connect();
            string route = null;
            // All three routes are set, so each step shows precedence: the per-request error
            // callback, then ErrorHandlers by code, then ErrorHandler.
            this.client.ErrorHandlers[ErrorCodes.UNKNOWN_REQUEST] = (c, e) => route = "by code " + e.Code.GetStringValue();
            this.client.ErrorHandler = (c, e) => route = "default";
            this.client.SendRequest("nope", null, null, (c, e) => route = "callback " + e.Code.GetStringValue());
            this.ProcessUntil(() => route != null);
            Assert.Equal("callback 2", route);

            route = null;
            // Only a response callback is given, so the error skips it and goes to the handler for
            // its code.
            this.client.SendRequest("nope", null, (c, e) => route = "response");
            this.ProcessUntil(() => route != null);
            Assert.Equal("by code 2", route);

            route = null;
            // With the code entry removed, the third error falls through to the default handler.
            this.client.ErrorHandlers.Remove(ErrorCodes.UNKNOWN_REQUEST);
            this.client.SendRequest("nope", null);
            this.ProcessUntil(() => route != null);
            Assert.Equal("default", route);
        }

        [Fact]
        public void PingIsAnsweredAndCounted() {
            this.Connect();
            // Counters are read after connecting, so the init traffic is excluded from the
            // comparison.
            long sent = this.client.BytesSent, recieved = this.client.BytesRecieved;
            XTable data = new XTable().AsString(0, "ping");
            XPack ping = new XPack();
            ping.Type = XPack.TYPE_SYSTEM;
            ping.Command = new XByte(XPack.SYSTEM_CMD_PING);
            ping.Data = data;
            // A ping pack built the same way is exported only to learn its size. The server
            // replies with the same data, so both counters move by that many bytes.
            int size = ping.Export().Capacity;
            this.client.SendPing(data);
            // The reply arrives asynchronously, so the wait is on received bytes; the sent count
            // is then checked directly.
            this.ProcessUntil(() => this.client.BytesRecieved == recieved + size);
            Assert.Equal(sent + size, this.client.BytesSent);
            Assert.True(this.client.IsConnected);
        }

        [Fact]
        public void DisconnectByClientAndByServer() {
            int disconnects = 0;
            ClientEventArgs closing = null;
            this.client.Disconnected += (c, e) => {
                disconnects++;
                closing = e;
            };
            this.Connect();
            // The count is checked with no Process() call, so Disconnected is raised inside
            // Disconnect() itself.
            this.client.Disconnect();
            Assert.Equal(1, disconnects);
            Assert.False(this.client.IsConnected);

            this.Connect();
            // The server answers kick with a disconnect carrying this table and then closes the
            // connection in order.
            this.client.SendRequest("kick", new XTable().AsString(0, "bye"));
            this.ProcessUntil(() => disconnects == 2);
            Assert.Equal("bye", closing.Data.GetString(0));
            Assert.False(this.client.IsConnected);
            // A server-side disconnect leaves no session token, even though the client had one a
            // moment before.
            Assert.Null(this.client.SessionToken);
        }

        [Fact]
        public void ElasticSessionComesBackWithTheSameToken() {
            // Set before connecting so the session is registered as elastic from the init onward.
            this.client.Elastic = true;
            string reconnected = null, debug = null;
            bool disconnected = false;
            // This handler adds to the one Connect() passes, recording the token on every connect,
            // reconnects included.
            this.client.Connected += (c, e) => reconnected = c.SessionToken;
            this.client.DebugMonitor += (c, e) => debug = e.Message;
            this.client.Disconnected += (c, e) => disconnected = true;
            this.Connect();
            string token = this.client.SessionToken;
            // drop resets the socket. The server kept the session, so the reconnect presents the
            // old token and gets it back.
            this.client.SendRequest("drop", null);
            this.ProcessUntil(() => reconnected != null);
            Assert.Equal(token, reconnected);
            Assert.True(this.client.IsConnected);

            reconnected = null;
            // close shuts the socket down in order instead of resetting it; the reconnect must
            // still keep the token.
            this.client.SendRequest("close", null);
            this.ProcessUntil(() => reconnected != null);
            Assert.Equal(token, reconnected);

            int port = this.server.Port;
            // With no server, reconnect attempts fail and report through DebugMonitor, yet
            // Disconnected must not fire.
            this.server.Stop();
            this.ProcessUntil(() => debug != null);
            Assert.NotEmpty(debug);
            Assert.False(disconnected);
            // The new server reuses the port but has no session table, so the token is not
            // compared after this reconnect.
            StandInServer again = new StandInServer(port, "lobby");
            again.Start();
            reconnected = null;
            this.ProcessUntil(() => reconnected != null);
            again.Stop();
            Assert.True(this.client.IsConnected);
            Assert.False(disconnected);
        }
    }
}
