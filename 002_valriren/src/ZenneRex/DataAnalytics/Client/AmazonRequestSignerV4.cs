/*
 * Signs an AmazonHttpRequest with AWS Signature Version 4 and writes the result into its
 * Authorization header. Sign stamps X-Amz-Date and the optional security-token header, then
 * removes any old Authorization. It hashes a canonical request built from method, path, sorted
 * headers and payload hash, and joins that hash with the algorithm, timestamp and credential scope
 * into a string to sign. A key derived by chained HMAC-SHA256 over date, region, service and
 * "aws4_request" signs that string. AmazonServiceCredential holds the keys that the clients
 * refresh before each call.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;

namespace ZenneRex.DataAnalytics.Client
{
	class AmazonRequestSignerV4
	{
		private static readonly string					CREDENTIAL_SUFFIX = "aws4_request";
		private static readonly string					HASH_ALORGRITHM = "AWS4-HMAC-SHA256";
		private static readonly string					KEY_PREFIX = "AWS4";

		/// <summary>
		/// The date and token headers are set before canonicalization so that they fall among the
		/// signed headers. The old Authorization header is removed first so that a reused request
		/// never signs its previous signature. A single timestamp feeds the header, the scope and
		/// the key, so all three agree even if the call crosses midnight UTC.
		/// </summary>
		public static void Sign(
			AmazonHttpRequest request,
			AmazonServiceCredential credential)
		{
			DateTime timestamp = DateTime.UtcNow;
			request.SetHeader(
				AmazonCommonConst.X_AMZ_DATE_HEADER,
				timestamp.ToString(AmazonCommonConst.ISO8601_DATETIME_BASIC_FMT, CultureInfo.InvariantCulture));
			if(!string.IsNullOrEmpty(credential.SecurityToken))
			{
				request.SetHeader(
					AmazonCommonConst.X_AMZ_SECURITY_TOKEN_HEADER,
					credential.SecurityToken);
			}
			request.RemoveHeader(AmazonCommonConst.AUTHORIZATION_HEADER);

			string serviceName = credential.ServiceName;
			string credentialScope =
				_getCredentialScope(timestamp, credential.Region, serviceName);
			string headerNames;
			string canonicalRequestSignedString =
				_buildCanonicalRequestSignedString(request, out headerNames);
			StringBuilder sb = new StringBuilder();
			sb.Append(HASH_ALORGRITHM).Append("\n")
				.Append(timestamp.ToString(AmazonCommonConst.ISO8601_DATETIME_BASIC_FMT, CultureInfo.InvariantCulture)).Append("\n")
				.Append(credentialScope).Append("\n")
				.Append(canonicalRequestSignedString);
			byte[] derivedKey = _deriveKey(timestamp, serviceName, credential);
			string stringToSign = sb.ToString();
			string signature = _byteToHexString(_sign(stringToSign, derivedKey));
			request.SetHeader(
				AmazonCommonConst.AUTHORIZATION_HEADER,
				_buildSignatureHeader(credential, credentialScope, headerNames, signature));
		}

		private static string _getCredentialScope(
			DateTime timestamp,
			string region,
			string serviceName)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(timestamp.ToString(AmazonCommonConst.ISO8601_DATE_BASIC_FMT, CultureInfo.InvariantCulture))
				.Append("/").Append(region).Append("/").Append(serviceName).Append("/")
				.Append(CREDENTIAL_SUFFIX);
			return sb.ToString();
		}

		/// <summary>
		/// Canonical request lines are method, escaped path, empty query, header block, signed
		/// names and payload hash. The header block already ends in "\n", so a blank line follows
		/// it. The method returns the lowercase hex SHA-256 of the whole text.
		/// </summary>
		private static string _buildCanonicalRequestSignedString(
			AmazonHttpRequest request,
			out string headerNames)
		{
			string headers;
			_getSigningHeaders(request, out headers, out headerNames);
			string payloadHash = _sign(request.Payload);
			StringBuilder sb = new StringBuilder();
			sb.Append(request.Method).Append("\n")
				.Append(_getResourcePath(request.RequestUri)).Append("\n")
				.Append(_getQueryParameters(request.RequestUri)).Append("\n")
				.Append(headers).Append("\n")
				.Append(headerNames).Append("\n")
				.Append(payloadHash);
			return _sign(sb.ToString());
		}

		/// <summary>
		/// Escapes the absolute path; a root request keeps "/" as its path.
		/// </summary>
		private static string _getResourcePath(Uri requestUri)
		{
			string path = requestUri.AbsolutePath;
			return Uri.EscapeUriString(path);
		}

		/// <summary>
		/// Returns an empty string, so the canonical request has an empty query line.
		/// </summary>
		private static string _getQueryParameters(Uri requestUri)
		{
			return string.Empty;
		}

		/// <summary>
		/// Trims and lowercases header names, then orders them with the SortedDictionary's default
		/// string comparer. Names that collide after lowercasing keep the last value read. For
		/// example, "X-Amz-Date" and "Content-Type" give "content-type:v1\nx-amz-date:v2\n" and
		/// "content-type;x-amz-date". Sign sets X-Amz-Date before this runs, so at least one name
		/// is always present for the trailing-semicolon removal.
		/// </summary>
		private static void _getSigningHeaders(
			AmazonHttpRequest request,
			out string headers,
			out string headerNames)
		{
			string[] reqHeaderNames = request.GetHeaderNames();
			SortedDictionary<string, string> reqHeaders = new SortedDictionary<string, string>();
			foreach(string name in reqHeaderNames)
			{
				reqHeaders[name.Trim().ToLowerInvariant()] = request.GetHeader(name);
			}

			StringBuilder headersBuilder = new StringBuilder();
			StringBuilder namesBuilder = new StringBuilder();
			foreach(KeyValuePair<string, string> pair in reqHeaders)
			{
				headersBuilder.Append(pair.Key).Append(":").Append(pair.Value).Append("\n");
				namesBuilder.Append(pair.Key).Append(";");
			}
			namesBuilder.Remove(namesBuilder.Length - 1, 1);
			headers = headersBuilder.ToString();
			headerNames = namesBuilder.ToString();
		}

		/// <summary>
		/// Produces "AWS4-HMAC-SHA256 Credential=&lt;access
		/// key&gt;/&lt;date&gt;/&lt;region&gt;/&lt;service&gt;/aws4_request, SignedHeaders=a;b,
		/// Signature=&lt;hex&gt;".
		/// </summary>
		private static string _buildSignatureHeader(
			AmazonServiceCredential credential,
			string credentialScope,
			string headerNames,
			string signature)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(HASH_ALORGRITHM).Append(" ")
				.Append("Credential=").Append(credential.AccessKey).Append("/")
				.Append(credentialScope).Append(",")
				.Append(" SignedHeaders=").Append(headerNames).Append(",")
				.Append(" Signature=").Append(signature);
			return sb.ToString();
		}

		/// <summary>
		/// Writes two lowercase hex digits per byte, so 0x0A becomes "0a" and a 32-byte hash
		/// becomes 64 characters.
		/// </summary>
		private static string _byteToHexString(byte[] data)
		{
			StringBuilder sb = new StringBuilder(data.Length * 2);
			for(int i = 0; i < data.Length; i++)
			{
				sb.Append(data[i].ToString("x2", CultureInfo.InvariantCulture));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns raw HMAC bytes so they can serve as the next key in the derivation chain or be
		/// hex-encoded as the final signature.
		/// </summary>
		private static byte[] _sign(string data, byte[] key)
		{
			HMAC hmac = new HMACSHA256(key);
			return hmac.ComputeHash(Encoding.UTF8.GetBytes(data));
		}

		private static string _sign(string data)
		{
			HashAlgorithm hash = HashAlgorithm.Create("SHA-256");
			return _byteToHexString(hash.ComputeHash(Encoding.UTF8.GetBytes(data)));
		}

		private static string _sign(byte[] data)
		{
			HashAlgorithm hash = HashAlgorithm.Create("SHA-256");
			return _byteToHexString(hash.ComputeHash(data));
		}

		/// <summary>
		/// Prefixes the secret with "AWS4", then runs four HMAC rounds, each keyed by the previous
		/// output: the date (not the full timestamp), region, service and the scope suffix. The
		/// region comes from the credential; the service name is passed in.
		/// </summary>
		private static byte[] _deriveKey(DateTime timestamp, string serviceName, AmazonServiceCredential credential)
		{
			byte[] key = Encoding.UTF8.GetBytes(KEY_PREFIX + credential.SecretKey);
			key = _sign(timestamp.ToString(AmazonCommonConst.ISO8601_DATE_BASIC_FMT, CultureInfo.InvariantCulture), key);
			key = _sign(credential.Region, key);
			key = _sign(serviceName, key);
			key = _sign(CREDENTIAL_SUFFIX, key);
			return key;
		}
	}

	public class AmazonServiceCredential
	{
		public AmazonServiceCredential()
		{
			AccessKey = null;
			SecretKey = null;
			SecurityToken = null;
			ServiceName = null;
			Region = null;
		}

		public string					AccessKey { get; private set; }
		public string					SecretKey { get; private set; }
		public string					SecurityToken { get; private set; }
		public string					ServiceName { get; private set; }
		public string					Region { get; private set; }

		/// <summary>
		/// Replaces the access key, secret and token together. Service name and region are left as
		/// they are.
		/// </summary>
		public void UpdateCredential(string accessKey, string secretKey, string securityToken)
		{
			AccessKey = accessKey;
			SecretKey = secretKey;
			SecurityToken = securityToken;
		}
	}
}
