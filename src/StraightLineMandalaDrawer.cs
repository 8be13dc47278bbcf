/*
 * Straight-line tool that draws each stroke as a two-point segment and repeats it as rotated
 * copies, one per symmetry segment. DrawBegin stores the start relative to the zoom container. The
 * first DrawMove, or DrawEnd for a tap, creates and registers the line through DrawStartLine, and
 * later moves only update the end point. DrawEnd snaps the end, sets the final colour and layer,
 * hands the line to MandalaCreator and calls InitObject for the next stroke. startLineDrawn and
 * pointCounter carry the stroke's progress between these calls.
 */
using UnityEngine;
using Vectrosity;

public class StraightLineMandalaDrawer : MasterMandalaDrawer, IDrawer
{

    public override void AppStart()
    {
        baseLineName = "StraightLineMandalaLine";
        base.AppStart();
    }

    public override void InitObject()
    {
        lineCounter++;
        // Each copy's VectorLine is built over this list: index 0 is the start and index 1 is the
        // end.
        linePoints.Add(new System.Collections.Generic.List<Vector3>(2));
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
    }

    public void DrawMove(Vector3 touchPosition)
    {
        // move in terms of origin for motion graph check later
        touchPosition -= ZoomContainer.Instance.transform.position;
        
        // This check makes setup run once per stroke, because DrawBegin does not create the line.
        if (!startLineDrawn)
        {
            DrawStartLine();
        }

        // DrawStartLine leaves pointCounter at 1, so it is 2 on the first move event and higher on
        // later ones.
        pointCounter++;
        linePoints[lineCounter][1] = touchPosition;

        // The start point is snapped only on the first move, along the initial drag direction;
        // later moves leave it fixed.
        if (pointCounter == 2)
        {
            linePoints[lineCounter][0] = MandalaCreator.Instance.NearestLinePointInDirection(linePoints[lineCounter][0], linePoints[lineCounter][1] - linePoints[lineCounter][0]);
        }

        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter][i].Draw3D();
        }

        // While dragging, the lines sort at order 2; DrawEnd drops them to 1.
        setLinesToCorrectPosition();

        foreach (GameObject curGameObject in currentLineGameObjects)
        {
            if (curGameObject != null)
            {
                MeshRenderer curMeshRenderer = curGameObject.GetComponent<MeshRenderer>();
                if (curMeshRenderer != null)
                {
                    curMeshRenderer.sortingLayerName = "ColoringPage";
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
            // pointCounter stays at 1 when no move arrived, because the DrawStartLine call just
            // above was its only increment.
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
            // The end point is snapped along the start-to-end direction, and only these non-tap
            // strokes are passed to adLinePoints.
            linePoints[lineCounter][1] = MandalaCreator.Instance.NearestLinePointInDirection(linePoints[lineCounter][1], linePoints[lineCounter][1] - linePoints[lineCounter][0]);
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

            MandalaCreator.Instance.adLinePoints(linePoints[lineCounter]);
        }
        setLinesToCorrectPosition();
        pointCounter = 0;
        startLineDrawn = false;

        // The line is registered and InitObject advances lineCounter before the OK button is
        // enabled, so the next stroke writes into new lists.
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
            // Copy i turns by i * 360 / numberOfSymmetrySegments degrees around its centre pivot.
            // With 6 segments that is 0, 60, 120, 180, 240 and 300 degrees.
            currentLineGameObjects[i].GetComponent<RectTransform>().Rotate(new Vector3(0, 0, i * 360.0f / numberOfSymmetrySegments));
        }
        setLinesToCorrectPosition();
        pointCounter++;
        linePoints[lineCounter][0] = pointStartTouch;
        // The undo entry is recorded with the name prefix and the copy count before any points
        // change.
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
        // A new list replaces the old one, and the VectorLines are rebuilt over it under the same
        // names, so lineCounter and later name lookups stay valid.
        linePoints[lineCounter] = new System.Collections.Generic.List<Vector3>(2);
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
