// Stand-in for OpenCVForUnity.MatOfFloat: a column Mat (CV_32FC1) holding the given values.
using static OpenCVForUnity.NativeMethods;

namespace OpenCVForUnity
{
    public class MatOfFloat : Mat
    {
        const int CV_32FC1 = 5;

        public MatOfFloat(params float[] a)
            : base(Made(genie_mat_from_data(a.Length, CV_32FC1, a, out System.IntPtr m), m)) { }
    }
}
