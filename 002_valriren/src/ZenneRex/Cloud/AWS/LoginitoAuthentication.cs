/*
 * Gets an Amazon Cognito OpenID token through the Loginito service and hands it to the caller as a
 * DeveloperAuthenticationState. An existing Loginito session goes straight to the token request.
 * Otherwise it tries a Game Center login and falls back to a device login if generating the Game
 * Center data or the Game Center login itself fails. Device-login and token-request errors reach
 * the callback as an Exception. Subclasses can override the token duration and both fallback
 * handlers.
 */
using System;
using Amazon;
using Amazon.CognitoIdentity;
using Loginito;

namespace ZenneRex.Cloud.AWS
{
	public class LoginitoAuthentication : DeveloperAuthentication
	{
		public LoginitoAuthentication()
		{
		}

		/// <summary>
		/// Skips the login steps when Loginito already reports a session, so a repeat call only
		/// requests a fresh token.
		/// </summary>
		public void Authenticate(Action<DeveloperAuthenticationState> callback)
		{
			if (LoginitoAPI.IsLoggedIn)
			{
				GetOpenIdToken(callback);
			}
			else
			{
				Login(callback);
			}
		}
		#region Login
		protected virtual void Login(Action<DeveloperAuthenticationState> callback)
		{
			GameCenterLogin.GenerateLoginData(
				data => LoginWithGameCenter(callback, data),
				error => OnGenerateLoginDataError(error, callback));
		}

		/// <summary>
		/// The Game Center error text is dropped rather than reported, and device login is tried
		/// instead.
		/// </summary>
		protected virtual void OnGenerateLoginDataError(string error, Action<DeveloperAuthenticationState> callback)
		{
			LoginWithDevice(callback);
		}

		/// <summary>
		/// A rejected Game Center login uses the same device-login fallback.
		/// </summary>
		protected virtual void OnLoginWithGameCenterError(LoginitoError error, Action<DeveloperAuthenticationState> callback)
		{
			LoginWithDevice(callback);
		}
		#endregion // Login

		#region OpenId
		protected virtual int GetOpenIdTokenDuration()
		{
			return 86400;
		}
		#endregion // OpenId

		#region Common
		protected void LoginWithGameCenter(Action<DeveloperAuthenticationState> callback, GameCenterLoginData loginData)
		{
			var request = new LoginWithGameCenterRequest
			{
				LoginData = loginData
			};
			LoginitoAPI.LoginWithGameCenter(request,
				response => GetOpenIdToken(callback),
				error => OnLoginWithGameCenterError(error, callback));
		}

		protected void LoginWithDevice(Action<DeveloperAuthenticationState> callback)
		{
			var request = LoginWithDeviceRequest.Default;
			// Device login is the last fallback, so its failure goes straight to the callback
			// instead of retrying.
			LoginitoAPI.LoginWithDevice(request,
				response => GetOpenIdToken(callback),
				error => CallbackWithLoginitoError(callback, error));
		}

		protected void GetOpenIdToken(Action<DeveloperAuthenticationState> callback)
		{
			var duration = GetOpenIdTokenDuration();
			var request = new GetAWSCognitoOpenIdTokenRequest
			{
				TokenDuration = duration
			};
			// The identity state is built from the response's IdentityId and Token, with the other
			// two arguments fixed at null and false.
			LoginitoAPI.GetAWSCognitoOpenIdToken(request,
				response => callback(new DeveloperAuthenticationState
				{
					IdentityState = new CognitoAWSCredentials.IdentityState(response.IdentityId, null, response.Token, false) 
				}),
				error => CallbackWithLoginitoError(callback, error));
		}

		protected void CallbackWithLoginitoError(Action<DeveloperAuthenticationState> callback, LoginitoError error)
		{
			// Only the Loginito error's message is kept, wrapped in a plain Exception.
			CallbackWithException(callback, new Exception(error.Message));
		}

		protected void CallbackWithException(Action<DeveloperAuthenticationState> callback, Exception ex)
		{
			callback(new DeveloperAuthenticationState
				{ Error = ex });
		}
		#endregion // Common
	}
}
