/*
 * Derives an integer build number from the app version string and records in PlayerPrefs the build
 * number first seen on this device. Log text is forwarded to the Unity console only when the build
 * number is odd.
 */
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Writes a text in the unity console
/// </summary>
public static class WriteLog
{
    private static int appVersion;
    public static int BundleVersion
    {
        get
        {
            if (appVersion == 0)
                int.TryParse(Regex.Replace(Application.version, "[^0-9]", string.Empty), out appVersion);

            return appVersion;
        }
    }

    public static int OriginalBundleVersion
    {
        get
        {
            if (PlayerPrefs.HasKey("OriginalBundleVersion"))
            {
                return PlayerPrefs.GetInt("OriginalBundleVersion");
            }
            else
            {
                // On devices already used on an earlier day, a fixed value chosen by theme is
                // stored instead of the current build; on a first day, the current build is
                // stored.
                if (Singleton<DayTool>.Instance.NumberOfDaysSinceFirstStart > 0)
                {
                    // Can't know which version simple theme or normal version
                    if (SettingsTheme.IsSimpleTheme)
                    {
                        PlayerPrefs.SetInt("OriginalBundleVersion", 416);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("OriginalBundleVersion", 1000);
                    }
                    return PlayerPrefs.GetInt("OriginalBundleVersion");
                }

                PlayerPrefs.SetInt("OriginalBundleVersion", BundleVersion);
                return BundleVersion;
            }
        }
    }

    public static bool IsBeta
    {
        get
        {
            // An odd build number such as 123 counts as beta, and only then does Write log
            // anything.
            return BundleVersion % 2 != 0;
        }
    }

    public static void Write(string text)
    {
        if(IsBeta)
        {
            Debug.Log("Unitytest: " + text);
        }
    }
}
