using System;

namespace ZenneRex.Net.Http
{
    /// <summary>
    /// HTTP exception type
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// Wraps any unexpected exception; the original is kept as the inner exception.
        /// </summary>
        Exception,
        /// <summary>
        /// The message holds the SendTimeout value that ran out.
        /// </summary>
        Timeout,
        /// <summary>
        /// in same connection, last request has not be completed yet, you must create a new connection
        /// </summary>
        Busying,
        /// <summary>
        /// Raised from the certificate callback when validation fails and the request does not
        /// ignore errors.
        /// </summary>
        RemoteCertificateError,
        /// <summary>
        /// 收到不符合HTTP协议格式的数据
        /// </summary>
        BadResponseFormat,
        /// <summary>
        /// 请求过程中出现了TcpException
        /// </summary>
        NetworkError,

    }

    /// <summary>
    /// HTTP exception
    /// </summary>
    public class HttpException : System.ApplicationException
    {
        /// <summary>
        /// The exception type
        /// </summary>
        public ErrorType Type
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public HttpException(ErrorType type, string message) : base(message)
        {
            // HttpConnection reads Type to decide whether to reconnect and retry.
            Type = type;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type">Type of exception</param>
        /// <param name="message">Detail message</param>
        /// <param name="e">Root exception</param>
        public HttpException(ErrorType type, string message, System.Exception e) : base(message, e)
        {
            Type = type;
        }
    }
}
