using UnityEngine;

/// <summary>
/// Reads the values that Save writes; an absent key gives false, "" or an array of nulls.
/// </summary>
public static class Load
{
	public static bool LoadBool(string key)
	{
		return PlayerPrefs.GetInt(key, 0) != 0;
	}

	public static string LoadString(string key)
	{
		return PlayerPrefs.GetString(key, "");
	}

	/// <summary>
	/// The saved string array, at least size entries long; empty entries are null.
	/// </summary>
	public static string[] LoadStringArray(string key, int size)
	{
		string[] saved = PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key).Split('\n') : new string[0];
		string[] values = new string[saved.Length > size ? saved.Length : size];
		for(int i = 0; i < saved.Length; i++) values[i] = saved[i].Length == 0 ? null : saved[i];
		return values;
	}
}
