/*
 * Holds an HTTP response and parses one from a byte stream. Read drives the parse: it skips stray
 * CR and LF bytes, reads the status line, then the headers, then a chunked or length-delimited
 * body. All steps share one MemoryStream: _readLine appends each line to it, and _decodeToString
 * decodes the line and truncates it away again. After the headers the stream is therefore empty,
 * and only body bytes collect in it to become Payload. Malformed input throws HttpException with
 * BadResponseFormat, and FromException builds a response that carries only an error and the
 * originating request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace ZenneRex.Net.Http
{
    /// <summary>
    /// HTTP response object
    /// </summary>
    public interface IHttpResponse
    {
        /// <summary>
        /// HTTP version
        /// </summary>
        HttpVersion Version { get; }

        /// <summary>
        /// HTTP status code
        /// </summary>
        int StatusCode { get; }

        /// <summary>
        /// HTTP reason phrase
        /// </summary>
        string ReasonPhrase { get; }

        /// <summary>
        /// HTTP body
        /// </summary>
        byte[] Payload { get; }

        /// <summary>
        /// Exception occurs during send request, null if succeed, only client can set this property
        /// </summary>
        HttpException Exception { get; }

        /// <summary>
        /// Request object
        /// </summary>
        IHttpRequest OrignRequest { get; }
        
        /// <summary>
        /// Get HTTP header
        /// </summary>
        /// <param name="name">header name</param>
        /// <returns></returns>
        string GetHeader(string name);

        /// <summary>
        /// Get multipule value header
        /// </summary>
        /// <param name="name">header name</param>
        /// <returns></returns>
        string[] GetMultipleValuesHeader(string name);

        /// <summary>
        /// Get all headers
        /// </summary>
        /// <returns></returns>
        string[] GetHeaderNames();
    }
    
    /// <summary>
    /// HTTP response object
    /// </summary>
    internal class HttpResponse : IHttpResponse
    {
        /// <summary>
        /// constructor, users should use factory to create object
        /// </summary>
        internal HttpResponse(IHttpRequest request)
        {
            // -1 and None mark a response that has not been parsed; an error response built by
            // FromException keeps these values.
            Version = HttpVersion.None;
            StatusCode = -1;
            ReasonPhrase = null;
            Payload = null;
            Exception = null;

            OrignRequest = request;
            // _headers is created by _readHeaders, so the header accessors rely on Read having
            // run.
            _headers = null;
            _buffer = null;
            _readBuffer = null;
        }

        /// <summary>
        /// create exception response
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static HttpResponse FromException(IHttpRequest request, HttpException e)
        {
            HttpResponse rt = new HttpResponse(request);
            rt.Exception = e;
            return rt;
        }

        public HttpVersion Version
        {
            get;
            private set;
        }
        public int StatusCode
        {
            get;
            private set;
        }
        public string ReasonPhrase
        {
            get;
            private set;
        }
        public byte[] Payload
        {
            get;
            private set;
        }
        public HttpException Exception
        {
            get;
            private set;
        }
        public IHttpRequest OrignRequest
        {
            get;
            private set;
        }

        /// <summary>
        /// Get header value
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetHeader(string name)
        {
            string rt = null;
            // Names are looked up in lowercase, matching how AddHeader stores them, so lookups
            // ignore case.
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
            if (String.IsNullOrEmpty(s))
            {
                return new string[0];
            }
            // Splits the combined value on commas without trimming, so "a, b" gives "a" and " b".
            return s.Split(HttpParser.HEADER_VALUE_SEP);
        }

        public string[] GetHeaderNames()
        {
            string[] names = new string[_headers.Count];
            _headers.Keys.CopyTo(names, 0);
            return names;
        }

        /// <summary>
        /// Add header
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void AddHeader(string name, string value)
        {
            // Null values are ignored. An empty value is stored, but a later value replaces it
            // instead of being appended, because an empty old value counts as absent.
            if (value == null)
            {
                return;
            }
            name = name.ToLowerInvariant();
            string oldValue = null;
            _headers.TryGetValue(name, out oldValue);
            if (!String.IsNullOrEmpty(oldValue))
            {
                // Repeated headers merge: Vary: a followed by Vary: b stores "a,b".
                oldValue += HttpParser.HEADER_VALUE_SEP + value;
            }
            else
            {
                oldValue = value;
            }
            _headers[name] = oldValue;
        }

        /// <summary>
        /// Read response body from the input stream, then create HttpResponse object
        /// </summary>
        /// <param name="inStream">Input Stream</param>
        public void Read(Stream inStream)
        {
            if (_buffer == null)
            {
                // The buffer is allocated on first use and released at the end of Read, so each
                // Read starts from an empty buffer.
                _buffer = new MemoryStream(__DEFAULT_READ_BUFFER_SIZE);
            }

            _clearBuffer();

            // An end of stream here is reported as BadResponseFormat, which the connection's
            // worker retries on a fresh socket.
            int firstByte = _skipCRLF(inStream);
            if (firstByte < 0)
            {
                throw new HttpException(ErrorType.BadResponseFormat, "No data can be read, maybe connection is disconnected");
            }

            // stored first byte and remaining bytes in buffer
            _buffer.WriteByte((byte)firstByte); 
            // The byte consumed by _skipCRLF is already in the buffer, so the status line decoded
            // from offset 0 still starts with it.
            _readStatusLine(inStream);
            _readHeaders(inStream);
            // Chunked transfer encoding takes precedence over Content-Length when both are
            // present.
            if (_isChunkedBody())
            {
                _readChunkedBody(inStream);
            }
            else
            {
                // A missing Content-Length gives -1, which _readBody treats as
                // read-until-end-of-stream; its count is never below -1, so the size check bites
                // only when a length was given. Example: Content-Length 100 with the stream ending
                // after 60 bytes throws.
                int contentLength = _getContentLength();
                if (_readBody(inStream, contentLength) < contentLength)
                {
                    throw new HttpException(ErrorType.BadResponseFormat, "Inconsistent body data size");
                }
            }
            
            // The buffer now holds only body bytes, since each status and header line was
            // truncated away after decoding.
            Payload = _buffer.ToArray();
	        _buffer.Close();
            _buffer = null;
        }
        
        /// <summary>
        /// private methods and members
        /// </summary>
        private int _getContentLength() {
		    string value = GetHeader("content-length");
		    if (value == null) {
			    return -1;
		    }
		    int len = -1;
		    // A non-numeric value is rejected, while a negative parsed value behaves like a
		    // missing one in _readBody.
		    if (!Int32.TryParse(value, out len)) {
			    throw new HttpException(ErrorType.BadResponseFormat, "Bad Content-Length header value: " + value);
		    }
		    return len;
	    }
	
	    private bool _isChunkedBody() {
		    // Matches "chunked" case-insensitively as an exact element of the comma-joined list.
		    string[] values = GetMultipleValuesHeader("transfer-encoding");
		    foreach (string value in values) { 
			    if (String.Compare(value, "chunked", StringComparison.OrdinalIgnoreCase) == 0) {
				    return true;
			    }
		    }
		    return false;
	    }
        
	    private void _readChunkedBody(Stream inStream) {
		    // startPos marks the end of the body collected so far; each size line is appended
		    // there, decoded and truncated back, so only chunk data stays. Trace for 5, CRLF,
		    // hello, CRLF, 0, CRLF: size 5, five bytes appended, empty line, startPos 5; size 0
		    // then ends the loop with Payload hello.
		    int startPos = 0; /// separate trunks
		    while(true) {
			    if (_readLine(inStream) < 0) {
                    throw new HttpException(ErrorType.BadResponseFormat, "Fail to load length of chunked data");
			    }
			    string lstr = _decodeToString(startPos);
                int dataLength = -1;
                if (!Int32.TryParse(lstr, System.Globalization.NumberStyles.AllowHexSpecifier, 
				    System.Globalization.CultureInfo.InvariantCulture, out dataLength))
                {
                    throw new HttpException(ErrorType.BadResponseFormat, "Invalid length of chunked data: " + lstr);
                }
			    // A size of 0 ends the body, and the loop returns without reading further lines.
			    if (dataLength < 1) { // end
			        break;
			    }
			    // A short read means the stream ended inside a chunk.
			    if (dataLength != _readBody(inStream, dataLength)) {
				    throw new HttpException(ErrorType.BadResponseFormat, "Inconsistent chunked data size");
			    }
			    /// A collection of byte data blocks(chunked body) is ended by CRLF
			    if (_readLine(inStream) != 0) { 
			        // Reached when the line after the chunk data was not empty or the stream
			        // ended; _readLine returns 0 only for a bare CRLF.
			        throw new HttpException(ErrorType.BadResponseFormat, "Chunked data doesn't ends by CRLF");
			    }
			    startPos = (int)_buffer.Length;
		    }
	    }
        
        private void _readStatusLine(Stream inStream) {
            if (0 > _readLine(inStream)) {
                throw new HttpException(ErrorType.BadResponseFormat, "Status line not found");
            }
            // Example: "HTTP/1.1 200 OK" splits at its first two spaces into version HTTP/1.1,
            // code 200 and reason OK; everything after the second space, spaces included, is the
            // reason.
            string str = _decodeToString(0);
            int start = 0;
            int end = str.IndexOf(HttpParser.SP, start);
            if (end < 0) {
                throw new HttpException(ErrorType.BadResponseFormat, "Bad status line: " + str);
            }
            string vstr = str.Substring(start, end - start);
            for (int i = 0; i < HttpParser.VersionStrings.Length; i++) {
                if (vstr == HttpParser.VersionStrings[i]) {
                    Version = (HttpVersion)i;
                    break;
                }
            }
			// Version is still None from the constructor if no table entry matched.
			if (Version == HttpVersion.None) {
				throw new HttpException(ErrorType.BadResponseFormat, "Bad version: " + vstr);
			}
			
            start = ++end; // next non-space
            end = str.IndexOf(HttpParser.SP, start);
			// A status line with no second space, such as "HTTP/1.1 200", is rejected.
			if (end < 0) {
				throw new HttpException(ErrorType.BadResponseFormat, "Bad status line: " + str); 
			}
            string cstr = str.Substring(start, end - start);
            int code = -1;
            if (!Int32.TryParse(cstr, out code))
            {
                throw new HttpException(ErrorType.BadResponseFormat, "Bad status code: " + cstr);
            }
			StatusCode = code;

            start = ++end; // next non-space
            // A second space that ends the line leaves an empty reason phrase.
            if (start == str.Length)
            {
                ReasonPhrase = String.Empty;
                return;
            }
            ReasonPhrase = str.Substring(start, str.Length - start);
        }

        private void _readHeaders(Stream inStream)
        {
            if (_headers == null)
            {
                _headers = new Dictionary<string, string>();
            }
            else
            {
                _headers.Clear();
            }
            string str = null;
            // _readLine returns 0 on the blank line that ends the headers and -1 at end of stream;
            // both end the loop.
            while (_readLine(inStream) > 0)
            {
                str = _decodeToString(0);
                if (String.IsNullOrEmpty(str)) { // header end
                    break;
                }
                int sepIdx = str.IndexOf(HttpParser.HEADER_SEP, 0);
                if (sepIdx < 0)
                {
                    throw new HttpException(ErrorType.BadResponseFormat, "Bad header string: " + str);
                }
                // Example: "Content-Type : text/html " gives sepIdx 13, the name trimmed to
                // "Content-Type" and the value trimmed on both sides to "text/html".
                int endIdx = _trimString(str, sepIdx - 1, true); // trim right
                string name = str.Substring(0, endIdx + 1);
                sepIdx++;
                int startIdx = _trimString(str, sepIdx); // trim left
                // A value made only of whitespace leaves startIdx at the string length and is
                // stored as empty.
                if (startIdx < str.Length) {
                    endIdx = _trimString(str, str.Length - 1, true);
                    AddHeader(name, str.Substring(startIdx, endIdx + 1 - startIdx));
                }
                else
                {
                    AddHeader(name, String.Empty);
                }
            }
        }
        
        /// <summary>
        /// length == -1 indicates reading until end of stream
        /// </summary>
        /// <param name="inStream"></param>
        /// <param name="length"></param>
        private int _readBody(Stream inStream, int length){
            if (_readBuffer == null) {
                _readBuffer = new byte[__DEFAULT_READ_BUFFER_SIZE];
            }
            
            // -1 means no declared length, so reading runs until Read returns 0.
            if (length < 0) {
                length = Int32.MaxValue;
            }
            int bytesRead = 0;
            int toRead = 0;
            int n = 0;
            while (length > 0) {
                // Reads at most 512 bytes per call and appends them to the shared buffer; it
                // returns the count actually read so callers can detect a short body.
                toRead = Math.Min(length, __DEFAULT_READ_BUFFER_SIZE);
                if ( (n = inStream.Read(_readBuffer, 0, toRead)) > 0) {
                    _buffer.Write(_readBuffer, 0, n);
                    bytesRead += n;
                    length -= n;
                }
                else
                {
                    break;
                }
            }
            return bytesRead;
        }
        
        /// <summary>
        /// search CR, LF
        /// </summary>
        /// <returns>>=0: first character not CRLF, -1: end of stream</returns>
		private int _skipCRLF(Stream inStream) {
			int readInt = -1;
			while (true) {
				readInt = inStream.ReadByte();
				if (readInt < 0) {
					return readInt;
				}
				byte b = (byte)readInt;
				// Only CR and LF are skipped; the first other byte has already been consumed,
				// which is why Read writes it into the buffer itself.
				if (b != HttpParser.CR_BYTE && b != HttpParser.LF_BYTE) {
                    return readInt;
				}
			}
		}
        
        private int _trimString(string str, int startIdx, bool reverse = false) {
            // Scans forward, or backward when reverse is set, over tab, vertical tab and space. It
            // returns the first other index, or the bound (the length forward, -1 backward) when
            // only whitespace remains.
            int bound = reverse ? -1 : str.Length;
            int i = startIdx;
            char c;
            while (i != bound) {
                c = str[i];
                if (c == '\t' || c == '\v' || c == ' ') {
                    if (reverse)
                    {
                        i--;
                    }
                    else {
                        i++;
                    }
                }
                else {
                    return i;
                }
            }
            return i;
        }

	    /// <summary>
	    /// Read one line terminated by CRLF, discard CRLF
	    /// </summary>
	    /// <returns>-1: fail to find complete line, >=0 line length </returns>
	    private int _readLine(Stream inStream) {
            // Keeps the previous byte in c0 and the new one in c1, and writes c0 only once it is
            // known not to start a CRLF. Example: "OK" followed by CRLF writes O and K and returns
            // 2; a bare LF does not end a line.
            int readInt = inStream.ReadByte();
            if (readInt < 0) {
				return -1;
			}
			
			int size = 0;
			byte c0 = (byte)readInt;
			byte c1 = 0;
			while (true) {
			    readInt = inStream.ReadByte();
				// An end of stream before CRLF returns -1 and leaves the partial line in the
				// buffer.
				if (readInt < 0) {
					return -1;
				}
                c1 = (byte)readInt;
				if (c1 == HttpParser.LF_BYTE && c0 == HttpParser.CR_BYTE) {
                    // skip CR & LF
					return size;
				}
				
				_buffer.WriteByte(c0);
				size++;
				c0 = c1;
			}
		}
        
        private string _decodeToString(int start = 0) {
            // GetBuffer exposes the backing array, which can be longer than the data, so the byte
            // count comes from Length. The decoded bytes are then cut off by resetting position
            // and length to start.
            string rt = System.Text.Encoding.ASCII.GetString(_buffer.GetBuffer(), start, (int)_buffer.Length - start);
			_buffer.Seek(start, SeekOrigin.Begin);
			_buffer.SetLength(start);
			
			return rt;
        }

        private void _clearBuffer() {
            // Resets both position and length so the next write begins at offset 0.
            _buffer.Seek(0, SeekOrigin.Begin);
            _buffer.SetLength(0);
        }
        
        /// <summary>
        /// Keys are lowercase header names, and AddHeader joins repeated headers with commas.
        /// </summary>
        private Dictionary<string, string> _headers;
        /// <summary>
        /// Response data, include first line, headers, CRLF, body
        /// </summary>
        private MemoryStream _buffer;
        
        /// <summary>
        /// buffer to copy from input stream
        /// </summary>
        private byte[] _readBuffer;
        
        /// <summary>
        /// 512
        /// </summary>
        static readonly int __DEFAULT_READ_BUFFER_SIZE = 512;
    }
}
