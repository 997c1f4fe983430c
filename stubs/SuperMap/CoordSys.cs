// Stand-in for the GIS component suite's coordinate systems (SuperMap.Data), written from the
// library's callers. Real for the types that src/ names: WGS 1984 longitude and latitude, the plane
// (NonEarth) and user-defined systems that cannot be converted, and the Gauss-Krueger zones
// (transverse Mercator on the Krasovsky 1940 spheroid, scale 1, false easting 500000), projected
// through ProjNET. Datum shifts are left out.
using System;
using System.Collections.Generic;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace SuperMap.Data
{
    public enum PrjCoordSysType
    {
        UserDefined, NonEarth, EarthLongitudeLatitude,
        GaussKruger_Zone13, GaussKruger_Zone14, GaussKruger_Zone15, GaussKruger_Zone16, GaussKruger_Zone17,
        GaussKruger_Zone18, GaussKruger_Zone19, GaussKruger_Zone20, GaussKruger_Zone21, GaussKruger_Zone22,
        GaussKruger_Zone23,
        Gauss_Kruger_Zone_13N, Gauss_Kruger_Zone_14N, Gauss_Kruger_Zone_15N, Gauss_Kruger_Zone_16N,
        Gauss_Kruger_Zone_17N, Gauss_Kruger_Zone_18N, Gauss_Kruger_Zone_19N, Gauss_Kruger_Zone_20N,
        Gauss_Kruger_Zone_21N, Gauss_Kruger_Zone_22N, Gauss_Kruger_Zone_23N, Gauss_Kruger_Zone_24N,
        Gauss_Kruger_Zone_25N, Gauss_Kruger_Zone_26N, Gauss_Kruger_Zone_27N, Gauss_Kruger_Zone_28N,
        Gauss_Kruger_Zone_29N, Gauss_Kruger_Zone_30N, Gauss_Kruger_Zone_31N, Gauss_Kruger_Zone_32N,
        Gauss_Kruger_Zone_33N
    }

    public enum Unit { Degree, Second, Minute, Radian, Foot, Inch, Yard, Mile, Millimeter, Centimeter, Decimeter, Meter, Kilometer }

    public class GeoSpheroid
    {
        public string Name { get; internal set; }
        public double Axis { get; internal set; }
        public double Flatten { get; internal set; }
    }

    public class GeoDatum
    {
        public string Name { get; internal set; }
        public GeoSpheroid GeoSpheroid { get; internal set; }
    }

    public class GeoPrimeMeridian
    {
        public double LongitudeValue { get; internal set; }
    }

    public class GeoCoordSys
    {
        public string Name { get; internal set; }
        public GeoDatum GeoDatum { get; internal set; }
        public GeoPrimeMeridian GeoPrimeMeridian { get; internal set; }
    }

    public class Projection
    {
        public override string ToString() { return "Type: Gauss-Kruger"; }
    }

    public class PrjParameter
    {
        public double CentralMeridian { get; internal set; }
        public double CentralParallel { get; internal set; }
        public double StandardParallel1 { get; internal set; }
        public double StandardParallel2 { get; internal set; }
        public double FalseEasting { get; internal set; }
        public double FalseNorthing { get; internal set; }
        public double ScaleFactor { get; internal set; }
        public double Azimuth { get; internal set; }
        public double FirstPointLongitude { get; internal set; }
        public double SecondPointLongitude { get; internal set; }
    }

    public class PrjCoordSys : IDisposable
    {
        /// <summary>Metres per degree along the equator of the 6378137 m sphere.</summary>
        internal const double MetresPerDegree = 111319.49079327357;

        private readonly MathTransform forward;

        public PrjCoordSys(PrjCoordSysType type)
        {
            Type = type;
            PrjParameter = new PrjParameter();
            if (type == PrjCoordSysType.EarthLongitudeLatitude)
            {
                GeoCoordSys = Geographic("WGS 1984", "WGS 1984", 6378137, 298.257223563);
                return;
            }
            double centralMeridian;
            if (type >= PrjCoordSysType.Gauss_Kruger_Zone_13N)
                centralMeridian = 75 + 3 * (type - PrjCoordSysType.Gauss_Kruger_Zone_13N);
            else if (type >= PrjCoordSysType.GaussKruger_Zone13)
                centralMeridian = 6 * (13 + (type - PrjCoordSysType.GaussKruger_Zone13)) - 3;
            else
                return;
            GeoCoordSys = Geographic("Beijing 1954", "Krasovsky 1940", 6378245, 298.3);
            Projection = new Projection();
            PrjParameter = new PrjParameter { CentralMeridian = centralMeridian, FalseEasting = 500000, ScaleFactor = 1 };
            forward = TransverseMercator(GeoCoordSys, PrjParameter);
        }

        public PrjCoordSysType Type { get; private set; }
        public PrjParameter PrjParameter { get; private set; }
        public GeoCoordSys GeoCoordSys { get; private set; }
        public Projection Projection { get; private set; }

        /// <summary>
        /// The body is empty in this stub, while SuperMap's PrjCoordSys.Dispose releases the
        /// object's native resources.
        /// </summary>
        public void Dispose() { }

        private static GeoCoordSys Geographic(string datum, string spheroid, double axis, double inverseFlattening)
        {
            return new GeoCoordSys
            {
                Name = datum,
                GeoDatum = new GeoDatum
                {
                    Name = datum,
                    GeoSpheroid = new GeoSpheroid { Name = spheroid, Axis = axis, Flatten = 1 / inverseFlattening }
                },
                GeoPrimeMeridian = new GeoPrimeMeridian { LongitudeValue = 0 }
            };
        }

        private static MathTransform TransverseMercator(GeoCoordSys geo, PrjParameter parameter)
        {
            var factory = new CoordinateSystemFactory();
            var spheroid = geo.GeoDatum.GeoSpheroid;
            var ellipsoid = factory.CreateFlattenedSphere(spheroid.Name, spheroid.Axis, 1 / spheroid.Flatten, LinearUnit.Metre);
            var datum = factory.CreateHorizontalDatum(geo.GeoDatum.Name, DatumType.HD_Geocentric, ellipsoid, null);
            var geographic = factory.CreateGeographicCoordinateSystem(geo.GeoDatum.Name, AngularUnit.Degrees, datum,
                PrimeMeridian.Greenwich, new AxisInfo("Lon", AxisOrientationEnum.East), new AxisInfo("Lat", AxisOrientationEnum.North));
            var projection = factory.CreateProjection("Gauss-Kruger", "transverse_mercator", new List<ProjectionParameter>
            {
                new ProjectionParameter("latitude_of_origin", parameter.CentralParallel),
                new ProjectionParameter("central_meridian", parameter.CentralMeridian),
                new ProjectionParameter("scale_factor", parameter.ScaleFactor),
                new ProjectionParameter("false_easting", parameter.FalseEasting),
                new ProjectionParameter("false_northing", parameter.FalseNorthing)
            });
            var projected = factory.CreateProjectedCoordinateSystem("Gauss-Kruger", geographic, projection, LinearUnit.Metre,
                new AxisInfo("East", AxisOrientationEnum.East), new AxisInfo("North", AxisOrientationEnum.North));
            return new CoordinateTransformationFactory().CreateFromCoordinateSystems(geographic, projected).MathTransform;
        }

        /// <summary>Projects (inverse: unprojects) the points in place; false when the system cannot convert.</summary>
        internal bool Convert(Point2Ds points, bool inverse)
        {
            if (Type == PrjCoordSysType.EarthLongitudeLatitude) return true;
            if (forward == null) return false;
            var transform = inverse ? forward.Inverse() : forward;
            for (int i = 0; i < points.Count; i++)
            {
                double x = points[i].X, y = points[i].Y;
                transform.Transform(ref x, ref y);
                points[i] = new Point2D(x, y);
            }
            return true;
        }
    }

    public class CoordSysTransParameter { }

    public enum CoordSysTransMethod { GeocentricTranslation }

    public static class CoordSysTranslator
    {
        public static bool Forward(Point2Ds points, PrjCoordSys prjCoordSys) { return prjCoordSys.Convert(points, false); }

        public static bool Inverse(Point2Ds points, PrjCoordSys prjCoordSys) { return prjCoordSys.Convert(points, true); }

        /// <summary>Unprojects through the source system and projects through the target, in place.</summary>
        public static bool Convert(Geometry geometry, PrjCoordSys source, PrjCoordSys target, CoordSysTransParameter parameter, CoordSysTransMethod method)
        {
            // This stub ignores the parameter and method arguments, whereas SuperMap applies the
            // chosen datum transformation with them.
            return geometry.Transform(points => Inverse(points, source) && Forward(points, target));
        }
    }
}
