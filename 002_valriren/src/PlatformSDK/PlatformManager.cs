/*
 * Routes platform account actions (startup, login, profile screen and customer-service screen) to
 * the SelvaNex SDK, based on the static platformType, which defaults to K9. Login stores the
 * caller's two delegates in static fields. The SDK later answers through LoginComplete_K9, which
 * turns the SDK user or error into PlatformLoginSuccessful or PlatformLoginFailed and invokes the
 * stored delegate. With platformType None, Login skips the SDK and reports success at once with
 * empty ids, while Init, OpenProfile and OpenCustomerService do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using LitJson;

namespace PlatformSDK
{
	public class PlatformManager
	{
		public delegate void LoginSuccessful(PlatformLoginSuccessful userInfo);
		public delegate void LoginFailed(PlatformLoginFailed error);
		
		/// <summary>
		/// Overwritten on every Login call, so only the most recent caller's callbacks are ever
		/// invoked by LoginComplete_K9 or NoPlatformLogin.
		/// </summary>
		private static LoginSuccessful loginSuccessful;
		private static LoginFailed loginFailed;
		/// <summary>
		/// When true, Init returns before logging or configuring anything.
		/// </summary>
		private static bool alreadyInit = false;
		
		public enum PlatformType
		{
			None = 0,
			K9 = 1,
			/// <summary>
			/// NULL shares the value 0 with None, so the None case in Login also handles NULL.
			/// </summary>
			NULL = None
		}
		
		/// <summary>
		/// Every method here switches on this value at call time, so a change affects only calls
		/// made after it.
		/// </summary>
		public static PlatformType platformType = PlatformType.K9;

		public static void Init()
		{
			if (alreadyInit)
			{
				return;
			}
			
			Debug.Log("PlatformManger Init : " + platformType);
			switch (platformType)
			{
				case PlatformType.K9:
				{
					// Configures the SDK for the US region against the production server, unlike
					// SelvaNexSample.init, which uses the sandbox.
					KNInitConfigure config = new KNInitConfigure();
					config.AppId = "YOUR_APP_ID";
					config.AppKey = "YOUR_APP_KEY";
					config.Region = SelvaNex_REGION.SelvaNex_REGION_US;
					config.ServerType = SelvaNex_SERVER_TYPE.SelvaNex_PRODUCTION;
					SelvaNex.KNInit(config);
				}
				break;
			}
		}
		
		/// <summary>
		/// Reports success synchronously with empty UserId and SessionId, so an empty UserId is
		/// what marks the no-platform path to the callback.
		/// </summary>
		private static void NoPlatformLogin()
		{
			PlatformLoginSuccessful userInfo;
			userInfo.UserId = string.Empty;
			userInfo.SessionId = string.Empty;
			loginSuccessful(userInfo);
		}
		
		/// <summary>
		/// The delegates are stored before the switch because NoPlatformLogin reads them
		/// immediately, while the K9 path reads them later from LoginComplete_K9.
		/// </summary>
		public static void Login(LoginSuccessful sucessful, LoginFailed failed)
		{
			Debug.Log("PlatformManger Login : " + platformType);
			loginSuccessful = sucessful;
			loginFailed = failed;
			switch (platformType)
			{
				case PlatformType.None:
				{
					NoPlatformLogin();
				}
				break;
				case PlatformType.K9:
				{
					// SubmitInformation_K9 runs straight after KNLogin returns, without waiting
					// for LoginComplete_K9, so it reports whatever role data GlobalManager and
					// GameMgr hold at that moment.
					SelvaNex.KNLogin (0, LoginComplete_K9, LogoutComplete_K9, ReceiveFacebookFriendInviteData_K9, ReceiveFacebookFriendInviteGift_K9);
					SubmitInformation_K9();
				}
				break;
			}
		}

		public static void OpenProfile()
		{
			Debug.Log("PlatformManger OpenProfile : " + platformType);
			switch (platformType)
			{
				case PlatformType.K9:
				{
					SelvaNex.KNEnterUserProfile();
				}
				break;
			}
		}
		
		public static void OpenCustomerService()
		{
			Debug.Log("PlatformManger OpenCustomerService : " + platformType);
			switch (platformType)
			{
				case PlatformType.K9:
				{
					// Role info is re-sent each time, just before the customer service view opens.
					SubmitInformation_K9();
					SelvaNex.KNShowCustomerServiceView();
				}
				break;
			}
		}
		
		/// <summary>
		/// Fills the role id, name and level from the game's global user identity and asset level;
		/// server id and name are always sent empty.
		/// </summary>
		private static void SubmitInformation_K9()
		{
			SelvaNexGameInfoItem item = new SelvaNexGameInfoItem ();
			item.GameRoleId = valriren.GlobalManager.Instance.UserIdentity.Name;
			item.GameRoleName = valriren.GlobalManager.Instance.UserIdentity.DisplayName;
			item.GameRoleLevel = valriren.GameMgr.Data.userAsset.Level.ToString();
			item.GameServerId = string.Empty;
			item.GameServerName =string.Empty;
			SelvaNex.KNSubmitGameInfo (item);
		}

		/// <summary>
		/// On success the SDK user is copied into PlatformLoginSuccessful. Google Game Service
		/// sign-in then starts whether or not a callback was stored. On failure every SDK error is
		/// reported as SDK_COMMON_ERROR, carrying the SDK's description text.
		/// </summary>
		public static void LoginComplete_K9 (SelvaNexError error,SelvaNexUserInfo userInfo)
		{
			if (error == null) {
				if (loginSuccessful != null)
				{
					PlatformLoginSuccessful userInfo_unity;
					userInfo_unity.UserId = userInfo.UserId;
					userInfo_unity.SessionId = userInfo.SessionId;
					loginSuccessful(userInfo_unity);
				}
				
				SelvaNex.KNGoogleGameServiceSignIn(GoogleGameServiceSignInComplete_K9);
			} else {
				if (loginFailed != null)
				{
					PlatformLoginFailed status_unity;
					status_unity.code = PlatformErrorCode.SDK_COMMON_ERROR;
					status_unity.message = error.Description;
					loginFailed(status_unity);
				}
				
				//登录失败，需通知覆盖的平台失败接口
			}
		}
		public static void LogoutComplete_K9 ()
		{
			// Registered as the logout handler in Login, so an SDK logout closes the application.
			Application.Quit();
		}
		public static void ReceiveFacebookFriendInviteData_K9(String data)
		{
			Debug.Log("unity ReceiveFacebookFriendInviteData callback success " + data);
			// Routed to SelvaNexSample.showResult, which stores the text for that class's
			// on-screen box.
			SelvaNexSample.showResult("unity ReceiveFacebookFriendInviteData callback success "+ data);
		}
		public static void ReceiveFacebookFriendInviteGift_K9(String objectid)
		{
			Debug.Log("unity ReceiveFacebookFriendInviteGift callback success " + objectid);
			SelvaNexSample.showResult("unity ReceiveFacebookFriendInviteGift callback success " + objectid);
		}
		/// <summary>
		/// The outcome is only logged or shown on screen; it is not passed to the login callbacks.
		/// </summary>
		public static void GoogleGameServiceSignInComplete_K9(SelvaNexError error)
		{
			if(error == null)
			{
				Debug.Log("google game service sign in success");
				SelvaNexSample.showResult("unity GoogleGameServiceSignInComplete callback success");
			}
			else
			{
				SelvaNexSample.showResult("unity GoogleGameServiceSignInComplete callback error " + error.Description);
			}
		}
	}
}
