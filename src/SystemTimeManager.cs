/*
 * Fetches the current time as text from a time server once, in Awake. It then reports server-based
 * time by adding the real seconds elapsed since the reply arrived. Until a reply has parsed,
 * hasServerDateTime is false and GetCurrentTime falls back to the local clock.
 */
using UnityEngine;
using System.Collections;
using System;

public class SystemTimeManager : MonoBehaviour
{
    public static SystemTimeManager Instance = null;

    private static string URL_TIME_STRING = "http://timeserver.example:8057/get_str_time";

    private static string URL_TIME_LONG = "http://timeserver.example:8057/get_stamp_time";

    //网络时间
    private DateTime NoteServerDateTime;
    //本地时间
    private float NoteLocalTime;
    //时间是否获得到
    private bool hasServerTime;

    // Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // The object survives scene loads, and the only request starts here in Awake.
        DontDestroyOnLoad(gameObject);

        hasServerTime = false;
        StartCoroutine(SetNoteServerDateTime());
    }

    /// <summary>
    /// 字符串转换成DateTime格式
    /// </summary>
    /// <param name="timeString">"2010-11-25-15-10-30"</param>
    /// <returns></returns>
    public static DateTime StringToDateTime(string timeString)
    {
        //"2010-11-25-15-10-30"
        DateTime time;
        System.Globalization.DateTimeFormatInfo dtFormat = new System.Globalization.DateTimeFormatInfo();
		dtFormat.ShortDatePattern = "yyyy-MM-dd-HH-mm-ss";
        // ParseExact requires the text to match the pattern exactly and throws FormatException
        // otherwise.
        time = DateTime.ParseExact(timeString, dtFormat.ShortDatePattern, dtFormat);
        return time;
    }

    /// <summary>
    /// DateTime格式转换成字符串yyyy-MM-dd-HH-mm-ss
    /// </summary>
    /// <param name="dataTime"></param>
    /// <returns></returns>
    public static string DateTimeToString(DateTime dataTime)
    {
		string timeString = dataTime.ToString("yyyy-MM-dd-HH-mm-ss");
        return timeString;
    }

    /// <summary>
    /// 得到目前服务器的时间 DateTime
    /// </summary>
    /// <returns></returns>
    public DateTime GetCurrentTime()
    {
        if (hasServerTime)
        {
            //获取当前游戏时间
            float currentTime = Time.realtimeSinceStartup - NoteLocalTime;
            //加上网络时间和当前游戏时间的差值
            DateTime calcializeTime = NoteServerDateTime.AddSeconds((double)currentTime);
            return calcializeTime;
        }
        return DateTime.Now;
    }

    /// <summary>
    /// 检查是否存在服务器时间 
    /// </summary>
    public bool hasServerDateTime(){ 
        return hasServerTime;
    }

    /// <summary>
    /// 获取服务器时间string
    /// </summary>
    /// <returns></returns>
    IEnumerator SetNoteServerDateTime()
    {
        WWW www = new WWW(URL_TIME_STRING);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            // If the reply does not parse, the exception ends the coroutine before the flag is
            // set, so hasServerTime stays false.
            NoteServerDateTime = StringToDateTime(www.text);
            NoteLocalTime = Time.realtimeSinceStartup;
            hasServerTime = true;
        }
        else
        {
            Debug.LogError("获取网络时间错误 error = " + www.error);
        }
    }

    /// <summary>
    /// 获得long 型的时间戳  (时间差)
    /// </summary>
    private IEnumerator getTimeLong(){
        
        WWW www = new WWW(URL_TIME_STRING);
        
        yield return www;

        Debug.LogError("获取网络时间 = " + www.text);
    }
   


}
