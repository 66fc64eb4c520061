// Stand-in for OpenCVForUnity.Rect: an integer rectangle (x, y, width, height).
namespace OpenCVForUnity
{
    public class Rect
    {
        public int x;
        public int y;
        public int width;
        public int height;

        public Rect(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public override string ToString()
        {
            return "{" + x + ", " + y + ", " + width + "x" + height + "}";
        }
    }
}
