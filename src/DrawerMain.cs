/*
 * Routes pointer and touch input on a drawing canvas to one of several drawer tools, to pinch
 * zoom, or to single-finger panning, and keeps the undo stack for what was drawn. Each frame
 * Update sorts the input into one mode: two fingers zoom through ZoomContainer, a second finger
 * soon after a single touch cancels the stroke and switches to zoom, some tool, distance and time
 * combinations pan, and anything else goes to handleDrawingAction. handleDrawingAction passes
 * stamp and text input to their own handlers and otherwise drives the active drawer's DrawBegin,
 * DrawMove and DrawEnd. The handling flags record the current touch's mode until handleEndTouch
 * resets them once no finger or mouse button is down. The ChangeDrawingModeTo methods swap
 * activeDrawer, and UndoLastDraw pops entries and reverses each by its action type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Vectrosity;
using DG.Tweening;

public class DrawerMain : Singleton<DrawerMain> {

	public IDrawer drawerText {
		get;
		set;
	}
	private bool boolCanvasClear = true;
	/// <summary>
	/// Maps a drawer's SortingLayer name to the next sorting order for a stroke on that layer.
	/// handleDrawingAction indexes it directly, so the active drawer's layer needs an entry before
	/// a stroke begins.
	/// </summary>
	private Dictionary<string, int> sortingOrder = new Dictionary<string, int>();




	IDrawer activeDrawer;
	/// <summary>
	/// Set by the line, fill, stamp and text modes but not by eraser or mandala modes, so
	/// changeColorFollowUp can tell which tool to return to from the eraser.
	/// </summary>
	IDrawer prevDrawer;
	IDrawer drawerSolidLine;
	IDrawer drawerStampLine;
	IDrawer drawerFloodfill;
	IDrawer drawerEraserLine;
	Vector3 touchPosition;
	Color curColor;
	Color realCurColor;

	/// <summary>
	/// Tinted with the current color in changeColorFollowUp; null slots are skipped.
	/// </summary>
	[SerializeField] Image[] coloredImages = new Image[12];
	[SerializeField] GameObject loadedDrawingGameObject;
	bool drawingEnabled = false;
	/// <summary>
	/// Set when a stroke ends or a stamp or text is drawn; cleared by ClearObjects and when undo
	/// empties the stack.
	/// </summary>
	[SerializeField] bool boolSaveNecessary = false;
	bool alreadyVibrated = false;
	public Color CurColor
	{
		get { return curColor; }
	}
	public bool DrawingEnabled {
		set { this.drawingEnabled = value;}
	}
	public bool BoolCanvasClear {
		get { return boolCanvasClear; }
		set { boolCanvasClear = value; }
	}

	public bool BoolSaveNecessary {
		get {return boolSaveNecessary;}
		set {boolSaveNecessary = value;}
	}

	public Dictionary<string, int> SortingOrder {
		get { return sortingOrder; }
		set { sortingOrder = value; }
	}
		
	bool boolDrawing = false;
	bool boolDragging = false;
	/// <summary>
	/// boolBeginFired means the press landed above the canvas's minimum Y; boolBeginDrawn means
	/// DrawBegin has run for this stroke; boolBeginOverGui means the press began over the UI layer.
	/// </summary>
	bool boolBeginFired = false;
	bool boolBeginDrawn = false;
	bool boolBeginOverGui = false;

	// input handling one finger
	bool handlingSingleFingerDrawing = false;
	/// <summary>
	/// Update keeps at most one of these three true; they show whether the current touch is
	/// drawing, zooming or panning.
	/// </summary>
	bool handlingMultipleFingerInput = false;
	bool handlingSingleFingerDrag = false;

	GameObject dragTarget;
	public bool BoolDrawing {
		get { return boolDrawing; }
		set { boolDrawing = value; }
	}
	public GameObject DragTarget {
		get { return dragTarget; }
		set { this.dragTarget = value; }
	}

	/// <summary>
	/// Set from outside through the properties below; when true, a move with the stamp or text tool
	/// is not taken as a pan.
	/// </summary>
	[SerializeField] bool stampMotherTouched;
	[SerializeField] bool textMotherTouched;
	bool disabledStampEditModeDuringTouch;
	public bool StampMotherTouched { set { this.stampMotherTouched = value; } }
	public bool TextMotherTouched { set { this.textMotherTouched = value; } }
	

	Vector3 touchBeginPosition;
	Vector3 dragBeginPosition;
	float timeStartTouch;
	float timeSinceStartTouch;
	float distance;
	/// <summary>
	/// Time the current touch entered drawing or panning mode, compared against tresholdMultiTouch
	/// (0.3 seconds) to decide whether a second finger turns the touch into a zoom.
	/// </summary>
	float momentFirstTouch;
	const float tresholdMultiTouch = 0.3f;


	[SerializeField] GameObject floodfillButton;



	Stack<UndoStackObject> undoStack = new Stack<UndoStackObject>();
	public Stack<UndoStackObject> UndoStack {
		get { return undoStack; }
		set { undoStack = value; }
	}

	DrawingModes activeDrawingMode;
	public DrawingModes ActiveDrawingMode {
		get { return activeDrawingMode; }
	}

	[SerializeField] ShowSelectBar showSelectBar;
	[SerializeField] Toggle stampToolToggle;
	[SerializeField] Toggle textToolToggle;



	/// <summary>
	/// The objects are looked up by name, so each must exist in the scene; GameObject.Find returns
	/// null otherwise and GetComponent on it throws.
	/// </summary>
	void Awake() {
		drawerSolidLine = GameObject.Find("lineDrawerObject").GetComponent<LineDrawer>();
		drawerSolidLine.SortingLayer = "Background";

		drawerStampLine = GameObject.Find("stampDrawerObject").GetComponent<StampDrawer>();
		drawerStampLine.SortingLayer = "Stamps";

		drawerFloodfill = GameObject.Find("fillDrawerObject").GetComponent<FillDrawer>();
		drawerFloodfill.SortingLayer = "Background";

		drawerEraserLine = GameObject.Find("eraserDrawerObject").GetComponent<EraserDrawer>();
		drawerEraserLine.SortingLayer = "Background";

		drawerText = GameObject.Find("textDrawerObject").GetComponent<TextDrawer>();
		drawerText.SortingLayer = "Text";
	}
		
	/// <summary>
	/// Runs after Awake, so every drawer is set before AppStart is called on it; the line tool is
	/// the default.
	/// </summary>
	void Start () {
		activeDrawer = drawerSolidLine;
		activeDrawingMode = DrawingModes.line;

		drawerFloodfill.AppStart();
		drawerStampLine.AppStart();
		drawerSolidLine.AppStart();
		drawerEraserLine.AppStart();
		drawerText.AppStart();	
	}


		
	void Update () {

		// While a pan is running and the pointer is below the canvas, only the end of input is
		// checked, so the pan still ends when released off the canvas.
		if (Input.mousePosition.y < CanvasBackground.Instance.CanvasMinY && handlingSingleFingerDrag) {
			if (Input.touchCount == 0 && !Input.GetMouseButton(0)) {
				handleEndTouch();
			}
			return;
		}
		// Skip the frame when drawing is disabled, when the pointer is below the canvas and no
		// stroke or zoom is running, or when a stamp or text in edit mode is using its
		// rotate-resize tool.
		if (!drawingEnabled || 
			(	 Input.mousePosition.y < CanvasBackground.Instance.CanvasMinY && 
				!handlingSingleFingerDrawing && 
				!handlingMultipleFingerInput ||
				StampManager.Instance.StampInEditMode != null &&
				StampManager.Instance.StampInEditMode.UsingRotateResizeTool) ||
				(TextManager.Instance.TextInEditMode != null && TextManager.Instance.TextInEditMode.UsingRotateResizeTool)) {
			return;
		}
					
		// Checking if there are two fingers touching
		if (Input.touchCount > 1 && !handlingSingleFingerDrawing && !handlingSingleFingerDrag) {
			// The first two-finger frame records the start positions and leaves stamp and text
			// edit modes; later frames zoom relative to those positions.
			if (!handlingMultipleFingerInput) {
				ZoomContainer.Instance.Zooming = true;
				ZoomContainer.Instance.SetStartMultitouchValues(
					Input.GetTouch(0).position,
					Input.GetTouch(1).position
				);
				StampManager.Instance.DeactivateStampEditMode(false);
				TextManager.Instance.DeactivateTextEditMode(false);
			}
			else {
				ZoomContainer.Instance.Zoom(
					Input.GetTouch(0).position,
					Input.GetTouch(1).position
				);                
			}
			handlingMultipleFingerInput = true;
		}
		else {
			// Check to recongnize possible transition from drawing/drag single touch to multitouch
			if (Input.touchCount > 1 && 
				(handlingSingleFingerDrawing || handlingSingleFingerDrag) &&
				Time.realtimeSinceStartup - momentFirstTouch < tresholdMultiTouch 
			) {
				// Zoom is called right after the start values are set so the switching frame
				// already zooms. If the second finger arrives 0.2 s after the first touch it
				// cancels the stroke; at 0.5 s this test fails.
				ZoomContainer.Instance.Zooming = true;
				ZoomContainer.Instance.SetStartMultitouchValues(
					Input.GetTouch(0).position,
					Input.GetTouch(1).position
				);
				ZoomContainer.Instance.Zoom(
					Input.GetTouch(0).position,
					Input.GetTouch(1).position
				);
				StampManager.Instance.DeactivateStampEditMode(false);
				TextManager.Instance.DeactivateTextEditMode(false);
				// A begun stroke is cancelled in the drawer; otherwise only the drag flags are
				// reset. A running pan just stops.
				if (handlingSingleFingerDrawing) {
					if (boolBeginDrawn) {
						cancelCurrentDrawingAction();
					}
					else if (boolDragging) {
						cancelCurrentDraggingAction();
					}
				}
				handlingMultipleFingerInput = true;
				handlingSingleFingerDrawing = false;
				handlingSingleFingerDrag = false;
			}
			else if (
				(Input.touchCount == 1 || Input.GetMouseButton(0)) && 
				(!handlingMultipleFingerInput && activeDrawer == drawerFloodfill && distance > Screen.height / 80) ||
				activeDrawer == drawerSolidLine && distance < Screen.height / 80 && timeSinceStartTouch > tresholdMultiTouch ||
				activeDrawer == drawerStampLine && distance > Screen.height / 80 && !boolDragging && !stampMotherTouched ||
				activeDrawer == drawerText && distance > Screen.height / 80 && !boolDragging && !textMotherTouched
			) {
				// Pans when the fill tool moved more than Screen.height / 80, the line tool is
				// held still past 0.3 s, or the stamp or text tool moved past the threshold
				// without dragging or touching its mother object. By && precedence the touch-count
				// test guards only the fill clause. With a 1600 px screen the threshold is 20 px
				// (integer division).
				if (!handlingSingleFingerDrag) {
					if (Input.touchCount >= 1) {
						ZoomContainer.Instance.SetStartDragingPosition(
							Input.GetTouch(0).position
						);
					}
					else {
						ZoomContainer.Instance.SetStartDragingPosition(
							Input.mousePosition
						);
					}
				}
				if (Input.touchCount >= 1) {
					ZoomContainer.Instance.HandleSingleFingerDraging(
						Input.GetTouch(0).position
					);
				}
				else {
					ZoomContainer.Instance.HandleSingleFingerDraging(
						Input.mousePosition
					);
				}

				// A pan replaces a stroke already being drawn, so that stroke is cancelled first.
				if (handlingSingleFingerDrawing) {
					if (boolBeginDrawn) {
						cancelCurrentDrawingAction();
					}
					else if (boolDragging) {
						cancelCurrentDraggingAction();
					}
					handlingSingleFingerDrawing = false;
				}
				handlingMultipleFingerInput = false;	
				handlingSingleFingerDrawing = false;
				handlingSingleFingerDrag = true;
				// Restarts the second-finger window from the start of the pan.
				momentFirstTouch = Time.realtimeSinceStartup;
			}
			else if (Input.touchCount == 1 || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) {
				if (!handlingMultipleFingerInput && !handlingSingleFingerDrag) {
					if (Input.touchCount >= 1) {
						handleDrawingAction(
							Input.GetTouch(0).position,
							Input.GetMouseButtonDown(0),
							Input.GetMouseButton(0),
							Input.GetMouseButtonUp(0)
						);
					}
					else {
						handleDrawingAction(
							Input.mousePosition,
							Input.GetMouseButtonDown(0),
							Input.GetMouseButton(0),
							Input.GetMouseButtonUp(0)
						);
					}
					// Set only on the first frame of drawing mode, so the window counts from the
					// start of the stroke.
					if (!handlingSingleFingerDrawing) {
						momentFirstTouch = Time.realtimeSinceStartup;
					}
					handlingSingleFingerDrawing = true;
					handlingMultipleFingerInput = false;
				}
			}
		}
		// Once no finger or mouse button is down, the touch's state is reset whatever mode it was
		// in.
		if (handlingSingleFingerDrag || handlingSingleFingerDrawing || handlingMultipleFingerInput) {
			if (Input.touchCount == 0 && !Input.GetMouseButton(0)) {
				handleEndTouch();
			}
		}
	}

	/// <summary>
	/// Resets per-touch state and stops zooming; boolBeginDrawn and boolBeginOverGui are left to
	/// handleDrawingAction.
	/// </summary>
	void handleEndTouch() {
		handlingSingleFingerDrawing = false;
		handlingMultipleFingerInput = false;
		handlingSingleFingerDrag = false;
		boolDrawing = false;
		boolDragging = false;
		boolBeginFired = false;
		distance = 0.0f;
		timeSinceStartTouch = 0.0f;
		timeStartTouch = 0.0f;
		ZoomContainer.Instance.Zooming = false;
		DragTarget = null;
		stampMotherTouched = false;
		textMotherTouched = false;
	}

	/// <summary>
	/// Runs the stroke life cycle for the line, fill, eraser and mandala drawers; stamp and text
	/// input is passed to their own handlers.
	/// </summary>
	void handleDrawingAction(Vector3 touchPosition, bool mouseDown, bool mouseMoved, bool MouseUp) {
		if (!mouseDown && !mouseMoved && !MouseUp) {
			return;
		}
		if (activeDrawer == drawerStampLine) {
			handleStampAction(touchPosition, mouseDown, mouseMoved, MouseUp);
			return;
		}
		else if (activeDrawer == drawerText) {
			handleTextAction(touchPosition, mouseDown, mouseMoved, MouseUp);
			return;
		}

		// The distance and the time since the touch began are measured only until drawing or
		// dragging starts. After that they stay fixed, and Update's pan test relies on those
		// frozen values.
		if (boolBeginFired && !boolDrawing && !boolDragging) {
			this.distance  = (touchBeginPosition - touchPosition).magnitude;
			timeSinceStartTouch = Time.realtimeSinceStartup - timeStartTouch;
		}
		
		// Drawing starts once the pointer has moved past the threshold from a press that was not
		// over the UI; with a 1600 px screen, a 25 px move starts it.
		if (distance > Screen.height / 80 && !boolBeginOverGui) {
			boolDrawing = true;
			boolBeginOverGui = false;
		}

		// A press counts only above the canvas's minimum Y. It records the start time, position
		// and whether the UI was hit, and closes the color picker and extend bar if the UI was not
		// hit.
		if (mouseDown && touchPosition.y > CanvasBackground.Instance.CanvasMinY) {
			timeStartTouch = Time.realtimeSinceStartup;
			boolBeginFired = true;
			touchBeginPosition = touchPosition;
			boolBeginOverGui = RaycastGameUI();

            if (!boolBeginOverGui)
            {
                PopupManager.instance.ShowColorPicker(false);
                ShowExtendBar.Instance.SetShown(false);
            }

			
		}
		
		if (mouseMoved && boolDrawing) {
			
			// DrawBegin waits for the first move past the threshold but uses the press position,
			// so the stroke keeps its start. Each stroke takes the layer's counter and raises it:
			// with Background at 3 the stroke gets 3 and the counter becomes 4.
			if (!boolBeginDrawn) {
				activeDrawer.DrawBegin(touchBeginPosition, SortingOrder[activeDrawer.SortingLayer]);
				SortingOrder[activeDrawer.SortingLayer]++;
				boolBeginDrawn = true;
			}
			activeDrawer.DrawMove(touchPosition);
		}
		  
		if (MouseUp) {
			if (boolBeginFired && !boolBeginOverGui) {
				// A tap that never moved still gets DrawBegin and DrawEnd, so a fill tap or dot is
				// drawn on release.
				if (!boolBeginDrawn) {
					activeDrawer.DrawBegin(touchBeginPosition, SortingOrder[activeDrawer.SortingLayer]);
					SortingOrder[activeDrawer.SortingLayer]++;
				}
				activeDrawer.DrawEnd();
				boolCanvasClear = false;
				boolSaveNecessary = true;
            }
			boolDrawing = false;
			boolBeginFired = false;
			boolDragging = false;
			boolBeginDrawn = false; 
			stampMotherTouched = false;
			DragTarget = null; 
            

            if (!boolBeginOverGui)
            {
                MainColorBarController.Instance.RebuildColorBar();
            }

			// In the simple theme the color just used goes into the history unless it is already
			// there or the press was over the UI.
			if (SettingsTheme.IsSimpleTheme && !ComplexColorbar.Instance.ColorAlreadyAddedToHistory && !boolBeginOverGui ) {
				ComplexColorbar.Instance.AddColorToHystory(curColor, true);
			}
		}
	}

	/// <summary>
	/// A press saves the position and lets StampManager decide whether to leave edit mode. A move
	/// drags a draggable stamp; if the stamp mother was touched away from the UI, DrawBegin runs
	/// with order 1 on every such move frame. Release ends the touch.
	/// </summary>
	void handleStampAction(Vector3 touchPosition, bool mouseDown, bool mouseMoved, bool MouseUp) {
		if (mouseDown) {
			// saving pos in touchBeginPosition to check if we should deactivate it on touch end
			this.touchBeginPosition = touchPosition;
			StampManager.Instance.DeactivateEditModeIfClickedOnNonUIObject();
		}
		else if (mouseMoved) {
			this.distance = (touchBeginPosition - touchPosition).magnitude;
			if (StampManager.Instance.IsStampDragable) {
				StampManager.Instance.SetPosition(touchPosition);
				boolDragging = true;
			}
			else if (stampMotherTouched && !RaycastGameUI()) {
				activeDrawer.DrawBegin(touchPosition, 1);
				boolDrawing = true;
				boolCanvasClear = false;
				boolSaveNecessary = true;
			}
		}
		else if (MouseUp) {
			handleEndTouch();
		}
	}

	/// <summary>
	/// Mirrors handleStampAction for text, and also hides the extend bar on press and makes the
	/// text non-draggable before ending the touch on release.
	/// </summary>
	void handleTextAction(Vector3 touchPosition, bool mouseDown, bool mouseMoved, bool MouseUp) {
		if (mouseDown) {
			// saving pos in touchBeginPosition to check if we should deactivate it on touch end
			this.touchBeginPosition = touchPosition;

			TextManager.Instance.DeactivateEditModeIfClickedOnNonUIObject();

            if (!boolBeginOverGui)
            {
                ShowExtendBar.Instance.SetShown(false);
            }


		}
		else if (mouseMoved) {
			this.distance = (touchBeginPosition - touchPosition).magnitude;
			if (TextManager.Instance.IsTextDragable) {
				TextManager.Instance.SetPosition(touchPosition);
				boolDragging = true;
			}
			else if (textMotherTouched && !RaycastGameUI()) {
				activeDrawer.DrawBegin(touchPosition, 1);
				boolDrawing = true;
				boolCanvasClear = false;
				boolSaveNecessary = true;
			}
		}
		else if (MouseUp) {
			TextManager.Instance.ToggleTextDragable(false);
			handleEndTouch();
		}
	}

	/// <summary>
	/// Uses Input.mousePosition rather than a touch position. Returns true only when the first of
	/// the sorted hits is on the "UI" layer; no hits gives false.
	/// </summary>
	public bool RaycastGameUI() {
		var mPos = new PointerEventData(EventSystem.current);
		mPos.position = Input.mousePosition;	
		var raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(mPos, raycastResults);

		if (raycastResults.Count > 0) {
			if( raycastResults[0].gameObject.layer == LayerMask.NameToLayer("UI")) {
				raycastResults.Clear(); 
				return true;
			}
		}
		return false;			
	}

	/// <summary>
	/// Drops the drawer's unfinished stroke and resets the stroke flags; the caller resets the
	/// handling flags.
	/// </summary>
	void cancelCurrentDrawingAction() {
		activeDrawer.CancelCurrentDrawingAction();
		boolDrawing = false;
		boolBeginFired = false;
		boolDragging = false;
		boolBeginDrawn = false;
		stampMotherTouched = false;
		DragTarget = null;
	}

	/// <summary>
	/// Unlike cancelCurrentDrawingAction, this leaves the drawer untouched and only resets the drag
	/// flags.
	/// </summary>
	void cancelCurrentDraggingAction() {
		boolBeginFired = false;
		boolDragging = false;
		stampMotherTouched = false;
		DragTarget = null;
	}

	public void SetDragTarget(GameObject target) {
		this.dragTarget = target;
	}

	/// <summary>
	/// The clear popup is shown only when something has been drawn.
	/// </summary>
	public void askClear() {
		if (!boolCanvasClear) {
			StampManager.Instance.DeactivateStampEditMode(false);
			TextManager.Instance.DeactivateTextEditMode(false);
			PopupManager.instance.ShowClearPopup(true);
		}
	}

	/// <summary>
	/// Also hides the loaded drawing and resets zoom; the color bar is reset only in the simple
	/// theme.
	/// </summary>
	public void ClearCanvas() {
		ClearObjects();
		loadedDrawingGameObject.SetActive(false);
		ZoomContainer.Instance.ResetZoom();
		if (SettingsTheme.IsSimpleTheme) {
			MainColorBarController.Instance.ResetColorBar();
		}
	}

	/// <summary>
	/// Empties every drawer, the mandala objects and the undo stack, and resets the Background and
	/// Stamps counters to 0; the Text entry is left as it is.
	/// </summary>
	private void ClearObjects() {
		drawerFloodfill.ClearObjects();
		drawerSolidLine.ClearObjects();
		drawerStampLine.ClearObjects();
		drawerEraserLine.ClearObjects();
		drawerText.ClearObjects();
		MandalaCreator.Instance.ClearObjects(); 
		clearUndoStack();
		SortingOrder["Background"] = 0;
		SortingOrder["Stamps"] = 0;
		boolCanvasClear = true;
		boolSaveNecessary = false;

		// GC collect on next frame instead of now
		StartCoroutine(GarbageCollectOnNextFrame());
		
	}

	/// <summary>
	/// yield return 1 waits one frame; then unused assets are unloaded and a full collection runs.
	/// </summary>
	private IEnumerator GarbageCollectOnNextFrame() {
		yield return 1;
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Disabling while the fill tool is active switches to the line tool through its button.
	/// </summary>
	public void SetFloodfillEnabled(bool status) {
		if (status) {
			floodfillButton.SetActive(true);
		}
		else {
			floodfillButton.SetActive(false);
			if (this.activeDrawer == this.drawerFloodfill) {
				WindowManager.instance.ActivateDrawingToolButton("Line", false);
			}
			ShowExtendBar.Instance.SetShown(false);
		}
	}


	/// <summary>
	/// Each mode change acts only when on is true, so the toggle-off event does nothing.
	/// </summary>
	public void ChangeDrawingModeToFill(bool on)
    {
		if (on)
        {
			StampManager.Instance.DeactivateStampEditMode(false);
			TextManager.Instance.DeactivateTextEditMode(false);
			this.activeDrawingMode = DrawingModes.fill;
			this.activeDrawer = this.drawerFloodfill;
			this.activeDrawer.ActivateDrawer();
			this.prevDrawer = this.drawerFloodfill;

            MainColorBarController.Instance.ActivateRainbowTool(false);
            ShowExtendBar.Instance.SetShown(false);
            MainColorBarController.Instance.RebuildColorBar();
        }
    }

	/// <summary>
	/// Calls ChangeDrawingModeToStamp and also records that the stamp tool was used.
	/// </summary>
	public void BtnChangeDrawingModeToStamp(bool on) {
		ChangeDrawingModeToStamp(on);
		if (on) {
			Util.Logging.AnalyticsHandler.SetStampToolUsed(true);
		}
	}
	public void ChangeDrawingModeToStamp(bool on) {
		if (on) {
			TextManager.Instance.DeactivateTextEditMode(false);
			activeDrawingMode = DrawingModes.stamp;
			activeDrawer = drawerStampLine;
			activeDrawer.ActivateDrawer();
			this.prevDrawer = drawerStampLine;
			StartCoroutine(WindowManager.instance.ShowStampScrollExample());
			stampToolToggle.isOn = true;
			showSelectBar.DoShowBar("stampbar");
            ShowExtendBar.Instance.SetShown(false);
        }
	}


	public void BtnChangeDrawingModeToText(bool on) {
		Debug.Log("On:" +on);
		ChangeDrawingModeToText(on);
		if (on) {
			Util.Logging.AnalyticsHandler.SetTextToolUsed(true);
		}
    }
    public void ChangeDrawingModeToText(bool on) {
		if (on) {
			StampManager.Instance.DeactivateStampEditMode(false);
			activeDrawingMode = DrawingModes.text;
			activeDrawer = drawerText;
			activeDrawer.ActivateDrawer();
			this.prevDrawer = drawerText;
			StartCoroutine(WindowManager.instance.ShowTextScrollExample());
			textToolToggle.isOn = true;
			showSelectBar.DoShowBar("fontbar");
            ShowExtendBar.Instance.SetShown(false);
        }
    }
	public void BtnChangeDrawingModeToLine(bool on) {
		ChangeDrawingModeToLine(on);
		if (on) {
			Util.Logging.AnalyticsHandler.SetLineToolUsed(true);
		}
    }
    public void ChangeDrawingModeToLine(bool on) {
		if (on) {
			TextManager.Instance.DeactivateTextEditMode(false);
			StampManager.Instance.DeactivateStampEditMode(false);
			activeDrawingMode = DrawingModes.line;
			activeDrawer = drawerSolidLine;
			activeDrawer.ActivateDrawer();
			this.prevDrawer = drawerSolidLine;
			MainColorBarController.Instance.RebuildColorBar();
            MainColorBarController.Instance.ActivateRainbowTool(true);
        }
    }


    /// <summary>
    /// prevDrawer is left as it was, so a color change can return to the tool used before the
    /// eraser.
    /// </summary>
    public void ChangeDrawingModeToEraser(bool on) {
		if (on) {
			TextManager.Instance.DeactivateTextEditMode(false);
			StampManager.Instance.DeactivateStampEditMode(false);
			activeDrawingMode = DrawingModes.erase;
			activeDrawer = drawerEraserLine;
			activeDrawer.ActivateDrawer();
            ShowExtendBar.Instance.SetShown(false);
        }
    }

    /// <summary>
    /// Uses the mandala's current tool as the drawer but sets the mode value to erase; prevDrawer
    /// is left as it was.
    /// </summary>
    public void ChangeDrawingModeToMandalaCreator(bool on)
	{
		if (on)
		{
			activeDrawingMode = DrawingModes.erase;
			activeDrawer = MandalaCreator.Instance.ActiveCreatorDrawingTool;
			activeDrawer.ActivateDrawer();
            ShowExtendBar.Instance.SetShown(false);
        }
	}

    
    public void ChangeCurColor(Color newColor) {
        curColor = newColor;

        changeColorFollowUp();
    }

    public void ChangeCurColor(GameObject newColorObject) {
        curColor = newColorObject.GetComponent<Image>().color;

        changeColorFollowUp();
    }

    /// <summary>
    /// Saves the color bar scroll, updates the drawer and tinted images, and marks buttons for a
    /// whitish color when grayscale exceeds 0.9 (white at 1.0 does, gray at 0.5 does not). In
    /// eraser mode it returns to line or fill through prevDrawer; with stamp or text there it stays
    /// in eraser.
    /// </summary>
    private void changeColorFollowUp() {
        MainColorBarController.Instance.RegisterColorScrollPosition();
        activeDrawer.ChangeColor();
        foreach (Image img in coloredImages) {
            if (img != null) {
                img.color = curColor;
            }
        }
        WindowManager.instance.SetButtonbackgroundsOnWhiteColor(curColor.grayscale > 0.9f);
        if (activeDrawer == drawerEraserLine) {
			// When it is on eraserDrawer and one changes the color then switch back to drawerSolidLine for the drawing
			if (prevDrawer == drawerSolidLine) {
				WindowManager.instance.ActivateDrawingToolButton("Line", false);
			}
			// When it is on eraserDrawer and one changes the color then switch back to FillDrawer for the filling
			else if (prevDrawer == drawerFloodfill) {
				WindowManager.instance.ActivateDrawingToolButton("Fill", false);
			}
        }

        MainColorBarController.Instance.RebuildColorBar();
    }

	/// <summary>
	/// The rainbow tool draws lines, so the eraser is left for the line tool.
	/// </summary>
	public void ActivateRainbow() {
		if (activeDrawer == drawerEraserLine) {
			WindowManager.instance.ActivateDrawingToolButton("Line", false);
		}
	}

	/// <summary>
	/// Edit modes are closed first so no stamp or text is being edited while its entry is reversed.
	/// An empty stack only marks the canvas clear.
	/// </summary>
	public void UndoLastDraw() {
		StampManager.Instance.DeactivateStampEditMode(false);
		TextManager.Instance.DeactivateTextEditMode(false);
		
		if (undoStack.Count == 0) {
			boolCanvasClear = true;
			boolSaveNecessary = false;
			Debug.Log("UndoStack.Count == 0");
			return;
		}
		// Lines, stamps and text are destroyed; fills and removed objects are toggled; colors,
		// moves and stamp or text changes are restored from saved values.
		UndoStackObject undoAction = (UndoStackObject) undoStack.Pop();
		if (undoStack.Count == 0) {
			boolCanvasClear = true;
		}


		// line (also used for eraser)
		if (undoAction.action == UndoAction.CreateLine && undoAction.undoObject != null) {
			Destroy(undoAction.undoObject);
		}
		// stamp
		if (undoAction.action == UndoAction.CreateStamp) {
			StampManager.Instance.DeactivateStampEditMode(false);
			if (undoAction.undoObject != null) {
				// The zoom handler is removed before destroying so ZoomContainer stops calling
				// into the destroyed stamp.
				ZoomContainer.Instance.OnZoomChanged -= undoAction.undoObject.GetComponent<StampObject>().OnZoomContainerChanged;
				Destroy(undoAction.undoObject);
			}
		}
		// text
		if (undoAction.action == UndoAction.CreateText) {
			TextManager.Instance.DeactivateTextEditMode(false);
			if (undoAction.undoObject != null) {
				ZoomContainer.Instance.OnZoomChanged -= undoAction.undoObject.GetComponent<TextObject>().OnZoomContainerChanged;
				Destroy(undoAction.undoObject);
			}
		}

		// floodfill
		if (undoAction.action == UndoAction.CreateFloodfillObject && undoAction.undoObject != null) {
			undoAction.undoObject.SetActive(false);
		}
		// color change of an object
		if (undoAction.action == UndoAction.ChangeColorOfObject && undoAction.undoObject != null) {
			undoAction.undoObject.GetComponent<SpriteRenderer>().color = undoAction.prevColor;
		}

		// Move an object
		if (undoAction.action == UndoAction.MoveObject && undoAction.undoObject != null) {
			
			undoAction.undoObject.transform.localPosition = undoAction.prevPosition;
			// Sorting order comes from the saved z: z = -0.05 gives -0.05 * -100 = 5.
			undoAction.undoObject.GetComponent<SpriteRenderer>().sortingOrder = Mathf.RoundToInt(undoAction.prevPosition.z * -100);
		}

		// Remove a stamp 
		if (undoAction.action == UndoAction.RemoveStamp && undoAction.undoObject != null) {
			undoAction.undoObject.SetActive(true);
		}
		// Remove a text
		if (undoAction.action == UndoAction.RemoveText && undoAction.undoObject != null) {
			undoAction.undoObject.SetActive(true);
		}

		// Changed a stamp 
		if (undoAction.action == UndoAction.ChangeStamp && undoAction.undoObject != null) {
			StampObject stamp = undoAction.undoObject.GetComponent<StampObject>();
			stamp.SetStampContainerLocalPositionOnUndo (undoAction.prevPosition);
			stamp.StampContainerRect.localScale= undoAction.containerScale;
			stamp.StampContainerRect.sizeDelta = undoAction.containerSize;
			stamp.SpriteHolder.transform.localScale= undoAction.flipXY;
			stamp.StampContainerRect.eulerAngles =  new Vector3(0.0f, 0.0f, undoAction.prevRotationZ);
			stamp.SortingOrder = undoAction.sortingOrder;
		}
		
		// Changed a text 
		if (undoAction.action == UndoAction.ChangeText && undoAction.undoObject != null) {
			TextObject text = undoAction.undoObject.GetComponent<TextObject>();
			text.SetTextContainerLocalPositionOnUndo(undoAction.prevPosition);
			text.ToolsetRect.localScale = undoAction.containerScale;
			text.TextContainerRect.sizeDelta = undoAction.containerSize;
			text.TextContainerRect.eulerAngles = new Vector3(0.0f, 0.0f, undoAction.prevRotationZ);

			text.SortingOrder = undoAction.sortingOrder;
			// isNonLatin == 1 marks non-Latin text, and SetFontMode gets the negation. It runs
			// before GetFont, which reads text.IsNonLatin.
			text.SetFontMode(! (undoAction.isNonLatin == 1));
			text.UndoFontMotherBackground(undoAction.chosenFontMotherBackgroundImage);
			text.TextField.color = undoAction.prevColor;
			text.TextField.font = TextManager.Instance.GetFont(undoAction.font, text.IsNonLatin);
			text.UndoFontStyle("Previous", undoAction.fontStyle);
			text.Text = undoAction.text;
			StartCoroutine(text.OnUndoTextAdjustment());
		}
		//Remove MandalaSymmetryLines
		if (undoAction.action == UndoAction.RemoveSymmetryLines)
		{
			// The lines are named firstPartOfLineName plus an index, so numberOffLines 3 hides
			// names ending 0, 1 and 2.
			for (int i = 0; i < undoAction.numberOffLines; i++)
			{	
				GameObject lineToDestroy = GameObject.Find(undoAction.firstPartOfLineName + i);
				if (lineToDestroy != null)
				{
					lineToDestroy.SetActive(false);
				}
				
			}
			if (undoAction.isMirrorPencil)
			{
				// For the mirror pencil the next entry is undone as well through a recursive call.
				UndoLastDraw();
			}
			else
			{
				MandalaCreator.Instance.undoLastLinePoints(undoAction.mandalaPointsUndoCounter);
			}
		}
		// Checked after reversing because popping can empty the stack; the canvas becomes clear
		// and the mandala OK button is disabled.
		if (undoStack.Count == 0) {
			boolCanvasClear = true;
			boolSaveNecessary = false;
            MandalaCreator.Instance.SetOkButtonStatus(false);
            return;
		}
		
	}

	public void addToUndoStack(UndoStackObject action) {
		this.undoStack.Push(action);
	}

	/// <summary>
	/// Stack.Pop throws InvalidOperationException when the stack is empty.
	/// </summary>
	public void removeLastUndoStack() {
		this.undoStack.Pop();
	}

	public void clearUndoStack() {
		this.undoStack.Clear();
	}
}
