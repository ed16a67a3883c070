/*
 * Holds a parsed server reply: a code, an error and typed data. It also routes the reply to a
 * success or error callback, treating code 200 as success.
 */
using System;
using ZenneRex.GameServerSDK;
using ZenneRex.EasyJson;

namespace ZenneRex.GameServerSDK.Internal
{
    internal class ResponseContainer<T>
    {
        private const int HTTP_STATUS_CODE_OK = 200;

        public ResponseContainer()
        {
        }

        public int code { get; set; }
        public GameServerError error { get; set; }
        public T data { get; set; }
        
        public bool IsSuccessful
        {
            get { return code == HTTP_STATUS_CODE_OK; }
        }

        /// <summary>
        /// A code of 200 passes data to onResponse, and any other code passes error to onError. A
        /// null callback is skipped, so ProcessClientError can pass null for onResponse.
        /// </summary>
        public void Callback(Action<T> onResponse, Action<GameServerError> onError)
        {
            if (code == HTTP_STATUS_CODE_OK)
            {
                if (onResponse != null)
                {
                    onResponse(data);
                }
            }
            else
            {
                if (onError != null)
                {
                    onError(error);
                }
            }
        }
    }
}
