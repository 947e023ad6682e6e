using UnityEngine;

/// <summary>
/// Writes saved values to PlayerPrefs: a bool as int 1 or 0, a bool array as a string of "1" and
/// "0", a string array as its entries joined by line breaks (a null entry as an empty line).
/// Load reads them back.
/// </summary>
public static class Save
{
	public static void SaveBool(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static void SaveInt(string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}

	public static void SaveString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void SaveBoolArray(string key, bool[] values)
	{
		char[] text = new char[values.Length];
		for(int i = 0; i < values.Length; i++) text[i] = values[i] ? '1' : '0';
		PlayerPrefs.SetString(key, new string(text));
	}

	public static void SaveStringArray(string key, string[] values)
	{
		PlayerPrefs.SetString(key, string.Join("\n", values));
	}

	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}
}
