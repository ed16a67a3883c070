// Stand-in for the AWS SDK for Unity's Amazon.Runtime: credentials, callback-style service results and service errors.
using System;
using System.Net;

namespace Amazon.Runtime
{
    public class ImmutableCredentials
    {
        public ImmutableCredentials(string accessKey, string secretKey, string token)
        {
            AccessKey = accessKey;
            SecretKey = secretKey;
            Token = token;
        }

        public string AccessKey { get; private set; }
        public string SecretKey { get; private set; }
        public string Token { get; private set; }
    }

    public abstract class AWSCredentials
    {
        public abstract ImmutableCredentials GetCredentials();
    }

    public class AsyncOptions
    {
        /// <summary>
        /// Handed back in the result's state.
        /// </summary>
        public object State { get; set; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception, object state)
        {
            Request = request;
            Response = response;
            Exception = exception;
            this.state = state;
        }

        public TRequest Request { get; internal set; }
        public TResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }
        public object state { get; internal set; }
    }

    /// <summary>
    /// Holds only a message and a status code; the SDK's AmazonServiceException also carries an
    /// error code, error type and request id.
    /// </summary>
    public class AmazonServiceException : Exception
    {
        public AmazonServiceException(string message, HttpStatusCode statusCode)
            : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
    }

    public class ClientConfig
    {
        public ClientConfig()
        {
            MaxErrorRetry = 4;
        }

        /// <summary>
        /// How many times a request that failed on input/output is tried again.
        /// </summary>
        public int MaxErrorRetry { get; set; }
    }
}
