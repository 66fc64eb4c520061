/*
 * Turns the camera by one yaw step through the base modifier, then runs the back and side surface
 * modifiers repeatedly to bring those surfaces back. The caller gets the rotation's result,
 * whatever the surface modifiers achieve.
 */
using UnityEngine;

public class YawCameraWithFixedCornerModifier : RoomCameraYawModifier {
    private SurfacePositionModifier backModifier;
    private SurfacePositionModifier sideModifier;

    public YawCameraWithFixedCornerModifier(SurfacePositionModifier backModifier, SurfacePositionModifier sideModifier,
        AbstractRoomBoxOperationTerminator condition, float yawStep = 0.001f)
        : base(condition, yawStep)
    {
        this.backModifier = backModifier;
        this.sideModifier = sideModifier;
    }
    
    protected override AbstractRoomBoxOperationTerminator.TerminationCheckResult RunModifyOperation(RoomManager room)
    {
        // rotate
        var rotateResult = base.RunModifyOperation(room);

        // move closer
        bool backResult = RunSurfaceModifier(this.backModifier, room);
        bool sideResult = RunSurfaceModifier(this.sideModifier, room);

        // A failed surface adjustment is only logged and does not change the result returned.
        if (backResult == false || sideResult == false)
        {
            Debug.Log("Could not keep point close to target!");
        }
        
        return rotateResult;
    }

    protected bool RunSurfaceModifier(SurfacePositionModifier modifier, RoomManager room)
    {
        // Calls Modify up to 50 times, stopping at the first call that returns true. It returns
        // false if none does.
        for (int i = 0; i < 50; ++i)
        {
            if (modifier.Modify(room))
            {
                Debug.Log("Took " + i + " steps");
                return true;
            }
        }

        return false;
    }
}
