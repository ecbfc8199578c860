// Stand-in for the fastJSON library (not served by NuGet): the members the app calls, handing on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace fastJSON
{
	public static class JSON
	{
		/// <summary>
		/// Parses JSON text into Dictionary&lt;string,object&gt;, List&lt;object&gt;, long, double, string, bool or null.
		/// </summary>
		public static object Parse(string json)
		{
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
			{
				return ToPlain(JToken.ReadFrom(reader));
			}
		}

		public static string ToJSON(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		private static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var map = new Dictionary<string, object>();
					foreach (var property in ((JObject)token).Properties())
					{
						map[property.Name] = ToPlain(property.Value);
					}
					return map;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (var item in (JArray)token)
					{
						list.Add(ToPlain(item));
					}
					return list;
				case JTokenType.Integer:
					return token.Value<long>();
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Boolean:
					return token.Value<bool>();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return token.Value<string>();
			}
		}
	}
}
