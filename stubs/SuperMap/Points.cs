// Stand-in for the GIS component suite's point and rectangle types (SuperMap.Data), written from the
// library's callers: plain values and 0-based lists. Leaves out everything that src/ does not call.
using System.Collections.Generic;
using System.Linq;

namespace SuperMap.Data
{
    public struct Point2D
    {
        public Point2D(double x, double y) : this() { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Point3D
    {
        /// <summary>The point that stands for "no point" (off the globe): every coordinate is double.MinValue.</summary>
        public static readonly Point3D Empty = new Point3D(double.MinValue, double.MinValue, double.MinValue);

        public Point3D(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static bool operator ==(Point3D a, Point3D b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Point3D a, Point3D b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Point3D && this == (Point3D)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode(); }
    }

    public struct Size2D
    {
        public Size2D(double width, double height) : this() { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rectangle2D
    {
        public Rectangle2D(Point2D leftBottom, Point2D rightTop) : this()
        {
            Left = leftBottom.X; Bottom = leftBottom.Y; Right = rightTop.X; Top = rightTop.Y;
        }

        public Rectangle2D(Point2D leftBottom, Size2D size)
            : this(leftBottom, new Point2D(leftBottom.X + size.Width, leftBottom.Y + size.Height)) { }

        public double Left { get; private set; }
        public double Bottom { get; private set; }
        public double Right { get; private set; }
        public double Top { get; private set; }
        public double Width { get { return Right - Left; } }
        public double Height { get { return Top - Bottom; } }
        public Point2D Center { get { return new Point2D((Left + Right) / 2, (Bottom + Top) / 2); } }

        internal static Rectangle2D Of(IEnumerable<Point2D> points)
        {
            var list = points.ToList();
            if (list.Count == 0) return new Rectangle2D();
            return new Rectangle2D(new Point2D(list.Min(p => p.X), list.Min(p => p.Y)), new Point2D(list.Max(p => p.X), list.Max(p => p.Y)));
        }
    }

    public class Point2Ds : List<Point2D>
    {
        public Point2Ds() { }
        public Point2Ds(IEnumerable<Point2D> points) : base(points) { }

        public Point2Ds Clone() { return new Point2Ds(this); }
        public Point3Ds ToPoint3Ds() { return new Point3Ds(this.Select(p => new Point3D(p.X, p.Y, 0))); }
    }

    public class Point3Ds : List<Point3D>
    {
        public Point3Ds() { }
        public Point3Ds(IEnumerable<Point3D> points) : base(points) { }

        public Point2Ds ToPoint2Ds() { return new Point2Ds(this.Select(p => new Point2D(p.X, p.Y))); }
    }
}
