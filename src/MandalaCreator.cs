using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// The mandala creator: owns the seven drawing tools and the active one, the number of symmetry segments, the
/// points of every line drawn (for snapping the ends of new lines to them), the finished lines, the OK button,
/// and the ways out: making a colouring page of the design, saving it, or going home.
/// </summary>
public class MandalaCreator : Singleton<MandalaCreator>
{
    [SerializeField] private GameObject okButton;
    [SerializeField] private GameObject helperLines;
    [SerializeField] private int numberOfSegments = 8;
    [SerializeField] private float lineThicknessPromilOfCanvasHeight = 5f;
    [SerializeField] private float lineSnapPromilOfCanvasHeight = 20f;

    public event Action<int> OnChangeNumberOfSegements;

    private Dictionary<string, MasterMandalaDrawer> drawingTools;
    private MasterMandalaDrawer activeCreatorDrawingTool;
    private List<Vector3> mandalaLinePoints = new List<Vector3>();
    private List<VectorLine> mandalaLines = new List<VectorLine>();
    private bool isMandalaAvailableForColoring = false;
    private float lineThickness = 5f;
    private float distanceForLineSnap = 20f;

    public IDrawer ActiveCreatorDrawingTool { get { return (IDrawer)activeCreatorDrawingTool; } }
    public FreehandMandalaDrawer MirrorPencil { get; set; }
    public int NumberOfSegments { get { return numberOfSegments; } }
    public float DistanceForLineSnap { get { return distanceForLineSnap; } }
    public float LineThickness { get { return lineThickness; } }
    public bool IsMandalaAvailableForColoring { get { return isMandalaAvailableForColoring; } }

    private void Start()
    {
        changeCanvasSize();
        drawingTools = new Dictionary<string, MasterMandalaDrawer>
        {
            { "Freehand", new FreehandMandalaDrawer() },
            { "Mirrored", new MirroredMandalaDrawer() },
            { "StraightLine", new StraightLineMandalaDrawer() },
            { "Point", new PointMandalaDrawer { baseName = "PointMandalaLine", curColor = Color.black } },
            { "Ellipse", new EllipseMandalaDrawer() },
            { "Diamond", new DiamondMandalaDrawer() },
            { "Triangle", new TriangleMandalaDrawer() }
        };
        foreach (MasterMandalaDrawer tool in drawingTools.Values)
        {
            tool.AppStart();
        }
        activeCreatorDrawingTool = drawingTools["Freehand"];
        SetOkButtonStatus(false);
    }

    /// <summary>
    /// Tool button of the creator screen: Freehand, Mirrored, StraightLine, Point, Ellipse, Diamond or Triangle.
    /// </summary>
    public void SelectDrawingTool(string toolName)
    {
        activeCreatorDrawingTool = drawingTools[toolName];
        activeCreatorDrawingTool.ChangeNumberOfSegments(numberOfSegments);
        DrawerMain.Instance.ChangeDrawingModeToMandalaCreator(true);
    }

    /// <summary>
    /// Segment button of the creator screen.
    /// </summary>
    public void SetNumberOfSegments(int number)
    {
        numberOfSegments = number;
        if (OnChangeNumberOfSegements != null)
        {
            OnChangeNumberOfSegements(number);
        }
        if (!(activeCreatorDrawingTool is MirroredMandalaDrawer))
        {
            activeCreatorDrawingTool.ChangeNumberOfSegments(number);
        }
    }

    public void adLinePoints(List<Vector3> points)
    {
        mandalaLinePoints.AddRange(points);
    }

    /// <summary>
    /// Adds the points from index from up to, not including, index to.
    /// </summary>
    public void adLinePoints(List<Vector3> points, int from, int to)
    {
        mandalaLinePoints.AddRange(points.GetRange(from, Mathf.Min(to, points.Count) - from));
    }

    public void registerNewMandalaLines(List<VectorLine> lines)
    {
        mandalaLines.AddRange(lines);
    }

    /// <summary>
    /// The nearest point of an earlier line (any of its rotated copies) within the snap distance, ahead of or
    /// behind point along direction (within 45 degrees); point itself when there is none.
    /// </summary>
    public Vector3 NearestLinePointInDirection(Vector3 point, Vector3 direction)
    {
        Vector3 nearest = point;
        float nearestDistance = distanceForLineSnap / ZoomContainer.Instance.transform.localScale.x;
        foreach (Vector3 linePoint in mandalaLinePoints)
        {
            for (int i = 0; i < numberOfSegments; i++)
            {
                Vector3 candidate = Quaternion.Euler(0f, 0f, i * 360f / numberOfSegments) * linePoint;
                Vector3 offset = candidate - point;
                float distance = offset.magnitude;
                bool alongLine = direction.magnitude == 0f || distance == 0f || Mathf.Abs(Vector3.Dot(offset / distance, direction.normalized)) >= 0.7071f;
                if (distance <= nearestDistance && alongLine)
                {
                    nearest = candidate;
                    nearestDistance = distance;
                }
            }
        }
        return nearest;
    }

    public void addLineToUndoStackBeforeAddingPoints(string firstPartOfLineName, int numberOfLines)
    {
        addLineToUndoStackBeforeAddingPoints(firstPartOfLineName, numberOfLines, null);
    }

    public void addLineToUndoStackBeforeAddingPoints(string firstPartOfLineName, int numberOfLines, FreehandMandalaDrawer drawer)
    {
        bool isMirrored = drawer != null && ReferenceEquals(drawer, MirrorPencil);
        DrawerMain.Instance.addToUndoStack(new UndoStackObject(UndoAction.RemoveSymmetryLines, firstPartOfLineName, numberOfLines, mandalaLinePoints.Count, isMirrored));
    }

    public void undoLastLinePoints(int counter)
    {
        if (counter < mandalaLinePoints.Count)
        {
            mandalaLinePoints.RemoveRange(counter, mandalaLinePoints.Count - counter);
        }
    }

    public void SetOkButtonStatus(bool status)
    {
        isMandalaAvailableForColoring = status;
        if (okButton != null)
        {
            okButton.SetActive(status);
        }
    }

    public void ShowHelperLines(bool show)
    {
        if (helperLines != null)
        {
            helperLines.SetActive(show);
        }
    }

    /// <summary>
    /// Line thickness and snap distance follow the canvas height. Called from CanvasBackground, possibly before
    /// this object has started.
    /// </summary>
    public void changeCanvasSize()
    {
        int canvasHeight = Singleton<CanvasBackground>.Instance.CanvasHeight;
        lineThickness = Mathf.Max(2f, Mathf.Round(canvasHeight * lineThicknessPromilOfCanvasHeight / 1000f));
        distanceForLineSnap = canvasHeight * lineSnapPromilOfCanvasHeight / 1000f;
    }

    /// <summary>
    /// Thinner lines while the design is captured as the fill mask, so that fills reach under the drawn lines.
    /// </summary>
    public void setAllLinesToSmallerWidth()
    {
        SetWidthOfAllLines(Mathf.Max(1f, Mathf.Round(lineThickness / 2f)));
    }

    public void setAllLinesToDefaultWidth()
    {
        SetWidthOfAllLines(lineThickness);
    }

    private void SetWidthOfAllLines(float width)
    {
        foreach (VectorLine line in mandalaLines)
        {
            if (line.rectTransformObject != null)
            {
                line.lineWidth = width;
                line.Draw3D();
            }
        }
    }

    public void ClearObjects()
    {
        if (drawingTools != null)
        {
            foreach (MasterMandalaDrawer tool in drawingTools.Values)
            {
                tool.ClearObjects();
            }
        }
        mandalaLinePoints.Clear();
        mandalaLines.Clear();
        SetOkButtonStatus(false);
    }

    /// <summary>
    /// The design becomes a colouring page: its lines stay as the page's outline and bound the fills.
    /// </summary>
    public void CreateColoringPage()
    {
        PopupManager.instance.CloseAllPopups();
        ShowHelperLines(false);
        Singleton<Coloring>.Instance.ShowColoringPageFromCreator();
    }

    public void handleYesButtonOnSavePopup()
    {
        PopupManager.instance.ClosePopup(PopupType.SaveMandalaGoingHome);
        Singleton<SaveLoad>.Instance.SaveCreatedMandala();
        GoHome();
    }

    public void handleNoButtonOnSavePopup()
    {
        PopupManager.instance.ClosePopup(PopupType.SaveMandalaGoingHome);
        GoHome();
    }

    /// <summary>
    /// The back key in the creator: a design is offered for saving first.
    /// </summary>
    public void handleHomeButtonWhenCreating()
    {
        if (isMandalaAvailableForColoring)
        {
            Singleton<ColoringPageStore>.Instance.TrySaveCreatedMandala();
        }
        else
        {
            GoHome();
        }
    }

    private void GoHome()
    {
        DrawerMain.Instance.ClearCanvas();
        WindowManager.instance.SwitchToPage("index");
    }
}
