// A stand-in for the server, which is not part of this project and can't be had here.
// It answers the client's packs just far enough that every job of the client runs on
// this machine: init, ping, and the requests `echo`, `kick`, `drop` and `close`; nothing more.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Fennec.Client;
using Fennec.Client.XDO;

namespace Fennec.Stubs {
    /// <summary>
    /// Stand-in server: listens on 127.0.0.1 and serves the given zones, several clients at once.
    /// </summary>
    public class StandInServer {
        private readonly TcpListener listener;
        private readonly HashSet<string> zones;

        /// <summary>
        /// Known sessions: token and whether the session is elastic.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> sessions = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Open client connections.
        /// </summary>
        private readonly ConcurrentDictionary<Socket, bool> clients = new ConcurrentDictionary<Socket, bool>();

        /// <summary>
        /// Where a line for each pack received goes; none when null.
        /// </summary>
        public TextWriter Log { get; set; }

        public StandInServer(int port, params string[] zones) {
            this.listener = new TcpListener(IPAddress.Loopback, port);
            this.zones = new HashSet<string>(zones.Length > 0 ? zones : new[] { "lobby" });
        }

        /// <summary>
        /// The bound port (port 0 picks a free one at start).
        /// </summary>
        public int Port {
            get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
        }

        public void Start() {
            this.listener.Start();
            new Thread(this.Accept) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Stops listening and resets every open connection, as a server that goes away does.
        /// </summary>
        public void Stop() {
            this.listener.Stop();
            foreach (Socket socket in this.clients.Keys) {
                Drop(socket);
            }
        }

        public static void Main(string[] args) {
            int port = args.Length > 0 ? int.Parse(args[0]) : Client.Client.DEFAULT_PORT;
            string[] zones = args.Length > 1 ? args[1..] : new string[0];
            StandInServer server = new StandInServer(port, zones);
            server.Log = Console.Out;
            server.Start();
            Console.WriteLine("stand-in server on 127.0.0.1:" + server.Port + ", zones: " + string.Join(", ", server.zones));
            Thread.Sleep(Timeout.Infinite);
        }

        private void Accept() {
            try {
                while (true) {
                    Socket socket = this.listener.AcceptSocket();
                    this.clients[socket] = true;
                    new Thread(() => this.Serve(socket)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) {
                // stopped
            }
            catch (ObjectDisposedException) {
                // stopped
            }
        }

        private void Serve(Socket socket) {
            try {
                using (NetworkStream stream = new NetworkStream(socket, true)) {
                    XPack pack;
                    while ((pack = ReadPack(stream)) != null) {
                        TextWriter log = this.Log;
                        if (log != null) {
                            log.WriteLine("pack: type " + pack.Type + ", command " + Text(pack.Command) + ", uid " + Text(pack.UID));
                        }
                        if (!this.Answer(socket, stream, pack)) {
                            break;
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) {
                // the connection is gone
            }
            finally {
                this.clients.TryRemove(socket, out _);
            }
        }

        /// <summary>
        /// Answers a pack; false when the connection is closed.
        /// </summary>
        private bool Answer(Socket socket, NetworkStream stream, XPack pack) {
            XTable data = pack.Data;
            if (pack.Type == XPack.TYPE_SYSTEM && pack.Command is XByte) {
                switch (((XByte)pack.Command).GetByteValue()) {
                    case XPack.SYSTEM_CMD_INIT:
                        string zone = data.GetString(1);
                        if (!this.zones.Contains(zone)) {
                            Write(stream, Pack(XPack.TYPE_SYSTEM, new XByte(XPack.SYSTEM_CMD_ERROR), null, new XTable().AsShort(0, ErrorCodes.BAD_ZONE.GetShortValue())));
                            Write(stream, Pack(XPack.TYPE_SYSTEM, new XByte(XPack.SYSTEM_CMD_DISCONNECT), null, new XTable().AsString(0, "zone not served: " + zone)));
                            Close(socket, stream);
                            return false;
                        }
                        string token = data.GetString(0);
                        bool known;
                        if (token == null || !this.sessions.TryGetValue(token, out known) || !known) {
                            token = Guid.NewGuid().ToString("N");
                        }
                        bool elastic = data.GetBoolean(2);
                        this.sessions[token] = elastic;
                        XTable connected = new XTable().AsString(0, token).AsBoolean(2, elastic);
                        if (data.GetTable(3) != null) {
                            connected.PutTable(3, data.GetTable(3));
                        }
                        Write(stream, Pack(XPack.TYPE_SYSTEM, new XByte(XPack.SYSTEM_CMD_INIT), null, connected));
                        break;
                    case XPack.SYSTEM_CMD_PING:
                        Write(stream, Pack(XPack.TYPE_SYSTEM, new XByte(XPack.SYSTEM_CMD_PING), null, data));
                        break;
                }
                return true;
            }

            switch (Text(pack.Command)) {
                case "echo":
                    Write(stream, Pack(XPack.TYPE_COMMON, pack.Command, pack.UID, data));
                    return true;
                case "kick":
                    Write(stream, Pack(XPack.TYPE_SYSTEM, new XByte(XPack.SYSTEM_CMD_DISCONNECT), null, data));
                    Close(socket, stream);
                    return false;
                case "drop":
                    Drop(socket);
                    return false;
                case "close":
                    Close(socket, stream);
                    return false;
                default:
                    Write(stream, Pack(XPack.TYPE_SYSTEM, new XByte(XPack.SYSTEM_CMD_ERROR), pack.UID, new XTable().AsShort(0, ErrorCodes.UNKNOWN_REQUEST.GetShortValue())));
                    return true;
            }
        }

        private static XPack Pack(byte type, XValue command, XValue uid, XTable data) {
            XPack pack = new XPack();
            pack.Type = type;
            pack.Command = command;
            pack.UID = uid;
            pack.Data = data;
            return pack;
        }

        /// <summary>
        /// Reads a length-prefixed pack; null at the end of the stream.
        /// </summary>
        private static XPack ReadPack(NetworkStream stream) {
            ByteBuffer head = new ByteBuffer(LengthValue.MAX_BYTES);
            LengthValue length = null;
            while (length == null) {
                int b = stream.ReadByte();
                if (b < 0) {
                    return null;
                }
                head.Put((byte)b);
                int pos = head.Position;
                head.ResetPosition();
                length = LengthValue.GetLength(head);
                head.Position = pos;
            }
            byte[] body = new byte[length.IntValue()];
            stream.ReadExactly(body);
            XPack pack = new XPack();
            pack.Load(new ByteBuffer(body));
            return pack;
        }

        private static void Write(NetworkStream stream, XPack pack) {
            ByteBuffer buf = pack.Export();
            stream.Write(buf.Array, 0, buf.Capacity);
        }

        /// <summary>
        /// Closes the connection in order: no more sends, then reads until the client has gone.
        /// </summary>
        private static void Close(Socket socket, NetworkStream stream) {
            socket.Shutdown(SocketShutdown.Send);
            socket.ReceiveTimeout = 5000;
            byte[] rest = new byte[256];
            while (stream.Read(rest, 0, rest.Length) > 0) {
            }
        }

        /// <summary>
        /// Closes the connection at once with no word (a reset), as a lost connection does.
        /// </summary>
        private static void Drop(Socket socket) {
            try {
                socket.LingerState = new LingerOption(true, 0);
                socket.Close();
            }
            catch (ObjectDisposedException) {
                // already closed
            }
        }

        private static string Text(XValue value) {
            return value != null ? value.GetStringValue() : "-";
        }
    }
}
