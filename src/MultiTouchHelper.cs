/*
 * Turns Windows 7 touch input on a SuperMap scene control into camera changes. RegisterTouch
 * attaches a touch handler to one control and feeds each finger's down, move and up both into a
 * shared manipulation processor and into a table of active fingers. The processor's
 * ManipulationDelta event then picks a gesture from the table's finger count: two or four and more
 * fingers zoom by altitude and roll around the touch centre, and three fingers pitch the camera.
 * One control is served at a time through a lazily created singleton, and registering another
 * unregisters the previous one first. The altitude and tilt limits are public settings read on
 * each gesture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.Realspace;

using Windows7.Multitouch;
using Windows7.Multitouch.Manipulation;
using Windows7.Multitouch.WinForms;
using SuperMap.UI;
using System.Linq;
using AlriLio.Utils.Common;

namespace AlriLio.Utils.Supermap
{
    public class MultiTouchHelper
    {
        /// <summary>
        /// Multiplying radians by this gives degrees; for example, a rotation delta of 0.01 rad
        /// becomes about 0.573 degrees.
        /// </summary>
        public static readonly double GradPi = 180/Math.PI;
        /// <summary>
        /// Read once from the primary screen's working area when the type is first initialised, so
        /// later resolution changes are not seen.
        /// </summary>
        public static readonly int ScreenHeight = Screen.PrimaryScreen.WorkingArea.Height;
        public static readonly int ScreenWidth = Screen.PrimaryScreen.WorkingArea.Width;
        static MultiTouchHelper _Instance = null;

        /// <summary>
        /// A scale delta whose distance from 1 is at or below this counts as no zoom.
        /// </summary>
        const double MinZoomFactor = 0.000001;    //最小缩放比
        /// <summary>
        /// Compared in degrees, after the processor's radians have been converted with GradPi.
        /// </summary>
        const double MinRotateAngle = 0.0001;    //最小旋转角

        private SceneControl _formScene = null;    //三维场景控件
        /// <summary>
        /// Holds the camera last read or built by a gesture; changes go to the scene by assigning
        /// it back (zoom) or flying to it (double tap).
        /// </summary>
        private Camera _sceneCamera;            //三维场景摄像机
        /// <summary>
        /// Keyed by touch id with the latest event for each finger; its Count, not the processor,
        /// decides which gesture ManipulationDelta applies.
        /// </summary>
        private Dictionary<int, TouchEventArgs> _fingers;    //触摸点
        /// <summary>
        /// Ids in touch-down order, added and removed together with _fingers.
        /// </summary>
        private List<int> _fingerIds;    //触摸点ID
        private TouchHandler _touchHandler = null;    //触摸点句柄
        private ManipulationProcessor _processor = null;//多点处理句柄

        #region Properties

        /// <summary>
        /// Limits in degrees for FingersTilt; the check is strict, so a pitch that would land
        /// exactly on either bound is refused.
        /// </summary>
        double  minTilt = 0;
        double maxTilt = 90;

        public double MinTilt
        {
            get { return minTilt; }
            set { minTilt = value; }
        }

        public double MaxTilt
        {
            get { return maxTilt; }
            set { maxTilt = value; }
        }

        /// <summary>
        /// Altitude clamp used by zoom and double tap; a result at or beyond a bound is set to that
        /// bound.
        /// </summary>
        double minAltitude=10;
        double maxAltitude=10000000;

        public double MinAltitude
        {
            get { return minAltitude; }
            set { minAltitude = value; }
        }

        public double MaxAltitude
        {
            get { return maxAltitude; }
            set { maxAltitude = value; }
        }

        #endregion

        /// <summary>
        /// Creates the single instance on the first read and returns that same instance on every
        /// later read.
        /// </summary>
        public static MultiTouchHelper Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new MultiTouchHelper();

                return _Instance;
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        private MultiTouchHelper() { }


        /// <summary>
        /// 注册三维场景控件
        /// </summary>
        /// <param name="formScene">三维场景控件</param>
        public void RegisterTouch(SceneControl formScene)
        {
            try
            {
                // Detaches the previous control's handlers before _formScene is replaced, so the
                // old control no longer feeds the processor.
                if (_formScene != null)
                {
                    UnregisterTouch();
                }
                _formScene = formScene;

                // The handler belongs to the control being registered; the finger tables and the
                // processor are built once and reused.
                _touchHandler = Factory.CreateHandler<TouchHandler>(_formScene);

                // Built with room for 32 entries; the tables survive re-registration and
                // UnregisterTouch empties them.
                if (_fingers == null)
                {
                    _fingers = new Dictionary<int, TouchEventArgs>(32);
                    _fingerIds = new List<int>(32);
                }

                if (_processor == null)
                {
                    _processor = new ManipulationProcessor(ProcessorManipulations.All);
                }

                _processor.PivotRadius = 2f;    //触摸分散点阈值
            }
            catch (Exception ex)
            {
                PrintInfo("StackErr: " + ex.StackTrace + "\nErrMessage: " + ex.Message);
            }

            // Subscribing sits in its own try, so if building the handler or processor failed
            // above, the resulting exception here is logged too and does not escape.
            try
            {
                _touchHandler.TouchDown += TouchDown;
                _touchHandler.TouchUp += TouchUp;
                _touchHandler.TouchMove += TouchMove;

                // Paired with the removal in UnregisterTouch, which RegisterTouch calls before
                // switching controls.
                _processor.ManipulationDelta += ManipulationDelta;
            }
            catch (Exception ex) 
            {
                PrintInfo("StackErr: " + ex.StackTrace + "\nErrMessage: " + ex.Message);
            }

        }


        /// <summary>
        /// 注销三维场景控件
        /// </summary>
        public void UnregisterTouch()
        {
            try
            {
                // The handlers added in RegisterTouch are detached from the registered control.
                _touchHandler.TouchDown -= TouchDown;
                _touchHandler.TouchUp -= TouchUp;
                _touchHandler.TouchMove -= TouchMove;

                _processor.ManipulationDelta -= ManipulationDelta;

                // Both collections are cleared together so they stay in step; fingers still down
                // on the old control are forgotten.
                if (_fingers.Count > 0)
                {
                    _fingers.Clear();
                    _fingerIds.Clear();
                }
            }
            catch (Exception ex)
            {
                PrintInfo("StackErr: " + ex.StackTrace + "\nErrMessage: " + ex.Message);
            }
        }

        private void TouchDown(object s, TouchEventArgs e)
        {
            // A repeated down for an id already tracked keeps the first stored event but still
            // reaches the processor.
            if (!_fingers.ContainsKey(e.Id))
            {
                _fingers.Add(e.Id, e);
                _fingerIds.Add(e.Id);
            }

            _processor.ProcessDown((uint)e.Id, e.Location);
        }

        private void TouchUp(object s, TouchEventArgs e)
        {
            // The processor gets the up before the finger leaves the table.
            _processor.ProcessUp((uint)e.Id, e.Location);
            if (_fingers.ContainsKey(e.Id))
            {
                _fingers.Remove(e.Id);
                _fingerIds.Remove(e.Id);
            }
        }

        private void TouchMove(object s, TouchEventArgs e)
        {
            // Only fingers already tracked get their stored event replaced; a move for an unknown
            // id still reaches the processor but adds no finger.
            if (_fingers.ContainsKey(e.Id))
            {
                _fingers[e.Id] = e;
            }
            _processor.ProcessMove((uint)e.Id, e.Location);
        }

        /// <summary>
        /// 触摸多点操作
        /// </summary>
        private void ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            try
            {
                // Gesture by finger count: 2 or 4+ fingers zoom and rotate, and both can apply in
                // one delta; 3 fingers tilt; 0 or 1 do nothing.
                if (_fingers.Count > 1 && _fingers.Count != 3)//两个或两个以上触摸点
                {
                    // For example, a ScaleDelta of 1.1 gives |1 - 1.1| = 0.1, above the threshold,
                    // so zooming runs.
                    if (Math.Abs(1.0f - e.ScaleDelta) > MinZoomFactor)//缩放手势
                    {
                        FingersZoom(e.ScaleDelta, Point.Round(e.Location));
                    }
                    if (Math.Abs(e.RotationDelta * GradPi) > MinRotateAngle)//旋转手势
                    {
                        // For example, a RotationDelta of 0.02 rad becomes about 1.146 degrees
                        // before it is passed on.
                        FingersRotate(e.RotationDelta * GradPi, Point.Round(e.Location));
                    }
                }

                else if (_fingers.Count == 3)
                {

                    // 倾角
                    FingersTilt(e.TranslationDelta.Width, e.TranslationDelta.Height);
                }

            }
            catch (Exception ex)
            {
                PrintInfo("StackErr: " + ex.StackTrace + "\nErrMessage: " + ex.Message);
            }
        }

        #region 缩放和旋转

        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="angle">旋转角度</param>
        /// <param name="center">旋转中心点</param>
        private void FingersRotate(double angle, Point center)
        {
            try
            {
                if (Math.Abs(angle) > MinRotateAngle)
                {
                    // Any running flight is stopped before the camera is moved by hand.
                    _formScene.Scene.StopFly();

                    Point3D point3D = _formScene.Scene.PixelToGlobe(center);
                    // Rolling happens only when the mapped point lies strictly inside longitude
                    // (-180, 180) and latitude (-90, 90); any other result is skipped.
                    if (point3D.X > -180 && point3D.X < 180 && point3D.Y > -90 && point3D.Y < 90)
                    {
                        Point2D point2D = new Point2D(point3D.X, point3D.Y);
                        // The angle is negated, so the roll runs opposite to the sign the
                        // processor reports.
                        _formScene.Scene.Roll(point2D, -angle);
                    }
                }

            }
            catch (Exception ex)
            {
                PrintInfo("StackErr: " + ex.StackTrace + "\nErrMessage: " + ex.Message);
            }
        }

        /// <summary>
        /// 缩放
        /// </summary>
        /// <param name="zoomFactor">缩放比例</param>
        /// <param name="center">缩放中心点</param>
        private void FingersZoom(double zoomFactor, Point center)
        {
            try
            {
                if (Math.Abs(1 - Math.Abs(zoomFactor)) > MinZoomFactor)
                {
                    _formScene.Scene.StopFly();

                    // The camera is read, its altitude changed, and then it is assigned back to
                    // the scene.
                    _sceneCamera = _formScene.Scene.Camera;

                    // Dividing by the scale moves the camera closer when the fingers spread: at
                    // 1000 m, 1.25 gives 800 m, while a pinch of 0.8 gives 1250 m.
                    double altitude = _sceneCamera.Altitude / zoomFactor;
                    if (altitude >= maxAltitude)
                    {
                        _sceneCamera.Altitude = maxAltitude;
                    }
                    else if (altitude <= minAltitude)
                    {
                        _sceneCamera.Altitude = minAltitude;
                    }
                    else
                    {
                        _sceneCamera.Altitude = altitude;
                    }
                    _formScene.Scene.Camera = _sceneCamera;
                }
            }
            catch (Exception ex)
            {
                PrintInfo("StackErr: " + ex.StackTrace + "\nErrMessage: " + ex.Message);
            }

        }

        /// <summary>
        /// 双击放大
        /// </summary>
        private void TwoFingerDoubleTap(Dictionary<int, TouchEventArgs> e)
        {
            try
            {
                Point center = Point.Empty;
                // Acts only with exactly two entries; any other count does nothing.
                if (e.Count == 2)
                {
                    center = new Point();
                    foreach (KeyValuePair<int, TouchEventArgs> item in e)
                    {
                        // Each coordinate is halved with integer division before summing, so X
                        // values 101 and 203 give 50 + 101 = 151.
                        center.X = center.X + item.Value.Location.X / 2;
                        center.Y = center.Y + item.Value.Location.Y / 2;
                    }

                    Point3D point3D = _formScene.Scene.PixelToGlobe(center);
                    // A centre that maps to Point3D.Empty ends the gesture without moving the
                    // camera.
                    if (point3D == Point3D.Empty)
                    {
                        return;
                    }

                    // A new Camera is built, so the altitude doubled below is the one new Camera()
                    // starts with, not the scene's current altitude.
                    _sceneCamera = new Camera();
                    _sceneCamera.Longitude = point3D.X;
                    _sceneCamera.Latitude = point3D.Y;

                    double altitude = _sceneCamera.Altitude * 2;
                    if (altitude > maxAltitude)
                    {
                        _sceneCamera.Altitude = maxAltitude;
                    }
                    else if (altitude < minAltitude)
                    {
                        _sceneCamera.Altitude = minAltitude;
                    }
                    else
                    {
                        _sceneCamera.Altitude = altitude;
                    }
                    // The camera is flown to rather than set, with 1500 as the duration argument.
                    _formScene.Scene.Fly(_sceneCamera, 1500);

                }
            }
            catch (Exception ex)
            {
                PrintInfo("StackErr: " + ex.StackTrace + "\nErrMessage: " + ex.Message);
            }
        }

        /// <summary>
        /// 倾斜                                                          
        /// </summary>
        private void FingersTilt(float dx, float dy)
        {
            try
            {
                // The magnitude is the geometric mean of both moves: dx 4 and dy 9 give sqrt(36) =
                // 6; signs are dropped by Math.Abs.
                double tiltzoomFactor = Math.Sqrt(Math.Abs(dx * dy));//整体方向是上下。左右时dx，dy都小

                // The sign comes from comparing the two moves: dx 4 and dy 9 pitch by +6, dx 9 and
                // dy 4 by -6, and equal moves give a negated value.
                if (dx >= dy)//右下，上左的方向才缩小
                {
                    tiltzoomFactor = -tiltzoomFactor;
                }
                // The predicted tilt must lie strictly inside the limits; a step that would leave
                // them is dropped whole rather than clamped.
                double pitchChange = tiltzoomFactor + _formScene.Scene.Camera.Tilt;
                if (pitchChange < maxTilt && pitchChange > minTilt)
                {
                    _formScene.Scene.Pitch(tiltzoomFactor);
                }
            }
            catch (Exception ex)
            {
                PrintInfo("StackErr: " + ex.StackTrace + "\nErrMessage: " + ex.Message);
            }
        }


        #endregion

        #region 测试信息
        /// <summary>
        /// 打印日志信息
        /// </summary>
        private static void PrintInfo(string strInfo)
        {
            // Every caught exception in this class goes to the error log through this method.
            LoggingService.Error(strInfo);
        }

        #endregion

    }
}
