// Stand-in for MiniJSON (MiniJSON.Json) and the Facebook SDK's copy (Facebook.MiniJSON.Json), handing on to System.Text.Json.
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
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Read(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> table = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) table[p.Name] = Read(p.Value);
					return table;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Read(item));
					return list;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long l;
					// MiniJSON reads any number without a '.' as a long, giving 0 when that parse
					// fails; this stub gives a double for exponents and out-of-range integers.
					if (e.GetRawText().IndexOfAny(new char[] { '.', 'e', 'E' }) == -1 && e.TryGetInt64(out l)) return l;
					return e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			MemoryStream ms = new MemoryStream();
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, obj);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) w.WriteNullValue();
			else if (v is string) w.WriteStringValue((string)v);
			else if (v is bool) w.WriteBooleanValue((bool)v);
			else if (v is IList)
			{
				w.WriteStartArray();
				foreach (object item in (IList)v) Write(w, item);
				w.WriteEndArray();
			}
			else if (v is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry de in (IDictionary)v)
				{
					w.WritePropertyName(de.Key.ToString());
					Write(w, de.Value);
				}
				w.WriteEndObject();
			}
			else if (v is char) w.WriteStringValue(v.ToString());
			else if (v is float) w.WriteNumberValue((float)v);
			else if (v is double) w.WriteNumberValue((double)v);
			else if (v is decimal) w.WriteNumberValue((decimal)v);
			else if (v is ulong) w.WriteNumberValue((ulong)v);
			else if (v is int || v is uint || v is long || v is sbyte || v is byte || v is short || v is ushort)
				w.WriteNumberValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			else w.WriteStringValue(v.ToString());
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json) { return global::MiniJSON.Json.Deserialize(json); }
	}
}
