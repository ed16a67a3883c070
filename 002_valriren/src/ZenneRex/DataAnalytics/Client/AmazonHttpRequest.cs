using System;
using ZenneRex.Net.Http;

namespace ZenneRex.DataAnalytics.Client
{
    /// <summary>
    /// Wraps one HTTP request so it can be signed and then sent through a single shared client.
    /// </summary>
    internal abstract class AmazonHttpRequest
    {
        protected IHttpRequest _httpRequest;

        /// <summary>
        /// One client is created for all subclasses, configured for HTTP/1.1 (the only version the client speaks).
        /// </summary>
        static AmazonHttpRequest()
        {
            __HttpClient = HttpClientFactory.CreateClient(HttpVersion.V1_1);
        }

        protected static IHttpClient __HttpClient { get; private set; }

        /// <summary>
        /// Every request is a POST (the only method the Kinesis and Firehose APIs take) with a
        /// 30-second send timeout, and certificate errors are not ignored.
        /// </summary>
        public AmazonHttpRequest(string url)
        {
            _httpRequest = __HttpClient.CreateRequest(HttpMethod.POST, url);
            _httpRequest.SendTimeout = TimeSpan.FromSeconds(30);
            _httpRequest.IgnoreCertificateError = false;
            Method = HttpMethod.POST.ToString();
            // Captured once; Method and RequestUri never change after construction.
            RequestUri = _httpRequest.RequestUri;
        }

        public string Method { get; private set; }

        public Uri RequestUri { get; private set; }

        public byte[] Payload {
            get { return _httpRequest.Payload; }
        }

        public void SetHeader(string name, string value)
        {
            _httpRequest.SetHeader(name, value);
        }

        public void RemoveHeader(string name)
        {
            _httpRequest.RemoveHeader(name);
        }

        public string[] GetHeaderNames()
        {
            return _httpRequest.GetHeaderNames();
        }

        public string GetHeader(string name)
        {
            return _httpRequest.GetHeader(name);
        }

        public void SetPayload(byte[] payload)
        {
            _httpRequest.SetPayload(payload);
        }

        /// <summary>
        /// T must have a public constructor taking an IHttpResponse, or CreateInstance throws.
        /// </summary>
        public T Send<T>() where T : AmazonHttpResponse
        {
            IHttpResponse response = __HttpClient.SendRequest(_httpRequest);
            return (T)Activator.CreateInstance(typeof(T), response);
        }

        /// <summary>
        /// Signing reads the current headers and payload, so set them before calling this and
        /// change nothing afterwards.
        /// </summary>
        public void Sign(AmazonServiceCredential credential)
        {
            AmazonRequestSignerV4.Sign(this, credential);
        }
    }
}
