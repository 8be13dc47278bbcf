/*
 * Works out how much of the screen the drawing canvas may use above the ad banner and a reserved
 * bottom margin, and stores the results in pixels. It then moves itself to the canvas bottom and
 * tells the coloring, drawing, saving, zoom, camera and rotation components to adapt. Awake runs
 * this once after leaving fullscreen, and checkChangedScreenHieght runs it again when the screen
 * height differs from the last one used.
 */
using UnityEngine;

/// <summary>
/// Handles Startup settings of screensize etc. then automaticly called by
/// awake.
/// </summary>
public class CanvasBackground : Singleton<CanvasBackground>
{
    /// <summary>
    /// serialized variable to set the white background color to clearcolor
    /// </summary>
    [SerializeField]
    private GameObject whiteBackground = null;

    /// <summary>
    /// the canvas height factors in:
    /// 1. the height of the banner from the user. but only if it is active.
    /// 2. the bottom percentage of the minimum screen height the user wants.
    /// </summary>
    private int bannerHeightPixels;

    /// <summary>
    /// what is the minimum y position of the canvas to prevent overlapping with
    /// the banner.
    /// </summary>
    private int canvasMinY;

    /// <summary>
    /// what is the height of the canvas exactly based on the above variables.
    /// </summary>
    private int canvasHeight;

    public int BannerHeightPixels {get {return bannerHeightPixels;}}
    public int CanvasMinY {get {return canvasMinY;}}
    public int CanvasHeight {get {return canvasHeight;}}

    /// <summary>
    /// the percentage bottom of the screen to not use.
    /// </summary>
    public float bottomPercentageFree;

    /// <summary>
    /// to check when for instance the android menu has dissapeared to readjust
    /// back the canvas and all the other objects.
    /// </summary>
    private int lastScreenHieghtUsed;

    /// <summary>
    /// to reset window from index when killing the webview.
    /// </summary>
    [SerializeField]
    private CameraControl cameraControl = null;

    /// <summary>
    /// turns off fullscreen and sets the canvas sizes.
    /// </summary>
    void Awake()
    {
        UnityEngine.Screen.fullScreen = false;
        setCanvasSizes();
    }

    /// <summary>
    /// does the construction for the canvasMinY, canvasHeight etc based on input banner.
    /// </summary>
    public void setCanvasSizes()
    {
        // The coloring canvas background is shown only while the sizes are rebuilt and is hidden
        // again at the end.
        WindowManager.instance.ShowColoringCanvasBackground(true);

        Debug.Log("Screentest height: " + Screen.height);
        // Recorded so checkChangedScreenHieght can tell whether the height has changed since this
        // last ran.
        lastScreenHieghtUsed = Screen.height;

        whiteBackground.transform.localScale = new Vector3(100000,100000,0.1f);

        // The banner height is read as thousandths of the screen height: a value of 80 on a
        // 1600-pixel screen gives round(0.08 × 1600) = 128 pixels.
        bannerHeightPixels = Mathf.RoundToInt(Singleton<AdvertisingManager>.Instance.GetBannerHeight()/1000f*Screen.height);
        // The free bottom share is taken from the space above the banner: with 128 banner pixels,
        // a 1600-pixel screen and bottomPercentageFree 5, this gives 128 + round(1472 × 0.05) =
        // 128 + 74 = 202, which leaves a canvasHeight of 1398.
        canvasMinY = bannerHeightPixels + Mathf.RoundToInt((Screen.height-bannerHeightPixels)*bottomPercentageFree/100);
        canvasHeight = Screen.height - canvasMinY;

        gameObject.transform.position = new Vector3(0,canvasMinY,0);

        // These run only after the three sizes are stored, and RotationCenter receives the fresh
        // CanvasHeight.
        Singleton<Coloring>.Instance.handleCanvasSizeChange();
        Singleton<MandalaCreator>.Instance.changeCanvasSize();
        Singleton<FillDrawer>.Instance.handleCanvasSizeChange();
        Singleton<SaveLoad>.Instance.handleCanvasSizeChange();
        Singleton<AdvertisingManager>.Instance.setGUIContainerForBannerHeight();
        Singleton<ZoomContainer>.Instance.ResetZoom();
        cameraControl.setCamera();
        Singleton<RotationCenter>.Instance.setInitialPosition(CanvasHeight);

        WindowManager.instance.ShowColoringCanvasBackground(false);
    }

    public void checkChangedScreenHieght()
    {
        // Skipped while the "canvas" page is active, so the layout is rebuilt only from another
        // page.
        if(UnityEngine.Screen.height != lastScreenHieghtUsed && WindowManager.instance.ActivePage != "canvas")
        {
            Debug.Log("Canvasheight changed");
            setCanvasSizes();
        }
    }
}
