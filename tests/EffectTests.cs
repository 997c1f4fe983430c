/*
 * Exercises the display effects against in-memory maps and scenes: each test builds a Map or a
 * SceneControl scene, drives suShowEffact or ShowEffactHelper, and checks what ends up on the
 * tracking layer. Animated effects are read through Support.Frames, which is given the effect, the
 * name of its timer field and the tracking layer, and whose result the tests compare as one
 * description string per frame. Animate and Types wrap that so a test can compare a whole frame
 * sequence or only the geometry type names in it. The highlight and dataset tests share Cities, a
 * small point dataset added to a map with one record selected.
 */
using System;
using System.Drawing;
using System.Linq;
using SuperMap.Data;
using SuperMap.Mapping;
using SuperMap.Realspace;
using SuperMap.UI;
using Xunit;
using static AlriLio.Utils.Supermap.Tests.Support;

namespace AlriLio.Utils.Supermap.Tests
{
    public class EffectTests
    {
        /// <summary>
        /// Twelve expected frame items: the radii 12, 9, 6, 3 repeated three times, each formatted
        /// like "GeoCircle(12)/Red". Tests put other items before or after them.
        /// </summary>
        private static readonly string[] Circles = Enumerable.Repeat(new[] { 12, 9, 6, 3 }, 3).SelectMany(r => r).Select(r => "GeoCircle(" + r + ")/Red").ToArray();

        /// <summary>The type names of each frame's items.</summary>
        private static string[] Types(params object[] frames) { return frames.Select(f => string.Join(",", ((string)f).Split(',').Select(i => i.Split('/', '(')[0]))).ToArray(); }

        /// <summary>
        /// Runs one effect on a fresh map. setup configures the effect before ShowGeometryEffect
        /// starts it, and the frames are then gathered through the effect's "_timer" field.
        /// </summary>
        private static string[] Animate(Action<suShowEffact> setup, Geometry geometry, string text)
        {
            var map = new Map();
            var effect = new suShowEffact(map);
            setup(effect);
            effect.ShowGeometryEffect(geometry, text, 0);
            return Frames(effect, "_timer", map.TrackingLayer).ToArray();
        }

        [Fact]
        public void Job16_AnimatesAResultOnAMapSetAfterConstruction()
        {
            var map = new Map();
            // The parameterless constructor is used here so that the map is supplied afterwards
            // through the SuperMap property.
            var effect = new suShowEffact();
            effect.SuperMap = map;
            // The point drawn here stays on the layer: every expected frame below starts with
            // "GeoPoint/Red", so the effect keeps items that were already there.
            effect.ShowGeometryInTrackingLayer(new GeoPoint(1, 1), map, true, null);
            effect.ShowGeometryEffect(new GeoPoint(10, 20), "", 0);
            Assert.Equal(new Point2D(10, 20), map.Center);
            string[] frames = Frames(effect, "_timer", map.TrackingLayer).ToArray();
            // The twelve circle frames, each after the resident point, then a closing frame with a
            // second GeoPoint item. No label appears because the text is empty.
            Assert.Equal(Circles.Select(c => "GeoPoint/Red," + c).Concat(new[] { "GeoPoint/Red,GeoPoint/7dffff00" }), frames);

            effect.ShowGeometryEffect(116.4, 39.9, "here", 3);
            Frames(effect, "_timer", map.TrackingLayer);
            // Index 1, because index 0 still holds the point drawn before the first effect.
            var label = (GeoText)map.TrackingLayer.Get(1);
            // The label's first part carries the text and the two coordinates that were passed in.
            Assert.Equal(new[] { "here", "116.4", "39.9" }, new[] { label[0].Text, label[0].X.ToString(), label[0].Y.ToString() });
            effect.RemoveEvent("none");
            Assert.Equal(1, map.TrackingLayer.Count);
            effect.ShowGeometryEffect(new GeoPoint(10, 20), "", 0);
            // This run is cut short after 300 ms of pumping. Clear then removes the effect's items
            // and leaves only the resident point.
            Support.Pump(300);
            effect.Clear();
            Assert.Equal("GeoPoint/Red", Describe(map.TrackingLayer));
            effect.Dispose();
        }

        [Fact]
        public void PointEffect_CrossModeBlinksOnEvenTicksAndStopsAtTheEighthWithoutALabel()
        {
            string[] frames = Animate(e => e.PointShowMode = suShowEffact.SFmPointShowMode.psmCross, new GeoPoint(1, 2), "pt");
            // Eight frames: the cross compound shows in the second, fourth and sixth frames and
            // the rest are empty. In cross mode the "pt" label never appears.
            Assert.Equal(new[] { "", "GeoCompound/Red", "", "GeoCompound/Red", "", "GeoCompound/Red", "", "" }, frames);
        }

        [Fact]
        public void LineAndRegionEffects_GrowOrTraceThenBlinkAndEndWithTheLabel()
        {
            // Buffer mode on a line gives five region frames, then five line frames, then the
            // label as text.
            Assert.Equal(Types("GeoRegion", "GeoRegion", "GeoRegion", "GeoRegion", "GeoRegion", "GeoLine", "GeoLine", "GeoLine", "GeoLine", "GeoLine", "GeoText"),
                Types(Animate(e => e.SetShowMode = suShowEffact.SFmLineShowMode.lsmBuffer, Line(0, 0, 10000, 0), "road")));
            GeoLine road = Line(0, 0, 10000, 0);
            // The default mode blinks the line in two alternating styles for four frames and ends
            // with the red label.
            Assert.Equal(new[] { "GeoLine/7dffff00", "GeoLine/7dff0000", "GeoLine/7dffff00", "GeoLine/7dff0000", "GeoText/Red" },
                Animate(e => { }, road, "road"));
            // Styling the frames leaves the Style of the caller's line unchanged.
            Assert.Null(road.Style);
            // A zero-length line in buffer mode gives five empty frames. The last frame is a line
            // rather than a label because the text is empty.
            Assert.Equal(Types("", "", "", "", "", "GeoLine", "GeoLine", "GeoLine", "GeoLine", "GeoLine", "GeoLine"),
                Types(Animate(e => e.SetShowMode = suShowEffact.SFmLineShowMode.lsmBuffer, Line(5, 5, 5, 5), "")));
            string[] regionFrames = Animate(e => e.SetShowMode = suShowEffact.SFmLineShowMode.lsmBuffer, Region(0, 0, 1000, 0, 1000, 1000), "");
            // A region in buffer mode also gives eleven frames, and every one of them starts with
            // a region.
            Assert.Equal(11, regionFrames.Length);
            Assert.All(regionFrames, f => Assert.Equal("GeoRegion", Types(f)[0]));
            Assert.Equal(Types("GeoRegion", "GeoRegion", "GeoRegion", "GeoRegion", "GeoRegion", "GeoText"),
                Types(Animate(e => { }, Region(0, 0, 1000, 0, 1000, 1000), "area")));
            var compound = new GeoCompound();
            compound.AddPart(new GeoPoint(1, 1));
            compound.AddPart(Line(0, 0, 1, 1));
            // A compound of a point and a line gives six compound frames and no label.
            Assert.Equal(Types("GeoCompound", "GeoCompound", "GeoCompound", "GeoCompound", "GeoCompound", "GeoCompound"),
                Types(Animate(e => { }, compound, "")));
        }

        [Fact]
        public void LineLabel_EndsOnTheTrackingLayerWithEveryCharacterUpright()
        {
            var map = new Map();
            var effect = new suShowEffact(map);
            effect.ShowGeometryEffect(Line(0, 0, 100, 100), "road", 0);
            Frames(effect, "_timer", map.TrackingLayer);
            var label = (GeoText)map.TrackingLayer.Get(0);
            // Joined together, the texts of the label's parts give back "road".
            Assert.Equal("road", string.Concat(Enumerable.Range(0, label.PartCount).Select(i => label[i].Text)));
            Assert.All(Enumerable.Range(0, label.PartCount), i => Assert.Equal(0, label[i].Rotation));
            // The point halfway between the second and third parts lies at x = 50, the middle of
            // the line from 0 to 100, checked to nine decimals.
            Assert.Equal(50, label[1].X + (label[2].X - label[1].X) / 2, 9);
        }

        [Fact]
        public void WithoutClearLastTimeDraw_TheLabelStaysOnTheLastBlinkFrame()
        {
            string[] frames = Animate(e => e.ClearLastTimeDraw = false, new GeoPoint(1, 2), "pt");
            // After the twelve circle frames, the last frame keeps a GeoPoint item next to the red
            // label instead of being cleared.
            Assert.Equal(Circles.Concat(new[] { "GeoPoint/7dffff00,GeoText/Red" }), frames);
        }

        [Fact]
        public void Job17_ShowsAResultInA3DScene()
        {
            using (var control = new SceneControl())
            {
                Scene scene = control.Scene;
                scene.Camera = new Camera { Altitude = 5000, Tilt = 30 };
                var effect = new suShowEffact(scene);
                effect.ShowGeometryEffect(Region(10, 20, 12, 20, 12, 22, 10, 22), "", 0);
                // The camera moves to the square's centre (11, 21), which lies midway between 10
                // and 12 and between 20 and 22. The altitude stays 5000 and the tilt becomes 0.
                Assert.Equal(new[] { 11.0, 21, 5000, 0 }, new[] { scene.Camera.Longitude, scene.Camera.Latitude, scene.Camera.Altitude, scene.Camera.Tilt });
                // The 2D region is drawn as a GeoRegion3D under the tracking tag "PointEffact".
                Assert.IsType<GeoRegion3D>(scene.TrackingLayer.Get(scene.TrackingLayer.IndexOf("PointEffact")));
                effect.ShowGeometryEffect(new GeoModel(), "", 0, true, 5, 800);
                // After the six-argument overload, the altitude equals the last argument, 800, and
                // the tilt is 45.
                Assert.Equal(new[] { 800.0, 45 }, new[] { scene.Camera.Altitude, scene.Camera.Tilt });
                // There is still one item, so the region drawn earlier has been replaced.
                Assert.Equal(1, scene.TrackingLayer.Count);

                var later = new suShowEffact();
                // The scene is given after construction, as the map was in the first test.
                later.SceneMap = scene;
                later.ShowGeometryEffect(new GeoPoint(30, 40), "", 0);
                Assert.Equal(new[] { 30.0, 40 }, new[] { scene.Camera.Longitude, scene.Camera.Latitude });
                // The 2D point is drawn as a 3D point at z = 1.
                Assert.Equal(new Point3D(30, 40, 1), ((GeoPoint3D)scene.TrackingLayer.Get(0)).InnerPoint3D);
                later.Clear();
                // Clear empties the scene's tracking layer completely.
                Assert.Equal(0, scene.TrackingLayer.Count);
            }
        }

        /// <summary>
        /// Creates a "pts" point dataset with records at (1,1), (2,2) and (3,3) plus one record
        /// with no geometry. It adds the dataset to the map and selects id 3, so tests can see
        /// whether highlighting changes the selection.
        /// </summary>
        private static DatasetVector Cities(Map map)
        {
            var dataset = Dataset(new Workspace(), "pts", DatasetType.Point, new FieldInfo[0],
                new object[] { new GeoPoint(1, 1) }, new object[] { new GeoPoint(2, 2) }, new object[] { new GeoPoint(3, 3) }, new object[] { null });
            map.Layers.Add(dataset, true).Selection.Add(3);
            return dataset;
        }

        [Fact]
        public void Job18_HighlightsRecords()
        {
            var map = new Map();
            DatasetVector dataset = Cities(map);
            // The map selection ends up empty. The drawn compound covers only (1,1)-(2,2), so id
            // 4, which has no geometry, adds nothing.
            suShowEffact.ShowHighLight(new[] { "1", "2", "4" }, "pts@mem", map);
            Assert.Empty(map.FindSelection(true));
            var compound = (GeoCompound)map.TrackingLayer.Get(0);
            Assert.Equal(new Rectangle2D(new Point2D(1, 1), new Point2D(2, 2)), compound.Bounds);
            // A second tracking item appears later, while the test pumps.
            Assert.True(PumpUntil(() => map.TrackingLayer.Count == 2));

            var byDataset = new Map();
            // From ids 3 and 4, only the point at (3,3) is drawn.
            suShowEffact.ShowHighLight(new[] { "3", "4" }, dataset, byDataset);
            Assert.Equal(new Point2D(3, 3), ((GeoCompound)byDataset.TrackingLayer.Get(0)).Bounds.Center);
            var byRecordset = new Map();
            // The query returns ids 2, 3 and 4, so the drawn bounds end at x = 3.
            suShowEffact.ShowHighLight(byRecordset, dataset.Query("SmID > 1", CursorType.Static));
            Assert.Equal(3, byRecordset.TrackingLayer.Get(0).Bounds.Right);
            var byGeometry = new Map();
            suShowEffact.ShowHighLight(byGeometry, Line(0, 0, 5, 5));
            // A plain geometry is drawn as its own type.
            Assert.IsType<GeoLine>(byGeometry.TrackingLayer.Get(0));
            Assert.True(PumpUntil(() => byDataset.TrackingLayer.Count == 2 && byRecordset.TrackingLayer.Count == 2 && byGeometry.TrackingLayer.Count == 2));
        }

        [Fact]
        public void ShowHighLight_IgnoresNonNumericIdsAndUnknownLayers()
        {
            var map = new Map();
            DatasetVector dataset = Cities(map);
            suShowEffact.ShowHighLight(new[] { "1", "1) or (1=1" }, "pts@mem", map);
            suShowEffact.ShowHighLight(new[] { "2 or 1=1" }, dataset, map);
            suShowEffact.ShowHighLight(new string[0], dataset, map);
            // None of these calls changed the selection, so it still holds id 3. A list that
            // contains any non-numeric id, or an empty list, is dropped entirely.
            Assert.Single(map.FindSelection(true));
            suShowEffact.ShowHighLight(new[] { "1" }, "other@mem", map);
            // The tracking layer is still empty, so neither the calls above nor an unknown layer
            // name drew anything.
            Assert.Equal(0, map.TrackingLayer.Count);
        }

        [Fact]
        public void Job19_AddsADatasetToAMapOrAScene()
        {
            var map = new Map();
            DatasetVector dataset = Cities(new Map());
            new suShowEffact(map).Show(dataset);
            // On a map the new layer is named after the dataset, as "pts@mem".
            Assert.NotNull(map.Layers["pts@mem"]);
            using (var control = new SceneControl())
            {
                var effect = new suShowEffact(control.Scene);
                effect.Show(dataset);
                Assert.True(control.Scene.Layers.Contains("pts@mem"));
                effect.Show(dataset, "Name");
                // Show with a label field is called twice. The scene then has a label theme layer
                // with the "_theme3DLabel" suffix.
                effect.Show(dataset, "Name");
                Assert.True(control.Scene.Layers.Contains("pts@mem_theme3DLabel"));
                // The second named layer exists, can be removed by its name, and is then gone.
                Assert.True(control.Scene.Layers.Remove("pts@mem——Layer3DSettingVector"));
                Assert.False(control.Scene.Layers.Contains("pts@mem——Layer3DSettingVector"));
            }
        }

        [Fact]
        public void Job20_FlashesAGeometryOnAMapOrInAScene()
        {
            var map = new Map();
            var helper = new ShowEffactHelper();
            helper.ShowGeometry(map, new GeoPoint(1, 2));
            // The geometry is drawn in red at once, before any tick.
            Assert.Equal("GeoPoint/Red", Describe(map.TrackingLayer));
            string[] frames = Frames(helper, "timer", map.TrackingLayer).ToArray();
            // Twenty frames: nineteen ticks alternating yellow and red, starting with yellow,
            // followed by an empty layer.
            Assert.Equal(Enumerable.Range(0, 19).Select(i => i % 2 == 0 ? "GeoPoint/Yellow" : "GeoPoint/Red").Concat(new[] { "" }), frames);

            var style = new GeoStyle { LineWidth = 3 };
            helper.ShowGeometry(map, Line(0, 0, 1, 1), style);
            Assert.Equal(3, map.TrackingLayer.Get(0).Style.LineWidth);
            // The caller's style keeps an empty LineColor, so the helper does not write its colour
            // into the object passed in.
            Assert.Equal(Color.Empty, style.LineColor);
            using (var control = new SceneControl())
            {
                var flash3D = new ShowEffactHelper();
                flash3D.ShowGeometry(control.Scene, new GeoPoint(1, 2), new GeoStyle3D());
                // A 2D point given to the scene overload draws nothing. The 3D point that follows
                // is drawn in red.
                Assert.Equal(0, control.Scene.TrackingLayer.Count);
                flash3D.ShowGeometry(control.Scene, new GeoPoint3D(1, 2, 3), new GeoStyle3D());
                Assert.Equal(Color.Red, ((Geometry3D)control.Scene.TrackingLayer.Get(0)).Style3D.LineColor);
                flash3D.Dispose();
            }
            helper.Dispose();
            Support.Pump(600);
            // After both helpers are disposed and 600 ms of pumping, the map's tracking layer is
            // empty.
            Assert.Equal(0, map.TrackingLayer.Count);
        }
    }
}
