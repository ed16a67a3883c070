// Stand-in for the AWS SDK for Unity's AmazonS3Client: keeps the objects that it is given in a local folder (persistentDataPath/AmazonS3/<bucket>/<key>) and lists and returns them.
using System;
using System.IO;
using System.Net;
using System.Threading;
using Amazon.Runtime;
using Amazon.S3.Model;
using UnityEngine;

namespace Amazon.S3
{
    public class AmazonS3Config : ClientConfig
    {
    }

    /// <summary>
    /// Each call gets the credentials first, then works on the folder on a worker thread, trying
    /// again up to Config.MaxErrorRetry times on an input/output error, and answers through
    /// UnityThreadHelper's dispatcher on the main thread. A missing object is a 404
    /// AmazonServiceException.
    /// </summary>
    public class AmazonS3Client
    {
        private readonly AWSCredentials m_Credentials;
        private readonly string m_Root;

        /// <summary>
        /// The region argument is ignored in this stub, unlike the AWS SDK, which sends each
        /// request to that region's endpoint.
        /// </summary>
        public AmazonS3Client(AWSCredentials credentials, RegionEndpoint region)
        {
            m_Credentials = credentials;
            Config = new AmazonS3Config();
            m_Root = Path.Combine(Application.persistentDataPath, "AmazonS3");
        }

        public AmazonS3Config Config { get; private set; }

        public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback, AsyncOptions options)
        {
            Run(request, callback, options, () =>
            {
                string path = GetPath(request.Bucket, request.Key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (Stream input = request.InputStream)
                {
                    using (FileStream output = File.Create(path))
                    {
                        input.CopyTo(output);
                    }
                }
                return new PostObjectResponse();
            });
        }

        public void GetObjectAsync(GetObjectRequest request, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback, AsyncOptions options)
        {
            Run(request, callback, options, () =>
            {
                string path = GetPath(request.BucketName, request.Key);
                if (!File.Exists(path))
                {
                    throw new AmazonServiceException("The specified key does not exist.", HttpStatusCode.NotFound);
                }
                return new GetObjectResponse { ResponseStream = new MemoryStream(File.ReadAllBytes(path)) };
            });
        }

        /// <summary>
        /// Lists the objects of the bucket whose keys start with the prefix.
        /// </summary>
        public void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback, AsyncOptions options)
        {
            Run(request, callback, options, () =>
            {
                ListObjectsResponse response = new ListObjectsResponse();
                string bucket = Path.Combine(m_Root, request.BucketName);
                // A missing bucket gives an empty listing in this stub, unlike S3, which answers
                // with a NoSuchBucket error.
                if (!Directory.Exists(bucket))
                {
                    return response;
                }
                string prefix = request.Prefix ?? string.Empty;
                // Every matching file is listed at once in the file system's order, unlike S3,
                // which returns keys in ascending order and at most a thousand per call.
                foreach (string path in Directory.GetFiles(bucket, "*", SearchOption.AllDirectories))
                {
                    string key = Path.GetRelativePath(bucket, path).Replace(Path.DirectorySeparatorChar, '/');
                    if (key.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        FileInfo file = new FileInfo(path);
                        response.S3Objects.Add(new S3Object { Key = key, Size = file.Length, LastModified = file.LastWriteTime });
                    }
                }
                return response;
            });
        }

        private string GetPath(string bucket, string key)
        {
            return Path.Combine(m_Root, bucket, key.Replace('/', Path.DirectorySeparatorChar));
        }

        private void Run<TRequest, TResponse>(TRequest request, AmazonServiceCallback<TRequest, TResponse> callback, AsyncOptions options, Func<TResponse> operation)
        {
            object state = options == null ? null : options.State;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                TResponse response = default(TResponse);
                Exception exception = null;
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        m_Credentials.GetCredentials();
                        response = operation();
                        exception = null;
                        break;
                    }
                    catch (IOException e)
                    {
                        exception = e;
                        if (attempt >= Config.MaxErrorRetry)
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        break;
                    }
                }
                ResponseLoggingOption logging = AWSConfigs.LoggingConfig.LogResponses;
                if (logging == ResponseLoggingOption.Always || (logging == ResponseLoggingOption.OnError && exception != null))
                {
                    Debug.Log("AmazonS3Client " + typeof(TRequest).Name + ": " + (exception == null ? "OK" : exception.Message));
                }
                UnityThreadHelper.Dispatcher.Dispatch(() => callback(new AmazonServiceResult<TRequest, TResponse>(request, response, exception, state)));
            });
        }
    }
}
