/*
 * Keeps a millisecond offset between the device clock and a clock rebuilt from a stored anchor
 * time plus uptime elapsed since boot, so reported times do not follow manual changes to the
 * device clock. The anchor, a UTC time and an uptime in seconds, is saved to PlayerPrefs and moved
 * forward about every ten seconds of uptime by Update, or reset after a reboot. GetDeviceDateTime
 * and GetDeviceDateTimeUTC create the singleton on first use, force one Update when flagged, then
 * add the offset to the current clock.
 */
using UnityEngine;
using System;

/// <summary>
/// GetDeviceDateTime() allows you to get a date+time which will be resistant to
/// the user setting their device's clock back to a past time.
/// </summary>
public class ServerTime : MonoBehaviour
{
	public ServerTime(){}

	static string s_LogPrefix = "PTServerTime";
	private static ServerTime s_Instance = null;
	static public DateTime s_LastValidTime = DateTime.Parse("1900-01-01");
	/// <summary>
	/// Zero marks that the anchor has not been loaded yet; Update loads it on the first frame that
	/// sees zero.
	/// </summary>
	static public double   s_LastValidUptime = 0;
	
	static bool s_bTimeCheckValid = false;
	static bool s_bNeedsUpdate = true;
	static double s_dLocalClockOffsetMS = 0;

    /// <summary>
    /// Update does nothing when the uptime reading equals this value.
    /// </summary>
    private const double c_DeviceUptimeNotSupportedOnThisPlatform = -2;

	public static void Log( string strString = "" )
	{
		Debug.Log( strString );		
	}
	
	public static void Init()
	{
		if (s_Instance == null)
		{
			GameObject obj = new GameObject("[PTServerTime]");
			s_Instance = obj.AddComponent<ServerTime>();
			s_bTimeCheckValid = false;
			s_bNeedsUpdate = true;
			
		}

	}
	
    void Start()
    {
        // Keeps the singleton across scene loads.
        GameObject.DontDestroyOnLoad(this);
    }	

	void OnApplicationPause(bool bPaused)
	{
		if (bPaused == false)
		{			
			s_bTimeCheckValid = false;
			s_bNeedsUpdate = true;
			// Recomputes against the stored anchor, so clock changes made while paused go into the
			// offset at once.
			UpdateLocalClockOffset( GetDeviceUptime() );
		}
	}

	void Update()
	{
        double deviceUptime = GetDeviceUptime();
        if (deviceUptime != c_DeviceUptimeNotSupportedOnThisPlatform)
        {        
		    if (s_LastValidUptime == 0)
		    {
			    bool bDataExists = LoadTimeAndUptime();
			    if (bDataExists == false)
			    {
				    SaveTimeAndUptime();
			    }
                UpdateLocalClockOffset(deviceUptime);
		    }
		
		    // Uptime lower than the stored one means the device rebooted; the anchor restarts from
		    // the device clock as it reads now, making the offset about zero.
		    if (deviceUptime < s_LastValidUptime)
		    {
                // was last run before a system reboot
			    s_LastValidTime = DateTime.UtcNow;
			    s_LastValidUptime = GetDeviceUptime();
			    SaveTimeAndUptime();
                UpdateLocalClockOffset(deviceUptime);
		    }
		    // Every 10 seconds of uptime the anchor moves to the corrected current time, so the
		    // offset carries forward instead of being lost.
		    if (deviceUptime > s_LastValidUptime + 10)
		    {
			    s_LastValidTime = DateTime.UtcNow;
                s_LastValidTime = s_LastValidTime.AddMilliseconds(s_dLocalClockOffsetMS);
			    s_LastValidUptime = GetDeviceUptime();
			    SaveTimeAndUptime();

                UpdateLocalClockOffset(deviceUptime);
		    }
		}
	}

    /// <summary>
    /// Offset = (anchor + elapsed uptime) - UtcNow. Example: anchor 12:00:00 at uptime 100 s; the
    /// clock is set back an hour; at uptime 105 UtcNow reads 11:00:05, the rebuilt time is
    /// 12:00:05, so the offset is +3,600,000 ms.
    /// </summary>
    private static void UpdateLocalClockOffset(double upTime)
    {
        DateTime computedTime = s_LastValidTime.AddSeconds(upTime - s_LastValidUptime);
        s_dLocalClockOffsetMS = (computedTime - DateTime.UtcNow).TotalMilliseconds;
    }
        	
    /// <summary>
    /// Drops any accumulated correction by anchoring to the device clock as it reads now.
    /// </summary>
    public static void Reset()
	{
        double deviceUptime = GetDeviceUptime();
		s_LastValidTime = DateTime.UtcNow;
		s_LastValidUptime = GetDeviceUptime();
		SaveTimeAndUptime();
        UpdateLocalClockOffset(deviceUptime);
	}	

	private static void SaveTimeAndUptime()
	{
		SaveDateTime("LastValidTime", s_LastValidTime);
		// Uptime is truncated to whole seconds before storage, so up to a second of elapsed time
		// can be lost per save.
		SaveFloat("UptimeAtCheck", (int)s_LastValidUptime );
    }

	/// <summary>
	/// Returns true only when a nonzero uptime was stored; otherwise it anchors at the current
	/// uptime and returns false so the caller saves fresh data. A missing or unparsable date falls
	/// back to UtcNow.
	/// </summary>
	private static bool LoadTimeAndUptime()
	{
        s_LastValidTime = LoadDateTime("LastValidTime", DateTime.UtcNow);
        s_LastValidUptime = LoatFloat("UptimeAtCheck", 0);
	
		if (s_LastValidUptime == 0)
		{
			s_LastValidUptime = GetDeviceUptime();
		}
		else
		{
			return true;
		}
        
        return false;
    }    

    public static DateTime GetDeviceDateTime()
	{
		if (s_Instance == null)
			Init();
		
		// Runs one Update at once so a call made before the first frame, or right after resume,
		// still sees a current offset.
		if (s_bNeedsUpdate)
		{
			s_bNeedsUpdate = false;
			s_Instance.Update();
		}		
		
		// The offset is applied to local time here and to UTC in GetDeviceDateTimeUTC; both share
		// the same correction.
		DateTime clockTime = DateTime.Now;
        clockTime = clockTime.AddMilliseconds(s_dLocalClockOffsetMS);
        return clockTime;
    }

    public static DateTime GetDeviceDateTimeUTC()
    {
        if (s_Instance == null)
            Init();

        if (s_bNeedsUpdate)
        {
            s_bNeedsUpdate = false;
            s_Instance.Update();
        }

        DateTime clockTime = DateTime.UtcNow;
        clockTime = clockTime.AddMilliseconds(s_dLocalClockOffsetMS);
        return clockTime;
    }

    public static double GetDeviceUptime()
    {
        double msSinceBoot = MachBinding.Uptime();
        // The raw reading is taken as milliseconds and turned into seconds, the unit the anchor
        // and the 10-second threshold use.
        double sinceBoot = msSinceBoot / 1000.0;
        return sinceBoot;
	}

	static void SaveFloat(string strKey, float fValue)
	{
		PlayerPrefs.SetFloat(strKey, fValue);
	}

	static void SaveDateTime(string strKey, DateTime dtValue)
	{
		// The format must match the pattern LoadDateTime parses; invariant culture keeps digits
		// and separators the same in every locale.
		PlayerPrefs.SetString(strKey, dtValue.ToString("yyyyMMdd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
	}

	static float LoatFloat(string strKey, float fValue)
	{
		if (PlayerPrefs.HasKey(strKey) == true)
		{
			return PlayerPrefs.GetFloat(strKey);
		}
		else
		{
			return fValue;
		}
	}
	static DateTime LoadDateTime(string strKey, DateTime dtValue)
	{
		if (PlayerPrefs.HasKey(strKey) == true)
		{
			string strDateTime = PlayerPrefs.GetString(strKey);
			DateTime dtResult;
            dtResult = new DateTime();		
			if (DateTime.TryParseExact(	strDateTime, 
				"yyyyMMdd HH:mm:ss", 
				System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.None,
				out dtResult))
			{
				return dtResult;
			}
		}
		return dtValue;
	}	
}
