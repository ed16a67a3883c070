using System;
using System.IO;
using Newtonsoft.Json;

namespace ZenneRex.EasyJson
{
    /// <summary>
    /// The company's JSON mapper. An object is written with its public fields and properties under
    /// their declared names, plus the non-public members marked [EasyJsonInclude] and minus those
    /// marked [EasyJsonExclude]; structs are written with their public fields only. A type may
    /// set [EasyJsonOptions] to change how it is written. Parsing and writing are done by
    /// Newtonsoft.Json.
    /// </summary>
    public static class EasyJson
    {
        private static readonly EasyJsonContractResolver _resolver = new EasyJsonContractResolver(false);
        private static readonly EasyJsonContractResolver _extendedResolver = new EasyJsonContractResolver(true);

        public static string ToJson(this object obj)
        {
            var options = obj != null ? EasyJsonContractResolver.GetOptions(obj.GetType()) : 0;
            var stringWriter = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            using (var jsonWriter = new JsonTextWriter(stringWriter))
            {
                jsonWriter.Formatting = (options & EasyJsonOption.PrettyPrint) != 0 ? Formatting.Indented : Formatting.None;
                CreateSerializer().Serialize(jsonWriter, obj);
            }
            return stringWriter.ToString();
        }

        /// <summary>
        /// Text that is not JSON, or that does not fit T, throws EasyJsonException.
        /// </summary>
        public static T ToObject<T>(this string json)
        {
            try
            {
                using (var jsonReader = new JsonTextReader(new StringReader(json)))
                {
                    return CreateSerializer().Deserialize<T>(jsonReader);
                }
            }
            catch (JsonException ex)
            {
                throw new EasyJsonException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Maps a piece of parsed JSON (for example a field left as EasyJsonData) onto T.
        /// </summary>
        public static T ToObject<T>(EasyJsonData data)
        {
            if (data == null)
            {
                return default(T);
            }

            try
            {
                return data.Token.ToObject<T>(CreateSerializer());
            }
            catch (JsonException ex)
            {
                throw new EasyJsonException(ex.Message, ex);
            }
        }

        internal static JsonSerializer CreateSerializer()
        {
            return JsonSerializer.Create(new JsonSerializerSettings
            {
                ContractResolver = EasyJsonExtend.IsRegistered ? _extendedResolver : _resolver,
                // Lists and dictionaries made by a constructor are replaced, not appended to.
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                DateParseHandling = DateParseHandling.DateTime,
                Culture = System.Globalization.CultureInfo.InvariantCulture,
            });
        }
    }
}
