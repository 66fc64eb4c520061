/// <summary>
/// Moves a given surface in or out until one of the following conditions:
/// - The room area within the image is maximized
/// - The surface is at its minimum or maximum
/// </summary>
public class SurfacePositionModifier : AbstractRoomBoxModifier
{
	float moveStep;
	SurfaceManager.SurfaceType targetSurface;
    int moveDir = -1; // start by moving outwards

    int iterCount = 0;
    bool hasMadeFirstMove = false;

	public SurfacePositionModifier(AbstractRoomBoxOperationTerminator condition, SurfaceManager.SurfaceType targetSurface, float step = 1f)
	: base(condition)
	{
		this.moveStep = step;
		this.targetSurface = targetSurface;
	}

	protected override AbstractRoomBoxOperationTerminator.TerminationCheckResult RunModifyOperation(RoomManager room)
	{
        ++this.iterCount;

        this.condition.PreModify();

        // A negative direction moves outwards, as the field's initial comment says.
        bool result = room.HandleSurfacePushPullRequest(this.targetSurface, this.moveDir * this.moveStep);

        if (!result)
        {
            // A failed or worsening move reverses the direction once and retries. hasMadeFirstMove
            // is set before the retry, so recursion goes at most one level deep. A second failed
            // move ends with Done.
            if (!hasMadeFirstMove)
            {
                hasMadeFirstMove = true;
                this.moveDir = -this.moveDir; // try the other direction
                return RunModifyOperation(room);
            }
            else
            {
                return AbstractRoomBoxOperationTerminator.TerminationCheckResult.Done;
            }
        }

        var conditionResult = this.condition.Check();

        if (conditionResult == AbstractRoomBoxOperationTerminator.TerminationCheckResult.Worse && !hasMadeFirstMove)
        {
            // The flag is set only when the direction flips. That single flip can therefore happen
            // on any later call, not just the first one.
            hasMadeFirstMove = true;
            this.moveDir = -this.moveDir; // try other direction
            return RunModifyOperation(room);
        }

        return conditionResult;
	}
}
