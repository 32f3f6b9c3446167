// Stand-in for the MiniJSON plug-in (MiniJSON.Json): Serialize/Deserialize handed to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        // Objects come back as Dictionary<string, object>, arrays as List<object>, whole numbers as long, others as double.
        public static object Deserialize(string json)
        {
            // A null json throws ArgumentNullException here, whereas MiniJSON's Deserialize
            // returns null for null input.
            using (var doc = JsonDocument.Parse(json))
            {
                return Read(doc.RootElement);
            }
        }

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        private static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var p in e.EnumerateObject())
                    {
                        dict[p.Name] = Read(p.Value);
                    }
                    return dict;
                case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        private static void Write(StringBuilder sb, object o)
        {
            switch (o)
            {
                case null: sb.Append("null"); break;
                case string s: sb.Append(JsonSerializer.Serialize(s)); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case IDictionary dict:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry entry in dict)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Write(sb, entry.Key.ToString());
                        sb.Append(':');
                        Write(sb, entry.Value);
                    }
                    sb.Append('}');
                    break;
                case IList list:
                    sb.Append('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) sb.Append(',');
                        Write(sb, list[i]);
                    }
                    sb.Append(']');
                    break;
                case IFormattable n when !(o is Enum): sb.Append(n.ToString(null, CultureInfo.InvariantCulture)); break;
                default: Write(sb, o.ToString()); break;
            }
        }
    }
}
