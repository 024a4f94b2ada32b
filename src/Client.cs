using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Fennec.Client.XDO;


namespace Fennec.Client {
    /// <summary>
    /// Fennec client class
    /// </summary>
    public class Client {

        public const int DEFAULT_PORT = 9889;

        private struct ResponseInfo {
            public ClientEventHandler<ResponseEventArgs> Responce;
            public ClientEventHandler<ErrorEventArgs> Error;
            public Object Tag;
            public DateTime Timestamp;
        }

        private Socket socket;
        private string address;
        private int port;
        private ClientEventHandler<DebugEventArgs> debugmonitor = null;

        /// <summary>
        /// Current user session.
        /// </summary>
        public string sessiontoken = null;

        /// <summary>
        /// Client init command.
        /// INIT_CMD - 0x01
        /// </summary>
        private static readonly XByte INIT_CMD = new XByte(XPack.SYSTEM_CMD_INIT);

        /// <summary>
        /// Client ping command.
        /// PING_CMD - 0x04
        /// </summary>
        private static readonly XByte PING_CMD = new XByte(XPack.SYSTEM_CMD_PING);

        /// <summary>
        /// Client firts connect handler. Calls only once.
        /// </summary>
        private ClientEventHandler<ClientEventArgs> connectedhandler = null;

        /// <summary>
        /// was connected;
        /// </summary>
        private bool wassocketconnected = false;

        /// <summary>
        /// Current zone.
        /// </summary>
        private string zone = null;

        /// <summary>
        /// Client connect handler.
        /// </summary>
        private ClientEventHandler<ClientEventArgs> connected = null;

        /// <summary>
        /// Client disconnect handler.
        /// </summary>
        private ClientEventHandler<ClientEventArgs> disconnected = null;

        /// <summary>
        /// Next request uid. Incremental value.
        /// </summary>
        private long lastuid = 0;

        /// <summary>
        /// Default response handler.
        /// </summary>
        private ClientEventHandler<ResponseEventArgs> responsehandler = null;

        /// <summary>
        /// Default error handler.
        /// </summary>
        private ClientEventHandler<ErrorEventArgs> errorhandler = null;

        /// <summary>
        /// Output packs.
        /// </summary>
        private Queue<ByteBuffer> outbuffers = new Queue<ByteBuffer>();

        /// <summary>
        /// Dictionary with responses.
        /// </summary>
        private Dictionary<XValue, ResponseInfo> responses = new Dictionary<XValue, ResponseInfo>();

        /// <summary>
        /// Dictionary with response handlers, devided by script commands.
        /// </summary>
        private Dictionary<XValue, ClientEventHandler<ResponseEventArgs>> responsehandlers = new Dictionary<XValue, ClientEventHandler<ResponseEventArgs>>();

        /// <summary>
        /// Dictionary with error handlers, devided by error codes.
        /// </summary>
        private Dictionary<XValue, ClientEventHandler<ErrorEventArgs>> errorhandlers = new Dictionary<XValue, ClientEventHandler<ErrorEventArgs>>();

        /// <summary>
        /// Reusable length buffer.
        /// </summary>
        private readonly ByteBuffer lengthbuf = new ByteBuffer(LengthValue.MAX_BYTES);

        /// <summary>
        /// Bytes recieved.
        /// </summary>
        private long bytes_recieved = 0;

        /// <summary>
        /// Bytes sent.
        /// </summary>
        private long bytes_sent = 0;

        /// <summary>
        /// Initial connect package.
        /// </summary>
        private XPack initpack = null;

        /// <summary>
        /// Client state.
        /// </summary>
        private State state;

        /// <summary>
        /// Current buffer.
        /// </summary>
        private ByteBuffer buffer;

        /// <summary>
        /// Count of reconnections.
        /// </summary>
        private int reconnections;

        /// <summary>
        /// Ready to talk.
        /// </summary>
        private bool isready = false;

        /// <summary>
        /// Client is using elastic sessions.
        /// </summary>
        private bool elastic = false;

        /// <summary>
        /// Constructs object with default host and port.
        /// Host = "localhost", port = 9889.
        /// </summary>
        public Client() {
            this.address = "localhost";
            this.port = DEFAULT_PORT;
        }

        /// <summary>
        /// Constructs object and specifies host and port to connect.
        /// </summary>
        /// <param name="address">Host (IP address or DNS name)</param>
        /// <param name="port">Port</param>
        public Client(string address, int port) : this() {
            this.address = address;
            this.port = port;
        }

        /// <summary>
        /// Constructs object and specifies host to connect.
        /// Default port (9889) is used.
        /// </summary>
        /// <param name="address">Host (IP address or DNS name)</param>
        public Client(string address) : this(address, DEFAULT_PORT) { }

        /// <summary>
        /// Debug event. Occurs when connection error occurs.
        /// </summary>
        public event ClientEventHandler<DebugEventArgs> DebugMonitor {
            add {
                ClientEventHandler<DebugEventArgs> current;
                ClientEventHandler<DebugEventArgs> newvalue;
                do {
                    current = debugmonitor;
                    newvalue = (ClientEventHandler<DebugEventArgs>)ClientEventHandler<DebugEventArgs>.Combine(current, value);
                } while (current != Interlocked.CompareExchange<ClientEventHandler<DebugEventArgs>>(ref debugmonitor, newvalue, current));
            }
            remove {
                ClientEventHandler<DebugEventArgs> current;
                ClientEventHandler<DebugEventArgs> newvalue;
                do {
                    current = debugmonitor;
                    newvalue = (ClientEventHandler<DebugEventArgs>)ClientEventHandler<DebugEventArgs>.Remove(current, value);
                } while (current != Interlocked.CompareExchange<ClientEventHandler<DebugEventArgs>>(ref debugmonitor, newvalue, current));
            }
        }

        /// <summary>
        /// Fires debug event.
        /// </summary>
        public void OnDebugMonitor(DebugEventArgs args) {
            if (debugmonitor != null) {
                debugmonitor.Invoke(this, args);
            }
        }

        /// <summary>
        /// Elastic client mode.
        /// </summary>
        public bool Elastic { get; set; }

        /// <summary>
        /// Current host.
        /// </summary>
        public string Host {
            get { return address; }
        }

        /// <summary>
        /// Current port.
        /// </summary>
        public int Port {
            get { return port; }
        }

        /// <summary>
        /// Current session identifier.
        /// </summary>
        public string SessionToken {
            get { return sessiontoken; }
        }

        /// <summary>
        /// Opens socket connection.
        /// </summary>
        private void ConnectSocket() {
            if (this.socket != null) {
                this.socket.Close();
            }
            this.socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.socket.Connect(this.address, this.port);
            this.socket.Blocking = false;
            wassocketconnected = true;
        }

        /// <summary>
        /// Connects to FENNEC server.
        /// </summary>
        /// <param name="zone">Client script name</param>
        /// <param name="data">Initial client data</param>
        /// <param name="connected">Connect handler for the client</param>
        public void Connect(string zone, XTable data, ClientEventHandler<ClientEventArgs> connected) {
            this.connectedhandler = connected;
            this.zone = zone;
            ConnectSocket();
            Init(data);
        }

        /// <summary>
        /// Connects to FENNEC server.
        /// </summary>
        /// <param name="zone">Client script name</param>
        /// <param name="connected">Connect handler for the client</param>
        public void Connect(string zone, ClientEventHandler<ClientEventArgs> connected) {
            Connect(zone, (XTable)null, connected);
        }

        /// <summary>
        /// Connects to FENNEC server.
        /// </summary>
        /// <param name="zone">Client script name</param>
        public void Connect(string zone) {
            Connect(zone, null);
        }

        /// <summary>
        /// Changes host, opens connection to it and
        /// calls back when connection is established and connected to the client script.
        /// </summary>
        /// <param name="address">Host (IP address or DNS name)</param>
        /// <param name="zone">Client script name</param>
        /// <param name="data">Initial client data</param>
        /// <param name="connected">Connect handler</param>
        public void Connect(string address, string zone, XTable data, ClientEventHandler<ClientEventArgs> connected) {
            this.address = address;
            Connect(zone, data, connected);
        }

        /// <summary>
        /// Changes host, opens connection to it and
        /// calls back when connection is established and connected to the client script.
        /// </summary>
        /// <param name="address">Host (IP address or DNS name)</param>
        /// <param name="zone">Client script name</param>
        /// <param name="connected">Connect handler</param>
        public void Connect(string address, string zone, ClientEventHandler<ClientEventArgs> connected) {
            Connect(address, zone, null, connected);
        }

        /// <summary>
        /// Changes host and port, opens connection to it and
        /// calls back when connection is established and connected to the client script.
        /// </summary>
        /// <param name="address">Host (IP address or DNS name)</param>
        /// <param name="port">Port</param>
        /// <param name="zone">Client script name</param>
        /// <param name="connected">Connect handler</param>
        public void Connect(string address, int port, string zone, ClientEventHandler<ClientEventArgs> connected) {
            this.address = address;
            this.port = port;
            Connect(zone, connected);
        }

        /// <summary>
        /// Client connect event. Fired initially, when connection is established.
        /// Can fire several times, if client has elastic sessions and connection
        /// was lost and session is restored.
        /// </summary>
        public event ClientEventHandler<ClientEventArgs> Connected {
            add {
                ClientEventHandler<ClientEventArgs> current;
                ClientEventHandler<ClientEventArgs> newvalue;
                do {
                    current = this.connected;
                    newvalue = (ClientEventHandler<ClientEventArgs>)ClientEventHandler<ClientEventArgs>.Combine(current, value);
                } while (current != Interlocked.CompareExchange<ClientEventHandler<ClientEventArgs>>(ref this.connected, newvalue, current));
            }
            remove {
                ClientEventHandler<ClientEventArgs> current;
                ClientEventHandler<ClientEventArgs> newvalue;
                do {
                    current = this.connected;
                    newvalue = (ClientEventHandler<ClientEventArgs>)ClientEventHandler<ClientEventArgs>.Remove(current, value);
                } while (current != Interlocked.CompareExchange<ClientEventHandler<ClientEventArgs>>(ref this.connected, newvalue, current));
            }
        }

        /// <summary>
        /// Disconnects client, sutting down socket.
        /// Provides reconnect ability.
        /// </summary>
        public void Disconnect() {
            Disconnect(new XTable());
        }

        /// <summary>
        /// Client disconnect event. Fired when cient should be disconnected unexpectedly.
        /// </summary>
        public event ClientEventHandler<ClientEventArgs> Disconnected {
            add {
                ClientEventHandler<ClientEventArgs> current;
                ClientEventHandler<ClientEventArgs> newvalue;
                do {
                    current = this.disconnected;
                    newvalue = (ClientEventHandler<ClientEventArgs>)ClientEventHandler<ClientEventArgs>.Combine(current, value);
                } while (current != Interlocked.CompareExchange<ClientEventHandler<ClientEventArgs>>(ref this.disconnected, newvalue, current));
            }
            remove {
                ClientEventHandler<ClientEventArgs> current;
                ClientEventHandler<ClientEventArgs> newvalue;
                do {
                    current = this.disconnected;
                    newvalue = (ClientEventHandler<ClientEventArgs>)ClientEventHandler<ClientEventArgs>.Remove(current, value);
                } while (current != Interlocked.CompareExchange<ClientEventHandler<ClientEventArgs>>(ref this.disconnected, newvalue, current));
            }
        }

        /// <summary>
        /// Fires Disconnected event.
        /// </summary>
        public void OnDisconnected(ClientEventArgs args) {
            if (this.disconnected != null) {
                this.disconnected.Invoke(this, args);
            }
        }

        /// <summary>
        /// Disconnects client, sutting down socket.
        /// Provides reconnect ability.
        /// </summary>
        /// <param name="data">Closing message</param>
        protected void Disconnect(XTable data) {
            if (!wassocketconnected)
                return;

            if (IsSocketConnected) {
                this.socket.Disconnect(true);
            }
            this.socket.Close();

            OnDisconnected(new ClientEventArgs(data));

            this.socket = null;
            wassocketconnected = false;
            isready = false;
            sessiontoken = null; // reset
            elastic = false; // reset
        }

        /// <summary>
        /// If client socket connected.
        /// </summary>
        public bool IsSocketConnected {
            get { return this.socket != null && this.socket.Connected; }
        }

        /// <summary>
        /// If client connected and it is ok to talk.
        /// </summary>
        public bool IsConnected {
            get { return isready; }
        }

        /// <summary>
        /// Packs and sends package to the server.
        /// </summary>
        protected void Send(XPack pack) {
            if (!IsSocketConnected)
                return;

            ByteBuffer buf = pack.Export();

            this.outbuffers.Enqueue(buf);
        }

        /// <summary>
        /// Sends request to server and maps it to the response.
        /// </summary>
        public void SendRequest(XValue cmd, XTable data, ClientEventHandler<ResponseEventArgs> response, ClientEventHandler<ErrorEventArgs> error, Object tag) {
            XLong uid = null;
            if (response != null || error != null) {
                ResponseInfo info;
                info.Responce = response;
                info.Error = error;
                info.Tag = tag;
                info.Timestamp = DateTime.Now;
                uid = new XLong(++lastuid);
                responses[uid] = info;
            }

            XPack p = new XPack();
            p.Command = cmd;
            if (data != null && data.Count > 0) {
                p.Data = data;
            }
            if (uid != null) {
                p.UID = uid;
            }
            this.Send(p);
        }

        /// <summary>
        /// Sends request to server and maps it to the response with the same command.
        /// </summary>
        public void SendRequest(XValue cmd, XTable data) {
            SendRequest(cmd, data, null, null, null);
        }

        /// <summary>
        /// Sends request to server and maps it to the response with the same command.
        /// </summary>
        public void SendRequest(XValue cmd, XTable data, ClientEventHandler<ResponseEventArgs> response) {
            SendRequest(cmd, data, response, null, null);
        }

        /// <summary>
        /// Sends request to server and maps it to the response with the same command.
        /// </summary>
        public void SendRequest(XValue cmd, XTable data, ClientEventHandler<ResponseEventArgs> response, ClientEventHandler<ErrorEventArgs> error) {
            SendRequest(cmd, data, response, error, null);
        }

        /// <summary>
        /// Sends request to server and maps it to the response with the same command.
        /// </summary>
        public void SendRequest(string cmd, XTable data, ClientEventHandler<ResponseEventArgs> response, ClientEventHandler<ErrorEventArgs> error, Object tag) {
            SendRequest(new XString(cmd), data, response, error, tag);
        }

        /// <summary>
        /// Sends request to server and maps it to the response with the same command.
        /// </summary>
        public void SendRequest(string cmd, XTable data) {
            SendRequest(cmd, data, null, null, null);
        }

        /// <summary>
        /// Sends request to server and maps it to the response with the same command.
        /// </summary>
        public void SendRequest(string cmd, XTable data, ClientEventHandler<ResponseEventArgs> response) {
            SendRequest(cmd, data, response, null, null);
        }

        /// <summary>
        /// Sends request to server and maps it to the response with the same command.
        /// </summary>
        public void SendRequest(string cmd, XTable data, ClientEventHandler<ResponseEventArgs> response, ClientEventHandler<ErrorEventArgs> error) {
            SendRequest(cmd, data, response, error, null);
        }

        /// <summary>
        /// Sends ping command to server
        /// </summary>
        public void SendPing(XTable data) {
            if (!IsSocketConnected)
                return;

            XPack p = new XPack();
            p.Type = XPack.TYPE_SYSTEM;
            p.Command = PING_CMD;
            p.Data = data;
            this.Send(p);
        }

        /// <summary>
        /// Default response handler.
        /// </summary>
        public ClientEventHandler<ResponseEventArgs> ResponseHandler {
            get { return responsehandler; }
            set { responsehandler = value; }
        }

        /// <summary>
        /// Default error handler.
        /// </summary>
        public ClientEventHandler<ErrorEventArgs> ErrorHandler {
            get { return errorhandler; }
            set { errorhandler = value; }
        }

        /// <summary>
        /// Dictionary of response handlers divided by script commands.
        /// </summary>
        public Dictionary<XValue, ClientEventHandler<ResponseEventArgs>> ResponseHandlers {
            get { return responsehandlers; }
        }

        /// <summary>
        /// Dictionary of response handlers divided by error codes.
        /// </summary>
        public Dictionary<XValue, ClientEventHandler<ErrorEventArgs>> ErrorHandlers {
            get { return errorhandlers; }
        }

        /// <summary>
        /// Count of bytes recieved.
        /// </summary>
        public long BytesRecieved {
            get { return bytes_recieved; }
        }

        /// <summary>
        /// Count of bytes sent.
        /// </summary>
        public long BytesSent {
            get { return bytes_sent; }
        }

        /// <summary>
        /// Initailizes client and prepares it for communication.
        /// </summary>
        /// <param name="data">Client connect data</param>
        private void Init(XTable data) {
            XPack p = new XPack();
            p.Type = XPack.TYPE_SYSTEM;
            p.Command = INIT_CMD;

            p.Data = new XTable();
            if (Elastic && sessiontoken != null && sessiontoken.Length > 0) {
                p.Data.PutString(0, sessiontoken);        // old session token
            }
            p.Data.PutString(1, this.zone);          // script name (zone)
            p.Data.PutBoolean(2, Elastic);      // Is client using elastic sessions.
            if (data != null && data.Count > 0) {
                p.Data.PutTable(3, data);            // client data
            }
            initpack = p;
        }

        /// <summary>
        /// Client state.
        /// </summary>
        private enum State {
            READ_LENGTH, READ_BODY, WRITE_INIT, WRITE
        }

        /// <summary>
        /// Processes reads and writes to the socket.
        /// </summary>
        public void Process() {
            if (!wassocketconnected)
                return;

            // elastic client reconnect.
            if (!IsSocketConnected && elastic) {
                try {
                    ConnectSocket();
                    Init(null);
                }
                catch (SocketException e) {
                    OnDebugMonitor(new DebugEventArgs(e.Message));
                    // do nothing, just wait and try again in the future
                    return;
                }
            }

            if (!IsSocketConnected) {
                Disconnect();
                return;
            }

            if (initpack != null) {
                buffer = initpack.Export();
                initpack = null;
                state = State.WRITE_INIT;
            }

            if (buffer == null) {
                if (state == State.READ_BODY || state == State.READ_LENGTH) {
                    if (outbuffers.Count > 0) {
                        state = State.WRITE;
                        this.buffer = outbuffers.Peek();
                    }
                    else {
                        state = State.READ_LENGTH;
                        this.buffer = lengthbuf;
                        if (this.buffer.HasBytes)
                            this.buffer.Clear();
                    }
                }
                else {
                    state = State.READ_LENGTH;
                    this.buffer = lengthbuf;
                    if (this.buffer.HasBytes)
                        this.buffer.Clear();
                }
            }

            if (this.buffer != null) {
                if (state == State.WRITE || state == State.WRITE_INIT) {
                    SocketError error;
                    int ret = socket.Send(this.buffer.Array, this.buffer.Position, this.buffer.BytesRemain, SocketFlags.None, out error);
                    if (error == SocketError.Success) {
                        this.buffer.Position += ret;
                        this.bytes_sent += ret;
                    }
                    else if (error != SocketError.WouldBlock && !IsSocketConnected) {
                        this.buffer = null;
                        return;
                    }

                    if (!this.buffer.HasRemaining) {
                        if (state == State.WRITE && this.outbuffers.Count > 0) {
                            this.outbuffers.Dequeue();
                        }
                        this.buffer = null;
                        return;
                    }
                }
                else {
                    if (state == State.READ_LENGTH) {
                        while (true) {
                            SocketError error;
                            int ret = socket.Receive(this.buffer.Array, this.buffer.Position, 1, SocketFlags.None, out error);
                            if (error == SocketError.Success || error == SocketError.WouldBlock) {
                                if (ret == 0) {
                                    if (error == SocketError.Success)
                                        this.socket.Close(); // closed by the server
                                    if (this.buffer.HasBytes)
                                        return;
                                    this.buffer = null;
                                    return;
                                }
                                else {
                                    this.buffer.Position += 1;
                                    bytes_recieved += 1;
                                }
                            }
                            else if (!IsSocketConnected) {
                                this.buffer = null;
                                return;
                            }

                            int pos = this.buffer.Position;
                            this.buffer.ResetPosition();
                            LengthValue length = LengthValue.GetLength(this.buffer);
                            if (length != null) {
                                this.buffer = new ByteBuffer(length.IntValue());
                                state = State.READ_BODY;
                                return;
                            }
                            else {
                                this.buffer.Position = pos;
                            }

                            if (!this.buffer.HasRemaining) {
                                throw new Exception("Invalid header");
                            }
                        }
                    }

                    // body
                    {
                        SocketError error;
                        int ret = socket.Receive(this.buffer.Array, this.buffer.Position, this.buffer.BytesRemain, SocketFlags.None, out error);
                        if (error == SocketError.Success) {
                            if (ret == 0 && this.buffer.HasRemaining)
                                this.socket.Close(); // closed by the server
                            this.buffer.Position += ret;
                            bytes_recieved += ret;
                        }
                        else if (error != SocketError.WouldBlock && !IsSocketConnected) {
                            this.buffer = null;
                            return;
                        }

                        if (!this.buffer.HasRemaining) {
                            this.buffer.ResetPosition();
                            XPack pack = new XPack();
                            pack.Load(this.buffer);
                            this.buffer = null;
                            Process(pack);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Processes recieved packages.
        /// </summary>
        private void Process(XPack pack) {
            switch (pack.Type) {
                case XPack.TYPE_SYSTEM:
                    processSystem(pack);
                    break;
                case XPack.TYPE_COMMON: // response package
                    processResponse(pack);
                    break;
            }
        }

        /// <summary>
        /// Processes recieved system packages.
        /// </summary>
        private void processSystem(XPack pack) {
            XValue command = pack.Command;
            if (command is XByte) {
                switch (((XByte)command).GetByteValue()) {
                    case XPack.SYSTEM_CMD_INIT: // connected
                        processConnected(pack);
                        break;
                    case XPack.SYSTEM_CMD_DISCONNECT:
                        processDisconnect(pack);
                        break;
                    case XPack.SYSTEM_CMD_ERROR:
                        processError(pack);
                        break;
                    case XPack.SYSTEM_CMD_PING:
                        processPing(pack);
                        break;
                }
            }
        }


        /// <summary>
        /// Processes 'connect' package.
        /// </summary>
        private void processConnected(XPack pack) {
            XTable data = null;
            if (pack.Data != null) {
                sessiontoken = pack.Data.GetString(0);
                elastic = pack.Data.GetBoolean(2);
                data = pack.Data.GetTable(3);
            }
            ClientEventArgs args = new ClientEventArgs(data != null ? data : new XTable());
            if (this.connectedhandler != null) {
                this.connectedhandler.Invoke(this, args);
                this.connectedhandler = null;
            }
            else if (this.connected != null) {
                this.connected.Invoke(this, args);
            }
            this.isready = true;
        }

        /// <summary>
        /// Processes 'disconnect' package.
        /// </summary>
        private void processDisconnect(XPack pack) {
            Disconnect(pack.Data != null ? pack.Data : new XTable());
        }

        /// <summary>
        /// Processes 'error' package.
        /// </summary>
        private void processError(XPack pack) {
            XValue uid = pack.UID;
            XValue error = pack.Data.Get(0) as XValue;
            ErrorEventArgs e = new ErrorEventArgs(error);
            if (uid != null && responses.ContainsKey(uid)) {
                ResponseInfo info = responses[uid];
                responses.Remove(uid);
                if (info.Error != null) {
                    info.Error.Invoke(this, e);
                    return;
                }
            }

            if (error != null && errorhandlers.ContainsKey(error)) {
                ClientEventHandler<ErrorEventArgs> handler = errorhandlers[error];
                if (handler != null) {
                    handler.Invoke(this, e);
                    return;
                }
            }

            if (this.errorhandler != null) {
                this.errorhandler.Invoke(this, e);
            }
        }

        /// <summary>
        /// Processes recieved ping packages.
        /// </summary>
        private void processPing(XPack pack) {
        }

        /// <summary>
        /// Processes recieved response packages.
        /// </summary>
        private void processResponse(XPack pack) {
            XValue uid = pack.UID;
            ResponseEventArgs e = new ResponseEventArgs(pack.Command, pack.Data);
            if (uid != null && responses.ContainsKey(uid)) {
                ResponseInfo info = responses[uid];
                responses.Remove(uid);
                if (info.Responce != null) {
                    e.Tag = info.Tag;
                    info.Responce.Invoke(this, e);
                    return;
                }
            }

            if (responsehandlers.ContainsKey(pack.Command)) {
                ClientEventHandler<ResponseEventArgs> handler = responsehandlers[pack.Command];
                if (handler != null) {
                    handler.Invoke(this, e);
                    return;
                }
            }

            if (responsehandler != null) {
                responsehandler.Invoke(this, e);
            }
        }

    }
}
