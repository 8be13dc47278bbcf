/*
 * Manages one movable text item on a zoomable page, built on a TextMeshPro field inside a
 * container RectTransform, with an invisible raycast catcher and a surrounding toolset of handles
 * and buttons. Start runs an initialization coroutine that applies either saved values or
 * defaults, then sizes everything from the rendered text. Most edits follow one pattern: change
 * the text or its font or style, switch TextMeshPro auto-sizing on or off, wait a frame so the
 * rendered values update, fit the container and raycast catcher to them, clamp to minSize and
 * maxSize, and store the result in temporarySize. Dragging stays inside a page border, a handle
 * rotates and resizes the text, and the button bar flips above or below the text when it leaves
 * the view. Undo snapshots are taken a couple of frames after an edit starts and are pushed only
 * if something changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Util.Logging;
using DG.Tweening;

/// <summary>
/// Script family of the current font; SetFontMode and the IsNonLatin property convert between this
/// and a bool.
/// </summary>
public enum FontSelectionMode
{
    Latin,
    NonLatin
};

public class TextObject : MonoBehaviour
{

    /// <summary>
    /// Highlight image on the font panel button for the current font. ToggleFontButtonBackground,
    /// SetNewFontButtonBackground and UndoFontMotherBackground switch it on and off or swap it.
    /// </summary>
    private Image fontMotherBackgroundImage;
    /// <summary>
    /// Snapshot of the text's state, assigned by the CreateUndoStackObject coroutines and compared
    /// in KeepUndoStackObject, so one of those coroutines has to finish before KeepUndoStackObject
    /// is called.
    /// </summary>
    private TextUndoStackObject temporaryUndoStackObject;

    public UnityEngine.RectTransform[] ToolsetHandles;
    public UnityEngine.RectTransform ButtonsParent;
    /// <summary>
    /// CheckIfButtonBarIsOverBorder counts indices 0 and 1 as top detectors and every later index
    /// as a bottom detector. A side is reported as crossed only when its count is exactly 2.
    /// </summary>
    public Transform[] buttonBarBorderDetectors;

    // Deselect animation parameters
    [Header("Deselect animation parameters")]
    [SerializeField]
    private Vector2 punchAmount = new Vector2(0.1f, 0.1f);
    [SerializeField]
    private float punchDuration = 0.5f;
    [SerializeField]
    private int punchVibrato = 8;

    [SerializeField]
    private float punchElasticity = 0.5f;

    /// <summary>
    /// SetFontMode also copies this value to TextManager.LastTextFontMode; the FontMode and
    /// IsNonLatin setters do not.
    /// </summary>
    private FontSelectionMode fontMode;
    /// <summary>
    /// Latin font to return to when typing switches the text back from non-Latin in OnTypeText. It
    /// starts as the first entry of TextManager.LatinFonts.
    /// </summary>
    private string previousLatinFontName;

    [SerializeField]
    private Transform[] textBorderDetectors;

    // Font-style button images
    [Header("Font-style button images")]
    [SerializeField]
    private Image boldButtonImage;
    [SerializeField]
    private Image italicButtonImage;
    [SerializeField]
    private Image underlineButtonImage;

    // Text's container properties
    [SerializeField]
    private GameObject toolset;
    [SerializeField]
    private RectTransform toolsetRect;
    [SerializeField]
    private GameObject textContainer;
    [SerializeField]
    private TextMeshProUGUI textField;
    [SerializeField]
    private RectTransform raycastCatcher;

    // Text's edit mode (only active with rotating and resizing tool currently)
    private float rotateResizeToolAngle;
    private bool usingRotateResizeTool;

    // Text's size = Percentage of Screen.Height;
    [Header("Text's size = Percentage of Screen.Height")]
    [SerializeField]
    private Vector2 minSize;
    [SerializeField]
    private Vector2 maxSize;
    private Vector2 originalMinSize;
    private Vector2 originalMaxSize;

    // Minimum time between 2 clicks
    private float doubleClickLimitToOpenKeyboard = 0.3f;
    private bool clickedOnceToOpenKeyboard;
    private float firstClickTimeToOpenKeyboard;

    private bool doneInitializing;

    // Physics
    private Vector2 clickDifference = Vector2.zero;
    private Vector2 resizeDifference = Vector2.zero;
    private Vector2 rotationVector = Vector2.zero;
    private Vector2 fingerAndTextContainerDifference = Vector2.zero;
    private Vector2 initialSize;
    /// <summary>
    /// Working size of the container, written after every sizing pass. OnZoomContainerChanged
    /// reapplies it.
    /// </summary>
    private Vector2 temporarySize = Vector2.zero;
    /// <summary>
    /// Position before the latest SetTextContainerPosition call. ShouldButtonBarAnimationStart
    /// compares it with the current position to detect movement.
    /// </summary>
    private Vector3 previousContainerPosition = Vector2.zero;
    /// <summary>
    /// Stores the page area as (minX, minY, maxX, maxY) in screen space. UpdateColoringPageBorder
    /// replaces it as soon as initialization reaches OnZoomContainerChanged.
    /// </summary>
    private Vector4 coloringPageBorder = new Vector4(1, Screen.height * 0.33f, Screen.width, Screen.height);

    // Component properties
    [HideInInspector]
    public float ToolsetScaleDownValue = 1.0f;
    private float RadiansToDegrees = 180 / Mathf.PI;
    /// <summary>
    /// Values cached by SetLoadedValues (loadedFont is also set by SetDefaultValues) and read once
    /// by InitializeTextObject. They must be set before Start runs.
    /// </summary>
    private Vector2 loadedSizeDelta = Vector2.zero;
    private string loadedColor = "";
    private string loadedFont = "";
    private string loadedFontStyle = "";
    private string loadedText = "";
    /// <summary>
    /// Cooldown end for the button bar flip. ShouldButtonBarAnimationStart sets it to now plus the
    /// tween duration, so a second flip cannot start mid-tween.
    /// </summary>
    private float timeWhenButtonBarAnimationBecomesExecutable;

    public Image FontMotherBackgroundImage
    {
        get { return fontMotherBackgroundImage; }
        set { fontMotherBackgroundImage = value; }
    }

    /// <summary>
    /// Read from the container's world position and Euler angles. These are the values a save would
    /// need alongside TextColor, Font and FontStyle.
    /// </summary>
    public float ContainerRectPositionX { get { return textContainerRect.position.x; } }
    public float ContainerRectPositionY { get { return textContainerRect.position.y; } }
    public float ContainerRectRotationZ { get { return textContainerRect.eulerAngles.z; } }
    public float ContainerRectSizeDeltaX { get { return textContainerRect.sizeDelta.x; } }
    public float ContainerRectSizeDeltaY { get { return textContainerRect.sizeDelta.y; } }
    public Color TextColor { get { return textField.color; } }
    public string Font { get { return textField.font.name; } }
    public string FontStyle { get { return textField.fontStyle.ToString(); } }
    public FontSelectionMode FontMode { get { return fontMode; } set { fontMode = value; } }
    /// <summary>
    /// Unlike SetFontMode, this setter leaves TextManager.LastTextFontMode unchanged.
    /// </summary>
    public bool IsNonLatin
    {
        get { return fontMode == FontSelectionMode.NonLatin; }
        set
        {
            if (value) fontMode = FontSelectionMode.NonLatin;
            else fontMode = FontSelectionMode.Latin;
        }
    }
    public Image BoldButtonImage { get { return boldButtonImage; } set { boldButtonImage = value; } }
    public Image ItalicButtonImage { get { return italicButtonImage; } set { italicButtonImage = value; } }
    public Image UnderlineButtonImage { get { return underlineButtonImage; } set { underlineButtonImage = value; } }
    /// <summary>
    /// Index among the container's siblings. In a UI hierarchy, later siblings draw on top.
    /// </summary>
    public int SortingOrder { get { return textContainer.transform.GetSiblingIndex(); } set { textContainer.transform.SetSiblingIndex(value); } }
    public RectTransform ToolsetRect { get { return toolsetRect; } set { toolsetRect = value; } }
    /// <summary>
    /// Looks up the RectTransform on every access; the setter stores only the GameObject.
    /// </summary>
    private RectTransform textContainerRect { get { return textContainer.GetComponent<RectTransform>(); } set { textContainer = value.gameObject; } }
    public RectTransform TextContainerRect { get { return textContainerRect; } set { textContainerRect = value; } }
    public TextMeshProUGUI TextField { get { return textField; } set { textField = value; } }
    public TMP_FontAsset FontAsset { get { return textField.font; } set { textField.font = value; } }
    public string Text { get { return textField.text; } set { textField.text = value; } }
    /// <summary>
    /// TextMeshPro's text with rich-text tags removed. The undo code compares this, not the raw
    /// Text.
    /// </summary>
    public string ParsedText { get { return textField.GetParsedText(); } }
    public bool IsDragable { get; set; }

    public bool UsingRotateResizeTool { get { return usingRotateResizeTool; } set { usingRotateResizeTool = value; } }
    /// <summary>
    /// zoomScale reads only the x scale of the ZoomContainer, so the zoom is taken as uniform.
    /// </summary>
    private Vector2 zoomPosition { get { return Singleton<ZoomContainer>.Instance.transform.position; } }
    private float zoomScale { get { return Singleton<ZoomContainer>.Instance.transform.localScale.x; } }
    /// <summary>
    /// True when the pointer vector changed since the last resize step that was applied.
    /// </summary>
    private bool mouseMovedWhileUsingRotateResizeTool { get { return resizeDifference != clickDifference; } }
    /// <summary>
    /// The pointer's distance from the pivot must lie between half the minSize diagonal and half of
    /// the maxSize diagonal plus twice the scaled toolset offset diagonal, all times zoomScale.
    /// Example: minSize (200,100) at zoom 1 gives a lower bound of about 111.8 px.
    /// </summary>
    private bool mouseWithinResizeBoundaries { get { return resizeDifference.magnitude >= minSize.magnitude * zoomScale / 2f && resizeDifference.magnitude <= (maxSize.magnitude + ToolSetOffset.magnitude * 2f * ToolsetScaleDownValue) * zoomScale / 2f; } }
    public bool DoneInitializing { get { return doneInitializing; } }
    private bool autoSizeText { get { return textField.enableAutoSizing; } set { textField.enableAutoSizing = value; } }

    /// <summary>
    /// TextMeshPro's rendered width and height. They only reflect a change after the text has been
    /// laid out again, which is why the sizing coroutines yield a frame before reading them.
    /// </summary>
    public Vector2 RenderedValues { get { return textField.GetRenderedValues(); } }

    /// <summary>
    /// 10% of the screen on each axis, e.g. (108,192) on a 1080x1920 screen. Used as the padding
    /// between the container and the toolset.
    /// </summary>
    public Vector2 ToolSetOffset { get { return new Vector2(Screen.width * 0.1f, Screen.height * 0.1f); } }
    public bool LoadedFromSave { get; set; }

    #region Unity Methods

    private void Start()
    {
        // Initialization is a coroutine because it has to wait frames for the rendered text size.
        StartCoroutine(InitializeTextObject());
    }

    private void Update()
    {
        // Rotation and resizing are applied first, so the button bar check in the same frame sees
        // the new container transform.
        HandleRotatingAndResizing();
        ShouldButtonBarAnimationStart(0.25f);
    }

    #endregion



    #region Resize Zone

    /// <summary>
    /// OnResize scales both axes by the same ratio. Once one axis reaches a limit, this locks the
    /// other axis's limit of the same kind at its current value, which stops further growth or
    /// shrinking and keeps the aspect ratio. When that axis moves back off the limit, the original
    /// limit returns. Example: size (500,200) with maxSize (500,800) sets maxSize.y to 200, so a
    /// later 1.2x step, (600,240), clamps to (500,200). The exact float comparisons work because
    /// Mathf.Clamp returns the limit value itself. The x checks run first, so the y checks see the
    /// updated limits.
    /// </summary>
    private void CheckAndSetResizeBoundaries()
    {
        if (temporarySize.x == maxSize.x)
        {
            maxSize.y = temporarySize.y;
        }
        if (temporarySize.x < maxSize.x)
        {
            maxSize.y = originalMaxSize.y;
        }
        if (temporarySize.y == maxSize.y)
        {
            maxSize.x = temporarySize.x;
        }
        if (temporarySize.y < maxSize.y)
        {
            maxSize.x = originalMaxSize.x;
        }
        if (temporarySize.x == minSize.x)
        {
            minSize.y = temporarySize.y;
        }
        if (temporarySize.x > minSize.x)
        {
            minSize.y = originalMinSize.y;
        }
        if (temporarySize.y == minSize.y)
        {
            minSize.x = temporarySize.x;
        }
        if (temporarySize.y > minSize.y)
        {
            minSize.x = originalMinSize.x;
        }
    }

    #endregion


    #region Events

    /// <summary>
    /// Click at 1.0 s: the handler records the time. Click at 1.2 s: 0.2 ≤ 0.3, so it opens the
    /// keyboard and the state resets. If the second click comes at 1.5 s instead, the pair is
    /// dropped and that click becomes the new first click.
    /// </summary>
    public void OnDoubleClickHandleKeyboard()
    {
        bool handled = false;

        if (clickedOnceToOpenKeyboard)
        {
            if (Time.realtimeSinceStartup - firstClickTimeToOpenKeyboard <= doubleClickLimitToOpenKeyboard)
            {
                TextManager.Instance.OpenKeyBoard();
                handled = true;
            }
            else
            {
                clickedOnceToOpenKeyboard = false;
            }
        }

        if (!clickedOnceToOpenKeyboard)
        {
            firstClickTimeToOpenKeyboard = Time.realtimeSinceStartup;
            clickedOnceToOpenKeyboard = true;
        }
        // Resetting at the end means a third quick click starts a new pair instead of opening the
        // keyboard again.
        if (handled)
            clickedOnceToOpenKeyboard = false;
    }

    private void UpdateColoringPageBorder()
    {
        // The border spans one zoomed screen width centered on the zoom container, and ±0.3 screen
        // heights times the zoom vertically. Example: zoom 1, center (540,960), screen 1080x1920
        // gives x 0 to 1080 and y 384 to 1536.
        coloringPageBorder.Set(zoomPosition.x - Screen.width * zoomScale / 2f, zoomPosition.y - Screen.height * 0.3f * zoomScale,
            zoomPosition.x + Screen.width * zoomScale / 2f, zoomPosition.y + Screen.height * 0.3f * zoomScale);
    }

    /// <summary>
    /// Runs on every ZoomContainer.OnZoomChanged event and once during initialization.
    /// </summary>
    public void OnZoomContainerChanged()
    {
        UpdateColoringPageBorder();
        textContainerRect.sizeDelta = temporarySize;
        var newScaleDownValue = ToolsetScaleDownValue / zoomScale;
        // The toolset's local scale is divided by zoomScale, and
        // SetToolsetSizeDeltaToTextContainerRectSizeDelta multiplies its sizeDelta by zoomScale.
        // Together, the toolset's extent stays the container size plus ToolSetOffset at any zoom.
        toolsetRect.localScale = new Vector3(newScaleDownValue, newScaleDownValue, 1);
        SetToolsetSizeDeltaToTextContainerRectSizeDelta();
    }

    #endregion

    #region Transform Zone

    /// <summary>
    /// The size grows by the ratio of the current pointer distance to the previous one. Example: a
    /// distance of 100 becoming 120 turns (300,150) into (360,180) before clamping. Everything up
    /// to the first yield runs inside StartCoroutine, so it still sees the old clickDifference that
    /// HandleRotatingAndResizing replaces right after.
    /// </summary>
    public IEnumerator OnResize()
    {
        temporarySize = resizeDifference.magnitude * textContainerRect.sizeDelta / clickDifference.magnitude;
        temporarySize = new Vector2(Mathf.Clamp(temporarySize.x, minSize.x, maxSize.x), Mathf.Clamp(temporarySize.y, minSize.y, maxSize.y));

        CheckAndSetResizeBoundaries();
        textContainerRect.sizeDelta = temporarySize;
        SetToolsetSizeDeltaToTextContainerRectSizeDelta();
        // The catcher follows the rendered text, which only updates a frame after auto-sizing
        // refits it to the new size.
        yield return null;
        SetRaycastCatcherSizeDeltaToRenderedValues();
    }

    /// <summary>
    /// SetFontMode receives IsFontSelectionAllowed(), where true means Latin. On a switch to
    /// non-Latin, the current Latin font is remembered, its button highlight is hidden and the
    /// non-Latin font is applied. On a switch back, the remembered font and its highlight return.
    /// </summary>
    public IEnumerator OnTypeText()
    {
        if (Text.Length != 0)
        {
            var prevFontMode = IsNonLatin;
            SetFontMode(Singleton<TextManager>.Instance.IsFontSelectionAllowed());

            if (!prevFontMode && IsNonLatin)
            {
                previousLatinFontName = FontAsset.name;
                ToggleFontButtonBackground(false);
                yield return OnFontChangeTextAdjustment(Singleton<TextManager>.Instance.NonLatinFont.name);
                Singleton<TextManager>.Instance.ToggleFontPanelContent();
            }
            else if (prevFontMode && !IsNonLatin)
            {
                yield return OnFontChangeTextAdjustment(previousLatinFontName);
                Singleton<TextManager>.Instance.ToggleFontPanelContent();
                SetNewFontButtonBackground(Singleton<TextManager>.Instance.GetFontTemplateBackground(previousLatinFontName));
            }
        }

        yield return null;

        // A rendered width exactly equal to maxSize.x or minSize.x matches none of these branches,
        // and the container keeps its current size.
        if (RenderedValues.x > maxSize.x)
        {
            textContainerRect.sizeDelta = new Vector2(maxSize.x, textContainerRect.sizeDelta.y);
            // Auto-sizing lets TextMeshPro shrink the font to fit the capped width. After a frame,
            // the container fits what was rendered.
            autoSizeText = true;
            yield return null; // wait a frame to be able to get the right text size if necessary
            SetTextContainerRectSizeDeltaToRenderedValues();
        }
        else if (RenderedValues.x < maxSize.x && RenderedValues.x > minSize.x)
        {
            autoSizeText = false;
            SetTextContainerRectSizeDeltaToRenderedValues();
        }
        else if (RenderedValues.x < minSize.x)
        {
            autoSizeText = false;
            // An empty text renders with a height of 0, so minSize.y is used instead.
            textContainerRect.sizeDelta = new Vector2(minSize.x, RenderedValues.y > 0.0f ? RenderedValues.y : minSize.y);
        }

        SetRaycastCatcherSizeDeltaToRenderedValues();
        SetToolsetSizeDeltaToTextContainerRectSizeDelta();
        temporarySize = textContainerRect.sizeDelta;
        CheckAndSetResizeBoundaries();
    }

    /// <summary>
    /// Records the size before the frame in which the undo values are applied. It then sets that
    /// size again with auto-sizing on, so the restored text refits it, and finally puts back the
    /// previous auto-size setting.
    /// </summary>
    public IEnumerator OnUndoTextAdjustment()
    {
        Vector2 previousTextContainerRectSizeDeltaValue = textContainerRect.sizeDelta;
        yield return null; // wait for properties to be set with previous values

        bool previousAutoSizeValue = autoSizeText;
        autoSizeText = true;
        textContainerRect.sizeDelta = previousTextContainerRectSizeDeltaValue;

        yield return null; // wait 1 frame for the text to re-adjust

        SetRaycastCatcherSizeDeltaToRenderedValues();
        SetToolsetSizeDeltaToTextContainerRectSizeDelta();
        temporarySize = textContainerRect.sizeDelta;

        autoSizeText = previousAutoSizeValue;
    }

    /// <summary>
    /// Applies the named font with its outline material and fits the container to the new rendered
    /// size. It then caps width and height independently, using auto-sizing and a frame's wait for
    /// each axis that needs it, and finally raises each axis to at least minSize. Auto-sizing is
    /// left off at the end.
    /// </summary>
    public IEnumerator OnFontChangeTextAdjustment(string pFontAssetName)
    {
        autoSizeText = false;
        textField.font = Singleton<TextManager>.Instance.GetFont(pFontAssetName, IsNonLatin);
        textField.fontMaterial = Singleton<TextManager>.Instance.GetFontMaterial(textField.font, FontMaterial.Outline);

        yield return null; // wait 1 frame for the sizeDelta to refresh

        SetTextContainerRectSizeDeltaToRenderedValues();
        SetRaycastCatcherSizeDeltaToRenderedValues();

        if (RenderedValues.x > maxSize.x)
        {
            autoSizeText = true;
            textContainerRect.sizeDelta = new Vector3(maxSize.x, textContainerRect.sizeDelta.y);
            yield return null; // wait a frame to be able to get the right text size if necessary
            SetTextContainerRectSizeDeltaToRenderedValues();
            SetRaycastCatcherSizeDeltaToRenderedValues();
        }
        else if (RenderedValues.x < minSize.x)
        {
            textContainerRect.sizeDelta = new Vector2(minSize.x, textContainerRect.sizeDelta.y);
        }


        if (RenderedValues.y > maxSize.y)
        {
            autoSizeText = true;
            textContainerRect.sizeDelta = new Vector2(textContainerRect.sizeDelta.x, maxSize.y);
            yield return null; // wait a frame to be able to get the right text size if necessary
            SetTextContainerRectSizeDeltaToRenderedValues();
            SetRaycastCatcherSizeDeltaToRenderedValues();
        }
        else if (RenderedValues.y < minSize.y)
        {
            autoSizeText = true;
            textContainerRect.sizeDelta = new Vector2(textContainerRect.sizeDelta.x, minSize.y);
            yield return null; // wait a frame to be able to get the right text size if necessary
            SetTextContainerRectSizeDeltaToRenderedValues();
            SetRaycastCatcherSizeDeltaToRenderedValues();
        }

        textContainerRect.sizeDelta = new Vector2(textContainerRect.sizeDelta.x < minSize.x ? minSize.x : textContainerRect.sizeDelta.x, 
            textContainerRect.sizeDelta.y < minSize.y ? minSize.y : textContainerRect.sizeDelta.y);
        SetToolsetSizeDeltaToTextContainerRectSizeDelta();
        temporarySize = textContainerRect.sizeDelta;
        CheckAndSetResizeBoundaries();
        autoSizeText = false;
    }

    private void HandleRotatingAndResizing()
    {
        // With two or more touches this is skipped, so pinch gestures do not also rotate the text.
        if (usingRotateResizeTool && Input.touchCount < 2)
        {
            rotationVector = GetVectorFromTextToMouse();
            float GetRotationZFromVector = Mathf.Atan2(rotationVector.y, rotationVector.x) * RadiansToDegrees;
            // Example: a handle grabbed at local (100,100) gives 45°. If the pointer later sits at
            // (0,100) relative to the pivot, that is 90°, so the text is rotated to 45°.
            float RotationZToApply = GetRotationZFromVector - rotateResizeToolAngle;
            textContainerRect.eulerAngles = new Vector3(0, 0, RotationZToApply);
            resizeDifference = GetVectorFromTextToMouse();

            if (mouseMovedWhileUsingRotateResizeTool && mouseWithinResizeBoundaries)
            {
                StartCoroutine(OnResize());
                // Moving the baseline to the current vector makes each step scale by the movement
                // since the last step, not since the grab.
                clickDifference = resizeDifference;
            }
        }
    }

    #endregion

    #region State Zone

    /// <summary>
    /// Ignored during multi-touch. In stamp mode, a tap on a stamp hands edit mode to that stamp;
    /// otherwise it switches the drawing mode to text. The method continues only if the mode is
    /// text at that point, and then every tap also counts toward the double-tap that opens the
    /// keyboard.
    /// </summary>
    public void ActivateEditMode()
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        if (DrawerMain.Instance.ActiveDrawingMode == DrawingModes.stamp)
        {
            if (StampManager.Instance.IsStampUnderRaycast())
            {
                StampManager.Instance.StampUnderRaycast.ActivateEditMode();
            }
            else
            {
                DrawerMain.Instance.ChangeDrawingModeToText(true);
            }
        }

        if (DrawerMain.Instance.ActiveDrawingMode != DrawingModes.text)
        {
            return;
        }

        TextManager.Instance.ActivateTextEditMode(this, false);

        OnDoubleClickHandleKeyboard();
    }

    public void ToggleFontButtonBackground(bool pBool)
    {
        if (fontMotherBackgroundImage != null)
        {
            fontMotherBackgroundImage.enabled = pBool;
        }
    }

    /// <summary>
    /// The old highlight is hidden in every case. A null argument leaves it hidden and keeps the
    /// old reference.
    /// </summary>
    public void SetNewFontButtonBackground(Image pNewFontMotherBackgroundImage)
    {
        if (fontMotherBackgroundImage != null)
        {
            fontMotherBackgroundImage.enabled = false;
        }

        if (pNewFontMotherBackgroundImage != null)
        {
            fontMotherBackgroundImage = pNewFontMotherBackgroundImage;
            fontMotherBackgroundImage.enabled = true;
        }
    }

    /// <summary>
    /// Stores the offset from the pointer to the container so that dragging keeps the grab point
    /// under the finger. During multi-touch the offset is cleared and IsDragable is not changed.
    /// </summary>
    public void OnClickTextObject()
    {
        if (Input.touchCount > 1)
        {
            fingerAndTextContainerDifference = Vector2.zero;
            return;
        }

        IsDragable = true;

        fingerAndTextContainerDifference = textContainerRect.position - Input.mousePosition;
    }

    public void OnReleaseTextObject()
    {
        IsDragable = false;
    }

    public void DeactivateEditMode()
    {
        TextManager.Instance.DeactivateTextEditMode(true);
        this.ShowSelectBar("fontbar");
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.TextAction, "Action", "Deactivated");
    }

    /// <summary>
    /// The undo entry is pushed before the container is deactivated. The container is hidden, not
    /// destroyed, and the undo entry holds a reference to it.
    /// </summary>
    public void DeleteActiveText()
    {
        TextManager.Instance.DeactivateTextEditMode(false);
        this.ShowSelectBar("fontbar");
        DrawerMain.Instance.addToUndoStack(new UndoStackObject(textContainer, UndoAction.RemoveText));
        textContainer.SetActive(false);
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.TextAction, "Action", "TextDeleted");
    }

    private Vector2 GetVectorFromTextToMouse()
    {
        // Treats the pointer's screen coordinates and the container's world position as the same
        // space.
        return Input.mousePosition - textContainerRect.position;
    }

    public void DoDeselectAnimation()
    {
        // Example: a local scale of 1 and an amount of 0.1 give a punch of -0.1 on x and y.
        Vector3 punch = new Vector3(
            textField.rectTransform.localScale.x * -punchAmount.x,
            textField.rectTransform.localScale.y * -punchAmount.y
        );

        textField.rectTransform.DOPunchScale(punch, punchDuration, punchVibrato, punchElasticity);
    }

    #endregion

    #region Initialization Zone

    /// <summary>
    /// Order matters here. The size limits are converted to pixels before any clamping. The font
    /// must be set before its material or background lookup. Auto-sizing must be on when the first
    /// frame lays out the text, and doneInitializing must be set before ToggleToolset, which
    /// ignores calls until then.
    /// </summary>
    private IEnumerator InitializeTextObject()
    {
        Singleton<ZoomContainer>.Instance.OnZoomChanged += this.OnZoomContainerChanged;
        if (!LoadedFromSave)
        {
            // A new text takes the font mode of the last text, as recorded through SetFontMode.
            SetFontMode(!Singleton<TextManager>.Instance.IsLastTextNonLatin);
        }
        previousLatinFontName = Singleton<TextManager>.Instance.LatinFonts[0].name;

        minSize = new Vector2(Screen.width * minSize.x, Screen.height * minSize.y);
        maxSize = new Vector2(Screen.width * maxSize.x, Screen.height * maxSize.y);
        initialSize = new Vector2(Screen.width * 0.4f, Screen.height * 1.0f);
        originalMinSize = minSize;
        originalMaxSize = maxSize;
        // Example: on a 1080x1920 screen at zoom 2, a new text starts at (432,1920)/2 = (216,960)
        // before clamping. A saved size is used unclamped.
        temporarySize = LoadedFromSave ? loadedSizeDelta : initialSize / zoomScale;

        if (!LoadedFromSave)
        {
            temporarySize = new Vector2(Mathf.Clamp(temporarySize.x, minSize.x, maxSize.x), Mathf.Clamp(temporarySize.y, minSize.y, maxSize.y));
        }

        textField.font = Singleton<TextManager>.Instance.GetFont(loadedFont, IsNonLatin);
        if (LoadedFromSave)
        {
            fontMotherBackgroundImage = Singleton<TextManager>.Instance.GetFontTemplateBackground(textField.font.name);
        }
        else
        {
            textField.fontMaterial = Singleton<TextManager>.Instance.GetFontMaterial(textField.font, FontMaterial.Outline);
        }

        if (!LoadedFromSave)
        {
            textField.color = DrawerMain.Instance.CurColor;
        }
        else
        {
            // Saved colors are four slash-separated floats in the order r, g, b, a.
            var colorParams = loadedColor.Split('/');
            textField.color = new Color(float.Parse(colorParams[0]), float.Parse(colorParams[1]), float.Parse(colorParams[2]), float.Parse(colorParams[3]));
        }

        // Any value not listed, such as the unset value of a new text, falls back to Normal.
        switch (loadedFontStyle)
        {
            case "Normal":
                textField.fontStyle = FontStyles.Normal;
                break;
            case "Bold":
                textField.fontStyle = FontStyles.Bold;
                break;
            case "Italic":
                textField.fontStyle = FontStyles.Italic;
                break;
            case "Underline":
                textField.fontStyle = FontStyles.Underline;
                break;
            case "7": //Bold Italic Underline
                textField.fontStyle = FontStyles.Bold | FontStyles.Italic | FontStyles.Underline;
                break;
            case "3": //Bold Italic
                textField.fontStyle = FontStyles.Bold | FontStyles.Italic;
                break;
            case "5": //Bold Underline
                textField.fontStyle = FontStyles.Bold | FontStyles.Underline;
                break;
            case "6": //Italic Underline
                textField.fontStyle = FontStyles.Italic | FontStyles.Underline;
                break;
            default:
                textField.fontStyle = FontStyles.Normal;
                break;
        }

        if (LoadedFromSave)
        {
            Singleton<TextManager>.Instance.SetFontStyle("None", this, (int)textField.fontStyle);
        }
        textField.text = LoadedFromSave ? loadedText : textField.text;

        autoSizeText = true;
        textContainerRect.sizeDelta = temporarySize;
        yield return null; // wait 1 frame for the text to grow / ajust
        // After a frame the text has been laid out at the starting size, and the container shrinks
        // to the rendered size.
        SetTextContainerRectSizeDeltaToRenderedValues();
        SetRaycastCatcherSizeDeltaToRenderedValues();

        temporarySize = textContainerRect.sizeDelta;
        // Sets the page border and scales and sizes the toolset for the current zoom.
        OnZoomContainerChanged();
        yield return null;

        autoSizeText = false;
        doneInitializing = true;

        if (!LoadedFromSave)
        {
            ToggleToolset(true);
            ToggleFontButtonBackground(true);
        }
    }

    #endregion

    #region Parent Methods

    /// <summary>
    /// Auto-sizing stays on for the whole drag, so the text refits the container at each resize
    /// step. The handle's local position times ToolsetScaleDownValue becomes the first distance
    /// baseline for OnResize.
    /// </summary>
    public void OnClickTextRotateResizeHandle(Transform pTransform)
    {
        usingRotateResizeTool = true;
        autoSizeText = true;
        rotateResizeToolAngle = Mathf.Atan2(pTransform.localPosition.y, pTransform.localPosition.x) * RadiansToDegrees;
        clickDifference = pTransform.localPosition * ToolsetScaleDownValue;
        this.ShowExtendBar(false);
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.TextAction, "Action", "RotatedResized");
    }

    /// <summary>
    /// Ends the drag that OnClickTextRotateResizeHandle started. Turning auto-sizing off keeps the
    /// font size from the last resize step.
    /// </summary>
    public void OnReleaseTextRotateResizeHandle()
    {
        usingRotateResizeTool = false;
        autoSizeText = false;
    }

    #endregion

    #region Public Methods

    public void OpenKeyboard()
    {
        TextManager.Instance.OpenKeyBoard();
    }

    /// <summary>
    /// The previous style, as an int, goes to TextManager.SetFontStyle; button-driven changes pass
    /// -1 instead.
    /// </summary>
    public void UndoFontStyle(string pButtonName, int pPrevFontStyle)
    {
        StartCoroutine(SetFontStyleRoutine(pButtonName, pPrevFontStyle));
    }

    public void UndoFontMotherBackground(Image pPreviousFontMotherBackgroundImage)
    {
        // Hides the current highlight and stores the previous image without turning it on.
        fontMotherBackgroundImage.enabled = false;
        fontMotherBackgroundImage = pPreviousFontMotherBackgroundImage;
    }

    /// <summary>
    /// Each axis is accepted or rejected on its own. hitXBorder stays true only if every detector,
    /// moved by the same delta, stays between the border's min and max x; the same goes for
    /// hitYBorder and y. So the text can slide along an edge it cannot cross. Any delta is applied
    /// in world units.
    /// </summary>
    public void SetTextContainerPosition(Vector3 pPosition, bool pUsingFinger)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        // This is updated even when the move is rejected, so the next frame's button bar check
        // compares against this call's starting point.
        previousContainerPosition = textContainerRect.position;
        if (pUsingFinger)
        {
            pPosition += new Vector3(fingerAndTextContainerDifference.x, fingerAndTextContainerDifference.y, 0);
        }

        Vector3 DeltaMovement = pPosition - previousContainerPosition;

        bool hitXBorder = true, hitYBorder = true;

        foreach (var item in textBorderDetectors)
        {
            if (item.position.x + DeltaMovement.x < coloringPageBorder.x || item.position.x + DeltaMovement.x > coloringPageBorder.z) hitXBorder = false;
            if (item.position.y + DeltaMovement.y < coloringPageBorder.y || item.position.y + DeltaMovement.y > coloringPageBorder.w) hitYBorder = false;
        }

        textContainerRect.position = new Vector3(
            hitXBorder ? pPosition.x : previousContainerPosition.x,
            hitYBorder ? pPosition.y : previousContainerPosition.y);
    }

    public void SetTextContainerLocalPositionOnUndo(Vector3 pPreviousPosition)
    {
        textContainerRect.localPosition = pPreviousPosition;
    }

    /// <summary>
    /// While the text is dragged or rotated, once the cooldown has passed and the container has
    /// moved: if a side of the bar crossed the view and the opposite placement would fit, the bar
    /// flips and the cooldown restarts.
    /// </summary>
    private void ShouldButtonBarAnimationStart(float duration)
    {
        if (usingRotateResizeTool || IsDragable)
        {
            if (textContainerRect.position != previousContainerPosition
                && timeWhenButtonBarAnimationBecomesExecutable <= Time.realtimeSinceStartup)
            {
                bool pTopCrossedBorder = false;
                bool pBottomCrossedBorder = false;

                CheckIfButtonBarIsOverBorder(out pTopCrossedBorder, out pBottomCrossedBorder);

                if (pTopCrossedBorder || pBottomCrossedBorder)
                {
                    if (IsOppositeButtonBarPositionInView() && ButtonBarAnimationStarted(duration, pTopCrossedBorder, pBottomCrossedBorder))
                    {
                        timeWhenButtonBarAnimationBecomesExecutable = Time.realtimeSinceStartup + duration;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Mirrors the bar to the other side, with anchors at y 0 when its offset is negative and 1
    /// otherwise, tests the detectors there, then mirrors it back. It reports false only if both
    /// sides would cross in the mirrored placement.
    /// </summary>
    private bool IsOppositeButtonBarPositionInView()
    {
        // Change ButtonBar anchors to opposite position, and see if it is adapted
        ButtonsParent.anchoredPosition *= -1;
        int oppositeStateInt = ButtonsParent.anchoredPosition.y < 0 ? 0 : 1;
        ButtonsParent.anchorMin = new Vector2(0.5f, oppositeStateInt);
        ButtonsParent.anchorMax = new Vector2(0.5f, oppositeStateInt);

        ButtonsParent.gameObject.SetActive(false);
        bool pTopCrossedBorder = false;
        bool pBottomCrossedBorder = false;
        CheckIfButtonBarIsOverBorder(out pTopCrossedBorder, out pBottomCrossedBorder);

        // Change ButtonBar anchors to initial position
        ButtonsParent.anchoredPosition *= -1;
        oppositeStateInt = ButtonsParent.anchoredPosition.y < 0 ? 0 : 1;
        ButtonsParent.anchorMin = new Vector2(0.5f, oppositeStateInt);
        ButtonsParent.anchorMax = new Vector2(0.5f, oppositeStateInt);

        ButtonsParent.gameObject.SetActive(true);

        if (pTopCrossedBorder && pBottomCrossedBorder)
        {
            return false;
        }
        return true;
    }

    private void CheckIfButtonBarIsOverBorder(out bool pTopCrossedBorder, out bool pBottomCrossedBorder)
    {
        int topCounter = 0;
        int bottomCounter = 0;
        for (int i = 0; i < buttonBarBorderDetectors.Length; i++)
        {
            // A detector is out of view when it is below 30% of the screen height, above the
            // screen, or outside its width.
            if (buttonBarBorderDetectors[i].position.y < Screen.height * 0.3f || buttonBarBorderDetectors[i].position.y > Screen.height ||
                    buttonBarBorderDetectors[i].position.x < 0 || buttonBarBorderDetectors[i].position.x > Screen.width)
            {
                if (i < 2)
                {
                    topCounter += 1;
                }
                else
                {
                    bottomCounter += 1;
                }
            }
        }
        pTopCrossedBorder = topCounter == 2;
        pBottomCrossedBorder = bottomCounter == 2;
    }

    private bool ButtonBarAnimationStarted(float duration, bool pTopCrossedBorder, bool pBottomCrossedBorder)
    {
        // Top crossed only gives anchor 0, bottom crossed only gives 1. When both crossed, the bar
        // moves to the edge opposite its current anchor. Any other case gives -1 and no animation.
        int anchorInt = (pTopCrossedBorder && !pBottomCrossedBorder) ? 0 : (pBottomCrossedBorder && !pTopCrossedBorder) ? 1 : (pTopCrossedBorder && pBottomCrossedBorder) ? ButtonsParent.anchorMin.y == 1 && ButtonsParent.anchorMax.y == 1 ? 0 : ButtonsParent.anchorMin.y == 0 && ButtonsParent.anchorMax.y == 0 ? 1 : -1 : -1;
        if (anchorInt >= 0)
        {
            // The offset flips at once while the anchors tween over the duration, so the bar
            // slides to the mirrored side.
            ButtonsParent.anchoredPosition *= -1;
            ButtonsParent.DOAnchorMin(new Vector2(0.5f, anchorInt), duration);
            ButtonsParent.DOAnchorMax(new Vector2(0.5f, anchorInt), duration);
            return true;
        }
        return false;
    }

    private void SetTextContainerRectSizeDeltaToRenderedValues()
    {
        textContainerRect.sizeDelta = RenderedValues;
    }

    private void SetRaycastCatcherSizeDeltaToRenderedValues()
    {
        raycastCatcher.sizeDelta = RenderedValues;
    }

    private void SetToolsetSizeDeltaToTextContainerRectSizeDelta()
    {
        // Example: container (300,100), offset (108,192), ToolsetScaleDownValue 1, zoom 2 gives
        // (816,584). Combined with the local scale of 0.5 set on zoom change, that is 408 by 292
        // in local units.
        toolsetRect.sizeDelta = (textContainerRect.sizeDelta / ToolsetScaleDownValue + ToolSetOffset / ToolsetScaleDownValue) * zoomScale;
    }

    /// <summary>
    /// true selects Latin. The mode is also stored on TextManager as LastTextFontMode.
    /// </summary>
    public void SetFontMode(bool pLatin)
    {
        if (pLatin) fontMode = FontSelectionMode.Latin;
        else fontMode = FontSelectionMode.NonLatin;
        Singleton<TextManager>.Instance.LastTextFontMode = fontMode;
    }

    public void SetFontStyleFromButton(string pButtonName)
    {
        StartCoroutine(SetFontStyleRoutine(pButtonName));
    }

    /// <summary>
    /// pPrevFontStyle stays -1 for button presses; UndoFontStyle passes the earlier style. When the
    /// text is too wide, both axes are set to maxSize and auto-sizing shrinks the text. When it is
    /// too narrow, the width goes to minSize.x and the height follows the rendered text. Otherwise
    /// only the width follows the rendered text.
    /// </summary>
    private IEnumerator SetFontStyleRoutine(string pButtonName, int pPrevFontStyle = -1)
    {
        autoSizeText = false;
        Singleton<TextManager>.Instance.SetFontStyle(pButtonName, this, pPrevFontStyle);
        yield return null; // let 1 frame pass to make RenderedValues method be effective

        if (RenderedValues.x > maxSize.x)
        {
            textContainerRect.sizeDelta = new Vector2(maxSize.x, maxSize.y);
            autoSizeText = true;
            yield return null; // wait a frame to be able to get the right text size if necessary
            SetTextContainerRectSizeDeltaToRenderedValues();
        }
        else if (RenderedValues.x < minSize.x)
        {
            textContainerRect.sizeDelta = new Vector2(minSize.x, textContainerRect.sizeDelta.y);
            autoSizeText = true;
            yield return null; // wait a frame to be able to get the right text size if necessary
            textContainerRect.sizeDelta = new Vector2(minSize.x, RenderedValues.y);
        }
        else if (RenderedValues.x < maxSize.x && RenderedValues.x > minSize.x)
        {
            autoSizeText = false;
            yield return null; // let 1 frame pass to make RenderedValues method be effective
            textContainerRect.sizeDelta = new Vector2(RenderedValues.x, textContainerRect.sizeDelta.y);
        }

        SetRaycastCatcherSizeDeltaToRenderedValues();
        SetToolsetSizeDeltaToTextContainerRectSizeDelta();
        temporarySize = textContainerRect.sizeDelta;
        CheckAndSetResizeBoundaries();
    }

    /// <summary>
    /// The position is captured immediately, and the other values two frames later, after the
    /// caller and the text have applied theirs.
    /// </summary>
    public IEnumerator CreateUndoStackObject()
    {
        var position = textContainerRect.localPosition;

        yield return null; // wait 1 frame to ensure passed values were set beforehand
        yield return null; // wait 1 frame for text fully loaded

        temporaryUndoStackObject = new TextUndoStackObject(position, toolsetRect.localScale, textContainerRect.sizeDelta,
            textContainerRect.eulerAngles.z, textField.color, textField.font.name, (int)textField.fontStyle, textField.GetParsedText(), IsNonLatin, fontMotherBackgroundImage, SortingOrder);
    }

    /// <summary>
    /// Pushes a ChangeText undo entry only if at least one compared property differs from the
    /// snapshot, so a selection that changed nothing leaves the undo stack as it is.
    /// </summary>
    public void KeepUndoStackObject()
    {
        if (temporaryUndoStackObject.position.x != textContainerRect.localPosition.x ||
                temporaryUndoStackObject.position.y != textContainerRect.localPosition.y ||
                temporaryUndoStackObject.containerScale != textContainerRect.localScale ||
                temporaryUndoStackObject.containerSize != textContainerRect.sizeDelta ||
                temporaryUndoStackObject.prevRotationZ != textContainerRect.eulerAngles.z ||
                temporaryUndoStackObject.prevColor != textField.color ||
                temporaryUndoStackObject.font != textField.font.name ||
                temporaryUndoStackObject.fontStyle != (int)textField.fontStyle ||
                temporaryUndoStackObject.text != textField.GetParsedText() ||
                temporaryUndoStackObject.isNonLatin != (IsNonLatin ? 1 : 0) ||
                temporaryUndoStackObject.sortingOrder != SortingOrder)
        {
            DrawerMain.Instance.addToUndoStack(new UndoStackObject(textContainer, UndoAction.ChangeText, temporaryUndoStackObject));
        }
    }

    /// <summary>
    /// Same snapshot as CreateUndoStackObject, but the text is also moved to the top. Pass true for
    /// a newly created text to skip the snapshot.
    /// </summary>
    public IEnumerator CreateUndoStackObjectAndSetAsLastSibling(bool pInstantiating)
    {
        var position = textContainerRect.localPosition;

        yield return null; // wait 1 frame to ensure passed values were set beforehand
        yield return null; // wait 1 frame for text fully loaded

        textContainer.transform.SetAsLastSibling();

        if (!pInstantiating)
        {
            temporaryUndoStackObject = new TextUndoStackObject(position, toolsetRect.localScale, textContainerRect.sizeDelta,
            textContainerRect.eulerAngles.z, textField.color, textField.font.name, (int)textField.fontStyle, textField.GetParsedText(), IsNonLatin, fontMotherBackgroundImage, SortingOrder);
        }
    }

    public IEnumerator SetAsLastSibling()
    {
        yield return null; // wait 1 frame for Text Object to set its own sibling index while being toggled
        yield return null; // wait 1 frame for avoiding a problem with Text coming over the ManagementPanel
        textContainer.transform.SetAsLastSibling();
    }

    /// <summary>
    /// The rainbow tool is turned off and the color bar rebuilt only when the simple theme is off.
    /// </summary>
    public void OnClickColorButtonInButtonsBar()
    {
        Singleton<TextManager>.Instance.ShowSelectBar("colorbar");
        if (!SettingsTheme.IsSimpleTheme)
        {
            Singleton<MainColorBarController>.Instance.ActivateRainbowTool(false);
            Singleton<MainColorBarController>.Instance.RebuildColorBar();
        }
    }

    public void OnClickFontButtonInButtonsBar()
    {
        Singleton<TextManager>.Instance.ShowSelectBar("fontbar");
        Singleton<TextManager>.Instance.ShowExtendBar(false);
    }

    public void ShowSelectBar(string pBar)
    {
        Singleton<TextManager>.Instance.ShowSelectBar(pBar);
    }

    public void ShowExtendBar(bool pBool)
    {
        Singleton<TextManager>.Instance.ShowExtendBar(pBool);
    }

    public void SetFontOutlineWidth(float pWidth)
    {
        textField.outlineWidth = pWidth;
    }

    public void ToggleToolset(bool pBool)
    {
        // Calls made before initialization finishes are ignored, not queued.
        if (doneInitializing)
        {
            toolset.SetActive(pBool);
        }
    }

    /// <summary>
    /// Must be called before Start runs, because InitializeTextObject reads the cached values. The
    /// position is set in world space with z at -2. The size is stored unclamped, and setting
    /// IsNonLatin here leaves TextManager's last font mode unchanged.
    /// </summary>
    public void SetLoadedValues(float xPosition, float yPosition, float Width, float Height, float zAxisRotation, string Color, string FontName, string FontStyle, string Text, bool IsNonLatin)
    {
        textContainerRect.localScale = Vector3.one;
        textContainerRect.position = new Vector3(xPosition, yPosition, -2);
        textContainerRect.eulerAngles = new Vector3(0, 0, zAxisRotation);
        loadedSizeDelta = new Vector2(Width, Height);
        loadedColor = Color;
        loadedFont = FontName;
        loadedFontStyle = FontStyle;
        loadedText = Text;
        LoadedFromSave = true;
        this.IsNonLatin = IsNonLatin;
    }

    /// <summary>
    /// Prepares a new, unsaved text. A null background keeps the existing highlight reference, and
    /// the font name is only resolved later during initialization.
    /// </summary>
    public void SetDefaultValues(Vector3 pPosition, Color pColor, string pFontName, Image pFontMotherBackground, bool pIsDragable)
    {
        textField.color = pColor;
        loadedFont = pFontName;
        LoadedFromSave = false;
        IsDragable = pIsDragable;
        if (pFontMotherBackground != null)
        {
            fontMotherBackgroundImage = pFontMotherBackground;
        }
        textContainerRect.localScale = Vector3.one;
        textContainerRect.position = pPosition;
    }

    #endregion
}
