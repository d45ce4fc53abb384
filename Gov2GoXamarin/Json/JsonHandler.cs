/*
 * Wraps Json.NET. Outgoing objects get camel-cased property names, while reading uses default
 * settings, which match names case-insensitively.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Gov2GoXamarin.Json
{
    public static class JsonHandler
    {
        public static string SerializeObject(object value)
        {
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };

            return JsonConvert.SerializeObject(value, serializerSettings);
        }

        public static T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }       

        /// <summary>
        /// The untyped overload returns Json.NET's own token objects for arbitrary JSON.
        /// </summary>
        public static object DeserializeObject(string value)
        {
            return JsonConvert.DeserializeObject(value);
        }        
    }
}
