// Stand-in for the AWS SDK for Unity's Cognito credentials: a sign-in service, so a plain local one that hands out the identity and credentials itself.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Amazon.Runtime;

namespace Amazon.CognitoIdentity
{
    public delegate void AmazonCognitoIdentityCallback<T>(AmazonCognitoIdentityResult<T> result);

    public class AmazonCognitoIdentityResult<T>
    {
        public AmazonCognitoIdentityResult(T response, Exception exception, object state)
        {
            Response = response;
            Exception = exception;
            State = state;
        }

        public T Response { get; private set; }
        public Exception Exception { get; private set; }
        public object State { get; private set; }
    }

    /// <summary>
    /// The identity comes from <see cref="RefreshIdentity"/> on first use (an unauthenticated one,
    /// "region:new GUID", unless a subclass authenticates); the credentials are made here from it: an
    /// access key from the identity's hash, a random secret and the identity's login token as the
    /// session token. Async calls run on a worker thread and answer through UnityThreadHelper's
    /// dispatcher, so the callers call UnityThreadHelper.EnsureHelper first.
    /// </summary>
    public class CognitoAWSCredentials : AWSCredentials
    {
        public class IdentityState
        {
            public IdentityState(string identityId, string loginProvider, string loginToken, bool fromCache)
            {
                IdentityId = identityId;
                LoginProvider = loginProvider;
                LoginToken = loginToken;
                FromCache = fromCache;
            }

            public string IdentityId { get; private set; }
            public string LoginProvider { get; private set; }
            public string LoginToken { get; private set; }
            public bool FromCache { get; private set; }
        }

        private readonly object m_Lock = new object();
        private readonly RegionEndpoint m_Region;
        private IdentityState m_State;
        private ImmutableCredentials m_Credentials;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
            m_Region = region;
        }

        public string IdentityPoolId { get; private set; }

        protected virtual IdentityState RefreshIdentity()
        {
            return new IdentityState(m_Region.SystemName + ":" + Guid.NewGuid(), null, null, false);
        }

        /// <summary>
        /// Blocks until the identity is known.
        /// </summary>
        public string GetIdentityId()
        {
            lock (m_Lock)
            {
                if (m_State == null)
                {
                    m_State = RefreshIdentity();
                }
                return m_State.IdentityId;
            }
        }

        public void GetIdentityIdAsync(AmazonCognitoIdentityCallback<string> callback, AsyncOptions options)
        {
            object state = options == null ? null : options.State;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string identityId = null;
                Exception exception = null;
                try
                {
                    identityId = GetIdentityId();
                }
                catch (Exception e)
                {
                    exception = e;
                }
                UnityThreadHelper.Dispatcher.Dispatch(() => callback(new AmazonCognitoIdentityResult<string>(identityId, exception, state)));
            });
        }

        public override ImmutableCredentials GetCredentials()
        {
            lock (m_Lock)
            {
                string identityId = GetIdentityId();
                if (m_Credentials == null)
                {
                    byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(identityId));
                    string accessKey = "LOCAL" + Convert.ToHexString(hash, 0, 8);
                    string secretKey = Convert.ToBase64String(RandomNumberGenerator.GetBytes(30));
                    m_Credentials = new ImmutableCredentials(accessKey, secretKey, m_State.LoginToken);
                }
                return m_Credentials;
            }
        }
    }
}
