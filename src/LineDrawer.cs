using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Vectrosity;

using System.Collections.Generic;
using System.Linq;

public class LineDrawer : MonoBehaviour, IDrawer {

    /* Vector of all points of the lines to be drawn, they are defined by the user.
     * Are all vectors stored in a list, because multiple lines can be on the screen.
     */
    List<List<Vector3>> linePoints = new List<List<Vector3>>();

    /* Vector of all points that are smoothened using Vectrosity spline functions.
     * Are all vectors stored in a list, because multiple lines can be on the screen.
     */
    List<List<Vector3>> splinePoints = new List<List<Vector3>>();

    /* Vector of all lines to be drawn, these are drawn using Vectrosity.
    * Are all vectors stored in a list, because multiple lines can be on the screen.
    */
    List<VectorLine> vectroLines = new List<VectorLine>();

    [SerializeField] int numberOfSegmentsBetweenPoints;
    [SerializeField] int numberOfSegmentsBetweenPointsOnOptimizedCorner;

    int maxNumberOffPointsPerLine = 300;

    float lineThickness;
    int lineThicknessPromilOffScreenHeight = 10;
    int lineThicknessRelativePercentage = 100;

    /// <summary>
    /// This color is used to paint the line fragments.
    /// </summary>
    Color curColor = Color.blue;

    /// <summary>
    /// When drawing with a rainbow color, this color is temporarily used to paint the line fragments.
    /// </summary>
    Color rainbowColor = Color.red;

    /// <summary>
    /// List containging all colors transitionss that are used in drawing a rainbow line.
    /// </summary>
    List<Color32> rainbowColors;

    /// <summary>
    /// This boolean is used to check if the line should be drawn in a rainbow color.
    /// </summary>
    bool useRainbow = false;

    public bool UseRainbow
    {
        get { return useRainbow; }
    }

    /// <summary>
    /// The point counter counts the number of steps in the line that has been drawn to this point.
    /// </summary>
    int pointCounter;

    /// <summary>
    /// The line counter keeps track of the number of lines that are exist.
    /// </summary>
    int lineCounter;

    // All available material / line effects are saved here:
    Texture2D lineCap, lineCapThickLine, lineCapRainbowLine, lineCapSpray, lineCapQuilt, 
        lineCapCircles, lineCapHearts, lineCapStars, lineCapGlow, lineCapStripes, lineCapSlingers;
    Texture2D currentLineTexture, lineTextureThickline, lineTextureRainbowLine, lineTextureSpray, lineTextureQuilt, 
        lineTextureCircles, lineTextureHearts, lineTextureStars, lineTextureGlow, lineTextureStripes, lineTextureSlingers;

    string currentEndCap;	// The current endcap is a setting of a line. This can be roundedEnd_..., Round or some other custom material. See VectrosityManual.txt for details.

    bool useEndcap = true;

    Vector3 prevPoint, prevPrevPoint;

    float timeStartTouch;
    Vector3 pointStartTouch;
    int sortingOrderStartTouch;

    /// <summary>
    /// Keeps track of the point where the next line should be added to the spline.
    /// </summary>
    int splineStartIndex;

    /// <summary>
    /// Indicates if the line drawer is really drawing a new line at the moment
    /// </summary>
    bool busyWithDrawing = false;

    /// <summary>
    /// Keeps track of if the first two points of a line needed to be extrapolated so that there are enough points for the spline calculation.
    /// </summary>
    bool startLineDrawn;

    bool currentLineOrderSet;

    bool cornerIncreasedOnThisPoint;
    bool cornerIncreasedOnPreviousPoint;

    /// <summary>
    /// The object container contains all lines.
    /// </summary>
    GameObject currentLineGameObject;

    [SerializeField] Joins currentJoinType;

    /// <summary>
    /// The minimum segment length is only xdrawn of the tip is drawn, which is a certain ratio of the Canvases height.
    /// This prevents that there are to many points that are too close to each other, and would introduce errors in the splines.
    /// </summary>
    [SerializeField] float minLineSegmentLengthAsFactorOfThickness;

    /// <summary>
    /// Weldings are (imo) required to prevent an error in Vectrosity, that causes a gap in the line in corners over 180 degrees.
    /// Line fragments that are closer to each other than maxWeldDistanceAsFactorOfLineThickness*lineThickness... are welded together by Vectrosity.
    /// </summary>
    [SerializeField] float maxWeldDistanceAsFactorOfLineThickness;

    [SerializeField] int minOptimizationAngle;
    [SerializeField] int maxOptimizationAngle;

    /// <summary>
    /// The line drawer has its own transform, that helps with keeping a line the same width when moving objects that were drawn.
    /// </summary>
    Transform zoomContainerTransform;


    /// <summary>
    /// Set the relative line thickness by the value of the LineThicknessSlider in the UserInterfaceManager script.
    /// </summary>
    public int LineThicknessPromilOffScreenHeight
    {
        set
        {
            lineThicknessPromilOffScreenHeight = value;
            SetThickness();
        }
    }

    /// <summary>
    /// When drawing on top of an image, the line drawn should proportionaly get smaller when the image gets smaller. To that end, the line thickness
    /// is set relative to the screen height anyway, but the canvas height. Since the image is scaled to fit in the canvas, the line thicknes will be relative in the end.
    /// </summary>
    public int LineThicknessRelativePercentage
    {
        set
        {
            lineThicknessRelativePercentage = value;
            SetThickness();
        }
    }

	public string SortingLayer { get; set; }

	[SerializeField] int noOfPointsForSplineCalculation = 3;

    /// <summary>
    /// Used if the drawer is called script in the drawer main. Makes the execute the DrawBegin, Move, etc commands.
    /// </summary>
    public void AppStart()
    {
        // One colour slot per spline vertex of a line; the list has a fixed size, so every index
        // written later must stay below maxNumberOffPointsPerLine - 1.
        rainbowColors = new List<Color32>(new Color32[maxNumberOffPointsPerLine - 1]);

        lineTextureThickline = Resources.Load("LineTextures/thickline") as Texture2D;
        lineCapThickLine = Resources.Load("LinecapTextures/thickLine") as Texture2D;
        VectorLine.SetEndCap("RoundedEnd_Thick", EndCap.Mirror, lineTextureThickline, lineCapThickLine);

        // Here the new materials!
        lineTextureSpray = Resources.Load("LineTextures/spray") as Texture2D;
        lineCapSpray = Resources.Load("LinecapTextures/spray") as Texture2D;
        VectorLine.SetEndCap("RoundedEnd_spray", EndCap.Mirror, lineTextureSpray, lineCapSpray);

        lineTextureGlow = Resources.Load("LineTextures/glow") as Texture2D;
        lineCapGlow = Resources.Load("LinecapTextures/glow") as Texture2D;
        VectorLine.SetEndCap("RoundedEnd_glow", EndCap.Mirror, lineTextureGlow, lineCapGlow);

        lineTextureStripes = Resources.Load("LineTextures/stripes") as Texture2D;
        lineCapStripes = Resources.Load("LinecapTextures/stripes") as Texture2D;
        VectorLine.SetEndCap("RoundedEnd_stripes", EndCap.Mirror, lineTextureStripes, lineCapStripes);

        lineTextureHearts = Resources.Load("LineTextures/hearts") as Texture2D;
        lineCapHearts = Resources.Load("LinecapTextures/hearts") as Texture2D;
        VectorLine.SetEndCap("RoundedEnd_hearts", EndCap.Mirror, lineTextureHearts, lineCapHearts);

        lineTextureStars = Resources.Load("LineTextures/stars") as Texture2D;
        lineCapStars = Resources.Load("LinecapTextures/stars") as Texture2D;
        VectorLine.SetEndCap("RoundedEnd_stars", EndCap.Mirror, lineTextureStars, lineCapStars);

        lineTextureCircles = Resources.Load("LineTextures/circles") as Texture2D;
        lineCapCircles = Resources.Load("LinecapTextures/circles") as Texture2D;
        VectorLine.SetEndCap("RoundedEnd_circles", EndCap.Mirror, lineTextureCircles, lineCapCircles);

        lineTextureSlingers = Resources.Load("LineTextures/slingers") as Texture2D;
        lineCapSlingers = Resources.Load("LinecapTextures/slingers") as Texture2D;
        VectorLine.SetEndCap("RoundedEnd_slingers", EndCap.Mirror, lineTextureSlingers, lineCapSlingers);

        useEndcap = true;

        currentEndCap = "RoundedEnd_glow";
        currentLineTexture = lineTextureGlow;
        currentJoinType = Joins.Weld;

        InitDrawer();
        SetThickness();

        zoomContainerTransform = Singleton<ZoomContainer>.Instance.transform;
    }

    public void ActivateDrawer()
    {
        if (curColor != Singleton<DrawerMain>.Instance.CurColor)
        {
            this.ChangeColor();
        }
    }

    private void InitDrawer()
    {
        // Destroys every existing VectorLine before the lists that refer to them are cleared.
        VectorLine.Destroy(vectroLines);

        //Clear the points
        splinePoints.Clear();
        linePoints.Clear();
        vectroLines.Clear();
        pointCounter = 0;
        // -1 means no line exists yet; the InitObject call raises it to 0 and creates the first
        // line.
        lineCounter = -1;
        busyWithDrawing = false;

        if (!VectroPerformanceInitDone)
        {
            StartCoroutine(VectroPerformanceInit());
        }
        InitObject();
    }

    bool VectroPerformanceInitDone = false;
    /// <summary>
    /// initializes all shaders so that the smoothing after a line has been drawn is done faster.
    /// </summary>
    /// <returns>The performance init.</returns>
    IEnumerator VectroPerformanceInit()
    {
        // Waits a frame before the warm-up strokes are drawn.
        yield return 1;

        InitObject();

        // Draws and ends five throwaway strokes, then InitDrawer below destroys them, so they are
        // never kept.
        for (int i = 0; i < 5; i++)
        {
            DrawBegin(new Vector3(10, Screen.width / 2, 0), 10);
            DrawMove(new Vector3(Screen.height / 2f, Screen.width / 2, 0));
            DrawMove(new Vector3(Screen.height / 2f, 10, 0));
            DrawEnd();
        }
        VectroPerformanceInitDone = true;
        yield return 2;
        InitDrawer();
    }

    public void InitObject()
    {
        if (busyWithDrawing)
        {
            DrawEnd();
        }

        lineCounter++;

        //Create a new list of points for the new line
        linePoints.Add(new List<Vector3>());
        splinePoints.Add(new List<Vector3>(maxNumberOffPointsPerLine));

        vectroLines.Add(new VectorLine("MyLine-" + lineCounter, splinePoints[lineCounter], lineThickness, LineType.Continuous, currentJoinType));

        SetPropertiesOffCurrentLine(false);
    }

    public void SetPropertiesOffCurrentLine(bool recreate)
    {
        if (recreate)
        {
            lineCounter++;
            //Create a new list of points for the new line
            linePoints.Add(new List<Vector3>());
            splinePoints.Add(new List<Vector3>(maxNumberOffPointsPerLine));

            vectroLines.Add(new VectorLine("MyLine-" + lineCounter, splinePoints[lineCounter], lineThickness, LineType.Continuous, currentJoinType));
            // Swapping the material replaces the current empty line with a new one and destroys
            // the old one, because the join type is fixed when a VectorLine is built.
            VectorLine tempLine = vectroLines[lineCounter - 1];
            VectorLine.Destroy(ref tempLine);
        }

        if (useEndcap)
        {
            vectroLines[lineCounter].texture = currentLineTexture;
            vectroLines[lineCounter].endCap = currentEndCap;
        }
        else
        {
            vectroLines[lineCounter].texture = currentLineTexture;
        }

        vectroLines[lineCounter].textureScale = 1;
        //Set the default line properties:

        if (UseRainbow)
        {
            vectroLines[lineCounter].SetColors(rainbowColors);
            vectroLines[lineCounter].smoothColor = true;
        }
        else
        {
            vectroLines[lineCounter].color = curColor;
        }

        vectroLines[lineCounter].lineWidth = lineThickness;
        // Sets endPointsUpdate from the number of segments one spline call can change,
        // noOfPointsForSplineCalculation + 1 points' worth.
        vectroLines[lineCounter].endPointsUpdate = numberOfSegmentsBetweenPoints * (noOfPointsForSplineCalculation + 1);
        vectroLines[lineCounter].maxWeldDistance = lineThickness * maxWeldDistanceAsFactorOfLineThickness;
    }

	public void ClearObjects()
	{
		// Returns early when only the first line exists.
		if(lineCounter == 0) return;

		//The clear all objects button has been pushed, clear the screen
		VectorLine.Destroy(vectroLines);
		InitDrawer();
	}

    private void SetThickness()
    {
        // Thickness in pixels equals per-mille of canvas height times the relative percentage,
        // rounded. For example 10 per mille of a 1000 px canvas at 100% gives 10 px.
        lineThickness = Mathf.Round((lineThicknessPromilOffScreenHeight / 1000f) * Singleton<CanvasBackground>.Instance.CanvasHeight * lineThicknessRelativePercentage / 100f);

        // Before AppStart creates the first line there is no current line to update.
        if (lineCounter > -1)
        {
            SetPropertiesOffCurrentLine(false);
        }
    }


    /// <summary>
    /// The colors can be changed by using the color button in the Color Picker in the Tools Popup.
    /// </summary>
    public void ChangeColor()
    {
        curColor = Singleton<DrawerMain>.Instance.CurColor;
        if (lineCounter > -1)
        {
            vectroLines[lineCounter].color = curColor;
        }

        // Choosing a normal colour turns off rainbow mode.
        useRainbow = false;
    }

    /// <summary>
    /// A more colorfull way of drawing.
    /// </summary>
    public void ActivateRainbow()
    {
        useRainbow = true;
        currentJoinType = Joins.Weld;

        SetPropertiesOffCurrentLine(false);
    }

    #region Different line 'material' types
    public void SetMaterial(string materialName)
    {
        if (materialName == "ThickLine")
        {
            useEndcap = true;
            currentEndCap = "RoundedEnd_Thick";
            currentJoinType = Joins.Fill;
            currentLineTexture = lineTextureThickline;
        }

        if (materialName == "spray")
        {
            useEndcap = true;
            currentEndCap = "RoundedEnd_spray";
            currentJoinType = Joins.Weld;
            currentLineTexture = lineTextureSpray;
        }

        if (materialName == "glow")
        {
            useEndcap = true;
            currentEndCap = "RoundedEnd_glow";
            currentJoinType = Joins.Weld;
            currentLineTexture = lineTextureGlow;
        }

        if (materialName == "stripes")
        {
            useEndcap = true;
            currentEndCap = "RoundedEnd_stripes";
            currentJoinType = Joins.Weld;
            currentLineTexture = lineTextureStripes;
        }

        if (materialName == "hearts")
        {
            useEndcap = false;
            currentEndCap = "RoundedEnd_hearts";
            currentJoinType = Joins.Weld;
            currentLineTexture = lineTextureHearts;
        }

        if (materialName == "stars")
        {
            useEndcap = false;
            currentEndCap = "RoundedEnd_stars";
            currentJoinType = Joins.Weld;
            currentLineTexture = lineTextureStars;
        }

        if (materialName == "circles")
        {
            useEndcap = false;
            currentEndCap = "RoundedEnd_circles";
            currentJoinType = Joins.Weld;
            currentLineTexture = lineTextureCircles;
        }

        if (materialName == "slingers")
        {
            useEndcap = false;
            currentEndCap = "RoundedEnd_slingers";
            currentJoinType = Joins.Weld;
            currentLineTexture = lineTextureSlingers;
        }

        SetPropertiesOffCurrentLine(true);
    }
    #endregion

    /// <summary>
    /// When a touch event start at a certain place on the screen, this position is registered.
    /// </summary>
    /// <param name="touchPosition"></param>
    public void DrawBegin(Vector3 touchPosition, int sortingOrder)
    {
        pointStartTouch = touchPosition;
        sortingOrderStartTouch = sortingOrder;
    }

    /// <summary>
    /// The line is drawn by following the users finger.
    /// </summary>
    /// <param name="touchPosition"></param>
    public void DrawMove(Vector3 touchPosition)
    {
        // Starts a new line before the current spline buffer overflows: once the segments used
        // reach the capacity minus two points' worth, the line is ended and continued from the
        // last accepted point.
        if (pointCounter * numberOfSegmentsBetweenPoints > (splinePoints[lineCounter].Count - (2 * numberOfSegmentsBetweenPoints)))
        {
            DrawEnd();

            // The continuation begins at prevPoint, so the new line joins the ended one without a
            // gap, and it keeps the original sorting order.
            DrawBegin(prevPoint, sortingOrderStartTouch);
        }

        int noOfsegments = 0;

        //check if a startLine should be drawn.
        if (!startLineDrawn)
        {
            DrawStartLine();
        }

        //calculate the distance travaled since the last touch event
        Vector2 lastLineFragment = prevPoint - touchPosition;

        //The minimum distance traveled is shown by the widht of the tip.
        if (lastLineFragment.magnitude > (lineThickness * minLineSegmentLengthAsFactorOfThickness))
        {
			Vector3 point = touchPosition;

            // When changing material types like spray, stripes etc., smooth angles are better. 
            // For instance a doublespray line with a 30 degree angle in it will not look like a doublespray anymore because of the gap introduced between those sprays.
            // To normalize this effect, a sequential threepoint check is performed, that will increase the angle of a corner that has between 30 -- 60 degrees in it, so that a gap does no longer occur.
            if (pointCounter > 2)
            {
                point = optimizeAngle(prevPrevPoint, prevPoint, touchPosition);
            }

            //add the point where the tip is in this frame to the list of points.
            linePoints[lineCounter].Add(point);
            // The shift keeps the previous two points pointing at corrected positions, so the next
            // corner is measured against the line as drawn.
            prevPrevPoint = prevPoint;
			prevPoint = point;
            pointCounter++;

            //Calculating splices of less than 4 points is not possible. The points will be added to the line, and the line will follow your finger.
            //However, there will be no joints, or too little joints in the line. Therefore, when the amount of points is between 2 and 4, the points are simply
            //copied from the linepoints. As soon as 4 points are in the linepoints, the tail of the linepoints will be used to create the splines.
            if (pointCounter < noOfPointsForSplineCalculation)
            {
                for (int i = 0; i < pointCounter; i++)
                {
                    splinePoints[lineCounter][i] = linePoints[lineCounter][i];
                }
                if (useRainbow)
                {
                    // In that phase each raw point gets one colour slot; index pointCounter - 1 is
                    // the point just added.
                    rainbowColors[pointCounter - 1] = rainbowColor;
                    vectroLines[lineCounter].SetColors(rainbowColors);
                }
                vectroLines[lineCounter].drawEnd = pointCounter - 1;
                vectroLines[lineCounter].Draw3D();
            }
            else if (pointCounter >= noOfPointsForSplineCalculation)
            {
                Vector3[] splinePointsToDraw = getPointsForSplineCalculation(lineCounter);

                // A corrected corner on this point or the one before uses the corner segment
                // count, so the tighter bend gets its own resolution.
                if (cornerIncreasedOnThisPoint || cornerIncreasedOnPreviousPoint)
                {
                    noOfsegments = ((splinePointsToDraw.Length - 1) * numberOfSegmentsBetweenPointsOnOptimizedCorner);
                }
                else
                {
                    noOfsegments = ((splinePointsToDraw.Length - 1) * numberOfSegmentsBetweenPoints);
                }

                // Only the tail of the last noOfPointsForSplineCalculation points is splined,
                // written from splineStartIndex; earlier segments remain as drawn.
                vectroLines[lineCounter].MakeSpline(splinePointsToDraw, noOfsegments, splineStartIndex);
				vectroLines[lineCounter].drawEnd = splineStartIndex + noOfsegments;

				
				if (useRainbow)
                {
                    if (cornerIncreasedOnThisPoint || cornerIncreasedOnPreviousPoint)
                    {
                        setNextRainbowColor(splineStartIndex, numberOfSegmentsBetweenPointsOnOptimizedCorner, noOfsegments);
                    }
                    else
                    {
                        setNextRainbowColor(splineStartIndex, numberOfSegmentsBetweenPoints, noOfsegments);
                    }

                    vectroLines[lineCounter].SetColors(rainbowColors);
                }

                vectroLines[lineCounter].Draw3D();

                // splineStartIndex moves forward by one point's worth of segments, the same count
                // used above, so the next spline overwrites the overlapping tail.
                if (cornerIncreasedOnThisPoint || cornerIncreasedOnPreviousPoint)
                {
                    splineStartIndex += numberOfSegmentsBetweenPointsOnOptimizedCorner;
                }
                else
                {
                    splineStartIndex += numberOfSegmentsBetweenPoints;
                }

                // The flag moves back one step, so a corrected corner also affects the spline of
                // the point that follows it.
                cornerIncreasedOnPreviousPoint = cornerIncreasedOnThisPoint;
                cornerIncreasedOnThisPoint = false;
            }

            // The mesh renderer can exist only after the first Draw3D, so the sorting layer is set
            // once, on the first move that finds it.
            if (!currentLineOrderSet)
            {
                if (currentLineGameObject != null && currentLineGameObject.GetComponent<MeshRenderer>() != null)
                {
                    currentLineGameObject.GetComponent<MeshRenderer>().sortingLayerName = "Background";
                    currentLineGameObject.GetComponent<MeshRenderer>().sortingOrder = sortingOrderStartTouch;
                    currentLineOrderSet = true;
                }
            }
        }
    }

    /// <summary>
    /// When the touch event has ended, the line is finished. The splines are calculated.
    /// </summary>
    public void DrawEnd()
    {
        if (!startLineDrawn)
        {
            DrawStartLine();
        }
        //Calculate one line spline calculation and store its complete set of points.
        if (pointCounter <= 1)
        {
            // Draws a single tap as a dot: two points 0.001 apart give the line a length, so the
            // cap textures have something to draw on.
            splinePoints[lineCounter][0] = pointStartTouch + new Vector3(-0.001f, 0, 0); //Vectro cannot draw a dot that is smaller than its width. So make it slightly larger than 1;
            splinePoints[lineCounter][1] = pointStartTouch;
            vectroLines[lineCounter].drawEnd = 1;
            if (!useEndcap)
            {
                // Materials without a line cap still get their end cap on a dot, so the tap shows
                // the stamp shape.
                vectroLines[lineCounter].endCap = currentEndCap;
            }
            if (UseRainbow)
            {
                rainbowColors[0] = NextRainbowColor();
                rainbowColors[1] = rainbowColors[0];
                vectroLines[lineCounter].SetColors(rainbowColors);
            }
            vectroLines[lineCounter].Draw3D();

            if (currentLineGameObject != null)
            {
                MeshRenderer tempRenderer = currentLineGameObject.GetComponent<MeshRenderer>();
                if (tempRenderer != null)
                {
                    tempRenderer.sortingLayerName = "Background";
                    tempRenderer.sortingOrder = sortingOrderStartTouch;
                }
            }
        }

        if (currentLineGameObject && zoomContainerTransform)
        {
            // Finished lines move under the zoom container, so they pan and scale with the
            // drawing.
            currentLineGameObject.transform.SetParent(zoomContainerTransform);
        }

		pointCounter = 0;
        splineStartIndex = 0;
        startLineDrawn = false;
        currentLineOrderSet = false;
        busyWithDrawing = false;

        //Create a new list of points for the new line
        InitObject();
    }

    #region helper Methods



    /// <summary>
    /// When the start of a line is drawn, this line will be initially be drawn as a dot  (see two pointsextrapolation: if'pointCounter == 1' statement )
    /// However, to keen the overall functioning of this script and its splines, the number of points should exceed 4, or it throws an error
    /// Since the inital point needs to made larger such that it is visible (see the 'pointStartTouch' statement), the number
    /// of points is artificially incremented such that the 'pointCounter == 2 || pointCounter == 3 ' statements are entered.
    /// </summary>
    private void DrawStartLine()
    {
        // Ends any unfinished line first, so a line never starts while another is still open.
        if (busyWithDrawing)
        {
            DrawEnd();
        }
        busyWithDrawing = true;

        // The VectorLine object is found by the name given in InitObject, so the two must use the
        // same "MyLine-" + lineCounter pattern.
        currentLineGameObject = GameObject.Find("MyLine-" + lineCounter);

        linePoints[lineCounter].Add(pointStartTouch);

        pointCounter++;

        prevPoint = pointStartTouch;

        // The undo entry is recorded when the line starts, not when it ends.
        Singleton<DrawerMain>.Instance.addToUndoStack(new UndoStackObject(currentLineGameObject, UndoAction.CreateLine));
        startLineDrawn = true;

        if (UseRainbow)
        {
            rainbowColors[0] = NextRainbowColor();
        }
    }

    Vector3[] getPointsForSplineCalculation(int lineCounter)
    {
        // Returns at most the last noOfPointsForSplineCalculation raw points, in drawing order;
        // with fewer points it returns them all.
        int numberOfElements = Mathf.Min(noOfPointsForSplineCalculation, linePoints[lineCounter].Count);
        Vector3[] tempVector = new Vector3[numberOfElements];
        for (int i = 0; i < numberOfElements; i++)
        {
            tempVector[i] = linePoints[lineCounter][((linePoints[lineCounter].Count - numberOfElements) + i)];
        }
        return tempVector;
    }

    /// <summary>
    /// Sometime the corner that is drawn can be of of the wrong angle. To hard though has a n angle between
    /// two lines, the angle between the lines will be increased such that the visual comsistency is higher.
    /// This means that some lines that are drawn there obviously do not coincide to the midpoint of the drawn line,
    /// have insead their offset correctened.
    /// </summary>
    /// <param name="prevPrevPoint">first element in the sequence</param>
    /// <param name="prevPoint">last drawn point in the sequence</param>
    /// <param name="point">current point from the user sequence</param>
    /// <returns>Outputs a new Vector3 that is the new 'point'.</returns>
    Vector3 optimizeAngle(Vector3 prevPrevPoint, Vector3 prevPoint, Vector3 point)
    {
        Vector3 currentLineFragment = point - prevPoint;
        Vector3 prevLineFragment = prevPoint - prevPrevPoint;
        float distance = currentLineFragment.magnitude;

        // The z Euler angle of the rotation from the previous segment to the current one; 180
        // means the stroke turns straight back.
        Quaternion angle = Quaternion.FromToRotation(prevLineFragment, currentLineFragment);
        Vector3 correctedPoint = point;

        // Turns a sharp turn within the min and max window to the window's edge. The new segment
        // length is 0.8 times the thickness, measured from prevPoint. With min 30 and max 60, a
        // turn read as 230 degrees is rotated by 180+60-230 = 10.
        if (angle.eulerAngles.z > 180 + minOptimizationAngle && angle.eulerAngles.z < 180 + maxOptimizationAngle) //Corner inside 
        {
            cornerIncreasedOnThisPoint = true;
            currentLineFragment = Quaternion.Euler(new Vector3(0, 0, 180 + maxOptimizationAngle - angle.eulerAngles.z)) * currentLineFragment;
            currentLineFragment = currentLineFragment * (lineThickness * 0.8f / distance);
            correctedPoint = prevPoint + currentLineFragment;
        }
        else if (angle.eulerAngles.z < 180 - minOptimizationAngle && angle.eulerAngles.z > 180 - maxOptimizationAngle) // Corner outside
        {
            cornerIncreasedOnThisPoint = true;
            // This is the mirror case for turns in the other direction, rotated toward 180 -
            // maxOptimizationAngle.
            currentLineFragment = Quaternion.Euler(new Vector3(0, 0, 180 - maxOptimizationAngle - angle.eulerAngles.z)) * currentLineFragment;
            currentLineFragment = currentLineFragment * (lineThickness * 0.8f / distance);
            correctedPoint = prevPoint + currentLineFragment;
        }

        return correctedPoint;
    }

    /// <summary>
    /// Sometimes there is a need to cancel the current drawing action. To this end, this script keeps the current lineup, 
    /// and removes the line that is beeing drawn. This might not be neccecary for other Instantiate functions, such as the stamp and text function.
    /// </summary>
    public void CancelCurrentDrawingAction()
    {
        //Reinitialize all settings
        pointCounter = 0;
        splineStartIndex = 0;
        startLineDrawn = false;
        currentLineOrderSet = false;
        busyWithDrawing = false;

        //Destroy the current line:
        VectorLine tempLine = vectroLines[lineCounter];
        VectorLine.Destroy(ref tempLine);

        //Clear the points
        InitObject();
    }

    /// <summary>
    /// When the rainbow function is on, every new line must have the next color out of the rainbow. 
    /// </summary>
    /// <param name="startID">indicates the position where a new collor should start. when the rainbow starts and has just begun, this is 0</param>
    /// <param name="noOfSegmentsTillNextPoint">the nubmer of segments between individaul points of the array 'splinePoints'</param>
    /// <param name="noOfSegmentsTotal">indicates the remainding places in the array 'splinePoints', with a color</param>
    void setNextRainbowColor(int startID, int noOfSegmentsTillNextPoint, int noOfSegmentsTotal)
    {
        Color32 prevColor = rainbowColor;
        Color32 nextColor = NextRainbowColor();
        // The first noOfSegmentsTillNextPoint slots fade from the old colour to the new one,
        // ending exactly on the new colour. With 4 segments, t runs 0.25, 0.5, 0.75, 1.
        for (int i = 1; i <= noOfSegmentsTillNextPoint; i++)
        {
            float t = (float)i / (float)noOfSegmentsTillNextPoint;
            rainbowColors[startID + i - 1] = Color32.Lerp(prevColor, nextColor, t);
        }

        // The remaining slots up to the end of this spline are filled with the new colour and
        // overwritten when the next point arrives.
        for (int i = noOfSegmentsTillNextPoint; i <= noOfSegmentsTotal; i++)
        {
            rainbowColors[startID + i] = nextColor;
        }
    }

    /// <summary>
    /// Steps through red, yellow, green, blue, magenta in a fixed cycle. Any other colour resets
    /// the cycle to red.
    /// </summary>
    Color NextRainbowColor()
    {
        if (rainbowColor == Color.red)
        {
            rainbowColor = Color.yellow;
            return rainbowColor;
        }
        else if (rainbowColor == Color.yellow)
        {
            rainbowColor = Color.green;
            return rainbowColor;
        }
        else if (rainbowColor == Color.green)
        {
            rainbowColor = Color.blue;
            return rainbowColor;
        }
        else if (rainbowColor == Color.blue)
        {
            rainbowColor = Color.magenta;
            return rainbowColor;
        }
        else
        {
            rainbowColor = Color.red;
            return rainbowColor;
        }
    }
    #endregion
}
