using System;
using System.Threading;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;

namespace ZenneRex.Cloud.AWS
{
	/// <summary>
	/// Extends <see cref="CognitoAWSCredentials"/> so that it uses developer authenticated identities.
	/// </summary>
	public class DeveloperAuthenticatedCredentials : CognitoAWSCredentials
	{
		private DeveloperAuthentication _auth;

		public DeveloperAuthenticatedCredentials(string cognitoIdentityPoolId, RegionEndpoint cognitoRegion, DeveloperAuthentication auth) :
			base(cognitoIdentityPoolId, cognitoRegion)
		{
			// Checked here so that a missing auth fails at construction rather than during a
			// refresh.
			if (auth == null)
			{
				throw new ArgumentNullException("auth");
			}
			_auth = auth;
		}

		/// <summary>
		/// Blocks the calling thread until Authenticate, run through the Unity dispatcher, reports
		/// back. If the dispatched work needs the thread blocked here, WaitOne never returns.
		/// </summary>
		protected override IdentityState RefreshIdentity()
		{
			// use a block to capture this value from another thread
			DeveloperAuthenticationState state = null;

			// wait for the authentication to be performed on the main thread
			var waitLock = new ManualResetEvent(false);
			UnityThreadHelper.Dispatcher.Dispatch(() => {
				_auth.Authenticate(s => {
					state = s;
					waitLock.Set();
				});
			});
			waitLock.WaitOne(); // wait for auth to complete

			// Authenticate must report either an IdentityState or an Error. The error's message
			// and the exception itself are passed on.
			if (state.IdentityState != null)
			{
				return state.IdentityState;
			}
			throw new Exception("Developer authentication failed: " + state.Error.Message, state.Error);
		}
	}

	/// <summary>
	/// Developer authentication state.
	/// </summary>
	public class DeveloperAuthenticationState
	{
		/// <summary>
		/// The identity state. This is set if authentication was successful.
		/// </summary>
		/// <value>The state of the identity.</value>
		public CognitoAWSCredentials.IdentityState IdentityState { get; set; }

		/// <summary>
		/// The error. This will be non-nil if authentication failed.
		/// </summary>
		/// <value>The error.</value>
		public Exception Error { get; set; }
	}
}
