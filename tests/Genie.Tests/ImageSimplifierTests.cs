/*
 * Checks ImageSimplifier.SimplifySource on an 80 by 60 image that is red left of column 40 and
 * blue from it. HSV and YUV copies are made in the constructor. The tests check the result's
 * colour space, its size and the blur at the edge.
 */
using OpenCVForUnity;
using UnityEngine;
using Xunit;
using Point = OpenCVForUnity.Point;

public class ImageSimplifierTests
{
    /// <summary>
    /// Mat takes rows then columns: 60 rows by 80 columns, all red in RGB order.
    /// </summary>
    private Mat rgb = new Mat(60, 80, CvType.CV_8UC3, new Scalar(200, 40, 40));
    private Mat hsv = new Mat();
    private Mat yuv = new Mat();

    public ImageSimplifierTests()
    {
        PlayerLoop.Reset();
        // red on the left, blue from x = 40
        Imgproc.rectangle(rgb, new Point(40, 0), new Point(79, 59), new Scalar(40, 40, 200), -1);
        Imgproc.cvtColor(rgb, hsv, Imgproc.COLOR_RGB2HSV);
        Imgproc.cvtColor(rgb, yuv, Imgproc.COLOR_RGB2YUV);
    }

    [Fact]
    public void FloodFillSimplificationBlursACopyIntoItsColourSpace()
    {
        Mat simplified = ImageSimplifier.SimplifySource(null, BlurSettings.DefaultFloodFillBlurSettings, BlurStrategy.DownsampleBlurUpsample, ColorSpace.YUV, rgb, hsv, yuv);

        // At columns 5 and 75, far from the edge, the flat YUV colour comes through unchanged.
        Assert.Equal(yuv.get(30, 5), simplified.get(30, 5));
        Assert.Equal(yuv.get(30, 75), simplified.get(30, 75));
        double edgeLuma = simplified.get(30, 40)[0];
        // At column 40 the luma lies between the two sides with 3 to spare each way, so the edge
        // was blurred.
        Assert.InRange(edgeLuma, yuv.get(30, 75)[0] + 3, yuv.get(30, 5)[0] - 3);
        // The RGB input still holds pure red at column 39, so the blur worked on a copy.
        Assert.Equal(new double[] { 200, 40, 40 }, rgb.get(30, 39));
    }

    [Fact]
    public void DownscalingStrategiesGiveAFullSizeImageFromTheChosenSource()
    {
        BlurSettings settings = BlurSettings.DefaultFloodFillBlurSettings;
        // At half scale each strategy must still return the full 60 by 80 size.
        settings.DownscalePercent = 0.5f;
        settings.BlurRGB = false;
        foreach (BlurStrategy strategy in new[] { BlurStrategy.BlurDownsampleUpSample, BlurStrategy.DownsampleBlurUpsample, BlurStrategy.DownsampleUpsampleBlur })
        {
            Mat simplified = ImageSimplifier.SimplifySource(null, settings, strategy, ColorSpace.HSV, rgb, hsv, yuv);

            Assert.Equal(60, simplified.rows());
            Assert.Equal(80, simplified.cols());
            for (int c = 0; c < 3; c++)
            {
                // Each HSV channel near the left edge stays within 2 of the source.
                Assert.InRange(simplified.get(30, 3)[c], hsv.get(30, 3)[c] - 2, hsv.get(30, 3)[c] + 2);
            }
        }
    }
}
