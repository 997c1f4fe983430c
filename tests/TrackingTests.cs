/*
 * Exercises the tracking-layer helpers of suSuperMap and the two tagged-item controllers, one for
 * 2D maps and one for 3D scenes, by checking the counts, tags, styles and positions they leave on
 * the layer. Each test builds its own Map or SceneControl and adds items through the helpers. It
 * reads them back by tag or index, then removes, clears or disposes. An item added straight to the
 * layer under the tag "other" must survive Clear and Dispose, which shows those calls touch only
 * the controller's own items.
 */
using System.Drawing;
using SuperMap.Data;
using SuperMap.Mapping;
using SuperMap.Realspace;
using SuperMap.UI;
using Xunit;
using static AlriLio.Utils.Supermap.Tests.Support;

namespace AlriLio.Utils.Supermap.Tests
{
    public class TrackingTests
    {
        [Fact]
        public void Job6_ShowsAndRemovesMarksOnAMap()
        {
            var map = new Map();
            var point = new GeoPoint(1, 2);
            suSuperMap.ShowGeometryInTrackingLayer(point, map, true);
            Assert.Equal(0, map.TrackingLayer.IndexOf("geometry"));
            Assert.Equal(Color.Blue, point.Style.LineColor);

            GeoRegion outline = suSuperMap.DisplayTrackedGeometry(new GeoCircle(new Point2D(0, 0), 1), map);
            // The outline comes back as a region of 73 points. It replaces the point shown under
            // "geometry", so the layer holds one item.
            Assert.Equal(73, outline[0].Count);
            Assert.Equal(1, map.TrackingLayer.Count);
            suSuperMap.DisplayPoint(new GeoPoint(3, 4), map);
            suSuperMap.DisplayPoint(new GeoPoint(5, 6), map);
            suSuperMap.DisplayRegion(Region(0, 0, 1, 0, 1, 1), map);
            // The second DisplayPoint replaces the first, so the three items are the outline, the
            // point at (5,6) and the region.
            Assert.Equal(3, map.TrackingLayer.Count);
            Assert.Equal(5, ((GeoPoint)map.TrackingLayer.Get(map.TrackingLayer.IndexOf("point"))).X);
            Assert.Equal(Color.Red, map.TrackingLayer.Get(map.TrackingLayer.IndexOf("region")).Style.LineColor);

            suSuperMap.RemoveTrackPointEvent(map);
            suSuperMap.RemoveTrackRegionEvent(map);
            // Removing the point and region tags leaves only the circle's outline, which
            // RemoveTrackEvent then takes away.
            Assert.Equal(-1, map.TrackingLayer.IndexOf("point"));
            Assert.Equal(-1, map.TrackingLayer.IndexOf("region"));
            Assert.Equal(1, map.TrackingLayer.Count);
            suSuperMap.RemoveTrackEvent(map);
            Assert.Equal(0, map.TrackingLayer.Count);
        }

        [Fact]
        public void DisplayTrackedGeometry_OutlinesAreasOnlyAndLeavesTheCallersStyle()
        {
            var map = new Map();
            suSuperMap.ShowGeometryInTrackingLayer(new GeoPoint(1, 2), map, false);
            suSuperMap.ShowGeometryInTrackingLayer(new GeoPoint(1, 2), map, false);
            Assert.Equal(2, map.TrackingLayer.Count);
            // A line or null gives no outline, and the two points already on the layer stay.
            Assert.Null(suSuperMap.DisplayTrackedGeometry(Line(0, 0, 1, 1), map));
            Assert.Null(suSuperMap.DisplayTrackedGeometry(null, map));
            Assert.Equal(2, map.TrackingLayer.Count);
            // The rectangle's outline is expected to have five points.
            Assert.Equal(5, suSuperMap.DisplayTrackedGeometry(new GeoRectangle(new Rectangle2D(new Point2D(0, 0), new Point2D(1, 1))), map)[0].Count);
            GeoRegion region = Region(0, 0, 2, 0, 2, 2);
            region.Style = new GeoStyle { LineColor = Color.Green };
            GeoRegion shown = suSuperMap.DisplayTrackedGeometry(region, map);
            // The shown outline is a separate copy with a blue style, so the caller's region keeps
            // its green line colour. Showing it also leaves one item on the layer.
            Assert.NotSame(region, shown);
            Assert.Equal(Color.Green, region.Style.LineColor);
            Assert.Equal(Color.Blue, shown.Style.LineColor);
            Assert.Equal(1, map.TrackingLayer.Count);
        }

        [Fact]
        public void Job14_KeepsTaggedItemsOnA2DTrackingLayer()
        {
            var map = new Map();
            var dataset = Dataset(new Workspace(), "pts", DatasetType.Point, new FieldInfo[0], new object[] { new GeoPoint(7, 7) }, new object[] { new GeoPoint(8, 8) });
            // Two point records are loaded and the layer is added visible with a selection, which
            // is later shown under the tag "sel".
            map.Layers.Add(dataset, true).Selection.Add(2);
            var controller = new suTrackingLayerController(map);
            controller.Show("obj", new GeoPoint(1, 1), "a");
            controller.Show(this, new GeoPoint(2, 2), "b");
            controller.Show(this, new GeoPoint(3, 3), new GeoStyle { LineColor = Color.Green }, "c");
            controller.Show("obj", Line(40, 40, 60, 60), true);
            // The true flag moves the map centre to the line's middle: (40,40) and (60,60) give
            // (50,50).
            Assert.Equal(new Point2D(50, 50), map.Center);
            controller.Show("sel", map.FindSelection(true)[0], null);
            controller.ShowTextAtPosition("t", new Point2D(5, 5), "hello", null, "text");
            map.TrackingLayer.Add(new GeoPoint(9, 9), "other");
            // The seven items are a, b, c, the line, the selected point, the text and "other". The
            // selected point is the fifth, read at index 4 with X 8.
            Assert.Equal(7, map.TrackingLayer.Count);

            Assert.Equal(1, ((GeoPoint)controller.GetObjectEvent("obj", "a")).X);
            Assert.Equal(Color.Green, controller.GetObjectEvent(this, "c").Style.LineColor);
            Assert.Equal("hello", ((GeoText)controller.GetObjectEvent("t", "text"))[0].Text);
            Assert.Equal(8, ((GeoPoint)map.TrackingLayer.Get(4)).X);
            controller.Remove("a");
            // Removing a geometry that was never shown is expected to change nothing.
            controller.Remove(new GeoPoint(0, 0));
            Assert.Null(controller.GetObjectEvent("obj", "a"));
            controller.Clear();
            // Clear leaves only the item added straight to the layer.
            Assert.Equal(1, map.TrackingLayer.Count);
            controller.Show("obj", new GeoPoint(1, 1), "a");
            controller.Dispose();
            Assert.Equal(0, map.TrackingLayer.IndexOf("other"));
            // Dispose also removes the item shown after Clear.
            Assert.Equal(1, map.TrackingLayer.Count);
        }

        [Fact]
        public void TrackingLayerController_ReplacesARepeatedTagAndFindsNothingWithoutOne()
        {
            var map = new Map();
            var controller = new suTrackingLayerController(map);
            controller.Show("obj", new GeoPoint(1, 1), "a");
            controller.Show("obj", new GeoPoint(2, 2), "a");
            controller.ShowTextAtPosition("t", new Point2D(5, 5), "one", null, "a");
            // A repeated tag replaces the earlier item, even across Show and ShowTextAtPosition,
            // so one GeoText remains.
            Assert.Equal(1, map.TrackingLayer.Count);
            Assert.IsType<GeoText>(controller.GetObjectEvent("obj", "a"));
            Assert.Null(controller.GetObjectEvent("obj", ""));
            Assert.Null(controller.GetObjectEvent("obj", "none"));
            // A null geometry adds nothing.
            controller.Show("obj", null, "b");
            Assert.Equal(1, map.TrackingLayer.Count);
            // Without a tag, each call adds an item, so two more give three.
            controller.Show("obj", new GeoPoint(2, 2), false);
            controller.Show("obj", new GeoPoint(2, 2), false);
            Assert.Equal(3, map.TrackingLayer.Count);
        }

        [Fact]
        public void Job15_KeepsTaggedItemsOnA3DTrackingLayer()
        {
            using (var control = new SceneControl())
            {
                TrackingLayer3D layer = control.Scene.TrackingLayer;
                var controller = new suTrackingLayer3DController(control.Scene);
                controller.Show(new GeoPoint(1, 2), "p");
                controller.Show(Region(0, 0, 4, 0, 4, 4), "r");
                controller.Show(Line(0, 0, 4, 4), true);
                var line3D = new GeoLine3D(new Point3Ds { new Point3D(0, 0, 10), new Point3D(10, 0, 30) });
                controller.Show(line3D, new GeoStyle3D { LineColor = Color.Green }, "l3");
                layer.Add(new GeoPoint3D(9, 9, 9), "other");
                controller.Show(new GeoText(), "t");
                // Six adds leave five items, "other" included.
                Assert.Equal(5, layer.Count);

                // The first argument matches nothing passed to Show, yet the items are found, so
                // lookup here goes by tag.
                var point = (GeoPoint3D)controller.GetObjectEvent(this, "p");
                // A 2D point is lifted to a 3D point with Z 1.
                Assert.Equal(new Point3D(1, 2, 1), point.InnerPoint3D);
                Assert.Null(controller.GetObjectEvent(this, "none"));
                Assert.Null(controller.GetObjectEvent("x", ""));
                // Each of the region's three vertices gets Z 1.
                Assert.Equal(new[] { 1.0, 1, 1 }, ((GeoRegion3D)controller.GetObjectEvent("x", "r"))[0].ConvertAll(p => p.Z));
                var marker = (GeoPoint3D)controller.GetObjectEvent("x", "l3");
                // The 3D line comes back as a point at its midpoint: (0,0,10) and (10,0,30) give
                // (5,0,20). It keeps the green style.
                Assert.Equal(new Point3D(5, 0, 20), marker.InnerPoint3D);
                Assert.Equal(Color.Green, marker.Style3D.LineColor);

                controller.Show(new GeoPoint(3, 3), "p");
                // Showing under "p" again replaces the old point, so X is now 3.
                Assert.Equal(3, ((GeoPoint3D)controller.GetObjectEvent("x", "p")).X);
                controller.Remove("r");
                Assert.Null(controller.GetObjectEvent("x", "r"));
                Assert.Equal(4, layer.Count);
                controller.Clear();
                Assert.Equal(1, layer.Count);
                controller.Show(new GeoPoint(1, 2), "p");
                controller.Dispose();
                // Unlike the 2D controller, Dispose leaves the point shown after Clear, so "other"
                // and that point remain.
                Assert.Equal(2, layer.Count);
            }
        }
    }
}
