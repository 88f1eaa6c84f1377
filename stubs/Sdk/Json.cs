// Stand-ins for JsonFx (JsonReader, JsonWriter) and the MiniJSON extension methods (hashtableFromJson, toJson
// on Hashtable and ArrayList). The work is done by Newtonsoft.Json; MiniJSON's objects are Hashtable and
// ArrayList with numbers as double.
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        /// <summary>Members found in the text replace the object's defaults, lists included.</summary>
        public static T Deserialize<T>(string value) =>
            JsonConvert.DeserializeObject<T>(value, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
    }

    public static class JsonWriter
    {
        public static string Serialize(object value) => JsonConvert.SerializeObject(value);
    }
}

public static class MiniJsonExtensions
{
    public static Hashtable hashtableFromJson(this string json) => string.IsNullOrEmpty(json) ? null : Convert(JToken.Parse(json)) as Hashtable;

    public static string toJson(this Hashtable obj) => JsonConvert.SerializeObject(obj);
    public static string toJson(this ArrayList obj) => JsonConvert.SerializeObject(obj);

    static object Convert(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var h = new Hashtable();
                foreach (var p in ((JObject)token).Properties()) h[p.Name] = Convert(p.Value);
                return h;
            case JTokenType.Array: return new ArrayList(token.Select(Convert).ToList());
            case JTokenType.Integer:
            case JTokenType.Float: return token.Value<double>();
            case JTokenType.Boolean: return token.Value<bool>();
            case JTokenType.Null: return null;
            default: return token.Value<string>();
        }
    }
}
