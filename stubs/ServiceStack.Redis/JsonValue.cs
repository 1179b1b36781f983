// Stand-in for the JSON text the Redis clients of ServiceStack keep values in. Each object carries its type
// ($type), so a value read back as an interface (ICacheObject) comes back as what was stored; properties that are
// not public but have a setter are kept too, and a property of type object keeps the type of its value.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using StackExchange.Redis;

namespace ServiceStack.Redis
{
    internal static class JsonValue
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Objects,
            ContractResolver = new StoredPropertiesResolver(),
        };

        internal static string Write<T>(T value) => JsonConvert.SerializeObject(value, typeof(T), Settings);

        internal static T Read<T>(RedisValue text) => text.IsNull ? default : JsonConvert.DeserializeObject<T>(text, Settings);

        private sealed class StoredPropertiesResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = base.CreateProperties(type, memberSerialization);
                // explicit interface members (dotted names) are not the object's own data
                foreach (var info in type.GetProperties(BindingFlags.Instance | BindingFlags.NonPublic)
                    .Where(p => p.GetMethod != null && p.SetMethod != null && p.GetIndexParameters().Length == 0 && !p.Name.Contains('.')))
                {
                    var property = CreateProperty(info, memberSerialization);
                    property.Readable = true;
                    properties.Add(property);
                }
                return properties;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (member is PropertyInfo info && info.SetMethod != null)
                {
                    property.Writable = true;
                }
                if (property.PropertyType == typeof(object))
                {
                    property.Converter = new TypedValueConverter();
                }
                return property;
            }
        }

        /// <summary>Writes a value of a property of type object as {"Type": ..., "Value": ...}.</summary>
        private sealed class TypedValueConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(object);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("Type");
                writer.WriteValue(value.GetType().AssemblyQualifiedName);
                writer.WritePropertyName("Value");
                serializer.Serialize(writer, value);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                var stored = JObject.Load(reader);
                return stored["Value"].ToObject(Type.GetType((string)stored["Type"], true), serializer);
            }
        }
    }
}
