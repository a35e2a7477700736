// Stand-in of MiniJSON, handing on to System.Text.Json: objects as Dictionary<string,object>, arrays as List<object>, integral numbers as long, others as double; invalid JSON gives null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (var doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
					return Read(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) dict[p.Name] = Read(p.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in e.EnumerateArray()) list.Add(Read(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				case JsonValueKind.Number:
					string raw = e.GetRawText();
					long l;
					if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (var stream = new MemoryStream())
			{
				using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) { w.WriteNullValue(); return; }
			if (v is string s) { w.WriteStringValue(s); return; }
			if (v is bool b) { w.WriteBooleanValue(b); return; }
			if (v is char c) { w.WriteStringValue(c.ToString()); return; }
			if (v is IDictionary d)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry kv in d) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
				w.WriteEndObject();
				return;
			}
			if (v is IList list)
			{
				w.WriteStartArray();
				foreach (var item in list) Write(w, item);
				w.WriteEndArray();
				return;
			}
			// Enums are written as their underlying number here, whereas MiniJSON writes an enum's
			// name as a string.
			if (v is Enum) v = Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()));
			switch (v)
			{
				// NaN and infinities are written as quoted strings, whereas MiniJSON writes them
				// unquoted.
				case float f: if (float.IsNaN(f) || float.IsInfinity(f)) w.WriteStringValue(f.ToString(CultureInfo.InvariantCulture)); else w.WriteNumberValue(f); return;
				case double x: if (double.IsNaN(x) || double.IsInfinity(x)) w.WriteStringValue(x.ToString(CultureInfo.InvariantCulture)); else w.WriteNumberValue(x); return;
				case decimal m: w.WriteNumberValue(m); return;
				case ulong u: w.WriteNumberValue(u); return;
				case long _: case int _: case short _: case sbyte _: case uint _: case ushort _: case byte _:
					w.WriteNumberValue(Convert.ToInt64(v)); return;
			}
			w.WriteStringValue(v.ToString());
		}
	}
}
