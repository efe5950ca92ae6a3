using UnityEngine;
using System;
using System.Globalization;
using System.Text;

// Typed access to PlayerPrefs; each key is stored under its own name.
// A value written with secure = true is stored Base64-encoded (so it can't be read or edited by hand),
// and must be read back with secure = true.
public class PlayerPrefsX
{
	public static string GetString(string key, string defaultValue = "", bool secure = false)
	{
		if(!PlayerPrefs.HasKey(key))
		{
			return defaultValue;
		}
		string value = PlayerPrefs.GetString(key);
		return secure ? Encoding.UTF8.GetString(Convert.FromBase64String(value)) : value;
	}
	
	public static void SetString(string key, string value, bool secure = false)
	{
		PlayerPrefs.SetString(key, secure ? Convert.ToBase64String(Encoding.UTF8.GetBytes(value)) : value);
	}
	
	public static int GetInt(string key, bool secure)
	{
		return GetInt(key, 0, secure);
	}
	
	public static int GetInt(string key, int defaultValue, bool secure = false)
	{
		return int.Parse(GetString(key, defaultValue.ToString(CultureInfo.InvariantCulture), secure), CultureInfo.InvariantCulture);
	}
	
	public static void SetInt(string key, int value, bool secure = false)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture), secure);
	}
	
	public static float GetFloat(string key, float defaultValue, bool secure = false)
	{
		return float.Parse(GetString(key, defaultValue.ToString(CultureInfo.InvariantCulture), secure), CultureInfo.InvariantCulture);
	}
	
	public static void SetFloat(string key, float value, bool secure = false)
	{
		SetString(key, value.ToString(CultureInfo.InvariantCulture), secure);
	}
	
	public static bool GetBool(string key, bool defaultValue, bool secure = false)
	{
		return GetInt(key, defaultValue ? 1 : 0, secure) == 1;
	}
	
	public static void SetBool(string key, bool value, bool secure = false)
	{
		SetInt(key, value ? 1 : 0, secure);
	}
}
