// Stand-in for OpenCVForUnity.Core: the core array operations the app calls, each handed to the
// matching cv:: function by native/genie_opencv.cpp.
using System;
using System.Collections.Generic;
using static OpenCVForUnity.NativeMethods;

namespace OpenCVForUnity
{
    public class Core
    {
        public const int BORDER_CONSTANT = 0;
        public const int KMEANS_PP_CENTERS = 2;
        public const int LINE_AA = 16;

        public static void add(Mat src1, Mat src2, Mat dst, Mat mask, int dtype)
        {
            Check(genie_core_add(src1.Handle, src2.Handle, dst.Handle, mask.Handle, dtype));
        }

        public static void subtract(Mat src1, Scalar src2, Mat dst, Mat mask, int dtype)
        {
            Check(genie_core_subtract_s(src1.Handle, src2.val, dst.Handle, mask.Handle, dtype));
        }

        public static void multiply(Mat src1, Scalar src2, Mat dst)
        {
            Check(genie_core_multiply_s(src1.Handle, src2.val, dst.Handle));
        }

        public static void min(Mat src1, Scalar src2, Mat dst)
        {
            Check(genie_core_min_s(src1.Handle, src2.val, dst.Handle));
        }

        public static void max(Mat src1, Scalar src2, Mat dst)
        {
            Check(genie_core_max_s(src1.Handle, src2.val, dst.Handle));
        }

        public static void addWeighted(Mat src1, double alpha, Mat src2, double beta, double gamma, Mat dst)
        {
            Check(genie_core_add_weighted(src1.Handle, alpha, src2.Handle, beta, gamma, dst.Handle));
        }

        public static void bitwise_or(Mat src1, Mat src2, Mat dst)
        {
            Check(genie_core_bitwise_or(src1.Handle, src2.Handle, dst.Handle));
        }

        public static void copyMakeBorder(Mat src, Mat dst, int top, int bottom, int left, int right, int borderType)
        {
            copyMakeBorder(src, dst, top, bottom, left, right, borderType, new Scalar(0));
        }

        public static void copyMakeBorder(Mat src, Mat dst, int top, int bottom, int left, int right, int borderType, Scalar value)
        {
            Check(genie_core_copy_make_border(src.Handle, dst.Handle, top, bottom, left, right, borderType, value.val));
        }

        public static int countNonZero(Mat src)
        {
            Check(genie_core_count_non_zero(src.Handle, out int count));
            return count;
        }

        public static void findNonZero(Mat src, Mat idx)
        {
            Check(genie_core_find_non_zero(src.Handle, idx.Handle));
        }

        public static void flip(Mat src, Mat dst, int flipCode)
        {
            Check(genie_core_flip(src.Handle, dst.Handle, flipCode));
        }

        public static void inRange(Mat src, Scalar lowerb, Scalar upperb, Mat dst)
        {
            Check(genie_core_in_range_s(src.Handle, lowerb.val, upperb.val, dst.Handle));
        }

        public static Scalar mean(Mat src, Mat mask)
        {
            var v = new double[4];
            Check(genie_core_mean(src.Handle, mask.Handle, v));
            return new Scalar(v[0], v[1], v[2], v[3]);
        }

        // Clears mv and fills it with one new single-channel Mat per channel of m.
        public static void split(Mat m, List<Mat> mv)
        {
            var parts = new IntPtr[m.channels()];
            Check(genie_core_split(m.Handle, parts));
            mv.Clear();
            foreach (IntPtr p in parts)
                mv.Add(new Mat(p));
        }

        public static void merge(List<Mat> mv, Mat dst)
        {
            var handles = new IntPtr[mv.Count];
            for (int i = 0; i < handles.Length; i++)
                handles[i] = mv[i].Handle;
            Check(genie_core_merge(handles, handles.Length, dst.Handle));
        }

        public static double kmeans(Mat data, int K, Mat bestLabels, TermCriteria criteria, int attempts, int flags, Mat centers)
        {
            Check(genie_core_kmeans(data.Handle, K, bestLabels.Handle, criteria.type, criteria.maxCount, criteria.epsilon,
                attempts, flags, centers.Handle, out double compactness));
            return compactness;
        }
    }
}
