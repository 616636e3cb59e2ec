using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// Decodes JSON text into Hashtable (objects), ArrayList (arrays) and string (every other value,
/// as written: numbers keep their text, true/false become "true"/"false"); the literal null
/// gives null.
/// </summary>
public static class JSON
{
	/// <summary>
	/// Returns null when the text is not valid JSON.
	/// </summary>
	public static object JsonDecode(string json)
	{
		int index = 0;
		bool success = true;
		object value = ParseValue(json, ref index, ref success);
		SkipWhitespace(json, ref index);
		if (!success || index != json.Length)
			return null;
		return value;
	}
	
	static void SkipWhitespace(string json, ref int index)
	{
		while (index < json.Length && char.IsWhiteSpace(json[index]))
			index++;
	}
	
	static object ParseValue(string json, ref int index, ref bool success)
	{
		SkipWhitespace(json, ref index);
		if (index >= json.Length)
		{
			success = false;
			return null;
		}
		
		char c = json[index];
		if (c == '{')
			return ParseObject(json, ref index, ref success);
		if (c == '[')
			return ParseArray(json, ref index, ref success);
		if (c == '"')
			return ParseString(json, ref index, ref success);
		if (c == '-' || char.IsDigit(c))
			return ParseNumber(json, ref index, ref success);
		if (Match(json, ref index, "true"))
			return "true";
		if (Match(json, ref index, "false"))
			return "false";
		if (Match(json, ref index, "null"))
			return null;
		
		success = false;
		return null;
	}
	
	static bool Match(string json, ref int index, string word)
	{
		if (string.CompareOrdinal(json, index, word, 0, word.Length) == 0)
		{
			index += word.Length;
			return true;
		}
		return false;
	}
	
	static Hashtable ParseObject(string json, ref int index, ref bool success)
	{
		Hashtable table = new Hashtable();
		index++;
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == '}')
		{
			index++;
			return table;
		}
		
		while (success)
		{
			SkipWhitespace(json, ref index);
			if (index >= json.Length || json[index] != '"')
				break;
			string key = ParseString(json, ref index, ref success);
			
			SkipWhitespace(json, ref index);
			if (!success || index >= json.Length || json[index] != ':')
				break;
			index++;
			
			object value = ParseValue(json, ref index, ref success);
			if (!success)
				break;
			table[key] = value;
			
			SkipWhitespace(json, ref index);
			if (index < json.Length && json[index] == ',')
			{
				index++;
			}
			else if (index < json.Length && json[index] == '}')
			{
				index++;
				return table;
			}
			else
			{
				break;
			}
		}
		success = false;
		return null;
	}
	
	static ArrayList ParseArray(string json, ref int index, ref bool success)
	{
		ArrayList list = new ArrayList();
		index++;
		SkipWhitespace(json, ref index);
		if (index < json.Length && json[index] == ']')
		{
			index++;
			return list;
		}
		
		while (success)
		{
			object value = ParseValue(json, ref index, ref success);
			if (!success)
				break;
			list.Add(value);
			
			SkipWhitespace(json, ref index);
			if (index < json.Length && json[index] == ',')
			{
				index++;
			}
			else if (index < json.Length && json[index] == ']')
			{
				index++;
				return list;
			}
			else
			{
				break;
			}
		}
		success = false;
		return null;
	}
	
	static string ParseString(string json, ref int index, ref bool success)
	{
		StringBuilder sb = new StringBuilder();
		index++;
		while (index < json.Length)
		{
			char c = json[index++];
			if (c == '"')
				return sb.ToString();
			if (c != '\\')
			{
				sb.Append(c);
				continue;
			}
			if (index >= json.Length)
				break;
			
			c = json[index++];
			switch (c)
			{
			case '"': sb.Append('"'); break;
			case '\\': sb.Append('\\'); break;
			case '/': sb.Append('/'); break;
			case 'b': sb.Append('\b'); break;
			case 'f': sb.Append('\f'); break;
			case 'n': sb.Append('\n'); break;
			case 'r': sb.Append('\r'); break;
			case 't': sb.Append('\t'); break;
			case 'u':
				int code;
				if (index + 4 > json.Length || !int.TryParse(json.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
				{
					success = false;
					return null;
				}
				sb.Append((char)code);
				index += 4;
				break;
			default:
				success = false;
				return null;
			}
		}
		success = false;
		return null;
	}
	
	static string ParseNumber(string json, ref int index, ref bool success)
	{
		int start = index;
		while (index < json.Length && "0123456789+-.eE".IndexOf(json[index]) >= 0)
			index++;
		
		string number = json.Substring(start, index - start);
		double d;
		if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
		{
			success = false;
			return null;
		}
		return number;
	}
}
