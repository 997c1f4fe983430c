/*
 * Highlights a geometry: on a 2D map a timer redraws effect items on the tracking layer tick by
 * tick, and on a 3D scene the geometry is shown once while the camera flies to it. Callers bind a
 * Map or Scene, may place the geometry with ShowGeometryInTrackingLayer, then call
 * ShowGeometryEffect. That call keeps a private copy of the geometry, resets _currentNumber and
 * starts the timer. Ticks draw type-specific frames until a threshold, then CommonShow blinks the
 * geometry itself, stops the timer and adds the label. The static ShowHighLight helpers merge
 * features into a compound and run the effect on a new instance.
 */
using System;
using System.Collections.Generic;
using SuperMap.Data;
using SuperMap.Mapping;
using SuperMap.Analyst.SpatialAnalyst;
using System.Windows.Forms;
using System.Drawing;
using SuperMap.Realspace;

namespace AlriLio.Utils.Supermap
{
    /// <summary>
    /// 此类用于实现结果展示特效。
    /// 
    /// 1.首先初始化展示特效类suShowEffact，suShowEffact pEffact = new suShowEffact();
    /// 注意：pEffact 在外部一定要为全局变量。
    /// 2.设置图层控件,pEffact.SuperMap = this.axSuperMap1.SuperMap;
    /// 3.调用ShowGeometryInTrackingLayer 将需要加入闪烁效果的geometry加入相应的track图层，（建议将trackinglayer的图层控制为不可用）
    /// 4.调用ShowGeometryEffect 展示闪烁效果。
    /// </summary>
    public class suShowEffact : IDisposable
    {
        //目标对象的显示模式，线状符号只有2种 缓冲区模式和分裂模式 ，点状对象有 圆圈模式和十字星模式
        public enum SFmLineShowMode
        {
            /// <summary>
            /// Draws a buffer around the geometry whose distance changes per tick; region runs read
            /// this mode too.
            /// </summary>
            lsmBuffer = 0, //缓冲区模式
            /// <summary>
            /// Draws a piece of the outline cut at a distance along it; this is the default the
            /// constructor sets.
            /// </summary>
            lsmSplit = 1, //分裂模式
        }
        /// <summary>
        /// Chooses the point animation: psmCircle draws shrinking circles, psmCross blinks a small
        /// cross.
        /// </summary>
        public enum SFmPointShowMode
        {
            psmCircle = 0,
            psmCross = 1
        }
        #region 变量定义

        /// <summary>
        /// Drives the 2D animation; each Tick calls mvarTimer_Tick, and its Interval is changed
        /// during a run to 100, 70, 200 or 300 ms.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        //地图控件
        private Map _map = null;
        private Scene _scene = null;
        /// <summary>
        /// Private copy of the geometry being animated; each ShowGeometryEffect call disposes and
        /// replaces it, and every tick reads it.
        /// </summary>
        private Geometry _geometry;
        //效果Style
        private GeoStyle _style;
        /// <summary>
        /// Size in map units for the point shapes, used as the circle radius factor and the reach
        /// of the cross arms; point ticks set it to 1, and InitWidth sets it from the view on the
        /// first line tick.
        /// </summary>
        private double _width;
        //显示的文本
        private string _textShow;
        //目标对象的显示模式，线状符号只有2种，缓冲区模式和分裂模式 ，点状对象有 圆圈模式和十字星模式
        private SFmLineShowMode _showMode;
        /// <summary>
        /// Holds psmCircle, the enum's zero value, until PointShowMode is set.
        /// </summary>
        private SFmPointShowMode _pointShowMode;
        //理想比例尺
        private double _idealScale;
        //点模式时标志符的图表Id
        private int _symbolStyle;
        //是否清理之前的显示
        private bool _clearLastTimeDraw;

        /// <summary>
        /// Set only when a Map is bound; when present, RemoveEvent and Clear act on it and skip the
        /// 3D controller.
        /// </summary>
        private suTrackingLayerController _trackingLayerController = null;
        /// <summary>
        /// Set only when a Scene is bound; RemoveEvent and Clear use it only when there is no 2D
        /// controller.
        /// </summary>
        private suTrackingLayer3DController _trackingLayer3DController = null;
        //记录当前次数
        private Int32 _currentNumber = 0;
        /// <summary>
        /// Makes Dispose(bool) a no-op after its first call.
        /// </summary>
        private bool _alreadyDisposed = false;
        
        #endregion

        #region 常量定义
        /// <summary>
        /// Identifiers under which effect items are added to the tracking controllers, so
        /// RemoveEvent can take back the previous frame: one each for points, lines and regions,
        /// EFFACT_TWINKLE for the blink phase and EFFACT_TEXT for the label.
        /// </summary>
        private const string EFFACT_POINT = "PointEffact";
        private const string EFFACT_LINE = "LineEffact";
        private const string EFFACT_REGION = "RegionEffact";
        private const string EFFACT_TWINKLE = "TwinkleEffact";
        private const string EFFACT_TEXT = "FinalText";
        #endregion

        #region 构造以及析构函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public suShowEffact()
        {
            //初始化Timer
            _timer = new System.Windows.Forms.Timer();
            // Forms timer ticks arrive through the UI message loop, so the handler runs on the
            // thread that runs that loop.
            _timer.Tick += new EventHandler(mvarTimer_Tick);

            //初始化样式
            _style = new GeoStyle();
           
            // Defaults for the shared effect style; ticks overwrite many of these fields, so each
            // value holds only until a frame changes it.
            _style.FillBackColor = Color.Red;
            _style.MarkerSize = new Size2D(49, 49);
            _style.MarkerSymbolID = 0;
            _style.LineColor = Color.Red;
            _style.LineWidth = 1;
            _style.FillForeColor = Color.Yellow;
            _style.FillSymbolID = 0;
            _style.FillBackOpaque = true;
            _style.FillOpaqueRate = 20;

            // An empty label makes ShowText return without drawing.
            _textShow = "";
            //默认的展示效果是 分裂模式
            _showMode = SFmLineShowMode.lsmSplit;
            _idealScale = 3e-005;

            // With this default, RemoveEvent clears the whole 2D controller rather than removing
            // one identifier.
            _clearLastTimeDraw = true;
        }
        /// <summary>
        /// 构造函数,指定地图控件
        /// </summary>
        /// <param name="map"></param>
        public suShowEffact(Map map)
            : this()
        {
            //首先加载特效的闪烁类

            this._map = map;
            // With a map bound, ShowGeometryEffect takes the 2D path and runs the timer.
            _trackingLayerController = new suTrackingLayerController(map);
        }
        /// <summary>
        /// 构造函数，指定三维地图Scene。
        /// </summary>
        public suShowEffact(SuperMap.Realspace.Scene scene)
            : this()
        {
            this._scene = scene;
            // With only a scene bound, _map stays null, so ShowGeometryEffect takes the 3D path
            // and no timer is started.
            _trackingLayer3DController = new suTrackingLayer3DController(scene);
        }
        /// <summary>
        /// The finalizer passes false, so the managed objects, the timer among them, are not
        /// touched on the finalizer thread.
        /// </summary>
        ~suShowEffact()
        {
            Dispose(false);
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Keeps the finalizer from running Dispose(false) after this explicit release.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放对象时，释放Effact 对象及 Tracking 对象
        /// </summary>
        /// <param name="disposing"></param>
        protected void Dispose(bool disposing)
        {
            // A second Dispose call returns here.
            if (_alreadyDisposed) return;

            if (disposing)
            {
                // Released in this order: the tracking controllers, the geometry, then the style,
                // then the timer. The timer is set to null, so a tick arriving after Dispose would
                // fail.
                if (_trackingLayerController != null)
                    _trackingLayerController.Dispose();
                if (_trackingLayer3DController != null)
                {
                    _trackingLayer3DController.Dispose();
                }
                if (_geometry != null)
                    _geometry.Dispose();
                if (_style != null)
                    _style.Dispose();

                _timer.Stop();
                _timer = null;
            }
            // Set in both paths, so any later call does nothing.
            _alreadyDisposed = true;
        }
        #endregion

        #region 属性编辑器

        /// <summary>
        /// 最佳比例尺
        /// </summary>
        public double IdealScale
        {
            set
            {
                _idealScale = value;
            }
        }
        /// <summary>
        /// 目标对象显示模式
        /// </summary>
        public SFmLineShowMode SetShowMode
        {
            set
            {
                // Read by the line and region branches of the tick handler; point runs ignore it.
                _showMode = value;
            }
        }
        /// <summary>
        /// 点对象时的显示模式
        /// </summary>
        public  SFmPointShowMode PointShowMode
        {
            set
            {
                // Read on every point tick; the timer interval for the chosen mode is set only at
                // tick 1.
                _pointShowMode = value;
            }
        }
        /// <summary>
        /// true:清除上一次闪烁，false:不清除上一次闪烁
        /// </summary>
        public bool ClearLastTimeDraw
        {
            get
            {
                return _clearLastTimeDraw;
            }
            set
            {
                // Read by ShowGeometryEffect, RemoveEvent and ShowText; false keeps earlier items,
                // and only the item under the given identifier is removed.
                _clearLastTimeDraw = value;
            }
        }
        /// <summary>
        /// 设置地图控件
        /// </summary>
        public SuperMap.Mapping.Map SuperMap
        {
            set
            {
                this._map = value;
                // An existing controller is reused and given the new map instead of being
                // replaced.
                if (_trackingLayerController == null)
                    _trackingLayerController = new suTrackingLayerController(this._map);
                _trackingLayerController.SuperMap = this._map;
            }
        }
        /// <summary>
        /// 设置三维地图控件
        /// </summary>
        public SuperMap.Realspace.Scene SceneMap
        {
            set
            {
                this._scene = value;
                // Each assignment creates a new 3D controller bound to the given scene.
                _trackingLayer3DController = new suTrackingLayer3DController(value);
            }
        }
        #endregion

        #region 功能函数
        /// <para>该方法用于将图素放置到地图的TrackingLayer 中 </para>
        /// <para>osmGeometry :需要执行的图素(只会选择图素的第一个)</para>
        /// <para>map ===》 地图控件</para>
        /// <para>isClear ===》是否清除上一次的图素 </para>
        /// <para>osmStyle ===》Geometry的显示效果。如果值为NULL，则采取系统默认样式。</para>
        /// <param name="map"></param>
        public void ShowGeometryInTrackingLayer(Geometry osmGeometry, Map map, bool isClear, GeoStyle osmStyle)
        {
            // Works on the map passed in rather than on _map, and bypasses the tracking
            // controllers.
            TrackingLayer mvarTrackLayer = map.TrackingLayer;
            //如果需要清除 
            if (isClear)
            {
                // Clears the map's tracking layer directly, dropping every item on it.
                mvarTrackLayer.Clear();
            }
            // With no style given, a default is built: red line, gray fill, a 12x12 marker with
            // symbol 1 and a fill opaque rate of 70.
            if (osmStyle == null)
            {
                GeoStyle style = new GeoStyle();
                style.LineColor = Color.Red;
                style.FillForeColor = Color.Gray;
                style.MarkerSize = new Size2D(12, 12);
                style.MarkerSymbolID = 1;
                style.FillSymbolID = 0;
                style.FillOpaqueRate = 70;
                // The style is set on the caller's geometry itself, so the object passed in
                // carries this style afterwards.
                osmGeometry.Style = style;
                mvarTrackLayer.Add(osmGeometry, "");
            }
            else
            {
                osmGeometry.Style = osmStyle;
                mvarTrackLayer.Add(osmGeometry, "");
            }
            // Redraws the map so the new item is visible before any effect starts.
            map.Refresh();
        }
        /// <para>该方法展示效果</para>
        /// <para>dLongitude ===》  经度</para> 
        /// <para>dLatitude ===》  纬度</para>
        /// <para>strText ===》    文本标志</para>
        /// <para>nSymbolStyle ==》 点模式下，标志图表ID</para>
        /// <param name="dLongitude"></param>
        /// <param name="dLatitude"></param>
        /// <param name="strText"></param>
        /// <param name="nSymbolStyle"></param>
        public  void ShowGeometryEffect(double dLongitude, double dLatitude, string strText, int nSymbolStyle)
        {
            // Needs _map: the point is converted into the map's projected system, and with only a
            // scene bound _map is null at the PrjCoordSys read.
            PrjCoordSys mvarPrjCoord = null;
            Point2D mvarPoint2D = new Point2D();
            Point2Ds mvarPoints = new Point2Ds();
            GeoPoint geoPoint = new GeoPoint();
            mvarPoint2D.X = dLongitude;
            mvarPoint2D.Y = dLatitude;
            mvarPoints.Add(mvarPoint2D);
            mvarPrjCoord = _map.PrjCoordSys;
            // Forward converts the longitude and latitude in the collection into the map's
            // projection; the converted first point becomes the GeoPoint.
            CoordSysTranslator.Forward(mvarPoints, mvarPrjCoord);
            geoPoint.X = mvarPoints[0].X;
            geoPoint.Y = mvarPoints[0].Y;
            // Goes through the overload chain with ensureVisible true and scale 5.
            ShowGeometryEffect(geoPoint, strText, nSymbolStyle);
            // Disposed here because the overload keeps its own geometry in _geometry.
            geoPoint.Dispose();
        }
        /// <para>调用该方法展示效果</para>
        /// <para>oGeometry ===》  图素对象(只会选择图素的第一个)(图素不会由它释放，调用者释放)</para> 
        /// <para>strText ===》    文本标志</para>
        /// <para>nSymbolStyle ==》 点模式下，标志图表ID</para>
        public  void ShowGeometryEffect(Geometry oGeometry, string strText, int nSymbolStyle)
        {
            // Defaults ensureVisible to true, so the map is centred on the geometry.
            ShowGeometryEffect(oGeometry, strText, nSymbolStyle, true);
        }
        public void ShowGeometryEffect(Geometry oGeometry, string strText, int nSymbolStyle,bool ensureVisible)
        {
            // Passes 5 as the default scale.
            ShowGeometryEffect(oGeometry, strText, nSymbolStyle, ensureVisible, 5);
        }
        /// <summary>
        /// Starts an effect: the label, symbol and geometry are stored first, then either the 2D
        /// timer run or the 3D fly-to begins. _map is tested before _scene, so with both bound only
        /// the 2D path runs.
        /// </summary>
        public void ShowGeometryEffect(Geometry oGeometry, string strText, int nSymbolStyle, bool ensureVisible,int scale)
        {
            //如果字符不为空
            if (strText != null && strText.Length > 0)
                _textShow = strText;
            else _textShow = "";

            // Tick 1 of a point run reads _symbolStyle again; _style gets the id now so the first
            // frame already uses it.
            _symbolStyle = nSymbolStyle;

            _style.MarkerSymbolID = nSymbolStyle;

            // A null geometry returns after the label and symbol have been updated; no run starts
            // and the previous _geometry is kept.
            if (oGeometry == null)
            {
                
                return;
            }
            // Geometry is stored as a 2D version when Get2DMetry gives one. Otherwise it is stored
            // as a clone, so the animation never holds the caller's object. The geometry of an
            // earlier call is released.
            if (_geometry != null)
                _geometry.Dispose();
            _geometry = suSuperMap.Get2DMetry(oGeometry);
            if (_geometry == null || _geometry == oGeometry)
            {
                //针对需要三维的情况，会这样进行处理。
                _geometry = oGeometry.Clone();

            }
            // Only the 2D controller is cleared here; in the 3D path, RemoveEvent below removes
            // just the point item.
            if (_clearLastTimeDraw && _trackingLayerController != null)
            {
                _trackingLayerController.Clear();
            }

            if (_map != null)
            {
                
                if (ensureVisible)
                {
                    // Centres on the geometry's inner point; the map scale is left as it is.
                    _map.Center = _geometry.InnerPoint;

                    _map.Refresh();
                }

                // Reset to 0 so the first tick sees 1, the count at which per-type setup runs.
                _currentNumber = 0;
                // Ticks start at 100 ms; point runs change this at tick 1, and CommonShow sets 300
                // ms at its threshold.
                _timer.Interval = 100;
                _timer.Enabled = true;
            }
            else if (_scene != null && _trackingLayer3DController != null)
            {
                // The 3D path has no timer animation: the geometry is shown once and the camera
                // flies to its inner point.
                Camera sceneCamera = new Camera();
                // Keeps the current altitude, so only the camera position changes.
                sceneCamera.Altitude = _scene.Camera.Altitude; 
                sceneCamera.Latitude = _geometry.InnerPoint.Y;
                sceneCamera.Longitude = _geometry.InnerPoint.X;
                if (_geometry is GeoModel)
                {
                    // Models get a 45-degree tilt; every other geometry gets tilt 0.
                    sceneCamera.Tilt = 45;
                }
                else
                    sceneCamera.Tilt = 0;
                sceneCamera.AltitudeMode = AltitudeMode.ClampToGround;
                // Removes the earlier 3D item under the same identifier before the new one is
                // shown, since no 2D controller exists in this path.
                RemoveEvent(EFFACT_POINT);
                _trackingLayer3DController.Show(_geometry, EFFACT_POINT);
                // Flies to the new camera over 1000 ms.
                _scene.Fly(sceneCamera, 1000, false);
            }
        }
        /// <summary>
        /// Follows the same steps as the five-argument overload, except that the 3D camera altitude
        /// comes from cameraAltitude instead of the scene's current altitude.
        /// </summary>
        public void ShowGeometryEffect(Geometry oGeometry, string strText, int nSymbolStyle, bool ensureVisible, int scale,double cameraAltitude)
        {
            //如果字符不为空
            if (strText != null && strText.Length > 0)
                _textShow = strText;
            else _textShow = "";

            _symbolStyle = nSymbolStyle;

            _style.MarkerSymbolID = nSymbolStyle;

            if (oGeometry == null)
            {

                return;
            }
            if (_geometry != null)
                _geometry.Dispose();
            _geometry = suSuperMap.Get2DMetry(oGeometry);
            if (_geometry == null || _geometry == oGeometry)
            {
                //针对需要三维的情况，会这样进行处理。
                _geometry = oGeometry.Clone();

            }
            if (_clearLastTimeDraw && _trackingLayerController != null)
            {
                _trackingLayerController.Clear();
            }

            if (_map != null)
            {

                if (ensureVisible)
                {
                    _map.Center = _geometry.InnerPoint;

                    _map.Refresh();
                }

                _currentNumber = 0;
                _timer.Interval = 100;
                _timer.Enabled = true;
            }
            else if (_scene != null && _trackingLayer3DController != null)
            {
                Camera sceneCamera = new Camera();
                // The only step that differs from the overload above.
                sceneCamera.Altitude = cameraAltitude;
                sceneCamera.Latitude = _geometry.InnerPoint.Y;
                sceneCamera.Longitude = _geometry.InnerPoint.X;
                if (_geometry is GeoModel)
                {
                    sceneCamera.Tilt = 45;
                }
                else
                    sceneCamera.Tilt = 0;
                sceneCamera.AltitudeMode = AltitudeMode.ClampToGround;
                RemoveEvent(EFFACT_POINT);
                _trackingLayer3DController.Show(_geometry, EFFACT_POINT);
                _scene.Fly(sceneCamera, 1000, false);
            }
        }
        #endregion

        #region Timer事件响应

        /// <summary>
        /// 定时器事件响应
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mvarTimer_Tick(object sender, EventArgs e)
        {
            //闪烁的总共次数
            _currentNumber++;

            // The counter has already advanced, so the first tick sees 1. The switch picks the
            // animation by geometry type; other types fall through with no drawing.
            switch (_geometry.Type)
            {
                #region 点状图元
                case GeometryType.GeoPoint:
                    {
                        // Points use a fixed width of 1 map unit, so circle radii run from 3 to 12
                        // and the cross arms reach 1 unit from the point.
                        _width = 1;
                        // Points blink only at tick 13: times1 and times2 are both 13, so the
                        // blink phase draws one frame and stops the timer; ticks 1 to 12 go on to
                        // the shapes below.
                        if (CommonShow(_currentNumber, 13, 13, Color.FromArgb(125, Color.Red), Color.FromArgb(125, Color.Yellow), SmTextShowMode.ssmPoint))
                        {
                            break;
                        }

                        // One-time setup on the first tick: a nonzero symbol id sets the marker
                        // with a 12x12 size, while a zero id keeps the current marker settings.
                        if (_currentNumber == 1)
                        {
                            if (_symbolStyle != 0)
                            {
                                _style.MarkerSymbolID = _symbolStyle;
                                _style.MarkerSize = new Size2D(12, 12);
                            }
                            _style.LineWidth = 2;
                            _style.LineColor = Color.Red;
                            _style.FillSymbolID = 1;
                            _style.FillBackOpaque = true;
                            // Circle frames then come every 70 ms and cross frames every 200 ms.
                            if (_pointShowMode == SFmPointShowMode.psmCircle)
                                _timer.Interval = 70;
                            else
                                _timer.Interval = 200;
                        }

                        if (_pointShowMode == SFmPointShowMode.psmCircle)
                        {
                            GeoCircle geoCircle = new GeoCircle();
                            geoCircle.Center = _geometry.InnerPoint;

                            // Three shrinking cycles: ticks 1-4 give radius (5-n)*3 = 12, 9, 6, 3,
                            // ticks 5-8 repeat this with (9-n), and ticks 9-12 with (13-n).
                            // CommonShow handles tick 13, so it never gets here.
                            if (_currentNumber < 5)
                            {
                                geoCircle.Radius = _width * (5 - _currentNumber) * 3;
                            }
                            else if (_currentNumber < 9)
                            {
                                geoCircle.Radius = _width * (9 - _currentNumber) * 3;
                            }
                            else if (_currentNumber < 13)
                            {
                                geoCircle.Radius = _width * (13 - _currentNumber) * 3;
                            }
                            // Each frame replaces the previous circle under EFFACT_POINT.
                            RemoveEvent(EFFACT_POINT);
                            _trackingLayerController.Show(EFFACT_POINT, geoCircle, _style, EFFACT_POINT);
                            // The circle is a per-tick temporary, disposed once shown.
                            geoCircle.Dispose();
                        }
                        else if (_pointShowMode == SFmPointShowMode.psmCross)
                        {
                            // Cross mode turns the timer off at tick 8, before tick 13, so in this
                            // mode the blink phase and the label are not reached.
                            if (_currentNumber == 8)
                            {
                                _timer.Enabled = false;
                                break;
                            }
                            // Even ticks 2, 4 and 6 draw the cross and odd ticks remove it, which
                            // makes it blink.
                            if (_currentNumber % 2 == 0)
                            {
                                // This cast assumes _geometry is a GeoPoint. The type check in the
                                // switch guarantees that. The copy is this tick's own.
                                GeoPoint geoPoint = _geometry.Clone() as GeoPoint;
                                Point2Ds mvarPoint2Ds = new Point2Ds();
                                GeoLine geoLine = new GeoLine();
                                GeoCompound geoCompound = new GeoCompound();
                                double dX = geoPoint.X;
                                double dY = geoPoint.Y;
                                // Horizontal arm from X-_width to X+_width; the vertical arm below
                                // uses the same reach in Y.
                                mvarPoint2Ds.Add(new Point2D(dX + _width, dY));
                                mvarPoint2Ds.Add(new Point2D(dX - _width, dY));
                                geoLine.AddPart(mvarPoint2Ds);
                                geoCompound.AddPart(geoLine);

                                mvarPoint2Ds.Clear();

                                mvarPoint2Ds.Add(new Point2D(dX, dY + _width));
                                mvarPoint2Ds.Add(new Point2D(dX, dY - _width));
                                // The same GeoLine is emptied and refilled for the vertical arm
                                // after the horizontal arm has been added to the compound.
                                geoLine.SetEmpty();
                                geoLine.AddPart(mvarPoint2Ds);
                                geoCompound.AddPart(geoLine);
                                RemoveEvent(EFFACT_POINT);
                                _trackingLayerController.Show(EFFACT_POINT, geoCompound, _style, EFFACT_POINT);
                                // The per-tick objects are disposed after the compound is handed
                                // to the controller.
                                geoCompound.Dispose();
                                geoLine.Dispose();
                                geoPoint.Dispose();
                            }
                            else
                            {
                                RemoveEvent(EFFACT_POINT);
                            }
                        }
                       
                        break;
                    }
                #endregion
                #region 线状图元
                case GeometryType.GeoLine:
                    {
                        GeoLine geoLine = null;
                        // Setup on the first line tick: InitWidth sizes _width from the view, and
                        // the style becomes a thin yellow line.
                        if (_currentNumber == 1)
                        {
                            InitWidth();
                            _style.LineWidth = 1.1;
                            _style.LineColor = Color.Yellow;
                        }

                        //缓冲区方式
                        if (_showMode == SFmLineShowMode.lsmBuffer)//缓冲区
                        {
                            // Buffer mode: ticks 1-5 draw buffers, then ticks 6-11 blink, and tick
                            // 11 stops the timer and draws the label.
                            if (CommonShow(_currentNumber, 6, 11, Color.FromArgb(125, Color.Red), Color.FromArgb(125, Color.Yellow), SmTextShowMode.ssmLine))
                            {
                                break;
                            }

                            GeoRegion geoRegion = null;
                            geoLine = (GeoLine)_geometry.Clone();
                            BufferAnalystParameter mvarBufferParam = new BufferAnalystParameter();

                            // Flat ends keep the buffer from reaching past the line's end points.
                            mvarBufferParam.EndType = BufferEndType.Flat;
                            // The distance grows by 1000 m per tick on each side: 1000 m at tick
                            // 1, 5000 m at tick 5.
                            mvarBufferParam.LeftDistance = 5 * _currentNumber * 200d;
                            mvarBufferParam.RightDistance = 5 * _currentNumber * 200d;
                            // Number of segments used to approximate a semicircle in the buffer
                            // outline.
                            mvarBufferParam.SemicircleLineSegment = 20;
                            mvarBufferParam.RadiusUnit = BufferRadiusUnit.Meter;

                            geoRegion = BufferAnalystGeometry.CreateBuffer(geoLine, mvarBufferParam);
                            // If no buffer is produced, the previous frame stays on screen for
                            // this tick.
                            if (geoRegion != null)
                            {
                                _style.FillBackOpaque = true;
                                _style.FillSymbolID = 5;
                                _style.LineColor = Color.Yellow;
                                // At tick 1 there is no frame of this run to remove;
                                // ShowGeometryEffect has already cleared the controller when
                                // _clearLastTimeDraw is set.
                                if (_currentNumber > 1)
                                    RemoveEvent(EFFACT_LINE);
                                _trackingLayerController.Show(EFFACT_LINE, geoRegion, _style, EFFACT_LINE);
                                geoRegion.Dispose();
                            }
                        }
                        else
                        {
                            // Split mode for lines: times1 is 1, so CommonShow handles every tick
                            // from the first; ticks 1-5 alternate colour and tick 5 stops the
                            // timer.
                            if (CommonShow(_currentNumber, 1, 5, Color.FromArgb(125, Color.Red), Color.FromArgb(125, Color.Yellow), SmTextShowMode.ssmLine))
                            {
                                break;
                            }
                            else
                            {
                                geoLine = (GeoLine)_geometry.Clone();
                                double dGeometryLen = geoLine.Length;


                                Point2D mvarPoint2D = geoLine.FindPointOnLineByDistance(dGeometryLen * _currentNumber / 30);

                                GeoLine[] geoLines = Geometrist.SplitLine(geoLine, new GeoPoint(mvarPoint2D), 0.1);
                                if (geoLines.Length > 0)
                                {
                                    if (_currentNumber > 1)
                                        RemoveEvent(EFFACT_LINE);
                                    _trackingLayerController.Show(EFFACT_LINE, geoLines[0], _style, EFFACT_LINE);
                                }
                            }
                        }
                        // geoLine is this tick's copy of _geometry.
                        geoLine.Dispose();
                        break;
                    }
                #endregion

                #region 面状图元
                case GeometryType.GeoRegion:
                    {
                        GeoRegion geoRegion = null;

                        // Regions reset the outline to a thin yellow line on every tick and do not
                        // call InitWidth.
                        _style.LineWidth = 1.1;
                        _style.LineColor = Color.Yellow;
                        //缓冲区方式

                        if (_showMode == SFmLineShowMode.lsmBuffer)//缓冲区
                        {
                            // Buffer mode: ticks 1-5 draw buffers, ticks 6-11 blink, and tick 11
                            // stops the timer and draws the label.
                            if (CommonShow(_currentNumber, 6, 11, Color.FromArgb(125, Color.Red), Color.FromArgb(125, Color.Yellow), SmTextShowMode.ssmRegion))
                            {
                                break;
                            }
                            else
                            {
                                GeoRegion geoTempRegion = null;

                                // Unlike the line branch, the stored geometry is used here without
                                // a clone.
                                geoRegion = (GeoRegion)_geometry;
                                BufferAnalystParameter mvarBufferParam = new BufferAnalystParameter();

                                mvarBufferParam.EndType = BufferEndType.Flat;
                                // The distance shrinks by 200 m per tick: 800 m at tick 1, 200 m
                                // at tick 4 and 0 at tick 5, so the drawn shape contracts toward
                                // the region's own outline.
                                mvarBufferParam.LeftDistance = (5 - _currentNumber )* 200d;
                                mvarBufferParam.RightDistance = (5 - _currentNumber )* 200d;
                                mvarBufferParam.SemicircleLineSegment = 20;
                                mvarBufferParam.RadiusUnit = BufferRadiusUnit.Meter;
                                geoTempRegion = BufferAnalystGeometry.CreateBuffer(geoRegion, mvarBufferParam);

                                if (geoTempRegion != null)
                                {
                                    _style.FillBackOpaque = true;
                                    _style.FillSymbolID = 1;
                                    // Drawn with a half-transparent red outline of width 1,
                                    // overriding the yellow set at the top of this case.
                                    _style.LineColor = Color.FromArgb(125, Color.Red);
                                    _style.LineWidth = 1;
                                    if (_currentNumber > 1)
                                        RemoveEvent(EFFACT_REGION);
                                    _trackingLayerController.Show(EFFACT_REGION, geoTempRegion, _style, EFFACT_REGION);
                                    geoTempRegion.Dispose();
                                }
                            }
                        }
                        else
                        {
                            // Split mode for regions: times1 is 1, so CommonShow handles every
                            // tick; ticks 1-6 alternate colour and tick 6 stops the timer.
                            if (CommonShow(_currentNumber, 1, 6, Color.FromArgb(125, Color.Red), Color.FromArgb(125, Color.Yellow), SmTextShowMode.ssmRegion))
                            {
                                break;
                            }
                            else
                            {
                                GeoLine geoTempLine = null;
                                double dGeometryLen = 0;

                                geoRegion = (GeoRegion)_geometry;
                                geoTempLine = geoRegion.ConvertToLine();
                                dGeometryLen = geoTempLine.Length;

                                Point2D mvarPoint2D = geoTempLine.FindPointOnLineByDistance(dGeometryLen * _currentNumber / 30);

                                GeoLine[] geoLines = Geometrist.SplitLine(geoTempLine, new GeoPoint(mvarPoint2D), 0.1);

                                if (geoLines.Length > 0)
                                {
                                    if (_currentNumber > 1)
                                        RemoveEvent(EFFACT_REGION);
                                    _trackingLayerController.Show(EFFACT_REGION, geoLines[0], _style, EFFACT_REGION);
                                }
                            }
                        }
                        break;
                    }
                #endregion
                #region 复合图元
                case GeometryType.GeoCompound:
                    {
                        _style.LineWidth = 1.1;
                        _style.LineColor = Color.Yellow;

                        // Compounds, including those built by ShowHighLight, only blink: ticks 1-6
                        // alternate colour and tick 6 stops the timer; the return value is not
                        // needed because no other frame is drawn.
                        CommonShow(_currentNumber, 1, 6, Color.FromArgb(125, Color.Red), Color.FromArgb(125, Color.Yellow), SmTextShowMode.ssmCompound);
                        break;
                    }
                #endregion
            }
        }

        /// <summary>
        /// 初始化Width长度
        /// </summary>
        private void InitWidth()
        {
            // Sets _width to one hundredth of the shorter side of the visible extent: a 2000 x
            // 1000 view gives 10.
            Rectangle2D mViewBounds = _map.ViewBounds;
            _width = mViewBounds.Width;
            if (_width > mViewBounds.Height)
            {
                _width = mViewBounds.Height;
            }
            _width /= 100;
        }

        /// <summary>
        /// 显示文本
        /// </summary>
        /// <param name="ssm"></param>
        private void ShowText(SmTextShowMode ssm)
        {
            // Builds a fixed-size blue label placed by geometry kind and adds it under
            // EFFACT_TEXT.
            if (_textShow.Length == 0)
            {
                return;
            }
            GeoText geoText = new GeoText();

            TextPart part = new TextPart();
            TextStyle textStyle = new TextStyle();
            textStyle.ForeColor = Color.Blue;
            textStyle.BackOpaque = true;
            // A fixed size keeps the 40-unit font the same on screen when the map scale changes.
            textStyle.IsSizeFixed = true;
            textStyle.FontWidth = 40;
            textStyle.FontHeight = 40;
            textStyle.Alignment = TextAlignment.TopCenter;
            switch (ssm)
            {
                #region 点图元
                // Point labels sit at the point, with the text's top centre anchored there.
                case SmTextShowMode.ssmPoint:
                    GeoPoint mvarGeoPoint = _geometry.Clone() as GeoPoint;

                    part.X = mvarGeoPoint.X;
                    part.Y = mvarGeoPoint.Y;
                    part.Text = _textShow;
                    geoText.AddPart(part);
                    geoText.TextStyle = textStyle;
                    // Only the copy is disposed; _geometry stays for Dispose to release.
                    mvarGeoPoint.Dispose();
                    break;
                #endregion
                #region 线图元
                case SmTextShowMode.ssmLine:
                    GeoLine mvarGeoLine = null;
                    part.Text = _textShow;
                    part.X = 0;
                    part.Y = 0;
                    geoText.AddPart(part);
                    // MakeAlongLineText returns a new GeoText whose parts follow the line.
                    mvarGeoLine = (GeoLine)_geometry.Clone();
                    // The part added above is discarded once geoText is replaced by the
                    // along-line text.
                    geoText = GeoText.MakeAlongLineText(_textShow, mvarGeoLine);

                    // Rotation is reset so that every character stays upright.
                    for (int i = 0; i < geoText.PartCount; i++)
                    {
                        part = geoText[i];
                        if (part != null)
                        {
                            part.Rotation = 0;
                            geoText[i] = part;
                        }
                    }

                    geoText.TextStyle = textStyle;
                    mvarGeoLine.Dispose();
                    break;
                #endregion
                #region 面图元
                // Region labels go to the region's inner point.
                case SmTextShowMode.ssmRegion:
                    GeoRegion geoRegion = (GeoRegion)_geometry.Clone();
                    Point2D mvarPoint2D = geoRegion.InnerPoint;
                    part.X = mvarPoint2D.X;
                    part.Y = mvarPoint2D.Y;
                    part.Text = _textShow;
                    geoText.AddPart(part);
                    geoText.TextStyle = textStyle;
                    geoRegion.Dispose();
                    break;
                #endregion
                #region 其他
                // Compounds and any other type place the label at the centre of the bounding box.
                default:
                    Rectangle2D mvarRectangle2D = _geometry.Bounds;
                    Point2D mvarPoint2D1 = mvarRectangle2D.Center;
                    part.X = mvarPoint2D1.X;
                    part.Y = mvarPoint2D1.Y;
                    part.Text = _textShow;
                    geoText.AddPart(part);
                    geoText.TextStyle = textStyle;
                    break;
                #endregion
            }
            // RemoveEvent follows its usual rule here: with _clearLastTimeDraw set and a 2D
            // controller present, it calls the controller's Clear rather than removing only
            // EFFACT_TEXT.
            if (_clearLastTimeDraw)
                RemoveEvent(EFFACT_TEXT);
            // Uses the 2D controller only; ShowText is reached through CommonShow, which runs only
            // in the timer-driven 2D path.
            _trackingLayerController.Show(EFFACT_TEXT, geoText, "");
            geoText.Dispose();
        }

        /// <summary>
        /// 共用闪烁函数
        /// </summary>
        /// <param name="nNum"></param>
        private bool CommonShow(int nNum, int times1, int times2, Color color1, Color color2, SmTextShowMode ssm)
        {
            // Returns false before times1, so the caller draws its own frame. From times1 on it
            // takes over: at times1 it removes the type's effect item and switches to 300 ms and a
            // 5x5 marker. Each call then redraws _geometry itself under EFFACT_TWINKLE, red on
            // even counts and yellow on odd ones, both at alpha 125.
            if (nNum >= times1)
            {
                if (nNum == times1)
                {
                    // Compounds have no case here, so nothing is removed for them at times1.
                    switch (_geometry.Type)
                    {
                        case GeometryType.GeoPoint:
                            RemoveEvent(EFFACT_POINT);
                            break;
                        case GeometryType.GeoLine:
                            RemoveEvent(EFFACT_LINE);
                            break;
                        case GeometryType.GeoRegion:
                            RemoveEvent(EFFACT_REGION);
                            break;
                    }
                    _timer.Interval = 300;
                    _timer.Enabled = true;
                    _style.LineWidth = 1.1;
                    _style.MarkerSize = new Size2D(5, 5);
                }
                //颜色样式
                if (nNum % 2 == 0)
                {
                    _style.LineColor = color1;
                }
                else
                {
                    _style.LineColor = color2;
                }
                //create TrackingLayer
                if (nNum > times1)
                {
                    // From the second blink frame on, the previous one is removed first; at times1
                    // the type-specific removal above has already run.
                    RemoveEvent(EFFACT_TWINKLE);
                }
                _trackingLayerController.Show(EFFACT_TWINKLE, _geometry, _style, EFFACT_TWINKLE);
                // Uses _map, which is always bound here because the timer only starts on the 2D
                // path.
                _map.RefreshTrackingLayer();

                // The run ends at times2: the timer stops and the label, if any, is drawn last so
                // that it sits above the final blink frame. _currentNumber is reset in
                // ShowGeometryEffect.
                if (nNum >= times2)
                {
                    _timer.Enabled = false;
                    if (_textShow.Length > 0)
                    {
                        ShowText(ssm);
                    }
                }
                // True tells the caller this tick is fully handled.
                return true;
                
            }
            return false;
        }

        #endregion
        /// <summary>
        /// 清除上一次显示
        /// </summary>
        /// <param name="identifier"> </param>
        public void RemoveEvent(string identifier)
        {
            // With _clearLastTimeDraw true, a bound 2D controller is cleared entirely and
            // identifier is ignored; otherwise only the item under identifier is removed. The 3D
            // controller is used only when there is no 2D one, and always by identifier.
            if (_clearLastTimeDraw)
            {
                if (_trackingLayerController != null)
                    _trackingLayerController.Clear();
                else if (_trackingLayer3DController != null)
                    _trackingLayer3DController.Remove(identifier);
            }
            else
            {
                if (_trackingLayerController != null)
                    _trackingLayerController.Remove(identifier);
                else if (_trackingLayer3DController != null)
                    _trackingLayer3DController.Remove(identifier);
            }
        }

        /// <summary>
        /// 检查SmID是否全部为整数
        /// </summary>
        private static bool AreNumericIds(string[] smID)
        {
            // True when every id parses as a 64-bit integer; an empty array also gives true, and
            // callers rule that case out first.
            long value;
            foreach (string id in smID)
            {
                // One failing id rejects the whole array, so ShowHighLight draws nothing for it.
                if (!long.TryParse(id, out value))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 静态显示高亮要素结果
        /// </summary>
        /// <param name="smID"></param>
        /// <param name="strLayerName"></param>
        /// <param name="map"></param>
        public static void ShowHighLight(string[] smID, string strLayerName, Map map)
        {
            //检查参数的合法性
            if ((smID == null) || (smID.Length == 0) || (strLayerName == null)
                || (strLayerName.Trim() == "") || (map == null) || !AreNumericIds(smID))
            {
                // A null or empty id array, a blank layer name, a null map or any non-integer id
                // returns without changing anything.
                return;
            }
            else
            {
                // Existing selections are cleared before the highlight is drawn.
                Selection[] sels = map.FindSelection(true);
                for (int i = 0; i < sels.Length; i++)
                {
                    sels[i].Clear();
                }
                string strSmID = "";
                // Builds the attribute filter: one id gives "SmID = 5", while ids 3, 7 and 9 give
                // "SmID in( 3,7,9)", with the closing bracket added alongside the last id.
                if (smID.Length == 1)
                {
                    strSmID = "SmID = " + smID[0];
                }
                else
                {
                    for (int i = 0; i < smID.Length; i++)
                    {
                        if (i == 0)
                        {
                            strSmID = "SmID in( " + smID[i];
                        }
                        else if (i == smID.Length - 1)
                        {
                            strSmID = strSmID + "," + smID[i] + ")";
                        }
                        else
                        {
                            strSmID = strSmID + "," + smID[i];
                        }
                    }
                }

                Layers mvarLayers = map.Layers;
                Layer mvarLayer = mvarLayers[strLayerName];
                // If the layer lookup yields null, the method ends without drawing.
                if (mvarLayer != null)
                {
                    Dataset mvarDataset = mvarLayer.Dataset;
                    if (mvarDataset != null)
                    {
                        // Only vector datasets are queried by SmID; other dataset types are
                        // skipped.
                        if (mvarDataset is DatasetVector)
                        {
                            DatasetVector mvarDatasetVector = mvarDataset as DatasetVector;
                            Recordset mvarRecordset = mvarDatasetVector.Query(strSmID, CursorType.Static);
                            GeoCompound mvarGeometry = new GeoCompound();
                            Geometry mvarGE;
                            Geometry mvarGE2D;
                            if (mvarRecordset != null)
                            {
                                if (mvarRecordset.MoveFirst())
                                {
                                    // Each feature is added in the form Get2DMetry returns when it
                                    // returns one, otherwise as read; the local geometries are
                                    // disposed once added.
                                    do
                                    {
                                        mvarGE = mvarRecordset.GetGeometry();
                                        mvarGE2D = suSuperMap.Get2DMetry(mvarGE);
                                        if (mvarGE2D != null)
                                        {
                                            mvarGeometry.AddPart(mvarGE2D);
                                            mvarGE2D.Dispose();
                                        }
                                        else if (mvarGE != null)
                                            mvarGeometry.AddPart(mvarGE);
                                        if (mvarGE != null)
                                            mvarGE.Dispose();
                                    } while (mvarRecordset.MoveNext());

                                    // A new instance places the compound on the tracking layer,
                                    // clearing that layer first, then starts the blink with no
                                    // label and symbol 0.
                                    suShowEffact mvarEffact = new suShowEffact(map);
                                    mvarEffact.ShowGeometryInTrackingLayer(mvarGeometry, map, true, null);
                                    mvarEffact.ClearLastTimeDraw = true;
                                    mvarEffact.ShowGeometryEffect(mvarGeometry, "", 0);
                                }
                                mvarRecordset.Dispose();
                            }
                            // Disposed after ShowGeometryEffect, which has stored its own copy.
                            mvarGeometry.Dispose();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 依据记录集显示高亮效果
        /// </summary>
        /// <param name="Supermap"></param>
        /// <param name="osmRecordset"></param>
        public static void ShowHighLight(Map Supermap, Recordset osmRecordset)
        {
            // Same flow as the query overload, but reads the given recordset from its first
            // record; the recordset is not disposed here.
            GeoCompound mvarGeoCompound = new GeoCompound();

            Geometry mvarGE;
            Geometry mvarGE2D;

            if (osmRecordset != null)
            {
                if (osmRecordset.MoveFirst())
                {
                    do
                    {
                        mvarGE = osmRecordset.GetGeometry();
                        mvarGE2D = suSuperMap.Get2DMetry(mvarGE);
                        if (mvarGE2D != null)
                        {

                            mvarGeoCompound.AddPart(mvarGE2D);
                            mvarGE2D.Dispose();

                        }
                        else if (mvarGE != null)
                            mvarGeoCompound.AddPart(mvarGE);
                        if (mvarGE != null)
                            mvarGE.Dispose();
                        // MoveNext is followed by the IsEOF check, so the loop ends after the last
                        // record.
                        osmRecordset.MoveNext();
                    } while (!osmRecordset.IsEOF);

                    suShowEffact mvarEffect = new suShowEffact(Supermap);
                    mvarEffect.ShowGeometryInTrackingLayer(mvarGeoCompound, Supermap, true, null);
                    mvarEffect.ClearLastTimeDraw = true;
                    mvarEffect.ShowGeometryEffect(mvarGeoCompound, "", 0);
                }
            }
            mvarGeoCompound.Dispose();
        }

        /// <summary>
        /// 依据图素显示高亮效果
        /// </summary>
        /// <param name="Supermap"></param>
        /// <param name="oGeometry"></param>
        public static void ShowHighLight(Map Supermap, Geometry oGeometry)
        {
            // Puts the caller's geometry on the tracking layer with the default style, which also
            // sets that style on the geometry, then animates it.
            suShowEffact mvarEffect = new suShowEffact(Supermap);
            mvarEffect.ShowGeometryInTrackingLayer(oGeometry, Supermap, true, null);

            mvarEffect.ClearLastTimeDraw = true;
            mvarEffect.ShowGeometryEffect(oGeometry, "", 0);
        }

        /// <summary>
        /// 依据图素ID显示高亮效果
        /// </summary>
        /// <param name="smID"></param>
        /// <param name="datasetVector"></param>
        /// <param name="supermap"></param>
        public static void ShowHighLight(string[] smID, DatasetVector datasetVector, Map supermap)
        {
            // Same as the layer-name overload, with the dataset passed in directly instead of
            // found through a layer.
            if (smID == null || smID.Length == 0 || datasetVector == null || supermap == null || !AreNumericIds(smID))
                return;
            Selection[] sels = supermap.FindSelection(true);
            for (int i = 0; i < sels.Length; i++)
            {
                sels[i].Clear();
            }
            string strSmID = "";
            // Builds the same SmID filter as the layer-name overload.
            if (smID.Length == 1)
                strSmID = "SmID = " + smID[0];
            else
            {
                for (int i = 0; i < smID.Length; i++)
                {
                    if (i == 0)
                        strSmID = "SmID in( " + smID[i];
                    else if (i == smID.Length - 1)
                        strSmID = strSmID + "," + smID[i] + ")";
                    else
                        strSmID = strSmID + "," + smID[i];
                }
            }
            Recordset recordset = datasetVector.Query(strSmID, CursorType.Static);
            GeoCompound geometry = new GeoCompound();
            Geometry mvarGE;
            Geometry mvarGE2D;
            if (recordset != null)
            {
                if (recordset.MoveFirst())
                {
                    do
                    {
                        mvarGE = recordset.GetGeometry();
                        mvarGE2D = suSuperMap.Get2DMetry(mvarGE);
                        if (mvarGE2D != null)
                        {
                            geometry.AddPart(mvarGE2D);
                            mvarGE2D.Dispose();
                        }
                        else if (mvarGE != null)
                            geometry.AddPart(mvarGE);
                        if (mvarGE != null)
                            mvarGE.Dispose();
                    } while (recordset.MoveNext());

                    suShowEffact effect = new suShowEffact(supermap);
                    effect.ShowGeometryInTrackingLayer(geometry, supermap, true, null);
                    effect.ClearLastTimeDraw = true;
                    effect.ShowGeometryEffect(geometry, "", 0);
                }
                recordset.Dispose();
            }
            geometry.Dispose();
        }

        /// <summary>
        /// Adds the dataset as a layer to each bound view, to both when map and scene are set; the
        /// scene layer gets a hot-pink fill.
        /// </summary>
        public void Show(DatasetVector datasetVector)
        {
            if (_map != null)
            {
                _map.Layers.Add(datasetVector, true);
            }
            if (_scene != null)
            {
                Layer3DSettingVector setting = new Layer3DSettingVector();
                GeoStyle3D style = new GeoStyle3D();
                style.FillForeColor = Color.HotPink;
                setting.Style = style;
                _scene.Layers.Add(datasetVector, setting, true);
            }
        }

        /// <summary>
        /// Like Show(DatasetVector), but the scene gets two named layers: a label theme with
        /// labelFieldName as its expression, and a styled vector layer.
        /// </summary>
        public void Show(DatasetVector datasetVector,string labelFieldName)
        {
            if (_map != null)
            {
                _map.Layers.Add(datasetVector, true);
            }
            if (_scene != null)
            {
                Layer3DSettingVector setting = new Layer3DSettingVector();
                GeoStyle3D style = new GeoStyle3D();
                style.FillForeColor = Color.HotPink;
                style.MarkerSize = 10;
                setting.Style = style;

                Theme3DLabel myLabel3D = new Theme3DLabel();
                myLabel3D.LabelExpression = labelFieldName;
                TextStyle textstyle = new TextStyle();
                textstyle.ForeColor = Color.Yellow;
                textstyle.Outline = true;
                myLabel3D.UniformStyle = textstyle;
                // The names come from the dataset name and datasource alias, so a repeated call
                // for the same dataset finds and removes the layers it added before.
                string label3dname = datasetVector.Name + "@" + datasetVector.Datasource.Alias + "_theme3DLabel";
                string point3dname = datasetVector.Name + "@" + datasetVector.Datasource.Alias + "——Layer3DSettingVector";
                if (_scene.Layers.Contains(point3dname))
                {
                    _scene.Layers.Remove(point3dname);
                }
                if (_scene.Layers.Contains(label3dname))
                {
                    _scene.Layers.Remove(label3dname);
                }
                // The label layer is added first, then the vector layer; UpdateData then refreshes
                // the label layer's data before the scene is redrawn.
                Layer3DDataset label3dDataset = _scene.Layers.Add(datasetVector, myLabel3D, true, label3dname);
                _scene.Layers.Add(datasetVector, setting, true, point3dname);
                label3dDataset.UpdateData();
                _scene.Refresh();
            }
        }

        /// <summary>
        /// Clears the 2D controller when one exists, otherwise the 3D one; the timer is not stopped
        /// here.
        /// </summary>
        public void Clear()
        {
            if (_trackingLayerController != null)
                _trackingLayerController.Clear();
            else if (_trackingLayer3DController != null)
                _trackingLayer3DController.Clear();
        }

        /// <summary>
        /// Selects label placement in ShowText: at the point, text along the line, at the region's
        /// inner point, or at the bounding-box centre for compounds.
        /// </summary>
        private enum SmTextShowMode
        {
            ssmPoint = 1,
            ssmLine = 2,
            ssmRegion = 3,
            ssmCompound = 4
        }
    }
}
