using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenneRex.GameServerSDK.Internal
{
    /// <summary>
    /// The main-thread queue of the WebSocket client: the socket thread adds callbacks, and Update
    /// runs them in the order they came.
    /// </summary>
    internal class WebSocketCallback : SingletonMonoBehaviour<WebSocketCallback>
    {
        private readonly Queue<Action> _callbacks = new Queue<Action>();

        public GameServerConfig Config { get; set; }

        public void AddCallback(Action callback)
        {
            lock (_callbacks)
            {
                _callbacks.Enqueue(callback);
            }
        }

        private void Update()
        {
            // A callback may add callbacks; those run on the next frame.
            int count;
            lock (_callbacks)
            {
                count = _callbacks.Count;
            }
            if (count > 0 && Config != null && Config.EnableDebugLog)
            {
                Debug.Log(string.Format("[GameServerAPI] {0} WebSocket callback(s) on the main thread", count));
            }
            for (int i = 0; i < count; ++i)
            {
                Action callback;
                lock (_callbacks)
                {
                    callback = _callbacks.Dequeue();
                }
                callback();
            }
        }
    }
}
