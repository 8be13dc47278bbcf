using UnityEngine;

/// <summary>
/// What the phone offers for social sharing.
/// </summary>
public class SocialManager
{
	public static readonly SocialManager instance = new SocialManager();

	private const string FacebookPackageName = "com.facebook.katana";

	/// <summary>
	/// Whether the Facebook app is on the phone: it has a launch intent.
	/// </summary>
	public bool FacebookInstalled
	{
		get
		{
			AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
			return packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", FacebookPackageName) != null;
		}
	}
}
