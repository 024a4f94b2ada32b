/*
 * Event argument types handed to client handlers. ErrorEventArgs holds an error code value, and
 * ClientEventArgs holds a data table. ResponseEventArgs adds the response command and a settable
 * tag, and DebugEventArgs holds a message string.
 */
using System;
using Fennec.Client.XDO;

namespace Fennec.Client {
    public class ErrorEventArgs : EventArgs {
        private XValue code;

        public ErrorEventArgs(XValue code) {
            this.code = code;
        }

        public XValue Code {
            get { return code; }
        }

    }

    public class ClientEventArgs : EventArgs {
        private XTable data;

        public ClientEventArgs(XTable data) {
            this.data = data;
        }

        public XTable Data {
            get { return data; }
        }
    }

    public class ResponseEventArgs : ClientEventArgs {
        private XValue command;

        public ResponseEventArgs(XValue command, XTable data) : base(data) {
            this.command = command;
        }

        public XValue Command {
            get { return command; }
        }

        /// <summary>
        /// Stays null unless set; the client copies the tag passed with a request onto this before
        /// invoking that request's response handler.
        /// </summary>
        public Object Tag { get; set; }
    }

    public class DebugEventArgs : EventArgs {
        private string msg;

        public DebugEventArgs(string msg) {
            this.msg = msg;
        }

        public String Message {
            get { return this.msg; }
        }
    }
}
