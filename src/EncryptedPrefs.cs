using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Every value, kept as text, in one store saved through PlayerPrefs under a single key. The
/// store is written as <c>key=value</c> lines and obscured with Base64, which is also the form
/// GetData and SetData move it in.
/// </summary>
public static class EncryptedPrefs
{
	const string prefsKey = "data";
	
	static Dictionary<string, string> values;
	
	static Dictionary<string, string> store
	{
		get
		{
			if (values == null)
				values = Decode(PlayerPrefs.GetString(prefsKey));
			return values;
		}
	}
	
	public static int GetInt(string key)
	{
		return GetInt(key, 0);
	}
	
	/// <summary>
	/// defaultValue when the key is absent or its text is not a number.
	/// </summary>
	public static int GetInt(string key, int defaultValue)
	{
		string s;
		int i;
		if (store.TryGetValue(key, out s) && int.TryParse(s, out i))
			return i;
		return defaultValue;
	}
	
	public static uint GetUInt(string key, uint defaultValue)
	{
		string s;
		uint u;
		if (store.TryGetValue(key, out s) && uint.TryParse(s, out u))
			return u;
		return defaultValue;
	}
	
	public static void Set(string key, int value)
	{
		Set(key, value.ToString());
	}
	
	public static void Set(string key, string value)
	{
		store[key] = value;
		Save();
	}
	
	/// <summary>
	/// The whole store as one string, as SetData takes it.
	/// </summary>
	public static string GetData()
	{
		return Encode(store);
	}
	
	/// <summary>
	/// Replaces the whole store with one from GetData.
	/// </summary>
	public static void SetData(string data)
	{
		values = Decode(data);
		Save();
	}
	
	static void Save()
	{
		PlayerPrefs.SetString(prefsKey, Encode(store));
		PlayerPrefs.Save();
	}
	
	static string Encode(Dictionary<string, string> d)
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> kvp in d)
		{
			sb.Append(kvp.Key);
			sb.Append('=');
			sb.Append(kvp.Value);
			sb.Append('\n');
		}
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(sb.ToString()));
	}
	
	static Dictionary<string, string> Decode(string data)
	{
		Dictionary<string, string> d = new Dictionary<string, string>();
		string text = Encoding.UTF8.GetString(Convert.FromBase64String(data));
		foreach (string line in text.Split('\n'))
		{
			int i = line.LastIndexOf('=');
			if (i > 0)
				d[line.Substring(0, i)] = line.Substring(i + 1);
		}
		return d;
	}
}
