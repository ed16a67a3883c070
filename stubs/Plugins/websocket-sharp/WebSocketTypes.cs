// Stand-in for websocket-sharp's WebSocketState and event argument types, as its client
// WebSocket (WebSocket.cs) uses them.
using System;

namespace WebSocketSharp
{
    public enum WebSocketState : ushort
    {
        New,
        Connecting,
        Open,
        Closing,
        Closed,
    }

    /// <summary>
    /// This stub carries only the text Data. websocket-sharp's class also exposes RawData, IsText,
    /// IsBinary and IsPing.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        internal MessageEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }

    public class CloseEventArgs : EventArgs
    {
        internal CloseEventArgs(ushort code, string reason)
        {
            Code = code;
            Reason = reason;
        }

        public ushort Code { get; private set; }

        public string Reason { get; private set; }
    }

    public class ErrorEventArgs : EventArgs
    {
        internal ErrorEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }

        public string Message { get; private set; }

        public Exception Exception { get; private set; }
    }
}
