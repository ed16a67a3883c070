// Stand-in for BestHTTP's HTTPManager and its logger: sends the requests with one HttpClient and runs their callbacks on the main thread from an updater object.
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        private static readonly HttpClient s_Client = new HttpClient();
        private static readonly Queue<HTTPRequest> s_Finished = new Queue<HTTPRequest>();
        private static readonly Logger.ILogger s_Logger = new Logger.DefaultLogger();
        private static HTTPUpdateDelegator s_Updater;

        /// <summary>
        /// When set, requests ask every cache on the way not to answer from a stored copy.
        /// </summary>
        public static bool IsCachingDisabled { get; set; }

        public static Logger.ILogger Logger
        {
            get { return s_Logger; }
        }

        internal static void SendRequest(HTTPRequest request)
        {
            if (s_Updater == null)
            {
                GameObject go = new GameObject("HTTP Update Delegator");
                Object.DontDestroyOnLoad(go);
                s_Updater = go.AddComponent<HTTPUpdateDelegator>();
            }
            HttpRequestMessage message = request.CreateMessage();
            s_Logger.Verbose("HTTPManager", message.Method + " " + request.Uri);
            s_Client.SendAsync(message).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    request.Exception = task.Exception.GetBaseException();
                    s_Logger.Error("HTTPManager", request.Uri + ": " + request.Exception.Message);
                }
                else
                {
                    HttpResponseMessage response = task.Result;
                    byte[] data = response.Content.ReadAsByteArrayAsync().Result;
                    request.Response = new HTTPResponse((int)response.StatusCode, response.ReasonPhrase, data);
                    s_Logger.Verbose("HTTPManager", request.Uri + ": " + request.Response.StatusCode);
                }
                lock (s_Finished)
                {
                    s_Finished.Enqueue(request);
                }
            });
        }

        /// <summary>
        /// Runs the callbacks of the requests that finished.
        /// </summary>
        internal static void OnUpdate()
        {
            HTTPRequest[] finished;
            lock (s_Finished)
            {
                finished = s_Finished.ToArray();
                s_Finished.Clear();
            }
            for (int i = 0; i < finished.Length; i++)
            {
                if (finished[i].Callback != null)
                {
                    finished[i].Callback(finished[i], finished[i].Response);
                }
            }
        }
    }

    /// <summary>
    /// The object whose Update runs the finished requests' callbacks.
    /// </summary>
    public class HTTPUpdateDelegator : MonoBehaviour
    {
        private void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}

namespace BestHTTP.Logger
{
    public enum Loglevels
    {
        All,
        Information,
        Warning,
        Error,
        Exception,
        None
    }

    public interface ILogger
    {
        Loglevels Level { get; set; }
        void Verbose(string division, string message);
        void Error(string division, string message);
    }

    /// <summary>
    /// Writes the messages at or above Level to the Unity log.
    /// </summary>
    public class DefaultLogger : ILogger
    {
        public DefaultLogger()
        {
            Level = Loglevels.Error;
        }

        public Loglevels Level { get; set; }

        public void Verbose(string division, string message)
        {
            if (Level <= Loglevels.All)
            {
                Debug.Log("[" + division + "] " + message);
            }
        }

        public void Error(string division, string message)
        {
            if (Level <= Loglevels.Error)
            {
                Debug.LogError("[" + division + "] " + message);
            }
        }
    }
}
