using Newtonsoft.Json.Linq;

namespace GALNOREL.ClientData.Services
{
    public static class JsonService
    {
        /// <summary>
        /// Parses a JSON object for dynamic access, e.g. json.data.rows; a missing member reads as null.
        /// </summary>
        public static dynamic Deserialize(string json)
        {
            return JObject.Parse(json);
        }
    }
}
