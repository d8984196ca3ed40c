using Newtonsoft.Json;

namespace Assets.Scripts.Framework.Util
{
    /// <summary>
    /// Json.NET with its default settings: DateTime keeps its kind (ISO 8601), enums are numbers,
    /// dictionary keys are strings, and [JsonConstructor]/[JsonIgnore] on the saved types apply.
    /// </summary>
    public static class Json
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
