/*
 * Static helpers for web play: salted hex digests of strings, lookups into parameters collected by
 * a ParameterGetter, the address the player was loaded from, and URL query strings. The hash
 * algorithm objects are created on first use and reused afterwards.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Support {
	public static readonly string hashKey = "YOUR_HASH_KEY";
	static System.Security.Cryptography.SHA256 sha;
	static System.Security.Cryptography.MD5 md5;
	static string webRoot = string.Empty;
	static string editorWebRoot = "http://www.example-studio.example/game/";
	static ParameterGetter parameters = ParameterGetter.Create();

	public enum Encryption {
		MD5,
		SHA256,
	}

	static byte[] GetCrypt(byte[] bytes, Encryption e) {
		byte[] encoded = null;
		switch(e) {
		case Encryption.MD5:
			if (md5 == null) {
				md5 = System.Security.Cryptography.MD5.Create();
			}
			encoded = md5.ComputeHash(bytes);
			break;
		case Encryption.SHA256:
			if (sha == null) {
				sha = new System.Security.Cryptography.SHA256Managed();
			}
			encoded = sha.ComputeHash(bytes);
			break;
		}
		return encoded;
	}

	public static string GetHash(string data) {
		return GetHash(data, Encryption.SHA256);
	}

	public static string GetHash(string data, Encryption e) {
		StringBuilder sb = new StringBuilder();
		sb.Append(data);
		sb.Append(hashKey);
		// The key is appended after the data before hashing. Each digest byte becomes two
		// lowercase hex digits, so SHA256 gives 64 characters and MD5 gives 32.
		byte[] bytes = Encoding.Default.GetBytes(sb.ToString());
		byte[] encoded = GetCrypt(bytes, e);
		sb.Length = 0;
		for (int i = 0; i < encoded.Length; i++) {
			sb.Append(encoded[i].ToString("x2"));
		}
		return sb.ToString();
	}

	public static Coroutine WaitForParameters() {
		return parameters.WaitForParameters();
	}

	public static string GetParameter(string s) {
		return GetParameter(s, string.Empty);
	}
	public static string GetParameter(string s, string defaultValue) {
		string o;
		if (parameters.parameters.TryGetValue(s, out o)) {
			return o;
		}
		return defaultValue;
	}

	public static string absoluteAddress {
		get {
			if (Application.isEditor) {
				return editorWebRoot;
			}
			if (webRoot == null || webRoot == string.Empty) {
				int i = Application.absoluteURL.LastIndexOf('/');
				webRoot = Application.absoluteURL.Substring(0, i + 1);
			}
			return webRoot;
		}
	}

	public static string MakeQuery(Dictionary<string,string> parameters) {
		if (parameters == null || parameters.Count < 1) {
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder();
		foreach (var kvp in parameters) {
			sb.Append('&');
			sb.Append(kvp.Key);
			sb.Append('=');
			sb.Append(WWW.EscapeURL(kvp.Value));
		}
		// Every pair was written with a leading '&', and only the first one is turned into '?', so
		// {a:1, b:2} gives ?a=1&b=2. Values are escaped but keys are added as they are.
		return sb.Replace('&', '?', 0, 1).ToString();
	}
}
