/*
 * Decides, for each type EasyJson maps, which fields and properties are written and read, and
 * under which JSON names. GetSerializableMembers picks members through IsSerialized.
 * CreateProperty then makes each picked member readable, and writable by its own accessors.
 * CreateProperties renames members when the type asks for Pascal case. In extended mode,
 * CreateObjectContract makes a type that has its own SaveToJson be written through it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ZenneRex.EasyJson
{
    /// <summary>
    /// Decides which members EasyJson writes and reads, and under which names.
    /// </summary>
    internal class EasyJsonContractResolver : DefaultContractResolver
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly bool _extended;

        public EasyJsonContractResolver(bool extended)
        {
            _extended = extended;
        }

        /// <summary>
        /// Base classes are searched too, so options set on a base type apply to derived types; a
        /// type without the attribute gets 0.
        /// </summary>
        public static EasyJsonOption GetOptions(Type type)
        {
            var attribute = type.GetCustomAttribute<EasyJsonOptionsAttribute>(true);
            return attribute != null ? attribute.Options : 0;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            // From the type down to its bases, so that an override or a hiding member wins.
            var members = new List<MemberInfo>();
            var names = new HashSet<string>();
            for (Type type = objectType; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (MemberInfo member in type.GetMembers(InstanceMembers | BindingFlags.DeclaredOnly))
                {
                    // names.Add fails for a name already taken by a more derived type, so a base
                    // member of that name is skipped.
                    if (IsSerialized(objectType, member) && names.Add(member.Name))
                    {
                        members.Add(member);
                    }
                }
            }
            return members;
        }

        private static bool IsSerialized(Type objectType, MemberInfo member)
        {
            // Exclude wins when a member carries both attributes.
            if (member.IsDefined(typeof(EasyJsonExcludeAttribute), true))
            {
                return false;
            }
            bool included = member.IsDefined(typeof(EasyJsonIncludeAttribute), true);

            var field = member as FieldInfo;
            if (field != null)
            {
                return field.IsPublic || included;
            }

            var property = member as PropertyInfo;
            // Indexers and set-only properties are never written; methods, events and nested types
            // fall through to false.
            if (property != null && property.GetIndexParameters().Length == 0 && property.GetMethod != null)
            {
                // Structs (vectors, colours) are written by their fields only.
                return included || (!objectType.IsValueType && property.GetMethod.IsPublic);
            }
            return false;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            // Forced true so every member picked by IsSerialized is read, non-public ones
            // included.
            property.Readable = true;
            var propertyInfo = member as PropertyInfo;
            // SetMethod also returns a non-public setter, so a property with a private setter is
            // still filled when parsing; a readonly field is not.
            property.Writable = propertyInfo == null ? !((FieldInfo)member).IsInitOnly : propertyInfo.SetMethod != null;
            return property;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
            if ((GetOptions(type) & EasyJsonOption.MapMemberNamesUsingPascalCase) != 0)
            {
                foreach (JsonProperty property in properties)
                {
                    // Only the first letter changes: "maxHP" becomes "MaxHP".
                    property.PropertyName = char.ToUpperInvariant(property.UnderlyingName[0]) + property.UnderlyingName.Substring(1);
                }
            }
            return properties;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract contract = base.CreateObjectContract(objectType);
            // Without EasyJsonExtend registered the other resolver is used, so SaveToJson is
            // ignored.
            if (_extended && EasyJsonExtend.GetSaveToJson(objectType) != null)
            {
                contract.Converter = new SaveToJsonConverter();
            }
            return contract;
        }

        /// <summary>
        /// Writes an object through its own SaveToJson(EasyJsonWriter); reading stays with the
        /// member rules.
        /// </summary>
        private class SaveToJsonConverter : JsonConverter
        {
            /// <summary>
            /// False, so Newtonsoft reads these types by the member rules and never calls ReadJson.
            /// </summary>
            public override bool CanRead => false;

            public override bool CanConvert(Type objectType) => EasyJsonExtend.GetSaveToJson(objectType) != null;

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // The EasyJsonWriter wraps the same writer, so SaveToJson's output takes the
                // object's place in the surrounding JSON.
                EasyJsonExtend.GetSaveToJson(value.GetType()).Invoke(value, new object[] { new EasyJsonWriter(writer) });
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
