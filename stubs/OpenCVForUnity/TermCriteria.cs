// Stand-in for OpenCVForUnity.TermCriteria: when an iterative algorithm (kmeans) stops.
namespace OpenCVForUnity
{
    public class TermCriteria
    {
        public const int MAX_ITER = 1;
        public const int EPS = 2;

        public int type;
        public int maxCount;
        public double epsilon;

        public TermCriteria(int type, int maxCount, double epsilon)
        {
            this.type = type;
            this.maxCount = maxCount;
            this.epsilon = epsilon;
        }
    }
}
