/*
 * Provides easing helpers capped by frame time, along with small parameter-parsing,
 * number-formatting and timestamp utilities. Each interpolation moves cur toward tgt by (tgt -
 * cur) × min(dt, 1/30) × speed, so a long frame never steps further than a 30 fps frame would. The
 * float and Vector3 versions snap to the target once close enough. The WithTime and WithFixedTime
 * variants supply Time.deltaTime or Time.fixedDeltaTime.
 */
using UnityEngine;

public static class g_Misc
{
    public static float InterpolPoints(float cur, float tgt, float speed, float dt, float minPoints)
    {
        // With speed 10 and dt 0.1, dt is capped to 1/30, so cur moves from 0 toward 100 and
        // becomes 33.3; a speed above 30 can overshoot the target.
        cur = cur + (tgt - cur)*Mathf.Min(dt, 1f / 30f)* speed;

		if (Mathf.Abs(tgt - cur) < minPoints)
			cur = tgt;

		return cur;
    }

    public static float InterpolReal(float cur, float tgt, float speed, float dt, float minValue)
    {
        cur = cur + (tgt - cur) * Mathf.Min(dt, 1f / 30f) * speed;

        if (Mathf.Abs(tgt - cur) < minValue)
            cur = tgt;

        return cur;
    }
    public static float InterpolReal(float cur, float tgt, float speed, float dt)
    {
        return InterpolReal(cur, tgt, speed, dt, 0.01f);
    }
    public static float InterpolRealWithTime(float cur, float tgt, float speed)
    {
        return InterpolReal(cur, tgt, speed, Time.deltaTime, 0.01f);
    }
    public static float InterpolRealWithFixedTime(float cur, float tgt, float speed)
    {
        return InterpolReal(cur, tgt, speed, Time.fixedDeltaTime, 0.01f);
    }

    public static Vector3 InterpolVector3(Vector3 cur, Vector3 tgt, float speed, float dt, out float dist)
	{
		cur = cur + (tgt - cur)*Mathf.Min(dt, 1f / 30f)* speed;
		
		dist = Vector3.Distance(tgt, cur);
		// dist is measured before the snap, so it is reported as slightly above zero even when cur
		// has just been set to tgt.
		if (dist < 0.01f)
			cur = tgt;
		
		return cur;
	}
	public static Vector3 InterpolVector3WithTime(Vector3 cur, Vector3 tgt, float speed, out float dist)
	{
		return InterpolVector3(cur, tgt, speed, Time.deltaTime, out dist);
	}
	public static Quaternion InterpolQuaternionWithTime(Quaternion cur, Quaternion tgt, float speed)
	{
		// The factor is clamped to the range 0 to 1, so this never overshoots, whatever the speed.
		return Quaternion.Lerp(cur, tgt, Mathf.Clamp(Mathf.Min(Time.deltaTime, 1f / 30f) * speed, 0f, 1f));
	}
	public static Vector3 InterpolVector3WithFixedTime(Vector3 cur, Vector3 tgt, float speed, out float dist)
	{
		return InterpolVector3(cur, tgt, speed, Time.fixedDeltaTime, out dist);
	}
	public static Color InterpolColorWithTime(Color cur, Color tgt, float speed)
	{
		float dt = Time.deltaTime;
		// Unlike the float and vector helpers, this never snaps to tgt.
		cur = cur + (tgt - cur) * Mathf.Min(dt, 1f / 30f) * speed;
		return cur;
	}
	
	
	public static bool ParseParams(ref string input, string open, string close, char separator, ref string[] outParams)
	{
		// The parameter text starts one character after openIndex, so open is treated as a single
		// character. Example: "a(1,2)b" with "(", ")" and ',' gives {"1","2"} and leaves input as
		// "ab".
		int openIndex = input.IndexOf(open);
		if (openIndex >= 0)
		{
			int closeIndex = input.IndexOf(close, openIndex + 1);
			if (closeIndex >= 0)
			{
				outParams = input.Substring(openIndex + 1, closeIndex - openIndex - 1).
													Split(separator);
				// A close at the very end leaves no tail to append.
				if (closeIndex < input.Length - 1)
				{
					input = input.Substring(0, openIndex) + 
					        input.Substring(closeIndex + 1);
				}
				else
				{
				    input = input.Substring(0, openIndex);
				}
				return true;
			}
			else
			{
				// On failure, both input and outParams are left unchanged.
				return false;
			}
		}
		else
		{
			return false;
		}
	}
	
	public static string PointsToString(int p)
	{
		// Only commas produced by the format are replaced; for example, 1234567 becomes 1.234.567
		// when the language's separator is '.'.
		string result = p.ToString("#,##0");
		char sep = g_Globals.m_languageNumberSep[g_SaveData.m_game.GetLanguageIndex()];
		if (sep != ',')
		{
			result = result.Replace(',', g_Globals.m_languageNumberSep[g_SaveData.m_game.GetLanguageIndex()]);
		}
		return result;
	}
	
	// Helper for timestamp usage:
	public static int GetTimestampNow()
	{
		return GetTimestamp(ServerTime.GetDeviceDateTime());
	}
	
	public static int GetTimestamp(System.DateTime date)
	{
		// Counts seconds from the fixed epoch built here; dates before it return 0.
		System.DateTime epoch2015 = new System.DateTime(2015, 1, 1, 0, 0, 0, 0);
		return Mathf.Max((int)(date - epoch2015).TotalSeconds, 0);
	}
	
}
