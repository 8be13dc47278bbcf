/*
 * One gallery tile for a coloring page, saved drawing, mystery page or created mandala, exposing
 * its editor-set name and flags to other code. Setting IsLocked also toggles the lock badge.
 * ShowClick and ResetClick swap the thumb image for a wait image in the simple theme, or recolor
 * the tile otherwise. The delete and share actions store the tile in the static activeThumbnail
 * before opening the matching popup, so the popup's handler can find the tile.
 */
using UnityEngine;
using UnityEngine.UI;
using Util.Logging;

public class ColoringPageThumbnail : MonoBehaviour {
    /// <summary>
    /// Shared by all tiles and overwritten by each delete or share action. Nothing here clears it,
    /// so it holds the last tile acted on.
    /// </summary>
    public static ColoringPageThumbnail activeThumbnail;
    [SerializeField]
    string coloringPageName;

    [SerializeField]
    bool isColoringPage;

    [SerializeField]
    bool isSavedDrawing;


    [SerializeField]
    bool isMysteryColoringPage;

    [SerializeField]
    bool isCreatedMandala = false;

    [SerializeField]
    bool islocked;

    [SerializeField]
    Color InactiveBackColor;

    [SerializeField]
    Color ClickedBackColor;

    [SerializeField]
    Color unlockedLockColor;

    [SerializeField]
    Color LockedColorNoHighlight;

    [SerializeField]
    Color LocekdColorWithHighlight;

    [SerializeField]
    Image lockBadge;

    [SerializeField]
    Image newBadge;

    [SerializeField]
    GameObject deleteButtonForCreatedMandala;

    [SerializeField]
    GameObject thumbImage;

    [SerializeField]
    GameObject waitImage;

    public string ColoringPageName {
        get {
            return this.coloringPageName;
        }
        set {
            this.coloringPageName = value;
        }
    }

    public bool IsColoringPage {
        get {
            return this.isColoringPage;
        }
        set {
            this.isColoringPage = value;
        }
    }

    public bool IsSavedDrawing {
        get {
            return this.isSavedDrawing;
        }
        set {
            this.isSavedDrawing = value;
        }
    }

    public bool IsMysteryColoringPage {
        get {
            return this.isMysteryColoringPage;
        }
        set {
            this.isMysteryColoringPage = value;
        }
    }

    public bool IsCreatedMandala {
        get {
            return this.isCreatedMandala;
        }
        set {
            this.isCreatedMandala = value;
        }
    }

    public bool IsLocked {
        get {
            return this.islocked;
        }
        set {
            // Only assignments through this property toggle the badge; the serialized value alone
            // does not change it.
            this.islocked = value;
            lockBadge.gameObject.SetActive(value);
        }
    }

    public void ShowClick() {
        if (SettingsTheme.IsSimpleTheme) {
            thumbImage.SetActive(false);
            waitImage.SetActive(true);
        } else {
            // Requires an Image on the same GameObject. If there is none, GetComponent returns
            // null and the color assignment throws.
            this.gameObject.GetComponent<Image>().color = ClickedBackColor;
        }
    }

    public void ResetClick() {
        if (SettingsTheme.IsSimpleTheme) {
            thumbImage.SetActive(true);
            waitImage.SetActive(false);
        } else {
            this.gameObject.GetComponent<Image>().color = InactiveBackColor;
        }
    }

    //
    // Options menu for a created Drawing
    //

    public void DeleteDrawing() {
        ColoringPageThumbnail.activeThumbnail = this;
        PopupManager.instance.OpenPopup(PopupType.DeleteDrawingFromGallery);
    }

    public void DeleteCreatedMandala() {
        ColoringPageThumbnail.activeThumbnail = this;
        PopupManager.instance.OpenPopup(PopupType.DeleteCreatedMandala);
    }

    public void ShareDrawing() {
        ColoringPageThumbnail.activeThumbnail = this;
        PopupManager.instance.OpenPopup(PopupType.ShareFromGallery);

    }

    public void SetDeleteButtonForCreatedMandala() {
        // Only shows the button and never hides it, and only for a created mandala that is not
        // also marked as a saved drawing.
        if (isCreatedMandala && !isSavedDrawing) {
            deleteButtonForCreatedMandala.SetActive(true);
        }
    }
}
