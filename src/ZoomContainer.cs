/*
 * Pans and pinch-zooms the object this is attached to, whose area is screen width by canvas height
 * times its uniform scale. Scale is clamped to between 1 and 6, and KeepWithinScreenBorders keeps
 * that area covering the screen-width by canvas-height region. Callers must record start values
 * with SetStartMultitouchValues before Zoom and with SetStartDragingPosition before
 * HandleSingleFingerDraging. Open popups block both gestures, and OnZoomChanged fires after every
 * reset, zoom or drag.
 */
using UnityEngine;

public class ZoomContainer : Singleton<ZoomContainer>
{
	public event ZoomContainer.onZoomChanged OnZoomChanged;

	public Vector3 StartPosition
	{
		get
		{
			return this.startPosition;
		}
	}

	public Vector3 OffsetToStartPosition
	{
		get
		{
			return base.transform.position - this.startPosition;
		}
	}

	public bool Zooming
	{
		get
		{
			return this.zooming;
		}
		set
		{
			// Turning zooming on also records zoom use for analytics.
			if (value)
			{
				Util.Logging.AnalyticsHandler.SetZoomUsed();
			}
			this.zooming = value;
		}
	}

	public Vector3 CenterPosition
	{
		get
		{
			return this.centerPosition;
		}
	}

	private void Start()
	{
		this.ResetZoom();
	}

	public void SetStartMultitouchValues(Vector3 Finger1, Vector3 Finger2)
	{
		this.startZoomContainerScale = base.transform.localScale;
		this.startDistanceBetweenFingers = Vector3.Distance(Finger1, Finger2);
		// The finger midpoint is shifted down by CanvasMinY into the container's space; the saved
		// offset from it to the container is what keeps the pinched point under the fingers.
		this.startAverageFingerPosition = Vector3.Lerp(Finger1, Finger2, 0.5f) - new Vector3(0f, CanvasBackground.Instance.CanvasMinY, 0f);
		this.startVectorFingersToZoomContainerPosition = base.transform.localPosition - this.startAverageFingerPosition;
	}

	public void Zoom(Vector3 Finger1, Vector3 Finger2)
	{
		if (this.zooming && PopupScreen.CurrentlyOpenPopup == PopupType.none)
		{
			// For example, fingers that started 200 px apart and are now 300 apart give 1.5, so a
			// start scale of 2 becomes 3.
			float scaleFactor = Vector3.Distance(Finger1, Finger2) / this.startDistanceBetweenFingers;
			base.transform.localScale = new Vector3(this.startZoomContainerScale.x * scaleFactor, this.startZoomContainerScale.y * scaleFactor, 1f);
			if (base.transform.localScale.x < 1f)
			{
				base.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			if (base.transform.localScale.x > 6f)
			{
				base.transform.localScale = new Vector3(6f, 6f, 1f);
				// At the upper clamp the start values are taken again, so pinching back in zooms
				// out at once instead of first undoing the extra spread.
				this.SetStartMultitouchValues(Finger1, Finger2);
			}
			// Recomputed from the clamped scale so the offset below grows by the scale actually
			// applied; for example, an offset of (-100,0) at factor 2 becomes (-200,0) from the
			// midpoint.
			scaleFactor = base.transform.localScale.x / this.startZoomContainerScale.x;
			base.transform.localPosition = Vector3.Lerp(Finger1, Finger2, 0.5f) - new Vector3(0f, CanvasBackground.Instance.CanvasMinY, 0f) + this.startVectorFingersToZoomContainerPosition * scaleFactor;
			this.KeepWithinScreenBorders();
			if (this.OnZoomChanged != null)
			{
				this.OnZoomChanged();
			}
		}
	}

	public void ResetZoom()
	{
		// Centres the container at half the screen width and half the canvas height at scale 1,
		// and stores the resulting world position used by OffsetToStartPosition.
		base.transform.localPosition = new Vector3(Screen.width / 2f, CanvasBackground.Instance.CanvasHeight / 2f, 0f);
		base.transform.localScale = new Vector3(1f, 1f, 1f);
		this.startPosition = base.transform.position;
		if (this.OnZoomChanged != null)
		{
			this.OnZoomChanged();
		}
	}

	public void SetStartDragingPosition(Vector3 FingerPosition)
	{
		this.startVectorSingleFingerToZoomContainerPosition = FingerPosition - base.transform.localPosition;
	}

	public void HandleSingleFingerDraging(Vector3 FingerPosition)
	{
		if (PopupScreen.CurrentlyOpenPopup != PopupType.none)
		{
			return;
		}
		base.transform.localPosition = FingerPosition - this.startVectorSingleFingerToZoomContainerPosition;
		this.KeepWithinScreenBorders();
		if (this.OnZoomChanged != null)
		{
			this.OnZoomChanged();
		}
	}

	/// <summary>
	/// Snaps any edge that has moved inside the region back onto it. For example, with a screen
	/// width of 1000 at scale 2, a left-edge fix puts x at 1000, spanning 0 to 2000. The right
	/// check runs afterwards, so at scale 1 both fixes agree. Vertical sizes use scale.x, which
	/// relies on Zoom keeping x and y equal.
	/// </summary>
	private void KeepWithinScreenBorders()
	{
		if (this.zoomContainerMinX() > 0f)
		{
			base.transform.localPosition = new Vector3(base.transform.localScale.x * Screen.width / 2f, base.transform.localPosition.y, base.transform.localPosition.z);
		}
		if (this.zoomContainerMinY() > 0f)
		{
			base.transform.localPosition = new Vector3(base.transform.localPosition.x, CanvasBackground.Instance.CanvasHeight * base.transform.localScale.x / 2f, this.startPosition.z);
		}
		if (this.zoomContainerMaxX() < Screen.width)
		{
			base.transform.localPosition = new Vector3(Screen.width - base.transform.localScale.x * Screen.width / 2f, base.transform.localPosition.y, base.transform.localPosition.z);
		}
		if (this.zoomContainerMaxY() < CanvasBackground.Instance.CanvasHeight)
		{
			base.transform.localPosition = new Vector3(base.transform.localPosition.x, CanvasBackground.Instance.CanvasHeight - CanvasBackground.Instance.CanvasHeight * base.transform.localScale.x / 2f, this.startPosition.z);
		}
	}

	private float zoomContainerMinX()
	{
		return base.transform.localPosition.x - Screen.width / 2f * base.transform.localScale.x;
	}

	private float zoomContainerMinY()
	{
		return base.transform.localPosition.y - CanvasBackground.Instance.CanvasHeight * base.transform.localScale.x / 2f;
	}

	private float zoomContainerMaxX()
	{
		return base.transform.localPosition.x + Screen.width / 2f * base.transform.localScale.x;
	}

	private float zoomContainerMaxY()
	{
		return base.transform.localPosition.y + CanvasBackground.Instance.CanvasHeight * base.transform.localScale.x / 2f;
	}

	private Vector3 startPosition;

	private Vector3 startZoomContainerScale;

	private Vector3 startAverageFingerPosition;

	private Vector3 startVectorFingersToZoomContainerPosition;

	private Vector3 startVectorSingleFingerToZoomContainerPosition;

	private float startDistanceBetweenFingers;

	private bool zooming;

	/// <summary>
	/// This class only returns it through CenterPosition and never assigns it.
	/// </summary>
	public Vector3 centerPosition;

	public delegate void onZoomChanged();
}
