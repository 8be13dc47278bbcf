/*
 * Keeps one static RemoteDefinitions that starts with its compiled defaults and is overwritten
 * from Firebase Remote Config. Awake subscribes to Firebase initialization; when that fires, the
 * component first copies the already-activated values and then starts a fetch. The fetch
 * continuation activates the new data, copies it into the settings and sets a flag. Update then
 * raises OnRemoteSettingsRetrieved on the main thread. Regaining focus starts another fetch once
 * Firebase is ready. The shared settings object is filled field by field and never replaced, so
 * references obtained through Settings see the updated values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using UnityEngine;
using Util.Logging;
using Random = UnityEngine.Random;

public class RemoteSettings : MonoBehaviour
{
    private static double intervalHoursBetweenFetches = default;

    private static RemoteDefinitions settings = new RemoteDefinitions();

    public delegate void onRemoteSettingsRetrieved();

    /// <summary>
    /// Raised on the main thread once fetched values are loaded.
    /// </summary>
    public static onRemoteSettingsRetrieved OnRemoteSettingsRetrieved;
    /// <summary>
    /// Set by the fetch continuation and read and cleared by Update.
    /// </summary>
    public bool IsDataRetrievedFromFirebase;
    public static RemoteDefinitions Settings
    {
        get { return settings; }
    }

    void Awake()
    {
        AnalyticsHandler.OnFirebaseInitialized += InitializeRemoteSettings;
    }

    void Update()
    {
        // The fetch completes off the main thread, so its subscribers are told here.
        if (IsDataRetrievedFromFirebase)
        {
            // Cleared before the event is raised, so each successful fetch notifies subscribers
            // once.
            IsDataRetrievedFromFirebase = false;
            if (OnRemoteSettingsRetrieved != null) OnRemoteSettingsRetrieved();
        }
    }

    void OnApplicationFocus(bool focus)
    {

        Debug.Log("OnApplicationPause NotificationsSet: " + focus);
        // A focus gain before Firebase is initialized fetches nothing; the initialization path
        // makes the first fetch instead.
        if (focus)
        {
            if (AnalyticsHandler.IsFirebaseInitialized)
            {
                FetchDataAsync();
            }
        }
    }

    private void InitializeRemoteSettings()
    {
        // Cached values that were activated earlier are applied right away, before the network
        // fetch finishes.
        LoadFirebaseToLiveSettings();

        FetchDataAsync();
    }
    private Task FetchDataAsync()
    {
        // FetchAsync only fetches new data if the current data is older than the provided
        // timespan.  Otherwise it assumes the data is "recent enough", and does nothing.
        // By default the timespan is 12 hours, and for production apps, this is a good
        // number.  For this example though, it's set to a timespan of zero, so that
        // changes in the console will always show up immediately.

        if (!AnalyticsHandler.IsFirebaseInitialized)
        {
            // Both shown callers discard the returned task, so a null result here has no effect on
            // them.
            return null;
        }
        Debug.Log(" Firebase Fetching data...");
        System.Threading.Tasks.Task fetchTask =
            FirebaseRemoteConfig.FetchAsync(TimeSpan.FromHours(intervalHoursBetweenFetches));
        // FetchComplete runs whether the fetch succeeded, faulted or was cancelled.
        return fetchTask.ContinueWith(FetchComplete);
    }

    private void FetchComplete(Task fetchTask)
    {
        // The task state is only logged. What happens next depends on LastFetchStatus.
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Firebase  Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Firebase  Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Firebase  Fetch completed successfully!");
        }

        var info = FirebaseRemoteConfig.Info;

        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // Activation must come before LoadFirebaseToLiveSettings, otherwise GetValue would
                // still return the previously active values.
                FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(String.Format("Firebase  Remote data loaded and ready (last fetch time {0}).",
                    info.FetchTime));
                LoadFirebaseToLiveSettings();
                // The flag is set last so that subscribers are told only after the settings are
                // filled.
                IsDataRetrievedFromFirebase = true;
                break;
            // On failure the settings keep their previous values.
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Firebase  Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Firebase  Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }

                break;
            case LastFetchStatus.Pending:
                Debug.Log("Firebase  Latest Fetch call still pending.");
                break;
        }

        // Runs after every outcome, but prints only in beta builds.
        DisplayAllKeys();
    }


    private void DisplayAllKeys()
    {
        if (!AppSettings.IsRunningAsBeta)
        {
            return;
        }
        Debug.Log("Firebase Current Keys:");

        IEnumerable<string> keys = FirebaseRemoteConfig.Keys;

        if (keys == null)
        {
            return;
        }

        foreach (string key in keys)
        {
            Debug.Log(String.Format("Firebase REMOTE key: {0} value: {1}", key,
                FirebaseRemoteConfig.GetValue(key).StringValue));
        }


        // For each local field, logs its name and type and the remote value found under that same
        // name.
        foreach (FieldInfo fieldInfo in settings.GetType().GetFields())
        {
            Debug.Log(String.Format("FIREBASE LOCAL key: {0} with type: {1}",
                fieldInfo.Name, fieldInfo.FieldType));
            Debug.Log(String.Format("FIREBASE LOCAL key: {0} with value: {1}",
                fieldInfo.Name, FirebaseRemoteConfig.GetValue(fieldInfo.Name).StringValue));
        }
    }

    /// <summary>
    /// Only fields whose name appears in the remote keys are overwritten; the others keep their
    /// default or earlier value, and remote keys with no matching field are ignored. The type name
    /// picks the getter: for example, a remote start_delay of "5" is read as LongValue 5 into the
    /// long field. An int field would fall through to the default case and stay unchanged.
    /// </summary>
    private static void LoadFirebaseToLiveSettings()
    {
        foreach (FieldInfo fieldInfo in settings.GetType().GetFields())
        {
            if (doesKeyExist(fieldInfo.Name))
            {
                switch (fieldInfo.FieldType.ToString())
                {
                    case "System.Int64":
                        fieldInfo.SetValue(settings, FirebaseRemoteConfig.GetValue(fieldInfo.Name).LongValue);
                        break;

                    case "System.String":
                        fieldInfo.SetValue(settings, FirebaseRemoteConfig.GetValue(fieldInfo.Name).StringValue);
                        break;

                    case "System.Boolean":
                        fieldInfo.SetValue(settings, FirebaseRemoteConfig.GetValue(fieldInfo.Name).BooleanValue);
                        break;

                    case "System.Double":
                        fieldInfo.SetValue(settings, FirebaseRemoteConfig.GetValue(fieldInfo.Name).DoubleValue);
                        break;

                    default:
                        Debug.Log("FIREBASE REMOTE KEY NOT CONFIGURED LOCALLY!");
                        break;

                }
            }
        }

    }
    /// <summary>
    /// Scans all remote keys for each call using an exact, case-sensitive comparison.
    /// </summary>
    private static bool doesKeyExist(string key)
    {
        IEnumerable<string> keys = FirebaseRemoteConfig.Keys;
        foreach (string keyRemote in keys)
        {
            if (key == keyRemote)
            {
                return true;
            }
        }
        return false;
    }
}
