// Stand-in for OpenCVForUnity.Mat: a handle on a native cv::Mat (see native/genie_opencv.cpp),
// with the constructors, element access and helpers the app calls, plus the app's non-stock
// PrintRemainingMats, which reports the Mats that are not yet disposed.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using static OpenCVForUnity.NativeMethods;

namespace OpenCVForUnity
{
    public class Mat : DisposableObject
    {
        const int Depth8U = 0, Depth8S = 1, Depth32S = 4;

        /// <summary>
        /// Unlike the library's Mat, this stub registers every instance made through the IntPtr
        /// constructor, and only ReleaseNative removes it, so PrintRemainingMats counts exactly the
        /// Mats that are not yet disposed.
        /// </summary>
        static readonly HashSet<Mat> live = new HashSet<Mat>();

        IntPtr handle;

        internal Mat(IntPtr nativeMat)
        {
            handle = nativeMat;
            lock (live) live.Add(this);
        }

        public Mat() : this(Made(genie_mat_new(out IntPtr m), m)) { }

        public Mat(int rows, int cols, int type) : this(Made(genie_mat_new_rct(rows, cols, type, out IntPtr m), m)) { }

        public Mat(int rows, int cols, int type, Scalar s)
            : this(Made(genie_mat_new_rcts(rows, cols, type, s.val, out IntPtr m), m)) { }

        public Mat(Size size, int type) : this((int)size.height, (int)size.width, type) { }

        // A header on the region of m: it shares m's pixels, so writes land in m.
        public Mat(Mat m, Rect roi)
            : this(Made(genie_mat_new_roi(m.Handle, roi.x, roi.y, roi.width, roi.height, out IntPtr r), r)) { }

        internal static IntPtr Made(int rc, IntPtr m)
        {
            Check(rc);
            return m;
        }

        internal IntPtr Handle
        {
            get
            {
                if (IsDisposed) throw new ObjectDisposedException("Mat");
                return handle;
            }
        }

        protected override void ReleaseNative()
        {
            lock (live) live.Remove(this);
            genie_mat_delete(handle);
            handle = IntPtr.Zero;
        }

        public static Mat zeros(int rows, int cols, int type)
        {
            return new Mat(Made(genie_mat_zeros(rows, cols, type, out IntPtr m), m));
        }

        public static Mat zeros(Size size, int type)
        {
            return zeros((int)size.height, (int)size.width, type);
        }

        public static Mat ones(int rows, int cols, int type)
        {
            return new Mat(Made(genie_mat_ones(rows, cols, type, out IntPtr m), m));
        }

        public static void PrintRemainingMats(string label, bool verbose = false)
        {
            var text = new StringBuilder();
            lock (live)
            {
                text.Append(label).Append(" remaining Mats: ").Append(live.Count);
                if (verbose)
                    foreach (Mat m in live)
                        text.Append('\n').Append(genie_mat_rows(m.handle)).Append('x').Append(genie_mat_cols(m.handle))
                            .Append(" type ").Append(genie_mat_type(m.handle));
            }
            Debug.Log(text.ToString());
        }

        public int rows() { return genie_mat_rows(Handle); }
        public int cols() { return genie_mat_cols(Handle); }
        public int width() { return cols(); }
        public int height() { return rows(); }
        public int channels() { return genie_mat_channels(Handle); }
        public int type() { return genie_mat_type(Handle); }
        public Size size() { return new Size(cols(), rows()); }

        public Mat clone()
        {
            return new Mat(Made(genie_mat_clone(Handle, out IntPtr m), m));
        }

        public void copyTo(Mat m)
        {
            Check(genie_mat_copy_to(Handle, m.Handle, IntPtr.Zero));
        }

        public void copyTo(Mat m, Mat mask)
        {
            Check(genie_mat_copy_to(Handle, m.Handle, mask.Handle));
        }

        public Mat setTo(Scalar s)
        {
            Check(genie_mat_set_to(Handle, s.val, IntPtr.Zero));
            return this;
        }

        public Mat setTo(Scalar value, Mat mask)
        {
            Check(genie_mat_set_to(Handle, value.val, mask.Handle));
            return this;
        }

        public void convertTo(Mat m, int rtype)
        {
            convertTo(m, rtype, 1, 0);
        }

        public void convertTo(Mat m, int rtype, double alpha)
        {
            convertTo(m, rtype, alpha, 0);
        }

        public void convertTo(Mat m, int rtype, double alpha, double beta)
        {
            Check(genie_mat_convert_to(Handle, m.Handle, rtype, alpha, beta));
        }

        // A new header on the same pixels.
        public Mat reshape(int cn, int rows)
        {
            return new Mat(Made(genie_mat_reshape(Handle, cn, rows, out IntPtr m), m));
        }

        // The channel values of one element; null when (row, col) is outside the Mat.
        public double[] get(int row, int col)
        {
            var values = new double[4];
            int n = genie_mat_get_doubles(Handle, row, col, values);
            if (n == 0) return null;
            Array.Resize(ref values, n);
            return values;
        }

        // Reads data.Length values from (row, col) on, row after row; returns the bytes read.
        public int get(int row, int col, byte[] data)
        {
            CheckBuffer(data.Length, Depth8U, Depth8S);
            return genie_mat_get_bytes(Handle, row, col, data, data.Length);
        }

        public int get(int row, int col, int[] data)
        {
            CheckBuffer(data.Length, Depth32S, Depth32S);
            return genie_mat_get_bytes(Handle, row, col, data, data.Length * 4);
        }

        public int put(int row, int col, byte[] data)
        {
            CheckBuffer(data.Length, Depth8U, Depth8S);
            return genie_mat_put_bytes(Handle, row, col, data, data.Length);
        }

        void CheckBuffer(int length, int depth1, int depth2)
        {
            int t = type();
            int depth = t & 7;
            if (depth != depth1 && depth != depth2)
                throw new NotSupportedException("Mat data type is not compatible: " + t);
            int cn = (t >> 3) + 1;
            if (length % cn != 0)
                throw new NotSupportedException("Provided data element number (" + length +
                    ") should be multiple of the Mat channels count (" + cn + ")");
        }
    }
}
