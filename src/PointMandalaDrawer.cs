/*
 * Dot tool with a single symmetry segment. Each DrawMove event stamps a complete dot at the touch
 * and then prepares the next line, so DrawBegin and DrawEnd do nothing. The per-line lists and
 * VectorLines inherited from MasterMandalaDrawer are indexed by lineCounter, which InitObject
 * advances. DrawStartLine finds the current line's GameObjects by the name built from
 * baseLineName, lineCounter and the segment index.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class PointMandalaDrawer : MasterMandalaDrawer, IDrawer
{
    public Color curColor;
    public string baseName;
    public int sortingID;
    private Vector3 prevPoint;
    [SerializeField]  private int noOfPointsForSplineCalculation=3;
    [SerializeField]  private int numberOfSegmentsBetweenPoints;
    [SerializeField]  private float minLineSegmentLengthAsFactorOfThickness;
    private int splineStartIndex = 1;
    private int endIndex;


    public override void AppStart()
    {
        // baseLineName has to be set before base.AppStart runs, and the segment count is forced
        // back to 1 afterwards.
        baseLineName = baseName;
		base.AppStart();
        numberOfSymmetrySegments = 1;
    }

    public override void ChangeNumberOfSegments(int number)
    {
        // will never change number of segments, because prade mode will just start one stroke
        numberOfSymmetrySegments = 1;
    }

    public override void InitDrawer()
    {
        splinePoints.Clear();
        base.InitDrawer();
    }

    public override void InitObject()
    {
        lineCounter++;
        linePoints.Add(new List<Vector3>());
        // The VectorLine below is built over this spline list rather than over linePoints, so
        // writes to splinePoints[lineCounter] are what the dot shows.
        splinePoints.Add(new List<Vector3>(2));
        vectroLines.Add(new List<VectorLine>());

        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + i, splinePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
        }
        SetPropertiesOffCurrentLine();
    }

	public void DrawBegin(Vector3 touchPosition, int sortingOrder){
    }

	public void DrawMove(Vector3 touchPosition)
    {
        // move in terms of origin for motion graph check later
        touchPosition -= ZoomContainer.Instance.transform.position;

        // DrawStartLine appends this stored start as the line's first spline point and records the
        // line on the undo stack.
        pointStartTouch = touchPosition;

        DrawStartLine();
        splinePoints[lineCounter][0] = touchPosition;
        // The dot is a one-unit segment from the touch to a point one unit to its right, drawn in
        // curColor.
        splinePoints[lineCounter][1] = touchPosition+new Vector3(1.0f, 0.0f, 0.0f);

        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter][i].drawEnd = 1;
            vectroLines[lineCounter][i].SetColor(curColor);
            vectroLines[lineCounter][i].Draw3D();
        }

        foreach (GameObject curGameObject in currentLineGameObjects)
        {
            curGameObject.GetComponent<MeshRenderer>().sortingLayerName = "ColoringPage";
            // Finished dots sort at order 5 on the ColoringPage layer.
            curGameObject.GetComponent<MeshRenderer>().sortingOrder = 5;
            curGameObject.layer = LayerMask.NameToLayer("CreatedColoringPage");
        }

        setLinesToCorrectPosition();

        // The counters are reset and InitObject advances lineCounter, so the next move event draws
        // a new dot on a new line instead of moving this one.
        pointCounter = 0;
        splineStartIndex = 1;
        endIndex = 0;

        InitObject();
    }

	public void DrawEnd(){
    }

    public void CancelCurrentDrawingAction()
    { 
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            VectorLine vectroLine = vectroLines[lineCounter][i];
            VectorLine.Destroy(ref vectroLine);
        }

        vectroLines[lineCounter].Clear();
        // RemoveAt followed by Add puts the fresh list back at index lineCounter only while
        // lineCounter is the last index, which InitObject's increment-then-append leaves it as.
        splinePoints.RemoveAt(lineCounter);
        splinePoints.Add(new List<Vector3>(600));
        linePoints[lineCounter].Clear();
        startLineDrawn = false;
        pointCounter = 0;
        splineStartIndex = 1;
        endIndex = 0;
        // create new vector line, but don't increase lineCounter
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            // The line is recreated under the same name so that DrawStartLine's GameObject.Find
            // can locate it.
            vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + i, splinePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
        }
        SetPropertiesOffCurrentLine();
    }
    

    private void DrawStartLine()
    {
        currentLineGameObjects = new GameObject[numberOfSymmetrySegments];
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            currentLineGameObjects[i] = GameObject.Find(baseLineName + "-" + lineCounter + "-" + i);
            currentLineGameObjects[i].GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f); // turn around point
            // With one segment this loop runs once and rotates by 0 degrees.
            currentLineGameObjects[i].GetComponent<RectTransform>().Rotate(new Vector3(0, 0, i * 360.0f / numberOfSymmetrySegments));
        }
        setLinesToCorrectPosition();
        splinePoints[lineCounter].Add(pointStartTouch);
        pointCounter++;
        prevPoint = pointStartTouch;
        MandalaCreator.Instance.addLineToUndoStackBeforeAddingPoints(baseLineName + "-" + lineCounter + "-", numberOfSymmetrySegments);
        startLineDrawn = true;
    }
}
