/*
 * Declares an asynchronous cloud storage contract in which save, load and info queries each report
 * through a generic callback carrying a typed result, plus a developer authentication contract
 * that reports its state to an Action.
 */
using System;
using System.IO;

namespace ZenneRex.Cloud
{
    public interface CloudDataStore
    {
        void SaveAsync(string identifier, byte[] data, CloudDataStoreCallback<object> callback);
        void SaveAsync(string identifier, Stream dataInputStream, CloudDataStoreCallback<object> callback);
        void LoadAsync(string identifier, CloudDataStoreCallback<byte[]> callback);
        void GetInfoAsync(string identifier, CloudDataStoreCallback<CloudDataInfo> callback);
    }

    public delegate void CloudDataStoreCallback<T>(CloudDataStoreResult<T> result);
}

namespace ZenneRex.Cloud.AWS
{
    public interface DeveloperAuthentication
    {
        void Authenticate(Action<DeveloperAuthenticationState> callback);
    }
}
