/*
 * Callback shape for client events: the raising client plus its EventArgs-derived payload.
 */
using System;

namespace Fennec.Client {
    public delegate void ClientEventHandler<T>(Client client, T args) where T: EventArgs;
    
}
