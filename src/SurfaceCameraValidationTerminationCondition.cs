/*
 * Ends an adjustment once the owning room's CheckSurfaceVsCamera returns true for the surface;
 * until then each check reports Better. This class's own code does not use the seam target or the
 * proxy, and PreModify does nothing.
 */
using UnityEngine;

/// <summary>
/// Checks whether a surface has a camera cut-through at its center.
/// </summary>
public class SurfaceCameraValidationTerminationCondition : AbstractRoomBoxOperationTerminator
{
    RoomManager surfaceOwner;
    SurfaceManager surfaceToValidate;

    public SurfaceCameraValidationTerminationCondition(ImageSeam target, RoomSeamProxy proxy, Vector2 imageSize, SurfaceManager surfaceToValidate)
    : base(target, proxy, imageSize)
    {
        this.surfaceToValidate = surfaceToValidate;
    }

    RoomManager SurfaceOwner
    {
        get
        {
            // The owner is found by searching up the parents and then cached. A missing owner is
            // searched for again on every access.
            if (this.surfaceOwner == null)
                this.surfaceOwner = this.surfaceToValidate.GetComponentInParent<RoomManager>();

            return this.surfaceOwner;
        }
    }


    public override void PreModify()
    {
    }

    public override TerminationCheckResult Check()
    {
        // With no owner there is nothing to check, so it reports Done to stop the operation.
        if (this.SurfaceOwner == null)
        {
            Debug.LogWarning("Surface has no owner - can't check");
            return TerminationCheckResult.Done;
        }

        bool result = this.SurfaceOwner.CheckSurfaceVsCamera(this.surfaceToValidate);

        if (result)
        {
            return TerminationCheckResult.Done;
        }

        return TerminationCheckResult.Better;
    }
}
