// Stand-in for OpenCVForUnity.MatOfPoint2f: a column Mat of float points (CV_32FC2), for getPerspectiveTransform.
using static OpenCVForUnity.NativeMethods;

namespace OpenCVForUnity
{
    public class MatOfPoint2f : Mat
    {
        const int CV_32FC2 = 13;

        public MatOfPoint2f(params Point[] a) : base(Build(a)) { }

        static System.IntPtr Build(Point[] a)
        {
            var data = new float[a.Length * 2];
            for (int i = 0; i < a.Length; i++)
            {
                data[2 * i] = (float)a[i].x;
                data[2 * i + 1] = (float)a[i].y;
            }
            return Made(genie_mat_from_data(a.Length, CV_32FC2, data, out System.IntPtr m), m);
        }
    }
}
