/*
 * Holds a point's coordinates plus two integer tags. tr is the track number and n the point's
 * index within its track, both set by the multi-track Generate; the three-argument constructor
 * leaves both at 0.
 */
namespace Wayback
{
    public class Point3D
    {
        public Point3D()
        {
            Clear();
        }
        public Point3D(double _X, double _Y, double _Z)
        {
            X = _X;
            Y = _Y;
            Z = _Z;
        }
        public Point3D(double _X, double _Y, double _Z, int _tr)
        {
            X = _X;
            Y = _Y;
            Z = _Z;
            tr = _tr;
        }

        public int n = 0;
        public int tr = 0;
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public void Clear()
        {
            n = 0;
            tr = 0;
            X = 0;
            Y = 0;
            Z = 0;
        }
    }
}
