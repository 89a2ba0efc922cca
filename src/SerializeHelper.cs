using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads one value of a save block back from its JSON form (long or double for numbers, string,
/// bool), or from the value itself when the block was never written out.
/// </summary>
public static class SerializeHelper<T>
{
	/// <summary>
	/// The value under key as a T, or defaultValue when it is missing or does not convert.
	/// </summary>
	public static T TryDeserialize(Dictionary<string, object> data, string key, T defaultValue)
	{
		object value;
		if (data == null || !data.TryGetValue(key, out value) || value == null)
		{
			return defaultValue;
		}
		if (value is T)
		{
			return (T)value;
		}
		try
		{
			Type type = typeof(T);
			if (type.IsEnum)
			{
				if (value is string)
				{
					return (T)Enum.Parse(type, (string)value, true);
				}
				return (T)Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
			}
			if (type == typeof(char) && value is string)
			{
				string s = (string)value;
				return s.Length > 0 ? (T)(object)s[0] : defaultValue;
			}
			return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
		catch (Exception)
		{
			return defaultValue;
		}
	}
}
