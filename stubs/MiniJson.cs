// Stand-in for the outside JSON helper the scripts use (MiniJson): objects are Hashtable, arrays ArrayList,
// numbers double. The work is done by System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class MiniJson
{
    private static readonly JsonSerializerOptions _options =
        new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    // Returns null for text that is not JSON.
    public static object jsonDecode(string json)
    {
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                return Decode(doc.RootElement);
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    private static object Decode(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    table[p.Name] = Decode(p.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement x in e.EnumerateArray())
                {
                    list.Add(Decode(x));
                }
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

    public static string jsonEncode(object json)
    {
        StringBuilder sb = new StringBuilder();
        Encode(json, sb);
        return sb.ToString();
    }

    private static void Encode(object o, StringBuilder sb)
    {
        if (o == null)
        {
            sb.Append("null");
        }
        else if (o is string || o is char)
        {
            sb.Append(JsonSerializer.Serialize(o.ToString(), _options));
        }
        else if (o is bool)
        {
            sb.Append((bool)o ? "true" : "false");
        }
        else if (o is IDictionary)
        {
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in (IDictionary)o)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                Encode(entry.Key.ToString(), sb);
                sb.Append(':');
                Encode(entry.Value, sb);
            }
            sb.Append('}');
        }
        else if (o is IList)
        {
            sb.Append('[');
            bool first = true;
            foreach (object x in (IList)o)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                Encode(x, sb);
            }
            sb.Append(']');
        }
        else if (o is IConvertible && !(o is Enum))
        {
            sb.Append(Convert.ToString(o, CultureInfo.InvariantCulture));
        }
        else
        {
            Encode(o.ToString(), sb);
        }
    }
}
