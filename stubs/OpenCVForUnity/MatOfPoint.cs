// Stand-in for OpenCVForUnity.MatOfPoint: a column Mat of integer points (CV_32SC2), for fillPoly.
using static OpenCVForUnity.NativeMethods;

namespace OpenCVForUnity
{
    public class MatOfPoint : Mat
    {
        const int CV_32SC2 = 12;

        public MatOfPoint(params Point[] a) : base(Build(a)) { }

        static System.IntPtr Build(Point[] a)
        {
            var data = new int[a.Length * 2];
            for (int i = 0; i < a.Length; i++)
            {
                data[2 * i] = (int)a[i].x;
                data[2 * i + 1] = (int)a[i].y;
            }
            return Made(genie_mat_from_data(a.Length, CV_32SC2, data, out System.IntPtr m), m);
        }
    }
}
