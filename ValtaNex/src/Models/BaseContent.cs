/*
 * Parses a JSON object string once, then reads top-level values by key as a string or an array; a
 * missing key gives null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ValtaNex.Models
{
    public class BaseContent
    {
        private JObject content;

        public BaseContent(string json) {
            content = JObject.Parse(json);
        }

        public string Get(string key) {
            return (string)content[key];
        }

        public JArray GetArray(string key) {
            return (JArray)content[key];
        }
    }
}
