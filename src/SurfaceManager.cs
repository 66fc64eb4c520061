/*
 * Controls one room surface (a floor, ceiling or wall plane). It swaps between its own default and
 * grid materials, shows or hides its move widget, and moves the plane along its single axis. Every
 * move goes through ApplyMovementToSurface, which shifts the plane. It then calls
 * HandleMoveAdjacentSurfaces, which re-centres and resizes each adjacent plane and refreshes their
 * texture tiling and the back wall's rotation widgets. When a Validator is set, a rejected move is
 * undone by applying the negated delta. Sensor visibility is stored and re-broadcast through the
 * static OnSurfaceVisibilityChanged, together with a probe move that tells listeners whether the
 * surface can move.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;

public class SurfaceManager : MonoBehaviour {

	public Material SelectedMaterialSource;
	public Material DefaultMaterialSource;
	
	/// <summary>
	/// Unity's built-in plane mesh spans 10 units at scale 1, so a localScale change of 0.1 equals
	/// a 1-unit change in size; the adjacency and tiling math below rely on this ratio.
	/// </summary>
	public const float UNITY_PLANEUNITS_PER_SCENE_UNIT = 10f;
	/// <summary>
	/// Size of one grid tile; UpdateTextureScale divides the surface's width in centimetres by it
	/// to get the tile count.
	/// </summary>
	public const float GRID_UNIT_SIZE_IN_CM = 30.48f;

	private Material defaultMaterial;
	private Material selectedMaterial;
	/// <summary>
	/// The source material is cloned on first use, so alpha and texture-scale changes land on this
	/// surface's own copy and not on the shared asset or on other surfaces.
	/// </summary>
	protected Material DefaultMaterial {
		get {
			if (defaultMaterial == null) {
				defaultMaterial = (Material) Instantiate(DefaultMaterialSource);
			}
			return defaultMaterial;
		}
	}
	protected Material SelectedMaterial {
		get {
			if (selectedMaterial == null) {
				selectedMaterial = (Material) Instantiate(SelectedMaterialSource);
			}
			return selectedMaterial;
		}
	}
	
	public enum SurfaceType {
		NONE,
		FLOOR,
		LEFTWALL,
		RIGHTWALL,
		BACKWALL,
		CEILING,
		FRONTWALL
	};
	
	/// <summary>
	/// isMoveable reports whether a one-unit probe push-pull passed the validator when visibility
	/// changed.
	/// </summary>
	public delegate void SurfaceVisibilityChanged (SurfaceType type, bool isVisible, bool isMoveable);
	/// <summary>
	/// Static, so one subscriber hears every surface's visibility changes, told apart by the
	/// SurfaceType argument.
	/// </summary>
	public static SurfaceVisibilityChanged OnSurfaceVisibilityChanged = null;
	
	
	public SurfaceType surfaceType;
	public VisibilitySensor Sensor;
	
	/// <summary>
	/// Surfaces whose position and scale follow this one when it moves; HandleMoveAdjacentSurfaces
	/// loops over it without a null check, so it must be assigned, though it may be empty.
	/// </summary>
	public SurfaceManager[] adjacentSurfaces;
	public SurfaceManager [] Adjacents {
		get { return adjacentSurfaces; }
	}
	
	public SurfaceType Surface {
		get { return surfaceType; }
	}
	
	/// <summary>
	/// Consulted after each tentative move; when ValidateMove returns false, the move is reverted.
	/// </summary>
	private IMovementConstraintDelegate validator;
	public IMovementConstraintDelegate Validator {
		get { return validator; }
		set {
			validator = value;
		}
	}
	
	/// <summary>
	/// Last state reported by the sensor or computed by UpdateInitialVisibility.
	/// </summary>
	private bool isSensorVisible = false;
	public bool IsSurfaceSensorVisible {
		get {
			return isSensorVisible;
		}
	}
	
	private Collider myCollider;
	internal Collider MyCollider { 
		get {
			if (myCollider == null) {
				myCollider = gameObject.GetComponent<Collider> ();
			}
			return myCollider;
		}
	}
	public MoveWidget MoveWidget;
	public float MoveWidgetScaleFactor = 2;
	
	public Transform LeftRotationWidget;
	public Transform RightRotationWidget;
	public Transform LeftRotationWidgetProxy;
	public Transform RightRotationWidgetProxy;

	private TransformGesture gesture;
	
	/// <summary>
	/// Subscribes to the sensor and gives every surface except the front wall its default material.
	/// It also appends a running number to the object name so that duplicate names become distinct.
	/// </summary>
	void Start () {
		if (surfaceType == SurfaceType.NONE) {
			Debug.LogError ("SurfaceMover has unknown surface type");
		}
		if (Sensor != null) {
			Sensor.OnVisibilityChanged += HandleSurfaceVisibilityChanged;
		}
		
		if (surfaceType != SurfaceType.FRONTWALL) {
			UpdateMaterial (DefaultMaterial);
		}
		
		gameObject.name = gameObject.name + "-" + NextId().ToString ();
	}
	
	/// <summary>
	/// Static counter shared by all instances, starting at 0; numbers follow the order in which
	/// Start runs on each surface.
	/// </summary>
	protected static int incrementor = 0;
	protected static int NextId() {
		return incrementor++;
	}
	
	/// <summary>
	/// Changes only this surface's cloned default material; it shows on screen while that material
	/// is assigned.
	/// </summary>
	public void SetDefaultMaterialAlpha (float alpha) {
		Color col = DefaultMaterial.color;
		col.a = alpha;
		DefaultMaterial.color = col;
	}
	
	/// <summary>
	/// Unlike SetSurfaceSelectionState, this does not skip the front wall and does not notify the
	/// move widget.
	/// </summary>
	public void SetGridVisibility (bool show) {
		if (show) {
			UpdateMaterial (SelectedMaterial);
		}
		else {
			UpdateMaterial (DefaultMaterial);
		}
	}
	
	public void SetWidgetVisibility (bool show) {
		if (MoveWidget != null) {
			MoveWidget.gameObject.SetActive (show);
		}
	}
	
	public void ShowGridHideWidget() {
		SetGridVisibility(true);
		SetWidgetVisibility(false);
	}
	
	public void HideGridShowWidget () {
		SetGridVisibility(false);
		SetWidgetVisibility(true);
	}
	
	/// <summary>
	/// The front wall never changes material here, which matches Start never assigning it one.
	/// </summary>
	public void SetSurfaceSelectionState (bool state) {
		if (surfaceType == SurfaceType.FRONTWALL) return;
		if (state) {
			UpdateMaterial (SelectedMaterial);
			if (this.MoveWidget != null ) this.MoveWidget.Selected();
		} else {
			UpdateMaterial (DefaultMaterial);
			if (this.MoveWidget != null ) this.MoveWidget.Deselected();
		}
	}
	
	private Renderer myRenderer;
	private Renderer MyRenderer {
		get {
			if (myRenderer == null) {
				myRenderer = gameObject.GetComponent<Renderer> ();
			}
			return myRenderer;
		}
	}
	
	/// <summary>
	/// Unsubscribes so the sensor no longer calls into a destroyed surface.
	/// </summary>
	void OnDestroy () {
		if (Sensor != null) {
			Sensor.OnVisibilityChanged -= HandleSurfaceVisibilityChanged;
		}
	}
	
	/// <summary>
	/// The flag is stored even with no listener; the probe only runs when there is a subscriber.
	/// The probe calls RequestPushPullSurface with factor -1 and dontActuallyMove, which moves,
	/// asks the validator and moves back, so the surface ends where it started. A front wall always
	/// reports not moveable.
	/// </summary>
	private void HandleSurfaceVisibilityChanged (bool state) {
		isSensorVisible = state;
		if (OnSurfaceVisibilityChanged != null) {
			bool isMoveable = true;
			if (!RequestPushPullSurface (-1f, true, true)) {
				isMoveable = false;
			}
			OnSurfaceVisibilityChanged (surfaceType, state, isMoveable);
		}
	}
	
	public void PrintTransform (string prefix = "") {
	}
	
	/// <summary>
	/// Tests the sensor collider's world-space bounds against the frustum planes and sends the
	/// result through the same handler, so listeners hear the initial state. With no sensor, or no
	/// collider on it, the surface counts as visible and nothing is broadcast.
	/// </summary>
	public bool UpdateInitialVisibility (Plane [] frustrum) {
		if (Sensor != null) {
			Collider c = Sensor.gameObject.GetComponent<Collider> ();
			if (c != null) {
				isSensorVisible = GeometryUtility.TestPlanesAABB (frustrum, c.bounds);
				HandleSurfaceVisibilityChanged (isSensorVisible);
				return isSensorVisible;
			}
		}
		return true;
	}
	
	private void transformStartedHandler(object sender, System.EventArgs e) {
	}

	private void transformCompletedHandler(object sender, System.EventArgs e) {
	}
	
	public void EnableMoveWidget (bool enabled) {
		if (this.MoveWidget != null ) this.MoveWidget.gameObject.SetActive (enabled);
	}
	
	public void SetScaleAllowed (bool allowScaling) {
	}
	
	/// <summary>
	/// Makes a tentative move and, if the validator rejects it, applies the negated delta from the
	/// moved position, which also moves adjacent surfaces back. ApplyMovementToSurface uses only
	/// one component of delta, chosen by surface type.
	/// </summary>
	public void RequestMoveSurfaceByDelta (Vector2 delta) {
		Vector3 lastPosition = transform.localPosition;
		ApplyMovementToSurface(lastPosition, delta);
		
		Vector3 validPosition = transform.localPosition;
		if (Validator != null && !Validator.ValidateMove()) {
			ApplyMovementToSurface(validPosition, -1.0f * delta);
		}
	}
	
	/// <summary>
	/// Moves in world space without validation. The adjacency update compares local positions, so
	/// it measures the move in the parent's space.
	/// </summary>
	public void MoveSurfaceByDelta (Vector3 delta) {
		Vector3 lastPosition = transform.localPosition;
		Vector3 newPosition = transform.position + delta;
		transform.position = newPosition;
		HandleMoveAdjacentSurfaces (transform, lastPosition);
	}
	
	/// <summary>
	/// Maps factor to a one-axis delta: +factor on x for the right wall and -factor for the left,
	/// +factor on y for the ceiling and back wall and -factor for the floor. Returns false for the
	/// front wall or a rejected move and true otherwise. With dontActuallyMove the surface is
	/// always moved back, so the call works as a feasibility check. With validateMove false or no
	/// Validator, nothing is checked.
	/// </summary>
	public bool RequestPushPullSurface (float factor, bool validateMove=true, bool dontActuallyMove=false) {
		Vector2 delta = Vector2.zero;
		switch (surfaceType) {
		case SurfaceType.BACKWALL:
			delta.y = factor;
			break;
		case SurfaceType.CEILING:
			delta.y = factor;
			break;
		case SurfaceType.FLOOR:
			delta.y = -factor;
			break;
		case SurfaceType.LEFTWALL:
			delta.x = -factor;
			break;
		case SurfaceType.RIGHTWALL:
			delta.x = factor;
			break;
		case SurfaceType.FRONTWALL:
			return false;
		}
		
		// NONE leaves delta zero, and ApplyMovementToSurface then logs an error.
		Vector3 lastPosition = transform.localPosition;
		ApplyMovementToSurface(lastPosition, delta);
		
		// Position after the tentative move; reverting from here with the negated delta restores
		// the old position and rescales the adjacent surfaces back.
		Vector3 validPosition = transform.localPosition;
		
		if (Validator != null && validateMove) {
			bool valid = Validator.ValidateMove();
			if (!valid || dontActuallyMove) {
				ApplyMovementToSurface(validPosition, -1.0f * delta);
				return valid;
			}
		} else if (dontActuallyMove) {
			ApplyMovementToSurface(validPosition, -1.0f * delta);
		}
		
		return true;
	}
	
	/// <summary>
	/// Only one axis changes: x from delta.x for side walls, y from delta.y for floor and ceiling,
	/// and z from delta.y for back and front walls. lastLocalPosition plays no part in the move
	/// itself; it is the reference from which adjacent surfaces measure the distance moved.
	/// </summary>
	private void ApplyMovementToSurface (Vector3 lastLocalPosition, Vector2 delta) {
		if (IsLeftOrRightWall()) {
			transform.localPosition = new Vector3(transform.localPosition.x + delta.x, transform.localPosition.y, transform.localPosition.z);
		} else if (IsFloorOrCeiling()) {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + delta.y, transform.localPosition.z);
		} else if (IsBackOrFrontWall()) {
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + delta.y);
		} else {
			Debug.LogError ("surfaceManager has unknown surface type");
		}

		HandleMoveAdjacentSurfaces(transform, lastLocalPosition);
	}
	
	/// <summary>
	/// For each adjacent surface, the distance d moved along this surface's axis becomes a scale
	/// change of d/10 and a centre shift of d/2. The adjacent plane's edge at this surface
	/// therefore follows it while its far edge stays put. Example: the left wall moves from x = 0
	/// to x = -1, so the factor is -0.1; each adjacent surface shifts x by -0.5 and its scale.x
	/// grows by 0.1, making it 1 unit wider.
	/// </summary>
	public void HandleMoveAdjacentSurfaces (Transform newTransform, Vector3 lastPosition) {

		switch (surfaceType) {
		// Moving the left wall toward +x shrinks the adjacent surfaces' x scale, and moving it
		// toward -x grows it; the right wall case has the opposite sign.
		case SurfaceType.LEFTWALL:
			float Ldiff = newTransform.localPosition.x - lastPosition.x;
			float LadjustmentFactor = Ldiff / UNITY_PLANEUNITS_PER_SCENE_UNIT;
			foreach (SurfaceManager adjacent in adjacentSurfaces) {
				adjacent.transform.localPosition = new Vector3 (adjacent.transform.localPosition.x + LadjustmentFactor * UNITY_PLANEUNITS_PER_SCENE_UNIT * 0.5f,
				                                                adjacent.transform.localPosition.y,
				                                                adjacent.transform.localPosition.z);
				adjacent.transform.localScale = new Vector3 (adjacent.transform.localScale.x - LadjustmentFactor,
				                                             adjacent.transform.localScale.y,
				                                             adjacent.transform.localScale.z);
				adjacent.UpdateTextureScale();
				adjacent.MoveRotateWidgets();
			}
			break;
		case SurfaceType.RIGHTWALL:
			float Rdiff = newTransform.localPosition.x - lastPosition.x;
			float RadjustmentFactor = Rdiff / UNITY_PLANEUNITS_PER_SCENE_UNIT;
			foreach (SurfaceManager adjacent in adjacentSurfaces) {
				adjacent.transform.localPosition = new Vector3 (adjacent.transform.localPosition.x + RadjustmentFactor * UNITY_PLANEUNITS_PER_SCENE_UNIT * 0.5f,
				                                                adjacent.transform.localPosition.y,
				                                                adjacent.transform.localPosition.z);
				adjacent.transform.localScale = new Vector3 (adjacent.transform.localScale.x + RadjustmentFactor,
				                                             adjacent.transform.localScale.y,
				                                             adjacent.transform.localScale.z);
				adjacent.UpdateTextureScale();
				adjacent.MoveRotateWidgets();
			}
			break;
		// The floor shifts adjacent surfaces' y position but changes their local z scale,
		// subtracting the factor where the ceiling adds it.
		case SurfaceType.FLOOR:
			float Fdiff = newTransform.localPosition.y - lastPosition.y;
			float FadjustmentFactor = Fdiff / UNITY_PLANEUNITS_PER_SCENE_UNIT;
			foreach (SurfaceManager adjacent in adjacentSurfaces) {
				adjacent.transform.localPosition = new Vector3 (adjacent.transform.localPosition.x,
				                                                adjacent.transform.localPosition.y + FadjustmentFactor * UNITY_PLANEUNITS_PER_SCENE_UNIT * 0.5f,
				                                                adjacent.transform.localPosition.z);
				adjacent.transform.localScale = new Vector3 (adjacent.transform.localScale.x,
				                                             adjacent.transform.localScale.y,
				                                             adjacent.transform.localScale.z - FadjustmentFactor);
				adjacent.UpdateTextureScale();
				adjacent.MoveRotateWidgets();
			}			
			break;
		case SurfaceType.CEILING:
			float Cdiff = newTransform.localPosition.y - lastPosition.y;
			float CadjustmentFactor = Cdiff / UNITY_PLANEUNITS_PER_SCENE_UNIT;
			foreach (SurfaceManager adjacent in adjacentSurfaces) {
				adjacent.transform.localPosition = new Vector3 (adjacent.transform.localPosition.x,
				                                                adjacent.transform.localPosition.y + CadjustmentFactor * UNITY_PLANEUNITS_PER_SCENE_UNIT * 0.5f,
				                                                adjacent.transform.localPosition.z);
				adjacent.transform.localScale = new Vector3 (adjacent.transform.localScale.x,
				                                             adjacent.transform.localScale.y,
				                                             adjacent.transform.localScale.z + CadjustmentFactor);
				adjacent.UpdateTextureScale();
				adjacent.MoveRotateWidgets();
			}
			break;
		// Floor and ceiling neighbours stretch along local z and side walls along local x.
		// Afterwards this wall snaps its own rotation widgets, since only the back wall's
		// MoveRotateWidgets does anything.
		case SurfaceType.BACKWALL:
			float Bdiff = newTransform.localPosition.z - lastPosition.z;
			float BadjustmentFactor = Bdiff / UNITY_PLANEUNITS_PER_SCENE_UNIT;
			foreach (SurfaceManager adjacent in adjacentSurfaces) {
				adjacent.transform.localPosition = new Vector3 (adjacent.transform.localPosition.x,
				                                                adjacent.transform.localPosition.y,
				                                                adjacent.transform.localPosition.z + BadjustmentFactor * UNITY_PLANEUNITS_PER_SCENE_UNIT * 0.5f);
				if (adjacent.IsFloorOrCeiling()) {
					adjacent.transform.localScale = new Vector3 (adjacent.transform.localScale.x,
					                                             adjacent.transform.localScale.y,
					                                             adjacent.transform.localScale.z + BadjustmentFactor);
				} else {
					adjacent.transform.localScale = new Vector3 (adjacent.transform.localScale.x + BadjustmentFactor,
				                                             adjacent.transform.localScale.y,
				                                             adjacent.transform.localScale.z);
				}
				adjacent.UpdateTextureScale();
				adjacent.MoveRotateWidgets();
			}
			MoveRotateWidgets();
			break;
		// Same as the back wall with opposite scale signs, and no widget update for this surface
		// itself.
		case SurfaceType.FRONTWALL:
			float FWdiff = newTransform.localPosition.z - lastPosition.z;
			float FWadjustmentFactor = FWdiff / UNITY_PLANEUNITS_PER_SCENE_UNIT;
			foreach (SurfaceManager adjacent in adjacentSurfaces) {
				adjacent.transform.localPosition = new Vector3 (adjacent.transform.localPosition.x,
				                                                adjacent.transform.localPosition.y,
				                                                adjacent.transform.localPosition.z + FWadjustmentFactor * UNITY_PLANEUNITS_PER_SCENE_UNIT * 0.5f);
				if (adjacent.IsFloorOrCeiling()) {
					adjacent.transform.localScale = new Vector3 (adjacent.transform.localScale.x,
					                                             adjacent.transform.localScale.y,
					                                             adjacent.transform.localScale.z - FWadjustmentFactor);
				} else {
					adjacent.transform.localScale = new Vector3 (adjacent.transform.localScale.x - FWadjustmentFactor,
				                                             adjacent.transform.localScale.y,
				                                             adjacent.transform.localScale.z);
				}
				adjacent.UpdateTextureScale();
				adjacent.MoveRotateWidgets();
			}
			break;
		}
	}

	/// <summary>
	/// Centimetres per scene unit used for tiling; it stays 1 until UpdateTextureScale receives a
	/// positive coefficient, then keeps the last such value.
	/// </summary>
	float cmPerSceneUnit = 1f;

	/// <summary>
	/// Tiling on each of x and z is cm-per-unit × scale × 10 / 30.48, the number of grid tiles
	/// across the plane. Example: cmPerSceneUnit 100 and scale.x 0.5 give 500 / 30.48 ≈ 16.4 tiles.
	/// The result is written to whatever material the renderer currently shares.
	/// </summary>
	public void UpdateTextureScale (float coefficient = 0f) {
		if (coefficient > 0f) {
			cmPerSceneUnit = coefficient;
		}
		Vector2 newTextureScale = new Vector2(cmPerSceneUnit * transform.localScale.x * UNITY_PLANEUNITS_PER_SCENE_UNIT / GRID_UNIT_SIZE_IN_CM, cmPerSceneUnit * transform.localScale.z * UNITY_PLANEUNITS_PER_SCENE_UNIT / GRID_UNIT_SIZE_IN_CM);
		MyRenderer.sharedMaterial.mainTextureScale = newTextureScale;
	}

	/// <summary>
	/// Recomputes tiling after the swap because the default and selected copies each keep their own
	/// mainTextureScale.
	/// </summary>
	void UpdateMaterial(Material m) {
		if (MyRenderer != null) {
			MyRenderer.sharedMaterial = m;
			UpdateTextureScale();
		}
	}
	
	/// <summary>
	/// Snaps each assigned rotation widget to its proxy, which must then be assigned too; other
	/// surface types return at once.
	/// </summary>
	public void MoveRotateWidgets () {
		if (surfaceType == SurfaceType.BACKWALL) {
			if (LeftRotationWidget != null) {
				LeftRotationWidget.position = LeftRotationWidgetProxy.position;
			}
			if (RightRotationWidget != null) {
				RightRotationWidget.position = RightRotationWidgetProxy.position;
			}
		} else {
			return;
		}
	}

	public void ScaleSurfaceMaterial () {
		UpdateTextureScale ();
	}
	
	public bool IsLeftOrRightWall () {
		if (surfaceType == SurfaceType.LEFTWALL || surfaceType == SurfaceType.RIGHTWALL) {
			return true;
		}
		return false;
	}
	
	public bool IsFloorOrCeiling () {
		if (surfaceType == SurfaceType.FLOOR || surfaceType == SurfaceType.CEILING) {
			return true;
		}
		return false;		
	}
	
	public bool IsBackOrFrontWall () {
		if (surfaceType == SurfaceType.BACKWALL || surfaceType == SurfaceType.FRONTWALL) {
			return true;
		}
		return false;		
	}
	
	/// <summary>
	/// False when no move widget is assigned.
	/// </summary>
	public bool CheckMoveWidgetVisibility () {
		if (this.MoveWidget != null ){
			return this.MoveWidget.CheckVisibility();
		}
		return false;
	}
	
	/// <summary>
	/// Requires MoveWidget to be assigned, unlike the widget methods above that check for null.
	/// </summary>
	public void PositionWidget (Vector3 pos) {
		this.MoveWidget.PositionWidget(pos);
	}

	//Scales the move widget w.r.t the room
	public void ScaleMoveWidget () {
		// Divides 10 by the surface scale times the project's cm-to-scene-unit factor, so a bigger
		// surface or factor gives a smaller widget. Example: scale.x 2 and factor 0.5 give sx = 10
		// / 1 = 10.
		float roomSceneUnit = Singleton<ProjectEditor>.Instance.Projects.CurrentProject.DefaultView().GetCmToSceneUnit();
		
		float sx = UNITY_PLANEUNITS_PER_SCENE_UNIT/(transform.localScale.x * roomSceneUnit);
		float sz = UNITY_PLANEUNITS_PER_SCENE_UNIT/(transform.localScale.z * roomSceneUnit);

		if(this.MoveWidget!=null)
			this.MoveWidget.transform.localScale = new Vector3(sx,1,sz);
	}
	
	/// <summary>
	/// Requires MoveWidget to be assigned.
	/// </summary>
	public Vector3 MoveWidgetSizeWorldUnits() {
		return MoveWidget.Size();
	}
	
}
