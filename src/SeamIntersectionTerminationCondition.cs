/*
 * Ends a room-box adjustment once the proxy's edge, projected into image space, touches the target
 * seam. The shortest distance between the two segments measures progress. PreModify records the
 * distance before a modification and Check measures it afterwards, so they must bracket each step.
 */
using UnityEngine;

public class SeamIntersectionTerminationCondition : AbstractRoomBoxOperationTerminator
{
    private double lastDelta, thisDelta;

    public SeamIntersectionTerminationCondition(ImageSeam target, RoomSeamProxy proxy, Vector2 imageSize)
        : base(target, proxy, imageSize)
    {
        this.lastDelta = this.thisDelta = 0.0;
    }

    public override void PreModify()
    {
        if (this.proxy.EdgeToImageSpaceSegment(ref this.proxySegment, this.imageSize))
            this.lastDelta = LineSegment.ShortestDistanceBetweenSegments(this.proxySegment, this.target.Segment);
        else
            this.lastDelta = 0.0;
    }

    public override TerminationCheckResult Check()
    {
        if (this.proxy.EdgeToImageSpaceSegment(ref this.proxySegment, this.imageSize))
            this.thisDelta = LineSegment.ShortestDistanceBetweenSegments(this.proxySegment, this.target.Segment);
        else
            this.thisDelta = 0.0;

        // A failed projection sets the distance to 0, so it also ends as Done.
        if (this.thisDelta <= 0.00001f)
            return TerminationCheckResult.Done;

        // A growing distance reports Worse without updating lastDelta. Otherwise the new distance
        // becomes the baseline for the next check.
        if (this.lastDelta < this.thisDelta)
            return TerminationCheckResult.Worse;

        this.lastDelta = this.thisDelta;
        return TerminationCheckResult.Better;
    }
}
