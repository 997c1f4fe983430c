/*
 * Checks the static geometry helpers on suSuperMap: 2D/3D conversion, with heights taken from a
 * constant, from a grid, or from a scene's terrain and surface grids. It also covers region
 * expansion, coordinate strings, distances, line joining and camera measures in a scene. Grid
 * builds a 2 x 2 DatasetGrid over (0,0)-(10,10). The tests read its four cells through the points
 * (2,8), (8,8), (2,2) and (8,2), which give the top-left, top-right, bottom-left and bottom-right
 * values. Line, Region and Points from Support build geometry from flat coordinate lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SuperMap.Data;
using SuperMap.Realspace;
using SuperMap.UI;
using Xunit;
using static AlriLio.Utils.Supermap.Tests.Support;

namespace AlriLio.Utils.Supermap.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// Joins the X values with spaces: the points (0,0) and (1,0) give "0 1".
        /// </summary>
        private static string Xs(IEnumerable<Point2D> points) { return string.Join(" ", points.Select(p => p.X)); }

        /// <summary>A 2 x 2 grid over (0,0)-(10,10): top row 1 2, bottom row 3 4.</summary>
        private static DatasetGrid Grid(double topLeft = 1, double topRight = 2, double bottomLeft = 3, double bottomRight = 4)
        {
            return new DatasetGrid("dem", new Rectangle2D(new Point2D(0, 0), new Point2D(10, 10)),
                new double[,] { { topLeft, topRight }, { bottomLeft, bottomRight } });
        }

        [Fact]
        public void Job7_Turns2DInto3DAndBack()
        {
            var line3D = new GeoLine3D(new Point3Ds { new Point3D(1, 2, 3), new Point3D(4, 5, 6) });
            // Converting the 3D line drops Z and keeps the X values 1 and 4.
            var line = (GeoLine)suSuperMap.Get2DMetry(line3D);
            Assert.Equal("1 4", Xs(line[0]));
            Assert.Equal(7, ((GeoPoint)suSuperMap.Get2DMetry(new GeoPoint3D(7, 8, 9))).X);
            // A geometry that is already 2D comes back as the same instance.
            Assert.Same(line, suSuperMap.Get2DMetry(line));
            var region3D = new GeoRegion3D();
            region3D.AddPart(new Point3Ds { new Point3D(0, 0, 1), new Point3D(1, 0, 1), new Point3D(1, 1, 1) });
            Assert.Equal("0 1 1", Xs(((GeoRegion)suSuperMap.Get2DMetry(region3D))[0]));
            Assert.Equal("0 1 1", Xs(((GeoRegion)suSuperMap.Geometry3DTo2D(region3D))[0]));
            Assert.Equal(8, ((GeoPoint)suSuperMap.Geometry3DTo2D(new GeoPoint3D(7, 8, 9))).Y);

            // With a number, every Z is set to it. Without one, Z is 0.
            Assert.Equal(5, ((GeoLine3D)suSuperMap.Geometry2DTo3D(line, 5))[0][1].Z);
            Assert.Equal(0, ((GeoLine3D)suSuperMap.Geometry2DTo3D(line))[0][1].Z);
            // (8,2) falls in the bottom-right cell of Grid(), whose value is 4.
            Assert.Equal(4, ((GeoPoint3D)suSuperMap.Geometry2DTo3D(new GeoPoint(8, 2), Grid())).Z);
            GeoLine twoParts = Line(2, 2, 8, 2);
            twoParts.AddPart(Points(2, 8, 8, 8));
            var fromGrid = (GeoLine3D)suSuperMap.Geometry2DTo3D(twoParts, Grid());
            // The first part, (2,2)-(8,2), reads the bottom row 3, 4. The second part,
            // (2,8)-(8,8), reads the top row 1, 2.
            Assert.Equal(new[] { 3.0, 4, 1, 2 }, Enumerable.Range(0, fromGrid.PartCount).SelectMany(i => fromGrid[i]).Select(p => p.Z));

            using (var control = new SceneControl())
            {
                Scene scene = control.Scene;
                scene.TerrainGrid = Grid();
                scene.SurfaceGrid = Grid(11, 12, 13, 14);
                var region = (GeoRegion3D)suSuperMap.Geometry2DTo3D(Region(2, 8, 8, 8, 8, 2), scene);
                // Given a scene, Z comes from the terrain grid: (2,8) gives 1, (8,8) gives 2 and
                // (8,2) gives 4.
                Assert.Equal(new[] { 1.0, 2, 4 }, region[0].Select(p => p.Z));
                // With an offset, Z is the surface value 14 at (8,2) plus 2, which gives 16. The
                // surface grid is used here, not the terrain.
                Assert.Equal(16, ((GeoPoint3D)suSuperMap.Geometry2DTo3D(new GeoPoint(8, 2), scene, 2)).Z);
                var raised = (GeoLine3D)suSuperMap.Geometry2DTo3D(twoParts, scene, 2.5);
                // Each Z is the surface value plus 2.5: the bottom row 13, 14 gives 15.5, 16.5 and
                // the top row 11, 12 gives 13.5, 14.5.
                Assert.Equal(new[] { 15.5, 16.5, 13.5, 14.5 }, Enumerable.Range(0, raised.PartCount).SelectMany(i => raised[i]).Select(p => p.Z));
                Assert.Equal(3, ((GeoPoint3D)suSuperMap.Convert2DTo3D(scene, new GeoPoint(2, 2))).Z);
                // The first vertex, (8,8), gets the terrain value 2. The line's second vertex,
                // (8,2), on the next line gets 4.
                Assert.Equal(2, suSuperMap.ConvertToRegion3D(scene, Region(8, 8, 9, 9, 8, 9))[0][0].Z);
                Assert.Equal(4, suSuperMap.ConvertToLine3D(scene, Line(2, 8, 8, 2))[0][1].Z);
                Assert.Equal(3, suSuperMap.ConvertToPoint3D(scene, new GeoPoint(2, 2)).Z);
                // With a null scene the result is null rather than an exception.
                Assert.Null(suSuperMap.ConvertToLine3D(null, line));
            }
        }

        [Fact]
        public void Geometry2DTo3D_FromAGridReusesTheLastZWhereTheGridHasNoValue()
        {
            // The two -9999 cells are the grid's no-value cells.
            DatasetGrid grid = Grid(7, -9999, -9999, 4);
            var region = (GeoRegion3D)suSuperMap.Geometry2DTo3D(Region(2, 8, 8, 8, 20, 20, 8, 2, 2, 2), grid);
            // The vertices are (2,8)=7, then (8,8) with no value reusing 7, then (20,20) outside
            // the grid reusing 7, then (8,2)=4, then (2,2) with no value reusing 4.
            Assert.Equal(new[] { 7.0, 7, 7, 4, 4 }, region[0].Select(p => p.Z));
            var line = (GeoLine3D)suSuperMap.Geometry2DTo3D(Line(2, 2, 8, 2, 8, 8), grid);
            // The first vertex, (2,2), has no value and no earlier Z to reuse, so it gets 0.
            Assert.Equal(new[] { 0.0, 4, 4 }, line[0].Select(p => p.Z));
            // A single point gets the raw -9999, while a point outside the grid throws.
            Assert.Equal(-9999, ((GeoPoint3D)suSuperMap.Geometry2DTo3D(new GeoPoint(2, 2), grid)).Z);
            Assert.Throws<IndexOutOfRangeException>(() => suSuperMap.Geometry2DTo3D(new GeoPoint(20, 2), grid));
        }

        [Fact]
        public void Geometry2DTo3D_DrawsACircleInMetresOnAGlobeAndInDegreesOnAFlatScene()
        {
            var circle = new GeoCircle(new Point2D(117, 30), 0.01);
            using (var control = new SceneControl())
            {
                var globe = (GeoRegion3D)suSuperMap.Geometry2DTo3D(circle, control.Scene);
                // On the default globe scene the circle becomes a 101-point region.
                Assert.Equal(101, globe[0].Count);
                // Its highest point is at 30 + 0.01·cos 30°, about 30.00866, checked to four
                // decimals.
                Assert.Equal(30 + 0.01 * Math.Cos(30 * Math.PI / 180), globe[0].Max(p => p.Y), 4);
                control.Scene.Type = SceneType.Flat;
                var flat = (GeoRegion3D)suSuperMap.Geometry2DTo3D(circle, control.Scene);
                // On a flat scene the radius is added as it is, so the highest point is at 30.01.
                Assert.Equal(30.01, flat[0].Max(p => p.Y), 9);
                var rectangle = new GeoRectangle(new Rectangle2D(new Point2D(0, 0), new Point2D(1, 1)));
                Assert.IsType<GeoRegion3D>(suSuperMap.Geometry2DTo3D(rectangle, control.Scene));
                Assert.Null(suSuperMap.Geometry2DTo3D(new GeoText(), control.Scene));
                // Text gives null, and a geometry that is already 3D comes back as the same
                // instance.
                Assert.Same(globe, suSuperMap.Geometry2DTo3D(globe, control.Scene));
                // A rectangle converts only through the scene overload without an offset. The
                // offset, constant and no-argument forms throw.
                Assert.Throws<ArgumentOutOfRangeException>(() => suSuperMap.Geometry2DTo3D(rectangle, control.Scene, 1));
                Assert.Throws<ArgumentOutOfRangeException>(() => suSuperMap.Geometry2DTo3D(rectangle, 1));
                Assert.Throws<ArgumentOutOfRangeException>(() => suSuperMap.Geometry2DTo3D(rectangle));
                Assert.Throws<ArgumentOutOfRangeException>(() => suSuperMap.Geometry3DTo2D(new GeoModel()));
            }
        }

        [Fact]
        public void Job8_GeometryUtilities()
        {
            GeoRegion grown = suSuperMap.GenerateExpandRegion(Region(0, 0, 10, 0, 10, 10, 0, 10), 0.5);
            // A ratio of 0.5 on the 10-unit square pushes each side out by 2.5, giving the X
            // values -2.5, 12.5, 12.5, -2.5.
            Assert.Equal("-2.5 12.5 12.5 -2.5", Xs(grown[0]));
            // Vertices are written as "x,y" and joined with ";".
            Assert.Equal("0,0;10,0;10,10", suSuperMap.GetRegionCoords(Region(0, 0, 10, 0, 10, 10)));
            Assert.Equal("1,2;3,4.5", suSuperMap.GetCoords(Line(1, 2, 3, 4.5)));
            Assert.Equal(5, suSuperMap.GetDistance(new Point2D(0, 0), new Point2D(3, 4)));
            Assert.Equal(13, suSuperMap.GetDistance(new Point3D(0, 0, 0), new Point3D(3, 4, 12)));
            // The closest pair is (1,0) and (1.1,0), so the result is 0.1.
            Assert.Equal(0.1, suSuperMap.getMinDistance(Points(0, 0, 1, 0), Points(3, 0, 1.1, 0)), 9);

            var lines = new List<Point2Ds> { Points(0, 0, 1, 0), Points(3, 0, 2, 0), Points(1.1, 0, 1.9, 0) };
            // The pieces are chained into one line ordered from 0 to 3. The third piece follows
            // the first, and the second piece is reversed at the end.
            Assert.Equal("0 1 1.1 1.9 2 3", Xs(suSuperMap.JointLines(lines)));
            Assert.Equal("0 1 2 3", Xs(suSuperMap.JointTwoLines(Points(0, 0, 1, 0), Points(2, 0, 3, 0))[0]));

            Point3D nearest = suSuperMap.NearestPointToVertex(new Point3D(0, 10, 0),
                new GeoLine3D(new Point3Ds { new Point3D(0, 0, 10), new Point3D(10, 10, 20) }));
            // Projecting (0,10) onto the segment from (0,0) to (10,10) lands at (5,5). That is
            // halfway along, so Z is halfway between 10 and 20, which is 15.
            Assert.Equal(new Point3D(5, 5, 15), nearest);
        }

        [Fact]
        public void GenerateExpandRegion_RejectsRatiosOutside0To1()
        {
            GeoRegion square = Region(0, 0, 10, 0, 10, 10, 0, 10);
            Assert.Null(suSuperMap.GenerateExpandRegion(square, 1.01));
            Assert.Null(suSuperMap.GenerateExpandRegion(square, -0.01));
            Assert.Null(suSuperMap.GenerateExpandRegion(null, 0.5));
            // A ratio of 0 returns the same corners, and the next assert shows that the input
            // region is left unchanged.
            Assert.Equal("0 10 10 0", Xs(suSuperMap.GenerateExpandRegion(square, 0)[0]));
            Assert.Equal("0 10 10 0", Xs(square[0]));
        }

        [Fact]
        public void JointTwoLines_JoinsAtTheNearestEnds()
        {
            var baseLine = Points(0, 0, 1, 0);
            // A piece near the base line's start is joined before the base line, whichever
            // direction the piece runs.
            Assert.Equal("-1 -0.1 0 1", Xs(suSuperMap.JointTwoLines(baseLine, Points(-0.1, 0, -1, 0))[0]));
            Assert.Equal("-1 -0.1 0 1", Xs(suSuperMap.JointTwoLines(baseLine, Points(-1, 0, -0.1, 0))[0]));
            Assert.Equal("0 1 1.1 2", Xs(suSuperMap.JointTwoLines(Points(0, 0, 1, 0), Points(1.1, 0, 2, 0))[0]));
            Assert.Equal("0 1 1.1 2", Xs(suSuperMap.JointTwoLines(Points(0, 0, 1, 0), Points(2, 0, 1.1, 0))[0]));
            // When either side is null, the other line is returned as it is.
            Assert.Equal("0 1", Xs(suSuperMap.JointTwoLines(baseLine, null)[0]));
            Assert.Equal("0 1", Xs(suSuperMap.JointTwoLines(null, baseLine)[0]));
        }

        [Fact]
        public void NearestPointToVertex_UsesYOnAVerticalSegment()
        {
            var line = new GeoLine3D(new Point3Ds { new Point3D(0, 0, 10), new Point3D(0, 10, 30), new Point3D(50, 10, 0) });
            // The first segment is vertical (x = 0), so Y locates the point: y = 4 is 40% of the
            // way from 0 to 10, and Z = 10 + 0.4·20 = 18.
            Assert.Equal(new Point3D(0, 4, 18), suSuperMap.NearestPointToVertex(new Point3D(-3, 4, 0), line));
        }

        [Fact]
        public void Job9_MeasuresInAScene()
        {
            using (var control = new SceneControl())
            {
                Scene scene = control.Scene;
                scene.TerrainGrid = Grid();
                scene.SurfaceGrid = Grid(2, 4, 6, 14);
                // The result is the surface value 14 at (8,2), and the point's own Z of 100 is not
                // used.
                Assert.Equal(14, suSuperMap.GetElevation(new Point3D(8, 2, 100), scene));
                var roof = new GeoRegion3D();
                roof.AddPart(new Point3Ds { new Point3D(2, 8, 0), new Point3D(8, 8, 0), new Point3D(2, 2, 0), new Point3D(8, 2, 0) });
                // 2.5 is the mean of the terrain values 1, 2, 3 and 4 at the roof's four vertices.
                Assert.Equal(2.5, suSuperMap.GetRelativeHeight(scene, roof));

                double radius = 6378137;
                Rectangle2D sixty = new Rectangle2D(new Point2D(0, 0), new Size2D(60, 30));
                // Bounds 60 wide give radius·(√3 − 1). Bounds 180 wide, on the next line, give
                // twice the radius.
                Assert.Equal(radius * (Math.Sqrt(3) - 1), suSuperMap.CalculateAltitudeFromBounds(sixty, scene), 3);
                Assert.Equal(2 * radius, suSuperMap.CalculateAltitudeFromBounds(new Rectangle2D(new Point2D(0, 0), new Size2D(180, 30)), scene), 3);
                Rectangle2D bounds = suSuperMap.CalculateBoundsFromScene(new Camera { Longitude = 10, Latitude = 20, Altitude = radius }, scene);
                // A camera one radius high gives bounds whose left and bottom are the camera's
                // longitude and latitude, sized 120 × 120.
                Assert.Equal(new[] { 10.0, 20, 120, 120 }, new[] { bounds.Left, bounds.Bottom, bounds.Width, bounds.Height });
                Rectangle2D low = suSuperMap.CalculateBoundsFromScene(new Camera { Altitude = 1000 }, scene);
                Assert.Equal(low.Width, low.Height);
                // A camera 1000 high gives square bounds between 0.001 and 0.1 across.
                Assert.InRange(low.Width, 0.001, 0.1);
            }
        }

        [Fact]
        public void SceneMeasures_CheckTheirInputsAndFitAFlatSceneToTheFieldOfView()
        {
            using (var control = new SceneControl())
            {
                Scene scene = control.Scene;
                var empty = new Rectangle2D(new Point2D(0, 0), new Size2D(0, 10));
                // A zero width is rejected as an argument error before the null scene is checked.
                Assert.Throws<ArgumentException>(() => suSuperMap.CalculateAltitudeFromBounds(empty, null));
                Assert.Throws<ArgumentNullException>(() => suSuperMap.CalculateAltitudeFromBounds(new Rectangle2D(new Point2D(0, 0), new Size2D(1, 1)), null));
                Assert.Throws<ArgumentNullException>(() => suSuperMap.CalculateBoundsFromScene(new Camera(), null));

                scene.Type = SceneType.Flat;
                scene.CameraFOV = 90;
                // On a flat scene with a 90° field of view, the larger side, 100, needs altitude
                // 50, whether it is the width or the height.
                Assert.Equal(50, suSuperMap.CalculateAltitudeFromBounds(new Rectangle2D(new Point2D(0, 0), new Size2D(100, 10)), scene), 9);
                Assert.Equal(50, suSuperMap.CalculateAltitudeFromBounds(new Rectangle2D(new Point2D(0, 0), new Size2D(10, 100)), scene), 9);
                // The reverse holds: altitude 50 gives bounds 100 high.
                Assert.Equal(100, suSuperMap.CalculateBoundsFromScene(new Camera { Altitude = 50 }, scene).Height, 9);
            }
        }
    }
}
