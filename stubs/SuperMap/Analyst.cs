// Stand-in for the GIS component suite's geometric analysis (SuperMap.Data.Geometrist and
// SuperMap.Analyst.SpatialAnalyst), written from the library's callers. Real, through
// NetTopologySuite: distance, nearest point, line splitting, parallels and buffers.
using System;
using System.Linq;
using NetTopologySuite.LinearReferencing;
using NetTopologySuite.Operation.Buffer;
using NetTopologySuite.Operation.Distance;
using SuperMap.Data;

namespace SuperMap.Data
{
    public static class Geometrist
    {
        public static double Distance(Geometry first, Geometry second) { return first.ToNts().Distance(second.ToNts()); }

        /// <summary>The point of the line nearest to the point.</summary>
        public static Point2D NearestPointToVertex(Point2D point, GeoLine line)
        {
            var nearest = DistanceOp.NearestPoints(line.ToNts(), new GeoPoint(point).ToNts())[0];
            return new Point2D(nearest.X, nearest.Y);
        }

        /// <summary>The pieces of the line before and after the point; the whole line when the point is within tolerance of an end.</summary>
        public static GeoLine[] SplitLine(GeoLine line, GeoPoint point, double tolerance)
        {
            var shape = line.ToNts();
            var indexed = new LengthIndexedLine(shape);
            double at = indexed.Project(point.ToNts().Coordinate);
            if (at <= tolerance || at >= shape.Length - tolerance) return new[] { line.Clone() as GeoLine };
            return new[] { indexed.ExtractLine(0, at), indexed.ExtractLine(at, shape.Length) }
                .Select(piece => new GeoLine(Geometry.Points(piece))).ToArray();
        }

        /// <summary>The line from the point to the point moved by (end - start).</summary>
        public static GeoLine ComputeParallel(Point2D point, Point2D start, Point2D end)
        {
            return new GeoLine(new Point2Ds { point, new Point2D(point.X + end.X - start.X, point.Y + end.Y - start.Y) });
        }
    }
}

namespace SuperMap.Analyst.SpatialAnalyst
{
    public enum BufferEndType { Round, Flat }

    public enum BufferRadiusUnit { Meter }

    public class BufferAnalystParameter
    {
        public BufferEndType EndType { get; set; }
        public double LeftDistance { get; set; }
        public double RightDistance { get; set; }
        public BufferRadiusUnit RadiusUnit { get; set; }
        public int SemicircleLineSegment { get; set; }
    }

    public static class BufferAnalystGeometry
    {
        public static GeoRegion CreateBuffer(Geometry geometry, BufferAnalystParameter parameter)
        {
            return CreateBuffer(geometry, parameter, null);
        }

        /// <summary>The buffer of the geometry; null when it is empty.</summary>
        public static GeoRegion CreateBuffer(Geometry geometry, BufferAnalystParameter parameter, PrjCoordSys prjCoordSys)
        {
            double distance = parameter.LeftDistance;
            if (prjCoordSys != null && prjCoordSys.Type == PrjCoordSysType.EarthLongitudeLatitude) distance /= PrjCoordSys.MetresPerDegree;
            var settings = new BufferParameters(Math.Max(1, parameter.SemicircleLineSegment / 2),
                parameter.EndType == BufferEndType.Round ? NetTopologySuite.Operation.Buffer.EndCapStyle.Round : NetTopologySuite.Operation.Buffer.EndCapStyle.Flat);
            var buffer = geometry.ToNts().Buffer(distance, settings);
            return buffer.IsEmpty ? null : GeoRegion.From(buffer);
        }
    }
}
