/*
 * Reads a 3D input device's sensor on two Windows Forms timers and turns its push and twist into
 * camera moves on a 3D scene, or into pan and zoom steps on a 2D map. A single instance, built on
 * first access to Instance, owns the device, its sensor and both timers. The constructor connects
 * the device, the Start methods store a target and its limits and enable a timer, and the End
 * methods disable that timer and clear the target. Each scene tick applies at most one of tilt,
 * pan, altitude or heading, in that order, then writes the camera back and raises CameraChanged.
 * The static helpers turn a push into longitude and latitude offsets whose size grows with camera
 * altitude.
 */
using System;
using TDx.TDxInput;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.UI;
using SuperMap.Realspace;
using AlriLio.Utils.Common;
using System.Runtime.InteropServices;
using System.Windows;
using SuperMap;
namespace AlriLio.Utils.Supermap
{
    /// <summary>
    /// 空间鼠标浏览类
    /// </summary>
    public class SpaceNavigatorWindows
    {
        #region 变量
        /// <summary>
        /// 相机发生变化时触发的事件
        /// </summary>
        public event EventHandler CameraChanged;
        /// <summary>
        /// Backing field for Instance; Dispose sets it back to null after disconnecting.
        /// </summary>
        private static SpaceNavigatorWindows _Instance;
        /// <summary>
        /// Assigned only in the constructor. Translation and Rotation read it through Instance, not
        /// through this object.
        /// </summary>
        public readonly Sensor _sensor;
        /// <summary>
        /// The scene Start methods do nothing while this is null; StartMapNavigator does not check
        /// it.
        /// </summary>
        private readonly Device _device;
        private Rectangle2D _MoveBounds;
        /// <summary>
        /// 移动范围
        /// </summary>
        public Rectangle2D MoveBounds
        {
            get { return _MoveBounds; }
            set { _MoveBounds = value; }
        }
        /// <summary>
        /// Timer_Tick uses _sceneControl while it is set and not disposed, and falls back to _scene
        /// otherwise.
        /// </summary>
        private Scene _scene = null;
        private MapControl _mapControl = null;
        private SceneControl _sceneControl = null;
        /// <summary>
        /// Timer_Tick reads index 0 as the lowest and index 1 as the highest altitude, so the array
        /// needs at least two entries.
        /// </summary>
        private double[] altitudes = null;
        /// <summary>
        /// Scale denominators. For each push the map tick moves one entry up or down this list.
        /// </summary>
        private double[] scales = null;
        /// <summary>
        /// Fires every 100 ms once a scene target is started.
        /// </summary>
        private Timer scenetimer;
        /// <summary>
        /// Fires every 450 ms once a map is started.
        /// </summary>
        private Timer maptimer;
        /// <summary>
        /// Each access reads the sensor again, so values read at different points in one tick can
        /// come from different samples.
        /// </summary>
        private Vector3D Translation
        {
            get
            {
                try
                {
                    Vector3D t = new Vector3DClass();
                    if (Instance._sensor != null)
                    {
                        t = Instance._sensor.Translation;
                        // All three axes are divided by 10, and the tick thresholds apply to these
                        // reduced values. For example, a raw push of 600 becomes 60, which passes
                        // the altitude threshold of 50.
                        t.X = t.X / 10;
                        t.Z = t.Z / 10;
                        t.Y = t.Y / 10;
                    }
                    return t;
                }
                catch (Exception)
                {
                    // Any failure here, such as a missing driver, is logged and gives null, which
                    // both ticks treat as no input.
                    LoggingService.Error("没有空间鼠标驱动。");
                    return null;
                }
            }
        }
        /// <summary>
        /// 球头的旋转角
        /// </summary>
        private AngleAxis Rotation
        {
            get
            {
                try
                {
                    AngleAxis t = new AngleAxisClass();
                    if (Instance._sensor != null)
                    {
                        t = Instance._sensor.Rotation;
                        // Only X is halved. X drives tilt and Y drives heading in Timer_Tick.
                        t.X = t.X / 2;
                    }
                    return t;
                }
                catch (Exception)
                {
                    LoggingService.Error("没有空间鼠标驱动。");
                    return null;
                }
            }
        }

        #endregion

        #region StartSpaceNavigator方法
        /// <summary>
        /// Scene overload. It stores the scene and altitude limits and starts the scene timer;
        /// Timer_Tick works on this scene when no SceneControl is started. With no device,
        /// nothing is stored and the timer stays off.
        /// </summary>
        public void StartSpaceNavigator(Scene scene, double[] altitudes)
        {
            try
            {
                if (this._device != null)
                {
                    if (_scene != null)
                    {
                        // Stops the timer and clears both targets before the new ones are stored.
                        // A SceneControl started earlier is left in place when no Scene was
                        // stored, and Timer_Tick still prefers it.
                        this.EndSpaceNavigator();
                    }
                    this.altitudes = altitudes;
                    this._scene = scene;
                    scenetimer.Enabled = true;
                }
            }
            catch(Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 启动空间鼠标
        /// </summary>
        /// <param name="sceneControl"></param>
        /// <param name="altitudes"></param>
        public void StartSpaceNavigator(SceneControl sceneControl, double[] altitudes)
        {
            try
            {
                if (this._device != null)
                {
                    // Replaces the stored control. Ending first also clears any Scene stored
                    // through the other overload.
                    if (this._sceneControl != null && !this._sceneControl.IsDisposed)
                    {
                        this.EndSpaceNavigator();
                    }
                    this.altitudes = altitudes;
                    this._sceneControl = sceneControl;
                    scenetimer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
            }
        }

        /// <summary>
        /// 启动空间鼠标
        /// </summary>
        /// <param name="mapControl"></param>
        /// <param name="scales"></param>
        public void StartMapNavigator(MapControl mapControl, double[] scales)
        {
            try
            {
                // Unlike the scene overloads, this runs and enables the map timer even when no
                // device was created.
                if (this._mapControl != null&&!this._mapControl.IsDisposed )
                {
                    this.EndMapNavigator();
                }
                this.scales = scales;
                this._mapControl = mapControl;
                maptimer.Enabled = true;
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
            }
        }
        #endregion

        #region EndSpaceNavigator方法
        /// <summary>
        /// 结束空间导航
        /// </summary>
        public void EndSpaceNavigator()
        {
            try
            {
                if (scenetimer != null) this.scenetimer.Enabled = false;
                // Clearing the control and the scene makes any tick that is already queued fall
                // through its null check.
                _sceneControl = null;
                _scene = null;
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
            }
        }
        /// <summary>
        /// 结束空间导航
        /// </summary>
        public void EndMapNavigator()
        {
            try
            {
                if (maptimer != null) this.maptimer.Enabled = false;
                _mapControl = null;
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
            }
        }
        #endregion
        #region Timer_Tick计时时处理球头数据
        /// <summary>
        /// Handles one scene timer tick. The sign flag records that a move was applied, and each
        /// later branch checks it, so at most one kind of move happens per tick.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {

            try
            {
                bool sign = false;
                // The scene of a started SceneControl, else the Scene started directly.
                Scene scene = this._sceneControl != null && !this._sceneControl.IsDisposed
                    ? this._sceneControl.Scene : this._scene;
                if (scene != null)
                {
                    // Changes are made on this camera object, then assigned back through
                    // scene.Camera once a move was applied.
                    Camera camera = scene.Camera;
                    if (Translation != null && Rotation != null)
                    {
                        double translationy = Translation.Y;
                        double rotationx = Rotation.X;
                        double rotationy = Rotation.Y;

                        // Tilt wins only when the twist about X is at least 0.3 and the reduced
                        // push along Z stays under 100.
                        if (Math.Abs(rotationx) >=0.3&&Math.Abs(Translation.Z) < 100)
                        {
                            sign = true;
                            // The tilt stays within 0..90. For example, 85 + 10 gives 90 and
                            // 5 - 10 gives 0.
                            camera.Tilt = Math.Max(0, Math.Min(90, camera.Tilt + rotationx));
                            LoggingService.Debug("Tilt" + camera.Tilt.ToString());
                        }
                        // Returns a zero point when the push is inside the dead zone, which skips
                        // the pan branch below.
                        Point2D point = GetLatitudeLongitude(camera, Translation);
                        if (!sign && (point.X != 0 || point.Y != 0))
                        {
                            //获取视点位置时就已经使用角度转换成弧度了，所以可直接用于赋值修改
                            camera.Longitude += point.X;
                            camera.Latitude += point.Y;
                            sign = true;
                        }
                        // Altitude moves in fixed steps of 100 inside altitudes[0]..altitudes[1].
                        // At 950 with a maximum of 1000 the step is refused, sign stays false, and
                        // the heading branch can still run.
                        if (!sign&&Math.Abs(translationy) > 50)
                        {
                            if (translationy > 0 && camera.Altitude + 100 <= this.altitudes[1])
                            {
                                camera.Altitude = camera.Altitude + 100;
                                sign = true;
                            }
                            else if (translationy < 0 && camera.Altitude - 100 >= this.altitudes[0])
                            {
                                camera.Altitude = camera.Altitude - 100;
                                sign = true;
                            }
                        }
                        if (!sign && Math.Abs(rotationy) >= 1)
                        {
                            sign = true;
                            // Heading wraps into 0..360. Heading 2 plus a twist of -5 gives -3,
                            // then 357. Heading 359 plus 3 gives 362 % 360 = 2.
                            if (camera.Heading + rotationy < 0)
                            {
                                camera.Heading = 360 + (camera.Heading + rotationy);
                            }
                            else
                            {
                                camera.Heading = (camera.Heading + rotationy) % 360;
                            }
                        }
                        if (sign)
                        {
                            // Leaves first-person view and stops any fly animation so that they do
                            // not override the camera just set.
                            scene.IsFirstPersonView = false;
                            scene.Camera = camera;
                            scene.StopFly();
                            // Raised once the new camera is in place.
                            if (CameraChanged != null) CameraChanged(this, EventArgs.Empty);
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
            }
        }



        /// <summary>
        /// Handles one map timer tick. It pans the center by a fixed 0.01 map units, then steps the
        /// scale through the scales list when the vertical push exceeds 50.
        /// </summary>
        private void maptimer_Tick(object sender, EventArgs e)
        {
            try
            {
                bool sign = false;
                if (this._mapControl != null
                    && !this._mapControl.IsDisposed
                    && this._mapControl.Map != null)
                {
                    // A local copy of the center. It reaches the map only through the assignment
                    // made when sign is set.
                    Point2D center = this._mapControl.Map.Center;
                   
                    if (Translation != null)
                    {
                        double translationx = Translation.X;
                        double translationz = Translation.Z;
                        double translationy = Translation.Y;
                        // Sideways push takes priority through the else-if, so the center moves
                        // along one axis per tick. A negative Z push raises Y and a positive one
                        // lowers it.
                        if (Math.Abs(translationx) > 75)
                        {
                            if (translationx > 0)
                            {
                                center.X += 0.01;
                                sign = true;
                            }
                            else if (translationx < 0)
                            {
                                center.X -= 0.01;
                                sign = true;
                            }
                        }
                        else if (Math.Abs(translationz) > 50)
                        {
                            if (translationz < 0)
                            {
                                center.Y += 0.01;
                                sign = true;
                            }
                            else if (translationz > 0)
                            {
                                center.Y -= 0.01;
                                sign = true;
                            }
                        }
                        if (sign)
                        {
                           this._mapControl.Map.Center = center;
                        }


                        if (Math.Abs(translationy) > 50)
                        {
                            // The current scale denominator. A Map.Scale of 0.0002 gives 5000,
                            // which is compared against each entry cast to int.
                            int i = (int)Math.Round(1 / this._mapControl.Map.Scale);
                            for (int j = 1; j < scales.Length; j++)
                            {
                                // With scales {1000, 5000, 10000} and a current denominator of
                                // 5000, the match is at j = 2. A positive push sets 10000 and a
                                // negative one sets scales[0] = 1000.
                                if (i == (int)scales[j - 1])
                                {
                                    if (translationy > 0)
                                    {
                                        this._mapControl.Map.Scale = 1 / scales[j];
                                    }
                                    else if (j == 1)
                                    {
                                        this._mapControl.Map.Scale = 1 / scales[0];
                                    }
                                    else
                                    {
                                        this._mapControl.Map.Scale = 1 / scales[j - 2];
                                    }
                                    break;
                                }
                                else if (j == scales.Length - 1)
                                {
                                    if (translationy > 0)
                                        this._mapControl.Map.Scale = 1 / scales[j];
                                    else this._mapControl.Map.Scale = 1 / scales[j - 1];
                                    break;
                                }
                            }
                            // Set whenever the push passes the threshold, so the map is refreshed
                            // even if the scale did not change.
                            sign = true;
                        }
                        if (sign)
                        {
                            if (this._mapControl != null && !this._mapControl.IsDisposed
                               && this._mapControl.Map != null)
                            {
                                this._mapControl.Map.Refresh();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
            }
        }
        #endregion
        #region SpaceNavigator构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        private SpaceNavigatorWindows()
        {
            try
            {
                // Always null in a fresh object, so the device, sensor and timers are built once
                // per instance.
                if (_device == null)
                {
                    this._device = new DeviceClass();
                    this._sensor = this._device.Sensor;
                    this.scenetimer = new Timer();
                    this.scenetimer.Interval = 100;
                    this.scenetimer.Tick += new EventHandler(this.Timer_Tick);
                    this.scenetimer.Enabled = false;

                    this.maptimer = new Timer();
                    this.maptimer.Interval = 450;
                    this.maptimer.Tick += new EventHandler(this.maptimer_Tick);
                    this.maptimer.Enabled = false;
                }
                // Only COMException is caught. The object is still returned, and any field not
                // reached before the failure stays unset.
                if (!_device.IsConnected) _device.Connect();
            }
            catch(COMException ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
            }

        }
        /// <summary>
        /// Built on first access. After Dispose the next access builds and connects a new object.
        /// </summary>
        public static SpaceNavigatorWindows Instance
        {
            get { return _Instance ?? (_Instance = new SpaceNavigatorWindows()); }
        }
        /// <summary>
        /// The finalizer runs the same release path as an explicit Dispose.
        /// </summary>
        ~SpaceNavigatorWindows()
        {
            Dispose();
        }
        #endregion
        #region Dispose释放空间鼠标
        /// <summary>
        /// Exceptions other than the two COM types below propagate to the caller.
        /// </summary>
        public void Dispose()
        {
            try
            {
                LoggingService.Debug("开始释放空间鼠标...");
                // Only a connected device is released, and its timers are stopped first so that no
                // tick reaches it again. Clearing _Instance makes the next Instance access build
                // and connect a new object.
                if (_device != null && _device.IsConnected)
                {
                    EndSpaceNavigator();
                    EndMapNavigator();
                    _device.Disconnect();
                    _Instance = null;
                    GC.Collect();
                    LoggingService.Debug("释放空间鼠标完成...");
                }
            }
            catch (InvalidComObjectException exp)
            {
                LoggingService.Error("释放空间鼠标出错..." + exp.Message + exp.Source);
            }
            catch (COMException exp)
            {
                LoggingService.Error("释放空间鼠标出错..." + exp.Message + exp.Source);
            }
        }
        #endregion
        #region 计算方向与速率方法
        /// <summary>
        /// 计算球头传回数据的经纬度偏移值
        /// </summary>
        /// <param name="camera">[in]</param>
        /// <param name="position">[in]</param>
        /// <returns></returns>
        public static Point2D GetLatitudeLongitude(Camera camera, Vector3D position)
        {
            // Reduced push values whose magnitude on an axis is below 10 count as no movement on
            // that axis.
            double tolerance = 10D;
            try
            {
                // Z is the forward and back axis and X the sideways one. GetPanAccuracy repeats
                // the same scaling on both.
                double AxisY = position.Z;
                double AxisX = position.X;
                if (AxisY < -tolerance)
                {
                    // A negative push beyond the dead zone is scaled by 5/3, so -30 becomes -50.
                    AxisY = AxisY * 5 / 3;
                }
                if (Math.Abs(AxisX) < tolerance && Math.Abs(AxisY) < tolerance)
                {
                    return new Point2D();
                }
                // A distance in metres, since CartesianToSphericalD divides offsets by the Earth
                // radius in metres. It grows with camera altitude.
                double displacement = GetPanAccuracy(camera, position, tolerance);
                if (displacement == 0)
                {
                    return new Point2D();
                }
                // When one axis is inside the dead zone it is set to zero, so a push close to one
                // axis moves straight along it.
                if (Math.Abs(AxisX) < tolerance)
                {
                    AxisX = 0;
                }
                else
                {
                    if (Math.Abs(AxisY) < tolerance)
                    {
                        AxisY = 0;
                    }
                }
                //计算方向角，方向角方向为东南西北
                double newDegree = 360 - CalculationDirection(new Point2D(AxisX, AxisY));
                double inAngle = Math.PI / 180 * newDegree;
                Point2D cameraOffset = new Point2D(displacement * Math.Sin(inAngle), displacement * Math.Cos(inAngle)); //获取相机偏差值

                //计算相机方向角
                double inHeading = Math.PI / 180 * camera.Heading;
                // Rotates the offset by the camera heading. With heading 90, a north offset (0, d)
                // becomes (d, 0), so a forward push moves the way the camera faces.
                double xValue = cameraOffset.X * Math.Cos(inHeading) + cameraOffset.Y * Math.Sin(inHeading);
                double yValue = cameraOffset.Y * Math.Cos(inHeading) - cameraOffset.X * Math.Sin(inHeading);
                Point2D outPt = CartesianToSphericalD(camera.Longitude, camera.Latitude, xValue, yValue);
                // The offsets are differences in degrees, which Timer_Tick adds to the camera.
                double longitudeOffset = outPt.X - camera.Longitude;//根据相机方向角算出经纬度偏差值
                double latitudeOffset = outPt.Y - camera.Latitude;

                return new Point2D(longitudeOffset, latitudeOffset);
            }
            catch(Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
                // A zero point makes Timer_Tick skip panning on any error.
                return new Point2D() ;
            }
            
        }

        /// <summary>
        /// 将大地坐标系转换为球坐标系
        /// </summary>
        /// <param name="dLongitude">[in]</param>
        /// <param name="dLatitude">[in]</param>
        /// <param name="dXOffset">[in]</param>
        /// <param name="dYOffset">[in]</param>
        /// <returns></returns>
        public static Point2D CartesianToSphericalD(double dLongitude, double dLatitude, double dXOffset, double dYOffset)
        {
            // Earth equatorial radius in metres.
            const int REarth = 6378137;
            try
            {
                // A 1000 m northward offset adds about 0.00898 degrees of latitude.
                double latitude = dLatitude + dYOffset * 180 / (Math.PI * REarth);
                // Folds back over the pole, so 91 becomes 89 and -92 becomes -88.
                if (latitude > 90)
                {
                    latitude = 180 - latitude;
                }
                if (latitude < -90)
                {
                    latitude = -180 - latitude;
                }
                // Metres are divided by the circumference at the new latitude, so the same offset
                // spans more longitude as latitude nears ±90.
                double longitude = dLongitude + 180 * dXOffset / (Math.PI * REarth * Math.Cos(latitude * Math.PI / 180));
                // Wraps into -180..180, so 181 becomes -179.
                if (longitude > 180)
                {
                    longitude = -360 + longitude;
                }
                if (longitude < -180)
                {
                    longitude = 360 + longitude;
                }
                return new Point2D(longitude, latitude);
            }
            catch(Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
                return new Point2D();
            }
        }

        /// <summary>
        /// Returns an angle in degrees from 0 to 360 for a point around the origin. Traced: (0,
        /// -20) gives 0, (-20, 0) gives 90, (0, 20) gives 180, (20, 0) gives 270.
        /// </summary>
        private static double CalculationDirection(Point2D point)
        {
            Point2D origin = new Point2D(0.0, 0.0);
            double angle;
            try
            {
                angle = Math.Atan2(Math.Abs(point.X - origin.X), Math.Abs(point.Y - origin.Y));
                if (origin.X >= point.X)
                {
                    if (origin.Y < point.Y)
                    {
                        angle = Math.PI - angle;
                    }
                }
                else if (origin.Y >= point.Y)
                {
                    angle = 2 * Math.PI - angle;
                }
                else
                {
                    angle = Math.PI + angle;
                }
                angle = 180 * angle / (Math.PI);
                return angle;
            }
            catch(Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获得镜头的位移速度，由距地高度决定当前浏览速度
        /// </summary>
        /// <param name="camera">[in]</param>
        /// <param name="position">[in]</param>
        /// <param name="tolerance">[in]</param>
        /// <returns></returns>
        private static double GetPanAccuracy(Camera camera, Vector3D position, double tolerance)
        {
            // Turns the push into a distance. It uses the same 5/3 scaling and dead zone as
            // GetLatitudeLongitude, then subtracts the tolerance so speed starts near zero at the
            // dead zone edge. For X = 40 and Z = 5, axisY becomes 0 and axisX 30, giving dis = 30.
            try
            {
                double axisY = Math.Abs(position.Z);
                if (position.Z < -tolerance)
                {
                    axisY = axisY * 5 / 3;
                }
                double axisX = Math.Abs(position.X);
                if (axisX < tolerance)
                {
                    axisX = 0;
                }
                else
                {
                    if (axisY < tolerance)
                    {
                        axisY = 0;
                    }
                }
                if (axisX > tolerance)
                {
                    axisX -= tolerance;
                }
                if (axisY > tolerance)
                {
                    axisY -= tolerance;
                }
                double dis = Math.Sqrt(Math.Pow(axisY, 2) + Math.Pow(axisX, 2)); //移动量
                double scale;
                // The factor is picked by altitude band, checked in the order 30..100, below 10,
                // 10..30, then everything else.
                if (camera.Altitude <= 100 && camera.Altitude >= 30)
                {
                    scale = 0.0005701254275940707;
                }
                else if (camera.Altitude < 10)
                {
                    scale = 0.0009977194982896237;
                }
                else if (camera.Altitude < 30)
                {
                    scale = 0.0007126567844925884;
                }
                else
                {
                    scale = 0.00028506271379703536;
                }
                // The distance grows with both push and altitude. At altitude 1000 and dis 30 the
                // result is 0.00028506271379703536 × 1000 × 30 ≈ 8.55.
                double resultDis = scale * camera.Altitude * dis;
                return resultDis;
            }
            catch(Exception ex)
            {
                LoggingService.Error(ex.Message + "|" + ex.StackTrace);
                // A zero result makes GetLatitudeLongitude return a zero point, so no pan is
                // applied.
                return 0;
            }
            

        }
        #endregion
    }



}
