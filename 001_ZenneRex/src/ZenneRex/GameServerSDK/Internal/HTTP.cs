/*
 * Runs HTTP POST requests for the game server SDK and hands each result back to caller callbacks
 * from Unity's Update. Request completions can arrive on another thread, so they only store the
 * response, and Update delivers it. Immediate posts are sent at once, and their finished jobs pass
 * through a locked callback queue. Queued posts are sent one at a time in call order: the next one
 * is sent only after Update has delivered the previous response. Config must be assigned before
 * any post, because building a request reads it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using ZenneRex.GameServerSDK;
using ZenneRex.Net.Http;

namespace ZenneRex.GameServerSDK.Internal
{
    // This class is for preventing low performance caused by context switches betweens threads
    // When things go below, we need the return result from webserver immediately,
    // so we use queue and deal with the event on the mainthread context
    internal class HTTP : SingletonMonoBehaviour<HTTP>
    {
        /// <summary>
        /// One request's lifetime: the request built up front, the response filled in when it
        /// completes, and the two caller callbacks that Update picks between.
        /// </summary>
        private class HttpJob
        {
            public IHttpRequest Request { get; set; }
            public IHttpResponse Response { get; set; }
            public Action<int, string> ResponseCallback { get; set; }
            public Action<string> ErrorCallback { get; set; }
        }


        /// <summary>
        /// Read by CreateHttpJob and CallbackOnMainThread without a null check, so it must be
        /// assigned through Config before the first post.
        /// </summary>
        private GameServerConfig _config;
        private IHttpClient _httpClient;

        /// <summary>
        /// The single queued-mode job in flight; null means the next PostQueued call can send
        /// straight away.
        /// </summary>
        private HttpJob _currentJob;
        private Queue<HttpJob> _queuedRequests = new Queue<HttpJob>();
        /// <summary>
        /// Filled from the HTTP client's completion callback, which may run on another thread, and
        /// drained in Update, so every access here takes a lock on this queue.
        /// </summary>
        private Queue<HttpJob> _queuedCallbacks = new Queue<HttpJob>();

        public GameServerConfig Config
        {
            set { _config = value; }
        }

        /// <summary>
        /// Creates the client that CreateHttpJob and SendRequest use.
        /// </summary>
        protected override void Initialize()
        {
            _httpClient = HttpClientFactory.CreateClient();
        }

        public void PostImmediately(string url, string body, string authHeader, string authValue,
            Action<int, string> responseCallback, Action<string> errorCallback)
        {
            LogCurrentThread();
            HttpJob job = CreateHttpJob(url, body, authHeader, authValue, responseCallback, errorCallback);
            // The completion hook only moves the job to the callback queue; SendRequest has
            // already set job.Response, so Update can deliver it.
            SendRequest(job, (response) => EnqueueJobForCallback(job));
        }

        private void EnqueueJobForCallback(HttpJob job)
        {
            lock (_queuedCallbacks)
            {
                _queuedCallbacks.Enqueue(job);
            }
        }

        public void PostQueued(string url, string body, string authHeader, string authValue, Action<int, string> responseCallback, Action<string> errorCallback)
        {
            LogCurrentThread();
            HttpJob job = CreateHttpJob(url, body, authHeader, authValue, responseCallback, errorCallback);
            // Queued mode keeps one request in flight, so a later call waits in _queuedRequests
            // until ProcessQueuedRequests sees a response on _currentJob.
            if (_currentJob == null)
            {
                SendRequest(job);
                _currentJob = job;
            }
            else
            {
                _queuedRequests.Enqueue(job);
            }
        }

        private void Update()
        {
            // Both passes run every frame, so every user callback runs on the thread that runs
            // Update.
            ProcessQueuedRequests();
            ProcessImmediateRequests();
        }

        private void ProcessQueuedRequests()
        {
            HttpJob job = _currentJob;
            // A non-null Response means the request has completed; until then the job stays
            // current and nothing else is sent.
            if (job != null && job.Response != null)
            {
                CallbackOnMainThread(job);

                _currentJob = null;
                if (_queuedRequests.Count > 0)
                {
                    // The next job is sent only after the previous callback has returned, which
                    // keeps queued calls in the order they were made.
                    _currentJob = job = _queuedRequests.Dequeue();
                    SendRequest(job);
                }
            }
        }

        private void ProcessImmediateRequests()
        {
            Queue<HttpJob> queuedCallbacks = _queuedCallbacks;
            // Checking Count before taking the lock skips locking on frames with nothing to
            // deliver. The drain then runs callbacks while it holds the lock, so completions that
            // arrive meanwhile wait to enqueue.
            if (queuedCallbacks.Count > 0)
            {
                lock (queuedCallbacks)
                {
                    while (queuedCallbacks.Count > 0)
                    {
                        HttpJob job = queuedCallbacks.Dequeue();
                        CallbackOnMainThread(job);
                    }
                }
            }
        }

        private void CallbackOnMainThread(HttpJob job)
        {
            ThrowIfNotOnMainThread();

            IHttpResponse response = job.Response;
            // A transport failure goes to ErrorCallback with only the exception message. Otherwise
            // ResponseCallback gets the status code and the body.
            if (response.Exception != null)
            {
                if (_config.EnableDebugLog)
                {
                    LogHttpException(job);
                }
                job.ErrorCallback(response.Exception.Message);
            }
            else
            {
                int statusCode = response.StatusCode;
                // A missing or empty payload yields an empty string rather than null.
                string responseBody = string.Empty;
                byte[] payload = response.Payload;
                if (payload != null && payload.Length > 0)
                {
                    responseBody = System.Text.Encoding.UTF8.GetString(payload);
                }

                if (_config.EnableDebugLog)
                {
                    Debug.Log(string.Format("[GameServerAPI] HTTP status:{0}, responseBody:{1}\n", statusCode, responseBody));
                }

                job.ResponseCallback(statusCode, responseBody);
            }
        }

        private static void ThrowIfNotOnMainThread()
        {
            LogCurrentThread();
            // Treats any background thread as off the main thread and throws before any user
            // callback runs.
            if (Thread.CurrentThread.IsBackground)
            {
                throw new ApplicationException("Can not perform callback on background thread.");
            }
        }

        private HttpJob CreateHttpJob(string url, string body, string authHeader, string authValue,
            Action<int, string> responseCallback, Action<string> errorCallback)
        {
            if (_config.EnableDebugLog)
            {
                Debug.Log(string.Format("[GameServerAPI] POST url:{0}, body:{1}", url, body));
            }

            var request = _httpClient.CreateRequest(HttpMethod.POST, url);

            request.SetHeader("Content-Type", "application/json");
            if (_config.Http.ReportErrorAsSuccess)
            {
                request.SetHeader("X-ReportErrorAsSuccess", "true");
            }
            // A null header name means no auth header is sent. Login passes null, and game
            // commands pass X-SessionId.
            if (authHeader != null)
            {
                request.SetHeader(authHeader, authValue);
            }
            request.SetPayload(System.Text.Encoding.UTF8.GetBytes(body));

            return new HttpJob()
            {
                Request = request,
                ResponseCallback = responseCallback,
                ErrorCallback = errorCallback,
            };
        }

        private void SendRequest(HttpJob httpJob, Action<IHttpResponse> onResponse = null)
        {
            _httpClient.SendRequestAsync(httpJob.Request, (response) =>
            {
                LogCurrentThread(); // this can be another thread

                // The response is stored before onResponse runs, so any job put on the callback
                // queue already has its Response. In queued mode onResponse is null, and Update
                // polls this field instead.
                httpJob.Response = response;
                if (onResponse != null)
                {
                    onResponse(response);
                }
            });
        }

        private static void LogHttpException(HttpJob job)
        {
            IHttpRequest request = job.Request;
            HttpException httpException = job.Response.Exception;
            var errorInfo = new System.Text.StringBuilder();
            // The log entry holds the exception type and message, then the method and URL path,
            // then the request body decoded as UTF-8.
            errorInfo.AppendFormat("[GameServerAPI] [{0}] {1}", httpException.Type, httpException.Message);
            errorInfo.AppendLine();
            errorInfo.AppendFormat("{0} {1}", request.Method.ToString(), request.RequestUri.AbsolutePath);
            errorInfo.AppendLine();
            errorInfo.AppendFormat("Request body: {0}", System.Text.Encoding.UTF8.GetString(request.Payload));
            Debug.LogError(errorInfo.ToString());
        }

        public static void LogCurrentThread()
        {
        }
    }
}
