/*
 * Mirror-drawing tool that runs two freehand drawers side by side. One drawer gets the raw touch.
 * The other gets that touch reflected across the line through the zoom container's centre and the
 * stroke's first touch. Each lifecycle call is passed to both drawers in the same order, and the
 * unit direction stored by DrawBegin is the shared state that DrawMove and DrawEnd mirror against.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class MirroredMandalaDrawer : MasterMandalaDrawer, IDrawer
{
    private FreehandMandalaDrawer normalDrawer;
    private FreehandMandalaDrawer mirroredDrawer;

    /// <summary>
    /// Unit direction from the container centre to the stroke's first touch, or zero when that
    /// touch is on the centre. DrawBegin sets it once per stroke.
    /// </summary>
    private Vector2 reflectionLine;

    public FreehandMandalaDrawer MirroredDrawer => mirroredDrawer;

    public override void AppStart()
    {
        normalDrawer = new FreehandMandalaDrawer();
        mirroredDrawer = new FreehandMandalaDrawer();
        MandalaCreator.Instance.MirrorPencil = mirroredDrawer;

        normalDrawer.AppStart("normalSymmetryLine");
        mirroredDrawer.AppStart("mirroredSymmetryLine");
        MandalaCreator.Instance.OnChangeNumberOfSegements += HandleChangeInNumberOfSegments;
    }

    public void HandleChangeInNumberOfSegments(int number)
    {
        // Segment changes announced by MandalaCreator reach this drawer only while it is the
        // active tool.
        if (MandalaCreator.Instance.ActiveCreatorDrawingTool == this)
            ChangeNumberOfSegments(number);
    }

    public override void ChangeNumberOfSegments(int number)
    {
        normalDrawer.ChangeNumberOfSegments(number);
        mirroredDrawer.ChangeNumberOfSegments(number);
    }

    public override void InitDrawer()
    {
        normalDrawer.InitDrawer();
        mirroredDrawer.InitDrawer();
    }

    public override void ClearObjects()
    {
        normalDrawer.ClearObjects();
        mirroredDrawer.ClearObjects();
    }

    public override void InitObject()
    {
        normalDrawer.InitObject();
        mirroredDrawer.InitObject();
    }

    public void DrawBegin(Vector3 touchPosition, int sortingOrder)
    {
        reflectionLine = touchPosition - ZoomContainer.Instance.transform.position;
        // Normalised because Vector2.Reflect expects a unit normal. A touch exactly on the centre
        // keeps the zero vector, so the stroke is mirrored through the centre.
        if (reflectionLine.magnitude > 0)
            reflectionLine /= reflectionLine.magnitude;             // make vector which indicates reflection line normal
        normalDrawer.DrawBegin(touchPosition, sortingOrder);
        mirroredDrawer.DrawBegin(touchPosition, sortingOrder);
    }

    public void DrawMove(Vector3 touchPosition)
    {
        normalDrawer.DrawMove(touchPosition);

        // The offset is taken as centre minus touch, which is the negated offset, so reflecting it
        // mirrors across the line along reflectionLine rather than across its perpendicular.
        // Example: centre (0,0), first touch (1,0) and touch (2,1) give (-2,-1), which reflects to
        // (2,-1), so the copy lands below the x axis.
        Vector2 realPosition = ZoomContainer.Instance.transform.position - touchPosition;
        Vector2 mirroredPosition = Vector2.Reflect(realPosition, reflectionLine);
        Vector3 mirroredTouchPosition = new Vector3(mirroredPosition.x, mirroredPosition.y, 0.0f);
        mirroredTouchPosition += ZoomContainer.Instance.transform.position;
        mirroredDrawer.DrawMove(mirroredTouchPosition);
    }

    public void DrawEnd()
    {
        normalDrawer.DrawEnd();
        mirroredDrawer.DrawEnd();

        // copy spline points of normal line - but reflected
        List<Vector3> splinePoints = normalDrawer.getSplinePointsOfLastLine();
        List<Vector3> reflectedSplinePoints = new List<Vector3>();
        for (int i = 0; i < splinePoints.Count; i++)
        {
            Vector3 mirroredPosition = Vector3.Reflect(splinePoints[i], reflectionLine);
            reflectedSplinePoints.Add(mirroredPosition * -1.0f);
        }
        mirroredDrawer.setSplinePointsDirectAndDrawOnLastLine(reflectedSplinePoints);
    }

    public void CancelCurrentDrawingAction()
    {
        normalDrawer.CancelCurrentDrawingAction();
        mirroredDrawer.CancelCurrentDrawingAction();
    }
}
