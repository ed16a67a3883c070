/*
 * Sends one binary record per call to a Kinesis Firehose delivery stream as a signed JSON
 * PutRecord request and returns the classified ResultType. The client builds one request on first
 * send, and that request takes its endpoint, target header and stream name from the client's
 * Config. Each later send rewrites the record payload, refreshes the shared credential, signs and
 * sends, in that order, because the signature covers both the payload hash and the current keys.
 * Unlike the Kinesis client, a failure to refresh credentials does not stop a send.
 */
using System;
using System.Text;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using ZenneRex.EasyJson;
using ZenneRex.Net.Http;

namespace ZenneRex.DataAnalytics.Client
{
	public class AmazonKinesisFirehose : IAnalyticsService
	{
		public AmazonKinesisFirehose(AmazonKinesisFirehoseConfig config, CognitoAWSCredentials awsCredentials)
		{
			_config = config;
			_awsCredentials = awsCredentials;
		}

		public int MaxDataSize
		{
			get { return _config.MaxDataSize; }
		}

		internal AmazonKinesisFirehoseConfig Config
		{
			get { return _config; }
		}

		/// <summary>
		/// The request is created lazily on the first call; its stream name is captured at that
		/// moment and kept for later calls.
		/// </summary>
		public ResultType SendData(byte[] data)
		{
			if(_putRecord == null)
			{
				_putRecord = new PutRecordRequest(this);
			}

			_putRecord.SetRecord(data);
			_updateCredentials();
			_putRecord.Sign(_config.Credential);
			PutRecordResponse resp = _putRecord.Send<PutRecordResponse>();
			return resp.ResultType;
		}

		/// <summary>
		/// Every exception from the credential provider is swallowed. Signing then goes ahead with
		/// whatever values the shared credential already held, which are the constructor's nulls if
		/// no refresh has succeeded yet.
		/// </summary>
		private void _updateCredentials()
		{
			try
			{
				ImmutableCredentials credentials = _awsCredentials.GetCredentials();
				_config.Credential.UpdateCredential
				(
					credentials.AccessKey,
					credentials.SecretKey,
					credentials.Token
				);
			}
			catch{ }
		}

		private AmazonKinesisFirehoseConfig				_config;
		private CognitoAWSCredentials					_awsCredentials;
		private PutRecordRequest						_putRecord;
	}

	public class AmazonKinesisFirehoseConfig
	{
		public AmazonKinesisFirehoseConfig()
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
	/// Reads the endpoint, API version and stream name through the owning client's Config. Only the
	/// stream name is stored, for use in the payload.
	/// </summary>
	class PutRecordRequest : AmazonHttpRequest
	{
		public PutRecordRequest(AmazonKinesisFirehose kinesisFirehose)
			: base(kinesisFirehose.Config.ServiceUri)
		{
			SetHeader(AmazonCommonConst.CONTENT_TYPE_HEADER, CONTENT_TYPE);
			SetHeader(AmazonCommonConst.X_AMZ_TARGET_HEADER, kinesisFirehose.Config.ServiceVersion + "." + REQUEST_NAME);
			_streamName = kinesisFirehose.Config.StreamName;
		}

		/// <summary>
		/// Writes {"DeliveryStreamName": name, "Record": {"Data": base64}}. The record data is
		/// nested one object deeper than in the Kinesis request.
		/// </summary>
		public void SetRecord(byte[] data)
		{
			EasyJsonWriter writer = new EasyJsonWriter();
			writer.WriteObjectStart();
			writer.WriteName("DeliveryStreamName");
			writer.WriteValue(_streamName);
			writer.WriteName("Record");
			writer.WriteObjectStart();
			writer.WriteName("Data");
			writer.WriteValue(Convert.ToBase64String(data));
			writer.WriteObjectEnd();
			writer.WriteObjectEnd();
			SetPayload(Encoding.UTF8.GetBytes(writer.ToString()));
		}

		private static readonly string					REQUEST_NAME = "PutRecord";
		private static readonly string					CONTENT_TYPE = "application/x-amz-json-1.1";

		private string									_streamName;
	}

	/// <summary>
	/// Adds Firehose codes to the shared table. ServiceUnavailableException is retried; a bad
	/// argument or a missing stream is treated as an invalid request.
	/// </summary>
	class PutRecordResponse : AmazonHttpResponse
	{
		public PutRecordResponse(IHttpResponse response)
			: base(response)
		{
			_ResultMapper["InvalidArgumentException"] = ResultType.InvalidRequest;
			_ResultMapper["ServiceUnavailableException"] = ResultType.Retry;
			_ResultMapper["ResourceNotFoundException"] = ResultType.InvalidRequest;
		}
	}
}
