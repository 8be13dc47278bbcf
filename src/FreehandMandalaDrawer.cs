/*
 * Turns touch strokes into smoothed freehand lines mirrored around a mandala: each stroke is drawn
 * by one VectorLine per symmetry segment, all built on the same spline point list and each rotated
 * by an equal angle. DrawBegin stores the start touch, the first DrawMove calls DrawStartLine to
 * set up the rotated line objects, and later moves add points and extend the curve. DrawEnd snaps
 * the ends, hands the lines to MandalaCreator and prepares the next stroke through InitObject.
 * Touch positions are kept relative to the ZoomContainer position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Vectrosity;

public class FreehandMandalaDrawer : MasterMandalaDrawer, IDrawer
{
  /// <summary>
  /// Last accepted touch point, relative to the zoom container; a move must be farther than the
  /// minimum length from it to add a point.
  /// </summary>
  private Vector3 prevPoint;
  /// <summary>
  /// Index in the current spline list where the next spline chunk is written; it starts at 1 and
  /// advances by numberOfSegmentsBetweenPoints after each chunk.
  /// </summary>
  private int splineStartIndex = 1;
  private int numberOfSegmentsBetweenPoints = 4;
  private int noOfPointsForSplineCalculation = 4;
  /// <summary>
  /// Index of the last valid entry in the current spline list, which DrawEnd snaps to the nearest
  /// line point.
  /// </summary>
  private int endIndex = 0;
  /// <summary>
  /// Holds spline indices splineStartIndex+1 to +3 across a MakeSpline call; slot 0 is never used.
  /// </summary>
  private Vector3[] tempFirstSegmentPoints;
  private float minLineSegmentLengthAsFactorOfThickness = 1.0f;

  override public void AppStart()
  {
    baseLineName = "FreeHandMandalaLine";
    base.AppStart();
  }

  public void AppStart(string baseName)
  {
    baseLineName = baseName;
    base.AppStart();
  }

  public override void ChangeNumberOfSegments(int number)
  {
    // Returns when the current count already matches the creator's count; only the line being
    // drawn is rebuilt, finished lines keep their own count.
    if(numberOfSymmetrySegments == MandalaCreator.Instance.NumberOfSegments)
    {
      return;
    }
    for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
    {
      VectorLine vLine = vectroLines[lineCounter][vectroLineCounter];
      VectorLine.Destroy(ref vLine);
    }
    numberOfSymmetrySegments = number;
    vectroLines[lineCounter].Clear();
    for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
    {
      vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + vectroLineCounter,splinePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
    }
    SetPropertiesOffCurrentLine();
  }

  override public void InitDrawer() {
    splinePoints.Clear();
    base.InitDrawer();
    tempFirstSegmentPoints = new Vector3[numberOfSegmentsBetweenPoints];
  }

  override public void ClearObjects() {
    base.ClearObjects();
  }

  override public void InitObject() {
    // lineCounter is raised before the three lists grow, so it names the entries just added as
    // long as counter and lists were in step.
    lineCounter++;
    linePoints.Add(new List<Vector3>());
    splinePoints.Add(new List<Vector3>(600));
    vectroLines.Add(new List<VectorLine>());
    for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
    {
      vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + vectroLineCounter,splinePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
    }
    SetPropertiesOffCurrentLine();
  }

  public void DrawBegin(Vector3 touchPosition, int sortingOrder)
  {
    pointStartTouch = touchPosition - ZoomContainer.Instance.transform.position;
  }

  public void DrawMove(Vector3 touchPosition)
  {
    touchPosition -= ZoomContainer.Instance.transform.position;
    // Ends the stroke and starts a new one at prevPoint before the next 12-segment spline chunk
    // could pass the list's end; with 600 entries this happens at pointCounter 149, since 149*4 >
    // 600-8. The zoom position is added back because DrawBegin subtracts it again.
    if(pointCounter*numberOfSegmentsBetweenPoints > splinePoints[lineCounter].Count - 2 * numberOfSegmentsBetweenPoints)
    {
      DrawEnd();
      DrawBegin(prevPoint + ZoomContainer.Instance.transform.position, 1);
    }
    MeshRenderer mr;
    int numberOfSegments = 0;
    if(!startLineDrawn)
    {
      DrawStartLine();
    }
    Vector2 difference = prevPoint - touchPosition;
    // Moves shorter than LineThickness times the factor are ignored, so jitter adds no points.
    if(difference.magnitude > LineThickness * minLineSegmentLengthAsFactorOfThickness)
    {
    linePoints[lineCounter].Add(touchPosition);
    prevPoint = touchPosition;
    pointCounter++;
    // Until five points exist, the raw points are copied straight into the spline list and drawn
    // as a polyline up to index pointCounter-1.
    if(pointCounter < noOfPointsForSplineCalculation + 1)
    {
      for(int linePointCounter = 0; linePointCounter < pointCounter; linePointCounter++)
      {
        splinePoints[lineCounter][linePointCounter] = linePoints[lineCounter][linePointCounter];
      }
      for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
      {
        vectroLines[lineCounter][vectroLineCounter].drawEnd = pointCounter - 1;
        vectroLines[lineCounter][vectroLineCounter].Draw3D();
        setLinesToCorrectPosition();
      }
      endIndex = pointCounter - 1;
    }else if(pointCounter >= noOfPointsForSplineCalculation + 1)
    {
      Vector3[] pointsList = getPointsForSplineCalculation(lineCounter);
      // Four control points give (4-1)*4 = 12 segments.
      numberOfSegments = (pointsList.Length-1)*numberOfSegmentsBetweenPoints;
      // From the sixth point on, the points of the chunk's first segment were already written by
      // the previous chunk; they are saved here and restored after MakeSpline, so that part of the
      // curve does not move under the user's finger.
      if(pointCounter >= noOfPointsForSplineCalculation + 2)
      {
        for(int t = 1; t < numberOfSegmentsBetweenPoints; t++)
        {
          tempFirstSegmentPoints [t] = splinePoints [lineCounter] [splineStartIndex + t];
        }
      }
      // Trace: at point 5 the spline through raw points 1-4 fills indices 1-13 and the start moves
      // to 5; at point 6 it fills 5-17 while 6-8 keep their old values.
      vectroLines[lineCounter][0].MakeSpline(pointsList,numberOfSegments,splineStartIndex);
			if(pointCounter >= noOfPointsForSplineCalculation + 2)
			{
				for(int t = 1; t < numberOfSegmentsBetweenPoints; t++)
				{
					splinePoints [lineCounter] [splineStartIndex + t] = tempFirstSegmentPoints[t];
				}
			}
      endIndex = splineStartIndex + numberOfSegments;
      for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
      {
        vectroLines[lineCounter][vectroLineCounter].drawEnd = splineStartIndex + numberOfSegments;
        vectroLines[lineCounter][vectroLineCounter].Draw3D();
      }
      splineStartIndex += numberOfSegmentsBetweenPoints;
    }
    foreach (GameObject gO in currentLineGameObjects)
    {
      if(gO != null)
      {
        mr = gO.GetComponent<MeshRenderer>();
        if(mr != null)
        {
          // Strokes still being drawn use sorting order 2; DrawEnd drops them to 1.
          mr.sortingLayerName = "ColoringPage";
          mr.sortingOrder = 2;
        }
      }
    }
    // When the first point after the start is added, the start point is moved to the nearest line
    // point in the drawing direction; here splineStartIndex + numberOfSegments is 1 + 0, so
    // drawEnd covers both points.
    if(pointCounter == 2)
    {
      Vector3 snapPoint = MandalaCreator.Instance.NearestLinePointInDirection(splinePoints[lineCounter][0], splinePoints[lineCounter][1] - splinePoints[lineCounter][0]);
            if(snapPoint != splinePoints[lineCounter][0])
            {
                splinePoints[lineCounter][0] = snapPoint;
                linePoints[lineCounter][0] = snapPoint;
                for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
                {
                    vectroLines[lineCounter][vectroLineCounter].drawEnd = splineStartIndex + numberOfSegments;
                    vectroLines[lineCounter][vectroLineCounter].Draw3D();
                }
            }
    }
    }
    
  }

  public void DrawEnd()
  {
    if(!startLineDrawn)
    {
      DrawStartLine();
    }
    MeshRenderer mr;
    // A tap with no accepted move becomes a one-unit segment ending at the start touch, so it
    // shows as a dot.
    if(pointCounter <= 1)
    {
      splinePoints[lineCounter][0] = pointStartTouch + new Vector3(1,0,0);
      splinePoints[lineCounter][1] = pointStartTouch;
      for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
      {
        vectroLines[lineCounter][vectroLineCounter].drawEnd = 1;
        vectroLines[lineCounter][vectroLineCounter].SetColor(Color.black);
        vectroLines[lineCounter][vectroLineCounter].Draw3D();
      }
      foreach (GameObject gO in currentLineGameObjects)
      {
        if(gO != null)
        {
          mr = gO.GetComponent<MeshRenderer>();
          if(mr != null)
          {
            mr.sortingLayerName = "ColoringPage";
            mr.sortingOrder = 1;
            gO.layer = LayerMask.NameToLayer("CreatedColoringPage");
          }
        }
      }
    }else{
			Vector3 snapEndPoint = splinePoints[lineCounter][endIndex];
			int tempIndex;
			// Walks back from the end point to the first point whose distance, scaled by the zoom
			// container's x scale, exceeds twice the creator's snap distance; that index is passed
			// to adLinePoints.
			for(tempIndex = endIndex-1; tempIndex >= 0; tempIndex--)
			{
				if(splinePoints[lineCounter].Count > tempIndex - 1)
				{
					if((snapEndPoint - splinePoints[lineCounter][tempIndex]).magnitude/ZoomContainer.Instance.transform.localScale.x > MandalaCreator.Instance.DistanceForLineSnap * 2)
					{
						break;
					}
				}
			}
			if(tempIndex > 0)
			{
				MandalaCreator.Instance.adLinePoints(splinePoints[lineCounter],0,tempIndex);
			}
			// The end point is snapped in the direction of the last segment, from endIndex-1 to
			// endIndex.
			splinePoints[lineCounter][endIndex] = MandalaCreator.Instance.NearestLinePointInDirection(splinePoints[lineCounter][endIndex], splinePoints[lineCounter][endIndex] - splinePoints[lineCounter][endIndex-1]);
            for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
            {
				vectroLines[lineCounter][vectroLineCounter].SetColor(Color.black);
                vectroLines[lineCounter][vectroLineCounter].Draw3D();
            }
      foreach (GameObject gO in currentLineGameObjects)
      {
        if(gO != null)
        {
          mr = gO.GetComponent<MeshRenderer>();
          if(mr != null)
          {
            mr.sortingOrder = 1;
            gO.layer = LayerMask.NameToLayer("CreatedColoringPage");
          }
        }
      }
    }
    
      setLinesToCorrectPosition();
    // Counters are reset and InitObject appends the next line's lists, so after this lineCounter
    // points at a fresh empty line.
    pointCounter = 0;
    splineStartIndex = 1;
    endIndex = 0;
    MandalaCreator.Instance.registerNewMandalaLines(vectroLines[lineCounter]);
    InitObject();
    startLineDrawn = false;
        MandalaCreator.Instance.SetOkButtonStatus (true);
  }

  /// <summary>
  /// Acts on lineCounter - 1 because DrawEnd has already moved lineCounter to the next, empty line.
  /// </summary>
  public void setSplinePointsDirectAndDrawOnLastLine(List<Vector3> newSplinePoints)
  {
    splinePoints[lineCounter - 1] = newSplinePoints;
    for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
    {
      // Each mirror line is pointed at the new list, since replacing the list entry alone would
      // leave the lines drawing the old points.
      vectroLines[lineCounter - 1][vectroLineCounter].points3 = splinePoints[lineCounter - 1];
      vectroLines[lineCounter - 1][vectroLineCounter].Draw3D();
    }
  }

  public List<Vector3> getSplinePointsOfLastLine()
  {
    return splinePoints[lineCounter - 1];
  }

  /// <summary>
  /// Returns up to the last four raw points in drawing order; with 7 points stored it returns
  /// indices 3 to 6. The parameter hides the field of the same name.
  /// </summary>
  private Vector3[] getPointsForSplineCalculation(int lineCounter)
  {
    int numberOfPoints = Mathf.Min(noOfPointsForSplineCalculation,linePoints[lineCounter].Count);
    Vector3[] points = new Vector3[numberOfPoints];
    for(int pointCounter = 0; pointCounter < numberOfPoints; pointCounter++)
    {
      points[pointCounter] = linePoints[lineCounter][linePoints[lineCounter].Count-numberOfPoints+pointCounter];
    }
    return points;
  }

  public void CancelCurrentDrawingAction()
  {
    for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
    {
      VectorLine vLine = vectroLines[lineCounter][vectroLineCounter];
      VectorLine.Destroy(ref vLine);
    }
    vectroLines[lineCounter].Clear();
    // RemoveAt followed by Add puts the empty list at the end, which is the current line's slot
    // when that line is the last entry.
    splinePoints.RemoveAt(lineCounter);
    splinePoints.Add(new List<Vector3>(600));
    linePoints[lineCounter].Clear();
    startLineDrawn = false;
    pointCounter = 0;
    splineStartIndex = 1;
    endIndex = 0;
    for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
    {
      vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + vectroLineCounter,splinePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
    }
    SetPropertiesOffCurrentLine();
  }

  private void DrawStartLine()
  {
    if(GameObject.Find(baseLineName + "-" + lineCounter + "-" + "0") == null)
    {
      InitObject();
    }
    currentLineGameObjects = new GameObject[numberOfSymmetrySegments];
    for(int vectroLineCounter = 0; vectroLineCounter < numberOfSymmetrySegments; vectroLineCounter++)
    {
      currentLineGameObjects[vectroLineCounter] = GameObject.Find(baseLineName + "-" + lineCounter + "-" + vectroLineCounter);
      currentLineGameObjects[vectroLineCounter].GetComponent<RectTransform>().pivot = new Vector2(0.5f,0.5f);
      // Each copy is rotated about its centre by index*360/n degrees; with 8 segments that gives
      // 0, 45, ... 315.
      currentLineGameObjects[vectroLineCounter].GetComponent<RectTransform>().Rotate(new Vector3(0f,0f,vectroLineCounter*360f/numberOfSymmetrySegments));
    }
    setLinesToCorrectPosition();
    linePoints[lineCounter].Add (pointStartTouch);
    pointCounter++;
    prevPoint = pointStartTouch;
    // The undo entry is recorded with the line name prefix before any move points are added.
    MandalaCreator.Instance.addLineToUndoStackBeforeAddingPoints(baseLineName + "-" + lineCounter + "-",numberOfSymmetrySegments, this);
    startLineDrawn = true;
  }
}
