/*
 * Ends an adjustment once the proxy edge lies wholly outside the image or can no longer be
 * projected. Otherwise it reports Better. It needs no baseline, so PreModify does nothing.
 */
using UnityEngine;

public class SeamOffscreenTerminationCondition : AbstractRoomBoxOperationTerminator
{
    public SeamOffscreenTerminationCondition(ImageSeam target, RoomSeamProxy proxy, Vector2 imageSize)
        : base(target, proxy, imageSize)
    {
    }

    public override void PreModify()
    {
    }
    
    public override TerminationCheckResult Check()
    {
        if (proxy.EdgeToImageSpaceSegment(ref this.proxySegment, this.imageSize))
        {
            // Both endpoints must lie beyond the same border. For example, x values of -5 and -1
            // give Done, while -5 and 10 still count as on screen.
            if (this.proxySegment.Pt1.x < 0 && this.proxySegment.Pt2.x < 0
                || this.proxySegment.Pt1.x > this.imageSize.x && this.proxySegment.Pt2.x > this.imageSize.x
                || this.proxySegment.Pt1.y < 0 && this.proxySegment.Pt2.y < 0
                || this.proxySegment.Pt1.y > this.imageSize.y && this.proxySegment.Pt2.y > this.imageSize.y)
                return TerminationCheckResult.Done;
        }
        else
        {
            return TerminationCheckResult.Done;
        }

        return TerminationCheckResult.Better;
    }
}
