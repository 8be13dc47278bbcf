/*
 * Builds mandala strokes from one touch drag. Each stroke is numberOfSymmetrySegments Vectrosity
 * lines built on the same point list, and each line is rotated by an equal share of a full turn.
 * DrawBegin stores the start point. The first DrawMove or DrawEnd runs DrawStartLine, which finds
 * and rotates the segment objects and records an undo entry. DrawMove then reshapes the stroke as
 * an ellipse around the start and redraws it. DrawEnd settles colour and layer, hands the lines to
 * MandalaCreator and prepares the next stroke, sharing lineCounter, pointCounter and
 * startLineDrawn across these calls.
 */
using UnityEngine;
using Vectrosity;

public class DiamondMandalaDrawer : MasterMandalaDrawer, IDrawer
{
    public override void AppStart()
    {
        baseLineName = "DiamondMandalaLine";
        base.AppStart();
    }

    /// <summary>
    /// lineCounter is advanced before the new lists are appended and is then used to index them, so
    /// it must equal the index of the entry just added. Segments are named
    /// baseLineName-lineCounter-i, the names DrawStartLine later looks up. The 5 is only an initial
    /// list capacity, not a point count.
    /// </summary>
    public override void InitObject()
    {
        lineCounter++;
        linePoints.Add(new System.Collections.Generic.List<Vector3>(5));
        vectroLines.Add(new System.Collections.Generic.List<VectorLine>());
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + i, linePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
        }
        SetPropertiesOffCurrentLine();
    }

    public void DrawBegin(Vector3 touchPosition, int sortingOrder)
    {
        // Touch positions are taken relative to the ZoomContainer's position before they become
        // stroke points.
        touchPosition -= Singleton<ZoomContainer>.Instance.transform.position;
        pointStartTouch = touchPosition;
        // Screen.height / 25 is integer division: on a 1080-pixel-high screen it is 43, so a start
        // closer than 43 units to the container origin snaps to the centre.
        if (pointStartTouch.magnitude < Screen.height / 25)
        {
            Debug.Log("Unitytest: snap to centre");
            pointStartTouch = new Vector3(0, 0, 0);
        }

    }

    public void DrawMove(Vector3 touchPosition)
    {
        touchPosition -= Singleton<ZoomContainer>.Instance.transform.position;

        // Only the first move of a stroke sets up its segment objects and undo entry.
        // DrawStartLine also raises pointCounter, so after one move it is 2.
        if (!startLineDrawn)
        {
            DrawStartLine();
        }

        pointCounter++;
        // Only segment 0 is reshaped, with the start as centre and the offset to the touch as
        // radii. For example, start (0,0) and touch (30,-20) give an x radius of 30 and a y radius
        // of -20. The other segments were built on the same point list and are redrawn below.
        vectroLines[lineCounter][0].MakeEllipse(pointStartTouch, touchPosition.x - pointStartTouch.x, touchPosition.y - pointStartTouch.y);

        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter][i].Draw3D();
        }

        setLinesToCorrectPosition();
        // While dragging, segments use sorting order 2 so the live stroke renders above finished
        // ones, which DrawEnd sets to 1.
        foreach (var currentLineGameObject in currentLineGameObjects)
        {
            if (currentLineGameObject != null)
            {
                var meshRenderer = currentLineGameObject.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    meshRenderer.sortingLayerName = "ColoringPage";
                    meshRenderer.sortingOrder = 2;
                }
            }
        }
    }

    /// <summary>
    /// Called when the touch is released, pass it on to the mandalaCreator object
    /// </summary>
    public void DrawEnd()
    {
        // A tap with no move still needs its segment objects, so DrawStartLine runs here, leaving
        // pointCounter at 1.
        if (!startLineDrawn)
        {
            DrawStartLine();
        }

        // A pointCounter of 1 or less means no DrawMove happened. The stroke is then written as a
        // one-unit segment at the start, and drawEnd = 1 limits rendering to that first segment.
        // This branch never calls adLinePoints.
        if (pointCounter <= 1)
        {
            linePoints[lineCounter][0] = pointStartTouch + new Vector3(0, 0, 0);
            linePoints[lineCounter][1] = pointStartTouch + new Vector3(1, 0, 0);
            //redraw line
            for (int i = 0; i < numberOfSymmetrySegments; i++)
            {
                vectroLines[lineCounter][i].drawEnd = 1;
                vectroLines[lineCounter][i].SetColor(Color.black);
                vectroLines[lineCounter][i].Draw3D();
            }

            foreach (var currentLineGameObject in currentLineGameObjects)
            {
                if (currentLineGameObject != null)
                {
                    var meshRenderer = currentLineGameObject.GetComponent<MeshRenderer>();
                    if (meshRenderer != null)
                    {
                        meshRenderer.sortingLayerName = "ColoringPage";
                        meshRenderer.sortingOrder = 1;
                        currentLineGameObject.layer = LayerMask.NameToLayer("CreatedColoringPage");
                    }
                }
            }
        }
        else
        {
            //redraw line
            for (int i = 0; i < numberOfSymmetrySegments; i++)
            {
                vectroLines[lineCounter][i].SetColor(Color.black);
                vectroLines[lineCounter][i].Draw3D();
            }

            foreach (var currentLineGameObject in currentLineGameObjects)
            {
                if (currentLineGameObject != null)
                {
                    var meshRenderer = currentLineGameObject.GetComponent<MeshRenderer>();
                    if (meshRenderer != null)
                    {
                        meshRenderer.sortingOrder = 1;
                        currentLineGameObject.layer = LayerMask.NameToLayer("CreatedColoringPage");
                    }
                }
            }
            // Only a dragged stroke sends its point list to MandalaCreator.
            Singleton<MandalaCreator>.Instance.adLinePoints(linePoints[lineCounter]);
        }
        setLinesToCorrectPosition();
        pointCounter = 0;
        startLineDrawn = false;

        // This must come before InitObject, which moves lineCounter on to the next stroke.
        Singleton<MandalaCreator>.Instance.registerNewMandalaLines(vectroLines[lineCounter]);
        InitObject();
		Singleton<MandalaCreator>.Instance.SetOkButtonStatus(true);
    }

    /// <summary>
    /// Draw the point that symbolizes the screen-touch start
    /// </summary>
    private void DrawStartLine()
    {
        // If no object exists for segment 0 of this lineCounter, InitObject creates a stroke and
        // advances lineCounter, and the lookups below use the new value.
        if (GameObject.Find(baseLineName + "-" + lineCounter + "-0") == null)
        {
            InitObject();
        }
        currentLineGameObjects = new GameObject[numberOfSymmetrySegments];
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            currentLineGameObjects[i] = GameObject.Find(baseLineName + "-" + lineCounter + "-" + i);
            currentLineGameObjects[i].GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            // Segment i turns i * 360 / n degrees about its centre. For example, with 6 segments,
            // segment 4 turns 240 degrees.
            currentLineGameObjects[i].GetComponent<RectTransform>().Rotate(new Vector3(0, 0, i * 360f / numberOfSymmetrySegments));
        }
        setLinesToCorrectPosition();
        pointCounter++;
        // The undo entry is recorded by name prefix and segment count before any points exist.
        Singleton<MandalaCreator>.Instance.addLineToUndoStackBeforeAddingPoints(baseLineName + "-" + lineCounter + "-", numberOfSymmetrySegments);
        startLineDrawn = true;

    }

    /// <summary>
    /// Discards the stroke in progress by destroying each segment line, swapping in an empty point
    /// list and rebuilding the segments under the same index and names. lineCounter is unchanged,
    /// so the next stroke reuses this slot.
    /// </summary>
    public void CancelCurrentDrawingAction()
    {
        //destroy the line
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            var currentLine = vectroLines[lineCounter][i];
            VectorLine.Destroy(ref currentLine);
        }

        linePoints[lineCounter] = new System.Collections.Generic.List<Vector3>(5);
        startLineDrawn = false;
        pointCounter = 0;
        //reinitialize
        vectroLines[lineCounter].Clear();
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + i, linePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
        }
        SetPropertiesOffCurrentLine();
    }
}
