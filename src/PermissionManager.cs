using UnityEngine;
using System;

/// <summary>
/// Bridges to a Java permission helper; its results come back through a Unity message to the game
/// object named "PermissionManager".
/// </summary>
public class PermissionManager : MonoBehaviour
{

    public enum AndroidPermission
    {
        WRITE_EXTERNAL_STORAGE
    }
    private static PermissionManager instance = null;

    public static Action<bool> PermissionRequestCallback;

    private static bool isInitialized = false;
    private const string PERMISSION_GRANTED = "PERMISSION_GRANTED";
    private const string PERMISSION_DENIED = "PERMISSION_DENIED";
    private const string PERMISSION_MANAGER = "PermissionManager";

    public void Awake()
    {
        instance = this;

        // Prevent destroy behavior so the game object with this instance can live
        DontDestroyOnLoad(this.gameObject);

        // The Java side finds this object by name, so the name must match PERMISSION_MANAGER
        // exactly.
        if (this.name != PERMISSION_MANAGER)
        {
            this.name = PERMISSION_MANAGER;
        }
    }

    private static AndroidJavaClass permissionManagerClass;
    private static AndroidJavaObject activity;
    /// <summary>
    /// Runs lazily on the first request; Java class and activity stay cached for the rest of the
    /// session.
    /// </summary>
    private static void Initialize()
    {
        // If there is no instance of Permission Manager create in scene
        if (instance == null)
        {
            GameObject obj = new GameObject();
            instance = obj.AddComponent<PermissionManager>();
            obj.name = PERMISSION_MANAGER;
        }
        // Create java class instance
        permissionManagerClass = new AndroidJavaClass("com.monkeys.permissionmanager.PermissionManager");

        // Get activity instance
        AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = actClass.GetStatic<AndroidJavaObject>("currentActivity");

        isInitialized = true;
    }

    /// <summary>
    /// Launches Permission GUI for the inputted permission
    /// Please make sure have a PermissionManager.PermissionRequestCallback ready if you are going to use this
    /// </summary>
    /// <param name="permission"></param>
    public static void GrantPermission(AndroidPermission permission)
    {
        if (!isInitialized)
            Initialize();

        // Request the permission
        permissionManagerClass.CallStatic("grantPermission", activity, (int)permission);
    }

    /// <summary>
    /// Called by name from the Java side; any message other than PERMISSION_GRANTED counts as
    /// denied.
    /// </summary>
    private void PermissionRequestCallbackInternal(string message)
    {
        bool permissionStatus = (message == PERMISSION_GRANTED);
        if (PermissionRequestCallback != null)
        {
            PermissionRequestCallback(permissionStatus);
        }
    }
}
