/*
 * Routes the puzzle button from the canvas and from the gallery to the puzzle app or, when that
 * app is missing, asks the user to download it and finishes the share when the app regains focus.
 * Two busy flags remember which screen started the request, a third records that the store was
 * opened, and the gallery path also keeps the chosen thumbnail. OnApplicationFocus reads all three
 * when focus returns and then clears them, so a pending share lasts for only one trip away from
 * the app.
 */
using UnityEngine;
using UnityEngine.UI;

public class Puzzle : MonoBehaviour {

    /// <summary>
    /// Set when the download popup opens from the canvas, and cleared on the next focus gain
    /// whatever the outcome.
    /// </summary>
    bool busyWithPuzzleFromCanvas = false;
    bool busyWithSharingFromGallery = false;
    bool directedToPlayStore = false;
    /// <summary>
    /// Used only by the gallery path, so that the file name can be rebuilt after the user comes
    /// back from the store.
    /// </summary>
    ColoringPageThumbnail thumbNailForPuzzle;

    public void puzzleFromCanvas()
    {
        Singleton<StampManager>.Instance.DeactivateStampEditMode(false);
        Singleton<TextManager>.Instance.DeactivateTextEditMode(false);

        Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleButton, "Location", "Canvas");
        if (Sharing.IsPackageInstalledOnAndroid(sharingMethods.Puzzle))
        {
            Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleAppInstalled, "Installed", "Yes");
            Singleton<SaveLoad>.Instance.ShareOnNextFrame("puzzle");
        }
        else
        {
            Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleAppInstalled, "Installed", "No");
            PopupManager.instance.OpenPopup(PopupType.PuzzleAskDownload);
            busyWithPuzzleFromCanvas = true;
        }
    }

    public void GoToPuzzleAppDownloadPage()
    {
        // Must be set before the store opens, because returning from the store triggers
        // OnApplicationFocus, which shares only when this flag is set.
        directedToPlayStore = true;
        WindowManager.instance.OpenAppStore(RemoteSettings.Settings.puzzle_package_name);
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if(focusStatus)
        {
            // The canvas case is tested first, so if both busy flags were set the canvas is shared
            // and the reset below drops the gallery request.
            if (busyWithPuzzleFromCanvas && directedToPlayStore && Sharing.IsPackageInstalledOnAndroid(sharingMethods.Puzzle))
            {
                Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleAppReturnFromStore, "Result", "InstalledPuzzleSent");
                Singleton<SaveLoad>.Instance.ShareOnNextFrame("puzzle");
            }
            else if (busyWithSharingFromGallery && directedToPlayStore && Sharing.IsPackageInstalledOnAndroid(sharingMethods.Puzzle))
            {
                Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleAppReturnFromStore, "Result", "InstalledPuzzleSent");
                Sharing.ShareImageFileOnAndroidWithMethod("Puzzle", thumbNailForPuzzle.ColoringPageName + "_share.jpg", sharingMethods.Puzzle);
            }
            else if(directedToPlayStore)
            {
                Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleAppReturnFromStore, "Result", "NotInstalled");
            }

            busyWithSharingFromGallery = false;
            busyWithPuzzleFromCanvas = false;
            directedToPlayStore = false;
        }
    }

    public void puzzleFromGallery(ColoringPageThumbnail thumb)
    {
        Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleButton, "Location", "Gallery");
        if (Sharing.IsPackageInstalledOnAndroid(sharingMethods.Puzzle))
        {
            Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleAppInstalled, "Installed", "Yes");
            // The file name comes from the page name, so Fish_fish_2 gives Fish_fish_2_share.jpg,
            // which Sharing copies out of the saved-data folder.
            Sharing.ShareImageFileOnAndroidWithMethod("Puzzle", thumb.ColoringPageName + "_share.jpg", sharingMethods.Puzzle);
        }
        else
        {
            Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.PuzzleAppInstalled, "Installed", "No");
            thumbNailForPuzzle = thumb;
            PopupManager.instance.OpenPopup(PopupType.PuzzleAskDownload);
            busyWithSharingFromGallery = true;
        }
    }

}
