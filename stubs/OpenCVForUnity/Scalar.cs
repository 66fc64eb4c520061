// Stand-in for OpenCVForUnity.Scalar: four doubles (colours, per-channel values); missing ones are 0.
namespace OpenCVForUnity
{
    public class Scalar
    {
        public double[] val;

        public Scalar(double v0) : this(v0, 0, 0, 0) { }

        public Scalar(double v0, double v1, double v2) : this(v0, v1, v2, 0) { }

        public Scalar(double v0, double v1, double v2, double v3)
        {
            val = new double[] { v0, v1, v2, v3 };
        }

        public static Scalar all(double v)
        {
            return new Scalar(v, v, v, v);
        }
    }
}
