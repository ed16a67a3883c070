/*
 * Wraps a finished HTTP exchange and sorts it into success or a ResultType that callers use to
 * decide whether to retry. Success is fixed in the constructor from the transport exception and
 * the status code. The body is decoded lazily. ErrorInfo reads the error code from a transport
 * exception or from the JSON body, and ResultType then maps that code through _ResultMapper.
 * Subclasses add service-specific codes to that table in their own constructors, which run after
 * this one has filled the shared entries.
 */
using System;
using System.Text;
using System.Collections.Generic;
using ZenneRex.EasyJson;
using ZenneRex.Net.Http;

namespace ZenneRex.DataAnalytics.Client
{
	abstract class AmazonHttpResponse
	{
		/// <summary>
		/// Only a status from 200 to 299 with no transport exception counts as success; a 304 or
		/// any 1xx counts as failure.
		/// </summary>
		public AmazonHttpResponse(IHttpResponse resp)
		{
			Success = 
				resp.Exception == null && resp.StatusCode > 199 && resp.StatusCode < 300;

			_httpResponse = resp;
			_content = null;
			_errorType = null;
			_errorMessage = null;

			_ResultMapper = new Dictionary<string, ResultType>();
			_ResultMapper["IncompleteSignature"] = ResultType.InvalidRequest;
			_ResultMapper["InternalFailure"] = ResultType.ServiceError;
			_ResultMapper["InvalidAction"] = ResultType.InvalidRequest;
			_ResultMapper["InvalidClientTokenId"] = ResultType.InvalidAuthentication;
			_ResultMapper["InvalidParameterCombination"] = ResultType.InvalidRequest;
			_ResultMapper["InvalidParameterValue"] = ResultType.InvalidRequest;
			_ResultMapper["InvalidQueryParameter"] = ResultType.InvalidRequest;
			_ResultMapper["MalformedQueryString"] = ResultType.InvalidRequest;
			_ResultMapper["MissingAction"] = ResultType.InvalidRequest;
			_ResultMapper["MissingAuthenticationToken"] = ResultType.InvalidAuthentication;
			_ResultMapper["MissingParameter"] = ResultType.InvalidRequest;
			_ResultMapper["OptInRequired"] = ResultType.InvalidAuthentication;
			_ResultMapper["RequestExpired"] = ResultType.Retry;
			_ResultMapper["ServiceUnavailable"] = ResultType.Retry;
			_ResultMapper["Throttling"] = ResultType.Retry;
			_ResultMapper["ValidationException"] = ResultType.InvalidRequest;
			_ResultMapper["AccessDeniedException"] = ResultType.InvalidAuthentication;
		}

		public bool				Success { get; private set; }

		/// <summary>
		/// Decodes the payload as UTF-8 on first read and caches the text. It stays null while the
		/// payload is null, so later reads try to decode again.
		/// </summary>
		public string			Content
		{
			get
			{
				if(_content == null && _httpResponse.Payload != null)
				{
					_content = Encoding.UTF8.GetString(_httpResponse.Payload);
				}

				return _content;
			}
		}

		/// <summary>
		/// Returns null on success, otherwise "type: message". A transport exception takes
		/// precedence over the body. The body is expected to be JSON with a "__type" string and an
		/// optional "message". If parsing or the "__type" lookup throws, the type becomes "Unknown"
		/// and the message becomes the exception text. The type is cached after the first failed
		/// read.
		/// </summary>
		public string			ErrorInfo
		{
			get
			{
				if(Success)
				{
					return null;
				}

				if(_errorType == null)
				{
					if(_httpResponse.Exception != null)
					{
						_errorType = _httpResponse.Exception.Type.ToString();
						_errorMessage = _httpResponse.Exception.ToString();
					}
					else
					{
						try
						{
							EasyJsonData jData = EasyJsonData.Load(Content);
							_errorType = jData["__type"].Data;
							EasyJsonData msg = jData["message"];
							if(msg != null)
							{
								_errorMessage = msg.Data;
							}
						}
						catch(Exception e)
						{
							_errorType = "Unknown";
							_errorMessage = e.ToString();
						}
					}
				}

				return string.Format("{0}: {1}", _errorType, _errorMessage);
			}
		}

		/// <summary>
		/// ErrorInfo must be read first because it fills _errorType for the table lookup below. For
		/// example, a body whose __type is "Throttling" gives Retry. A code that is not in the
		/// table, "Unknown" included, gives ResultType.Unknown.
		/// </summary>
		public ResultType		ResultType
		{
			get
			{
				if(ErrorInfo == null)
				{
					return ResultType.OK;
				}

				if(_httpResponse.Exception != null)
				{
					// Any transport error other than a network failure or a timeout is treated as
					// retryable.
					switch(_httpResponse.Exception.Type)
					{
					case Net.Http.ErrorType.NetworkError:
						return ResultType.NetworkError;
					case Net.Http.ErrorType.Timeout:
						return ResultType.Timeout;
					default:
						return ResultType.Retry;
					}
				}

				if(_ResultMapper.ContainsKey(_errorType))
				{
					return _ResultMapper[_errorType];
				}

				return ResultType.Unknown;
			}
		}

		/// <summary>
		/// Table that maps service error codes to results. It is protected so that subclasses can
		/// add or override entries after the base constructor runs.
		/// </summary>
		protected Dictionary<string, ResultType> _ResultMapper;

		private IHttpResponse	_httpResponse;
		private string			_content;
		private string			_errorType;
		private string			_errorMessage;
	}
}
