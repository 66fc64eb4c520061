/*
 * Extends the drawing board so that each stroke change is copied onto a second, remotely
 * controlled board shown inside a magnifier. After each validated base pointer handler runs, the
 * stroke's CVPoints list is assigned to MagnifiedDrawingBoard's line, and each point offered to
 * the stroke moves the magnifier's focus. The magnifier is reinitialized on ReInit and whenever
 * the undo stacks change, using the output and room images for subtract strokes, and otherwise the
 * output image if it has content or else the room image.
 */
using UnityEngine;
using IO.Swagger.Model;
using UnityEngine.UI;

using OpenCVForUnity;

public class DrawingBoardTool : DrawingboardComponent 
{
	public MagnifyingGlass Magnifier;
	public DrawingboardComponent MagnifiedDrawingBoard;

	protected override void ReInit ()
	{
		base.ReInit ();

		InitializeMagnifier();
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();

		Magnifier.Deinitialize();
		UndoManager.OnUndoStacksChanged -= HandleUndoStacksChanged;
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		UndoManager.OnUndoStacksChanged += HandleUndoStacksChanged;
	}


	private void HandleUndoStacksChanged (int undoCount, int redoCount)
	{
		InitializeMagnifier();
	}

	private void InitializeMagnifier()
	{
		// Marked remote-controlled before the reset so its own OnEnable skips ReInit and only this
		// call resets it.
		MagnifiedDrawingBoard.IsRemoteControlled = true;
		MagnifiedDrawingBoard.RemoteReset();
		if(StrokeType == PaintStroke.StrokeType.Subtract)
		{
			Magnifier.Initialize(ProjectEditor.Instance.OutputImage, ProjectEditor.Instance.RoomImage);
		}
		else
		{
			if(!ProjectEditor.Instance.OutputImageIsEmpty)
			{
				Magnifier.Initialize(ProjectEditor.Instance.OutputImage, sourceImage2: null);
			}
			else
			{
				Magnifier.Initialize(ProjectEditor.Instance.RoomImage, sourceImage2: null);
			}
		}

		Magnifier.Hide();
	}

	public override void OnPointerDown(Vector2 position)
	{
		if(base.ValidatePointerDown(position))
		{
			base.OnPointerDown(position);

			MagnifiedDrawingBoard.Line.CVPoints = Line.CVPoints;
		}
	}

	public override void OnDrag(Vector2 position)
	{
		if(ValidateDrag(position))
		{
			base.OnDrag(position);

			MagnifiedDrawingBoard.Line.CVPoints = Line.CVPoints;
		}
	}

	/// <summary>
	/// Calls the base handler directly, skipping ValidatePointerUp, the magnifier sync and Hide
	/// done in OnPointerUp.
	/// </summary>
	public void SimulatePointerUp(Vector2 position)
	{
		base.OnPointerUp(position);
	}

	public override void OnPointerUp(Vector2 position)
	{
		if(base.ValidatePointerUp(position))
		{
			base.OnPointerUp(position);

			MagnifiedDrawingBoard.Line.CVPoints = Line.CVPoints;
			Magnifier.Hide();
		}
	}

	protected override bool AddPointToStrokeIfAllowed(Vector3 uiPoint)
	{
		bool addedPoint = base.AddPointToStrokeIfAllowed(uiPoint);
		MagnifiedDrawingBoard.Line.CVPoints = Line.CVPoints;

		Vector2 normalizedUIPoint;
		normalizedUIPoint = new Vector2();
		// Focus gets coordinates relative to the rect size; for example x 150 on a 300-wide rect
		// gives 0.5.
		normalizedUIPoint.x = uiPoint.x / rectTransform.rect.width;
		normalizedUIPoint.y = uiPoint.y / rectTransform.rect.height;
		Magnifier.Focus(normalizedUIPoint, 0.2f);

		return addedPoint;
	}
}
