using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Point = OpenCVForUnity.Point;
using Code = EdgeType.EdgeCode;

public class SeamRankingTests
{
    /// <summary>
    /// All segments below are in the coordinates of this 640 x 480 photo.
    /// </summary>
    private static readonly Vector2 Photo = new Vector2(640, 480);

    private static LineSegment Seg(double x1, double y1, double x2, double y2, string id)
    {
        return new LineSegment(new Point(x1, y1), new Point(x2, y2), id);
    }

    [Fact]
    public void RankerPicksTheBestSegmentForEachEdge()
    {
        // the back wall of a room, with a weaker candidate for some of its edges;
        // LineSegment swaps the ends of an upright segment, so these are given bottom first
        // to end up pointing down, as the upright slope scorer expects
        List<LineSegment> segments = new List<LineSegment>
        {
            Seg(60, 420, 580, 420, "floor"),
            Seg(260, 400, 380, 400, "short floor"),
            Seg(60, 50, 580, 50, "ceiling"),
            Seg(110, 420, 110, 50, "left corner"),
            Seg(150, 330, 150, 150, "short left"),
            Seg(530, 420, 530, 50, "right corner")
        };

        // ToDictionary throws on a repeated code, so this also checks that each edge gets at most
        // one seam.
        Dictionary<Code, string> picked = new RoomSeamRanker(Photo).GetScoredSeams(segments)
            .ToDictionary(seam => seam.Code, seam => seam.Segment.Id);

        // The weaker "short floor" and "short left" are left out.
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
        // two side floors and no back floor; a steep line fits no edge
        List<LineSegment> segments = new List<LineSegment>
        {
            Seg(0, 470, 300, 330, "left floor"),
            Seg(420, 360, 640, 460, "right floor"),
            Seg(300, 300, 305, 200, "steep")
        };

        Dictionary<Code, string> picked = new RoomSeamRanker(Photo).GetScoredSeams(segments)
            .ToDictionary(seam => seam.Code, seam => seam.Segment.Id);

        // The left floor, about 331 px long, beats the right floor, about 242 px, for the back
        // floor, and the right floor keeps its own edge.
        Assert.Equal(new Dictionary<Code, string>
        {
            { Code.BackFloor, "left floor" },
            { Code.RightFloor, "right floor" }
        }, picked);
    }

    [Fact]
    public void RankerBiasesAGentlyRisingFloorLineToTheBackFloor()
    {
        // fits both the back floor and the left floor; the back floor's constant bias decides
        List<LineSegment> segments = new List<LineSegment> { Seg(0, 460, 300, 428, "gentle") };

        // A segment that fits several edges still yields a single seam.
        ImageSeam seam = Assert.Single(new RoomSeamRanker(Photo).GetScoredSeams(segments));

        Assert.Equal(Code.BackFloor, seam.Code);
    }
}
