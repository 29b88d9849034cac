using Newtonsoft.Json;

namespace Plugin.App.Extensions
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Объект из JSON
        /// </summary>
        public static T GetObjectFromJson<T>(this string json) => JsonConvert.DeserializeObject<T>(json);

        /// <summary>
        /// Объект в JSON
        /// </summary>
        public static string ToJson(this object value, Formatting formatting) => JsonConvert.SerializeObject(value, formatting);
    }
}
