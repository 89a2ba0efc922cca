using UnityEngine;
using System.Runtime.InteropServices;

public class CustomMogo  
{
	#if UNITY_IOS
	[DllImport("__Internal")]
	private static extern void _registerMogo(string appKey);

	[DllImport("__Internal")]
	private static extern void _displayAds();
	#endif


	public static void init(string appkey)
	{
		if (Application.platform != RuntimePlatform.OSXEditor 
						&& Application.platform != RuntimePlatform.WindowsEditor
		    			&& !PlayerDiamondManager.Instance.IsNoADS) 
		{
			#if UNITY_IOS
			_registerMogo (appkey);
			#endif
		}
	}

	public static void showAds()
	{
		if (Application.platform != RuntimePlatform.OSXEditor 
					&& Application.platform != RuntimePlatform.WindowsEditor 
		    		&& !PlayerDiamondManager.Instance.IsNoADS) 
		{
		#if UNITY_IOS
			_displayAds ();
		#endif
		}
	}
}
