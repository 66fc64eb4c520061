// Stand-in for OpenCVForUnity.Size: width and height as doubles (OpenCV truncates them to ints).
namespace OpenCVForUnity
{
    public class Size
    {
        public double width;
        public double height;

        public Size() { }

        public Size(double width, double height)
        {
            this.width = width;
            this.height = height;
        }
    }
}
