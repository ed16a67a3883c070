namespace ZenneRex.Net.Http
{
    /// <summary>
    /// HTTP client interface
    /// </summary>
    public interface IHttpClient
    {
        /// <summary>
        /// Protocol version
        /// </summary>
        HttpVersion ProtocolVersion { get; }

        /// <summary>
        /// Max connection count
        /// </summary>
        int MaxConnectionCount { get; set; }

        /// <summary>
        /// Create HTTP request
        /// </summary>
        /// <param name="method">method: POST or GET</param>
        /// <param name="url">resource url</param>
        /// <returns></returns>
        IHttpRequest CreateRequest(HttpMethod method, string url);

        /// <summary>
        /// Send request synchronously, the thread calling this method will be block until
        /// send request completed or timeout
        /// </summary>
        /// <param name="request">Request object</param>
        /// <returns>Response object</returns>
        IHttpResponse SendRequest(IHttpRequest request);

        /// <summary>
        /// Send request asynchronously, the thread calling this method won't be block
        /// </summary>
        /// <param name="request"></param>
        void SendRequestAsync(IHttpRequest request, SendRequestCallback callback);
    }
    
    /// <summary>
    /// callback for asynchronous request operation
    /// </summary>
    /// <param name="response"></param>
    public delegate void SendRequestCallback(IHttpResponse response);
}
