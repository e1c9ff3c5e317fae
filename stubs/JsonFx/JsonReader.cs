// Stand-in for JsonFx 1.x (JsonFx.Json.JsonReader), which no registry here serves: only the one
// member the SDK calls, handing the work on to Newtonsoft.Json.
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        /// <summary>
        /// Reads text into T; empty text or text that is not JSON gives null (default of T).
        /// </summary>
        public static T Deserialize<T>(string value)
        {
            if (string.IsNullOrEmpty(value))
                return default(T);

            try
            {
                return JsonConvert.DeserializeObject<T>(value);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }
}
