/*
 * Turns one touch drag into a ring of identical ellipse strokes. Each stroke holds
 * numberOfSymmetrySegments Vectrosity lines sharing one point list, with each line rotated evenly
 * around the centre. DrawBegin records the start. The first DrawMove or DrawEnd calls
 * DrawStartLine to fetch and rotate the segment objects and push an undo entry. DrawMove rebuilds
 * the ellipse from the start to the current touch, and DrawEnd fixes colour, sorting and layer,
 * registers the lines with MandalaCreator and opens the next stroke through InitObject.
 */
using UnityEngine;
using Vectrosity;

public class EllipseMandalaDrawer : MasterMandalaDrawer, IDrawer
{
    public override void AppStart()
    {
        baseLineName = "EllipseMandalaLine";
        base.AppStart();
    }

    /// <summary>
    /// The counter rises before the two lists grow, so vectroLines[lineCounter] addresses the entry
    /// just appended. Capacity 80 only presizes the list. Each segment gets the name
    /// baseLineName-lineCounter-i, which DrawStartLine searches for.
    /// </summary>
    public override void InitObject()
    {
        lineCounter++;
        linePoints.Add(new System.Collections.Generic.List<Vector3>(80));
        vectroLines.Add(new System.Collections.Generic.List<VectorLine>());
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + i, linePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
        }
        SetPropertiesOffCurrentLine();
    }

    public void DrawBegin(Vector3 touchPosition, int sortingOrder)
    {
        // Positions are shifted into the ZoomContainer's frame by subtracting its position.
        touchPosition -= Singleton<ZoomContainer>.Instance.transform.position;
        pointStartTouch = touchPosition;
        // Integer division: a 1920-pixel-high screen gives 76, so starts within 76 units of the
        // container origin are moved to (0,0).
        if (pointStartTouch.magnitude < Screen.height / 25)
        {
            Debug.Log("Unitytest: snap to centre");
            pointStartTouch = new Vector3(0, 0, 0);
        }

    }

    public void DrawMove(Vector3 touchPosition)
    {
        touchPosition -= Singleton<ZoomContainer>.Instance.transform.position;
        // The setup in DrawStartLine runs only once per stroke and bumps pointCounter, so the
        // first move leaves it at 2.
        if (!startLineDrawn)
        {
            DrawStartLine();
        }

        pointCounter++;
        // The ellipse is written through segment 0 alone, centred on the start with radii equal to
        // the touch offset. For example, start (10,10) and touch (50,40) give radii 40 and 30.
        // Each segment is then redrawn from the same point list.
        vectroLines[lineCounter][0].MakeEllipse(pointStartTouch, touchPosition.x - pointStartTouch.x, touchPosition.y - pointStartTouch.y);

        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter][i].Draw3D();
        }
        setLinesToCorrectPosition();
        // Order 2 keeps the stroke being dragged above completed strokes, which DrawEnd lowers to
        // 1.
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
        // If the touch ends without moving, setup happens now and pointCounter ends at 1.
        if (!startLineDrawn)
        {
            DrawStartLine();
        }

        // With no move, the stroke becomes a one-unit line at the start point, and drawEnd = 1
        // renders just that segment. This tap branch skips adLinePoints.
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
            // Dragged strokes alone hand their points to MandalaCreator.
            Singleton<MandalaCreator>.Instance.adLinePoints(linePoints[lineCounter]);
        }
        setLinesToCorrectPosition();
        // Clearing these makes the next DrawMove or DrawEnd run DrawStartLine again for the new
        // stroke.
        pointCounter = 0;
        startLineDrawn = false;

        // Must run before InitObject, which advances lineCounter past this stroke.
        Singleton<MandalaCreator>.Instance.registerNewMandalaLines(vectroLines[lineCounter]);
        InitObject();
		Singleton<MandalaCreator>.Instance.SetOkButtonStatus(true);
    }

    /// <summary>
    /// Draw the point that symbolizes the screen-touch start
    /// </summary>
    private void DrawStartLine()
    {
        // A missing segment 0 object means this index has no lines yet, so InitObject builds them
        // under the next lineCounter.
        if (GameObject.Find(baseLineName + "-" + lineCounter + "-0") == null)
        {
            InitObject();
        }
        currentLineGameObjects = new GameObject[numberOfSymmetrySegments];
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            currentLineGameObjects[i] = GameObject.Find(baseLineName + "-" + lineCounter + "-" + i);
            currentLineGameObjects[i].GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            // Each segment turns by i times an equal share. For example, with 8 segments, segment
            // 3 turns 135 degrees about its centre.
            currentLineGameObjects[i].GetComponent<RectTransform>().Rotate(new Vector3(0, 0, i * 360f / numberOfSymmetrySegments));
        }
        setLinesToCorrectPosition();
        pointCounter++;
        // The undo stack gets the name prefix and count before points are added.
        Singleton<MandalaCreator>.Instance.addLineToUndoStackBeforeAddingPoints(baseLineName + "-" + lineCounter + "-", numberOfSymmetrySegments);
        startLineDrawn = true;
    }

    /// <summary>
    /// Drops the current stroke by destroying every segment line, resetting the point list and
    /// counters and recreating the segments at the same index with the same names. lineCounter is
    /// not advanced.
    /// </summary>
    public void CancelCurrentDrawingAction()
    {
        //destroy the line
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            var currentLine = vectroLines[lineCounter][i];
            VectorLine.Destroy(ref currentLine);
        }

        linePoints[lineCounter] = new System.Collections.Generic.List<Vector3>(80);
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
