/// <summary>
/// Pushes the surface out once when triggered
/// </summary>
public class SurfacePushOutModifier : AbstractRoomBoxModifier
{
	float moveStep;
	SurfaceManager.SurfaceType targetSurface;
    int moveDir = 1; // Move outwards

	public SurfacePushOutModifier(AbstractRoomBoxOperationTerminator condition, SurfaceManager.SurfaceType targetSurface, float step = 1f)
	: base(condition)
	{
		this.moveStep = step;
		this.targetSurface = targetSurface;
	}
    
	protected override AbstractRoomBoxOperationTerminator.TerminationCheckResult RunModifyOperation(RoomManager room)
	{
		// PreModify runs before the push and Check after it, so before-and-after conditions
		// measure just this step. The push's own success flag is ignored, and only Check decides
		// the result.
		this.condition.PreModify();
		
		room.HandleSurfacePushPullRequest(this.targetSurface, this.moveDir * this.moveStep);
		return this.condition.Check();
	}
}
