using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Point = OpenCVForUnity.Point;
using Code = EdgeType.EdgeCode;

public class SeamRankingTests
{
    private static readonly Vector2 Photo = new Vector2(640, 480);

    private static LineSegment Seg(double x1, double y1, double x2, double y2, string id)
    {
        return new LineSegment(new Point(x1, y1), new Point(x2, y2), id);
    }

    [Fact]
    public void RankerPicksTheBestSegmentForEachEdge()
    {
        // the back wall of a room, with a weaker candidate for some of its edges
        List<LineSegment> segments = new List<LineSegment>
        {
            Seg(60, 420, 580, 420, "floor"),
            Seg(260, 400, 380, 400, "short floor"),
            Seg(60, 50, 580, 50, "ceiling"),
            Seg(110, 50, 110, 420, "left corner"),
            Seg(150, 150, 150, 330, "short left"),
            Seg(530, 50, 530, 420, "right corner")
        };

        Dictionary<Code, string> picked = new RoomSeamRanker(Photo).GetScoredSeams(segments)
            .ToDictionary(seam => seam.Code, seam => seam.Segment.Id);

        Assert.Equal(new Dictionary<Code, string>
        {
            { Code.BackFloor, "floor" },
            { Code.BackCeiling, "ceiling" },
            { Code.LeftBack, "left corner" },
            { Code.RightBack, "right corner" }
        }, picked);
    }

    [Fact]
    public void RankerDropsUnfitSegmentsAndTakesTheStrongerSideFloorAsBackFloor()
    {
        // a corner-less view: two side floors and no back floor; a mid-height line fits no edge
        List<LineSegment> segments = new List<LineSegment>
        {
            Seg(0, 470, 300, 330, "left floor"),
            Seg(420, 360, 640, 460, "right floor"),
            Seg(200, 240, 440, 240, "middle")
        };

        List<ImageSeam> seams = new RoomSeamRanker(Photo).GetScoredSeams(segments);

        ImageSeam back = Assert.Single(seams);
        Assert.Equal(Code.BackFloor, back.Code);
        Assert.Equal("left floor", back.Segment.Id);
    }
}
