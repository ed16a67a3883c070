using System;
using System.IO;
using Newtonsoft.Json;

namespace ZenneRex.EasyJson
{
    /// <summary>
    /// Writes JSON token by token: the caller opens objects and arrays, names members and writes
    /// values; ToString gives the text written so far. Enums are written as numbers, as EasyJson
    /// writes them.
    /// </summary>
    public class EasyJsonWriter
    {
        private readonly StringWriter _text;
        private readonly JsonWriter _writer;

        public EasyJsonWriter()
        {
            _text = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            _writer = new JsonTextWriter(_text);
        }

        /// <summary>
        /// Writes into a JSON stream that EasyJson is writing (an object's own SaveToJson).
        /// </summary>
        internal EasyJsonWriter(JsonWriter writer)
        {
            _writer = writer;
        }

        public void WriteObjectStart()
        {
            _writer.WriteStartObject();
        }

        public void WriteObjectEnd()
        {
            _writer.WriteEndObject();
        }

        public void WriteArrayStart()
        {
            _writer.WriteStartArray();
        }

        public void WriteArrayEnd()
        {
            _writer.WriteEndArray();
        }

        public void WriteName(string name)
        {
            _writer.WritePropertyName(name);
        }

        public void WriteValue(string value)
        {
            _writer.WriteValue(value);
        }

        public void WriteValue(int value)
        {
            _writer.WriteValue(value);
        }

        public void WriteValue(float value)
        {
            _writer.WriteValue(value);
        }

        public void WriteValue(bool value)
        {
            _writer.WriteValue(value);
        }

        public void WriteValue(Enum value)
        {
            _writer.WriteValue(Convert.ToInt64(value));
        }

        public override string ToString()
        {
            _writer.Flush();
            return _text != null ? _text.ToString() : base.ToString();
        }
    }
}
