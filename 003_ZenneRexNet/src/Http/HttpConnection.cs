/*
 * Runs one HTTP request at a time over a single reusable TCP connection. A caller first wins the
 * connection with Acquire, which moves it from Free to Prepare, and then calls SendRequest or
 * SendRequestAsync. The send claims the connection as Busy, hands the connect, write and parse
 * steps to a thread-pool item, and waits up to the request's SendTimeout on an auto-reset event. A
 * clean response returns the connection to Free for reuse, while any response that carries an
 * exception disposes it and leaves it Closed for good. The state field is guarded by locking this
 * object, which is how the worker thread notices a disposal made while it was still running.
 */
using System;
using ZenneRex.Net.Tcp;
using System.Threading;
using System.IO;

namespace ZenneRex.Net.Http
{
    /// <summary>
    /// HTTP connection state
    /// </summary>
    internal enum HttpConnectionState
    {
        Free,
        /// <summary>
        /// Only a successful Acquire sets this, and SendRequest accepts a request only in this
        /// state.
        /// </summary>
        Prepare,
        Busy,
        /// <summary>
        /// Set only by an explicit Dispose; _unlessClosed checks it so the worker stops touching
        /// members that disposal has nulled.
        /// </summary>
        Closed
    }

    /// <summary>
    /// HTTP connection based on TCP connection, a HTTPClient object can
    /// have multipule HTTP connections, each connection support only one request at any time
    /// </summary>
    internal class HttpConnection : IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="destHost">Destination host name or address</param>
        /// <param name="destPort">Destination port</param>
        public HttpConnection(string destHost, int destPort)
        {
            // The object is only created here; the actual connect happens in the worker on each
            // send, and a socket that is still connected is reused.
            _tcpClient = new TcpClient(destHost, destPort);

            _state = HttpConnectionState.Free;
            _request = null;
            _response = null;
            // Starts unsignaled; the worker sets it once per request and WaitOne resets it
            // automatically, so one event serves each request in turn.
            _finishEvt = new AutoResetEvent(false);
            _disposed = false;
        }
        
        /// <summary>
        /// Destruct
        /// </summary>
        ~HttpConnection(){
            _dispose(false);
        }
        
        /// <summary>
        /// Connection state
        /// </summary>
        public bool Closed
        {
            get
            {
                // Read under the lock because both the worker thread and Dispose change the state.
                lock(this)
                {
                    return _state == HttpConnectionState.Closed;
                }
            }
        }

        /// <summary>
        /// Acquire connection, client should check if acquire success, if success, then send request
        /// </summary>
        /// <returns>acquire state</returns>
        public bool Acquire()
        {
            // The check and the move to Prepare happen under one lock, so when several threads
            // race for the connection exactly one of them gets true.
            lock (this)
            {
                if (_state == HttpConnectionState.Free)
                {
                    _state = HttpConnectionState.Prepare;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Send request synchronously, the thread calling this method will be block until
        /// send request completed or timeout
        /// </summary>
        /// <param name="request">Request object</param>
        /// <returns>Response object</returns>
        public IHttpResponse SendRequest(IHttpRequest request)
        {
           lock(this)
            {
                // Without a prior Acquire, or after Dispose, the request is refused with a Busying
                // error response rather than a thrown exception.
                if (_state != HttpConnectionState.Prepare)
                {
                    return HttpResponse.FromException(request, 
                        new HttpException(ErrorType.Busying, "Current connection is unavaliable, please retry later"));
                }
                _state = HttpConnectionState.Busy;
            }
            
            _request = request;
            _response = null;
				
            IHttpResponse rt = null;
            try {
                // The worker fills _response and signals _finishEvt, while this thread only waits,
                // so connect, send and receive together are bounded by SendTimeout.
                System.Threading.ThreadPool.QueueUserWorkItem(_sendThread);
		        bool signaled = _finishEvt.WaitOne(_request.SendTimeout);
                if (signaled)
                {
                    rt = _response;
                }
                else
                {
                    // On timeout the worker may still be running; this error response leads to
                    // Dispose below, which marks the connection Closed so the worker's final
                    // signal is skipped.
                    rt = HttpResponse.FromException(request, new HttpException(ErrorType.Timeout,
                        _request.SendTimeout.ToString()));
                }
            } catch(Exception e) {
                // A failure to queue the work item leaves the connection unusable, so it is closed
                // before the error is reported.
                Dispose();
                return HttpResponse.FromException(request, new HttpException(ErrorType.Exception, e.Message, e));
            }
            
            // Any error response, including timeouts and network or format failures, retires the
            // connection; only clean responses return it to Free.
            if (rt.Exception != null)
            {
                Dispose();
                return rt;
            }
    
            // Clearing the per-request fields before releasing the state keeps the next sender
            // from seeing this request's data.
            _request = null;
            _response = null;
            lock (this) {
                _state = HttpConnectionState.Free;
            }
            return rt;
        }
        
        /// <summary>
        /// Send request asynchronously, the thread calling this method won't be block
        /// </summary>
        /// <param name="request"></param>
        public void SendRequestAsync(IHttpRequest request, SendRequestCallback callback) {
            // Only checks for Prepare and leaves the state alone; the queued _sendAsyncThread
            // calls SendRequest, which repeats the check and moves to Busy on the pool thread.
            lock(this)
            {
                if (_state != HttpConnectionState.Prepare)
                {
                    // With a null callback the refusal is not reported at all.
                    if (callback != null)
                    {
                        callback (HttpResponse.FromException(request,
                            new HttpException(ErrorType.Busying, "Current connection is unavaliable, please retry later")));
                    }
                    return;
                }
            }
            _request = request;
            _response = null;

            try
            {
                // The callback travels as the work-item state so _sendAsyncThread can recover it.
                System.Threading.ThreadPool.QueueUserWorkItem(_sendAsyncThread, callback);
            }
            catch (Exception e)
            {
                Dispose();
                if (callback != null) {
                    callback(HttpResponse.FromException(request, new HttpException(ErrorType.Exception, e.Message, e)));
                }
            }
        }
        
        /// <summary>
        /// Release resource
        /// </summary>
        public void Dispose()
        {
            _dispose(true);
            // After a full dispose the finalizer is not needed, so _dispose is not run a second
            // time from it.
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// private methods
        /// </summary>

        /// <summary>
        /// This method should run in other thread
        /// </summary>
        /// <param name="param"></param>
        private void _sendThread(object param) {
            // Allows up to three attempts, and only a BadResponseFormat HttpException or an
            // IOException sets retry. Each retry first disposes the TCP client so the next Connect
            // opens a fresh socket. Example: two IOExceptions followed by a success move
            // retryCount through 3, 2 and 1, and the third attempt's response is kept.
            bool retry = false;
            int retryCount = 3;
            do {
                retry = false;
                try {
                    // Connect returns at once while the socket is still connected, so a reused
                    // connection keeps its socket and stream between requests.
                    _tcpClient.Connect();
                    Stream stream = _getTcpStream();
			        HttpParser.WriteStream(_request, stream);
			        _response = HttpParser.ReadStream(stream, _request);
		        } catch (ZenneRex.Net.Tcp.TcpException e) {
                    _response = HttpResponse.FromException(_request, new HttpException(ErrorType.NetworkError, e.Message, e));
		        } catch (HttpException e) {
                    _response = HttpResponse.FromException(_request, e);
                    // Other HttpException types end the loop with their error kept as the
                    // response.
                    if (e.Type == ErrorType.BadResponseFormat)
                    {
                        // _unlessClosed returns false once the connection has been disposed, which
                        // both avoids touching the nulled client and stops the retries.
                        retry = _unlessClosed(() => _tcpClient.Dispose());
                    }
                } catch (System.IO.IOException e) {
                    _response = HttpResponse.FromException(_request, new HttpException(ErrorType.NetworkError, e.Message, e));
                    retry = _unlessClosed(() => _tcpClient.Dispose());
                } catch (Exception e) {
                    _response = HttpResponse.FromException(_request, new HttpException(ErrorType.Exception, e.Message, e));
                }
                if (!retry) {
                    break;
                }
            } while (--retryCount > 0);
            // Skipped after a disposal, because _finishEvt is then closed and null and the waiting
            // thread has already given up.
            _unlessClosed(() => _finishEvt.Set());
        }

        /// <summary>
        /// Runs the send thread's action on the members unless the connection was disposed
        /// meanwhile (a timed-out request disposes it while the thread still runs)
        /// </summary>
        /// <returns>Whether the action ran</returns>
        private bool _unlessClosed(Action action) {
            // Because the action runs while the lock is held, Dispose cannot null the members
            // partway through it.
            lock (this) {
                if (_state == HttpConnectionState.Closed) {
                    return false;
                }
                action();
                return true;
            }
        }
        
        private void _sendAsyncThread(object param) {
            // Reuses the synchronous path on this pool thread, so the callback receives the same
            // response, timeout and error handling.
            IHttpResponse response = SendRequest(_request);
            SendRequestCallback callback = param as SendRequestCallback;
            if (callback != null) {
                callback(response);
            }
        }
        
        private Stream _getTcpStream() {
            Stream stream = null;

            // IsHttps comes from the URI scheme; the TCP client keeps the SslStream it creates, so
            // the TLS handshake runs once per socket.
            if (_request.IsHttps)
            {
                stream = _tcpClient.GetSecurityStream
                (
                    delegate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, 
					System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) 
					{
						// Any policy error rejects the certificate by throwing a
						// RemoteCertificateError HttpException, unless the request opted to ignore
						// certificate errors, in which case every certificate is accepted.
						if (errors != System.Net.Security.SslPolicyErrors.None && !_request.IgnoreCertificateError)
						{
							throw new ZenneRex.Net.Http.HttpException(ErrorType.RemoteCertificateError, errors.ToString());
						}
						return true;
					}
                );
            }
            else
            {
                stream = _tcpClient.GetStream();
            }

            return stream;
        }
        
        private void _dispose(bool disposing) {
            // The _disposed flag makes repeated Dispose calls, or the finalizer after an explicit
            // Dispose, release nothing twice.
            if (!_disposed) {
                // The finalizer path skips the state change; only an explicit Dispose marks the
                // connection Closed.
                if (disposing) {
                    _request = null;
                    _response = null;
                    lock(this)
                    {
                        _state = HttpConnectionState.Closed;
                    }
                }
                _tcpClient.Dispose();
                _tcpClient = null;
                
                _finishEvt.Close();
                _finishEvt = null;
            }
            _disposed = true;
        }
        
        
        private TcpClient _tcpClient;
        
        private HttpConnectionState _state;
        /// <summary>
        /// _request and _response are the hand-off slots between the sending thread and the pool
        /// worker for the one request in flight.
        /// </summary>
        private IHttpRequest _request;
        private IHttpResponse _response;
        
        private AutoResetEvent _finishEvt;
        
        private bool _disposed;   
    }
}
