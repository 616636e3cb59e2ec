using System.Collections;
using System.Text.Json;

/// <summary>
/// Decodes JSON text into Hashtable (objects), ArrayList (arrays) and string (every other value,
/// as written: numbers keep their text, true/false become "true"/"false"); the literal null
/// gives null.
/// </summary>
public static class JSON {
    /// <summary>
    /// Returns null when the text is not valid JSON.
    /// </summary>
    public static object JsonDecode(string json) {
        try {
            using (JsonDocument document = JsonDocument.Parse(json))
                return Convert(document.RootElement);
        } catch (JsonException) {
            return null;
        }
    }

    static object Convert(JsonElement e) {
        switch (e.ValueKind) {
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
        case JsonValueKind.Null:
            return null;
        default:
            return e.GetRawText();
        }
    }
}
