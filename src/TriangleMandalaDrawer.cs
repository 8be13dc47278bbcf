/*
 * Draws an ellipse centred on the first touch, sized by the drag, and repeats it as rotated
 * copies, one per symmetry segment. DrawBegin stores the start relative to the zoom container and
 * snaps it onto the centre when it is close enough. The first DrawMove, or DrawEnd for a tap, runs
 * DrawStartLine, and each move rebuilds the ellipse from the start and the current touch. DrawEnd
 * recolours the lines, registers them with MandalaCreator and calls InitObject, so the next stroke
 * uses a new lineCounter index.
 */
using UnityEngine;
using Vectrosity;

public class TriangleMandalaDrawer : MasterMandalaDrawer, IDrawer
{

    public override void AppStart()
    {
        baseLineName = "TriangleMandalaLine";
        base.AppStart();
    }

    public override void InitObject()
    {
        lineCounter++;
        // Each copy's VectorLine is built over this list; MakeEllipse in DrawMove fills in the
        // outline.
        linePoints.Add(new System.Collections.Generic.List<Vector3>(4));
        vectroLines.Add(new System.Collections.Generic.List<VectorLine>());

        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + i, linePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
        }
        SetPropertiesOffCurrentLine();
    }

    public void DrawBegin(Vector3 touchPosition, int sortingOrder)
    {
        // move in terms of origin for motion graph check later
        touchPosition -= ZoomContainer.Instance.transform.position;

        pointStartTouch = touchPosition;

        // snap to centre
        if (pointStartTouch.magnitude < Screen.height / 25)
        {
            Debug.Log("Unitytest: snap to centre");
            pointStartTouch = new Vector3(0.0f, 0.0f, 0.0f);
        }
    }

    public void DrawMove(Vector3 touchPosition)
    {
        // move in terms of origin for motion graph check later
        touchPosition -= ZoomContainer.Instance.transform.position;

        if (!startLineDrawn)
        {
            DrawStartLine();
        }

        pointCounter++;
        // The radii are the drag offsets scaled by 1.2 horizontally and 2 vertically, so start
        // (0,0) and touch (10,5) give radii 12 and 10. Only the first copy's line is rebuilt here;
        // every copy is redrawn below.
        vectroLines[lineCounter][0].MakeEllipse(pointStartTouch, (touchPosition.x - pointStartTouch.x) * 1.2f, (touchPosition.y - pointStartTouch.y) * 2.0f);

        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter][i].Draw3D();
        }

        setLinesToCorrectPosition();

        foreach (GameObject curGameObject in currentLineGameObjects)
        {
            if (curGameObject != null)
            {
                MeshRenderer curMeshRenderer = curGameObject.GetComponent<MeshRenderer>();
                if (curMeshRenderer != null)
                {
                    curMeshRenderer.sortingLayerName = "ColoringPage";
                    // While dragging, the lines sort at order 2; DrawEnd drops them to 1.
                    curMeshRenderer.sortingOrder = 2;
                }
            }
        }
    }

    public void DrawEnd()
    {
        if (!startLineDrawn)
        {
            DrawStartLine();
        }
        // handle special case - just one tap => draw as point instead of line - prevent overlying lines build up to a huge thickness
        if (pointCounter <= 1)
        {
            // pointCounter stays at 1 when no move arrived, so a tap becomes a one-unit segment at
            // the start instead of an ellipse.
            linePoints[lineCounter][0] = pointStartTouch + new Vector3(0.0f, 0.0f, 0.0f);
            linePoints[lineCounter][1] = pointStartTouch + new Vector3(1.0f, 0.0f, 0.0f);
            for (int i = 0; i < numberOfSymmetrySegments; i++)
            {
                vectroLines[lineCounter][i].drawEnd = 1;
                vectroLines[lineCounter][i].SetColor(Color.black);
                vectroLines[lineCounter][i].Draw3D();
            }

            foreach (GameObject curGameObject in currentLineGameObjects)
            {
                if (curGameObject != null)
                {
                    MeshRenderer curMeshRenderer = curGameObject.GetComponent<MeshRenderer>();
                    if (curMeshRenderer != null)
                    {
                        curMeshRenderer.sortingLayerName = "ColoringPage";
                        curMeshRenderer.sortingOrder = 1;
                        curGameObject.layer = LayerMask.NameToLayer("CreatedColoringPage");
                    }
                }
            }
        }
        else
        {
            // Unlike the straight-line tool, the finished ellipse is not snapped. It is recoloured
            // black, set to sort order 1 and moved to the CreatedColoringPage layer.
            for (int i = 0; i < numberOfSymmetrySegments; i++)
            {
                vectroLines[lineCounter][i].SetColor(Color.black);
                vectroLines[lineCounter][i].Draw3D();
            }

            foreach (GameObject curGameObject in currentLineGameObjects)
            {
                if (curGameObject != null)
                {
                    MeshRenderer curMeshRenderer = curGameObject.GetComponent<MeshRenderer>();
                    if (curMeshRenderer != null)
                    {
                        curMeshRenderer.sortingOrder = 1;
                        curGameObject.layer = LayerMask.NameToLayer("CreatedColoringPage");
                    }
                }
            }

            // Only strokes that had at least one move event pass their points to adLinePoints.
            MandalaCreator.Instance.adLinePoints(linePoints[lineCounter]);
        }
        setLinesToCorrectPosition();
        pointCounter = 0;
        startLineDrawn = false;

        // The lines are registered before InitObject advances lineCounter, so the next stroke gets
        // new lists.
        MandalaCreator.Instance.registerNewMandalaLines(vectroLines[lineCounter]);
        InitObject();
        MandalaCreator.Instance.SetOkButtonStatus(true);
    }

    private void DrawStartLine()
    {
        // If the current index has no line GameObject yet, InitObject creates one first, which
        // also advances lineCounter.
        if (GameObject.Find(baseLineName + "-" + lineCounter + "-0") == null)
        {
            InitObject();
        }

        currentLineGameObjects = new GameObject[numberOfSymmetrySegments];
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            currentLineGameObjects[i] = GameObject.Find(baseLineName + "-" + lineCounter + "-" + i);
            currentLineGameObjects[i].GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f); // turn around point
            currentLineGameObjects[i].GetComponent<RectTransform>().Rotate(new Vector3(0, 0, i * 360.0f / numberOfSymmetrySegments));
        }
        setLinesToCorrectPosition();
        // No point is written here; the ellipse centre comes from pointStartTouch in DrawMove.
        pointCounter++;
        MandalaCreator.Instance.addLineToUndoStackBeforeAddingPoints(baseLineName + "-" + lineCounter + "-", numberOfSymmetrySegments);
        startLineDrawn = true;
    }

    public void CancelCurrentDrawingAction()
    {
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            VectorLine vectroLine = vectroLines[lineCounter][i];
            VectorLine.Destroy(ref vectroLine);
        }
        // A new list of the same capacity replaces the old one, and the VectorLines are rebuilt
        // over it under the same names, so name lookups by lineCounter keep working.
        linePoints[lineCounter] = new System.Collections.Generic.List<Vector3>(4);
        startLineDrawn = false;
        pointCounter = 0;
        vectroLines[lineCounter].Clear();
        // create new vector line, but don't increase lineCounter
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + i, linePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
        }
        SetPropertiesOffCurrentLine();
    }
}
