/*
 * A Unity component that sets the Loginito endpoint and game ID at startup and lazily builds
 * Cognito credentials and an S3 data store from its inspector fields. The first instance becomes
 * the static Instance and survives scene loads, and any later instance destroys its game object.
 * DataStore reuses CognitoCredentials, so both work under the same identity.
 */
using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;
using Loginito;

namespace ZenneRex.Cloud.AWS.Unity3D
{
	public class AmazonCognito : MonoBehaviour
	{
		public string cognitoIdentityPoolId;
		public string cognitoRegion = "us-east-1";
		public int cognitoTokenDuration = 86400;
		public string s3Bucket;
		public string s3Prefix;
		public string s3Region = "us-east-1";

		public string loginitoEndpoint;
		public string loginitoGameId;

		CognitoAWSCredentials _awsCredentials;

		CloudDataStore _dataStore;

		public static AmazonCognito Instance { get; private set; }

		class MyLoginitoAuthentication : LoginitoAuthentication
		{
			AmazonCognito _cognito;
			public MyLoginitoAuthentication(AmazonCognito cognito)
			{
				_cognito = cognito;
			}
			/// <summary>
			/// Reads the field on each call, so a change made after the credentials exist still
			/// applies to later token requests.
			/// </summary>
			protected override int GetOpenIdTokenDuration()
			{
				return _cognito.cognitoTokenDuration;
			}
		}

		public CognitoAWSCredentials CognitoCredentials
		{
			get
			{
				if (_awsCredentials == null)
				{
					var authentication = new MyLoginitoAuthentication(this);
					_awsCredentials = new DeveloperAuthenticatedCredentials(
						cognitoIdentityPoolId,
						RegionEndpoint.GetBySystemName(cognitoRegion),
						authentication
					);
				}
				return _awsCredentials;
			}
		}

		public CloudDataStore DataStore
		{
			get
			{
				if (_dataStore == null)
				{
					// The bucket's region comes from s3Region and is independent of cognitoRegion.
					_dataStore = new AmazonS3DataStore(CognitoCredentials, s3Bucket, s3Prefix, RegionEndpoint.GetBySystemName(s3Region));
				}
				return _dataStore;
			}
		}

		void Awake()
		{
			if (Instance == null)
			{
				Instance = this;
				gameObject.DontDestroyOnLoad();

				AWSConfigs.LoggingConfig.LogResponses = ResponseLoggingOption.Always;

				UnityThreadHelper.EnsureHelper(true);

				// Initialize Loginito
				InitializeLoginito();
			}
			else
			{
				Destroy(gameObject);
			}
		}

		void InitializeLoginito()
		{
			// These settings are static, and only the surviving instance writes them.
			LoginitoSettings.Endpoint = loginitoEndpoint;
			LoginitoSettings.GameId = loginitoGameId;
		}
	}
}
