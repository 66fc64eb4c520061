// Stand-in for OpenCVForUnity.Point: a 2D point with double coordinates (a class, so == compares references).
namespace OpenCVForUnity
{
    public class Point
    {
        public double x;
        public double y;

        public Point() { }

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public Point clone()
        {
            return new Point(x, y);
        }

        public override string ToString()
        {
            return "{" + x + ", " + y + "}";
        }
    }
}
