/*
 * Makes a button act as a font choice for text. Pressing it records the press position and makes
 * this button's font the active one, and Update waits for the release to act. A release within 30
 * pixels either starts a new text and opens the keyboard, or applies this font and background to
 * the text being edited. Every release clears the touched flag and re-enables the scroll view.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class TextSelectionButton : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private Image backgroundImage;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private RectTransform rectTransform;

    [SerializeField] private TextDrawer textDrawer;
    [SerializeField] private TextMeshProUGUI textField;


    private Vector3 clickPosition;

    private bool wasButtonClicked;

    private void Update()
    {
        if (wasButtonClicked)
        {
            // When the pointer is off the game UI and a text is in edit mode, the release opens
            // the keyboard and records undo, and scrolling is paused meanwhile.
            if (!Singleton<DrawerMain>.Instance.RaycastGameUI() && Singleton<TextManager>.Instance.TextInEditMode!= null)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    Singleton<TextManager>.Instance.OpenKeyBoardAfterInstantiated();
                    StartCoroutine (Singleton<TextManager>.Instance.TextInEditMode.CreateUndoStackObject());
                }

                if (scrollRect != null && scrollRect.enabled)
                {
                    scrollRect.enabled = false;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                // A release within 30 pixels counts as a tap. A move of (20,20) is about 28.3 and
                // applies, while (25,25) is about 35.4 and only resets.
                if ((Input.mousePosition - clickPosition).magnitude <= 30)
                {
                    if(!Singleton<TextManager>.Instance.IsTextInEditMode)
                    {
                        // With no text being edited, a tap starts a new text at the origin before
                        // its undo entry is created.
                        Singleton<DrawerMain>.Instance.drawerText.DrawBegin(Vector3.zero, 0);
                        StartCoroutine (Singleton<TextManager>.Instance.TextInEditMode.CreateUndoStackObject());
                        Singleton<DrawerMain>.Instance.BoolCanvasClear = false;
                        StartCoroutine(OpenKeyBoardAfterInstantiated());
                    }
                    else if (Singleton<TextManager>.Instance.TextInEditMode != null)
                    {
                        Singleton<TextManager>.Instance.SetFont(textField.font.name);
                        Singleton<TextManager>.Instance.TextInEditMode.SetNewFontButtonBackground(backgroundImage);
                    }

                    Singleton<DrawerMain>.Instance.BoolSaveNecessary = true;
				}

				Singleton<DrawerMain>.Instance.TextMotherTouched = false;

                if (scrollRect != null)
                {
                    scrollRect.enabled = true;
                }

                wasButtonClicked = false;
            }
        }
    }

    private IEnumerator OpenKeyBoardAfterInstantiated() 
    {
        // yield return null resumes next frame, so the keyboard opens one frame after DrawBegin
        // ran.
        yield return null;
        Singleton<TextManager>.Instance.OpenKeyBoardAfterInstantiated();
	}

    public void OnPointerDown(PointerEventData eventData)
    {
        wasButtonClicked = true;
        clickPosition = eventData.position;
        handleButtonSelected();
    }

    private void handleButtonSelected()
    {
		Singleton<DrawerMain>.Instance.TextMotherTouched = true;
		Singleton<TextManager>.Instance.activeFont = textField.font;
		if (backgroundImage != null)
        {
            textDrawer.FontBackground = backgroundImage;
        }
    }
}
