/*
 * Runs a console demo of the client. It reads host, port, zone and extra words from the arguments
 * and wires a handler for responses, errors, debug messages and connection events. It then
 * connects and calls Process() about every millisecond until a Disconnected event sets the done
 * flag. The first connect sends one echo per word, an echo with no callback, two unknown requests,
 * a ping and a drop. A later connect sends kick instead, and the server's disconnect then ends the
 * loop.
 */
using System;
using System.Threading;
using Fennec.Client;
using Fennec.Client.XDO;

namespace Fennec.Example {
    /// <summary>
    /// The library's start: connects to a zone and runs each job of the client once.
    /// Arguments: host, port, zone, then any words (defaults: localhost 9889 lobby).
    /// </summary>
    public static class Program {
        public static void Main(string[] args) {
            string host = args.Length > 0 ? args[0] : "localhost";
            // int.Parse throws FormatException on a non-numeric port argument; with fewer than two
            // arguments the client's default port is used.
            int port = args.Length > 1 ? int.Parse(args[1]) : Client.Client.DEFAULT_PORT;
            string zone = args.Length > 2 ? args[2] : "lobby";
            // The range copies every argument from index 3 on, so "h 9889 lobby a b" gives words
            // {"a", "b"}.
            string[] words = args.Length > 3 ? args[3..] : new string[0];

            Client.Client client = new Client.Client(host, port);
            // Elastic is what turns the drop sent below into a reconnect rather than a
            // Disconnected event, so the Connected handler runs a second time.
            client.Elastic = true;
            int connects = 0;
            bool done = false;

            client.ResponseHandler = (c, e) => Print("response (default handler) " + e.Command.GetStringValue(), e.Data);
            // Echo responses that have no callback come here instead of the default handler, so
            // the "no callback" echo below prints this line.
            client.ResponseHandlers[new XString("echo")] = (c, e) => Print("echo response (ResponseHandlers)", e.Data);
            client.ErrorHandler = (c, e) => Console.WriteLine("error (default handler): code " + e.Code.GetStringValue());
            // The second unknown request, sent with no error callback, lands here; errors with
            // other codes fall to ErrorHandler.
            client.ErrorHandlers[ErrorCodes.UNKNOWN_REQUEST] = (c, e) => Console.WriteLine("error (ErrorHandlers, UNKNOWN_REQUEST): code " + e.Code.GetStringValue());
            client.DebugMonitor += (c, e) => Console.WriteLine("debug: " + e.Message);
            client.Disconnected += (c, e) => {
                Print("disconnected", e.Data);
                // The pump loop below reads this flag, so the program exits once the current
                // Process() call returns.
                done = true;
            };
            client.Connected += (c, e) => {
                // Counts both the first connect and every reconnect, which picks the branch below.
                connects++;
                Print("connected #" + connects + ", session token " + c.SessionToken, e.Data);
                if (connects == 1) {
                    foreach (string word in words) {
                        // The word is passed as the request's tag and comes back as r.Tag. A
                        // per-request callback takes precedence over ResponseHandlers.
                        c.SendRequest("echo", new XTable().AsString(0, word), (cl, r) => Print("echo response (callback), tag " + r.Tag, r.Data), null, word);
                    }
                    c.SendRequest("echo", new XTable().AsString(0, "no callback"));
                    // The fourth argument is the error callback. The response callback is null
                    // because the server answers an unknown command with an error.
                    c.SendRequest("unknown", null, null, (cl, r) => Console.WriteLine("error (callback): code " + r.Code.GetStringValue()));
                    c.SendRequest("unknown", null);
                    c.SendPing(new XTable().AsLong(0, DateTime.Now.Ticks));
                    // The server resets the connection on drop, which exercises the elastic
                    // reconnect.
                    c.SendRequest("drop", null);
                }
                else {
                    // The server answers kick with a disconnect carrying this table, so "bye" is
                    // printed by the Disconnected handler.
                    c.SendRequest("kick", new XTable().AsString(0, "bye"));
                }
            };

            // The table is handed back in the Connected event's Data, and the null callback leaves
            // the Connected event as the only notice.
            client.Connect(zone, new XTable().AsString(0, "example").AsInt(1, words.Length), null);
            while (!done) {
                client.Process();
                Thread.Sleep(1);
            }
            // BytesRecieved is the client's own spelling of the received-bytes counter.
            Console.WriteLine("bytes sent " + client.BytesSent + ", bytes received " + client.BytesRecieved);
        }

        private static void Print(string what, XTable data) {
            Console.WriteLine(what);
            // Empty tables print only the label, with no dump.
            if (data.Count > 0) {
                Console.WriteLine(data.GetDump());
            }
        }
    }
}
