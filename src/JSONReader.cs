using System.Collections;

/// <summary>
/// Reads values out of what JSON.JsonDecode returns.
/// </summary>
public static class JSONReader {
    /// <summary>
    /// The value under key when node is a decoded object holding it; otherwise null.
    /// </summary>
    public static object SearchValueForKey(object node, string key) {
        Hashtable table = node as Hashtable;
        if (table == null || !table.ContainsKey(key))
            return null;
        return table[key];
    }
}
