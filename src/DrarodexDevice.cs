using UnityEngine;

/// <summary>
/// Facts of the Android device.
/// </summary>
public static class DrarodexDevice
{
	/// <summary>
	/// The Android SDK level of the device.
	/// </summary>
	public static int DeviceSDK
	{
		get
		{
			using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
			{
				return version.GetStatic<int>("SDK_INT");
			}
		}
	}
}
