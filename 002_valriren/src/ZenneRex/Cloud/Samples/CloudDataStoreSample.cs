/*
 * Two Unity IMGUI sample screens. AWSCredentialsSample fetches the Cognito identity ID or the
 * credentials on a worker thread and dispatches the result back for display. CloudDataStoreSample
 * saves, loads and queries info for one named entry through the AmazonCognito data store, encoding
 * userData as UTF-8. On both screens, each button puts a pending message in _displayText, and the
 * callback later replaces it with the outcome or with the exception message.
 */
using System;
using System.Text;
using UnityEngine;
using ZenneRex.Cloud;
using ZenneRex.Cloud.AWS.Unity3D;

namespace ZenneRex.Cloud.Samples
{
	public class AWSCredentialsSample : MonoBehaviour
	{
		public AmazonCognito amazonCognito;

		string _displayText;

		void Start()
		{
		}

		void Update()
		{
		}

		void OnGUI()
		{
			// The buttons sit in the left half, and the result field starts at 55% of the screen
			// width.
			GUILayout.BeginArea(new Rect(0, 0, Screen.width * 0.5f, Screen.height));
			GUILayout.Label("Operations");

			if (GUILayout.Button("Get AWS Cognito IdentityId\n(background thread)",
				GUILayout.MinHeight(Screen.height * 0.2f),
				GUILayout.Width(Screen.width * 0.4f)))
			{
				_displayText = "Getting IdentityId...";

				GetIdentityIdBackground();
			}

			if (GUILayout.Button("Get AWS Credentials\n(background thread)",
				GUILayout.MinHeight(Screen.height * 0.2f),
				GUILayout.Width(Screen.width * 0.4f)))
			{
				_displayText = "Getting AWS Credentials...";

				GetCredentialsBackground();
			}

			GUILayout.EndArea();

			GUILayout.BeginArea(new Rect(0.55f * Screen.width, 0, 0.45f * Screen.width, Screen.height));
			GUILayout.Label("Result");

			if (_displayText != null)
			{
				GUILayout.TextField(_displayText,
					GUILayout.MinHeight(Screen.height * 0.3f),
					GUILayout.Width(Screen.width * 0.4f));
			}

			GUILayout.EndArea();
		}

		void GetIdentityIdBackground()
		{
			// GetIdentityId is called synchronously here, so it runs on a worker thread, and only
			// the _displayText assignment is dispatched back.
			UnityThreadHelper.CreateThread(() =>
			{
				var identityId = amazonCognito.CognitoCredentials.GetIdentityId();
				UnityThreadHelper.Dispatcher.Dispatch(() =>
				{
					_displayText = identityId;
				});
			});
		}

		void GetCredentialsBackground()
		{
			UnityThreadHelper.CreateThread(() =>
			{
				var credentials = amazonCognito.CognitoCredentials.GetCredentials();
				UnityThreadHelper.Dispatcher.Dispatch(() =>
				{
					// The access key and secret key are shown on separate lines.
					_displayText = credentials.AccessKey + "\n" + credentials.SecretKey;
				});
			});
		}
	}

	public class CloudDataStoreSample : MonoBehaviour
	{
		public AmazonCognito amazonCognito;
		public string UserDataIdentifier = "user-profile";
		public string userData;

		CloudDataStore _cloudDataStore;

		string _displayText;

		void Start()
		{
			// Taken in Start, so amazonCognito must already be assigned; this first access also
			// builds the credentials.
			_cloudDataStore = amazonCognito.DataStore;
		}

		void Update()
		{
		}

		void OnGUI()
		{
			// While userData is empty, only this notice is drawn and no operation buttons appear.
			if (String.IsNullOrEmpty(userData))
			{
				GUILayout.Space(20);
				GUILayout.Label("You must provide userData to run the sample code");
				return;
			}

			GUILayout.BeginArea(new Rect(0, 0, Screen.width * 0.5f, Screen.height));
			GUILayout.Label("S3 Operations");

			if (GUILayout.Button("save user data",
				GUILayout.MinHeight(Screen.height * 0.2f),
				GUILayout.Width(Screen.width * 0.4f)))
			{
				_cloudDataStore.SaveAsync(UserDataIdentifier, Encoding.UTF8.GetBytes(userData), SaveCallback);
				_displayText = "Saving...";
			}

			if (GUILayout.Button("load user data",
				GUILayout.MinHeight(Screen.height * 0.2f),
				GUILayout.Width(Screen.width * 0.4f)))
			{
				_cloudDataStore.LoadAsync(UserDataIdentifier, LoadCallback);

				_displayText = "Loading...";
			}

			if (GUILayout.Button("get user data info",
				GUILayout.MinHeight(Screen.height * 0.2f),
				GUILayout.Width(Screen.width * 0.4f)))
			{
				_cloudDataStore.GetInfoAsync(UserDataIdentifier, GetInfoCallback);

				_displayText = "Getting info...";
			}

			GUILayout.EndArea();

			GUILayout.BeginArea(new Rect(0.55f * Screen.width, 0, 0.45f * Screen.width, Screen.height));
			GUILayout.Label("Result");

			if (_displayText != null)
			{
				GUILayout.TextField(_displayText,
					GUILayout.MinHeight(Screen.height * 0.3f),
					GUILayout.Width(Screen.width * 0.4f));
			}

			GUILayout.EndArea();
		}

		void SaveCallback (CloudDataStoreResult<object> result)
		{
			var exception = result.Exception;
			if (exception == null)
			{
				_displayText = "Data saved!";
			}
			else
			{
				HandleError(exception);
			}
		}

		void LoadCallback (CloudDataStoreResult<byte[]> result)
		{
			var exception = result.Exception;
			if (exception == null)
			{
				// With no exception, a null Response is treated as a missing entry rather than as
				// an error.
				if (result.Response == null)
				{
					_displayText = "Data does not exist.";
				}
				else
				{
					var userData = Encoding.UTF8.GetString(result.Response);
					_displayText = "Data loaded: " + userData;
				}
			}
			else
			{
				HandleError(exception);
			}
		}

		void GetInfoCallback (CloudDataStoreResult<CloudDataInfo> result)
		{
			var exception = result.Exception;
			if (exception == null)
			{
				_displayText = MakeDataInfoText(result.Response);
			}
			else
			{
				HandleError(exception);
			}
		}

		/// <summary>
		/// Null info also means the entry is missing; otherwise it returns two lines, such as
		/// "Size: 12" and then "Last modified: " followed by the date in default formatting.
		/// </summary>
		static string MakeDataInfoText(CloudDataInfo info)
		{
			if (info == null)
			{
				return "Data does not exist.";
			}
			var sb = new StringBuilder();
			sb.AppendFormat("Size: {0}", info.Size)
				.AppendLine()
				.AppendFormat("Last modified: {0}", info.LastModified)
				.AppendLine();
			return sb.ToString();
		}

		/// <summary>
		/// Only the message is shown, with no exception type or stack trace.
		/// </summary>
		void HandleError(Exception ex)
		{
			_displayText = ex.Message;
		}
	}
}
