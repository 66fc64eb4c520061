/*
 * Tests the photo line finder and the segment filter. RoomPhotoAnalyzer runs a configured list of
 * image operations on a synthetic Mat and delivers its segments through a callback. PlayerLoop
 * steps the frames until that callback has fired. LineSegmentSetFilter merges repeated or broken
 * detections of one edge, while lines that differ stay separate.
 */
using System.Collections.Generic;
using OpenCVForUnity;
using UnityEngine;
using Xunit;
using Point = OpenCVForUnity.Point;
using Step = RoomPhotoAnalysisConfig.AnalysisStep;
using Op = RoomPhotoAnalysisConfig.AnalysisOperationType;

public class RoomPhotoAnalysisTests
{
    [Fact]
    public void AnalyzeReturnsSegmentsOnTheDrawnEdges()
    {
        // Reset clears leftover frame work from earlier tests before this analysis is queued.
        PlayerLoop.Reset();
        // a lit back wall between darker side walls, standing on the floor at y = 160
        Mat photo = new Mat(240, 320, CvType.CV_8UC3, new Scalar(60, 60, 60));
        // The brightness steps at x 100, x 220 and y 160 are the three edges listed below.
        Imgproc.rectangle(photo, new Point(100, 0), new Point(220, 160), new Scalar(220, 220, 220), -1);
        LineSegment[] edges =
        {
            new LineSegment(new Point(100, 0), new Point(100, 160)),
            new LineSegment(new Point(220, 0), new Point(220, 160)),
            new LineSegment(new Point(100, 160), new Point(220, 160))
        };

        RoomPhotoAnalysisConfig config = new RoomPhotoAnalysisConfig();
        config.RescaleSize = 1f;
        config.EarlyBlurKernal = 3;
        config.OpsList = new List<Step>
        {
            new Step { Order = 0, Op = Op.Grayscale },
            new Step { Order = 1, Op = Op.EarlyBlur }
        };

        List<LineSegment> found = null;
        // Results arrive only through the callback, so found stays null until the analysis
        // completes.
        new RoomPhotoAnalyzer(null, config).Analyze(photo, lines => found = lines);
        Assert.True(PlayerLoop.RunUntil(() => found != null, 300));

        Assert.NotEmpty(found);
        foreach (LineSegment segment in found)
        {
            // Both directions are checked: every found segment lies on a drawn edge, and every
            // edge is covered by a segment longer than 70% of it.
            Assert.Contains(edges, edge => LiesOn(segment, edge));
        }
        foreach (LineSegment edge in edges)
        {
            Assert.Contains(found, segment => LiesOn(segment, edge) && segment.Length > 0.7 * edge.Length);
        }
    }

    [Fact]
    public void AnalyzeOfAPhotoWithoutEdgesCompletesWithNoSegments()
    {
        PlayerLoop.Reset();
        RoomPhotoAnalysisConfig config = new RoomPhotoAnalysisConfig();
        config.OpsList = new List<Step> { new Step { Op = Op.Grayscale } };

        List<LineSegment> found = null;
        new RoomPhotoAnalyzer(null, config).Analyze(new Mat(120, 160, CvType.CV_8UC3, new Scalar(90, 90, 90)), lines => found = lines);

        Assert.True(PlayerLoop.RunUntil(() => found != null, 300));
        Assert.Empty(found);
    }

    [Fact]
    public void FilterJoinsDetectionsOfOneEdgeAndKeepsOtherLinesApart()
    {
        // two detections of one edge, as the line finder gives them, and two other lines
        List<LineSegment> input = new List<LineSegment>
        {
            new LineSegment(new Point(10, 100), new Point(300, 100), "a"),
            new LineSegment(new Point(14, 103), new Point(320, 103), "b"),
            new LineSegment(new Point(40, 140), new Point(280, 140), "parallel"),
            new LineSegment(new Point(200, 10), new Point(200, 90), "upright"),
            // and an edge found in two pieces, end to end with a gap
            new LineSegment(new Point(10, 200), new Point(150, 200), "left piece"),
            new LineSegment(new Point(160, 200), new Point(320, 200), "right piece")
        };

        List<LineSegment> output = new LineSegmentSetFilter(input).OutputSet;

        // The six inputs collapse to four. Segments a and b merge into one edge, and the two
        // pieces at y 200 merge across their 10 px gap.
        Assert.Equal(4, output.Count);
        LineSegment joined = output[0];
        // The joined edge runs from a's start at x 10 to b's end at x 320.
        Assert.Equal(10, joined.Pt1.x, 1);
        Assert.Equal(320, joined.Pt2.x, 1);
        Assert.Contains(output, s => s.Pt1.x == 10 && s.Pt2.x == 320 && s.Pt1.y == 200);
        Assert.Contains(output, s => s.Id == "parallel");
        Assert.Contains(output, s => s.Id == "upright");
    }

    private static bool LiesOn(LineSegment segment, LineSegment edge)
    {
        // A segment lies on an edge when both of its ends are under 3 px from the edge.
        return Distance(segment.Pt1, edge) < 3 && Distance(segment.Pt2, edge) < 3;
    }

    private static double Distance(Point p, LineSegment edge)
    {
        // Passing p as both ends makes a zero-length segment, so the segment distance becomes the
        // point's distance to the edge.
        return CVUtils.DistSegmentToSegment(p, p, edge.Pt1, edge.Pt2);
    }
}
