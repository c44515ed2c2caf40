// Stand-in for the MiniJSON helper: Json.Deserialize turns JSON text into dictionaries, lists, strings, longs, doubles, bools and nulls; Newtonsoft.Json parses.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return Plain(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
        }

        private static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(property => property.Name, property => Plain(property.Value));
                case JTokenType.Array:
                    return token.Select(Plain).ToList();
                case JTokenType.Integer:
                    return (long)token;
                case JTokenType.Float:
                    return (double)token;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
