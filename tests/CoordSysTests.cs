/*
 * Checks the coordinate-system helpers suPrjCoordSys and suSuperMap. It covers the Chinese text
 * they give for a projection, a unit or a system type, spherical Web Mercator conversion, and
 * projecting points, rectangles and geometries with a given system and back. It also covers
 * picking a Gauss-Kruger zone from a longitude and measuring in metres and degrees. Inputs are
 * built with the Line, Region and Points helpers from Support and compared against fixed values,
 * so most assertions round to a set number of decimals.
 */
using System;
using SuperMap.Data;
using Xunit;
using static AlriLio.Utils.Supermap.Tests.Support;

namespace AlriLio.Utils.Supermap.Tests
{
    public class CoordSysTests
    {
        /// <summary>
        /// Gauss-Kruger zone 20 of the 6° series has its central meridian at 117° (20·6 − 3).
        /// Points at longitude 117 therefore project to the false easting 500000 exactly.
        /// </summary>
        private static readonly PrjCoordSys Zone20 = new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone20);

        [Fact]
        public void Job2_DescribesSystemUnitAndType()
        {
            // GetProjInfo gives tab-separated label and value lines, with values to six decimals;
            // only the first line's position is checked, the others only for presence.
            string info = suPrjCoordSys.GetProjInfo(Zone20);
            Assert.StartsWith("投影方式\tGauss-Kruger", info);
            Assert.Contains("中央经线\t117.000000", info);
            Assert.Contains("水平偏移量\t500000.000000", info);
            Assert.Contains("参考椭球体\tKrasovsky 1940", info);
            Assert.Equal("米", suPrjCoordSys.GetUnit(Unit.Meter));
            Assert.Equal("经纬坐标系", suPrjCoordSys.GetPJType(PrjCoordSysType.EarthLongitudeLatitude));
        }

        [Fact]
        public void GetProjInfo_TellsEachKindOfSystem()
        {
            string earth = suPrjCoordSys.GetProjInfo(new PrjCoordSys(PrjCoordSysType.EarthLongitudeLatitude));
            Assert.StartsWith("大地参照系\tWGS 1984", earth);
            Assert.Contains("椭球长轴\t6378137.000000", earth);
            Assert.DoesNotContain("投影方式", earth);
            Assert.Equal("平面坐标系无投影参数", suPrjCoordSys.GetProjInfo(new PrjCoordSys(PrjCoordSysType.NonEarth)));
            Assert.Throws<NullReferenceException>(() => suPrjCoordSys.GetProjInfo(null));
        }

        [Fact]
        public void GetUnitAndGetPJType_Defaults()
        {
            // A unit value outside the enum gives an empty string rather than an exception, and
            // predefined and user-defined projected systems get different labels.
            Assert.Equal("", suPrjCoordSys.GetUnit((Unit)99));
            Assert.Equal("投影坐标系----系统预定义", suPrjCoordSys.GetPJType(PrjCoordSysType.Gauss_Kruger_Zone_27N));
            Assert.Equal("普通平面坐标系", suPrjCoordSys.GetPJType(PrjCoordSysType.NonEarth));
            Assert.Equal("投影坐标系----用户自定义", suPrjCoordSys.GetPJType(PrjCoordSysType.UserDefined));
        }

        [Fact]
        public void Job3_ConvertsDegreesAndWebMercator()
        {
            // Spherical Web Mercator on radius R = 6378137 uses x = R·λ, so 180° gives π·6378137 ≈
            // 20037508.34 and the equator gives y = 0; the inverse returns 180 to nine decimals.
            double[] metres = suPrjCoordSys.CoordsConvertFromJWToMKT(180, 0);
            Assert.Equal(20037508.34, metres[0], 2);
            Assert.Equal(0, metres[1], 6);
            double[] degrees = suPrjCoordSys.CoordsConvertFromMKTToJW(metres[0], 0);
            Assert.Equal(180, degrees[0], 9);

            // For latitude 45, y = R·ln(tan(45° + 45°/2)) = 6378137 · 0.8813736 ≈ 5621521.49, and
            // 90° of longitude is half of 20037508.34.
            GeoLine line = suPrjCoordSys.Forward(Line(0, 0, 90, 45));
            Assert.Equal(10018754.17, line[0][1].X, 2);
            Assert.Equal(5621521.49, line[0][1].Y, 2);
            // A null line is expected back as an empty line with no parts, not as null or an
            // exception.
            Assert.Equal(0, suPrjCoordSys.Forward((GeoLine)null).PartCount);
        }

        [Fact]
        public void Mercator_RoundTripsPointsLinesAndRegions()
        {
            // A point south and west of the origin must survive Forward then Inverse to nine
            // decimals, so neither step may lose the negative signs.
            Point2D back = suPrjCoordSys.Inverse(suPrjCoordSys.Forward(-73.99, -40.5).X, suPrjCoordSys.Forward(-73.99, -40.5).Y);
            Assert.Equal(-73.99, back.X, 9);
            Assert.Equal(-40.5, back.Y, 9);
            GeoLine line = suPrjCoordSys.Inverse(suPrjCoordSys.Forward(Line(1, 2, 3, 4)));
            Assert.Equal(4, line[0][1].Y, 9);
            // Regions are converted vertex by vertex: the third vertex equals (1, 1) projected on
            // its own.
            GeoRegion region = suPrjCoordSys.Forward(Region(0, 0, 1, 0, 1, 1));
            Assert.Equal(suPrjCoordSys.Forward(1, 1).Y, region[0][2].Y, 6);
            Assert.Equal(1, suPrjCoordSys.Inverse(region)[0][2].Y, 9);
        }

        [Fact]
        public void Job4_ProjectsAndUnprojectsWithASystem()
        {
            // On the central meridian 117 the easting is the false easting 500000; the northing of
            // latitude 30, near 3.32 million metres, is only bounded.
            Point2D projected = suPrjCoordSys.PointForward(Zone20, new Point2D(117, 30));
            Assert.Equal(500000, projected.X, 3);
            Assert.InRange(projected.Y, 3310000, 3330000);
            Point2D back = suPrjCoordSys.PointInverse(Zone20, projected);
            Assert.Equal(117, back.X, 9);
            Assert.Equal(30, back.Y, 9);

            // The rectangle's lower-left corner is (117, 30), so its projected Bottom equals the
            // northing of the point projected above.
            Rectangle2D rect = suSuperMap.Forward(new Rectangle2D(new Point2D(117, 30), new Point2D(118, 31)), Zone20);
            Assert.Equal(projected.Y, rect.Bottom, 6);
            Assert.Equal(118, suSuperMap.Inverse(rect, Zone20).Right, 9);
            GeoPoint point = suSuperMap.Forward(new GeoPoint(117, 30), Zone20);
            Assert.Equal(projected.Y, point.Y, 6);
            Assert.Equal(30, suSuperMap.Inverse(point, Zone20).Y, 9);
            GeoLine line = suSuperMap.Forward(Line(117, 30, 117, 31), Zone20);
            Assert.Equal(31, suSuperMap.Inverse(line, Zone20)[0][1].Y, 9);
            GeoRegion region = suSuperMap.Forward(Region(117, 30, 118, 30, 118, 31), Zone20);
            Assert.Equal(118, suSuperMap.Inverse(region, Zone20)[0][1].X, 9);
            // A circle is expected to project to a region, not a circle, with 101 vertices in its
            // one part and its inner point still on easting 500000.
            var circle = (GeoRegion)suSuperMap.Forward(new GeoCircle(new Point2D(117, 30), 0.01), Zone20);
            Assert.Equal(101, circle[0].Count);
            Assert.Equal(500000, circle.InnerPoint.X, 0);
            Assert.IsType<GeoRegion>(suSuperMap.Inverse(new GeoRectangle(new Rectangle2D(new Point2D(0, 0), new Point2D(10, 10))), Zone20));

            // 3D geometries keep Z as given (12) while X and Y are projected as for the 2D point.
            var line3D = suSuperMap.Forward(new GeoLine3D(new Point3Ds { new Point3D(117, 30, 12) }), Zone20);
            Assert.Equal(projected.Y, line3D[0][0].Y, 6);
            Assert.Equal(12, line3D[0][0].Z);
            Assert.Equal(30, suSuperMap.Inverse(line3D, Zone20)[0][0].Y, 9);
            var region3D = new GeoRegion3D();
            region3D.AddPart(new Point3Ds { new Point3D(117, 30, 5) });
            Assert.Equal(117, suSuperMap.Inverse(suSuperMap.Forward(region3D, Zone20), Zone20)[0][0].X, 9);

            GeoPoint moved = new GeoPoint(117, 30);
            // Convert changes the point it is given in place: converting from geographic to Zone20
            // leaves moved at easting 500000.
            suSuperMap.Convert(moved, new PrjCoordSys(PrjCoordSysType.EarthLongitudeLatitude), Zone20);
            Assert.Equal(500000, moved.X, 3);
        }

        [Fact]
        public void Conversions_FailOrPassThroughWhereTheSystemSaysSo()
        {
            var plane = new PrjCoordSys(PrjCoordSysType.NonEarth);
            // Point conversion with a plain (NonEarth) or UserDefined system throws Exception
            // itself; Assert.Throws wants that exact type, so a subclass would not pass.
            Assert.Throws<Exception>(() => suPrjCoordSys.PointForward(plane, new Point2D(1, 2)));
            Assert.Throws<Exception>(() => suPrjCoordSys.PointInverse(new PrjCoordSys(PrjCoordSysType.UserDefined), new Point2D(1, 2)));
            var rect = new Rectangle2D(new Point2D(1, 2), new Point2D(3, 4));
            // Rectangle conversion instead hands the rectangle back unchanged for a plain system
            // or a null one.
            Assert.Equal(rect, suSuperMap.Inverse(rect, plane));
            Assert.Equal(rect, suSuperMap.Forward(rect, null));

            var line = Line(117, 30, 118, 31);
            var earth = new PrjCoordSys(PrjCoordSysType.EarthLongitudeLatitude);
            // With a geographic system, Forward and Inverse return the very same instance; with
            // Zone20 the line is projected vertex by vertex.
            Assert.Same(line, suSuperMap.Forward((Geometry)line, earth));
            Assert.Same(line, suSuperMap.Inverse((Geometry)line, earth));
            Assert.Equal(suPrjCoordSys.PointForward(Zone20, new Point2D(118, 31)).X, ((GeoLine)suSuperMap.Forward((Geometry)line, Zone20))[0][1].X, 6);
        }

        [Fact]
        public void Job5_PicksZonesAndMeasuresInMetresAndDegrees()
        {
            var point = new Point2D(117, 30);
            // The two pickers use different zone series: suPrjCoordSys gives the 6° zone 20 for
            // longitude 117, while suSuperMap gives Gauss_Kruger_Zone_27N.
            Assert.Equal(PrjCoordSysType.GaussKruger_Zone20, suPrjCoordSys.GetPrjCoordSys(point).Type);
            Assert.Equal(PrjCoordSysType.Gauss_Kruger_Zone_27N, suSuperMap.GetPrjCoordSys(point).Type);
            // At (117, 30), 1000 metres is expected to be 1000/110850 degrees, and one degree of
            // latitude along 117 must measure between 110800 and 110900 metres.
            Assert.Equal(1000 / 110850.0, suSuperMap.GetDegreeLength(point, 1000), 5);
            Assert.InRange(suSuperMap.GetDistance(Points(117, 30, 117, 31)), 110800, 110900);
        }

        [Fact]
        public void Zones_TakeTheLowerBandAtAnEdgeAndNoneOutside()
        {
            // The expected 6° zones fit ceiling(longitude / 6): 78 falls to zone 13, 117 to zone
            // 20 and 138 to zone 23, taking the lower band at an exact edge. Outside 72 to 138,
            // and for NaN, no system is given.
            Assert.Equal(PrjCoordSysType.GaussKruger_Zone13, suPrjCoordSys.GetPrjCoordSys(new Point2D(78, 0)).Type);
            Assert.Equal(PrjCoordSysType.GaussKruger_Zone23, suPrjCoordSys.GetPrjCoordSys(new Point2D(138, 0)).Type);
            Assert.Null(suPrjCoordSys.GetPrjCoordSys(new Point2D(71.99, 0)));
            Assert.Null(suPrjCoordSys.GetPrjCoordSys(new Point2D(138.01, 0)));
            Assert.Null(suPrjCoordSys.GetPrjCoordSys(new Point2D(double.NaN, 0)));
            // suSuperMap's zones step by 3° (76.5 to 13N, 136.5 to 33N, twenty zones apart), and
            // 73.4 lies outside them.
            Assert.Equal(PrjCoordSysType.Gauss_Kruger_Zone_13N, suSuperMap.GetPrjCoordSys(new Point2D(76.5, 0)).Type);
            Assert.Equal(PrjCoordSysType.Gauss_Kruger_Zone_33N, suSuperMap.GetPrjCoordSys(new Point2D(136.5, 0)).Type);
            Assert.Null(suSuperMap.GetPrjCoordSys(new Point2D(73.4, 0)));

            // Outside the zones nothing is converted: longitude 10 gives 1000 back as is, (0,0) to
            // (3,4) measures a plain 5, and a single point measures 0.
            Assert.Equal(1000, suSuperMap.GetDegreeLength(new Point2D(10, 0), 1000));
            Assert.Equal(5, suSuperMap.GetDistance(Points(0, 0, 3, 4)), 9);
            Assert.Equal(0, suSuperMap.GetDistance(Points(0, 0)));
        }
    }
}
