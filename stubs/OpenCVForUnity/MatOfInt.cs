// Stand-in for OpenCVForUnity.MatOfInt: a column Mat (CV_32SC1) holding the given values.
using static OpenCVForUnity.NativeMethods;

namespace OpenCVForUnity
{
    public class MatOfInt : Mat
    {
        const int CV_32SC1 = 4;

        public MatOfInt(params int[] a)
            : base(Made(genie_mat_from_data(a.Length, CV_32SC1, a, out System.IntPtr m), m)) { }
    }
}
