/*
 * Reads files from the current profile's data folder, or from a full path, and turns JSON text
 * into objects with EasyJson. When the result implements IDataValidate, it is checked before being
 * returned. ReadJson turns every failure into default(T), logging all failures except a missing
 * file. ReadJsonByString lets parse errors and failed validation reach the caller.
 */
using System;
using System.IO;
using ZenneRex.EasyJson;

namespace ZenneRex.DataManager
{
    public class LocalDataReader : DataReader
    {
        public LocalDataReader(bool encrypted) : base(encrypted)
        {

        }

        /// <summary>
        /// Parse errors are not caught here, and a failed Validate throws ZenneRexDataException
        /// with the whole input string in its message.
        /// </summary>
        public static T ReadJsonByString<T>(string str)
        {
            T t = default(T);
            t = EasyJson.EasyJson.ToObject<T>(str);

            // The catch only covers ZenneRexDataNotFoundException, which Validate itself may
            // throw. An object whose Validate throws it is returned as parsed.
            try
            {
                var jsonData = t as IDataValidate;
                if (jsonData != null)
                {
                    if (!jsonData.Validate())
                    {
                        throw new ZenneRexDataException("Call ReadJsonByString ,string contains invalid data:\n" + str);
                    }
                }
            }
            catch (ZenneRexDataNotFoundException)
            {

            }
            return t;
        }

        public static T ReadJson<T>(string fileName, System.Text.Encoding encoding, bool encrypted)
        {
            T t = default(T);

            // A missing file is returned silently as default(T). Any other failure, including
            // invalid data, is logged and also gives default(T), so callers cannot tell the cases
            // apart.
            try
            {
                DataReader reader = new LocalDataReader(encrypted);
                using (reader)
                {
                    // The one-argument overload resolves the name under LocalDataPath.
                    reader.OpenStream(fileName);
                    string json = reader.ReadText(encoding);

                    t = EasyJson.EasyJson.ToObject<T>(json);
                    var jsonData = t as IDataValidate;
                    if (jsonData != null)
                    {
                        if (!jsonData.Validate())
                        {
                            throw new ZenneRexDataException(fileName + " contains invalid data");
                        }
                    }
                }
            }
            catch(ZenneRexDataNotFoundException)
            {

            }
            catch (Exception e)
            {
                t = default(T);
                UnityEngine.Debug.LogException(e);
            }

            return t;
        }

        public Stream OpenStream(string name, bool isFullPath)
        {
            // Closes any stream left open by an earlier call. Resetting _disposed afterwards makes
            // the instance usable again.
            Dispose();
            _disposed = false;
            string path = name;

            // When isFullPath is true, the name is used as given, for example an absolute path
            // outside the data folder.
            if(!isFullPath)
            {
                path = DataManager.LocalDataPath + name;
            }
            

            if (!File.Exists(path))
            {
                throw new ZenneRexDataNotFoundException(path + " doesn't exist");
            }

            // Opened read-only, so a missing file has already been ruled out by the check above.
            _innerStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            return _innerStream;
        }

        public override Stream OpenStream(string name)
        {
            return OpenStream(name,false);
        }
    }
}
