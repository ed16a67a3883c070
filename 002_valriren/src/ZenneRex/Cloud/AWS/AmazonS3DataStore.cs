/*
 * Saves, loads and inspects binary blobs in one S3 bucket, keeping each Cognito identity's data
 * under its own key path. Every public operation first resolves the identity ID asynchronously,
 * builds the key from the prefix, identity ID and identifier, and then starts an async S3 request.
 * The caller's callback travels as the request state, and the matching AWS callback turns the SDK
 * result into a CloudDataStoreResult before invoking it. If the identity lookup fails, no S3
 * request is made and the same AWS callback is fed a result carrying that exception.
 */
using System;
using System.IO;
using UnityEngine;
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace ZenneRex.Cloud.AWS
{
	public class AmazonS3DataStore: CloudDataStore
	{
		/// <summary>
		/// Copied into the client config, so a failed request is retried at most once.
		/// </summary>
		public const int     MaxErrorRetry       = 1;

		/// <summary>
		/// Metadata key used to store the identifier.
		/// </summary>
		private const string MetadataKeyIdentifier = "identifier";

		/// <summary>
		/// Metadata key used to store the device of origin.
		/// </summary>
		private const string MetadataKeyFromDevice = "from-device";
	
		/// <summary>
		/// Created on first use by S3Client and then reused for all requests; it shares the Cognito
		/// credentials passed to the constructor.
		/// </summary>
		private AmazonS3Client                _s3Client;
		private CognitoAWSCredentials         _cognitoCredentials;
	
		public AmazonS3DataStore(CognitoAWSCredentials cognitoCredentials, string s3Bucket) 
			: this (cognitoCredentials, s3Bucket, null, RegionEndpoint.USEast1) {}
		
		public AmazonS3DataStore(CognitoAWSCredentials cognitoCredentials, string s3Bucket, string s3Prefix, RegionEndpoint s3Region)  
		{
			_cognitoCredentials = cognitoCredentials;
			this.S3Bucket = s3Bucket;
			// The prefix is normalized once here, so GetS3Key can concatenate it directly.
			this.S3Prefix = NormalizeS3Prefix(s3Prefix);
			this.S3Region = s3Region;
		}

		public string S3Bucket {get; private set;}
		public string S3Prefix {get; private set;}
		public RegionEndpoint S3Region {get; private set;}

		private AmazonS3Client S3Client
		{
			get
			{
				// create S3 Client if necessary
				if (_s3Client == null) 
				{
					// The client needs the region, so S3Region must be set before the first
					// request.
					_s3Client = new AmazonS3Client(_cognitoCredentials, this.S3Region);
					_s3Client.Config.MaxErrorRetry = MaxErrorRetry;
				}
				return _s3Client;
			}
		}

		/// <summary>
		/// Normalizes the S3 prefix so that it ends with '/'
		/// </summary>
		/// <returns>The normalized S3 prefix.</returns>
		/// <param name="prefix">Prefix.</param>
		static string NormalizeS3Prefix(string prefix)
		{
			// A null or empty prefix becomes empty, which GetS3Key treats as no prefix; "saves"
			// becomes "saves/" and "saves/" is kept as is.
			if (string.IsNullOrEmpty(prefix))
			{
				return string.Empty;
			}
			if (!prefix.EndsWith("/"))
			{
				prefix += "/";
			}
			return prefix;
		}

		/// <summary>
		/// Gets the S3 key.
		/// </summary>
		/// <returns>The S3 key.</returns>
		/// <param name="cognitoIdentityId">Cognito identity identifier.</param>
		/// <param name="dataIdentifier">Data identifier.</param>
		string GetS3Key(string cognitoIdentityId, string dataIdentifier)
		{
			// For example, prefix "saves/", identity "id7" and identifier "slot1" give
			// "saves/id7/slot1".
			string dataKey = string.Format("{0}/{1}", cognitoIdentityId, dataIdentifier);
			if (!string.IsNullOrEmpty(this.S3Prefix))
			{
				dataKey = this.S3Prefix + dataKey;
			}
			Debug.Log("S3Key: " + dataKey);
			return dataKey;
		}

		#region CloudDataStore implementation

		public void SaveAsync(string identifier, byte[] data, CloudDataStoreCallback<object> callback)
		{
			// The array is wrapped in a stream, and the stream-based overload does the upload.
			MemoryStream dataInputStream = new MemoryStream(data);
			SaveAsync(identifier, dataInputStream, callback);
		}

		public void SaveAsync(string identifier, Stream dataInputStream, CloudDataStoreCallback<object> callback)
		{
			EnsureCognitoIdentity(result => {
				if (result.Exception != null) {
					// No request will consume the stream on this path, so it is closed here before
					// the error is reported.
					dataInputStream.Close();
					// The caller's callback is passed as the state, which is where
					// PostObjectCallback looks for it.
					PostObjectCallback(new AmazonServiceResult<PostObjectRequest, PostObjectResponse>(null, null, result.Exception, callback));
					return;
				}
				var postRequest = new PostObjectRequest {
					Bucket = S3Bucket,
					Key = GetS3Key(result.Response, identifier),
					InputStream = dataInputStream,
					ContentType = "application/octet-stream"
				};
				// AsyncOptions.State carries the caller's callback to PostObjectCallback as
				// awsResult.state.
				S3Client.PostObjectAsync(postRequest, new AmazonServiceCallback<PostObjectRequest, PostObjectResponse>(PostObjectCallback), new AsyncOptions { State = callback });
			});
		}

		public void LoadAsync(string identifier, CloudDataStoreCallback<byte[]> callback)
		{
			EnsureCognitoIdentity(result => {
				if (result.Exception != null) {
					GetObjectCallback(new AmazonServiceResult<GetObjectRequest, GetObjectResponse>(null, null, result.Exception, callback));
					return;
				}
				var getRequest = new GetObjectRequest {
					BucketName = S3Bucket,
					Key = GetS3Key(result.Response, identifier)
				};
				// Asks S3 to return the object with a no-cache Cache-Control response header.
				getRequest.ResponseHeaderOverrides.CacheControl = "no-cache";
				S3Client.GetObjectAsync(getRequest, new AmazonServiceCallback<GetObjectRequest, GetObjectResponse>(GetObjectCallback), new AsyncOptions { State = callback });
			});
		}

		public void GetInfoAsync(string identifier, CloudDataStoreCallback<CloudDataInfo> callback)
		{
			EnsureCognitoIdentity(result => {
				if (result.Exception != null) {
					ListObjectCallback(new AmazonServiceResult<ListObjectsRequest, ListObjectsResponse>(null, null, result.Exception, callback));
					return;
				}
				var listRequest = new ListObjectsRequest
				{
					BucketName = S3Bucket,
					Prefix     = GetS3Key(result.Response, identifier)
				};
				S3Client.ListObjectsAsync(listRequest, new AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse>(ListObjectCallback), new AsyncOptions { State = callback });
			});
		}
		#endregion

		/// <summary>
		/// Wrapper around Cognito identity ID retrieval that ensures a valid identity ID is available
		/// before using it to perform other Amazon S3 operations.
		/// </summary>
		/// <param name="continuation">The block of code that will be invoked after the identity ID is available.</param>
		void EnsureCognitoIdentity(AmazonCognitoIdentityCallback<string> continuation)
		{
			// The identity result is handed to the continuation unchanged, including any
			// exception.
			_cognitoCredentials.GetIdentityIdAsync(result => continuation(result), null);
		}

		#region AWS callbacks	
	
		void PostObjectCallback(AmazonServiceResult<PostObjectRequest, PostObjectResponse> awsResult)
		{
			CloudDataStoreResult<object> result = new CloudDataStoreResult<object>
			{
				Exception = awsResult.Exception
			};
			// Only the exception is reported for a save; the response is always left empty.
			var callback = awsResult.state as CloudDataStoreCallback<object>;
			callback(result);
		}

		void ListObjectCallback(AmazonServiceResult<ListObjectsRequest, ListObjectsResponse> awsResult)
		{
			CloudDataInfo info = null;
			Exception error = awsResult.Exception;
			if (error == null)
			{
				info = GetDataInfoFromResult(awsResult);
			}
			CloudDataStoreResult<CloudDataInfo> result = new CloudDataStoreResult<CloudDataInfo>
			{
				Response  = info,
				Exception = error
			};
			var callback = awsResult.state as CloudDataStoreCallback<CloudDataInfo>;
			callback(result);
		}

		void GetObjectCallback(AmazonServiceResult<GetObjectRequest, GetObjectResponse> awsResult)
		{
			byte[] data = null;
			Exception error = awsResult.Exception;
			AmazonServiceException serviceError = error as AmazonServiceException;
			// A missing key is reported as success with null data, so loading an identifier that
			// was never saved gives null Response and null Exception.
			if (error == null)
			{
				data = GetDataFromResult(awsResult);
			}
			else if (serviceError != null && serviceError.StatusCode == System.Net.HttpStatusCode.NotFound)
			{
				// this isn't an error -- just a key that hasn't been saved yet
				error = null;
			}
			CloudDataStoreResult<byte[]> result = new CloudDataStoreResult<byte[]>
			{
				Response  = data,
				Exception = error
			};
			var callback = awsResult.state as CloudDataStoreCallback<byte[]>;
			callback(result);
		}

		#endregion

		#region Private methods

		static byte[] GetDataFromResult(AmazonServiceResult<GetObjectRequest, GetObjectResponse> result)
		{
			// Disposing the response releases its stream once all bytes have been read.
			using (var response = result.Response)
			{
				using (var reader = new BinaryReader(response.ResponseStream))
				{
					return ReadAllBytes(reader);
				}
			}
		}
		
		static byte[] ReadAllBytes(BinaryReader reader)
		{
			const int bufferSize = 1024;
			using (var ms = new MemoryStream())
			{
				byte[] buffer = new byte[bufferSize];
				int count;
				// Reads in 1024-byte chunks until Read returns 0; for example, 2500 bytes arrive
				// as 1024, 1024 and 452.
				while ((count = reader.Read(buffer, 0, buffer.Length)) != 0)
				{
					ms.Write(buffer, 0, count);
				}
				return ms.ToArray();
			}
		}

		static CloudDataInfo GetDataInfoFromResult(AmazonServiceResult<ListObjectsRequest, ListObjectsResponse> awsResult) 
		{
			CloudDataInfo info = null;
			var response = awsResult.Response;
			foreach (var s3Object in response.S3Objects)
			{
				// Only an exact key match counts as existing data; with no match the result is
				// null, so the caller gets neither info nor an error.
				if (s3Object.Key == awsResult.Request.Prefix)
				{
					// the object exists
					info = new CloudDataInfo
					{
						Size         = s3Object.Size,
						LastModified = s3Object.LastModified
					};
				}
			}
			return info;
		}

		#endregion
	}
}
