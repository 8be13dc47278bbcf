using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

/// <summary>
/// Base of the mandala creator's drawing tools. Every stroke is one line index; each line is drawn as
/// numberOfSymmetrySegments VectorLines on one shared points list, copy i rotated by i*360/n degrees about the
/// canvas centre (the zoom container's position).
/// </summary>
public class MasterMandalaDrawer
{
    protected string baseLineName;
    protected int lineCounter = -1;
    protected int pointCounter = 0;
    protected bool startLineDrawn = false;
    protected Vector3 pointStartTouch;
    protected GameObject[] currentLineGameObjects = new GameObject[0];
    protected List<List<Vector3>> linePoints = new List<List<Vector3>>();
    protected List<List<Vector3>> splinePoints = new List<List<Vector3>>();
    protected List<List<VectorLine>> vectroLines = new List<List<VectorLine>>();
    protected int numberOfSymmetrySegments = 1;

    private string sortingLayer = "Background";

    public string SortingLayer
    {
        get { return sortingLayer; }
        set { sortingLayer = value; }
    }

    protected float LineThickness
    {
        get { return MandalaCreator.Instance.LineThickness; }
    }

    public virtual void AppStart()
    {
        numberOfSymmetrySegments = MandalaCreator.Instance.NumberOfSegments;
        InitDrawer();
    }

    /// <summary>
    /// Starts with no lines and a fresh line at index 0.
    /// </summary>
    public virtual void InitDrawer()
    {
        linePoints.Clear();
        vectroLines.Clear();
        lineCounter = -1;
        pointCounter = 0;
        startLineDrawn = false;
        currentLineGameObjects = new GameObject[0];
        InitObject();
    }

    public virtual void InitObject()
    {
    }

    /// <summary>
    /// Removes every line of this tool, those hidden by undo included, and starts afresh.
    /// </summary>
    public virtual void ClearObjects()
    {
        foreach (List<VectorLine> lines in vectroLines)
        {
            VectorLine.Destroy(lines);
        }
        InitDrawer();
    }

    /// <summary>
    /// Rebuilds the current line with the given number of rotated copies.
    /// </summary>
    public virtual void ChangeNumberOfSegments(int number)
    {
        if (number == numberOfSymmetrySegments)
        {
            return;
        }
        VectorLine.Destroy(vectroLines[lineCounter]);
        numberOfSymmetrySegments = number;
        vectroLines[lineCounter].Clear();
        for (int i = 0; i < numberOfSymmetrySegments; i++)
        {
            vectroLines[lineCounter].Add(new VectorLine(baseLineName + "-" + lineCounter + "-" + i, linePoints[lineCounter], LineThickness, LineType.Continuous, Joins.Fill));
        }
        SetPropertiesOffCurrentLine();
    }

    public void ActivateDrawer()
    {
    }

    /// <summary>
    /// Mandala lines are always drawn in black, so a colour change does not reach them.
    /// </summary>
    public void ChangeColor()
    {
    }

    /// <summary>
    /// The line in progress is grey; DrawEnd turns it black.
    /// </summary>
    protected void SetPropertiesOffCurrentLine()
    {
        foreach (VectorLine line in vectroLines[lineCounter])
        {
            line.lineWidth = LineThickness;
            line.SetColor(Color.grey);
        }
    }

    /// <summary>
    /// Puts the origin of each copy of the current line at the canvas centre, under the zoom container.
    /// </summary>
    protected void setLinesToCorrectPosition()
    {
        Transform centre = ZoomContainer.Instance.transform;
        foreach (GameObject lineObject in currentLineGameObjects)
        {
            if (lineObject != null)
            {
                lineObject.transform.SetParent(centre, false);
                lineObject.transform.localPosition = Vector3.zero;
                lineObject.transform.localScale = Vector3.one;
            }
        }
    }
}
