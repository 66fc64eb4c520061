/*
 * Turns pointer input on a touchable image overlay into paint strokes and broadcasts them through
 * static delegates. Points are collected in Line in UI coordinates, accepted only when they pass
 * the distance and eligibility rules, and translated into reference-image pixel coordinates before
 * a PaintStroke is built. OnDrag and OnPointerUp publish in-progress strokes, and OnPointerUp
 * decides between a single-point selection and a completed stroke. The press time stored in
 * OnPointerDown drives the hold rules in both.
 */
using System.Collections.Generic;

using UnityEngine;
using IO.Swagger.Model;
using UnityEngine.UI;

using OpenCVForUnity;

public class DrawingboardComponent : TouchableImageOverlay 
{
	public delegate void DrawingStrokeCompleted(PaintStroke stroke, SurfaceTreatmentApplication overrideTreatment);
	public static DrawingboardComponent.DrawingStrokeCompleted OnStrokeAdded;

	public delegate void DrawingStrokeInProgress(PaintStroke stroke, SurfaceTreatmentApplication overrideTreatment);
	public static DrawingboardComponent.DrawingStrokeInProgress OnStrokeInProgress;

	public delegate void PointSelected(PaintStroke singlePointPaintStroke);
	public static DrawingboardComponent.PointSelected OnPointSelected;

	public int MaxDistanceToDeleteStroke = 7;
	public int MinDistanceToAddToStroke = 15;
	public int LineThickness = 4;
    public int DotSize = 10;
	public RawImage ReferenceImage;
	public UILine Line;
	public PointEligibilityDelegate PointEligibilityDelegate;
	public Color LineColor;

	internal PaintStroke.StrokeType StrokeType;

	public bool PersistStrokesOnScreen;

	private Vector3 priorMousePosition;

	private float timeOfCursorDown;
	/// <summary>
	/// Seconds, compared with Time.time minus the press time recorded in OnPointerDown.
	/// </summary>
	private float MINIMUM_HOLD_FOR_START_OF_STROKE = 1.2f;
	/// <summary>
	/// Distance in reference-image pixels, because it is compared with the spread of translated
	/// points.
	/// </summary>
	private float MAXIMUM_DISTANCE_TO_COUNT_TAP_ON_POINTER_UP = 15f;

	protected override void Awake()
	{
		base.Awake();
		LineColor = new Color(0.31f, 0.89f, 0.76f, 1f);
	}

	// Initialization methods
	protected override void OnEnable ()
	{
		base.OnEnable ();

		// Remote-controlled boards are reset only through RemoteReset, so enabling one does not
		// clear its line.
		if(!IsRemoteControlled)
		{
			ReInit();
		}
	}

	public void RemoteReset()
	{
		ReInit ();
	}

	protected override void ReInit()
	{
		Profiler.Instance.LogMethodStart(string.Empty);

		base.ReInit();

		// Initialize Line. 
		Line.LineColor = LineColor;
		Line.Thickness = LineThickness;

		float recttransformWidth = rectTransform.rect.width;
		float recttransformHeight = rectTransform.rect.height;
		Line.Reset(recttransformWidth, recttransformHeight);

		Profiler.Instance.LogMethodEnd(string.Empty);
	}

	public override void OnPointerDown (Vector2 position)
	{
		Vector2 uiPosition = Vector2.zero;
		if(GetPositionInEditor(position, out uiPosition))
		{
			base.OnPointerDown(position);

			bool addedPoint = AddPointToStrokeIfAllowed(uiPosition);

			// The press time is recorded only when the press lies inside the editor.
			timeOfCursorDown = Time.time;
		}
	}

	public override void OnDrag(Vector2 position)
	{
		if(!ValidateDrag(position))
		{
			return;
		}

		Profiler.Instance.LogMethodStart(string.Empty);

		base.OnDrag(position);

		// A single point means the press has not yet grown into a stroke; holding it past the
		// threshold announces it as in progress.
		if(Line.CVPoints.Count == 1)
		{
			float timeSelectedButStillHeld = Time.time - timeOfCursorDown;
			if(timeSelectedButStillHeld > MINIMUM_HOLD_FOR_START_OF_STROKE)
			{
				NotifyStrokeInProgress(true);
			}
		}
		
		Vector2 uiPosition = Vector2.zero;
		// Notifies only when the new point was accepted, so moves shorter than
		// MinDistanceToAddToStroke raise no event.
		if(GetPositionInEditor(position, out uiPosition) && AddPointToStrokeIfAllowed(uiPosition))
		{
			NotifyStrokeInProgress();
		}

		Profiler.Instance.LogMethodEnd(string.Empty);
	}

	public override void OnPointerUp (Vector2 position)
	{
		base.OnPointerUp(position);

		Profiler.Instance.LogMethodStart(string.Empty);

		// A single point released within the threshold is also announced, before the release point
		// is added.
		if(Line.CVPoints.Count == 1)
		{
			float timeSelectedWithoutBeingHeld = Time.time - timeOfCursorDown;
			if(timeSelectedWithoutBeingHeld <= MINIMUM_HOLD_FOR_START_OF_STROKE)
			{
				NotifyStrokeInProgress(true);
			}
		}

		Vector2 position_;
		if (GetPositionInEditor (position, out position_)) 
		{
			// The release point is added first so the published stroke includes it.
			AddPointToStrokeIfAllowed(position_);

			List<OpenCVForUnity.Point> points = TranslatePointsToMatCoordinates(this.Line.CVPoints);
			PaintStroke stroke = new PaintStroke(points, this.StrokeType);

			float timeSelectedWithoutBeingHeld = Time.time - timeOfCursorDown;
			float farthestPointFromStartOfStroke = FurthestPointFromInitialPointInStroke(points);

			// Example: released after 0.5 s with every point within 10 pixels of the first, this
			// is a tap for OnPointSelected; held 2 s or spread 40 pixels, it becomes a completed
			// stroke. With no OnPointSelected listener a tap also goes to OnStrokeAdded.
			if(timeSelectedWithoutBeingHeld <= MINIMUM_HOLD_FOR_START_OF_STROKE && 
				farthestPointFromStartOfStroke < MAXIMUM_DISTANCE_TO_COUNT_TAP_ON_POINTER_UP && OnPointSelected != null)
			{
				OnPointSelected(stroke);
			}
			else if(OnStrokeAdded != null && Line.CVPoints.Count > 0)
			{
				OnStrokeAdded(stroke, ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication);
			}

			// When persisting, only the point list is cleared instead of calling ReInit.
			if(PersistStrokesOnScreen)
			{
				Line.CVPoints.Clear();
			}
			else
			{
				ReInit();
			}
		}

		Profiler.Instance.LogMethodEnd(string.Empty);
	}

	private float FurthestPointFromInitialPointInStroke(List<OpenCVForUnity.Point> strokePoints)
	{
		// With fewer than two points the spread is 0, which the tap rule counts as a tap.
		if(strokePoints.Count < 2)
		{
			return 0f;
		}

		OpenCVForUnity.Point initialPoint = strokePoints[0];
		// Always replaced inside the loop, since at least one later point exists here.
		double maxDistance = double.MinValue;
		for(int i = 1; i < strokePoints.Count; i++)
		{
			OpenCVForUnity.Point ithPoint = strokePoints[i];
			double ithDistance = PointExtension.magnitude(PointExtension.minus(initialPoint, ithPoint));
			if(ithDistance > maxDistance)
			{
				maxDistance = ithDistance;
			}
		}

		return (float)maxDistance;
	}

	// Returns false if the point wasn't added because it was too close to the last saved point and
	// therefore wouldn't be recognizable as a new point once scaled.
	protected virtual bool AddPointToStrokeIfAllowed(Vector3 uiPoint)
	{
		Profiler.Instance.LogMethodStart(string.Empty);

		bool pointIsEligible = false;

		// The first two points are accepted without the eligibility delegate or distance check.
		if(Line.CVPoints.Count < 2)
		{
			pointIsEligible = true;
		}
		else
		{
			var grab_a = new Point((double) uiPoint.x, (double) uiPoint.y);
			var grab_a_cv = TranslatePointToMatCoordinates(grab_a);
			// Eligibility is judged in mat coordinates, but the distance from the last point in UI
			// coordinates; with no delegate no third or later point is added.
			if (this.PointEligibilityDelegate != null && this.PointEligibilityDelegate.PointIsOverEligibleArea(grab_a_cv))
			{
				Point grab_b = Line.CVPoints[Line.CVPoints.Count - 1];
				var delta = new Point(grab_b.x - grab_a.x, grab_b.y - grab_a.y);
				float distance_between_points = Mathf.Sqrt((float)(delta.x * delta.x + delta.y * delta.y));
				// Example: last point (100,100), new point (110,110): distance about 14.1, not
				// above 15, so it is rejected.
				if (distance_between_points > MinDistanceToAddToStroke)
				{
					pointIsEligible = this.PointEligibilityDelegate.PointIsEligibleForAdditionToStroke(grab_a_cv);
				}
			}
		}

		if(pointIsEligible)
		{
			this.Line.AddUIPoint(uiPoint);
		}

		Profiler.Instance.LogMethodEnd(string.Empty);

		return pointIsEligible;
	}

	/// <summary>
	/// Returns the smallest UI-space distance from point to any line point and sets its index; with
	/// an empty line it returns Infinity and the index equals Count.
	/// </summary>
	private float ClosestDistanceToExistingPointFromPoint(OpenCVForUnity.Point point, out int closestPointIndex)
	{
		Profiler.Instance.LogMethodStart(string.Empty);

		float closestDistance = Mathf.Infinity;
		closestPointIndex = Line.CVPoints.Count;

		for (int i = 0; i < Line.CVPoints.Count; ++i) 
		{
			var point_a = Line.CVPoints[i];
			var delta = new Point(point_a.x - point.x, point_a.y - point.y);
			float distance = Mathf.Sqrt((float)(delta.x * delta.x + delta.y * delta.y));
			if (distance < closestDistance)
			{
				closestPointIndex = i;
				closestDistance = distance;
			}
		}

		Profiler.Instance.LogMethodEnd(string.Empty);
		
		return closestDistance;
	}

	private Scalar ColorToScalar(Color c)
	{
		// Maps Unity's 0 to 1 channels onto 0 to 255, e.g. 0.5 becomes 127.5.
		return new Scalar(c.r * 255, c.g * 255, c.b * 255, c.a * 255);
	}

	private void NotifyStrokeInProgress(bool regenerateFloodFill = false)
	{
		// Nothing is published for an empty line or when no listener is attached.
		if(OnStrokeInProgress != null && Line.CVPoints.Count > 0)
		{
			Profiler.Instance.LogMethodStart(string.Empty);

			List<OpenCVForUnity.Point> points = TranslatePointsToMatCoordinates(this.Line.CVPoints);
			PaintStroke stroke = new PaintStroke(points, this.StrokeType);
			OnStrokeInProgress(stroke, ProjectEditor.Instance.CurrentlySelectedSurfaceTreatmentApplication);

			Profiler.Instance.LogMethodEnd(string.Empty);
		}
	}

	public List<OpenCVForUnity.Point> TranslatePointsToMatCoordinates(List<OpenCVForUnity.Point> cvPoints)
	{
		List<OpenCVForUnity.Point> translatedPoints = new List<Point>(cvPoints.Count);
		foreach(OpenCVForUnity.Point pointToScale in cvPoints)
		{
			OpenCVForUnity.Point translatedPoint = TranslatePointToMatCoordinates(pointToScale);
			translatedPoints.Add(translatedPoint);
		}

		return translatedPoints;
	}

	public OpenCVForUnity.Point TranslatePointToMatCoordinates(OpenCVForUnity.Point cvPoint)
	{
		float recttransformWidth = rectTransform.rect.width;
		float recttransformHeight = rectTransform.rect.height;

		float referenceWidth = ReferenceImage.texture.width;
		float referenceHeight = ReferenceImage.texture.height;

		// Scales x from rect width to texture width and flips y so that 0 is at the top. Example:
		// rect 400x300, texture 800x600, point (100,50) maps to (200,500).
		return new OpenCVForUnity.Point((cvPoint.x / recttransformWidth) * referenceWidth, 
			(rectTransform.rect.height - cvPoint.y) / recttransformHeight * referenceHeight);
	}
}
