// Replacement for the Facebook SDK's Facebook.MiniJSON.Json, on System.Text.Json. Deserialize
// gives Dictionary<string, object> for objects, List<object> for arrays, long for whole numbers,
// double for other numbers, string, bool and null; it gives null for text that is not JSON.
// Serialize writes dictionaries, lists, strings, bools, null, numbers and enums (as numbers);
// any other value is written as the string of its ToString().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Read(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
					return list;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long l;
					if (e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping, SkipValidation = true }))
					Write(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			if (value == null) { w.WriteNullValue(); return; }
			if (value is string s) { w.WriteStringValue(s); return; }
			if (value is bool b) { w.WriteBooleanValue(b); return; }
			if (value is char c) { w.WriteStringValue(c.ToString()); return; }
			if (value is IDictionary dict)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in dict)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
				return;
			}
			if (value is IList list)
			{
				w.WriteStartArray();
				foreach (object item in list) Write(w, item);
				w.WriteEndArray();
				return;
			}
			// An enum is written here as its number, unlike Facebook's MiniJSON, which has no enum
			// case and writes an enum as the quoted string of its ToString(), that is, its name.
			if (value is Enum) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
			if (value is float f) { WriteDouble(w, f, f.ToString("R", CultureInfo.InvariantCulture)); return; }
			if (value is double d) { WriteDouble(w, d, d.ToString("R", CultureInfo.InvariantCulture)); return; }
			if (value is decimal m) { w.WriteNumberValue(m); return; }
			if (value is ulong ul) { w.WriteNumberValue(ul); return; }
			if (value is int || value is uint || value is long || value is short || value is ushort || value is byte || value is sbyte)
			{
				w.WriteNumberValue(Convert.ToInt64(value));
				return;
			}
			w.WriteStringValue(value.ToString());
		}

		static void WriteDouble(Utf8JsonWriter w, double d, string text)
		{
			// NaN and infinities become null here; MiniJSON appends their "R" text (such as NaN)
			// as a bare value.
			if (double.IsNaN(d) || double.IsInfinity(d)) { w.WriteNullValue(); return; }
			w.WriteRawValue(text, true);
		}
	}
}
