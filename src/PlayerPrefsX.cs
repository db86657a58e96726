using UnityEngine;
using System;
using System.Text;

/*
 * A library addition to support saving arrays to PlayerPrefs.
 * Features:
   - Arrays of bools, int, floats and string (can't save object arrays in PlayerPrefs)
   - Alternate delimiters supported for string array saves
   - Works in the Unity Web player (uses PlayerPrefs, not file IO)
   - Return a default value if the pref is not found or if array size does not match
   
   This class uses the System.Convert class when getting values from Strings
   
   Lookout for Exceptions thrown when using this class

 */

/// <summary>
/// A library of PlayerPrefs extended functions (X for Extensions or Xtended).
/// </summary>
public static class PlayerPrefsX
{
	#region SetVector3, GetVector3

	/// <summary>
	/// Store a Vector3 in a PlayerPrefs compatible value.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="vector">Vector3</param>
	public static bool SetVector3(string key, Vector3 vector)
	{
		// Stored as three '|'-separated floats, so GetFloatArray on the same key returns the
		// components; e.g. (1, 2.5, 0) becomes "1|2.5|0" under a culture that uses '.' for
		// decimals.
		return SetFloatArray(key, new float[] { vector.x, vector.y, vector.z });
	}

	/// <summary>
	/// Gets a Vector3 out of a PlayerPrefs compatible value
	/// If the value is not found, Vector3.zero is returned
	/// </summary>
	/// <returns>
	/// The vector3.
	/// </returns>
	/// <param name='key'>
	/// Key.
	/// </param>
	public static Vector3 GetVector3(string key)
	{
		// A missing key gives an empty array, which the length check below turns into
		// Vector3.zero.
		float[] vs = GetFloatArray(key);

		// Protect against bad prefs size
		if (vs.Length < 3)
		{
			return Vector3.zero;
		}
		// Entries past the third are ignored, so a longer float array under the same key still
		// loads.
		return new Vector3(vs[0], vs[1], vs[2]);
	}

	#endregion

	#region SetBool, GetBool

	#region SetBool, GetBool methods.  Boolean values are stored as a string of Ts or Fs. Array values are delimited by |.

	/// <summary>
	/// Stores a bool array to player preferences.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="boolArray">Bool array.</param>
	public static bool SetBoolArray(string key, params bool[] boolArray)
	{
		// An empty array writes nothing and returns false, so any value already under the key is
		// kept; an empty array can never be stored and read back as empty.
		if (boolArray.Length == 0)
		{
			return false;
		}

		StringBuilder buffer = new StringBuilder();
		// Every element but the last gets a trailing '|', so n elements give n-1 separators; e.g.
		// {true, false} becomes "True|False", the form Convert.ToBoolean reads back.
		for (int i = 0; i < boolArray.Length - 1; i++)
		{
			buffer.Append(boolArray[i]).Append("|");
		}
		buffer.Append(boolArray[boolArray.Length - 1]);

		// Only the write is wrapped; a failure is logged and reported as false rather than thrown.
		try
		{
			PlayerPrefs.SetString(key, buffer.ToString());
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Gets a bool array from player preferences.
	/// </summary>
	/// <returns>The bool array.</returns>
	/// <param name="key">Key.</param>
	public static bool[] GetBoolArray(string key)
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			return new bool[0];
		}

		// Any segment other than True or False, ignoring case, makes Convert.ToBoolean throw out
		// of this method; parse errors are not caught here.
		string[] stringArray = PlayerPrefs.GetString(key).Split('|');
		bool[] boolArray = new bool[stringArray.Length];

		for (int i = 0; i < stringArray.Length; i++)
		{
			boolArray[i] = Convert.ToBoolean(stringArray[i]);
		}

		return boolArray;
	}

	/// <summary>
	/// Gets a bool array from player preferences.
	/// </summary>
	/// <returns>The bool array.</returns>
	/// <param name="key">Key.</param>
	public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize)
	{
		// The default fill applies only when the key is missing; a stored array comes back at its
		// stored length, whatever defaultSize is. A negative defaultSize throws on allocation.
		if (PlayerPrefs.HasKey(key) == false)
		{
			bool[] boolArray = new bool[defaultSize];
			for (int i = 0; i < defaultSize; i++)
			{
				boolArray[i] = defaultValue;
			}
			return boolArray;
		}

		return GetBoolArray(key);
	}

	#endregion

	#region SetInt, GetInt methods. Integer values are delimited by |.

	/// <summary>
	/// Stores a int array to player preferences.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="intArray">Int array.</param>
	public static bool SetIntArray(string key, params int[] intArray)
	{
		if (intArray.Length == 0)
		{
			return false;
		}

		StringBuilder buffer = new StringBuilder();
		for (int i = 0; i < intArray.Length - 1; i++)
		{
			// e.g. {3, -1, 12} is stored as "3|-1|12".
			buffer.Append(intArray[i]).Append("|");
		}
		buffer.Append(intArray[intArray.Length - 1]);

		try
		{
			PlayerPrefs.SetString(key, buffer.ToString());
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Gets a int array from player preferences.
	/// </summary>
	/// <returns>The int array.</returns>
	/// <param name="key">Key.</param>
	public static int[] GetIntArray(string key)
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			return new int[0];
		}

		string[] stringArray = PlayerPrefs.GetString(key).Split('|');
		int[] intArray = new int[stringArray.Length];

		for (int i = 0; i < stringArray.Length; i++)
		{
			// A non-integer or out-of-range segment throws FormatException or OverflowException
			// from Convert.ToInt32.
			intArray[i] = Convert.ToInt32(stringArray[i]);
		}

		return intArray;
	}

	/// <summary>
	/// Gets a int array from player preferences.
	/// </summary>
	/// <returns>The int array.</returns>
	/// <param name="key">Key.</param>
	public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			int[] intArray = new int[defaultSize];
			for (int i = 0; i < defaultSize; i++)
			{
				intArray[i] = defaultValue;
			}
			return intArray;
		}

		return GetIntArray(key);
	}

	#endregion

	#region SetFloat, GetFloat methods. Float values are delimited by |.

	/// <summary>
	/// Stores a float array to player preferences.
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="floatArray">Float array.</param>
	public static bool SetFloatArray(string key, params float[] floatArray)
	{
		if (floatArray.Length == 0)
		{
			return false;
		}

		StringBuilder buffer = new StringBuilder();
		for (int i = 0; i < floatArray.Length - 1; i++)
		{
			// Floats are formatted with the current culture here and parsed with it in
			// GetFloatArray, so saving and loading must use the same decimal separator.
			buffer.Append(floatArray[i]).Append("|");
		}
		buffer.Append(floatArray[floatArray.Length - 1]);

		try
		{
			PlayerPrefs.SetString(key, buffer.ToString());
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Gets a float array from player preferences.
	/// </summary>
	/// <returns>The float array.</returns>
	/// <param name="key">Key.</param>
	public static float[] GetFloatArray(string key)
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			return new float[0];
		}

		string[] stringArray = PlayerPrefs.GetString(key).Split('|');
		float[] floatArray = new float[stringArray.Length];

		for (int i = 0; i < stringArray.Length; i++)
		{
			floatArray[i] = Convert.ToSingle(stringArray[i]);
		}

		return floatArray;
	}

	/// <summary>
	/// Gets a float array from player preferences.
	/// </summary>
	/// <returns>The float array.</returns>
	/// <param name="key">Key.</param>
	public static float[] GetFloatArray(string key, float defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			float[] floatArray = new float[defaultSize];
			for (int i = 0; i < defaultSize; i++)
			{
				floatArray[i] = defaultValue;
			}
			return floatArray;
		}

		return GetFloatArray(key);
	}

	#endregion

	#region SetString, GetString methods. A custom separator must be set for each array to be stored.

	/// <summary>
	/// Stores a string array to player preferences, using a custom separator (one character only).
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="stringArray">String array.</param>
	/// <param name="separator">Separator.</param>
	public static bool SetStringArray(string key, char separator, params string[] stringArray)
	{
		if (stringArray.Length == 0)
		{
			return false;
		}

		try
		{
			// Elements must not contain the separator, or GetStringArray returns them split into
			// extra elements. A single empty-string element is stored as "" and reads back as one
			// empty element.
			PlayerPrefs.SetString(key, string.Join(separator.ToString(), stringArray));
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Stores a string array to player preferences, using the default \n (newline) separator
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="stringArray">String array, seperated by \n (newline).</param>
	public static bool SetStringArray(string key, params string[] stringArray)
	{
		// Reads must also use '\n', as the GetStringArray overloads without a separator do.
		return SetStringArray(key, '\n', stringArray);
	}

	/// <summary>
	/// Gets a string array from player preferences, using a custom separator (one character only).
	/// </summary>
	/// <returns>The string array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="separator">Separator.</param>
	public static string[] GetStringArray(string key, char separator)
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			return new string[0];
		}

		// Split keeps empty entries, so "a||b" split on '|' gives three elements.
		return PlayerPrefs.GetString(key).Split(separator);
	}

	/// <summary>
	/// Gets a string array from player preferences, using the default \n (newline) separator
	/// </summary>
	/// <returns>The string array.</returns>
	/// <param name="key">Key.</param>
	public static string[] GetStringArray(string key)
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			return new string[0];
		}

		return PlayerPrefs.GetString(key).Split('\n');
	}

	/// <summary>
	/// Returns an array of strings as strings with a given default value.  If the key is not found, an array with all values as the default is returned.
	/// </summary>
	/// <returns>The string array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <param name="defaultSize">Default size.</param>
	public static string[] GetStringArray(string key, char separator, string defaultValue, int defaultSize)
	{
		if (PlayerPrefs.HasKey(key) == false)
		{
			string[] stringArray = new string[defaultSize];
			for (int i = 0; i < defaultSize; i++)
			{
				stringArray[i] = defaultValue;
			}
			return stringArray;
		}

		return PlayerPrefs.GetString(key).Split(separator);
	}

	/// <summary>
	/// Returns an array of strings as strings with a given default value.  If the key is not found, an array with all values as the default is returned.  Uses the default \n (newline) separator
	/// </summary>
	/// <returns>The string array.</returns>
	/// <param name="key">Key.</param>
	/// <param name="defaultValue">Default value.</param>
	/// <param name="defaultSize">Default size.</param>
	public static string[] GetStringArray(string key, string defaultValue, int defaultSize)
	{
		return GetStringArray(key, '\n', defaultValue, defaultSize);
	}

	#endregion

	#endregion
}
