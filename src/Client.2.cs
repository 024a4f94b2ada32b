using Fennec.Client.XDO;
using System;
using System.Net.Sockets;

namespace Fennec.Client {
    public delegate void ClientEventHandler<T>(Client client, T args) where T: EventArgs;
    
}
