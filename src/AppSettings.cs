/*
 * Keeps install-wide facts in PlayerPrefs, plus a version code parsed from Application.version and
 * cached in a static field. Awake sets the first-start time once, advances the session counter (1
 * on the first launch, then 2, 3, ...) and records the first-install build version if none is
 * stored yet. Every other property reads or writes PlayerPrefs directly on each access. Only the
 * version code is held in memory, and it is parsed lazily the first time it is needed.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using static Util.Logging.AnalyticsHandler;

public class AppSettings : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until it is first parsed. A failed parse leaves 0, so the &lt; 1 checks parse again
    /// on the next read.
    /// </summary>
    static int versionCode = -1;
    public const int CURRENT_BUILD_VERSION = 11; //update before Release
    private static int sessionNumber = -1;

    public static int SessionNumber
    {
        get
        {
            // With no stored key the getter reports 1 without writing it, which matches what Awake
            // writes on a first launch.
            if (!PlayerPrefs.HasKey("SessionNr"))
            {
                return 1;
            }
            return PlayerPrefs.GetInt("SessionNr");
        }
        set { PlayerPrefs.SetInt("SessionNr", value); }
    }

    public static int BuildVersionFirstInstall
    {
        get
        {

            // Reading this before Awake has run still creates the record, because the getter
            // writes it on first access.
            if (!PlayerPrefs.HasKey("BuildVersionFirstInstall"))
            {
                SetBuildInformationFirstInstall();
            }

            return PlayerPrefs.GetInt("BuildVersionFirstInstall");

        }
    }

    public static bool IsRunningAsBeta
    {
        get
        {
            if (versionCode < 1)
            {
                SetCurrentBundleVersionCode();

            }
            // Odd codes count as beta. "1.2.3" parses to 123, which is odd, so this returns true;
            // "1.2.4" gives 124 and returns false.
            return versionCode % 2 != 0;
        }
    }

    public static string AppInstallDate
    {
        get { return PlayerPrefs.GetString("AppInstallDate", String.Empty); }
        set { PlayerPrefs.SetString("AppInstallDate", value); }
    }

    public static string TimeFirstStartUpDateFormat
    {
        get
        {
            if (!PlayerPrefs.HasKey("TimeFirstStartUp"))
                return String.Empty;
            return PlayerPrefs.GetString("TimeFirstStartUp");
        }

        set { PlayerPrefs.SetString("TimeFirstStartUp", value); }
    }

    public static void SetCurrentBundleVersionCode()
    {
        // Every non-digit is stripped before parsing, so all the dot-separated parts are joined
        // into one number.
        int.TryParse(Regex.Replace(Application.version, "[^0-9]", String.Empty), out versionCode);
    }

    public static int GetCurrentVersionCode()
    {
        if (versionCode < 1)
        {
            SetCurrentBundleVersionCode();
        }
        return versionCode;
    }

    public static int TotalColoringPagesStarted
    {
        get { return PlayerPrefs.GetInt("TotalColoringPagesStarted", 0); }
        set { PlayerPrefs.SetInt("TotalColoringPagesStarted", value); }
    }

    public static int TotalColoringPagesFinished
    {
        get { return PlayerPrefs.GetInt("TotalColoringPagesFinished", 0); }
        set { PlayerPrefs.SetInt("TotalColoringPagesFinished", value); }
    }

    void Awake()
    {

        if (string.IsNullOrEmpty(TimeFirstStartUpDateFormat))
        {
            // Stored as the ToBinary long in string form.
            TimeFirstStartUpDateFormat = DateTime.Now.ToBinary().ToString();
        }

        if (PlayerPrefs.HasKey("SessionNr"))
        {
           SessionNumber++;
        }
        else
        {
            SessionNumber = 1;
        }

        SetBuildInformationFirstInstall();



        Debug.Log("IsRunningAsBeta? " + IsRunningAsBeta);
    }

    private static void SetBuildInformationFirstInstall()
    {
        if (!PlayerPrefs.HasKey("BuildVersionFirstInstall"))
        {
            // The install date and the build version are written only inside this branch, so both
            // are set together, once.
            AppInstallDate = DateTimeUtil.DateTimeToStringPlayerPrefs(DateTime.Now);
           
            if (Singleton<DayTool>.Instance.NumberOfDaysSinceFirstStart > 0)
            {
                //old user
                PlayerPrefs.SetInt("BuildVersionFirstInstall", 1);
            }
            else
            {
                //new user, create base bundlecode on current, else the old game considers all new installs old
                PlayerPrefs.SetInt("BuildVersionFirstInstall", CURRENT_BUILD_VERSION);
            }
           
        }
    }
}
