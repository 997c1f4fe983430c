/*
 * Drives the scene and map helpers from simulated input. SceneVideoPlayer projects an animated GIF
 * into a scene, MultiTouchHelper turns touches on a registered SceneControl into camera altitude,
 * heading and tilt, and SpaceNavigatorWindows moves a scene camera or a map from the 3D mouse's
 * sensor. Touches are raised on the handler Factory gives for the control, and the mouse is driven
 * by pushing and turning the singleton's _sensor. Tests wait for effects with PumpUntil or Pump,
 * and because both helpers are singletons each test sets their limits or sensor first and lets the
 * cap go at the end.
 */
using System;
using System.Drawing;
using System.IO;
using SuperMap.Data;
using SuperMap.Realspace;
using SuperMap.Realspace.SpatialAnalyst;
using SuperMap.UI;
using TDx.TDxInput;
using Windows7.Multitouch;
using Windows7.Multitouch.WinForms;
using Xunit;
using static AlriLio.Utils.Supermap.Tests.Support;

namespace AlriLio.Utils.Supermap.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// An animated GIF stored next to the test binaries; Colours tells its frames apart only by
        /// whether pixel (0,0) has full red.
        /// </summary>
        private static readonly string Video = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "red-blue.gif");

        /// <summary>
        /// Reads the player's private projection image by reflection, so renaming m_projectionImage
        /// breaks these tests.
        /// </summary>
        private static ProjectionImage ImageOf(SceneVideoPlayer player)
        {
            return (ProjectionImage)typeof(SceneVideoPlayer).GetField("m_projectionImage",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(player);
        }

        /// <summary>Follows the colour of the projected frame: "r" red, "b" blue, each change once.</summary>
        private static string Colours(ProjectionImage image, int milliseconds)
        {
            // Samples the frame for the whole period and appends a letter only when the colour
            // changes, skipping null frames and disposing each bitmap read. The lambda returns
            // false so the wait always runs its full time.
            string seen = "";
            PumpUntil(() =>
            {
                using (Bitmap frame = image.Image)
                {
                    string colour = frame == null ? "" : frame.GetPixel(0, 0).R == 255 ? "r" : "b";
                    if (colour != "" && !seen.EndsWith(colour)) seen += colour;
                }
                return false;
            }, milliseconds);
            return seen;
        }

        [Fact]
        public void Job21_PlaysAVideoProjectedIntoASceneUntilTheSceneCloses()
        {
            var control = new SceneControl();
            var player = new SceneVideoPlayer();
            var setting = new VideoPalySetting { Position = new Point3D(1, 2, 3), Heading = 10, HorizontalFov = 60 };
            // A missing file throws FileNotFoundException; a real one passes the setting's Heading
            // and HorizontalFov to the projection image.
            Assert.Throws<FileNotFoundException>(() => player.Play(control.Scene, "missing.gif", setting));
            player.Play(control.Scene, Video, setting);
            ProjectionImage image = ImageOf(player);
            Assert.Equal(new[] { 10.0, 60 }, new[] { image.Heading, image.HorizontalFov });
            // While looping, red and blue are expected to alternate at least twice within a
            // second.
            Assert.StartsWith("rbrb", Colours(image, 1000));

            player.IsLoop = false;
            player.Play(control.Scene, Video, setting);
            // Without looping, one pass shows red then blue; TrimStart drops any blue seen before
            // the first red, since the same image object from the last play is still being
            // watched.
            Assert.Equal("rb", Colours(image, 600).TrimStart('b'));
            player.Stop();

            player.IsLoop = true;
            player.Play(control.Scene, Video, setting);
            // Disposing the control closes its scene; the player is expected to stop even while
            // looping, leaving the image null and its projection image field cleared.
            control.Dispose();
            Assert.Null(image.Image);
            Assert.Null(ImageOf(player));
        }

        /// <summary>
        /// Two fingers start `from` pixels apart around (200, 200), finger 2 moves until they are
        /// `to` apart, then both lift. For example, Pinch(100, 200) widens the spread around their
        /// centroid from 50 to 100 px, a scale of 2.
        /// </summary>
        private static void Pinch(TouchHandler touch, int from, int to)
        {
            touch.RaiseTouchDown(1, new Point(200 - from / 2, 200));
            touch.RaiseTouchDown(2, new Point(200 + from / 2, 200));
            touch.RaiseTouchMove(2, new Point(200 - from / 2 + to, 200));
            touch.RaiseTouchUp(1, new Point(200 - from / 2, 200));
            touch.RaiseTouchUp(2, new Point(200 - from / 2 + to, 200));
        }

        /// <summary>
        /// The helper is one shared instance, so each test sets all four limits before use; MinTilt
        /// is 0 throughout.
        /// </summary>
        private static MultiTouchHelper Touch(double minAltitude = 10, double maxAltitude = 10000000, double maxTilt = 90)
        {
            MultiTouchHelper helper = MultiTouchHelper.Instance;
            helper.MinAltitude = minAltitude;
            helper.MaxAltitude = maxAltitude;
            helper.MinTilt = 0;
            helper.MaxTilt = maxTilt;
            return helper;
        }

        [Fact]
        public void Job22_TouchGesturesZoomRollAndTiltTheRegisteredScene()
        {
            using (var control = new SceneControl { Width = 400, Height = 400 })
            {
                Scene scene = control.Scene;
                MultiTouchHelper helper = Touch();
                helper.RegisterTouch(control);
                TouchHandler touch = Factory.CreateHandler<TouchHandler>(control);
                Pinch(touch, 100, 200);
                // Altitude starts at 1000 and is divided by the pinch's scale of 2, giving 500.
                Assert.Equal(500, scene.Camera.Altitude, 6);

                // Finger 2 swings round: before, the angles about the centroid are π and 0; after,
                // about (175, 225), they are −3π/4 and π/4, a turn of π/4 each, so heading goes
                // from 0 to 315. The spread falls from 50 to about 35.36, a scale of √0.5, so
                // altitude rises to 500/√0.5.
                touch.RaiseTouchDown(1, new Point(150, 200));
                touch.RaiseTouchDown(2, new Point(250, 200));
                touch.RaiseTouchMove(2, new Point(200, 250));
                Assert.Equal(315, scene.Camera.Heading, 3);
                // Adding a third finger leaves the two shared fingers still; moving it afterwards
                // is expected to tilt the camera to 6°.
                touch.RaiseTouchDown(3, new Point(300, 100));
                touch.RaiseTouchMove(3, new Point(312, 127));
                Assert.Equal(6, scene.Camera.Tilt, 3);
                for (int id = 1; id <= 3; id++) touch.RaiseTouchUp(id, Point.Empty);
                // After UnregisterTouch, a further pinch must leave the altitude from the turn
                // above, 500/√0.5, unchanged.
                helper.UnregisterTouch();
                Pinch(touch, 100, 200);
                Assert.Equal(500 / Math.Sqrt(0.5), scene.Camera.Altitude, 3);
            }
        }

        [Fact]
        public void RegisterTouch_FollowsTheLastControlOnly()
        {
            using (var first = new SceneControl { Width = 400, Height = 400 })
            using (var second = new SceneControl { Width = 400, Height = 400 })
            {
                MultiTouchHelper helper = Touch();
                helper.RegisterTouch(first);
                // Registering the second control replaces the first: pinches on the first
                // control's handler no longer move its camera, which stays at 1000.
                helper.RegisterTouch(second);
                Pinch(Factory.CreateHandler<TouchHandler>(second), 100, 200);
                Assert.Equal(500, second.Scene.Camera.Altitude, 6);
                Pinch(Factory.CreateHandler<TouchHandler>(first), 100, 200);
                Assert.Equal(1000, first.Scene.Camera.Altitude);
                Assert.Equal(500, second.Scene.Camera.Altitude, 6);
                helper.UnregisterTouch();
            }
        }

        [Fact]
        public void TouchGestures_KeepAltitudeAndTiltWithinTheirLimits()
        {
            using (var control = new SceneControl { Width = 400, Height = 400 })
            {
                MultiTouchHelper helper = Touch(400, 1500, 5);
                helper.RegisterTouch(control);
                TouchHandler touch = Factory.CreateHandler<TouchHandler>(control);
                // Pinching 100 to 400 is a scale of 4, and 1000/4 = 250 is raised to MinAltitude
                // 400. Pinching 200 to 50 is a scale of 0.25, and 400/0.25 = 1600 is cut to
                // MaxAltitude 1500.
                Pinch(touch, 100, 400);
                Assert.Equal(400, control.Scene.Camera.Altitude);
                Pinch(touch, 200, 50);
                Assert.Equal(1500, control.Scene.Camera.Altitude);
                // The three-finger move that tilts to 6° above is expected here, with MaxTilt 5,
                // to leave tilt at 0 rather than set it to the limit.
                touch.RaiseTouchDown(1, new Point(100, 100));
                touch.RaiseTouchDown(2, new Point(200, 100));
                touch.RaiseTouchDown(3, new Point(300, 100));
                touch.RaiseTouchMove(3, new Point(312, 127));
                Assert.Equal(0, control.Scene.Camera.Tilt);
                Assert.Equal(1500, control.Scene.Camera.Altitude);
                for (int id = 1; id <= 3; id++) touch.RaiseTouchUp(id, Point.Empty);
                helper.UnregisterTouch();
            }
        }

        /// <summary>
        /// Sets the singleton's sensor as if the cap were held pushed and turned by these amounts;
        /// called with no arguments, it lets the cap go so later tests start still.
        /// </summary>
        private static SpaceNavigatorWindows Navigator(double tx = 0, double ty = 0, double tz = 0, double rx = 0, double ry = 0)
        {
            SpaceNavigatorWindows navigator = SpaceNavigatorWindows.Instance;
            navigator._sensor.Push(tx, ty, tz);
            navigator._sensor.Turn(rx, ry);
            return navigator;
        }

        /// <summary>Lets the 3D mouse move the scene's camera by one step.</summary>
        private static Camera Step(Scene scene, Camera camera, double tx = 0, double ty = 0, double tz = 0, double rx = 0, double ry = 0)
        {
            scene.Camera = camera;
            SpaceNavigatorWindows navigator = Navigator(tx, ty, tz, rx, ry);
            // Ending the navigator on its first CameraChanged limits it to a single step, so the
            // returned camera shows what one reading of the cap does.
            EventHandler end = (s, e) => navigator.EndSpaceNavigator();
            navigator.CameraChanged += end;
            navigator.StartSpaceNavigator(scene, new double[] { 0, 5000 });
            // Waits at most a second for the camera to differ from the one just set.
            PumpUntil(() => !scene.Camera.Equals(camera), 1000);
            navigator.CameraChanged -= end;
            navigator.EndSpaceNavigator();
            Navigator();
            return scene.Camera;
        }

        [Fact]
        public void Job23_FliesASceneWithA3DMouse()
        {
            using (var control = new SceneControl())
            {
                control.Scene.Camera = new Camera { Altitude = 1000 };
                int changes = 0;
                EventHandler count = (s, e) => changes++;
                // A push of ty 600 raises altitude by 100 per step (1000, 1100, 1200) and stops at
                // the top of the 0–1200 range, so exactly two CameraChanged events are expected
                // even after another 300 ms.
                SpaceNavigatorWindows navigator = Navigator(ty: 600);
                navigator.CameraChanged += count;
                navigator.StartSpaceNavigator(control, new double[] { 0, 1200 });
                Assert.True(PumpUntil(() => control.Scene.Camera.Altitude == 1200));
                Pump(300);
                navigator.EndSpaceNavigator();
                navigator.CameraChanged -= count;
                Navigator();
                Assert.Equal(2, changes);
            }
        }

        [Fact]
        public void StartSpaceNavigatorWithAScene_MovesItUntilEnded()
        {
            using (var control = new SceneControl())
            {
                Scene scene = control.Scene;
                scene.Camera = new Camera { Altitude = 1000 };
                SpaceNavigatorWindows navigator = Navigator(ty: -600);
                navigator.StartSpaceNavigator(scene, new double[] { 0, 5000 });
                // A push of ty −600 lowers the camera; after EndSpaceNavigator the altitude must
                // hold still although the cap is still pushed.
                Assert.True(PumpUntil(() => scene.Camera.Altitude <= 800));
                navigator.EndSpaceNavigator();
                double altitude = scene.Camera.Altitude;
                Pump(300);
                Navigator();
                Assert.Equal(altitude, scene.Camera.Altitude);
            }
        }

        [Fact]
        public void SceneNavigator_TiltsBeforeItPansBeforeItClimbsBeforeItTurns()
        {
            using (var control = new SceneControl())
            {
                // Each step starts from this camera with several axes set, showing which axis
                // wins. A turn about X only tilts (85 to 90); otherwise a push along X or Z only
                // pans; otherwise a push along Y climbs 100; only then does a turn about Y change
                // heading.
                var start = new Camera { Longitude = 10, Latitude = 20, Altitude = 1000, Heading = 2, Tilt = 85 };
                Camera tilted = Step(control.Scene, start, 300, 600, 30, 20, -5);
                Assert.Equal(new[] { 10.0, 20, 1000, 2, 90 }, new[] { tilted.Longitude, tilted.Latitude, tilted.Altitude, tilted.Heading, tilted.Tilt });
                Camera panned = Step(control.Scene, start, 300, 600, 30, 0, -5);
                Assert.Equal(new[] { 1000.0, 2, 85 }, new[] { panned.Altitude, panned.Heading, panned.Tilt });
                Assert.True(panned.Longitude > 10 && panned.Latitude < 20);
                Camera climbed = Step(control.Scene, start, 0, 600, 0, 0, -5);
                Assert.Equal(new[] { 10.0, 20, 1100, 2 }, new[] { climbed.Longitude, climbed.Latitude, climbed.Altitude, climbed.Heading });
                // Heading wraps: 2 − 5 gives 357, and 355 + 10 gives 5.
                Assert.Equal(357, Step(control.Scene, start, ry: -5).Heading);
                start.Heading = 355;
                Assert.Equal(5, Step(control.Scene, start, ry: 10).Heading);
                start.Heading = 0;
                // With heading 0, a negative Z push moves due north and a positive X push due
                // east, each changing one coordinate only.
                Camera north = Step(control.Scene, start, tz: -400);
                Assert.True(north.Longitude == 10 && north.Latitude > 20);
                Camera east = Step(control.Scene, start, tx: 400);
                Assert.True(east.Longitude > 10 && east.Latitude == 20);
                start.Tilt = 5;
                // Tilt stops at 0: 5 turned by −20 is expected to give 0.
                Assert.Equal(0, Step(control.Scene, start, rx: -20).Tilt);
            }
        }

        [Fact]
        public void Job24_PansAndZoomsAMapWithA3DMouse()
        {
            using (var control = new MapControl())
            {
                // Map.Scale holds 1/denominator, and the navigator steps between the listed
                // denominators.
                control.Map.Scale = 1 / 2000.0;
                // In one step, tx 800 pans the centre east by 0.01 and ty 600 moves to the next
                // larger denominator, 2000 to 4000.
                SpaceNavigatorWindows navigator = Navigator(800, 600, 0);
                navigator.StartMapNavigator(control, new double[] { 1000, 2000, 4000 });
                Assert.True(PumpUntil(() => control.Map.Center.X != 0));
                navigator.EndMapNavigator();
                Assert.Equal(new[] { 0.01, 0, 4000 }, new[] { Math.Round(control.Map.Center.X, 9), control.Map.Center.Y, Math.Round(1 / control.Map.Scale) });
                Navigator();
            }
        }

        /// <summary>
        /// A negative ty moves to the next smaller denominator (2000 to 1000, 3000 to 2000) and
        /// stays at 1000 at the bottom; a positive ty moves to the next larger (3000 to 4000). A tz
        /// of −600 pans the centre north by 0.01, +600 south, and 0 not at all.
        /// </summary>
        [Theory]
        [InlineData(2000, -600, -600, 0.01, 1000)]
        [InlineData(1000, -600, 600, -0.01, 1000)]
        [InlineData(3000, 600, -600, 0.01, 4000)]
        [InlineData(3000, -600, 0, 0, 2000)]
        public void MapNavigator_StepsThroughTheScalesAndPansForwardOrBack(double scale, double ty, double tz, double dy, double newScale)
        {
            using (var control = new MapControl())
            {
                control.Map.Scale = 1 / scale;
                SpaceNavigatorWindows navigator = Navigator(0, ty, tz);
                navigator.StartMapNavigator(control, new double[] { 1000, 2000, 4000 });
                Assert.True(PumpUntil(() => control.Map.Scale != 1 / scale || control.Map.Center.Y != 0));
                navigator.EndMapNavigator();
                Assert.Equal(new[] { 0, dy, newScale }, new[] { control.Map.Center.X, Math.Round(control.Map.Center.Y, 9), Math.Round(1 / control.Map.Scale) });
                Navigator();
            }
        }

        [Fact]
        public void Job25_OffsetsInLongitudeAndLatitude()
        {
            // At altitude 1000, a push of X 20 is expected to move east by 2.8506271379703536
            // metres, turned into degrees on a sphere of radius 6378137, at 180/(π·R) degrees per
            // metre.
            var camera = new Camera { Altitude = 1000 };
            Point2D east = SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { X = 20 });
            Assert.Equal(180 * 2.8506271379703536 / (Math.PI * 6378137), east.X, 12);
            Assert.Equal(0, east.Y, 12);
            // With heading 90 the same push changes latitude instead, by the same amount with the
            // opposite sign.
            camera.Heading = 90;
            Point2D turned = SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { X = 20 });
            Assert.Equal(-east.X, turned.Y, 12);
            // Moving 2 degrees of arc north from latitude 89 passes the pole and folds back to 89
            // at longitude 0, and 0.02 degrees east from 179.99 wraps to −179.99.
            Point2D folded = SpaceNavigatorWindows.CartesianToSphericalD(0, 89, 0, 2 * Math.PI * 6378137 / 180);
            Assert.Equal(new[] { 0.0, 89 }, new[] { Math.Round(folded.X, 9), Math.Round(folded.Y, 9) });
            Point2D wrapped = SpaceNavigatorWindows.CartesianToSphericalD(179.99, 0, 0.02 * Math.PI * 6378137 / 180, 0);
            Assert.Equal(-179.99, wrapped.X, 9);

            // Disposing the singleton makes Instance create a new one.
            SpaceNavigatorWindows old = SpaceNavigatorWindows.Instance;
            old.Dispose();
            Assert.NotSame(old, SpaceNavigatorWindows.Instance);
        }

        [Fact]
        public void GetLatitudeLongitude_IgnoresSmallPushesAndStraightensNearlyStraightOnes()
        {
            var camera = new Camera { Longitude = 10, Latitude = 20, Altitude = 50 };
            // Pushes with X and Z both of size 9 give no move, and Y plays no part in panning, so
            // X −9, Y 500, Z 5 gives none either.
            Assert.Equal(new Point2D(), SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { X = 9, Z = -9 }));
            Assert.Equal(new Point2D(), SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { X = -9, Y = 500, Z = 5 }));
            // A push mostly along Z with a small X (9 against −30) is straightened to a move due
            // north: no change of longitude, a positive change of latitude.
            Point2D forward = SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { X = 9, Z = -30 });
            Assert.Equal(0, forward.X, 12);
            Assert.True(forward.Y > 0);
            Point2D push = SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { Z = 40 });
            Point2D pull = SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { Z = -40 });
            // Z −40 is expected to move north (40·5/3 − 10)/30 ≈ 1.89 times as far as Z 40 moves
            // south, while X of +40 and −40 move east and west by equal amounts.
            Assert.Equal((40 * 5 / 3.0 - 10) / 30, pull.Y / -push.Y, 6);
            Point2D right = SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { X = 40, Z = 40 });
            Point2D left = SpaceNavigatorWindows.GetLatitudeLongitude(camera, new Vector3DClass { X = -40, Z = 40 });
            Assert.Equal(-right.X, left.X, 12);
            Assert.Equal(right.Y, left.Y, 12);
        }
    }
}
