// Stand-in for OpenCVForUnity.Imgproc: the image processing and drawing calls the app makes, each
// handed to the matching cv:: function by native/genie_opencv.cpp (OpenCV's own constant values).
using System;
using System.Collections.Generic;
using static OpenCVForUnity.NativeMethods;

namespace OpenCVForUnity
{
    public class Imgproc
    {
        public const int COLOR_RGB2GRAY = 7;
        public const int COLOR_GRAY2BGRA = 9;
        public const int COLOR_RGB2HSV = 41;
        public const int COLOR_HSV2RGB = 55;
        public const int COLOR_RGB2YUV = 83;

        public const int INTER_CUBIC = 2;
        public const int INTER_AREA = 3;
        public const int INTER_LANCZOS4 = 4;

        public const int MORPH_RECT = 0;
        public const int MORPH_CROSS = 1;
        public const int MORPH_ELLIPSE = 2;
        public const int MORPH_DILATE = 1;

        public const int THRESH_BINARY = 0;
        public const int THRESH_BINARY_INV = 1;

        const int LINE_8 = 8;
        const int INTER_LINEAR = 1;

        public static void cvtColor(Mat src, Mat dst, int code)
        {
            Check(genie_imgproc_cvt_color(src.Handle, dst.Handle, code));
        }

        public static void resize(Mat src, Mat dst, Size dsize)
        {
            resize(src, dst, dsize, 0, 0, INTER_LINEAR);
        }

        public static void resize(Mat src, Mat dst, Size dsize, double fx, double fy, int interpolation)
        {
            Check(genie_imgproc_resize(src.Handle, dst.Handle, dsize.width, dsize.height, fx, fy, interpolation));
        }

        public static double threshold(Mat src, Mat dst, double thresh, double maxval, int type)
        {
            Check(genie_imgproc_threshold(src.Handle, dst.Handle, thresh, maxval, type, out double result));
            return result;
        }

        public static void GaussianBlur(Mat src, Mat dst, Size ksize, double sigmaX)
        {
            Check(genie_imgproc_gaussian_blur(src.Handle, dst.Handle, ksize.width, ksize.height, sigmaX));
        }

        public static void medianBlur(Mat src, Mat dst, int ksize)
        {
            Check(genie_imgproc_median_blur(src.Handle, dst.Handle, ksize));
        }

        public static void bilateralFilter(Mat src, Mat dst, int d, double sigmaColor, double sigmaSpace)
        {
            Check(genie_imgproc_bilateral_filter(src.Handle, dst.Handle, d, sigmaColor, sigmaSpace));
        }

        public static void equalizeHist(Mat src, Mat dst)
        {
            Check(genie_imgproc_equalize_hist(src.Handle, dst.Handle));
        }

        public static void Canny(Mat image, Mat edges, double threshold1, double threshold2, int apertureSize, bool L2gradient)
        {
            Check(genie_imgproc_canny(image.Handle, edges.Handle, threshold1, threshold2, apertureSize, L2gradient ? 1 : 0));
        }

        // lines becomes an N x 1 CV_32SC4 Mat of (x1, y1, x2, y2).
        public static void HoughLinesP(Mat image, Mat lines, double rho, double theta, int threshold, double minLineLength, double maxLineGap)
        {
            Check(genie_imgproc_hough_lines_p(image.Handle, lines.Handle, rho, theta, threshold, minLineLength, maxLineGap));
        }

        public static Mat getStructuringElement(int shape, Size ksize)
        {
            return new Mat(Mat.Made(genie_imgproc_get_structuring_element(shape, ksize.width, ksize.height, out IntPtr m), m));
        }

        public static void dilate(Mat src, Mat dst, Mat kernel)
        {
            Check(genie_imgproc_dilate(src.Handle, dst.Handle, kernel.Handle));
        }

        public static void erode(Mat src, Mat dst, Mat kernel)
        {
            erode(src, dst, kernel, new Point(-1, -1), 1, Core.BORDER_CONSTANT, new Scalar(double.MaxValue, double.MaxValue, double.MaxValue, double.MaxValue));
        }

        public static void erode(Mat src, Mat dst, Mat kernel, Point anchor, int iterations, int borderType, Scalar borderValue)
        {
            Check(genie_imgproc_erode(src.Handle, dst.Handle, kernel.Handle, anchor.x, anchor.y, iterations, borderType, borderValue.val));
        }

        public static void morphologyEx(Mat src, Mat dst, int op, Mat kernel, Point anchor, int iterations)
        {
            Check(genie_imgproc_morphology_ex(src.Handle, dst.Handle, op, kernel.Handle, anchor.x, anchor.y, iterations));
        }

        // rect may be null; when given it receives the bounding box of the filled region.
        public static int floodFill(Mat image, Mat mask, Point seedPoint, Scalar newVal, Rect rect, Scalar loDiff, Scalar upDiff, int flags)
        {
            var r = new int[4];
            Check(genie_imgproc_flood_fill(image.Handle, mask.Handle, seedPoint.x, seedPoint.y, newVal.val, loDiff.val, upDiff.val,
                flags, r, out int area));
            if (rect != null)
            {
                rect.x = r[0];
                rect.y = r[1];
                rect.width = r[2];
                rect.height = r[3];
            }
            return area;
        }

        public static void fillPoly(Mat img, List<MatOfPoint> pts, Scalar color)
        {
            var handles = new IntPtr[pts.Count];
            for (int i = 0; i < handles.Length; i++)
                handles[i] = pts[i].Handle;
            Check(genie_imgproc_fill_poly(img.Handle, handles, handles.Length, color.val));
        }

        public static void line(Mat img, Point pt1, Point pt2, Scalar color, int thickness)
        {
            line(img, pt1, pt2, color, thickness, LINE_8, 0);
        }

        public static void line(Mat img, Point pt1, Point pt2, Scalar color, int thickness, int lineType, int shift)
        {
            Check(genie_imgproc_line(img.Handle, pt1.x, pt1.y, pt2.x, pt2.y, color.val, thickness, lineType, shift));
        }

        public static void circle(Mat img, Point center, int radius, Scalar color)
        {
            circle(img, center, radius, color, 1, LINE_8, 0);
        }

        public static void circle(Mat img, Point center, int radius, Scalar color, int thickness)
        {
            circle(img, center, radius, color, thickness, LINE_8, 0);
        }

        public static void circle(Mat img, Point center, int radius, Scalar color, int thickness, int lineType, int shift)
        {
            Check(genie_imgproc_circle(img.Handle, center.x, center.y, radius, color.val, thickness, lineType, shift));
        }

        public static void rectangle(Mat img, Point pt1, Point pt2, Scalar color, int thickness)
        {
            Check(genie_imgproc_rectangle(img.Handle, pt1.x, pt1.y, pt2.x, pt2.y, color.val, thickness));
        }

        public static void calcHist(List<Mat> images, MatOfInt channels, Mat mask, Mat hist, MatOfInt histSize, MatOfFloat ranges)
        {
            var handles = new IntPtr[images.Count];
            for (int i = 0; i < handles.Length; i++)
                handles[i] = images[i].Handle;
            Check(genie_imgproc_calc_hist(handles, handles.Length, channels.Handle, mask.Handle, hist.Handle, histSize.Handle, ranges.Handle));
        }

        public static Mat getPerspectiveTransform(Mat src, Mat dst)
        {
            return new Mat(Mat.Made(genie_imgproc_get_perspective_transform(src.Handle, dst.Handle, out IntPtr m), m));
        }

        public static void warpPerspective(Mat src, Mat dst, Mat M, Size dsize)
        {
            Check(genie_imgproc_warp_perspective(src.Handle, dst.Handle, M.Handle, dsize.width, dsize.height));
        }
    }
}
