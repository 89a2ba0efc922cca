/*
 * Shares an image through the Social plugin to the one platform listed. Each call first saves
 * either a screenshot or a Resources texture as a PNG under the persistent data path, then passes
 * that file's path. Both entry points are static, and the screenshot path runs its coroutine on
 * Instance, so a ShareManager must have woken first.
 */
using UnityEngine;
using System.Collections;

public class ShareManager : MonoBehaviour
{


    public static ShareManager Instance = null;

    static Platform[] platforms = { Platform.WEIXIN };

    static Social.ShareDelegate callback = new Social.ShareDelegate(delegate(Platform platform, int stCode, string errorMsg)
    {
        // A status of 200 is logged as success; any other code logs a failure together with the
        // error text.
        if (stCode == 200)
        {
            UnityEngine.Debug.Log("分享成功");
        }
        else {
            UnityEngine.Debug.Log("分享失败" + errorMsg);
        }
    });

    // Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
		DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        string AppID = string.Empty;

		AppID = "YOUR_APP_ID";
    }


	public static void OpenShareWithImage(string word)
	{
        Instance.StartCoroutine(ShareScreenshot(word));
	}

	private static IEnumerator ShareScreenshot(string word)
	{
		// Waiting for the end of the frame lets ReadPixels capture the fully rendered screen.
		yield return new WaitForEndOfFrame();
		Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply();
		System.IO.File.WriteAllBytes(Application.persistentDataPath+"/Sceenshot.png", tex.EncodeToPNG());
		Destroy(tex);
		Social.OpenShareWithImagePath (platforms, word, Application.persistentDataPath+"/Sceenshot.png", callback);
	}

	public static void OpenShareWithImagePath(string word, string resfile)
	{
		Texture2D tex2d = Resources.Load(resfile) as Texture2D;       

		System.IO.File.WriteAllBytes(Application.persistentDataPath+"/icon.png", tex2d.EncodeToPNG());

		Social.OpenShareWithImagePath (platforms, word, Application.persistentDataPath+"/icon.png", callback);
	}
}
