// Stand-in for OpenCVForUnity.CvType: the Mat type codes the app uses (OpenCV's values: depth + 8 * (channels - 1)).
namespace OpenCVForUnity
{
    public class CvType
    {
        public const int CV_32S = 4;
        public const int CV_8UC1 = 0;
        public const int CV_8UC3 = 16;
        public const int CV_8UC4 = 24;
        public const int CV_32FC3 = 21;
    }
}
