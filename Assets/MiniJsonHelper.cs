/*
 * Reads typed values out of the nested dictionaries and lists that MiniJSON parsing yields. Every
 * reader goes through GetByPath, which walks one key per level and gives null on any missing key,
 * null key or step that is not a dictionary.
 */
using System.Collections.Generic;

/// <summary>
/// MiniJSONでパースした辞書の値取得ヘルパー
/// </summary>
public class MiniJsonHelper
{
	/// <summary>
	/// Walks the nested dictionaries along keyPath; null when a key is missing or of another type.
	/// </summary>
	public static Dictionary<string, object> GetAsDictionary(Dictionary<string, object> dict, params string[] keyPath)
	{
		return GetByPath(dict, keyPath) as Dictionary<string, object>;
	}

	public static List<object> GetAsList(Dictionary<string, object> dict, params string[] keyPath)
	{
		return GetByPath(dict, keyPath) as List<object>;
	}

	public static string GetAsString(Dictionary<string, object> dict, string key)
	{
		object obj = GetByPath(dict, key);
		// Numbers and other non-string values come back as their ToString text.
		return obj == null ? null : obj.ToString();
	}

	public static bool GetAsBool(Dictionary<string, object> dict, string key)
	{
		// Only a boxed true gives true; the string "true", a missing key or any other value gives
		// false.
		return GetByPath(dict, key) as bool? == true;
	}

	static object GetByPath(Dictionary<string, object> dict, params string[] keyPath)
	{
		object current = dict;
		foreach (string key in keyPath)
		{
			Dictionary<string, object> currentDict = current as Dictionary<string, object>;
			if (currentDict == null || key == null || !currentDict.TryGetValue(key, out current))
			{
				return null;
			}
		}
		// With an empty key path the loop never runs, so dict itself is returned.
		return current;
	}
}
