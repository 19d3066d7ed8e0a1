/*
 * Reads typed values out of LitJson data with fallbacks in place of exceptions for missing input.
 * Each To method converts one value: a null reference gives 0, false or null, and a value of
 * another JSON type is converted through its text. Each Get method first checks that the data is
 * an object containing the key and returns the caller's default otherwise. GetInt, GetLong,
 * GetString, ToArray and GetJson are extension methods; the rest are called through the class.
 */
using UnityEngine;
using System;
using LitJson;

public static class JsonUtils {

	/// <summary>
	/// A value not stored as int goes through int.Parse of its text, so the text "12" gives 12,
	/// while text like "3.5" or "abc" throws FormatException.
	/// </summary>
	public static int ToInt (JsonData json) {
		if (json == null) {
			return 0;
		}
		if (json.IsInt) {
			return (int)json;
		} else {
			return int.Parse (json.ToString ());
		}
	}

	/// <summary>
	/// Arrays, plain values and missing keys all give defaultValue; a present key whose stored
	/// value is a null reference gives 0, not defaultValue.
	/// </summary>
	public static int GetInt (this JsonData json, string key, int defaultValue = 0) {
		if (json == null) {
			return defaultValue;
		}
		if (json.GetJsonType () == JsonType.Object && json.Keys.Contains (key)) {
			return ToInt (json [key]);
		}
		return defaultValue;
	}

	/// <summary>
	/// A value not stored as long is parsed from its text, so an int value 7 yields 7L.
	/// </summary>
	public static long ToLong (JsonData json) {
		if (json == null) {
			return 0;
		}
		if (json.IsLong) {
			return (long)json;
		} else {
			return long.Parse (json.ToString ());
		}
	}

	public static long GetLong (this JsonData json, string key, long defaultValue = 0) {
		if (json == null) {
			return defaultValue;
		}
		if (json.GetJsonType () == JsonType.Object && json.Keys.Contains (key)) {
			return ToLong (json [key]);
		}
		return defaultValue;
	}

	/// <summary>
	/// Returns null for a null reference, whereas GetString returns its default of "" for a missing
	/// key.
	/// </summary>
	public static string ToString (JsonData json) {
		if (json == null) {
			return null;
		}
		return json.ToString ();
	}

	public static string GetString (this JsonData json, string key, string defaultValue = "") {
		if (json == null) {
			return defaultValue;
		}
		if (json.GetJsonType () == JsonType.Object && json.Keys.Contains (key)) {
			return ToString (json [key]);
		}
		return defaultValue;
	}

	/// <summary>
	/// A non-boolean value is true only when its lowercased text equals "true", so "True" gives
	/// true while "1" or "yes" gives false.
	/// </summary>
	public static bool ToBool (JsonData json) {
		if (json == null) {
			return false;
		}
		if (json.IsBoolean) {
			return (bool)json;
		}
		return ToString (json).ToLower () == "true";
	}

	public static bool GetBool (JsonData json, string key, bool defaultvalue = false) {
		if (json == null) {
			return defaultvalue;
		}
		if (json.GetJsonType () == JsonType.Object && json.Keys.Contains (key)) {
			return ToBool (json [key]);
		}
		return defaultvalue;
	}

	/// <summary>
	/// Double and int values are read directly; anything else is parsed from its text, so a long 5
	/// becomes 5.0.
	/// </summary>
	public static double ToDouble (JsonData json) {
		if (json == null) {
			return 0;
		}
		if (json.IsDouble) {
			return (double)json;
		} else if (json.IsInt) {
			return System.Convert.ToDouble ((int)json);
		} else {
			return System.Convert.ToDouble (json.ToString ());
		}
	}

	public static double GetDouble (JsonData json, string key, double defaultValue = 0) {
		if (json == null) {
			return defaultValue;
		}
		if (json.GetJsonType () == JsonType.Object && json.Keys.Contains (key)) {
			return ToDouble (json [key]);
		}
		return defaultValue;
	}

	/// <summary>
	/// Narrows the double to float, so digits beyond float precision are lost.
	/// </summary>
	public static float ToFloat (JsonData json) {
		return (float)ToDouble (json);
	}

	public static float GetFloat (JsonData json, string key, float defaultValue = 0f) {
		if (json == null) {
			return defaultValue;
		}
		if (json.GetJsonType () == JsonType.Object && json.Keys.Contains (key)) {
			return ToFloat (json [key]);
		}
		return defaultValue;
	}

	/// <summary>
	/// The data must not be null, since IsArray is read first; a non-array only triggers a warning,
	/// and Count elements are still copied by index.
	/// </summary>
	public static JsonData[] ToArray (this JsonData json) {
		if (!json.IsArray) {
			Debug.LogWarning ("This json is not a array.");
		}
		JsonData[] result = new JsonData[json.Count];
		for (int i = 0; i < json.Count; i++) {
			result [i] = json [i];
		}
		return result;
	}

	/// <summary>
	/// Never returns null: null data or a missing key gives an empty array.
	/// </summary>
	public static JsonData[] GetArray (JsonData json, string key) {
		if (json == null) {
			return new JsonData[0];
		}
		if (json.GetJsonType () == JsonType.Object && json.Keys.Contains (key)) {
			return ToArray (json [key]);
		}
		return new JsonData[0];
	}

	public static JsonData GetJson (this JsonData json, string key) {
		if (json == null) {
			return null;
		}
		return json.GetJsonType () == JsonType.Object && json.Keys.Contains (key) ? json [key] : null;
	}
}
