using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenneRex.EasyJson
{
    /// <summary>
    /// A piece of parsed JSON kept as it is, for members whose shape depends on the message (the
    /// player data, a cheat result, a server event) and for reading single values by name.
    /// </summary>
    [JsonConverter(typeof(EasyJsonDataConverter))]
    public class EasyJsonData
    {
        internal EasyJsonData(JToken token)
        {
            Token = token;
        }

        internal JToken Token { get; private set; }

        /// <summary>
        /// Text that is not JSON throws EasyJsonException.
        /// </summary>
        public static EasyJsonData Load(string json)
        {
            try
            {
                return Wrap(JToken.Parse(json));
            }
            catch (JsonException ex)
            {
                throw new EasyJsonException(ex.Message, ex);
            }
        }

        /// <summary>
        /// The member with this name, or null when this is not an object, the name is missing or
        /// its value is null.
        /// </summary>
        public EasyJsonData this[string name]
        {
            get
            {
                var obj = Token as JObject;
                return obj != null ? Wrap(obj[name]) : null;
            }
        }

        /// <summary>
        /// A value's text ("1", "true", "abc"); for an object or array, its JSON.
        /// </summary>
        public string Data
        {
            get
            {
                var value = Token as JValue;
                if (value == null)
                {
                    return Token.ToString(Formatting.None);
                }
                if (value.Type == JTokenType.Boolean)
                {
                    return (bool)value.Value ? "true" : "false";
                }
                return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
        }

        public override string ToString()
        {
            return Token.ToString(Formatting.None);
        }

        private static EasyJsonData Wrap(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? null : new EasyJsonData(token);
        }

        private class EasyJsonDataConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(EasyJsonData);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return Wrap(JToken.ReadFrom(reader));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                ((EasyJsonData)value).Token.WriteTo(writer);
            }
        }
    }
}
