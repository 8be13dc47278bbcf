/*
 * Sends images or text from the app to other Android apps through intents built with Unity's Java
 * bridge. Initialize, which most entry points run lazily, caches Java class handles and a map from
 * sharing method to target package; the puzzle entry in that map follows remote settings. Image
 * shares first place a JPEG in a tempshare folder under the internal path, keeping only the newest
 * numbered file, and then hand it out as a FileProvider content URI. Devices below API level 19 go
 * to SharingLegacy instead. Email and General open a chooser, while the other methods target one
 * package directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public static class Sharing {
    /// <summary>
    /// Counter for temp file names, held only in memory, so numbering restarts at 1 on each launch;
    /// together with tempSharePath and oldExtension it locates the previous file to delete.
    /// </summary>
    private static int fileNumber = 0;
    private static string tempSharePath;
    private static string oldExtension;

    private static AndroidJavaClass unity;
    private static AndroidJavaObject currentActivity;
    private static AndroidJavaClass intentClass;
    private static AndroidJavaClass uriClass;
    private static AndroidJavaClass fileProviderClass;
    private static AndroidJavaClass buildVersion;

    private static Dictionary<sharingMethods, string> packagenames = new Dictionary<sharingMethods, string>();

    private static bool isInitDone = false;

    //original caches (since puzzle package may not be installed we have to store these values
    private static string cacheMessage;
    private static string cacheImageFileName;
    private static sharingMethods cacheSharingMethod;
    private static Texture2D cacheImageTexture;

    public static Dictionary<sharingMethods, string> Packagenames
    {
        get
        {
            return packagenames;
        }
    }

    /// <summary>
    /// initialize
    /// </summary>
	public static void Initialize()
    {
        // Subscribing first means a later remote settings fetch overwrites the puzzle package read
        // below. Add throws on a duplicate key, so this must run at most once, which isInitDone
        // guards for the lazy callers.
        RemoteSettings.OnRemoteSettingsRetrieved += SetPuzzlePackage;

        packagenames.Add(sharingMethods.Facebook, "com.facebook.katana");
        packagenames.Add(sharingMethods.Whatsapp, "com.whatsapp");
        packagenames.Add(sharingMethods.Twitter, "com.twitter.android");
        packagenames.Add(sharingMethods.Puzzle, RemoteSettings.Settings.puzzle_package_name);

        Debug.Log("Unitytest Android version: " + AndroidVersionCode());

        //initialize references to java classes
        unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        intentClass = new AndroidJavaClass("android.content.Intent");
        uriClass = new AndroidJavaClass("android.net.Uri");
        // ShareImageAndTextThroughFileProvider needs this handle, so image sharing depends on
        // Initialize having run.
        fileProviderClass = new AndroidJavaClass("android.support.v4.content.FileProvider");

        isInitDone = true;
    }

    /// <summary>
    /// Deletes the previous temp file and returns the next name. The first call with "jpg" deletes
    /// nothing because fileNumber is 0, turns the extension into ".jpg" and returns
    /// my-artwork-1.jpg. The second call deletes tempSharePath/my-artwork-1.jpg and returns
    /// my-artwork-2.jpg. tempSharePath must be set before the call, and an empty extension makes
    /// Substring throw.
    /// </summary>
    static string getNewFileNameAndDeleteOldFile(string extension)
    {
        string nameBase = "my-artwork-";

        if(fileNumber > 0 && File.Exists(tempSharePath + "/" + nameBase + fileNumber + oldExtension))
            File.Delete(tempSharePath + "/" + nameBase + fileNumber + oldExtension);

        oldExtension = extension;

        if (oldExtension.Substring(0, 1) != ".")
            oldExtension = "." + oldExtension;

        fileNumber++;

        return nameBase + fileNumber + oldExtension;
    }

    /// <summary>
    /// Updates the puzzle entry in place when it exists, so repeated remote settings fetches never
    /// hit a duplicate key.
    /// </summary>
    public static void SetPuzzlePackage()
    {
        if (packagenames.ContainsKey(sharingMethods.Puzzle))
            packagenames[sharingMethods.Puzzle] = RemoteSettings.Settings.puzzle_package_name;
        else
            packagenames.Add(sharingMethods.Puzzle, RemoteSettings.Settings.puzzle_package_name);

    }

    /// <summary>
    /// Will share an image and a message to a specified package (method)
    /// </summary>
    public static void ShareImageTextureOnAndroidWithMethod(string message, Texture2D imageTexture, sharingMethods method)
    {
        if (!isInitDone)
            Initialize();

        //should we fallback to legacy method?
        if(AndroidVersionCode() < 19)
        {
            SharingLegacy.ShareImageTextureOnAndroidWithMethod(message, imageTexture, method);
            return;
        }

        // Must be set before getNewFileNameAndDeleteOldFile runs, because that method builds the
        // old file's path from it.
        tempSharePath = MonkeysPath.InternalPath + "/tempshare";

        //what is the jpg filename?
        string imageFileName = getNewFileNameAndDeleteOldFile("jpg");

        //first make sure directory "tempshare" exists
        if (!System.IO.Directory.Exists(tempSharePath))
            System.IO.Directory.CreateDirectory(tempSharePath);

        //save the texture as JPG and share it
        try
        {
            byte[] bytes = imageTexture.EncodeToJPG();
            // FileMode.Create overwrites a leftover file of the same name from an earlier run.
            using (System.IO.FileStream fs = new System.IO.FileStream(tempSharePath + "/" + imageFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                fs.Write(bytes, 0, bytes.Length);
            }

            ShareImageAndTextThroughFileProvider(imageFileName, MonkeysPath.InternalPath, "tempshare", message, method);
        }
        catch
        {
            PopupManager.instance.ShowNotification("Sharing your artwork failed. ");
        }
    }


    /// <summary>
    /// Will share an image and a message to a specified package (method)
    /// </summary>
    public static void ShareImageFileOnAndroidWithMethod(string message, string imageFileName, sharingMethods method)
    {
        //should we fallback to legacy method?
        if (AndroidVersionCode() < 19)
        {
            SharingLegacy.ShareImageFileOnAndroidWithMethod(message, imageFileName, method);
            return;
        }

        tempSharePath = MonkeysPath.InternalPath + "/tempshare";
        string shareFileName = getNewFileNameAndDeleteOldFile("jpg");
        
        //first make sure directory "tempshare" exists
        if (!Directory.Exists(tempSharePath))
            Directory.CreateDirectory(tempSharePath);
        //Delete file if already exists
        if (File.Exists(MonkeysPath.InternalPath + "/tempshare/" + shareFileName))
            File.Delete(MonkeysPath.InternalPath + "/tempshare/" + shareFileName);

        //Now copy the original image to the folder and share from there
        try
        {
            // The source is the saved copy under SavingDataPath, such as Fish_fish_2_share.jpg; a
            // missing source throws and ends in the failure notification.
            File.Copy(MonkeysPath.SavingDataPath + "/" + imageFileName, MonkeysPath.InternalPath + "/tempshare/" + shareFileName);
            ShareImageAndTextThroughFileProvider(shareFileName, MonkeysPath.InternalPath, "tempshare", message, method);
        }
        catch (Exception)
        {
            PopupManager.instance.ShowNotification("Sharing your artwork failed. ");
        }
    }


    private static void ShareImageAndTextThroughFileProvider(string fileName, string basePathName, string folderName, string message, sharingMethods method)
    {
        if (!isInitDone)
            Initialize();

        //prepare an intent object
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        //is it an email or is it just general?
        if (method != sharingMethods.Email)
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");
        else
            intentObject.Call<AndroidJavaObject>("setType", "message/rfc822");

        Debug.Log("Unitytest: trying to create fileprovider for file " + fileName + " in basepath " + basePathName + " with specific folder " + folderName);
        //we have to resource to File Providers because Android is mad at us
        AndroidJavaObject tempShareDir = new AndroidJavaObject("java.io.File", basePathName, folderName);
        AndroidJavaObject imageFile = new AndroidJavaObject("java.io.File", tempShareDir, fileName);

        // The authority must match the one the app's manifest declares for its FileProvider, and
        // the file must lie in a path that provider exposes; otherwise getUriForFile throws.
        AndroidJavaObject imageURI = fileProviderClass.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, Application.identifier + ".fileprovider", imageFile);

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), imageURI);

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

        // setFlags replaces all existing flags; the read grant lets the receiving app open the
        // content URI.
        intentObject.Call<AndroidJavaObject>("setFlags", intentClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));

        switch (method)
        {
            case sharingMethods.Email:
            case sharingMethods.General:
                AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");
                currentActivity.Call("startActivity", jChooser);
                break;
            default:
                // packagenames holds only the methods added in Initialize, so any other method
                // throws KeyNotFoundException here.
                intentObject.Call<AndroidJavaObject>("setPackage", packagenames[method]);
                currentActivity.Call("startActivity", intentObject);
                break;
        }
    }

    public static void ShareTextOnAndroidWithMethod(string message, sharingMethods method)
    {
        if (!isInitDone)
            Initialize();

        //prepare an intent object
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

        //is it an email or is it just general?
        if (method != sharingMethods.Email)
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        else
            intentObject.Call<AndroidJavaObject>("setType", "message/rfc822");

        //logic for sharing just text
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

        //assign the target package to the intent
        switch (method)
        {
            case sharingMethods.Email:
            case sharingMethods.General:
                AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");
                currentActivity.Call("startActivity", jChooser);
                break;
            default:
                intentObject.Call<AndroidJavaObject>("setPackage", packagenames[method]);
                currentActivity.Call("startActivity", intentObject);
                break;
        }
    }

    public static bool IsPackageInstalledOnAndroid(sharingMethods method)
    {
        // Email and General always count as installed, because they go through a chooser and need
        // no target package.
        if (method == sharingMethods.Email || method == sharingMethods.General)
            return true;

        if (!isInitDone)
            Initialize();

        // These new locals shadow the cached static handles of the same names.
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject packageIntent = null;

        try {
            // getLaunchIntentForPackage returns null when the package is missing or has no
            // launcher entry. Any exception, including a missing key in packagenames, is swallowed
            // and also reads as not installed.
            packageIntent = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", packagenames[method]);
        }
        catch(Exception) {

        }

        if (packageIntent == null)
            return false;
        else
            return true;
    }

    public static int AndroidVersionCode()
    {
        try
        {
            // Reads the two characters after "API-" in the OS description, so "Android OS 9 /
            // API-28 (...)" yields 28; a non-numeric result is logged and gives 0.
            return int.Parse(SystemInfo.operatingSystem.Substring(SystemInfo.operatingSystem.IndexOf("API-") + 4, 2));
        }
        catch (FormatException ex)
        {
            Debug.Log(ex.Message);
            return 0;
        }
    }


}
