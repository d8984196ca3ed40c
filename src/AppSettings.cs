/*
 * Reads the app's Android version name and version code. Each property read walks from the current
 * Unity activity to its PackageManager and fetches a fresh PackageInfo.
 */
using System;
using UnityEngine;

public class AppSettings
{
	public static string  version
	{
		get
		{
			var packageInfo = GetPackageInfo ();
			return packageInfo.Get<string>("versionName");
		}
	}

	public static int buildNumber
	{
		get
		{
			var packageInfo = GetPackageInfo ();
			return packageInfo.Get<int> ("versionCode");
		}
	}

	static AndroidJavaObject GetPackageInfo()
	{
		var unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		var activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
		var context = activity.Call<AndroidJavaObject>("getApplicationContext");
		var packageManager = context.Call<AndroidJavaObject>("getPackageManager");
		var packageName = context.Call<String>("getPackageName");
		// A flags value of 0 asks for the package info without any optional fields.
		return packageManager.Call<AndroidJavaObject> ("getPackageInfo", packageName, 0 );
	}
}
