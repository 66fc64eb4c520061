using OpenCVForUnity;
using System.Collections.Generic;
using UnityEngine;

/**
 * METHODS: static factories to build various procedures with various modifiers/operations (really the workhorse of the RoomSeampMatch strategies)
 */
public class RoomMatchProcedureFactory
{
	public RoomMatchProcedureFactory ()
	{
	}

	//https://en.wikipedia.org/wiki/Coordinate_descent

	//static count and adjust params
	public const int MAX_LOOP_COUNT = 12;
	public const int YAW_SLOPE_ITERS_TOTAL = 10000;
	public const int PUSH_INTERSECT_ITERS_TOTAL = 5000;
	/// <summary>
	/// With these values yaw procedures get 10000 / 100 = 100 steps and push procedures get 5000 /
	/// 100 = 50 steps.
	/// </summary>
	public const int ITERS_PER_STEP = 100; //should be less than the ITERS_TOTAL for each ***NOTE: layer this tune/overwrites

	//yaw/pitch values in DEGREES or normalized not radians
	//param that defines how much a yaw changes per THOUSAND iterations
	public const float YAW_PER_ITER = 0.035f;

	//how far/much the room keeps being pushed open to find a real solution - higher/larger is a longer process
	public const float PUSH_PER_ITER = 0.65f;  

	//MAIN FACTORY METHODS

	public static List<RoomMatchProcedure> NewCornerMatchProcedure(SurfaceManager backSurface, SurfaceManager sideSurface, 
	                                                               SurfaceManager planeSurface, RoomSeamProxy edgeProxy, 
	                                                               Point screenPoint, Vector2 dimensions)
	{
		// With these six arguments this resolves to the protected seven-parameter overload, and
		// nameIndx is 0. The corner matcher is built once and wrapped in a single-element list.
		return new List<RoomMatchProcedure>() { 
			NewCornerMatchProcedure(backSurface,sideSurface,planeSurface,edgeProxy,screenPoint,dimensions,0) 
		};
	}

	public static List<RoomMatchProcedure> NewPushSurfaceToValidPositionProcedure(
		ImageSeam seam, 
		RoomSeamProxy proxy,
		Vector2 dimensions,
		SurfaceManager targetSurface)
	{
		var procedures = new List<RoomMatchProcedure>();
		
		//seam intersection
		var termCondition = new SurfaceCameraValidationTerminationCondition(seam,proxy,dimensions,targetSurface);            
		// Stops on camera validation of the target surface, not on seam intersection. This differs
		// from NewPushSurfaceToHideSeamProcedure only in its condition and name.
		var modifier = new SurfacePushOutModifier(
			termCondition,
			targetSurface.surfaceType,
			PUSH_PER_ITER);
			procedures.Add(new RoomMatchProcedure (PUSH_INTERSECT_ITERS_TOTAL, ITERS_PER_STEP, modifier, 
				seam.Code.ToString() + " PUSH-TILL-VALID"));
			
			
		return procedures;
	}

	public static List<RoomMatchProcedure> NewPushSurfaceToHideSeamProcedure(
		ImageSeam seam, 
		RoomSeamProxy proxy,
		Vector2 dimensions,
		SurfaceManager targetSurface)
	{
		var procedures = new List<RoomMatchProcedure>();

		//seam intersection
		var termCondition = new SeamOffscreenTerminationCondition(seam,proxy,dimensions);            
		var modifier = new SurfacePushOutModifier(
			termCondition,
			targetSurface.surfaceType,
			PUSH_PER_ITER);
		procedures.Add(new RoomMatchProcedure (PUSH_INTERSECT_ITERS_TOTAL, ITERS_PER_STEP, modifier, 
		                                       seam.Code.ToString() + " PUSH-TILL-SEAM-HIDDEN"));
		
		
		return procedures;
	}

	public static List<RoomMatchProcedure> NewPushToIntersectPointProcedure(
		ImageSeam seam, 
		RoomSeamProxy proxy,
		Vector2 dimensions,
		SurfaceManager.SurfaceType targetSurface,
		PhotoMatchEnums.PointSelector selector,
		PhotoMatchEnums.Dimension significantDimenion)
	{
		var procedures = new List<RoomMatchProcedure>();
		
		//seam intersection
		var termCondition = new PointIntersectTerminationCondition(seam,proxy,dimensions,selector,significantDimenion);            
		// The surface to move is passed in directly here. PushToIntersectModifier instead derives
		// it from the seam code.
		var modifier = new SurfacePositionModifier(
			termCondition,
			targetSurface,
			PUSH_PER_ITER);
			procedures.Add(new RoomMatchProcedure (PUSH_INTERSECT_ITERS_TOTAL, ITERS_PER_STEP, modifier, 
				seam.Code.ToString() + " PUSH-2-POINT"));
			
			
		return procedures;
	}

	public static List<RoomMatchProcedure> NewRotateAroundEdgeProcedure(ImageSeam seam, RoomSeamProxy proxy, 
	                                                                    Vector2 dimensions, EdgeType.EdgeCode fulcrum)
	{
		var procedures = new List<RoomMatchProcedure>();

		//seam angle
		var termCondition = new AngleMinimizeTerminationCondition(seam,proxy,dimensions);
		// Turns the room about the fulcrum edge instead of yawing the camera, but it still uses
		// the yaw step size and the yaw iteration budget.
		var modifier = new RoomEdgeRotateModifier(termCondition, fulcrum, YAW_PER_ITER);    
		procedures.Add(new RoomMatchProcedure (YAW_SLOPE_ITERS_TOTAL, ITERS_PER_STEP, modifier, seam.Code.ToString() + " Room-Rotate"));
	
		return procedures;

	}

	//Yaw to match seam angle (for instead when the tops don't match like with the side-corners and floor guide
	public static List<RoomMatchProcedure> NewPureYawToMatchAngleProcedure(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions)
	{
		// Uses name index -1, the same marker used for passes that run outside a loop.
		return new List<RoomMatchProcedure>() { YawToAngleModifier(seam,proxy,dimensions,-1) };
	}

	//METHODS used in calling based on options/strategy needed

	public static List<RoomMatchProcedure> NewYawWithFixedCornerProcedures(SurfaceManager backSurface, SurfaceManager sideSurface, SurfaceManager planeSurface,
		ImageSeam floorseam, RoomSeamProxy edgeProxy, Point screenPoint, Vector2 dimensions, int loopCount = 6)
	{
		var procedures = new List<RoomMatchProcedure>();

		if (loopCount > MAX_LOOP_COUNT) {
			Debug.LogWarning("::NewYawWithFixedCornerProcedures Request for higher loop count than supported " + loopCount + " will use: " + MAX_LOOP_COUNT);
			loopCount = MAX_LOOP_COUNT;
		}

		//FOR this to work seams needs to be calculated twice because corner is changed each iteration
		var nullCondition = new NullRoomOperationCondition ();

		// The corner matcher is given a null condition. Only the yaw modifier below carries the
		// floor-seam angle condition.
		var cornerMatchModifier = new CornerMatchProcedure(nullCondition,backSurface,sideSurface,planeSurface,edgeProxy,screenPoint,dimensions);

		//seam angle
		var termCondition = new AngleMinimizeTerminationCondition(floorseam,edgeProxy,dimensions);
		var modifier = new RoomCameraYawModifier(termCondition, YAW_PER_ITER);    

		//HACK to treat as single procedure
		List<AbstractRoomBoxModifier> modifierList = new List<AbstractRoomBoxModifier>()
		{
			cornerMatchModifier,
			modifier
		};

		// The modifier list puts the corner matcher ahead of the yaw modifier, so the corner is
		// fitted again before each yaw adjustment. The composite uses the yaw iteration budget,
		// 10000 total in steps of 100.
		var compositeProc = new CompositeRoomMatchProcedure(modifierList,YAW_SLOPE_ITERS_TOTAL,ITERS_PER_STEP,"CompositeYaw");
		procedures.Add(compositeProc); 

		return procedures;
	}


	//called for backwall or ceiling positioned via FRONT image of FLOOR
	public static List<RoomMatchProcedure> NewYawSlopeMatchProcedures(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions, int loopCount = 3)
	{
		var procedures = new List<RoomMatchProcedure>();

		if (loopCount > MAX_LOOP_COUNT) {
			Debug.LogWarning("::NewYawSlopeMatchProcedures Request for higher loop count than supported " + loopCount + " will use: " + MAX_LOOP_COUNT);
			loopCount = MAX_LOOP_COUNT;
		}

		// loopCount is already clamped to MAX_LOOP_COUNT. Each pass is named by its index, so
		// loopCount 3 gives names ending in :0, :1 and :2. Zero or a negative count returns an
		// empty list.
		for (int i=0; i<loopCount; i++) {
			procedures.Add(YawToAngleModifier(seam,proxy,dimensions,i));
		}

		return procedures;
	}

	/// <summary>
	/// Builds 3 + 4 × loopCount procedures: three warm-up passes named with -1, then one
	/// yaw-to-end-point/push pair per loop, then one yaw-to-angle/push pair per loop. The default
	/// of 6 gives 27 procedures, and the clamped maximum of 12 gives 51. A loopCount of zero or
	/// less leaves only the three warm-up passes.
	/// </summary>
	public static List<RoomMatchProcedure> NewYawSlopePushIntersectProcedures(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions, int loopCount = 6)
	{
		var procedures = new List<RoomMatchProcedure>();
		
		if (loopCount > MAX_LOOP_COUNT) {
			Debug.LogWarning("::NewYawSlopePushIntersectProcedures Request for higher loop count than supported " + loopCount + " will use: " + MAX_LOOP_COUNT);
			loopCount = MAX_LOOP_COUNT;
		}

		// These warm-up passes use index -1 so their names differ from the looped passes that
		// follow.
		procedures.Add(YawToEndPtModifier(seam,proxy,dimensions,-1));
		procedures.Add(PushToIntersectModifier(seam,proxy,dimensions,-1));

		//HACK:: to speed things up we'll match the angle first
		procedures.Add(YawToAngleModifier(seam,proxy,dimensions,-1));

		//BOTH PASSES
		for (int i=0; i<loopCount; i++) {
			procedures.Add(YawToEndPtModifier(seam,proxy,dimensions,i));
			procedures.Add(PushToIntersectModifier(seam,proxy,dimensions,i));
		}

		for (int i=0; i<loopCount; i++) {
			procedures.Add(YawToAngleModifier(seam,proxy,dimensions,i));
			procedures.Add(PushToIntersectModifier(seam,proxy,dimensions,i));
		}
		
		return procedures;
	}

	//called for PLANES to match them up with their seams OR if we're just tweaking an already positioned room?
	/**
	 * @arg 'forceSurface' : optional sting that forces/overrides defintion of which plane/wall to project
	 */
	public static List<RoomMatchProcedure> NewPushToIntersectProcedure(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions, int loopCount = 1, 
	                                                                   SurfaceManager.SurfaceType forceSurface = SurfaceManager.SurfaceType.NONE)
	{
		var procedures = new List<RoomMatchProcedure>();
		
		if (loopCount > MAX_LOOP_COUNT) {
			Debug.LogWarning("::NewYawSlopePushIntersectProcedures Request for higher loop count than supported " + loopCount + " will use: " + MAX_LOOP_COUNT);
			loopCount = MAX_LOOP_COUNT;
		}

		// Every pass pushes the same surface, so a forced surface applies to all loopCount
		// procedures alike.
		for (int i=0; i<loopCount; i++) {
			procedures.Add(PushToIntersectModifier(seam,proxy,dimensions,i,forceSurface));
		}
		
		return procedures;
	}

	//similar to NewPushToIntersectProcedure but it yaws to find all intersects up to the desired loopcount
	public static List<RoomMatchProcedure> NewYawToIntersectProcedure(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions, int loopCount = 1)
	{
		var procedures = new List<RoomMatchProcedure>();
		
		if (loopCount > MAX_LOOP_COUNT) {
			Debug.LogWarning("::NewYawSlopePushIntersectProcedures Request for higher loop count than supported " + loopCount + " will use: " + MAX_LOOP_COUNT);
			loopCount = MAX_LOOP_COUNT;
		}
		
		for (int i=0; i<loopCount; i++) {
			procedures.Add(YawToIntersectModifier(seam,proxy,dimensions,i));
		}
		
		return procedures;
	}

	//END MAIN FACTORY METHODS
	//----------------------

	protected static RoomMatchProcedure YawToEndPtModifier(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions, int nameIndx)
	{
		var termCondition = new EndPointDistanceMinimizeTerminationCondition(seam,proxy,dimensions);
		var modifier = new RoomCameraYawModifier(termCondition, YAW_PER_ITER);    
		return new RoomMatchProcedure (YAW_SLOPE_ITERS_TOTAL, ITERS_PER_STEP, modifier, seam.Code.ToString() + " YAW-SLOPE:" + nameIndx);
	}

	/**
	 * this is a callback that operates BETWEEN each iteration of the optimization loop - specifically for the match corners procedure - 
	 * basically it just computes again with the origin now in a new position
	 */
	//HELPER METHODS ---------------------
	protected static RoomMatchProcedure NewCornerMatchProcedure(SurfaceManager backSurface, SurfaceManager sideSurface, 
	                                                            SurfaceManager planeSurface, RoomSeamProxy edgeProxy, 
	                                                            Point screenPoint, Vector2 dimensions, int nameIndx = 0)
	{
		var nullCondition = new NullRoomOperationCondition ();

		var modifier = new CornerMatchProcedure(nullCondition,backSurface,sideSurface,planeSurface,edgeProxy,screenPoint,dimensions);

		// Uses a budget of 2 iterations taken 1 at a time, so the corner is recomputed for the
		// current origin rather than searched for. The name comes from the plane surface, not from
		// a seam code.
		return new RoomMatchProcedure(2, 1, modifier, planeSurface.surfaceType.ToString() + " Corner Matcher-" + nameIndx);
	}

	protected static RoomMatchProcedure YawToAngleModifier(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions, int nameIndx)
	{
		var termCondition = new AngleMinimizeTerminationCondition(seam,proxy,dimensions);
		var modifier = new RoomCameraYawModifier(termCondition, YAW_PER_ITER);    
		return new RoomMatchProcedure (YAW_SLOPE_ITERS_TOTAL, ITERS_PER_STEP, modifier, seam.Code.ToString() + " YAW-SLOPE:" + nameIndx);
	}

	protected static RoomMatchProcedure PushToIntersectModifier(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions, int nameIndx, 
	                                                            SurfaceManager.SurfaceType forceSurface = SurfaceManager.SurfaceType.NONE)
	{
		//seam intersection
		var termCondition = new SeamIntersectionTerminationCondition(seam,proxy,dimensions);

		//allow for override to the surface that gets pushed
		var surfaceType = (forceSurface == SurfaceManager.SurfaceType.NONE) ? EdgeCodeToPushPullSurface(seam.Code) : forceSurface;
			
		// surfaceType can still be NONE here. That happens when no override is given and the seam
		// code is not one of the eight mapped in EdgeCodeToPushPullSurface.
		var modifier = new SurfacePositionModifier(
			termCondition,
			surfaceType,
			PUSH_PER_ITER);
		return new RoomMatchProcedure (PUSH_INTERSECT_ITERS_TOTAL, ITERS_PER_STEP, modifier, 
		                               seam.Code.ToString() + " PUSH-INTERSECT:" + nameIndx);
	}

	protected static RoomMatchProcedure YawToIntersectModifier(ImageSeam seam, RoomSeamProxy proxy, Vector2 dimensions, int nameIndx)
	{
		//seam intersection
		var termCondition = new SeamIntersectionTerminationCondition(seam,proxy,dimensions);
		var modifier = new RoomCameraYawModifier(termCondition, YAW_PER_ITER);    
		return new RoomMatchProcedure (YAW_SLOPE_ITERS_TOTAL, ITERS_PER_STEP, modifier, seam.Code.ToString() + " YAW-INTERESECT:" + nameIndx);
	}


	//HELPER METHODS (static general) ---------------------

	protected static SurfaceManager.SurfaceType EdgeCodeToPushPullSurface ( EdgeType.EdgeCode code ) 
	{
		switch (code) {
		case EdgeType.EdgeCode.BackCeiling : return SurfaceManager.SurfaceType.CEILING;

		//where a seamless floor is concerned the seam code is really irrellevant - the Back wall should ALWAYS be the one that moves floor to match
		case EdgeType.EdgeCode.BackFloor : return SurfaceManager.SurfaceType.BACKWALL;

		// A side-to-back seam is matched by moving the side wall it belongs to.
		case EdgeType.EdgeCode.LeftBack : return SurfaceManager.SurfaceType.LEFTWALL;
		case EdgeType.EdgeCode.RightBack : return SurfaceManager.SurfaceType.RIGHTWALL;
			
		//hack attempt to optimize speedify of eave phase
		//these might be issue because the distance between these corners is so small (less than 20% of total 
		//model width in 3d ) that the difference is basically arbitrary - the entire floor is just compressed
		case EdgeType.EdgeCode.LeftFloor : return SurfaceManager.SurfaceType.LEFTWALL; 
		case EdgeType.EdgeCode.RightFloor : return SurfaceManager.SurfaceType.RIGHTWALL;
		// Ceiling corners map to the side walls, just like the floor corners above.
		case EdgeType.EdgeCode.LeftCeiling : return SurfaceManager.SurfaceType.LEFTWALL;
		case EdgeType.EdgeCode.RightCeiling : return SurfaceManager.SurfaceType.RIGHTWALL;

		// Any other code maps to NONE. Callers that need a definite surface must pass
		// forceSurface.
		default : return SurfaceManager.SurfaceType.NONE;
		}
	}

}
