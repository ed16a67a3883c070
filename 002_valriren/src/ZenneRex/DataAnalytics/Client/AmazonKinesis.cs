/*
 * Sends one binary record per call to a Kinesis stream as a signed JSON PutRecord request and
 * reports the outcome as a ResultType. The request object is built once from the config and
 * reused. Each send replaces its payload, refreshes the shared credential from the Cognito
 * provider, signs the request, then sends it. Signing has to come after both the payload change,
 * because the signature covers the payload hash, and the credential refresh.
 */
using System;
using System.Text;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using ZenneRex.EasyJson;
using ZenneRex.Net.Http;

namespace ZenneRex.DataAnalytics.Client
{
	public class AmazonKinesis : IAnalyticsService
	{
		public AmazonKinesis(AmazonKinesisConfig config, CognitoAWSCredentials awsCredentials)
		{
			_config = config;
			_awsCredentials = awsCredentials;
		}

		public int MaxDataSize
		{
			get { return _config.MaxDataSize; }
		}

		/// <summary>
		/// One request object serves every call, so each call overwrites the payload and the
		/// signing headers left by the previous call.
		/// </summary>
		public ResultType SendData(byte[] data)
		{
			if(_putRecord == null)
			{
				_putRecord = new AmazonKinesisPutRecordRequest(_config);
			}

			_putRecord.SetData(data);
			// Runs before signing so that the signature uses the current access key, secret and
			// session token. An exception from the provider propagates to the caller of SendData.
			_updateCredentials();
			_putRecord.Sign(_config.Credential);
			AmazonKinesisPutRecordResponse resp = _putRecord.Send<AmazonKinesisPutRecordResponse>();
			return resp.ResultType;
		}

		private void _updateCredentials()
		{
			ImmutableCredentials credentials = _awsCredentials.GetCredentials();
			_config.Credential.UpdateCredential
			(
				credentials.AccessKey,
				credentials.SecretKey,
				credentials.Token
			);
		}

		private AmazonKinesisConfig						_config;
		private CognitoAWSCredentials					_awsCredentials;
		private AmazonKinesisPutRecordRequest			_putRecord;
	}

	public class AmazonKinesisConfig
	{
		public AmazonKinesisConfig()
		{
			Credential = null;
			ServiceUri = null;
			ServiceVersion = null;
			StreamName = null;
			MaxDataSize = 0;
		}

		public AmazonServiceCredential					Credential { get; private set; }
		public string									ServiceUri { get; private set; }
		public string									ServiceVersion { get; private set; }
		public string									StreamName { get; private set; }
		public int										MaxDataSize { get; private set; }
	}

	/// <summary>
	/// Sets the JSON content type and an X-Amz-Target header of the form
	/// "&lt;ServiceVersion&gt;.PutRecord" once, at construction. Both headers are among the names
	/// the signer later includes.
	/// </summary>
	class AmazonKinesisPutRecordRequest : AmazonHttpRequest
	{
		public AmazonKinesisPutRecordRequest(AmazonKinesisConfig config)
			: base(config.ServiceUri)
		{
			_config = config;

			SetHeader(AmazonCommonConst.CONTENT_TYPE_HEADER, CONTENT_TYPE);
			SetHeader(AmazonCommonConst.X_AMZ_TARGET_HEADER, config.ServiceVersion + "." + REQUEST_NAME);
		}

		/// <summary>
		/// Writes {"StreamName", "Data", "PartitionKey"}, with the data base64-encoded. A new GUID
		/// is used as the partition key for every record, so consecutive records never share a key.
		/// The UTF-8 JSON replaces any earlier payload.
		/// </summary>
		public void SetData(byte[] data)
		{
			EasyJsonWriter writer = new EasyJsonWriter();
			writer.WriteObjectStart();
			writer.WriteName("StreamName");
			writer.WriteValue(_config.StreamName);
			writer.WriteName("Data");
			writer.WriteValue(Convert.ToBase64String(data));
			writer.WriteName("PartitionKey");
			writer.WriteValue(Guid.NewGuid().ToString());
			writer.WriteObjectEnd();
			SetPayload(Encoding.UTF8.GetBytes(writer.ToString()));
		}

		private static readonly string					REQUEST_NAME = "PutRecord";
		private static readonly string					CONTENT_TYPE = "application/x-amz-json-1.1";

		private AmazonKinesisConfig						_config;
	}

	/// <summary>
	/// Adds Kinesis-specific codes on top of the shared table. Exceeded throughput is retried; a
	/// missing stream or a bad argument is treated as an invalid request.
	/// </summary>
	class AmazonKinesisPutRecordResponse : AmazonHttpResponse
	{
		public AmazonKinesisPutRecordResponse(IHttpResponse response)
			: base(response)
		{
			_ResultMapper["InvalidArgumentException"] = ResultType.InvalidRequest;
			_ResultMapper["ProvisionedThroughputExceededException"] = ResultType.Retry;
			_ResultMapper["ResourceNotFoundException"] = ResultType.InvalidRequest;
		}
	}
}
