/*
 * Serializes a request into HTTP/1.1 wire format on a stream and passes response parsing to
 * HttpResponse. The string tables are indexed by enum value, so MethodStrings must follow the
 * HttpMethod order (POST, GET) and VersionStrings must follow the HttpVersion order.
 */
using System;
using System.Text;
using System.IO;

namespace ZenneRex.Net.Http
{
    internal static class HttpParser
    {
        public static readonly string[] VersionStrings = { "HTTP/1.1" };
        public static readonly string[] MethodStrings = { "POST", "GET" };

        /// <summary>
        /// \r, \n
        /// </summary>
        public static readonly byte CR_BYTE = 13;
        public static readonly byte LF_BYTE = 10;
        public static readonly char CR_CHAR = '\r';
        public static readonly char LF_CHAR = '\n';
        /// <summary>
        /// space character
        /// </summary>
        public static readonly char SP = ' ';
        public static readonly char HEADER_SEP = ':';
        
        public static readonly char HEADER_VALUE_SEP = ',';
        #region public methods
        /// <summary>
        /// Write request object to outStream according to HTTP protocol
        /// </summary>
        /// <param name="request">Request object</param>
        /// <param name="outStream">Output Stream</param>
        public static void WriteStream(IHttpRequest request, System.IO.Stream outStream)
        {
            StringBuilder sb = new StringBuilder(256);
            // Start-line
            sb.Append(MethodStrings[(int)request.Method]).Append(SP)
                .Append(request.RequestUri.PathAndQuery).Append(SP)
                .Append(VersionStrings[(int)request.Version]).Append(CR_CHAR).Append(LF_CHAR);
            
            // headers
            foreach (string headerName in request.GetHeaderNames())
            {
                sb.Append(headerName).Append(HEADER_SEP).Append(request.GetHeader(headerName)).Append(CR_CHAR).Append(LF_CHAR);
            }
            
            // CRLF
            sb.Append(CR_CHAR).Append(LF_CHAR);
            // ASCII encoding replaces any non-ASCII character in the path or header values with a
            // question mark.
            byte[] head = System.Text.Encoding.ASCII.GetBytes(sb.ToString());

            outStream.Write(head, 0, head.Length);
            outStream.Flush();
            // The body bytes follow the head unchanged, and Content-Length is present only if the
            // request's SetPayload added it.
            if (request.Payload != null)
            {
                outStream.Write(request.Payload, 0, request.Payload.Length);
                outStream.Flush();
            }
        }

        public static IHttpResponse ReadStream(System.IO.Stream inStream, IHttpRequest request)
        {
            // Malformed input makes Read throw an HttpException with BadResponseFormat, and that
            // exception passes through to the caller.
            HttpResponse rt = new HttpResponse(request);
            rt.Read(inStream);
            return rt;
        }
        #endregion
    }
}
