using System;
using System.Collections.Generic;

namespace ZenneRex.Net.Http
{
    /// <summary>
    /// HTTP method
    /// </summary>
    public enum HttpMethod
    {
        /// <summary>
        /// Order is the index into HttpParser.MethodStrings.
        /// </summary>
        POST,
        GET,
        None
    }

    /// <summary>
    /// HTTP version
    /// </summary>
    public enum HttpVersion
    {
	    /// <summary>
	    /// Order is the index into HttpParser.VersionStrings; None marks a version not yet parsed.
	    /// </summary>
	    V1_1,
        None
    }
    
    /// <summary>
    /// HTTP request, it's prepared by HttpClient object
    /// </summary>
	public interface IHttpRequest
	{
        /// <summary>
        /// HTTP method: POST or GET
        /// </summary>
        HttpMethod Method { get; }

        /// <summary>
        /// Absolute HTTP URL
        /// </summary>
        Uri RequestUri { get; }
    
        /// <summary>
        /// HTTP version
        /// </summary>
        HttpVersion Version { get; }

        /// <summary>
        /// HTTP body
        /// </summary>
        byte[] Payload { get; }

        /// <summary>
        /// Is HTTPS connection
        /// </summary>
        bool IsHttps { get; }

        /// <summary>
        /// Should ignore certificate error
        /// </summary>
        bool IgnoreCertificateError { get; set; }

        /// <summary>
        /// Timeout of request, include connect + send + receive
        /// </summary>
        TimeSpan SendTimeout { get; set; }

        /// <summary>
        /// User state object
        /// </summary>
        Object UserState { get; set; }

        /// <summary>
        /// Set HTTP header, this method will overwrite header array with same name
        /// </summary>
        /// <param name="name">Header name</param>
        /// <param name="value">Header value</param>
        void SetHeader(string name, string value);

        /// <summary>
        /// Add HTTP header value, multipule values will be stored in one header(NAME:value1,value2,value3)
        /// </summary>
        /// <param name="name">Header name</param>
        /// <param name="value">Header value</param>
        void AddHeader(string name, string value);

        /// <summary>
        /// Get header value
        /// </summary>
        /// <param name="name">Header name</param>
        /// <returns>Value of nameed header, return null if no header has specific name</returns>
        string GetHeader(string name);

        /// <summary>
        /// Get multipule header value array
        /// </summary>
        /// <param name="name">Header name</param>
        /// <returns>header values</returns>
        string[] GetMultipleValuesHeader(string name);

        /// <summary>
        /// Remove specific headers
        /// </summary>
        /// <param name="name">header name</param>
        void RemoveHeader(string name);

        /// <summary>
        /// Get all headers
        /// </summary>
        /// <returns>All singular headers, multiple values stored in one header, can be parsed by GetMultipleValuesHeader() method</returns>
        string[] GetHeaderNames();

        /// <summary>
        /// Set HTTP payload
        /// </summary>
        /// <param name="data">Payload data</param>
        void SetPayload(byte[] data);
	}
	
	
	/// <summary>
	/// The internal implementation class for HttpRequest
	/// </summary>
	internal class HttpRequest : IHttpRequest
	{
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="method">method</param>
        /// <param name="uri">uri</param>
        /// <param name="version">version</param>
        public HttpRequest(HttpMethod method, Uri uri, HttpVersion version)
        {
            Method = method;
            RequestUri = uri;
            Version = version;
            // CreateRequest admits only http and https, so anything not https here is plain http.
            IsHttps = (uri.Scheme.ToLowerInvariant() == "https");
            Payload = null;
            IgnoreCertificateError = false;

            // One minute by default, covering connect, send and receive as a single wait.
            SendTimeout = TimeSpan.FromMinutes(1);

            _headers = new Dictionary<string, string>();
        }


        public HttpMethod Method
        {
            get;
            private set;
        }
        public Uri RequestUri
        {
            get;
            private set;
        }
        public HttpVersion Version
        {
            get;
            private set;
        }

        public bool IsHttps
        {
            get;
            private set;
        }
        public byte[] Payload
        {
            get;
            private set;
        }

        public object UserState
        {
            get;
            set;
        }

        public bool IgnoreCertificateError
        {
            get;
            set;
        }
        public TimeSpan SendTimeout
        {
            get;
            set;
        }
        
        /// <summary>
        /// Set http header
        /// </summary>
        /// <param name="name">header's name</param>
        /// <param name="value">header's value</param>
        public void SetHeader(string name, string value) {
			// Keys are lower-cased so lookups ignore case. Any earlier value is replaced,
			// comma-joined values included.
			_headers[name.ToLowerInvariant()] = value;
		}

        /// <summary>
        /// add value with name, multipule values will be concatenated with comma, should not be used in threaded environment
        /// 
        /// RFC 1945: Multiple message-header fields with the same field-name may be present in a
        /// message if and only if the entire field-value for that header field is
        /// defined as a comma-separated list [i.e., #(values)].  It must be
        /// possible to combine the multiple header fields into one "field-name:
        /// field-value" pair, without changing the semantics of the message, by
        /// appending each subsequent field-value to the first, each separated by a
        /// comma.
        /// </summary>
        /// <param name="name">Header name</param>
        /// <param name="value">Header value</param>
        public void AddHeader(string name, string value)
        {
			// A null value is ignored. An empty stored value counts as absent, so
			// AddHeader("a","") followed by AddHeader("a","x") gives "x".
			if (value == null) { 
				return; 
			}
			name = name.ToLowerInvariant();
			string oldValue = null;
			_headers.TryGetValue(name, out oldValue); 
			if (!String.IsNullOrEmpty(oldValue)) {
				// For example "gzip" then "br" gives "gzip,br".
				oldValue += HttpParser.HEADER_VALUE_SEP + value;
			} else {
				oldValue = value;
			}
			_headers[name] = oldValue;
		}

        /// <summary>
        /// Get header value
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetHeader(string name)
        {
            string rt = null;
            _headers.TryGetValue(name.ToLowerInvariant(), out rt);
            return rt;
        }

        /// <summary>
        /// Get multipule values of one header
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string[] GetMultipleValuesHeader(string name)
        {
            string s = null;
			_headers.TryGetValue(name.ToLowerInvariant(), out s);
			if (String.IsNullOrEmpty(s)) {
				return new string[0];
			}
			// Parts are not trimmed, so "a, b" gives "a" and " b".
			return s.Split(HttpParser.HEADER_VALUE_SEP);
		}
        
        public void RemoveHeader(string name)
        {
            _headers.Remove(name.ToLowerInvariant());
        }

        public string[] GetHeaderNames()
        {
            string[] names = new string[_headers.Count];
			// Names follow dictionary enumeration order, which is also the order WriteStream sends
			// them.
			_headers.Keys.CopyTo(names, 0);
			return names;
		}

        public void SetPayload(byte[] data)
        {
            Payload = data;
            // data must not be null. Its length becomes the header, e.g. 5 bytes give "5",
            // replacing any earlier value.
            _headers["content-length"] = data.Length.ToString();
        }

        /// <summary>
        /// Headers, header name in lower case is key, value is header's value
        /// </summary>
		private Dictionary<string, string> _headers;
    }
}
