/*
 * Checks how PolygonArea turns cursor down, move and up events into edits of its outline inside a
 * 200 by 160 image. The first case grabs a corner of a fixed quad and checks the moved corner, the
 * hit test and the drawn fill. The second case builds an outline from clicks, then checks three
 * rules: clamping to the image, undoing a move that would make the outline concave, and dropping a
 * corner released beside its neighbour.
 */
using System.Collections.Generic;
using OpenCVForUnity;
using Xunit;
using Point = OpenCVForUnity.Point;

public class PolygonAreaTests
{
    [Fact]
    public void DraggingAQuadCornerReshapesTheAreaAndItsDrawing()
    {
        // as the quad editor sets it up: a fixed quad that must stay convex
        PolyLine quad = new PolyLine(new List<Point> { new Point(40, 40), new Point(160, 40), new Point(160, 120), new Point(40, 120) });
        PolygonArea area = new PolygonArea(quad, 200, 160);
        PolygonArea.PolygonAreaConfig config = new PolygonArea.PolygonAreaConfig();
        config.CanAddPoints = false;
        config.CanDeletePoints = false;
        area.Config = config;

        // The press at (165,125) lands 5 px right of and below the corner (160,120), close enough
        // to pick that corner up.
        Assert.True(area.OnCursorDown(new Point(165, 125)));
        Assert.True(area.OnCursorMove(new Point(185, 145)));
        Assert.True(area.OnCursorUp(new Point(185, 145)));

        // The corner keeps its grab offset, so releasing at (185,145) leaves it at 185 - 5 = 180
        // and 145 - 5 = 140.
        Point moved = area.GetOutline()[2];
        Assert.Equal(180, moved.x, 6);
        Assert.Equal(140, moved.y, 6);
        // (170,128) lies below and right of the old corner, so it is inside only because the
        // outline stretched.
        Assert.True(area.IsPointInPolygon(new Point(170, 128)));
        Assert.False(area.IsPointInPolygon(new Point(30, 100)));

        Mat image = Mat.zeros(160, 200, CvType.CV_8UC4);
        area.Draw(image, false, true);
        // A pixel inside the area is filled white at alpha 128, and a pixel outside keeps the
        // all-zero background.
        Assert.Equal(new double[] { 255, 255, 255, 128 }, image.get(80, 100));
        Assert.Equal(new double[] { 0, 0, 0, 0 }, image.get(150, 10));
    }

    [Fact]
    public void EditingKeepsTheOutlineConvexInsideTheImageAndDropsAPointDraggedOntoItsNeighbour()
    {
        // This area starts with no outline, so each click adds a point.
        PolygonArea area = new PolygonArea(200, 160);
        Point[] clicks = { new Point(40, 40), new Point(160, 40), new Point(250, 130), new Point(40, 120) };
        foreach (Point click in clicks)
        {
            area.OnCursorDown(click);
            area.OnCursorUp(click);
        }
        List<Point> outline = area.GetOutline();
        Assert.Equal(4, outline.Count);
        // The third click at x = 250 is past the 200 px image and is stored as 198.
        Assert.Equal(198, outline[2].x, 6);

        // pulling a corner inwards would make it concave: the move is undone
        area.OnCursorDown(new Point(40, 120));
        area.OnCursorMove(new Point(120, 60));
        area.OnCursorUp(new Point(120, 60));
        // The same list object is read again after each edit, so these checks rely on GetOutline
        // returning the live outline and not a copy.
        Assert.Equal(40, outline[3].x, 6);
        Assert.Equal(120, outline[3].y, 6);

        // a corner let go next to its neighbour is removed
        area.OnCursorDown(new Point(160, 40));
        // The corner is released at (190,122), about 8 px from its neighbour (198,130), so it is
        // deleted and not kept.
        area.OnCursorMove(new Point(190, 122));
        area.OnCursorUp(new Point(190, 122));
        Assert.Equal(3, outline.Count);
        Assert.DoesNotContain(outline, p => p.x == 190);
    }
}
