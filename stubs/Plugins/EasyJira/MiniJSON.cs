// Stand-in for EasyJira's MiniJSON: JSON text read into plain objects (Dictionary<string, object>, List<object>, string, long, double, bool, null).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnrealByte.MiniJSON
{
    public static class Json
    {
        /// <summary>The value the text holds; null when it is not JSON.</summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try { return Plain(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })); }
            catch (JsonException) { return null; }
        }

        private static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array: return token.Select(Plain).ToList();
                case JTokenType.Integer: return (long)token;
                case JTokenType.Float: return (double)token;
                case JTokenType.Boolean: return (bool)token;
                case JTokenType.Null: case JTokenType.Undefined: return null;
                default: return (string)token;
            }
        }
    }
}
