// Stand-in for the game server's client SDK (GameSparks): GS answers each request from a folder of reply files; GSData reads a reply.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        // The server's replies: <EVENT_KEY>.<first attribute>.json or <EVENT_KEY>.json for a LogEventRequest, else <RequestName>.json.
        public static string ServerFolder = Environment.GetEnvironmentVariable("GAMESPARKS_SERVER_DIR") ?? Path.Combine(AppContext.BaseDirectory, "server");

        public static void Disconnect()
        {
            Host.Log("[GameSparks] Disconnect");
        }

        internal static void Send(string request, string eventKey, JObject attributes, Action<JObject> deliver)
        {
            Host.Log(string.Format("[GameSparks] {0} {1}{2}", request, eventKey == null ? "" : eventKey + " ", attributes.ToString(Formatting.None)));
            string path = Path.Combine(ServerFolder, (eventKey ?? request) + ".json");
            JProperty first = attributes.Properties().FirstOrDefault();
            if (eventKey != null && first != null)
            {
                string own = Path.Combine(ServerFolder, eventKey + "." + (string)first.Value + ".json");
                if (File.Exists(own))
                {
                    path = own;
                }
            }

            JObject reply;
            if (File.Exists(path))
            {
                reply = (JObject)JToken.ReadFrom(new JsonTextReader(new StringReader(File.ReadAllText(path))) { DateParseHandling = DateParseHandling.None });
                Fill(reply, attributes);
            }
            else
            {
                reply = new JObject { ["error"] = new JObject { ["error"] = "timeout" } };
            }
            Host.Post(() => deliver(reply));
        }

        // A string "$NAME" becomes the request's attribute NAME, with its type.
        private static void Fill(JToken token, JObject attributes)
        {
            foreach (JToken child in token.Children().ToList())
            {
                Fill(child, attributes);
            }
            string text = token.Type == JTokenType.String ? (string)token : null;
            if (text != null && text.StartsWith("$") && attributes[text.Substring(1)] != null)
            {
                token.Replace(attributes[text.Substring(1)].DeepClone());
            }
        }
    }

    public class GSData
    {
        private readonly JObject data;

        internal GSData(JObject data)
        {
            this.data = data;
        }

        public string JSON
        {
            get { return data.ToString(Formatting.None); }
        }

        public int? GetInt(string key) { return (int?)data[key]; }
        public long? GetLong(string key) { return (long?)data[key]; }
        public float? GetFloat(string key) { return (float?)data[key]; }
        public bool? GetBoolean(string key) { return (bool?)data[key]; }
        public string GetString(string key) { return (string)data[key]; }

        public List<string> GetStringList(string key)
        {
            JArray list = data[key] as JArray;
            return list == null ? null : list.Select(item => (string)item).ToList();
        }

        public GSData GetGSData(string key)
        {
            JObject item = data[key] as JObject;
            return item == null ? null : new GSData(item);
        }

        public List<GSData> GetGSDataList(string key)
        {
            JArray list = data[key] as JArray;
            return list == null ? null : list.Select(item => new GSData((JObject)item)).ToList();
        }
    }
}
