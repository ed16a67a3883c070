/*
 * Hands out HTTP requests and pools the connections that carry them, grouped by destination host
 * and port. CreateRequest checks the URL scheme and builds a request with its Host header.
 * SendRequest and SendRequestAsync both go through _getConnection, which picks or opens a
 * connection and then hands the request to it. One counter tracks open connections across all
 * destinations and is only changed under a lock on the connection table. When the counter reaches
 * MaxConnectionCount, closed and idle connections are pruned before a new one may be opened.
 */
using System;
using System.Collections.Generic;

namespace ZenneRex.Net.Http
{
    /// <summary>
    /// HTTP client implementation
    /// </summary>
    internal class HttpClient : IHttpClient
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HttpClient(HttpVersion version)
        {
            ProtocolVersion = version;
            // The limit counts connections to all hosts together, not per destination.
            MaxConnectionCount = 10;
            _currentConnectionCount = 0;
            _connections = new Dictionary<string, List<HttpConnection>>();
        }

        /// <summary>
        /// Protocol version
        /// </summary>
        public HttpVersion ProtocolVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Max connection count
        /// </summary>
        public int MaxConnectionCount
        {
            get;
            set;
        }

        /// <summary>
        /// Create request
        /// </summary>
        /// <param name="method">POST or GET</param>
        /// <param name="url">Resource url</param>
        /// <returns>Request object</returns>
        public IHttpRequest CreateRequest(HttpMethod method, string url)
        {
            Uri uri = new Uri(url);
            // Only http and https pass; an ftp URL, for example, throws here, and a malformed
            // string already throws in the Uri constructor above.
            string schema = uri.Scheme.ToLowerInvariant();
            if (schema != "http" && schema != "https")
            {
                throw new HttpException(ErrorType.Exception, "Invalid HTTP URL: " + url);
            }
    
            HttpRequest rt = new HttpRequest(method, uri, ProtocolVersion);
            // Authority carries the port only when it differs from the scheme default, so the
            // header reads host or host:port.
            rt.SetHeader("Host", rt.RequestUri.Authority);
            return rt;
        }
 
        /// <summary>
        /// Send request synchronously, the thread calling this method will be block until
        /// send request completed or timeout
        /// </summary>
        /// <param name="request">Request object</param>
        /// <returns>Response object</returns>
        public IHttpResponse SendRequest(IHttpRequest request) {
		    HttpConnection connection = _getConnection(request);
		    return connection.SendRequest(request);
	    }
    
        /// <summary>
        /// Send request asynchronously, the thread calling this method won't be block
        /// </summary>
        /// <param name="request"></param>
        public void SendRequestAsync(IHttpRequest request, SendRequestCallback callback) {
		    HttpConnection connection = _getConnection(request);
		    connection.SendRequestAsync(request, callback);
	    }
        
        /// <summary>
        /// private method
        /// </summary>
        private HttpConnection _getConnection(IHttpRequest request) {
            Uri uri = request.RequestUri;
            // Host and port are joined without a separator to form the pool key, e.g. example.com
            // on port 80 gives example.com80.
            string destKey = uri.Host + uri.Port.ToString();
           lock(_connections) 
           {
                if (_currentConnectionCount == MaxConnectionCount) {
                    // exceed connections max limit, clear closed and free connections
                    _clearConnection ();
                }

                List<HttpConnection> connectionList = null;
                _connections.TryGetValue(destKey, out connectionList);
                if (connectionList == null) {
                    connectionList = new List<HttpConnection>();
                    _connections[destKey] = connectionList;
                }
                HttpConnection chosenConn = null;
                foreach (HttpConnection conn in connectionList) {
                    // The first pooled connection on which Acquire succeeds is reused as it is,
                    // already acquired.
                    if (conn.Acquire()) {
                        chosenConn = conn;
                        break;
                    }
                }
                if (chosenConn == null) {
                    // Still being at the limit after pruning means nothing could be freed, so the
                    // caller gets a Busying error rather than a new connection.
                    if (_currentConnectionCount == MaxConnectionCount) {
                        throw new HttpException(ErrorType.Busying, 
                            "Connections has reached max limit " + MaxConnectionCount.ToString());
                    }
                    chosenConn = new HttpConnection(uri.Host, uri.Port);
                    connectionList.Add(chosenConn);
                    _currentConnectionCount++;
                    // A new connection is acquired like a reused one before it is returned.
                    chosenConn.Acquire();
                }
                return chosenConn;
            }
            
        }
        
        /// <summary>
        /// Called only inside the lock taken in _getConnection, which guards both the table and the
        /// counter.
        /// </summary>
        private void _clearConnection() {
            foreach (List<HttpConnection> connList in _connections.Values) {
                // Walking backwards keeps RemoveAt from shifting entries not yet visited.
                for (int i = connList.Count - 1; i > -1; i--) {
                    // A connection is dropped if it is closed or if Acquire succeeds on it; e.g.
                    // with 10 open, 3 closed and 2 acquirable, five are disposed and the count
                    // falls to 5.
                    if (connList[i].Closed || connList[i].Acquire()) {
                        connList[i].Dispose();
                        connList.RemoveAt(i);
                        _currentConnectionCount--;
                    }
                }
            }
        }
        
        private int _currentConnectionCount;
        private Dictionary<string, List<HttpConnection>> _connections;
    }
}
