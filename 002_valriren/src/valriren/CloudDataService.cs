/*
 * Syncs one compressed save archive between the local data folder and a cloud store reached with
 * Cognito credentials. GetInfoAsync packs local data into a temporary archive and asks the store
 * for the remote copy's time and size. UploadAsync sends the archive, and DownloadAsync fetches
 * it, unpacks it over local data and reloads DataManager. Each public call parks the caller's
 * callback in a field that a private handler reads when the store answers, so a second call of the
 * same kind made before the first returns replaces the first caller's callback.
 */
using Amazon.CognitoIdentity;
using Amazon.S3;
using ZenneRex.Cloud;
using ZenneRex.Cloud.AWS;
using ZenneRex.DataManager;
using System;
using System.IO;
using UnityEngine;

namespace valriren
{
    public class CloudDataService : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to wake; any later instance destroys its own GameObject, so
        /// every caller shares this one.
        /// </summary>
        public static CloudDataService Instance { get; private set; }

        /// <summary>
        /// One name serves both as the temporary archive's file name and as the key passed to the
        /// store, so the local and remote copies match by name.
        /// </summary>
        private static readonly string __DATA_ARCHIVE_FILE_NAME = "UserData.dat";

        /// <summary>
        /// These settings are read only when AWSCredentials and DataStore are first built; changing
        /// them afterwards does not affect the cached objects.
        /// </summary>
        public string cognitoIdentityPoolId;
        public string cognitoRegion = "us-east-1";
        public int cognitoTokenDuration = 86400;
        public string s3Bucket;
        public string s3Region = "us-east-1";
        public string s3Prefix;

        private CloudDataServiceCallback _getInfoCallback2;
        private CloudDataServiceCallback _downloadCallback2;
        private CloudDataServiceCallback _uploadCallback2;

        private string _fullPath;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                ObjectExtend.DontDestroyOnLoad(gameObject);

                Amazon.AWSConfigs.LoggingConfig.LogResponses = Amazon.ResponseLoggingOption.Always;
                UnityThreadHelper.EnsureHelper();
                // MinValue and zero remain in place until GetInfoAsync or a download fills them
                // in.
                CloudLastModifiedTime = DateTime.MinValue;
                CloudDataLength = 0;

                LocalLastModifiedTime = DateTime.MinValue;
                LocalDataLength = 0;

                _fullPath = DataManager.TemporaryDataPath + __DATA_ARCHIVE_FILE_NAME;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        public DateTime CloudLastModifiedTime { get; private set; }
        public DateTime LocalLastModifiedTime { get; private set; }

        public long CloudDataLength { get; private set; }
        public long LocalDataLength { get; private set; }

        private CognitoAWSCredentials _awsCredentials;
        private CloudDataStore _dataStore;

        /// <summary>
        /// Built on first access with a LoginAuthentication provider, then reused for the life of
        /// the service.
        /// </summary>
        public CognitoAWSCredentials AWSCredentials
        {
            get
            {
                if (_awsCredentials == null)
                {
                    _awsCredentials = new DeveloperAuthenticatedCredentials(cognitoIdentityPoolId,
                    Amazon.RegionEndpoint.GetBySystemName(cognitoRegion), new LoginAuthentication());
                }

                return _awsCredentials;
            }
        }

        internal CloudDataStore DataStore
        {
            get
            {
                // Built lazily on top of AWSCredentials, so the first store call also creates the
                // credentials.
                if (_dataStore == null)
                {
                    _dataStore = new AmazonS3DataStore(AWSCredentials, s3Bucket, s3Prefix,
                    Amazon.RegionEndpoint.GetBySystemName(s3Region));
                }

                return _dataStore;
            }
        }
        
        public void GetInfoAsync(CloudDataServiceCallback callback)
        {
            // Compression runs synchronously before the request starts, and it is the only place
            // in this class that builds the archive from local data; UploadAsync reads the archive
            // by name rather than compressing again.
            CompressionUtil.Compress(DataManager.LocalDataPath, _fullPath);

            LocalLastModifiedTime = DataManager.LocalDataLastModifiedTime;
            // LocalDataLength is the compressed archive's size, the same kind of figure as
            // CloudDataLength, which is the size of the uploaded archive.
            LocalDataLength = new FileInfo(_fullPath).Length;

            _getInfoCallback2 = callback;
            DataStore.GetInfoAsync(__DATA_ARCHIVE_FILE_NAME, _getInfoCallback);


        }

        public void UploadAsync(CloudDataServiceCallback callback)
        {
            // The whole archive is read into a byte array first, so disposing the reader at the
            // end of this block leaves the pending save unaffected.
            using(DataReader temporaryDataReader = new TemporaryDataReader(false))
            {
                temporaryDataReader.OpenStream(__DATA_ARCHIVE_FILE_NAME);
                var result = temporaryDataReader.ReadBytes();
                _uploadCallback2 = callback;
                DataStore.SaveAsync(__DATA_ARCHIVE_FILE_NAME, result, _uploadCallback);
            }
        }

        public void DownloadAsync(CloudDataServiceCallback callback)
        {
            _downloadCallback2 = callback;
            DataStore.LoadAsync(__DATA_ARCHIVE_FILE_NAME, _downloadCallback);
        }

        private void _downloadCallback(CloudDataStoreResult<byte[]> result)
        {
            // On a store error the callback fails with its message and nothing on disk is touched.
            if (result.Exception != null)
            {
                _downloadCallback2.Invoke(false, result.Exception.Message);
            }
            else
            {
                try
                {
                    if (result.Response != null)
                    {
                        // The archive is overwritten with the downloaded bytes and closed before
                        // Decompress reads it.
                        using (DataWriter temporaryDataWriter = new TemporaryDataWriter(false))
                        {
                            temporaryDataWriter.OpenStream(__DATA_ARCHIVE_FILE_NAME, true);
                            temporaryDataWriter.WriteBytes(result.Response);
                        }
                        CompressionUtil.Decompress(_fullPath, DataManager.LocalDataPath);

                        // After the reload, the local time is set to the cloud time from the last
                        // GetInfoAsync (DateTime.MinValue if none has run), so the next
                        // GetInfoAsync sees matching times unless the remote copy changed.
                        DataManager.Reload();
                        DataManager.LocalDataLastModifiedTime = CloudLastModifiedTime;

                        _downloadCallback2.Invoke(true, null);
                    }
                    else
                    {
                        _downloadCallback2.Invoke(false, "Empty data");
                    }
                }
                catch (Exception e)
                {
                    _downloadCallback2.Invoke(false, e.Message);
                }
            }
        }

        private void _uploadCallback(CloudDataStoreResult<object> result)
        {
            if (result.Exception != null)
            {
                _uploadCallback2.Invoke(false, result.Exception.Message);
            }
            else
            {
                _uploadCallback2.Invoke(true, null);
            }
        }

        private void _getInfoCallback(CloudDataStoreResult<CloudDataInfo> result)
        {
            if (result.Exception != null)
            {
                _getInfoCallback2.Invoke(false, result.Exception.Message);
            }
            else
            {
                // A successful reply with no info still reports success but leaves the cloud time
                // and size unchanged.
                if (result.Response != null)
                {
                    CloudLastModifiedTime = result.Response.LastModified.ToUniversalTime();
                    CloudDataLength = result.Response.Size;
                }

                _getInfoCallback2.Invoke(true, null);
            }
        }
    }
}
