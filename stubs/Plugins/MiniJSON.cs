// Stand-in for MiniJSON and MiniJsonExtensions (prime31 plug-in, Hashtable flavour): JSON text to and from Hashtable / ArrayList / double / string / bool / null.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
	// Objects come back as Hashtable, arrays as ArrayList, numbers as double; null when the text is not JSON.
	public static object jsonDecode(string json)
	{
		if (json == null)
			return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
				return Convert(document.RootElement);
		}
		catch (Exception)
		{
			return null;
		}
	}

	static object Convert(JsonElement e)
	{
		switch (e.ValueKind)
		{
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty p in e.EnumerateObject())
				table[p.Name] = Convert(p.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in e.EnumerateArray())
				list.Add(Convert(item));
			return list;
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.Number:
			return e.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}

	// Hashtable/IDictionary, ArrayList/object[]/IList, string, bool, null and numbers (invariant culture).
	public static string jsonEncode(object json)
	{
		StringBuilder builder = new StringBuilder();
		Encode(json, builder);
		return builder.ToString();
	}

	static void Encode(object value, StringBuilder b)
	{
		if (value == null)
			b.Append("null");
		else if (value is bool)
			b.Append((bool)value ? "true" : "false");
		else if (value is IDictionary)
		{
			b.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				if (!first)
					b.Append(',');
				first = false;
				EncodeString(entry.Key.ToString(), b);
				b.Append(':');
				Encode(entry.Value, b);
			}
			b.Append('}');
		}
		else if (value is IList)
		{
			b.Append('[');
			for (int i = 0; i < ((IList)value).Count; i++)
			{
				if (i > 0)
					b.Append(',');
				Encode(((IList)value)[i], b);
			}
			b.Append(']');
		}
		else if (value is IConvertible && !(value is string) && !(value is char) && !(value is Enum) && !(value is DateTime))
			b.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
		else
			EncodeString(value.ToString(), b);
	}

	static void EncodeString(string s, StringBuilder b)
	{
		b.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
			case '"': b.Append("\\\""); break;
			case '\\': b.Append("\\\\"); break;
			case '\b': b.Append("\\b"); break;
			case '\f': b.Append("\\f"); break;
			case '\n': b.Append("\\n"); break;
			case '\r': b.Append("\\r"); break;
			case '\t': b.Append("\\t"); break;
			default:
				if (c < ' ' || c > '~')
					b.Append("\\u").Append(((int)c).ToString("x4"));
				else
					b.Append(c);
				break;
			}
		}
		b.Append('"');
	}
}

public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string json)
	{
		return MiniJSON.jsonDecode(json) as Hashtable;
	}
}
