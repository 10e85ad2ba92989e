// Stand-in for the JavaScriptObject, JavaScriptArray and JavaScriptConvert types of the old
// Newtonsoft.Json API, which the served Newtonsoft.Json 13 no longer has. The JSON work is handed
// on to Newtonsoft.Json 13.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json
{
    /// <summary>
    /// A JSON object: names mapped to values.
    /// </summary>
    public class JavaScriptObject : Dictionary<string, object>
    {
    }

    /// <summary>
    /// A JSON array.
    /// </summary>
    public class JavaScriptArray : List<object>
    {
    }

    public static class JavaScriptConvert
    {
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Gives JavaScriptObject, JavaScriptArray, string, bool or null, and numbers as int where
        /// they fit, else long or double.
        /// </summary>
        public static object DeserializeObject(string value)
        {
            using (var reader = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None })
            {
                return ToObject(JToken.ReadFrom(reader));
            }
        }

        private static object ToObject(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JavaScriptObject();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        obj[property.Name] = ToObject(property.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    var array = new JavaScriptArray();
                    foreach (JToken item in (JArray)token)
                    {
                        array.Add(ToObject(item));
                    }
                    return array;
                case JTokenType.Integer:
                    var number = ((JValue)token).Value;
                    if (number is long && (long)number >= int.MinValue && (long)number <= int.MaxValue)
                    {
                        return (int)(long)number;
                    }
                    return number;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
