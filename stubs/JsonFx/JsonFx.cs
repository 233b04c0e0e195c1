// Stands in for the third-party JsonFx library (namespace JsonFx.Json): only JsonReader, which the
// scripts construct with a string and call Deserialize<T>() on. It hands on to Newtonsoft.Json and
// gives untyped values the shapes JsonFx gave them: objects as Dictionary<string, object>, arrays
// as typed arrays when every element has the same type (string[], int[], ...) else object[],
// whole numbers as int (long when too large), other numbers as double.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json {

	public class JsonReader {

		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			DateParseHandling = DateParseHandling.None,
			Converters = { new UntypedConverter() }
		};

		private string input;

		public JsonReader(string input) {
			this.input = input;
		}

		public T Deserialize<T>() {
			return JsonConvert.DeserializeObject<T>(input, settings);
		}

		/// <summary>
		/// Fills every value declared as object (dictionary values, array items, object fields).
		/// </summary>
		private class UntypedConverter : JsonConverter {

			public override bool CanConvert(Type objectType) {
				return objectType == typeof(object);
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
				return Convert(JToken.Load(reader));
			}

			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
				throw new NotSupportedException();
			}

			private static object Convert(JToken token) {
				switch(token.Type) {
				case JTokenType.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach(JProperty p in ((JObject)token).Properties()) {
						dict[p.Name] = Convert(p.Value);
					}
					return dict;
				case JTokenType.Array:
					JArray array = (JArray)token;
					object[] items = new object[array.Count];
					Type common = null;
					for(int i = 0; i < items.Length; i++) {
						items[i] = Convert(array[i]);
						Type t = (items[i] == null) ? typeof(object) : items[i].GetType();
						common = (common == null || common == t) ? t : typeof(object);
					}
					if(common == null || common == typeof(object)) {
						return items;
					}
					Array typed = Array.CreateInstance(common, items.Length);
					Array.Copy(items, typed, items.Length);
					return typed;
				case JTokenType.Integer:
					object number = ((JValue)token).Value;
					long whole;
					if(number is long) {
						whole = (long)number;
						if(whole >= int.MinValue && whole <= int.MaxValue) {
							return (int)whole;
						}
						return whole;
					}
					return number;
				case JTokenType.Float:
					return System.Convert.ToDouble(((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
				}
			}
		}
	}
}
