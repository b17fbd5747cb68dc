/*
 * Stand-in for Codeplex.Data.DynamicJson, a small library that reads JSON into dynamic objects and
 * writes objects out as JSON. Only what the library uses is here; the JSON itself is read and
 * written by Newtonsoft.Json. A JSON object or array is a DynamicJson, members are read as dynamic
 * members, and other values come back as plain .NET values (string, bool, long, double, null).
 */
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Codeplex.Data
{
    public class DynamicJson : DynamicObject
    {
        // A JObject or a JArray.
        private readonly JToken token;

        /// <summary>An empty JSON object: it has no members and a foreach over it runs no times.</summary>
        public DynamicJson()
        {
            token = new JObject();
        }

        private DynamicJson(JToken token)
        {
            this.token = token;
        }

        /// <summary>
        /// Reads JSON text: an object or array as a DynamicJson, anything else as its plain value.
        /// Strings stay strings, even ones that look like dates.
        /// </summary>
        public static dynamic Parse(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return wrap(JToken.ReadFrom(reader));
            }
        }

        /// <summary>
        /// Writes obj as compact JSON. Any enumerable other than a string is written as an array,
        /// so a dictionary becomes [{"Key":…,"Value":…},…]; other objects are written with their
        /// public properties.
        /// </summary>
        public static string Serialize(object obj)
        {
            return toToken(obj).ToString(Formatting.None);
        }

        /// <summary>Whether this JSON object has a member of that name.</summary>
        public bool IsDefined(string name)
        {
            JObject obj = token as JObject;
            return obj != null && obj.Property(name) != null;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = null;
            JObject obj = token as JObject;
            if (obj == null)
            {
                return false;
            }
            JProperty property = obj.Property(binder.Name);
            if (property == null)
            {
                return false;
            }
            result = wrap(property.Value);
            return true;
        }

        /// <summary>
        /// Lets foreach run over the JSON: an array gives its elements, an object gives
        /// KeyValuePair&lt;string, object&gt; for its members.
        /// </summary>
        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = null;
            if (!binder.Type.IsAssignableFrom(typeof(List<object>)))
            {
                return false;
            }
            List<object> items = new List<object>();
            JObject obj = token as JObject;
            if (obj != null)
            {
                foreach (JProperty property in obj.Properties())
                {
                    items.Add(new KeyValuePair<string, object>(property.Name, wrap(property.Value)));
                }
            }
            else
            {
                foreach (JToken item in token)
                {
                    items.Add(wrap(item));
                }
            }
            result = items;
            return true;
        }

        private static object wrap(JToken token)
        {
            if (token is JObject || token is JArray)
            {
                return new DynamicJson(token);
            }
            JValue value = token as JValue;
            return value != null ? value.Value : null;
        }

        private static JToken toToken(object obj)
        {
            if (obj == null)
            {
                return JValue.CreateNull();
            }
            DynamicJson json = obj as DynamicJson;
            if (json != null)
            {
                return json.token.DeepClone();
            }
            if (obj is System.IConvertible)
            {
                return JToken.FromObject(obj);
            }
            IEnumerable items = obj as IEnumerable;
            if (items != null)
            {
                JArray array = new JArray();
                foreach (object item in items)
                {
                    array.Add(toToken(item));
                }
                return array;
            }
            JObject result = new JObject();
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    result[property.Name] = toToken(property.GetValue(obj, null));
                }
            }
            return result;
        }
    }
}
