/*
 * Lets the user delete a used-color pencil from the history bar by dragging it onto a trash bin. A
 * press selects the color and starts a hold timer. Holding past binThresholdBeforeOpening, or
 * swiping up without first moving sideways, opens the bin, hides the real pencil and shows a
 * placeholder that follows the pointer. Drag and release are polled in Update from mouse input.
 * Releasing over an object tagged PencilBin destroys the pencil, and any other release restores
 * it; either way the scroll view is re-enabled and the bin slides away.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RemovePencil : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Disabled while a pencil is being dragged and re-enabled on release.
    /// </summary>
    [SerializeField]
    private ScrollRect usedColoringPencilsScrollRect;
    [SerializeField]
    private float binThresholdBeforeOpening = 0.5f;
    [SerializeField]
    private float binDOTweenDuration = 0.5f;

    [SerializeField]
    private GameObject pencilButton;
    [SerializeField]
    private Image pencilForeground;
    [SerializeField]
    private Image pencilBackground;
    [SerializeField]
    private RectTransform parentPencil;
    [SerializeField]
    private RectTransform pencilTrashBinRect;

    /// <summary>
    /// Where the press started. Both swipe thresholds are measured from it.
    /// </summary>
    private Vector2 beginTouchPosition = Vector2.zero;
    /// <summary>
    /// Offset from the pointer to the pencil, captured when the bin opens, so the placeholder keeps
    /// the same grab point.
    /// </summary>
    private Vector3 differenceBetweenMouseAndPencil = Vector3.zero;

    private bool isPencilClicked;
    private bool isBinOpened;
    /// <summary>
    /// Once set, it blocks both the swipe and the hold from opening the bin until release.
    /// </summary>
    private bool hasFingerSwipedTooMuchOnXAxis;

    [SerializeField]
    private Transform toBeRemovedUsedColoringPencilsParent;
    [SerializeField]
    private Image placeholderPencilForeground;
    [SerializeField]
    private Image placeholderPencilBackground;

    private void Start()
    {
        // Placeholders keep the pencil's colors but start fully transparent.
        Color bgPlaceholderColor = pencilBackground.color;
        bgPlaceholderColor.a = 0;
        placeholderPencilBackground.color = bgPlaceholderColor;

        Color fgPlaceholder = pencilForeground.color;
        fgPlaceholder.a = 0;
        placeholderPencilForeground.color = fgPlaceholder;
    }

    private void Update()
    {
        // Drag handling runs before the release check in the same frame.
        OnDrag();
        OnPointerUp();
    }

    private void OnPointerUp()
    {
        if (!isPencilClicked) return;
        // Release is polled on mouse button 0 rather than received as a pointer event.
        if (!Input.GetMouseButtonUp(0)) return;
        if (IsBinUnderInputPosition())
        {
            RemovePencilFromHistoryBar();
        }
        else
        {
            // Restores only if the bin opened, since otherwise the real pencil was never hidden.
            if (isBinOpened)
            {
                RestartPencilsBackToNormalState();
            }
        }
        ToggleScrollRect(true);
        // The bin close runs after every release, even when the bin never opened.
        StartCoroutine(ClosePencilTrashBin(binDOTweenDuration));
        isPencilClicked = false;
        hasFingerSwipedTooMuchOnXAxis = false;
    }

    private void OnDrag()
    {
        if (!isPencilClicked) return;
        if (!isBinOpened)
        {
            // For example, on a 1080-pixel-wide screen, more than 16.2 pixels sideways counts.
            if (Mathf.Abs(Input.mousePosition.x - beginTouchPosition.x) >
                Screen.width * 0.015f)
            {
                hasFingerSwipedTooMuchOnXAxis = true;
            }

            // For example, on a 1920-pixel-high screen, 28.8 pixels of vertical movement opens the
            // bin, unless sideways movement came first.
            if (Mathf.Abs(Input.mousePosition.y - beginTouchPosition.y) >=
                Screen.height * 0.015f && !hasFingerSwipedTooMuchOnXAxis)
            {
                EnableBehaviourOnSwipeUp();
            }
        }
        // Also runs while the close tween plays, because isBinOpened stays true until it ends.
        if(isBinOpened)
        {
            MovePlaceholderPencilWithMouse();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Pencils without a button ignore presses.
        if (pencilButton == null) return;
        isPencilClicked = true;
        beginTouchPosition = Input.mousePosition;
        pencilButton.GetComponent<PushDown>().doPush();
        Singleton<ComplexColorbar>.Instance.SelectNewColorFromHistory( pencilButton );
        StartCoroutine(EnableBehaviourOnHoldDown(binThresholdBeforeOpening));
        Singleton<ShowExtendBar>.Instance.SetShown(false);

    }

    private IEnumerator EnableBehaviourOnHoldDown(float pThreshold)
    {
        // Realtime waiting, so Time.timeScale does not stretch the hold.
        yield return new WaitForSecondsRealtime(pThreshold);
        // Rechecked after the wait: a release, an earlier swipe opening or sideways movement
        // cancels the hold path.
        if (isPencilClicked && !isBinOpened && !hasFingerSwipedTooMuchOnXAxis)
        {
            OpenPencilTrashBin(binDOTweenDuration);
            TogglePencilImages(false);
            TogglePlaceholderPencilImages(true);
            ReparentPlaceholderPencilTo(toBeRemovedUsedColoringPencilsParent);
            ScalePlaceholderPencilToSizeOfThePencil();
            MovePlaceholderPencilWithMouse();
            ToggleScrollRect(false);
        }
    }

    private void RestartPencilsBackToNormalState()
    {
        ReparentPlaceholderPencilTo(parentPencil);
        TogglePlaceholderPencilImages(false);
        TogglePencilImages(true);
        // After moving back under the pencil, the placeholder returns to its parent's origin.
        placeholderPencilBackground.gameObject.transform.localPosition = Vector3.zero;
    }

    private void TogglePencilImages(bool pBool)
    {
        Color bgColor = pencilBackground.color;
        bgColor.a = pBool ? 1 : 0;
        if (pencilBackground != null)
        {
            pencilBackground.color = bgColor;
        }

        Color fgColor = pencilForeground.color;
        fgColor.a = pBool ? 1 : 0;
        if (pencilBackground != null)
        {
            pencilForeground.color = fgColor;
        }
    }

    private void ReparentPlaceholderPencilTo(Transform pParent)
    {
        placeholderPencilBackground.gameObject.transform.SetParent(pParent);
    }

    private void MovePlaceholderPencilWithMouse()
    {
        placeholderPencilBackground.gameObject.transform.position = Input.mousePosition + differenceBetweenMouseAndPencil;
    }

    private void ScalePlaceholderPencilToSizeOfThePencil()
    {
        // Width is copied from the real pencil, and height is fixed at 105.
        placeholderPencilBackground.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(pencilBackground.gameObject.GetComponent<RectTransform>().sizeDelta.x, 105);
    }

    private void TogglePlaceholderPencilImages(bool pBool)
    {
        Color bgPlaceholderColor = placeholderPencilBackground.color;
        bgPlaceholderColor.a = pBool ? 1 : 0;
        placeholderPencilBackground.color = bgPlaceholderColor;

        Color fgPlaceholder = placeholderPencilForeground.color;
        fgPlaceholder.a = pBool ? 1 : 0;
        placeholderPencilForeground.color = fgPlaceholder;
    }

    private void OpenPencilTrashBin(float pDOTweenDuration)
    {
        if (pencilBackground.gameObject != null)
        {
            // Captured before the placeholder moves, so the first follow keeps the pencil where it
            // was.
            differenceBetweenMouseAndPencil = pencilBackground.gameObject.transform.position - Input.mousePosition;
        }

        if (pencilTrashBinRect != null)
        {
            // Slides the bin to anchored y 0 and activates it.
            pencilTrashBinRect.DOAnchorPosY(0, pDOTweenDuration);
            pencilTrashBinRect.gameObject.SetActive(true);
        }

        isBinOpened = true;
    }

    private IEnumerator ClosePencilTrashBin(float pDOTweenDuration)
    {
        // Slides the bin to anchored y -200 and deactivates it once the tween duration has passed.
        // isBinOpened is cleared only then.
        pencilTrashBinRect.DOAnchorPosY(-200, pDOTweenDuration);
        yield return new WaitForSecondsRealtime(pDOTweenDuration);
        pencilTrashBinRect.gameObject.SetActive(false);
        isBinOpened = false;
    }

    private void ToggleScrollRect(bool pBool)
    {
        usedColoringPencilsScrollRect.enabled = pBool;
    }

    /// <summary>
    /// Raycasts all UI under the pointer. A hit tagged PencilBin counts even when other elements
    /// are above it.
    /// </summary>
    private bool IsBinUnderInputPosition()
    {
        var uiRaycast = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        uiRaycast.position = Input.mousePosition;
        var results = new System.Collections.Generic.List<RaycastResult>();
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(uiRaycast, results);
        foreach (var i in results)
        {
            if (i.gameObject.CompareTag("PencilBin"))
            {
                return true;
            }
        }

        return false;
    }

    private void RemovePencilFromHistoryBar()
    {
        if (pencilBackground != null)
        {
            Destroy(pencilBackground.gameObject);
        }
        // Destroys the pencil's background object and this component's own object.
        Destroy(gameObject);
        // Sets a horizontal velocity of 100 on the history bar after removal.
        usedColoringPencilsScrollRect.velocity = new Vector2(100.0f, 0.0f);
    }

    /// <summary>
    /// Same steps as the hold path in EnableBehaviourOnHoldDown.
    /// </summary>
    private void EnableBehaviourOnSwipeUp()
    {
        OpenPencilTrashBin(binDOTweenDuration);
        TogglePencilImages(false);
        TogglePlaceholderPencilImages(true);
        ReparentPlaceholderPencilTo(toBeRemovedUsedColoringPencilsParent);
        ScalePlaceholderPencilToSizeOfThePencil();
        MovePlaceholderPencilWithMouse();
        ToggleScrollRect(false);
    }
}
