using UnityEngine;

/// <summary>
/// Bool, int, float and string values in PlayerPrefs (a bool as int 1 or 0). Load reads a value as
/// the type of its default, and gives the default when the key is absent; without a default the
/// value is an int and 0 when absent.
/// </summary>
public static class Storage
{
	public static void Save(string key, object value)
	{
		if(value is bool) PlayerPrefs.SetInt(key, (bool)value ? 1 : 0);
		else if(value is int) PlayerPrefs.SetInt(key, (int)value);
		else if(value is float) PlayerPrefs.SetFloat(key, (float)value);
		else PlayerPrefs.SetString(key, value == null ? "" : value.ToString());
	}

	public static object Load(string key)
	{
		return Load(key, 0);
	}

	public static object Load(string key, object defaultValue)
	{
		if(!PlayerPrefs.HasKey(key)) return defaultValue;
		if(defaultValue is bool) return PlayerPrefs.GetInt(key, (bool)defaultValue ? 1 : 0) != 0;
		if(defaultValue is int) return PlayerPrefs.GetInt(key, (int)defaultValue);
		if(defaultValue is float) return PlayerPrefs.GetFloat(key, (float)defaultValue);
		return PlayerPrefs.GetString(key, defaultValue as string);
	}
}
