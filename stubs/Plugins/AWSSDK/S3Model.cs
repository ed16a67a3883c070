// Stand-in for the AWS SDK for Unity's Amazon.S3.Model: the requests and responses of the calls that the cloud save makes.
using System;
using System.Collections.Generic;
using System.IO;

namespace Amazon.S3.Model
{
    public class PostObjectRequest
    {
        public string Bucket { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// Read to its end and closed by the upload.
        /// </summary>
        public Stream InputStream { get; set; }
        public string ContentType { get; set; }
    }

    public class PostObjectResponse
    {
    }

    public class ResponseHeaderOverrides
    {
        public string CacheControl { get; set; }
    }

    public class GetObjectRequest
    {
        public GetObjectRequest()
        {
            ResponseHeaderOverrides = new ResponseHeaderOverrides();
        }

        public string BucketName { get; set; }
        public string Key { get; set; }
        public ResponseHeaderOverrides ResponseHeaderOverrides { get; set; }
    }

    public class GetObjectResponse : IDisposable
    {
        public Stream ResponseStream { get; internal set; }

        public void Dispose()
        {
            if (ResponseStream != null)
            {
                ResponseStream.Dispose();
            }
        }
    }

    public class ListObjectsRequest
    {
        public string BucketName { get; set; }
        public string Prefix { get; set; }
    }

    public class ListObjectsResponse
    {
        public ListObjectsResponse()
        {
            S3Objects = new List<S3Object>();
        }

        public List<S3Object> S3Objects { get; private set; }
    }

    public class S3Object
    {
        public string Key { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Local time, as the SDK gives it.
        /// </summary>
        public DateTime LastModified { get; set; }
    }
}
