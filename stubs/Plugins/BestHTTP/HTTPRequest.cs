// Stand-in for BestHTTP's HTTPRequest, HTTPResponse, HTTPMethods and OnRequestFinishedDelegate: a POST of form fields and files sent with HttpClient; the callback runs in a later frame's Update.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace BestHTTP
{
    /// <summary>
    /// Builds a POST from the added form fields and files for HTTPManager to send, then hands the
    /// finished request and its response to Callback.
    /// </summary>
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods
    {
        /// <summary>
        /// This is the only method in this stub. BestHTTP's HTTPMethods also has Get, Put, Delete
        /// and others.
        /// </summary>
        Post
    }

    /// <summary>
    /// Sends the fields as a url-encoded form, or as multipart/form-data when binary data was
    /// added. Credentials are sent as Basic authorization from the first request on. A request that
    /// fails before an answer comes gets a null response.
    /// </summary>
    public class HTTPRequest
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        private readonly List<BinaryField> m_BinaryFields = new List<BinaryField>();

        private class BinaryField
        {
            public string name;
            public byte[] data;
            public string fileName;
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public Authentication.Credentials Credentials { get; set; }
        public HTTPResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void AddBinaryData(string fieldName, byte[] content, string fileName)
        {
            BinaryField field = new BinaryField();
            field.name = fieldName;
            field.data = content;
            field.fileName = fileName;
            m_BinaryFields.Add(field);
        }

        public HTTPRequest Send()
        {
            HTTPManager.SendRequest(this);
            return this;
        }

        internal HttpRequestMessage CreateMessage()
        {
            // This always sends POST, whatever MethodType holds. BestHTTP sends the method the
            // request was made with.
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, Uri);
            if (Credentials != null)
            {
                string token = Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.UserName + ":" + Credentials.Password));
                message.Headers.Authorization = new AuthenticationHeaderValue("Basic", token);
            }
            if (HTTPManager.IsCachingDisabled)
            {
                message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            }
            if (m_BinaryFields.Count == 0)
            {
                message.Content = new FormUrlEncodedContent(m_Fields);
                return message;
            }
            MultipartFormDataContent content = new MultipartFormDataContent();
            for (int i = 0; i < m_Fields.Count; i++)
            {
                content.Add(new StringContent(m_Fields[i].Value), m_Fields[i].Key);
            }
            for (int i = 0; i < m_BinaryFields.Count; i++)
            {
                ByteArrayContent data = new ByteArrayContent(m_BinaryFields[i].data);
                data.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                content.Add(data, m_BinaryFields[i].name, m_BinaryFields[i].fileName);
            }
            message.Content = content;
            return message;
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }

        /// <summary>
        /// A 2xx status or 304.
        /// </summary>
        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }
    }
}

namespace BestHTTP.Authentication
{
    public class Credentials
    {
        public Credentials(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; private set; }
        public string Password { get; private set; }
    }
}
