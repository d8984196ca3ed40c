/*
 * Serializes a UnityEngine.Vector2 by first converting it to a JSON token. An object token gets an
 * extra leading property, Keys, that lists which of x and y it holds. Any other token is written
 * unchanged. Reading is turned off, so deserialization does not use this converter.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonDotNet.Extras.CustomConverters {
    /// <summary>
    /// Used to serialize an unsupported type (Vector2).
    /// </summary>
    public class Vector2Converter : JsonConverter {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            var t = JToken.FromObject(value);

            if (t.Type != JTokenType.Object) {
                t.WriteTo(writer);
            }
            else {
                var o = (JObject)t;
                var keys = o.Properties().Where(p => p.Name == "x" || p.Name == "y").Select(p => p.Name).ToList();
                // AddFirst puts Keys before every other property, for example ["x","y"] for a
                // vector that has both fields.
                o.AddFirst(new JProperty("Keys", new JArray(keys)));
                o.WriteTo(writer);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            throw new NotImplementedException("Unnecessary because CanRead is false. The type will skip the converter.");
        }

        public override bool CanRead {
            get { return false; }
        }

        public override bool CanConvert(Type objectType) {
            // Matches only the exact Vector2 type, not any related type.
            return objectType == typeof(UnityEngine.Vector2);
        }
    }
}
