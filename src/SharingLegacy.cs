/*
 * Shares artwork on old Android devices. Both public methods put one JPEG at a fixed name in the
 * external folder, one by encoding a texture and the other by copying a saved file, then hand it
 * to a shared routine that builds an ACTION_SEND intent with the file URI and the message. Email
 * and General open a chooser, and other methods target one app package. Any exception while
 * writing the file or starting the intent shows one notification instead of propagating.
 */
using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Share intents for Android below API 19, which knows no FileProvider: the image is written to the external
/// files folder and passed on as a file URI.
/// </summary>
public static class SharingLegacy {
    /// <summary>
    /// Every share reuses this name and overwrites the previous file, so only the last shared image
    /// stays in the external folder.
    /// </summary>
    private static string legacyShareFileName = "my-artwork-share.jpg";

    public static void ShareImageTextureOnAndroidWithMethod(string message, Texture2D imageTexture, sharingMethods method)
    {
        try
        {
            File.WriteAllBytes(MonkeysPath.ExternalPath + "/" + legacyShareFileName, imageTexture.EncodeToJPG());
            ShareImageAndTextThroughFileUri(MonkeysPath.ExternalPath + "/" + legacyShareFileName, message, method);
        }
        catch (Exception)
        {
            PopupManager.instance.ShowNotification("Sharing your artwork failed. ");
        }
    }

    public static void ShareImageFileOnAndroidWithMethod(string message, string imageFileName, sharingMethods method)
    {
        try
        {
            // The true flag overwrites the copy left by an earlier share; a missing source file
            // throws and lands in the catch below.
            File.Copy(MonkeysPath.SavingDataPath + "/" + imageFileName, MonkeysPath.ExternalPath + "/" + legacyShareFileName, true);
            ShareImageAndTextThroughFileUri(MonkeysPath.ExternalPath + "/" + legacyShareFileName, message, method);
        }
        catch (Exception)
        {
            PopupManager.instance.ShowNotification("Sharing your artwork failed. ");
        }
    }

    private static void ShareImageAndTextThroughFileUri(string filePath, string message, sharingMethods method)
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        // Email declares message/rfc822 so that the chooser offers mail apps; every other method
        // declares a JPEG.
        if (method != sharingMethods.Email)
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");
        else
            intentObject.Call<AndroidJavaObject>("setType", "message/rfc822");

        AndroidJavaObject imageURI = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + filePath);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), imageURI);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

        switch (method)
        {
            case sharingMethods.Email:
            case sharingMethods.General:
                AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share");
                currentActivity.Call("startActivity", jChooser);
                break;
            default:
                // The intent is bound to that method's package, so no chooser appears; if that app
                // is not installed, startActivity throws and the caller's catch shows the
                // notification.
                intentObject.Call<AndroidJavaObject>("setPackage", Sharing.Packagenames[method]);
                currentActivity.Call("startActivity", intentObject);
                break;
        }
    }
}
