// Stand-in for OpenCVForUnity's P/Invoke layer: the entry points of native/genie_opencv.cpp
// (libgenie_opencv.so, Debian's OpenCV underneath) and the check that turns a native error into an exception.
using System;
using System.Runtime.InteropServices;

namespace OpenCVForUnity
{
    internal static class NativeMethods
    {
        const string Lib = "genie_opencv";

        /// <summary>
        /// Any nonzero return code throws an InvalidOperationException carrying the native message.
        /// OpenCVForUnity differs: it throws CvException only when Utils.setDebugMode turns on
        /// exception throwing, and otherwise does not throw.
        /// </summary>
        internal static void Check(int rc)
        {
            if (rc != 0)
                throw new InvalidOperationException("OpenCV: " + Marshal.PtrToStringAnsi(genie_cv_last_error()));
        }

        [DllImport(Lib)] static extern IntPtr genie_cv_last_error();

        // Mat
        [DllImport(Lib)] internal static extern int genie_mat_new(out IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_new_rct(int rows, int cols, int type, out IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_new_rcts(int rows, int cols, int type, double[] s, out IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_new_roi(IntPtr parent, int x, int y, int w, int h, out IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_zeros(int rows, int cols, int type, out IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_ones(int rows, int cols, int type, out IntPtr m);
        [DllImport(Lib)] internal static extern void genie_mat_delete(IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_rows(IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_cols(IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_type(IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_channels(IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_clone(IntPtr m, out IntPtr clone);
        [DllImport(Lib)] internal static extern int genie_mat_copy_to(IntPtr m, IntPtr dst, IntPtr mask);
        [DllImport(Lib)] internal static extern int genie_mat_set_to(IntPtr m, double[] s, IntPtr mask);
        [DllImport(Lib)] internal static extern int genie_mat_convert_to(IntPtr m, IntPtr dst, int rtype, double alpha, double beta);
        [DllImport(Lib)] internal static extern int genie_mat_reshape(IntPtr m, int cn, int rows, out IntPtr result);
        [DllImport(Lib)] internal static extern int genie_mat_get_doubles(IntPtr m, int row, int col, double[] values);
        [DllImport(Lib)] internal static extern int genie_mat_get_bytes(IntPtr m, int row, int col, byte[] buffer, int byteCount);
        [DllImport(Lib)] internal static extern int genie_mat_get_bytes(IntPtr m, int row, int col, int[] buffer, int byteCount);
        [DllImport(Lib)] internal static extern int genie_mat_put_bytes(IntPtr m, int row, int col, byte[] buffer, int byteCount);
        [DllImport(Lib)] internal static extern int genie_mat_from_data(int n, int type, int[] data, out IntPtr m);
        [DllImport(Lib)] internal static extern int genie_mat_from_data(int n, int type, float[] data, out IntPtr m);

        // Core
        [DllImport(Lib)] internal static extern int genie_core_add(IntPtr a, IntPtr b, IntPtr dst, IntPtr mask, int dtype);
        [DllImport(Lib)] internal static extern int genie_core_subtract_s(IntPtr a, double[] s, IntPtr dst, IntPtr mask, int dtype);
        [DllImport(Lib)] internal static extern int genie_core_multiply_s(IntPtr a, double[] s, IntPtr dst);
        [DllImport(Lib)] internal static extern int genie_core_min_s(IntPtr a, double[] s, IntPtr dst);
        [DllImport(Lib)] internal static extern int genie_core_max_s(IntPtr a, double[] s, IntPtr dst);
        [DllImport(Lib)] internal static extern int genie_core_add_weighted(IntPtr a, double alpha, IntPtr b, double beta, double gamma, IntPtr dst);
        [DllImport(Lib)] internal static extern int genie_core_bitwise_or(IntPtr a, IntPtr b, IntPtr dst);
        [DllImport(Lib)] internal static extern int genie_core_copy_make_border(IntPtr src, IntPtr dst, int top, int bottom, int left, int right, int borderType, double[] s);
        [DllImport(Lib)] internal static extern int genie_core_count_non_zero(IntPtr m, out int count);
        [DllImport(Lib)] internal static extern int genie_core_find_non_zero(IntPtr m, IntPtr idx);
        [DllImport(Lib)] internal static extern int genie_core_flip(IntPtr src, IntPtr dst, int code);
        [DllImport(Lib)] internal static extern int genie_core_in_range_s(IntPtr src, double[] lower, double[] upper, IntPtr dst);
        [DllImport(Lib)] internal static extern int genie_core_mean(IntPtr m, IntPtr mask, double[] result);
        [DllImport(Lib)] internal static extern int genie_core_split(IntPtr m, IntPtr[] parts);
        [DllImport(Lib)] internal static extern int genie_core_merge(IntPtr[] mats, int n, IntPtr dst);
        [DllImport(Lib)] internal static extern int genie_core_kmeans(IntPtr data, int k, IntPtr labels, int ctype, int maxCount, double epsilon, int attempts, int flags, IntPtr centers, out double compactness);

        // Imgproc
        [DllImport(Lib)] internal static extern int genie_imgproc_cvt_color(IntPtr src, IntPtr dst, int code);
        [DllImport(Lib)] internal static extern int genie_imgproc_resize(IntPtr src, IntPtr dst, double w, double h, double fx, double fy, int interpolation);
        [DllImport(Lib)] internal static extern int genie_imgproc_threshold(IntPtr src, IntPtr dst, double thresh, double maxval, int type, out double result);
        [DllImport(Lib)] internal static extern int genie_imgproc_gaussian_blur(IntPtr src, IntPtr dst, double w, double h, double sigmaX);
        [DllImport(Lib)] internal static extern int genie_imgproc_median_blur(IntPtr src, IntPtr dst, int ksize);
        [DllImport(Lib)] internal static extern int genie_imgproc_bilateral_filter(IntPtr src, IntPtr dst, int d, double sigmaColor, double sigmaSpace);
        [DllImport(Lib)] internal static extern int genie_imgproc_equalize_hist(IntPtr src, IntPtr dst);
        [DllImport(Lib)] internal static extern int genie_imgproc_canny(IntPtr src, IntPtr dst, double t1, double t2, int aperture, int l2Gradient);
        [DllImport(Lib)] internal static extern int genie_imgproc_hough_lines_p(IntPtr src, IntPtr lines, double rho, double theta, int threshold, double minLineLength, double maxLineGap);
        [DllImport(Lib)] internal static extern int genie_imgproc_get_structuring_element(int shape, double w, double h, out IntPtr m);
        [DllImport(Lib)] internal static extern int genie_imgproc_dilate(IntPtr src, IntPtr dst, IntPtr kernel);
        [DllImport(Lib)] internal static extern int genie_imgproc_erode(IntPtr src, IntPtr dst, IntPtr kernel, double ax, double ay, int iterations, int borderType, double[] borderValue);
        [DllImport(Lib)] internal static extern int genie_imgproc_morphology_ex(IntPtr src, IntPtr dst, int op, IntPtr kernel, double ax, double ay, int iterations);
        [DllImport(Lib)] internal static extern int genie_imgproc_flood_fill(IntPtr image, IntPtr mask, double sx, double sy, double[] newVal, double[] lo, double[] up, int flags, int[] rect, out int area);
        [DllImport(Lib)] internal static extern int genie_imgproc_fill_poly(IntPtr img, IntPtr[] polys, int n, double[] color);
        [DllImport(Lib)] internal static extern int genie_imgproc_line(IntPtr img, double x1, double y1, double x2, double y2, double[] color, int thickness, int lineType, int shift);
        [DllImport(Lib)] internal static extern int genie_imgproc_circle(IntPtr img, double cx, double cy, int radius, double[] color, int thickness, int lineType, int shift);
        [DllImport(Lib)] internal static extern int genie_imgproc_rectangle(IntPtr img, double x1, double y1, double x2, double y2, double[] color, int thickness);
        [DllImport(Lib)] internal static extern int genie_imgproc_calc_hist(IntPtr[] images, int n, IntPtr channels, IntPtr mask, IntPtr hist, IntPtr histSize, IntPtr ranges);
        [DllImport(Lib)] internal static extern int genie_imgproc_get_perspective_transform(IntPtr src, IntPtr dst, out IntPtr m);
        [DllImport(Lib)] internal static extern int genie_imgproc_warp_perspective(IntPtr src, IntPtr dst, IntPtr m, double w, double h);

        // Utils
        [DllImport(Lib)] internal static extern unsafe int genie_utils_rgba_to_mat(void* rgba, int width, int height, IntPtr dst);
        [DllImport(Lib)] internal static extern unsafe int genie_utils_mat_to_rgba(IntPtr src, void* rgba, int width, int height);
    }
}
