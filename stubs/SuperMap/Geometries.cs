// Stand-in for the GIS component suite's geometry classes (SuperMap.Data), written from the library's
// callers. Geometry is real: parts are 0-based lists, the part indexer hands out the part itself,
// AddPart stores a copy, and lengths, inner points and bounds are computed through NetTopologySuite.
// Dispose releases nothing (only managed data is held). Leaves out what src/ does not call.
using System;
using System.Collections.Generic;
using System.Linq;
using NetTopologySuite.Algorithm;
using NetTopologySuite.LinearReferencing;
using Nts = NetTopologySuite.Geometries;

namespace SuperMap.Data
{
    public enum GeometryType
    {
        GeoPoint, GeoLine, GeoRegion, GeoCircle, GeoRectangle, GeoCompound, GeoText,
        GeoPoint3D, GeoLine3D, GeoRegion3D, GeoModel
    }

    public abstract class Geometry : IDisposable
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        public abstract GeometryType Type { get; }
        public GeoStyle Style { get; set; }

        /// <summary>A point inside the geometry.</summary>
        public virtual Point2D InnerPoint
        {
            get
            {
                var p = InteriorPoint.GetInteriorCoord(ToNts());
                return p == null ? Bounds.Center : new Point2D(p.X, p.Y);
            }
        }

        public virtual Rectangle2D Bounds
        {
            get { return Rectangle2D.Of(ToNts().Coordinates.Select(c => new Point2D(c.X, c.Y))); }
        }

        public Geometry Clone()
        {
            var copy = (Geometry)MemberwiseClone();
            if (Style != null) copy.Style = new GeoStyle(Style);
            copy.CopyParts();
            return copy;
        }

        /// <summary>Gives the clone its own parts.</summary>
        protected virtual void CopyParts() { }

        /// <summary>
        /// In the library a geometry wraps a native object that Dispose frees; here the body is
        /// empty, so a disposed geometry stays fully usable.
        /// </summary>
        public void Dispose() { }

        /// <summary>The planar shape, for the analysis of the stand-in.</summary>
        internal abstract Nts.Geometry ToNts();

        /// <summary>Changes every 2D vertex in place; false when a part could not be changed.</summary>
        internal virtual bool Transform(Func<Point2Ds, bool> change) { return false; }

        internal static Nts.Coordinate[] Coordinates(IEnumerable<Point2D> points, bool close)
        {
            var list = points.Select(p => new Nts.Coordinate(p.X, p.Y)).ToList();
            if (close && list.Count > 0 && !list[0].Equals2D(list[list.Count - 1])) list.Add(list[0].Copy());
            return list.ToArray();
        }

        internal static Nts.Geometry Lines(IEnumerable<Point2Ds> parts)
        {
            return Factory.CreateMultiLineString(parts.Where(p => p.Count > 1).Select(p => Factory.CreateLineString(Coordinates(p, false))).ToArray());
        }

        internal static Nts.Geometry Rings(IEnumerable<Point2Ds> parts)
        {
            return Factory.CreateMultiPolygon(parts.Where(p => p.Count > 2).Select(p => Factory.CreatePolygon(Coordinates(p, true))).ToArray());
        }

        internal static Point2D PointAlong(Nts.Geometry lines, double distance)
        {
            var c = new LengthIndexedLine(lines).ExtractPoint(distance);
            return new Point2D(c.X, c.Y);
        }

        internal static Point2Ds Points(Nts.Geometry geometry)
        {
            return new Point2Ds(geometry.Coordinates.Select(c => new Point2D(c.X, c.Y)));
        }
    }

    /// <summary>The parts of a line or region: 0-based, AddPart stores a copy, the indexer hands out the part itself.</summary>
    internal class PartList<TPoints, TPoint> where TPoints : List<TPoint>, new()
    {
        internal List<TPoints> Items = new List<TPoints>();

        internal int Add(TPoints points)
        {
            var copy = new TPoints();
            copy.AddRange(points);
            Items.Add(copy);
            return Items.Count - 1;
        }

        internal PartList<TPoints, TPoint> Copy()
        {
            var copy = new PartList<TPoints, TPoint>();
            Items.ForEach(p => copy.Add(p));
            return copy;
        }
    }

    public abstract class PartGeometry : Geometry
    {
        private PartList<Point2Ds, Point2D> parts = new PartList<Point2Ds, Point2D>();

        public int PartCount { get { return parts.Items.Count; } }
        public Point2Ds this[int index] { get { return parts.Items[index]; } set { parts.Items[index] = value; } }
        public int AddPart(Point2Ds points) { return parts.Add(points); }
        public void SetEmpty() { parts.Items.Clear(); }
        internal List<Point2Ds> Parts { get { return parts.Items; } }
        protected override void CopyParts() { parts = parts.Copy(); }
        internal override bool Transform(Func<Point2Ds, bool> change) { return Parts.All(change); }
    }

    public abstract class PartGeometry3D : Geometry3D
    {
        private PartList<Point3Ds, Point3D> parts = new PartList<Point3Ds, Point3D>();

        public int PartCount { get { return parts.Items.Count; } }
        public Point3Ds this[int index] { get { return parts.Items[index]; } set { parts.Items[index] = value; } }
        public int AddPart(Point3Ds points) { return parts.Add(points); }
        internal List<Point3Ds> Parts { get { return parts.Items; } }

        protected override void CopyParts()
        {
            base.CopyParts();
            parts = parts.Copy();
        }

        internal override IEnumerable<Point3D> Vertices3D() { return Parts.SelectMany(p => p); }
        internal List<Point2Ds> Parts2D { get { return Parts.Select(p => p.ToPoint2Ds()).ToList(); } }
    }

    public class GeoPoint : Geometry
    {
        public GeoPoint() { }
        public GeoPoint(Point2D point) : this(point.X, point.Y) { }
        public GeoPoint(double x, double y) { X = x; Y = y; }

        public double X { get; set; }
        public double Y { get; set; }
        public override GeometryType Type { get { return GeometryType.GeoPoint; } }
        public override Point2D InnerPoint { get { return new Point2D(X, Y); } }
        internal override Nts.Geometry ToNts() { return Factory.CreatePoint(new Nts.Coordinate(X, Y)); }

        internal override bool Transform(Func<Point2Ds, bool> change)
        {
            var points = new Point2Ds { InnerPoint };
            bool done = change(points);
            X = points[0].X;
            Y = points[0].Y;
            return done;
        }
    }

    public class GeoLine : PartGeometry
    {
        public GeoLine() { }
        public GeoLine(Point2Ds points) { AddPart(points); }

        public override GeometryType Type { get { return GeometryType.GeoLine; } }
        public double Length { get { return ToNts().Length; } }

        /// <summary>The point at half the line's length.</summary>
        public override Point2D InnerPoint { get { return FindPointOnLineByDistance(Length / 2); } }

        public Point2D FindPointOnLineByDistance(double distance) { return PointAlong(ToNts(), distance); }

        public bool Reverse()
        {
            Parts.Reverse();
            Parts.ForEach(p => p.Reverse());
            return true;
        }

        internal override Nts.Geometry ToNts() { return Lines(Parts); }
    }

    public class GeoRegion : PartGeometry
    {
        public override GeometryType Type { get { return GeometryType.GeoRegion; } }

        /// <summary>The boundary as a line: each part closed.</summary>
        public GeoLine ConvertToLine()
        {
            var line = new GeoLine();
            foreach (var part in Parts) line.AddPart(Points(Factory.CreateLineString(Coordinates(part, true))));
            return line;
        }

        internal override Nts.Geometry ToNts() { return Rings(Parts); }

        internal static GeoRegion From(Nts.Geometry polygonal)
        {
            var region = new GeoRegion();
            for (int i = 0; i < polygonal.NumGeometries; i++)
            {
                var polygon = (Nts.Polygon)polygonal.GetGeometryN(i);
                region.AddPart(Points(polygon.ExteriorRing));
                foreach (var hole in polygon.InteriorRings) region.AddPart(Points(hole));
            }
            return region;
        }
    }

    public class GeoCircle : Geometry
    {
        public GeoCircle() { }
        public GeoCircle(Point2D center, double radius) { Center = center; Radius = radius; }

        public Point2D Center { get; set; }
        public double Radius { get; set; }
        public override GeometryType Type { get { return GeometryType.GeoCircle; } }
        public override Point2D InnerPoint { get { return Center; } }

        public GeoRegion ConvertToRegion(int segmentCount)
        {
            var ring = new Point2Ds();
            for (int i = 0; i <= segmentCount; i++)
            {
                double a = 2 * Math.PI * (i % segmentCount) / segmentCount;
                ring.Add(new Point2D(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a)));
            }
            var region = new GeoRegion();
            region.AddPart(ring);
            return region;
        }

        internal override Nts.Geometry ToNts() { return ConvertToRegion(72).ToNts(); }
    }

    public class GeoRectangle : Geometry
    {
        private Rectangle2D rectangle;

        public GeoRectangle(Rectangle2D rectangle) { this.rectangle = rectangle; }

        public override GeometryType Type { get { return GeometryType.GeoRectangle; } }
        public override Point2D InnerPoint { get { return rectangle.Center; } }

        public GeoRegion ConvertToRegion()
        {
            var region = new GeoRegion();
            region.AddPart(new Point2Ds
            {
                new Point2D(rectangle.Left, rectangle.Bottom), new Point2D(rectangle.Right, rectangle.Bottom),
                new Point2D(rectangle.Right, rectangle.Top), new Point2D(rectangle.Left, rectangle.Top),
                new Point2D(rectangle.Left, rectangle.Bottom)
            });
            return region;
        }

        internal override Nts.Geometry ToNts() { return ConvertToRegion().ToNts(); }
    }

    public class GeoCompound : Geometry
    {
        private List<Geometry> parts = new List<Geometry>();

        public override GeometryType Type { get { return GeometryType.GeoCompound; } }

        public int AddPart(Geometry geometry)
        {
            parts.Add(geometry.Clone());
            return parts.Count - 1;
        }

        protected override void CopyParts() { parts = parts.Select(p => p.Clone()).ToList(); }
        internal override Nts.Geometry ToNts() { return Factory.BuildGeometry(parts.Select(p => p.ToNts()).ToList()); }
        internal override bool Transform(Func<Point2Ds, bool> change) { return parts.All(p => p.Transform(change)); }
    }

    public class TextPart
    {
        public double X { get; set; }
        public double Y { get; set; }
        public string Text { get; set; }
        public double Rotation { get; set; }
        internal TextPart Copy() { return (TextPart)MemberwiseClone(); }
    }

    public class GeoText : Geometry
    {
        private List<TextPart> parts = new List<TextPart>();

        public override GeometryType Type { get { return GeometryType.GeoText; } }
        public TextStyle TextStyle { get; set; }
        public int PartCount { get { return parts.Count; } }

        public TextPart this[int index]
        {
            get { return parts[index]; }
            set { parts[index] = value; }
        }

        public int AddPart(TextPart part)
        {
            parts.Add(part.Copy());
            return parts.Count - 1;
        }

        public void SetEmpty() { parts.Clear(); }

        /// <summary>One part per character, spread evenly along the line and turned with it.</summary>
        public static GeoText MakeAlongLineText(string text, GeoLine line)
        {
            var geoText = new GeoText();
            var indexed = new LengthIndexedLine(line.ToNts());
            double length = line.Length;
            for (int i = 0; i < text.Length; i++)
            {
                double at = length * (i + 0.5) / text.Length;
                var c = indexed.ExtractPoint(at);
                var ahead = indexed.ExtractPoint(Math.Min(at + length / 1000, length));
                var behind = indexed.ExtractPoint(Math.Max(at - length / 1000, 0));
                double rotation = Math.Atan2(ahead.Y - behind.Y, ahead.X - behind.X) * 180 / Math.PI;
                geoText.parts.Add(new TextPart { X = c.X, Y = c.Y, Text = text[i].ToString(), Rotation = rotation });
            }
            return geoText;
        }

        protected override void CopyParts() { parts = parts.Select(p => p.Copy()).ToList(); }

        internal override Nts.Geometry ToNts()
        {
            return Factory.CreateMultiPointFromCoords(parts.Select(p => new Nts.Coordinate(p.X, p.Y)).ToArray());
        }
    }

    public abstract class Geometry3D : Geometry
    {
        public GeoStyle3D Style3D { get; set; }

        protected override void CopyParts()
        {
            if (Style3D != null) Style3D = new GeoStyle3D(Style3D);
        }

        /// <summary>The inner point of the flat shape, at the mean height of the vertices.</summary>
        public virtual Point3D InnerPoint3D
        {
            get
            {
                var p = InnerPoint;
                var zs = Vertices3D().Select(v => v.Z).DefaultIfEmpty(0);
                return new Point3D(p.X, p.Y, zs.Average());
            }
        }

        internal virtual IEnumerable<Point3D> Vertices3D() { return Enumerable.Empty<Point3D>(); }
    }

    public class GeoPoint3D : Geometry3D
    {
        public GeoPoint3D() { }
        public GeoPoint3D(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public override GeometryType Type { get { return GeometryType.GeoPoint3D; } }
        public override Point3D InnerPoint3D { get { return new Point3D(X, Y, Z); } }
        public override Point2D InnerPoint { get { return new Point2D(X, Y); } }
        internal override Nts.Geometry ToNts() { return Factory.CreatePoint(new Nts.Coordinate(X, Y)); }
    }

    public class GeoLine3D : PartGeometry3D
    {
        public GeoLine3D() { }
        public GeoLine3D(Point3Ds points) { AddPart(points); }

        public override GeometryType Type { get { return GeometryType.GeoLine3D; } }
        public override Point2D InnerPoint { get { return PointAlong(ToNts(), ToNts().Length / 2); } }
        internal override Nts.Geometry ToNts() { return Lines(Parts2D); }
    }

    public class GeoRegion3D : PartGeometry3D
    {
        public override GeometryType Type { get { return GeometryType.GeoRegion3D; } }
        internal override Nts.Geometry ToNts() { return Rings(Parts2D); }
    }

    /// <summary>A 3D model: only its type is read by the library; it has no shape here.</summary>
    public class GeoModel : Geometry3D
    {
        public override GeometryType Type { get { return GeometryType.GeoModel; } }
        internal override Nts.Geometry ToNts() { return Factory.CreatePoint(); }
    }
}
