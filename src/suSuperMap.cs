/*
 * Static helpers for SuperMap maps and scenes: they show shapes on a map's tracking layer, project
 * and unproject geometries and rectangles, turn 2D geometries and point or line datasets into 3D
 * and back, estimate camera altitude and view extent for a scene, and read typed field values from
 * recordsets. The tracking-layer methods share the tags "point" and "region", so the remove
 * methods can find what DisplayPoint and DisplayRegion added. GetPrjCoordSys picks a Gauss-Kruger
 * zone from a longitude, and several methods use it to work in metres and then map back. The
 * road-angle computation runs a buffer query, keeps the nearest line and its nearest segment, and
 * measures that segment's direction against the x axis. The class keeps no state beyond its two
 * fields, and most methods dispose the temporary geometries and recordsets they create.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SuperMap.Data;
using SuperMap.Mapping;
using SuperMap.Realspace;
using System.Windows.Forms;
using SuperMap.Realspace.SpatialAnalyst;

using AlriLio.Utils.Common;
using SuperMap.Analyst.SpatialAnalyst;

namespace AlriLio.Utils.Supermap {
    ///<summary>
    /// SuperMap静态类，提供跟踪图层显示、坐标转换、二三维几何对象转换及数据集操作等辅助方法。
    ///</summary>
    public static class suSuperMap {
        #region 成员

        #region 字段

        /// <summary>
        /// 地球赤道半径
        /// </summary>
        private const double EarthRadius = 6378137.0;

        /// <summary>
        /// 缓冲区半圆弧线段数
        /// </summary>
        private static int semicircleLineSegment = 20;

        #endregion

        #region 方法

        #region 公共方法

        /// <summary>
        /// 创建数据集名称
        /// </summary>
        /// <param name="osmDesDatasource"></param>
        /// <param name="strDtName"></param>
        /// <returns></returns>
        public static string GenerateValidDatasetName(Datasource osmDesDatasource, string strDtName) {
            // Builds a name the target datasource will accept in two passes. First, unless
            // suVerifyData.IsSymbol reports true for the raw name, the full-width enumeration
            // comma, both full-width parentheses, space, dot and hyphen are each replaced by an
            // underscore. Then the datasource's Datasets collection checks whether the result is
            // free. For example "路网 v1.2" becomes "路网_v1_2". If that name is already taken,
            // GetAvailableDatasetName supplies a free variant.
            string strValidDtName = strDtName;
            if (!suVerifyData.IsSymbol(strDtName)) {
                strDtName = strDtName.Replace("、","_");
                strDtName = strDtName.Replace("（", "_");
                strDtName = strDtName.Replace("）", "_");
                strDtName = strDtName.Replace(" ", "_");
                strDtName = strDtName.Replace(".", "_");
                strDtName = strDtName.Replace("-", "_");
            }
            strValidDtName = strDtName;
            Datasets osmDatasets = osmDesDatasource.Datasets;
            // A name that IsAvailableDatasetName rejects is handed to GetAvailableDatasetName. An
            // accepted name is returned as it stands after cleaning.
            if (!osmDatasets.IsAvailableDatasetName(strDtName)) {
                strValidDtName = osmDatasets.GetAvailableDatasetName(strDtName);
            }
            return strValidDtName;
        }

        ///<summary>
        /// TrackingLayer中显示几何对象
        ///</summary>
        ///<param name="osmGeometry">几何对象</param>
        ///<param name="map">地图</param>
        ///<param name="isClear">是否清除</param>
        ///<returns>无</returns>
        public static void ShowGeometryInTrackingLayer(Geometry osmGeometry, SuperMap.Mapping.Map map, bool isClear) {
            // One style serves every geometry type: a 12 by 12 marker, a blue line, and a grey
            // fill at opaque rate 70. It is assigned to the caller's geometry object, so that
            // object keeps these settings after the call.
            GeoStyle osmGeoStyle = new GeoStyle() {
                MarkerSymbolID = 1,
                MarkerSize = new Size2D(12, 12),
                LineColor = Color.Blue,
                FillSymbolID = 0,
                FillForeColor = Color.Gray,
                FillOpaqueRate = 70
            };

            osmGeometry.Style = osmGeoStyle;
            TrackingLayer osmTrackingLayer = map.TrackingLayer;
            // With isClear false, earlier entries stay on the layer, so repeated calls stack
            // geometries that all carry the "geometry" tag.
            if (isClear) osmTrackingLayer.Clear();

            osmTrackingLayer.Add(osmGeometry, "geometry");
            // Refresh redraws the map so the new entry appears. Every tracking-layer helper here
            // ends the same way.
            map.Refresh();
        }

        ///<summary>
        /// 显示跟踪几何对象
        ///</summary>
        ///<param name="osmGeometry">几何对象</param>
        ///<param name="map">地图</param>
        ///<returns>显示的面</returns>
        ///<remarks>符号化为蓝色线，没有填充</remarks>
        public static GeoRegion DisplayTrackedGeometry(Geometry osmGeometry, SuperMap.Mapping.Map map) {
            // Circles, rectangles and regions are each turned into a new GeoRegion, so the
            // caller's object is not restyled or added to the layer. Any other type, or a null
            // argument, returns null before the tracking layer is touched.
            GeoRegion osmGeoRegion = null;
            if (osmGeometry == null || map == null)  return null;

            switch (osmGeometry.Type) {
                case GeometryType.GeoCircle:
                    GeoCircle osmCir = (GeoCircle)osmGeometry;
                    // 72 is the segment count passed to ConvertToRegion. The coordinate
                    // conversions further down use 100 for the same step.
                    osmGeoRegion = osmCir.ConvertToRegion(72);
                    break;
                case GeometryType.GeoRectangle:
                    GeoRectangle osmGeoRect = (GeoRectangle)osmGeometry;
                    osmGeoRegion = osmGeoRect.ConvertToRegion();
                    break;
                case GeometryType.GeoRegion:
                    // A region is cloned, so the style set below and the layer entry belong to the
                    // copy.
                    osmGeoRegion = (GeoRegion)osmGeometry.Clone();
                    break;
                default:
                    return null;
            }

            // A blue outline with FillOpaqueRate 0, so only the boundary of the shape shows.
            GeoStyle osmGeoStyle = new GeoStyle() {
                LineColor = Color.Blue,
                FillOpaqueRate = 0
            };
            osmGeoRegion.Style = osmGeoStyle;

            TrackingLayer osmTrackingLayer = map.TrackingLayer;
            // The whole layer is cleared. This also drops entries added by DisplayPoint,
            // DisplayRegion and ShowGeometryInTrackingLayer.
            osmTrackingLayer.Clear();
            // The entry is added with an empty tag, so the tag lookups for "point" and "region"
            // never match it. RemoveTrackEvent's Clear is what takes it away again.
            osmTrackingLayer.Add(osmGeoRegion, "");
            map.Refresh();
            return osmGeoRegion;
        }

        ///<summary>
        /// 显示点
        ///</summary>
        ///<param name="osmGeoPt">点</param>
        ///<param name="map">地图</param>
        ///<returns>无</returns>
        ///<remarks>红色</remarks>
        public static void DisplayPoint(GeoPoint osmGeoPt, SuperMap.Mapping.Map map) {
            // Replaces the previous tracking entry tagged "point" rather than adding another, so
            // repeated calls keep one point on screen. The red style is set on the caller's
            // GeoPoint object itself.
            if (osmGeoPt == null || map == null) {
                return;
            }

            GeoStyle osmGeoStyle = new GeoStyle() {
                LineColor = Color.Red,
                FillForeColor = Color.Red,
                FillBackColor = Color.Red
            };
            osmGeoPt.Style = osmGeoStyle;

            TrackingLayer osmTrackingLayer = map.TrackingLayer;
            // IndexOf gives -1 when no entry carries the tag. The check below relies on this, so
            // the first call simply adds.
            int iIndex = osmTrackingLayer.IndexOf("point");
            if (iIndex > -1) {
                osmTrackingLayer.Remove(iIndex);
            }
            osmTrackingLayer.Add(osmGeoPt, "point");
            map.Refresh();
        }

        ///<summary>
        /// 显示区面
        ///</summary>
        ///<param name="osmRegion">区面</param>
        ///<param name="map">地图</param>
        ///<returns>无</returns>
        ///<remarks>红色，透明</remarks>
        public static void DisplayRegion(GeoRegion osmRegion, SuperMap.Mapping.Map map) {
            // Same replace-by-tag pattern as DisplayPoint, with the tag "region". The style is a
            // red outline of width 0.5 and a transparent fill at opaque rate 0. The caller's
            // region object is restyled in place.
            if (osmRegion == null || map == null) {
                return;
            }

            GeoStyle osmGeoStyle = new GeoStyle() {
                LineColor = Color.Red,
                FillForeColor = Color.Transparent,
                FillBackOpaque = true,
                FillOpaqueRate = 0,
                LineWidth = 0.5
            };
            osmRegion.Style = osmGeoStyle;

            TrackingLayer osmTrackingLayer = map.TrackingLayer;
            int iIndex = osmTrackingLayer.IndexOf("region");
            if (iIndex > -1)
                osmTrackingLayer.Remove(iIndex);
            osmTrackingLayer.Add(osmRegion, "region");

            map.Refresh();
        }

        ///<summary>
        /// 移除计算完成的Point
        ///</summary>
        ///<param name="map">地图</param>
        ///<returns>无</returns>
        public static void RemoveTrackPointEvent(SuperMap.Mapping.Map map) {
            // Removes the entry DisplayPoint added, found by the shared "point" tag. If there is
            // none, the map is just refreshed.
            if (map == null) {
                return;
            }

            TrackingLayer osmTrackingLayer = map.TrackingLayer;
            int iIndex = osmTrackingLayer.IndexOf("point");
            if (iIndex > -1) {
                osmTrackingLayer.Remove(iIndex);
            }
            map.Refresh();
        }

        ///<summary>
        /// 移除计算完成的Region
        ///</summary>
        ///<param name="map">地图</param>
        ///<returns>无</returns>
        public static void RemoveTrackRegionEvent(SuperMap.Mapping.Map map) {
            // Counterpart for the "region" entry placed by DisplayRegion. Entries with other tags
            // are left on the layer.
            if (map == null) {
                return;
            }

            TrackingLayer osmTrackingLayer = map.TrackingLayer;
            int iIndex = osmTrackingLayer.IndexOf("region");
            if (iIndex > -1) {
                osmTrackingLayer.Remove(iIndex);
            }
            map.Refresh();
        }

        ///<summary>
        /// 移除跟踪图层图形事件
        ///</summary>
        ///<param name="map">地图</param>
        ///<returns>无</returns>
        public static void RemoveTrackEvent(SuperMap.Mapping.Map map) {
            // Clears every entry whatever its tag, including the untagged one from
            // DisplayTrackedGeometry.
            if (map == null) {
                return;
            }

            TrackingLayer osmTrackingLayer = map.TrackingLayer;
            osmTrackingLayer.Clear();
            map.Refresh();
        }

        /// <summary>
        /// 将三维几何对象转换为二维几何对象
        /// </summary>
        /// <param name="osm3DMetry"></param>
        /// <returns></returns>
        public static Geometry Get2DMetry(Geometry osm3DMetry) {
            // Drops Z from 3D points, lines and regions by copying X and Y of every vertex, part
            // by part. Any other geometry, including 2D ones, is returned as the same object. For
            // 3D lines and regions the input is disposed once copied, so the caller must not use
            // it after the call. A 3D point input is not disposed.
            if (osm3DMetry == null) return null;
            Geometry geometry = null;
            if (osm3DMetry is GeoPoint3D) {
                GeoPoint osmPoint = new GeoPoint() {
                    X = (osm3DMetry as GeoPoint3D).X,
                    Y = (osm3DMetry as GeoPoint3D).Y
                };
                geometry = osmPoint;
            }
            else if (osm3DMetry is GeoLine3D) {
                GeoLine3D line3D = osm3DMetry as GeoLine3D;
                GeoLine geoLine = new GeoLine();
                // Parts stay separate and in order. A two-part 3D line becomes a two-part GeoLine.
                for (int i = 0; i < line3D.PartCount; i++) {
                    Point3Ds osm3DPoints = line3D[i];
                    Point2Ds osm2DPoints = new Point2Ds();
                    for (int j = 0; j < osm3DPoints.Count; j++) {
                        Point2D osmPoint2D = new Point2D() {
                            X = osm3DPoints[j].X,
                            Y = osm3DPoints[j].Y
                        };
                        osm2DPoints.Add(osmPoint2D);
                    }
                    geoLine.AddPart(osm2DPoints);
                }
                line3D.Dispose();
                geometry = geoLine;
            }
            else if (osm3DMetry is GeoRegion3D) {
                GeoRegion3D region3D = osm3DMetry as GeoRegion3D;
                GeoRegion geoRegion = new GeoRegion();
                for (int i = 0; i < region3D.PartCount; i++) {
                    Point3Ds threeDPoints = region3D[i];
                    Point2Ds osm2DPoints = new Point2Ds();
                    for (int j = 0; j < threeDPoints.Count; j++) {
                        Point2D osmPoint2D = new Point2D() {
                            X = threeDPoints[j].X,
                            Y = threeDPoints[j].Y
                        };
                        osm2DPoints.Add(osmPoint2D);
                    }
                    geoRegion.AddPart(osm2DPoints);
                }
                region3D.Dispose();
                geometry = geoRegion;
            }
            else {
                return osm3DMetry;
            }
            return geometry;
        }

        ///<summary> 
        /// 缩放面
        ///</summary>
        ///<param name="osmSrcRegion">原始面</param>
        ///<param name="dblRatio">缩放比例，0-1</param>
        ///<returns>缩放后的面</returns>
        public static GeoRegion GenerateExpandRegion(GeoRegion osmSrcRegion, double dblRatio) {
            // A null region, or a ratio outside 0 to 1, gives null. Each vertex of a clone moves
            // away from the source's inner point by dblRatio times its offset from that point, so
            // offsets grow by the factor 1 + dblRatio. With inner point (0,0) and ratio 0.5,
            // vertex (10,4) becomes (15,6). Ratio 0 gives an unchanged copy.
            if (osmSrcRegion == null || dblRatio > 1 || dblRatio < 0) {
                return null;
            }

            GeoRegion geoRegion = osmSrcRegion.Clone() as GeoRegion;
            Point2D innerPoint = osmSrcRegion.InnerPoint;
            double dblCenterX = innerPoint.X;
            double dblCenterY = innerPoint.Y;
            for (int i = 0; i < geoRegion.PartCount; i++) {
                // The part is read from the clone, edited, and stored back with geoRegion[i] =
                // point2Ds. This is the same write-back pattern the circle conversion further down
                // uses.
                Point2Ds point2Ds = geoRegion[i];
                for (int j = 0; j < point2Ds.Count; j++) {
                    // The point is taken out, changed and put back at index j. The list entry
                    // changes only through that assignment.
                    Point2D point2D = point2Ds[j];
                    point2D.X = (point2D.X - dblCenterX) * dblRatio + point2D.X;
                    point2D.Y = (point2D.Y - dblCenterY) * dblRatio + point2D.Y;
                    point2Ds[j] = point2D;
                }
                geoRegion[i] = point2Ds;
            }
            return geoRegion;
        }

        ///<summary>
        /// 计算点的高度
        ///</summary>
        ///<param name="point3D">点坐标</param>
        ///<param name="scene">场景</param>
        ///<returns>高度</returns>
        public static double GetElevation(Point3D point3D, Scene scene) {
            // Only X and Y are used; the point's Z has no effect. The value comes from
            // Scene.GetHeight, whereas ConvertToRegion3D, ConvertToLine3D and ConvertToPoint3D use
            // GetAltitude.
            return scene.GetHeight(point3D.X, point3D.Y);
        }

        /// <summary>
        /// 获取最近的SuperMap异常
        /// </summary>
        /// <returns>最近的SuperMap异常</returns>
        public static string GetLastError() {
            // Asks the toolkit for just the latest error and returns the empty string when none is
            // recorded. This is the way to learn the cause after CreateDatasource or
            // CreateMemoryDatasource throw, because their rethrown exceptions carry only a fixed
            // message.
            string error = "";
            ErrorInfo[] errors = Toolkit.GetLastErrors(1);
            if (errors.Length > 0) error = errors[0].Message;
            return error;
        }

        ///<summary>
        /// 计算面的相对高度值(去掉大的和小的)
        ///</summary>
        ///<param name="scene">场景</param>
        ///<param name="georegion">坐标串</param>
        ///<returns>返回高度值</returns>
        public static double GetRelativeHeight(Scene scene, GeoRegion3D georegion) {
            // Works on the first part of the region only. For each vertex it takes GetHeight minus
            // GetAltitude at that X and Y. It then sorts the differences and averages all but the
            // smallest and the largest, so one extreme value at each end is dropped. For
            // differences 7, 2, 30, 5, 6 the sorted list is 2, 5, 6, 7, 30, and the mean of 5, 6
            // and 7 is 6. The region needs at least three vertices for the divisor Count − 2 to be
            // positive.
            double dResult = 0;
            List<double> listHeight = new List<double>(georegion[0].Count);
            for (int i = 0; i < georegion[0].Count; i++) {
                Point3D point3d = georegion[0][i];
                listHeight.Add(scene.GetHeight(point3d.X, point3d.Y) - scene.GetAltitude(point3d.X, point3d.Y));
            }
            // Ascending order puts the smallest value at index 0 and the largest at the last
            // index, which is why the loop runs from 1 to Count − 2.
            listHeight.Sort();

            for (int i = 1; i < listHeight.Count - 1; i++) {
                dResult += listHeight[i];
            }

            dResult /= (listHeight.Count - 2);
            return dResult;
        }

        /// <summary>
        /// 根据当前场景外接矩形计算高度
        /// </summary>
        /// <returns>高度</returns>
        public static double CalculateAltitudeFromBounds(Rectangle2D bounds, Scene scene) {
            // Returns the camera height from which the given bounds fill the view. A non-positive
            // width or height throws ArgumentException before the scene is looked at, so a
            // degenerate rectangle fails even when the scene is null.
            if (bounds.Height <= 0 || bounds.Width <= 0) throw new ArgumentException("矩形高度和宽度必须大于0。");
            double height = 0;
            if (null == scene) throw new ArgumentNullException("场景不能为空。");
            // On a globe the width is read as degrees of longitude, because it is compared with
            // 120 and converted with /180·π. The planar branch treats width and height in the
            // scene's own units.
            if (scene.Type == SceneType.Globe) {
                // From 120 degrees upward the height grows linearly with width, with R the
                // equatorial radius of 6378137 metres: 120 gives 2R − R = R, and 180 gives 3R − R
                // = 2R. CalculateBoundsFromScene maps altitude R back to 120 and 2R back to 180,
                // so the two methods invert each other on this branch.
                if (bounds.Width >= 120d) {
                    height = EarthRadius * bounds.Width / 60d - EarthRadius;
                }
                else if (bounds.Width != 0) {
                    // Below 120 degrees, the half width becomes an angle in radians and sin is the
                    // half chord. The height is the sum of sin/tan(half angle) and sin/tan(30°),
                    // less the radius. The 30-degree angle is the same one
                    // CalculateBoundsFromScene uses. For a 60-degree width both terms equal R·cos
                    // 30°, about 0.866R, so the height is about 0.732R, roughly 4,669,000 metres.
                    double halfAngle = bounds.Width / 2d / 180 * Math.PI;
                    double sin = Math.Sin(halfAngle) * EarthRadius;
                    double tan = sin / Math.Tan(halfAngle);
                    double tan2 = sin / Math.Tan(Math.PI / 6);
                    height = tan + tan2 - EarthRadius;
                }
            }
            else {
                // The view's half angle is CameraFOV/2 degrees, so the distance needed is size /
                // tan(FOV/2) / 2. The larger of the width-based and height-based distances is kept
                // so both sides fit. With FOV 60 and width 1000, tan 30° ≈ 0.577 gives about 866.
                var widthFit = bounds.Width / Math.Tan(Math.PI * scene.CameraFOV / 360.0) / 2.0;
                var heightFit = bounds.Height / Math.Tan(Math.PI * scene.CameraFOV / 360.0) / 2.0;
                height = widthFit > heightFit ? widthFit : heightFit;
            }
            return height;
        }

        /// <summary>
        /// 根据当前场景计算外接矩形
        /// </summary>
        /// <param name="scene"></param>
        /// <returns></returns>
        public static Rectangle2D CalculateBoundsFromScene(Camera camera, Scene scene) {
            // Estimates the extent seen from the camera, working in the reverse direction from
            // CalculateAltitudeFromBounds. It also splits into a globe case and a planar case, and
            // on the globe into a case above one Earth radius and one below it.
            if (null == scene) throw new ArgumentNullException("场景不能为空。");
            Size2D size2D = new Size2D();
            var altitude = camera.Altitude;
            //计算场景覆盖范围在地面上的投影（近似矩形）分为球面、平面场景
            if (scene.Type == SceneType.Globe) {
                // From an altitude of one Earth radius upward, R' is the mean of altitude and
                // radius, and 120·R'/R degrees is used for both sides. Altitude R gives 120 and
                // altitude 2R gives 180.
                if (altitude >= EarthRadius) {
                    //半径
                    double R = (altitude + EarthRadius) / 2;
                    //长度
                    double width = (120 * R) / EarthRadius;
                    double length = (120 * R) / EarthRadius;

                    size2D = new Size2D(width, length);
                }
                else {
                    // Below that, a quadratic is solved for a, the cosine of the central angle
                    // from the point under the camera to the edge of view, with a 30-degree angle,
                    // and the root with +sqrt is taken. At altitude 0 the discriminant reduces to
                    // 4R⁴ and a is 1, so delta is 0 and the span is 0.
                    double dTheta = Math.PI / 6;    //30度
                    double tan = Math.Tan(dTheta);
                    double A = (Math.Pow(tan, 2) + 1) * Math.Pow(EarthRadius, 2);
                    double B = -2 * (EarthRadius + altitude) * EarthRadius * Math.Pow(tan, 2);
                    double C = Math.Pow(tan, 2) * Math.Pow(EarthRadius + altitude, 2) - Math.Pow(EarthRadius, 2);

                    double a = (-B + Math.Sqrt((Math.Pow(B, 2)) - 4 * A * C)) / 2 / A;
                    double delta = Math.Acos(a);
                    double l = 2 * delta * EarthRadius;
                    // l is the arc across the view in metres. Dividing by πR and multiplying by
                    // 180 turns it into degrees, which equals twice delta expressed in degrees.
                    double latlon = l / Math.PI / EarthRadius * 180;

                    size2D = new Size2D(latlon, latlon);
                }
            }
            else {
                // Planar scenes use altitude · tan(FOV/2) · 2 for both sides, the inverse of the
                // planar branch in CalculateAltitudeFromBounds. Altitude 866 with FOV 60 gives
                // about 1000.
                var width = camera.Altitude * Math.Tan(Math.PI * scene.CameraFOV / 360.0) * 2.0;
                var height = camera.Altitude * Math.Tan(Math.PI * scene.CameraFOV / 360.0) * 2.0;
                size2D = new Size2D(width, height);
            }

            // Every branch gives width and height the same value, so the rectangle is square in
            // its units. It is built from the camera's longitude and latitude as a Point2D.
            return new Rectangle2D(new Point2D(camera.Longitude, camera.Latitude), size2D);
        }

        ///<summary>
        /// 获取数据集
        ///</summary>
        ///<param name="datasetName">数据集名称</param>
        ///<returns>数据集</returns>
        public static Dataset GetDataset(string datasetName) {
            // Looks up a dataset in the application workspace by a name of the form
            // "dataset@datasource". For "roads@base" the datasource alias is "base" and the
            // dataset name is "roads". A name with no '@', or with two of them, fails the two-part
            // check below. The workspace is fetched first, but a null or empty name is reported
            // before a missing workspace.
            SuperMap.Data.Workspace workspace = ApplicationHelper.GetWorkspace();

            if (string.IsNullOrEmpty(datasetName)) {
                throw new ArgumentNullException("datasetName", "数据集名称不能为空。");
            }

            if (workspace == null) {
                throw new ArgumentNullException("获取工作空间失败。");
            }

            string[] parts = datasetName.Split('@');
            if (parts == null || parts.Length != 2) {
                throw new ArgumentException("数据集名称格式不正确，正确格式为\"数据集@数据源\"。");
            }

            // The datasource is found by its alias, and a null result is reported with that alias
            // in the message.
            Datasource datasource = workspace.Datasources[parts[1]];
            if (datasource == null) {
                throw new ArgumentException(string.Format("获取数据源{0}失败。", parts[1]));
            }

            return datasource.Datasets[parts[0]];
        }

        ///<summary>
        /// 获取数据集
        ///</summary>
        ///<param name="workspace">工作空间</param>
        ///<param name="datasetName">数据集名称</param>
        ///<returns>数据集</returns>
        public static Dataset GetDataset(Workspace workspace, string datasetName) {
            // Same parsing and checks as the overload above, but against a workspace supplied by
            // the caller instead of the one from ApplicationHelper.
            if (string.IsNullOrEmpty(datasetName))
                throw new ArgumentNullException("datasetName", "数据集名称不能为空。");
            if (workspace == null)
                throw new ArgumentNullException("获取工作空间失败。");
            string[] stringDatas = datasetName.Split('@');
            if (stringDatas == null || stringDatas.Length != 2)
                throw new ArgumentException("数据集名称格式不正确，正确格式为\"数据集@数据源\"。");
            Datasource datasource = workspace.Datasources[stringDatas[1]];
            if (datasource == null)
                throw new ArgumentException(string.Format("获取数据源{0}失败。", stringDatas[1]));
            return datasource.Datasets[stringDatas[0]];
        }

        ///<summary>
        /// 获取区面坐标点
        ///</summary>
        ///<param name="georegion">基础对象</param>
        ///<returns>坐标串</returns>
        public static string GetRegionCoords(GeoRegion georegion) {
            // Writes the first part's vertices as "x,y" pairs separated by semicolons, then
            // removes the trailing semicolon. Vertices (1,2) and (3,4) give "1,2;3,4". Other parts
            // are not written. AppendFormat gets no format provider, so numbers follow the current
            // culture.
            System.Text.StringBuilder stringRe = new System.Text.StringBuilder();
            foreach (Point2D point in georegion[0]) {
                stringRe.AppendFormat("{0},{1}", point.X, point.Y);
                stringRe.Append(";");
            }

            stringRe.Remove(stringRe.Length - 1, 1);
            return stringRe.ToString();
        }

        ///<summary>
        /// 获取线坐标点
        ///</summary>
        ///<param name="geoLine">基础对象</param>
        ///<returns>坐标串</returns>
        public static string GetCoords(GeoLine geoLine) {
            // Same format as GetRegionCoords, applied to the first part of the line.
            System.Text.StringBuilder stringRe = new System.Text.StringBuilder();
            foreach (Point2D point in geoLine[0]) {
                stringRe.AppendFormat("{0},{1}", point.X, point.Y);
                stringRe.Append(";");
            }

            stringRe.Remove(stringRe.Length - 1, 1);
            return stringRe.ToString();
        }

        ///<summary>
        /// 创建数据源
        ///</summary>
        ///<param name="workspace">工作空间</param>
        ///<param name="datasourceAlias">数据源别名</param>
        ///<param name="engineType">数据源类型</param>
        ///<param name="path">数据源路径</param>
        ///<returns></returns>
        ///<remarks>数据源</remarks>
        public static Datasource CreateDatasource(Workspace workspace, string datasourceAlias, EngineType engineType, string path) {
            // The three arguments are checked first. The alias is then made unique with
            // GetAvailableDatasourceName, so the new datasource may carry an alias such as
            // "name_1" rather than the one passed. Callers that need the alias should read it from
            // the returned datasource.
            if (workspace == null)
                throw new ArgumentNullException("workspace", "工作空间为空。");
            if (string.IsNullOrEmpty(datasourceAlias))
                throw new ArgumentNullException("datasourceAlias", "数据源别名为空。");
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path", "数据源路径为空。");

            DatasourceConnectionInfo datasourceConnectionInfo = new DatasourceConnectionInfo() {
                Alias = GetAvailableDatasourceName(workspace, datasourceAlias),
                Server = path,
                EngineType = engineType
            };
            // Any exception from Create is replaced by a plain Exception with a fixed message, so
            // the original exception is not attached. GetLastError can still report the toolkit's
            // latest message.
            try {
                return workspace.Datasources.Create(datasourceConnectionInfo);
            }
            catch {
                throw new Exception("创建数据源失败。");
            }
        }

        ///<summary>
        /// 创建内存数据源
        ///</summary>
        ///<param name="workspace">工作空间</param>
        ///<param name="datasourceName">数据源别名</param>
        ///<returns>数据源</returns>
        public static Datasource CreateMemoryDatasource(Workspace workspace, string datasourceName) {
            // Shortcut that fixes the engine type to UDB.
            return CreateMemoryDatasource(workspace, datasourceName, EngineType.UDB);
        }

        ///<summary>
        /// 创建内存数据源
        ///</summary>
        ///<param name="workspace">工作空间</param>
        ///<param name="datasourceAlias">数据源别名</param>
        ///<param name="engineType">数据源类型</param>
        ///<returns>数据源</returns>
        public static Datasource CreateMemoryDatasource(Workspace workspace, string datasourceAlias, EngineType engineType) {
            // Works like CreateDatasource, but the server is the string ":memory:" instead of a
            // file path, and no path argument is needed. The alias is made unique in the same way,
            // and failures are rethrown in the same way.
            if (workspace == null)
                throw new ArgumentNullException("workspace", "工作空间为空。");
            if (string.IsNullOrEmpty(datasourceAlias))
                throw new ArgumentNullException("datasourceAlias", "数据源别名为空。");
            DatasourceConnectionInfo datasourceConnectionInfo = new DatasourceConnectionInfo() {
                EngineType = engineType,
                Server = ":memory:",
                Alias = GetAvailableDatasourceName(workspace, datasourceAlias)
            };
            try {
                return workspace.Datasources.Create(datasourceConnectionInfo);
            }
            catch {
                throw new Exception("创建数据源失败。");
            }
        }

        /// <summary>
        /// 获取可用的数据源名称
        /// </summary>
        /// <param name="workspace"></param>
        /// <param name="datasourceAlias"></param>
        /// <returns></returns>
        public static string GetAvailableDatasourceName(Workspace workspace, string datasourceAlias) {
            // Appends _1, _2 and so on to the original alias until the workspace has no datasource
            // by that name. With "base" and "base_1" taken, the result is "base_2". Each try
            // replaces the previous suffix rather than stacking it, so "base_1_1" is never
            // produced. A free alias comes back unchanged.
            if (workspace == null)
                throw new ArgumentNullException("workspace", "工作空间为空。");
            if (string.IsNullOrEmpty(datasourceAlias))
                throw new ArgumentNullException("datasourceAlias", "数据源别名为空。");

            string availableAlias = datasourceAlias;
            int i = 0;
            while (workspace.Datasources.Contains(availableAlias)) {
                i++;
                availableAlias = string.Format("{0}_{1}", datasourceAlias, i);
            }

            return availableAlias;
        }

        ///<summary>
        /// 获取点到直线的最近点
        ///</summary>
        ///<param name="point">点</param>
        ///<param name="line3D">直线</param>
        ///<returns>最近点</returns>
        public static Point3D NearestPointToVertex(Point3D point, GeoLine3D line3D) {
            // Snaps in 2D. The first part of the 3D line is flattened with ToPoint2Ds, the query
            // point loses its Z, and Geometrist.NearestPointToVertex finds the nearest point. Z is
            // then restored by interpolation as described below. Parts after the first are not
            // considered.
            GeoLine line = new GeoLine(line3D[0].ToPoint2Ds());
            Point2D point1 = new Point2D(point.X, point.Y);
            point1 = Geometrist.NearestPointToVertex(point1, line);

            // Z is interpolated along the first segment only, at the snapped point's X, or Y when
            // the segment is vertical. For example, from (0,0,10) to (10,0,20) with a snapped
            // point at x = 5, Z is 15. A degenerate segment keeps the first vertex's Z.
            double lz = line3D[0][0].Z;
            if (line3D[0][1].X != line3D[0][0].X)
                lz += (line3D[0][1].Z - line3D[0][0].Z) * (point1.X - line3D[0][0].X) / (line3D[0][1].X - line3D[0][0].X);
            else if (line3D[0][1].Y != line3D[0][0].Y)
                lz += (line3D[0][1].Z - line3D[0][0].Z) * (point1.Y - line3D[0][0].Y) / (line3D[0][1].Y - line3D[0][0].Y);

            point = new Point3D(point1.X, point1.Y, lz);
            // Only the temporary 2D line is disposed here. The caller's line3D is left alive.
            line.Dispose();
            return point;
        }

        ///<summary>
        /// 逆转换
        ///</summary>
        ///<param name="rect">矩形范围</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的矩形</returns>
        ///<remarks>对一个Rectangle2D进行逆转换</remarks>
        public static Rectangle2D Inverse(Rectangle2D rect, PrjCoordSys prj) {
            // Unprojects the rectangle corner by corner: left-bottom and right-top are translated,
            // and a new rectangle is built from the two results. A null coordinate system returns
            // the input rectangle, and so does a translation that reports failure.
            Rectangle2D rect2 = rect;
            if (prj != null) {
                Point2Ds point2DS = new Point2Ds(new Point2D[] { new Point2D(rect.Left, rect.Bottom), new Point2D(rect.Right, rect.Top) });
                // Inverse changes the two corners inside point2DS and returns a success flag. The
                // rectangle is rebuilt from the corners only when that flag is true.
                if (CoordSysTranslator.Inverse(point2DS, prj)) {
                    rect2 = new Rectangle2D(point2DS[0], point2DS[1]);
                }
            }
            return rect2;
        }

        ///<summary>
        /// 转换 矩形
        ///</summary>
        ///<param name="rect">范围</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的矩形</returns>
        public static Rectangle2D Forward(Rectangle2D rect, PrjCoordSys prj) {
            // Projection counterpart of the rectangle Inverse: the same two corners, and the input
            // comes back on failure or when the system is null.
            Rectangle2D rect2 = rect;
            if (prj != null) {
                Point2Ds point2DS = new Point2Ds(new Point2D[] { new Point2D(rect.Left, rect.Bottom), new Point2D(rect.Right, rect.Top) });
                if (CoordSysTranslator.Forward(point2DS, prj))
                    rect2 = new Rectangle2D(point2DS[0], point2DS[1]);
            }
            return rect2;
        }

        ///<summary>
        /// 逆转换 点
        ///</summary>
        ///<param name="point">要转换的点</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的点</returns>
        ///<remarks>有效值-180-180</remarks> 
        public static GeoPoint Inverse(GeoPoint point, PrjCoordSys prj) {
            // A null point or system returns the same object. Otherwise the point's inner Point2D
            // is unprojected in a one-element list and a new GeoPoint is built from it.
            GeoPoint point2 = point;
            if (point != null && prj != null) {
                Point2Ds point2DS = new Point2Ds(new Point2D[] { point.InnerPoint });
                CoordSysTranslator.Inverse(point2DS, prj);
                point2 = new GeoPoint(point2DS[0]);
            }
            return point2;
        }

        ///<summary>
        /// 转换 点
        ///</summary>
        ///<param name="point">要转换的点</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的点</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoPoint Forward(GeoPoint point, PrjCoordSys prj) {
            // Projection counterpart of the point overload above, with the same null handling.
            GeoPoint point2 = point;

            if (point != null && prj != null) {
                Point2Ds point2DS = new Point2Ds(new Point2D[] { point.InnerPoint });
                CoordSysTranslator.Forward(point2DS, prj);
                point2 = new GeoPoint(point2DS[0]);
            }
            return point2;
        }

        ///<summary>
        /// 逆转换 线
        ///</summary>
        ///<param name="line">线</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的线</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoLine Inverse(GeoLine line, PrjCoordSys prj) {
            // With both arguments present, a new GeoLine is built. Each part is read through the
            // indexer, unprojected in that list, and added in the original order. A null line or
            // system returns the input object.
            GeoLine geoLine = line;
            if (line != null && prj != null) {
                geoLine = new GeoLine();
                for (int i = 0; i < line.PartCount; i++) {
                    Point2Ds point2DS = line[i];
                    CoordSysTranslator.Inverse(point2DS, prj);
                    geoLine.AddPart(point2DS);
                }
            }
            return geoLine;
        }

        ///<summary>
        /// 转换 线
        ///</summary>
        ///<param name="line">线</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的线</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoLine Forward(GeoLine line, PrjCoordSys prj) {
            // Same per-part pattern as the line Inverse, projecting instead of unprojecting.
            GeoLine geoLine = line;
            if (line != null && prj != null) {
                geoLine = new GeoLine();
                for (int i = 0; i < line.PartCount; i++) {
                    Point2Ds point2DS = line[i];
                    CoordSysTranslator.Forward(point2DS, prj);
                    geoLine.AddPart(point2DS);
                }
            }
            return geoLine;
        }

        ///<summary>
        /// 逆转换 面
        ///</summary>
        ///<param name="region">面</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的面</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoRegion Inverse(GeoRegion region, PrjCoordSys prj) {
            // Per-part unprojection into a new GeoRegion, as for lines. A null region or system
            // returns the input object.
            GeoRegion geoRegion = region;
            if (prj != null && region != null) {
                geoRegion = new GeoRegion();
                for (int i = 0; i < region.PartCount; i++) {
                    Point2Ds point2DS = region[i];
                    CoordSysTranslator.Inverse(point2DS, prj);
                    geoRegion.AddPart(point2DS);
                }
            }
            return geoRegion;
        }

        ///<summary>
        /// 转换 面
        ///</summary>
        ///<param name="region">面</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的面</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoRegion Forward(GeoRegion region, PrjCoordSys prj) {
            // Per-part projection into a new GeoRegion, mirroring the region Inverse.
            GeoRegion geoRegion = region;
            if (prj != null && region != null) {
                geoRegion = new GeoRegion();
                for (int i = 0; i < region.PartCount; i++) {
                    Point2Ds point2DS = region[i];
                    CoordSysTranslator.Forward(point2DS, prj);
                    geoRegion.AddPart(point2DS);
                }
            }
            return geoRegion;
        }

        ///<summary>
        /// 逆转换 几何对象
        ///</summary>
        ///<param name="geometry">几何对象</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的几何对象</returns>
        ///<remarks>有效值-180-180</remarks>
        public static Geometry Inverse(Geometry geometry, PrjCoordSys prj) {
            // Dispatches on the runtime type. When the system is EarthLongitudeLatitude, there is
            // no projection to undo and the input is returned as is. Types not listed, such as 3D
            // geometries, also come back unchanged.
            if (geometry != null && prj != null && prj.Type != PrjCoordSysType.EarthLongitudeLatitude) {
                if (geometry is GeoPoint)
                    geometry = Inverse(geometry as GeoPoint, prj);
                // A translated point is still a GeoPoint, so none of the branches in this separate
                // if chain match it, and the point from the line above is returned.
                if (geometry is GeoLine)
                    geometry = Inverse(geometry as GeoLine, prj);
                else if (geometry is GeoRegion)
                    geometry = Inverse(geometry as GeoRegion, prj);
                else if (geometry is GeoCircle) {
                    // A circle becomes a 100-segment region before unprojection, so the result is
                    // a GeoRegion. The intermediate region is disposed once the unprojected copy
                    // exists. Rectangles below follow the same path with ConvertToRegion().
                    GeoRegion geoRegion = (geometry as GeoCircle).ConvertToRegion(100);
                    geometry = Inverse(geoRegion, prj);
                    geoRegion.Dispose();
                }
                else if (geometry is GeoRectangle) {
                    GeoRegion geoRegion = (geometry as GeoRectangle).ConvertToRegion();
                    geometry = Inverse(geoRegion, prj);
                    geoRegion.Dispose();
                }
            }
            return geometry;
        }

        ///<summary>
        /// 转换 几何对象
        ///</summary>
        ///<param name="geometry">集合对象</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的几何对象</returns>
        ///<remarks>有效值-180-180</remarks>
        public static Geometry Forward(Geometry geometry, PrjCoordSys prj) {
            // Projection counterpart of Inverse(Geometry). Geographic systems leave the input
            // unchanged. Points, lines and regions go to their own overloads, and a circle becomes
            // a projected 100-segment region. Any other type is returned as passed.
            if (geometry != null && prj != null && prj.Type != PrjCoordSysType.EarthLongitudeLatitude) {
                if (geometry is GeoPoint)
                    geometry = Forward(geometry as GeoPoint, prj);
                if (geometry is GeoLine)
                    geometry = Forward(geometry as GeoLine, prj);
                else if (geometry is GeoRegion)
                    geometry = Forward(geometry as GeoRegion, prj);
                else if (geometry is GeoCircle) {
                    GeoRegion geoRegion = (geometry as GeoCircle).ConvertToRegion(100);
                    geometry = Forward(geoRegion, prj);
                    geoRegion.Dispose();
                }
            }
            return geometry;
        }

        ///<summary>
        /// 转换 线
        ///</summary>
        ///<param name="line">线</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的线</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoLine3D Forward(GeoLine3D line, PrjCoordSys prj) {
            // With both arguments present, a new GeoLine3D is built part by part. Each part's list
            // from the indexer is overwritten vertex by vertex and then added.
            GeoLine3D geoLine = line;
            if (line != null && prj != null) {
                geoLine = new GeoLine3D();
                for (int i = 0; i < line.PartCount; i++) {
                    Point3Ds point3DS = line[i];
                    for (int j = 0; j < point3DS.Count; j++) {
                        // The translator works on 2D lists, so each vertex is wrapped in a
                        // one-element Point2Ds. X and Y are replaced by the projected values and Z
                        // is copied across unchanged.
                        Point2Ds point2Ds = new Point2Ds() { new Point2D(point3DS[j].X, point3DS[j].Y) };
                        CoordSysTranslator.Forward(point2Ds, prj);
                        point3DS[j] = new Point3D(point2Ds[0].X, point2Ds[0].Y, point3DS[j].Z);
                    }
                    geoLine.AddPart(point3DS);
                }
            }
            return geoLine;
        }

        ///<summary>
        /// 逆转换 线
        ///</summary>
        ///<param name="line">线</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的线</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoLine3D Inverse(GeoLine3D line, PrjCoordSys prj) {
            // Unprojects each vertex through a one-element 2D list and fills a separate Point3Ds
            // per part, keeping Z. A null line or system returns the input.
            GeoLine3D geoLine = line;
            if (line != null && prj != null) {
                geoLine = new GeoLine3D();
                for (int i = 0; i < line.PartCount; i++) {
                    Point3Ds point3DS = line[i];
                    Point3Ds point3Ds2 = new Point3Ds();
                    for (int j = 0; j < point3DS.Count; j++) {
                        Point2Ds point2Ds = new Point2Ds() { new Point2D(point3DS[j].X, point3DS[j].Y) };
                        CoordSysTranslator.Inverse(point2Ds, prj);
                        point3Ds2.Add(new Point3D(point2Ds[0].X, point2Ds[0].Y, point3DS[j].Z));
                    }
                    geoLine.AddPart(point3Ds2);
                }
            }
            return geoLine;
        }

        ///<summary>
        /// 逆转换 面
        ///</summary>
        ///<param name="region">面</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的面</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoRegion3D Inverse(GeoRegion3D region, PrjCoordSys prj) {
            // Same per-vertex unprojection as the 3D line overload, producing a new GeoRegion3D in
            // which Z passes through untouched.
            GeoRegion3D geoRegion = region;
            if (region != null && prj != null) {
                geoRegion = new GeoRegion3D();
                for (int i = 0; i < region.PartCount; i++) {
                    Point3Ds point3DS = region[i];
                    Point3Ds point3Ds2 = new Point3Ds();
                    for (int j = 0; j < point3DS.Count; j++) {
                        Point2Ds point2Ds = new Point2Ds() { new Point2D(point3DS[j].X, point3DS[j].Y) };
                        CoordSysTranslator.Inverse(point2Ds, prj);
                        point3Ds2.Add(new Point3D(point2Ds[0].X, point2Ds[0].Y, point3DS[j].Z));
                    }
                    geoRegion.AddPart(point3Ds2);
                }
            }
            return geoRegion;
        }

        ///<summary>
        /// 转换 面
        ///</summary>
        ///<param name="region">面</param>
        ///<param name="prj">坐标系统</param>
        ///<returns>转换后的面</returns>
        ///<remarks>有效值-180-180</remarks>
        public static GeoRegion3D Forward(GeoRegion3D region, PrjCoordSys prj) {
            // Per-vertex projection with Z kept, into a new GeoRegion3D. A null region or system
            // returns the input object.
            GeoRegion3D geoRegion = region;
            if (region != null && prj != null) {
                geoRegion = new GeoRegion3D();
                for (int i = 0; i < region.PartCount; i++) {
                    Point3Ds point3DS = region[i];
                    Point3Ds point3Ds2 = new Point3Ds();
                    for (int j = 0; j < point3DS.Count; j++) {
                        Point2Ds point2Ds = new Point2Ds() { new Point2D(point3DS[j].X, point3DS[j].Y) };
                        CoordSysTranslator.Forward(point2Ds, prj);
                        point3Ds2.Add(new Point3D(point2Ds[0].X, point2Ds[0].Y, point3DS[j].Z));
                    }
                    geoRegion.AddPart(point3Ds2);
                }
            }
            return geoRegion;
        }

        ///<summary>
        /// 转换 几何对象
        ///</summary>
        ///<param name="geometry">几何对象</param>
        ///<param name="srcPrj">原始坐标系统</param>
        ///<param name="tarPrj">目标系统</param>
        ///<returns>转换后的几何对象</returns>
        ///<remarks>二维几何对象</remarks>
        public static Geometry Convert(Geometry geometry, PrjCoordSys srcPrj, PrjCoordSys tarPrj) {
            // Reprojects from srcPrj to tarPrj with default transformation parameters and the
            // geocentric translation method. Circles (as 100 segments) and rectangles become
            // regions first, so they come back as new GeoRegions. Any other geometry is passed to
            // the translator and returned as the same object. A null argument returns the input
            // untouched.
            if (geometry != null && srcPrj != null && tarPrj != null) {
                if (geometry is GeoCircle)
                    geometry = (geometry as GeoCircle).ConvertToRegion(100);
                else if (geometry is GeoRectangle)
                    geometry = (geometry as GeoRectangle).ConvertToRegion();
                CoordSysTranslator.Convert(geometry, srcPrj, tarPrj, new CoordSysTransParameter(), CoordSysTransMethod.GeocentricTranslation);
            }
            return geometry;
        }

        ///<summary>
        /// 获取给定坐标的坐标系
        ///</summary>
        ///<param name="point">坐标点</param>
        ///<returns>坐标系</returns>
        ///<remarks>经度横坐标</remarks>
        public static PrjCoordSys GetPrjCoordSys(Point2D point) {
            // Picks a projected system from X, read as longitude, with one enum member per
            // 3-degree band from 73.5 to 136.5, which gives 21 bands. Y is not used. Bounds are
            // inclusive on both sides and the first matching branch wins, so 76.5 falls in the
            // Zone_13N band. Longitudes outside the whole range return null. Callers then skip
            // projecting: GetDegreeLength returns its input length, and GetDistance measures the
            // points as given. Each call creates a new PrjCoordSys.
            if (73.5 <= point.X && point.X <= 76.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_13N);
            else if (76.5 <= point.X && point.X <= 79.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_14N);
            else if (79.5 <= point.X && point.X <= 82.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_15N);
            else if (82.5 <= point.X && point.X <= 85.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_16N);
            else if (85.5 <= point.X && point.X <= 88.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_17N);
            else if (88.5 <= point.X && point.X <= 91.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_18N);
            else if (91.5 <= point.X && point.X <= 94.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_19N);
            else if (94.5 <= point.X && point.X <= 97.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_20N);
            else if (97.5 <= point.X && point.X <= 100.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_21N);
            else if (100.5 <= point.X && point.X <= 103.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_22N);
            else if (103.5 <= point.X && point.X <= 106.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_23N);
            else if (106.5 <= point.X && point.X <= 109.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_24N);
            else if (109.5 <= point.X && point.X <= 112.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_25N);
            else if (112.5 <= point.X && point.X <= 115.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_26N);
            else if (115.5 <= point.X && point.X <= 118.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_27N);
            else if (118.5 <= point.X && point.X <= 121.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_28N);
            else if (121.5 <= point.X && point.X <= 124.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_29N);
            else if (124.5 <= point.X && point.X <= 127.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_30N);
            else if (127.5 <= point.X && point.X <= 130.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_31N);
            else if (130.5 <= point.X && point.X <= 133.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_32N);
            else if (133.5 <= point.X && point.X <= 136.5)
                return new PrjCoordSys(PrjCoordSysType.Gauss_Kruger_Zone_33N);
            return null;
        }

        ///<summary>
        /// 根据指定长度在点上给出以度为单位的长度
        ///</summary>
        ///<param name="point">点</param>
        ///<param name="length">长度(米)</param>
        ///<returns>以度为单位的长度</returns>
        ///<remarks>根据指定长度在点上给出以度为单位的长度，在高纬度地区点附加经或纬度会不相同；</remarks>
        public static double GetDegreeLength(Point2D point, double length) {
            // Converts a length in metres into degrees of latitude at the point. The point is
            // projected into its zone, moved length units north, both points are unprojected, and
            // the absolute latitude difference is returned. Near latitude 30, 1000 m gives roughly
            // 0.009 degrees. Outside the zones, the length is returned unchanged.
            Point2Ds point2Ds = new Point2Ds(new Point2D[] { point });
            PrjCoordSys prjCoordSys = GetPrjCoordSys(point);

            if (prjCoordSys != null) {
                // Forward replaces the longitude/latitude point in point2Ds with its projected
                // coordinates.
                CoordSysTranslator.Forward(point2Ds, prjCoordSys);
                Point2D newPoint = point2Ds[0];
                Point2D lastPoint = new Point2D(newPoint.X, newPoint.Y + length);

                point2Ds = new Point2Ds();
                point2Ds.Add(newPoint);
                point2Ds.Add(lastPoint);
                // Unprojecting both points returns them to longitude/latitude. Taking the absolute
                // value of the Y difference makes the result positive even when the second point
                // maps below the first.
                CoordSysTranslator.Inverse(point2Ds, prjCoordSys);
                return Math.Abs(point2Ds[1].Y - point2Ds[0].Y);
            }
            else {
                return length;
            }
        }

        ///<summary>
        /// 求线之间的最短距离
        ///</summary>
        ///<param name="point1">线一</param>
        ///<param name="point2">线二</param>
        ///<returns>最短距离</returns>
        ///<remarks>求线之间的最短距离</remarks> 
        public static double getMinDistance(Point2Ds point1, Point2Ds point2) {
            // Only the four endpoint pairings are compared; interior vertices play no part. For
            // (0,0)-(5,0) and (8,0)-(6,0) the distances are 8, 6, 3 and 1, so the result is 1,
            // last to last. JointLines uses this value to choose which line to join next.
            double firstToFirst = GetDistance(point1[0], point2[0]);
            double firstToLast = GetDistance(point1[0], point2[point2.Count - 1]);
            double lastToFirst = GetDistance(point1[point1.Count - 1], point2[0]);
            double lastToLast = GetDistance(point1[point1.Count - 1], point2[point2.Count - 1]);

            double minDistance = Math.Min(Math.Min(Math.Min(firstToFirst, firstToLast), lastToFirst), lastToLast);
            return minDistance;
        }


        /// <summary>
        /// 计算顺路角
        /// </summary>
        /// <param name="roadCenterLineDataset">道路中心线数据集对象</param>
        /// <param name="point">点坐标</param>
        /// <param name="radius">缓冲半径 单位米</param>
        /// <returns>角度值</returns>
        public static double ComputeAlongRoadAngle(DatasetVector roadCenterLineDataset, Point2D point, double radius) {
            // Finds the road line nearest to the point within radius metres, projects point and
            // road, picks the road's nearest segment, and returns that segment's angle to the
            // positive x axis in degrees, from 0 to 180. Only the x component enters the dot
            // product, so directions mirrored across the x axis, such as (1,1) and (1,−1), both
            // give 45.
            Recordset rcdResult = null;
            // 380 lies outside the 0 to 180 range that acos can produce, so it marks "no road
            // found". It is returned when the query result is null or empty.
            double angle = 380;
            GeoPoint geoPoint = new GeoPoint(point);

            //利用缓冲区查询结果记录集
            rcdResult = GetBufferQueryRecordset(roadCenterLineDataset, point, radius);
            if (rcdResult != null && !rcdResult.IsEOF) {
                double dblResult = 0;
                // The first record seeds minDistance and geometryResult. The loop then starts at
                // that same record again and gets a fresh geometry whose distance is equal rather
                // than smaller, so that copy is disposed. On ties, the earlier record wins.
                rcdResult.MoveFirst();
                Geometry geometry = rcdResult.GetGeometry();
                Geometry geometryResult = geometry;
                // Distances in this loop are in the dataset's own coordinates. Projection happens
                // only after the nearest road has been chosen.
                double minDistance = Geometrist.Distance(geometry, geoPoint);
                while (!rcdResult.IsEOF) {
                    geometry = rcdResult.GetGeometry();
                    dblResult = Geometrist.Distance(geometry, geoPoint);

                    if (dblResult < minDistance) {
                        minDistance = dblResult;
                        // When a closer road replaces the previous best, the previous best is
                        // disposed, so just one road geometry remains after the loop.
                        geometryResult.Dispose();
                        geometryResult = geometry;
                    }
                    else {
                        geometry.Dispose();
                    }
                    rcdResult.MoveNext();
                }

                // The point and the chosen road both go through suPrjCoordSys.Forward before the
                // segment search. This keeps the segment choice and the angle in the same
                // coordinates as each other.
                point = suPrjCoordSys.Forward(point.X, point.Y);
                geoPoint.Dispose(); //回收空间对象
                geoPoint = new GeoPoint(point);

                //转换坐标
                geometryResult = suPrjCoordSys.Forward(geometryResult as GeoLine);

                //找到与其距离最近的折线段
                GeoLine resultSegment = GetNearestLineSegment(geometryResult as GeoLine, geoPoint);

                //计算过点且与线段平行的线
                GeoLine line1 = Geometrist.ComputeParallel(point, resultSegment[0][0], resultSegment[0][1]);

                //采用向量夹角进行计算
                Common.Vector3D vector3d1 = new Common.Vector3D(line1[0][1].X - line1[0][0].X, line1[0][1].Y - line1[0][0].Y, 0);
                // Both vectors are normalised, so their dot product is the cosine of the angle
                // between them.
                vector3d1.Normalize();
                Common.Vector3D vector3d2 = new Common.Vector3D(1, 0, 0);
                vector3d2.Normalize();
                // Dotting with (1,0,0) picks out the x component of the unit direction. For
                // direction (3,4) it is 0.6, and acos gives about 53.13 degrees after conversion.
                double dDot = vector3d1.Dot(vector3d2);
                angle = Math.Acos(dDot);
                // Radians to degrees: for example, π/4 becomes 45.
                angle = angle / Math.PI * 180;

                resultSegment.Dispose();
                line1.Dispose();
            }
            // The recordset is disposed whenever it exists, even when empty, and the query point
            // is disposed on both paths.
            if (rcdResult != null) rcdResult.Dispose();
            geoPoint.Dispose();
            return angle;
        }

        ///<summary>
        /// 查找离坐标点最近的线段
        ///</summary>
        ///<param name="geoline">道路中心线对象</param>
        ///<param name="geopoint">查询坐标点</param>
        ///<returns>线段</returns>
        ///<remarks>找到与其距离最近的折线段</remarks> 
        private static GeoLine GetNearestLineSegment(GeoLine geoline, GeoPoint geopoint) {
            // Returns a new two-point GeoLine for the segment of geoline closest to geopoint,
            // searching every part. The first segment of part 0 seeds the search and is visited
            // again in the loop, where its equal distance leaves the seed in place. On ties, the
            // earlier segment is kept. Losing candidates and replaced winners are disposed, so
            // only the returned line remains. Part 0 needs at least two vertices to form the seed.
            if (geoline == null || geopoint == null) {
                return null;
            }
            GeoLine lineResult = null;
            GeoLine tmpLine = null;
            double distance = 0;
            tmpLine = new GeoLine(new Point2Ds() { geoline[0][0], geoline[0][1] });
            double minDistance = Geometrist.Distance(tmpLine, geopoint);
            lineResult = tmpLine;
            for (int partIndex = 0; partIndex < geoline.PartCount; partIndex++) {
                for (int pointIndex = 1; pointIndex < geoline[partIndex].Count; pointIndex++) {
                    //创建线段对象
                    tmpLine = new GeoLine(new Point2Ds() { geoline[partIndex][pointIndex - 1], geoline[partIndex][pointIndex] });
                    distance = Geometrist.Distance(tmpLine, geopoint);
                    if (distance < minDistance) {
                        minDistance = distance;
                        lineResult.Dispose();
                        lineResult = tmpLine;
                    }
                    else {
                        tmpLine.Dispose();
                    }
                }
            }
            return lineResult;
        }

        #endregion

        #region 内部方法

        ///<summary>
        /// 记录集查询
        ///</summary>
        ///<param name="roadCenterLineDataset">查询道路中心线集对象</param>
        ///<param name="point">查询缓冲点坐标（）</param>
        ///<param name="radius">查询缓冲半径(米)</param>
        ///<returns>查询结果记录集</returns>
        private static Recordset GetBufferQueryRecordset(DatasetVector roadCenterLineDataset, Point2D point, double radius) {
            // With a positive radius, a round-ended buffer of radius metres is built around the
            // point, with semicircleLineSegment segments per half circle, in the dataset's
            // coordinate system. The query then returns the records that intersect it. With zero
            // or a negative radius, the attribute filter SMID>0 is used instead, so
            // ComputeAlongRoadAngle chooses among all records that pass that filter.
            GeoRegion region = null;
            Recordset rcdQueryResult = null;
            GeoPoint queryPoint = new GeoPoint(point);
            if (radius > 0) {
                //创建缓冲区对象 
                BufferAnalystParameter bufferParameter = new BufferAnalystParameter() {
                    EndType = BufferEndType.Round,
                    LeftDistance = radius,
                    RightDistance = radius,
                    RadiusUnit = BufferRadiusUnit.Meter,
                    SemicircleLineSegment = semicircleLineSegment
                };
                //查询与缓冲区相交的对象
                region = BufferAnalystGeometry.CreateBuffer(queryPoint, bufferParameter, roadCenterLineDataset.PrjCoordSys);
                // HasGeometry true makes the records carry geometry, which ComputeAlongRoadAngle
                // reads with GetGeometry.
                QueryParameter queryParameter = new QueryParameter() {
                    SpatialQueryMode = SpatialQueryMode.Intersect,
                    HasGeometry = true,
                    SpatialQueryObject = region
                };
                rcdQueryResult = roadCenterLineDataset.Query(queryParameter);
                // The buffer region is disposed right after the query. The recordset goes back to
                // the caller, and ComputeAlongRoadAngle disposes it.
                region.Dispose();  //内存回收
            }
            else {
                QueryParameter queryParameter = new QueryParameter() {
                    AttributeFilter = "SMID>0",
                    HasGeometry = true
                };
                rcdQueryResult = roadCenterLineDataset.Query(queryParameter);
            }
            return rcdQueryResult;
        }

        #endregion

        #endregion

        #region 数据集

        #region 数据集合并

        ///<summary>
        /// 线对象 合并 线对象
        ///</summary>
        ///<param name="list">线对象</param>
        ///<returns>合并后的点串</returns>
        public static Point2Ds JointLines(List<Point2Ds> list) {
            // Merges all point lists into one by repeated pairing. list[0] is joined to whichever
            // other entry has the closest endpoints, both are removed, the merged line is inserted
            // first, and the method recurses. The caller's list is changed in place and ends with
            // one entry. For lines A, B and C where C is closest to A, [A,B,C] becomes [AC,B] and
            // then [ACB].
            Point2Ds baseLine = null;
            Point2Ds targetLine = null;

            int count = list.Count;
            if (count == 1)
                return list[0];
            //计算始末点距离
            double[] distance = new double[count - 1];
            for (int i = 1; i < count; i++) {
                distance[i - 1] = getMinDistance(list[0], list[i]);
            }
            //最小距离的线段索引
            int index = getMinDoubleNum(distance);
            // distance[i − 1] holds the gap between list[0] and list[i], so the index of the
            // smallest gap is shifted by one to address the list.
            baseLine = list[0];
            targetLine = list[index + 1];
            GeoLine line = JointTwoLines(baseLine, targetLine);
            //移除已合并项
            list.Remove(baseLine);
            list.Remove(targetLine);
            //在集合最前面插入新的线
            list.Insert(0, new Point2Ds(line[0]));
            // The merged points were copied into the new Point2Ds inserted above, so the temporary
            // GeoLine can be disposed.
            line.Dispose();
            return JointLines(list);
        }

        ///<summary>
        /// 两线合并
        ///</summary>
        ///<param name="baseLine">基础线</param>
        ///<param name="targetLine">目标线</param>
        ///<returns>合并后的线</returns>
        public static GeoLine JointTwoLines(Point2Ds baseLine, Point2Ds targetLine) {
            // Joins the two lines at their closest endpoint pair, reversing the target when needed
            // so the joined ends meet. For base (0,0)-(1,0) and target (5,0)-(1,0), the distances
            // are 5, 1, 4 and 0, so last-to-last wins. The target is reversed and appended, giving
            // (0,0),(1,0),(1,0),(5,0). Both touching endpoints are kept, not merged. A null side
            // returns a line built from the other side alone.
            if (baseLine == null) {
                return new GeoLine(targetLine);
            }
            else
                if (targetLine == null) {
                    return new GeoLine(baseLine);
                }
                else {
                    Point2Ds line1 = baseLine;
                    Point2Ds line2 = targetLine;
                    double firstToFirst = GetDistance(line1[0], line2[0]);
                    double firstToLast = GetDistance(line1[0], line2[line2.Count - 1]);
                    double lastToFirst = GetDistance(line1[line1.Count - 1], line2[0]);
                    double lastToLast = GetDistance(line1[line1.Count - 1], line2[line2.Count - 1]);
                    double minDistance = Math.Min(Math.Min(Math.Min(firstToFirst, firstToLast), lastToFirst), lastToLast);
                    // Ties are settled by the order of checks: first-first, then first-last,
                    // last-last, and last-first.
                    if (minDistance.Equals(firstToFirst)) {
                        GeoLine geo = new GeoLine(targetLine);
                        // Reverse works on the temporary GeoLine. Its reversed first part becomes
                        // the front of the result and the base points follow it. If Reverse
                        // reports failure, line1 remains the base, and the base alone is returned.
                        if (geo.Reverse()) {
                            targetLine = new Point2Ds(geo[0]);
                            targetLine.AddRange(line1.ToArray());
                            line1 = targetLine;
                        }
                        geo.Dispose();
                    }
                    else if (minDistance.Equals(firstToLast)) {
                        // Here the base points are appended to the caller's targetLine list
                        // itself, so that list object is modified.
                        targetLine.AddRange(line1.ToArray());
                        line1 = targetLine;
                    }
                    else if (minDistance.Equals(lastToLast)) {
                        GeoLine geo = new GeoLine(targetLine);
                        if (geo.Reverse()) {
                            line2 = new Point2Ds(geo[0]);
                            // line1 is the caller's baseLine, so the reversed target points are
                            // appended to that list object.
                            line1.AddRange(line2.ToArray());
                        }
                        geo.Dispose();
                    }
                    else if (minDistance.Equals(lastToFirst)) {
                        line1.AddRange(line2.ToArray());
                    }
                    return new GeoLine(line1);
                }
        }

        ///<summary>
        /// 获取集合中最小数的编号
        ///</summary>
        ///<param name="list">集合</param>
        ///<returns>最小数的编号</returns>
        private static int getMinDoubleNum(double[] list) {
            // Returns the index of the first smallest value. For {3, 1, 1} it is 1, because only a
            // strictly smaller value moves the index. An empty array gives 0.
            int index = 0;
            for (int i = 1; i < list.Length; i++) {
                if (list[index] > list[i]) {
                    index = i;
                }
            }
            return index;
        }

        #endregion

        #region 获取数据集的值

        /// <summary>
        /// 获取双精度浮点值
        /// </summary>
        /// <param name="recordset">记录集</param>
        /// <param name="fieldName">字段名称</param>
        /// <returns>双精度浮点值</returns>
        public static double GetDoubleValue(this Recordset recordset, string fieldName) {
            // Reads the named field of the record the recordset is currently positioned on. A null
            // or empty name, an empty recordset, a missing field or a null value gives 0. Text
            // that double.TryParse rejects also gives 0, because TryParse sets its out value to 0
            // on failure. Parsing goes through ToString and the current culture.
            double value = 0;
            if (!string.IsNullOrEmpty(fieldName) && recordset.RecordCount > 0) {
                var fieldInfos = recordset.GetFieldInfos();
                int index = fieldInfos.IndexOf(fieldName);
                if (index > -1) {
                    var val = recordset.GetFieldValue(index);
                    if (val != null) double.TryParse(val.ToString(), out value);
                }
            }
            return value;
        }

        /// <summary>
        /// 根据字段索引获取双精度浮点值
        /// </summary>
        /// <param name="recordset">记录集</param>
        /// <param name="fieldIndex">字段索引</param>
        /// <returns>双精度浮点值</returns>
        public static double GetDoubleValue(this Recordset recordset, int fieldIndex) {
            // Index overload: the index must lie from 0 to the field count − 1, otherwise the
            // result is 0. Unlike the name overload, it does not check RecordCount.
            double value = 0;
            if (fieldIndex > -1 && recordset.GetFieldInfos().Count > fieldIndex) {
                var val = recordset.GetFieldValue(fieldIndex);
                if (val != null) double.TryParse(val.ToString(), out value);
            }
            return value;
        }

        /// <summary>
        /// 获取整型值
        /// </summary>
        /// <param name="recordset">记录集</param>
        /// <param name="fieldName">字段名称</param>
        /// <returns>整型值</returns>
        public static int GetInt32Value(this Recordset recordset, string fieldName) {
            // Same rules as GetDoubleValue but with int.TryParse. A stored value such as "3.5" is
            // not rounded; it fails to parse and yields 0.
            int value = 0;
            if (!string.IsNullOrEmpty(fieldName) && recordset.RecordCount > 0) {
                var fieldInfos = recordset.GetFieldInfos();
                int index = fieldInfos.IndexOf(fieldName);
                if (index > -1) {
                    var val = recordset.GetFieldValue(index);
                    if (val != null) int.TryParse(val.ToString(), out value);
                }
            }
            return value;
        }

        /// <summary>
        /// 根据字段索引获取整型值
        /// </summary>
        /// <param name="recordset">记录集</param>
        /// <param name="fieldIndex">字段索引</param>
        /// <returns>整型值</returns>
        public static int GetInt32Value(this Recordset recordset, int fieldIndex) {
            // Index overload of GetInt32Value, with the same range check and without the
            // RecordCount check.
            int value = 0;
            if (fieldIndex > -1 && recordset.GetFieldInfos().Count > fieldIndex) {
                var val = recordset.GetFieldValue(fieldIndex);
                if (val != null) int.TryParse(val.ToString(), out value);
            }
            return value;
        }

        /// <summary>
        /// 获取字符串
        /// </summary>
        /// <param name="recordset">记录集</param>
        /// <param name="fieldName">字段名称</param>
        /// <returns>字符串</returns>
        public static string GetStringValue(this Recordset recordset, string fieldName) {
            // Same lookup as the numeric readers. A missing field or a null value gives the empty
            // string rather than null.
            string value = "";
            if (!string.IsNullOrEmpty(fieldName) && recordset.RecordCount > 0) {
                var fieldInfos = recordset.GetFieldInfos();
                int index = fieldInfos.IndexOf(fieldName);
                if (index > -1) {
                    var val = recordset.GetFieldValue(index);
                    value = val == null ? "" : val.ToString();
                }
            }
            return value;
        }

        /// <summary>
        /// 根据字段索引获取字符串
        /// </summary>
        /// <param name="recordset">记录集</param>
        /// <param name="fieldIndex">字段索引</param>
        /// <returns>字符串</returns>
        public static string GetStringValue(this Recordset recordset, int fieldIndex) {
            // Index overload. Out-of-range indexes give the empty string.
            string value = "";
            if (fieldIndex > -1 && recordset.GetFieldInfos().Count > fieldIndex) {
                var val = recordset.GetFieldValue(fieldIndex);
                value = val == null ? "" : val.ToString();
            }
            return value;
        }

        /// <summary>
        /// 获取时间值
        /// </summary>
        /// <param name="recordset">记录集</param>
        /// <param name="fieldName">字段名称</param>
        /// <returns>时间值</returns>
        public static DateTime? GetDateTimeValue(this Recordset recordset, string fieldName) {
            // Returns null rather than a default date when the name, records, field or value is
            // missing, or when DateTime.TryParse rejects the text in the current culture.
            DateTime? time = null;
            if (!string.IsNullOrEmpty(fieldName) && recordset.RecordCount > 0) {
                var fieldInfos = recordset.GetFieldInfos();
                int index = fieldInfos.IndexOf(fieldName);
                if (index > -1) {
                    var val = recordset.GetFieldValue(index);
                    if (val != null && DateTime.TryParse(val.ToString(), out DateTime data))
                        time = data;
                }
            }
            return time;
        }

        /// <summary>
        /// 根据字段索引获取时间值
        /// </summary>
        /// <param name="recordset">记录集</param>
        /// <param name="fieldIndex">字段索引</param>
        /// <returns>时间值</returns>
        public static DateTime? GetDateTimeValue(this Recordset recordset, int fieldIndex) {
            // Index overload, with the same null result for out-of-range indexes and values that
            // do not parse.
            DateTime? time = null;
            if (fieldIndex > -1 && recordset.GetFieldInfos().Count > fieldIndex) {
                var val = recordset.GetFieldValue(fieldIndex);
                if (val != null && DateTime.TryParse(val.ToString(), out DateTime data))
                    time = data;
            }
            return time;
        }

        #endregion

        /// <summary>
        /// 二维对象转换为三维对象
        /// </summary>
        /// <param name="scene">三维场景</param>
        /// <param name="geometry">二维几何对象</param>
        /// <returns>三维几何对象</returns>
        public static Geometry3D Convert2DTo3D(Scene scene, Geometry geometry) {
            // Forwards to Geometry2DTo3D(geometry, scene), so vertices take Z from
            // scene.GetAltitude, and a geometry that is already 3D comes back as is.
            return Geometry2DTo3D(geometry, scene);
        }

        /// <summary>
        /// 二维面转三维面
        /// </summary>
        /// <param name="scene">三维场景</param>
        /// <param name="region">二维面</param>
        /// <returns>三维面</returns>
        public static GeoRegion3D ConvertToRegion3D(Scene scene, GeoRegion region) {
            // Copies every part and vertex, adding Z from scene.GetAltitude at each X and Y. A
            // null region or scene gives null.
            if (region == null || scene == null) {
                return null;
            }
            else {
                GeoRegion3D region3D = new GeoRegion3D();
                for (int i = 0; i < region.PartCount; i++) {
                    Point3Ds point3Ds = new Point3Ds();
                    Point2Ds point2Ds = region[i];
                    for (int j = 0; j < point2Ds.Count; j++) {
                        Point2D point2D = point2Ds[j];
                        point3Ds.Add(new Point3D(point2D.X, point2D.Y, scene.GetAltitude(point2D.X, point2D.Y)));
                    }
                    region3D.AddPart(point3Ds);
                }
                return region3D;
            }
        }

        ///<summary>
        /// 转换为三维线
        ///</summary>
        ///<param name="scene">场景</param>
        ///<param name="line">线</param>
        ///<returns>三维线</returns>
        public static GeoLine3D ConvertToLine3D(Scene scene, GeoLine line) {
            // Same as ConvertToRegion3D for lines: parts are kept in order, and each vertex gets Z
            // from GetAltitude.
            if (line == null || scene == null) {
                return null;
            }
            else {
                GeoLine3D geoLine3d = new GeoLine3D();
                for (int i = 0; i < line.PartCount; i++) {
                    Point3Ds point3Ds = new Point3Ds();
                    Point2Ds point2Ds = line[i];
                    for (int j = 0; j < point2Ds.Count; j++) {
                        Point2D point2D = point2Ds[j];
                        point3Ds.Add(new Point3D(point2D.X, point2D.Y, scene.GetAltitude(point2D.X, point2D.Y)));
                    }
                    geoLine3d.AddPart(point3Ds);
                }
                return geoLine3d;
            }
        }

        ///<summary>
        /// 转换为三维点
        ///</summary>
        ///<param name="scene">场景</param>
        ///<param name="point">点</param>
        ///<returns>三维点</returns>
        public static GeoPoint3D ConvertToPoint3D(Scene scene, GeoPoint point) {
            // Z comes from GetAltitude at the point's X and Y. A null point or scene gives null.
            if (point == null || scene == null) {
                return null;
            }
            else {
                double dAltitude = scene.GetAltitude(point.X, point.Y);
                return new GeoPoint3D(point.X, point.Y, dAltitude);
            }
        }

        ///<summary> 
        /// 计算两点间距离
        ///</summary>
        ///<param name="firstPoint">第一个点</param>
        ///<param name="secondPoint">第二个点</param>
        ///<returns>距离</returns>
        public static double GetDistance(Point2D firstPoint, Point2D secondPoint) {
            // Euclidean distance in the points' own units. For longitude/latitude input that is
            // degrees, not metres. (0,0) to (3,4) gives 5.
            return Math.Sqrt(
                (firstPoint.X - secondPoint.X) * (firstPoint.X - secondPoint.X) +
                (firstPoint.Y - secondPoint.Y) * (firstPoint.Y - secondPoint.Y));
        }

        ///<summary>
        /// 计算两三位点间距离
        ///</summary>
        ///<param name="fPoint">第一个点</param>
        ///<param name="sPoint">第二个点</param>
        ///<returns>距离</returns>
        public static double GetDistance(Point3D fPoint, Point3D sPoint) {
            // 3D Euclidean distance: (0,0,0) to (2,3,6) gives √49 = 7.
            return Math.Sqrt(
                (fPoint.X - sPoint.X) * (fPoint.X - sPoint.X) +
                (fPoint.Y - sPoint.Y) * (fPoint.Y - sPoint.Y) +
                (fPoint.Z - sPoint.Z) * (fPoint.Z - sPoint.Z));
        }

        ///<summary>
        /// 获取折线的长度
        ///</summary>
        ///<param name="point2ds">集合</param>
        ///<returns>长度</returns>
        public static double GetDistance(Point2Ds point2ds) {
            // Polyline length. A clone of the points is projected into the zone that
            // GetPrjCoordSys picks from the first vertex, so the length comes out in that system's
            // units, and the caller's list is not changed. If the first vertex lies outside every
            // zone, the clone is measured as given. Null or fewer than two points give 0.
            double num = 0;
            if (point2ds != null && point2ds.Count > 1) {
                Point2Ds point2Ds1 = point2ds.Clone();
                PrjCoordSys prjCoordSys1 = GetPrjCoordSys(point2Ds1[0]);
                if (prjCoordSys1 != null) {
                    CoordSysTranslator.Forward(point2Ds1, prjCoordSys1);
                    prjCoordSys1.Dispose();
                }
                GeoLine geoLine = new GeoLine(point2Ds1);
                num = geoLine.Length;
                geoLine.Dispose();
            }
            return num;
        }

        /// <summary>
        /// 将二维数据集转换为三维数据集
        /// </summary>
        /// <param name="pointDataset">二维点数据集</param>
        /// <param name="elevation">三维数据集的Z字段</param>
        /// <param name="point3DDatasetName">三维数据集名称</param>
        /// <returns>三维数据集对象</returns>
        public static DatasetVector Convert2DPointTo3D(DatasetVector pointDataset, string elevation, string point3DDatasetName) {
            // Creates a Point3D dataset in the same datasource as the 2D one. It copies the field
            // schema, then writes one 3D point per source record, with Z parsed from the elevation
            // field and non-system attribute values copied across. Records are added in one batch
            // that is committed in the finally block, so points written before an exception are
            // still submitted.
            DatasetVector point3Ddataset = null;
            Datasource datasource = pointDataset.Datasource;
            // The datasource supplies a free variant of the requested name, so the returned
            // dataset's Name may differ from point3DDatasetName.
            point3DDatasetName = datasource.Datasets.GetAvailableDatasetName(point3DDatasetName);

            //建立三维点数据集
            DatasetVectorInfo datasetVectorInfo3D = new DatasetVectorInfo() {
                Name = point3DDatasetName,
                Type = DatasetType.Point3D
            };
            point3Ddataset = datasource.Datasets.Create(datasetVectorInfo3D);

            Recordset rcdPoint2D = pointDataset.Query("", CursorType.Static);
            FieldInfos pointFieldInfos = point3Ddataset.FieldInfos;
            GeoPoint point = null;
            GeoPoint3D point3D = null;

            //三维点的属性值参照二维点的属性
            Dictionary<string, object> attributesname2D = new Dictionary<string, object>();
            FieldInfos fieldInfos2D = pointDataset.FieldInfos;
            //记录对象的属性以备数据集的属性通过
            for (int ifieldindex = 0; ifieldindex < fieldInfos2D.Count; ifieldindex++) {
                // Any field name beginning with SM in any letter case is left out of the new
                // schema. This includes system fields such as SmID.
                if (!fieldInfos2D[ifieldindex].Name.ToUpper().StartsWith("SM"))
                    pointFieldInfos.Add(fieldInfos2D[ifieldindex].Clone());
            }

            Recordset rcdPoint3D = point3Ddataset.Query("", CursorType.Dynamic);
            // Batch mode collects the AddNew calls, and Batch.Update in the finally block writes
            // them.
            rcdPoint3D.Batch.Begin();
            try {
                rcdPoint2D.MoveFirst();
                while (!rcdPoint2D.IsEOF) {
                    // Source geometries are read as GeoPoint, so the input dataset is expected to
                    // hold 2D points.
                    point = rcdPoint2D.GetGeometry() as GeoPoint;
                    // Points without elevation are logged and left out, so the 3D dataset can have
                    // fewer records. A value that is present but not numeric makes double.Parse throw
                    // and stops the conversion; the points before it are still written.
                    if (rcdPoint2D.GetFieldValue(elevation) == null) {
                        LoggingService.Error(string.Format("调用ConvertLineTo3D方法失败，由二维点数据转换为三维点数据时出错，获取点[{0}]的高程为空。", rcdPoint2D.GetID()));
                    }
                    else {
                        //生成三维点
                        double dElevation = double.Parse(rcdPoint2D.GetFieldValue(elevation).ToString());
                        point3D = new GeoPoint3D(point.X, point.Y, dElevation);
                        // The dictionary is reused and cleared for each record. Values are keyed
                        // by field name, and only fields that are not system fields are added.
                        attributesname2D.Clear();
                        for (int ifieldindex = 0; ifieldindex < fieldInfos2D.Count; ifieldindex++) {
                            FieldInfo fieldInfo = fieldInfos2D[ifieldindex];
                            if (!fieldInfo.IsSystemField)
                                attributesname2D[fieldInfo.Name] = rcdPoint2D.GetFieldValue(fieldInfo.Name);
                        }
                        rcdPoint3D.AddNew(point3D, attributesname2D);
                        point3D.Dispose();
                    }
                    // The source geometry is disposed whether or not a 3D point was written for
                    // it.
                    if (point != null) point.Dispose();
                    rcdPoint2D.MoveNext();
                }
            }
            finally {
                rcdPoint3D.Batch.Update();
                rcdPoint2D.Dispose();
                rcdPoint3D.Dispose();
            }

            return point3Ddataset;
        }

        /// <summary>
        /// 将三维点数据集转换为二维点数据集
        /// </summary>
        /// <param name="pointDataset">三维点数据集</param>
        /// <returns>二维数据集对象</returns>
        public static DatasetVector Convert3DPointTo2D(DatasetVector pointDataset) {
            // Writes the 2D copy into a new memory datasource, not the source one. Its alias
            // starts from the source datasource's alias and gets a suffix such as "_1" when that
            // alias is already taken in the application workspace. The new dataset keeps the
            // source dataset's name. Each call creates another memory datasource.
            DatasetVector point2DDataset = null;
            Datasource datasourceSrc = pointDataset.Datasource;
            Datasource datasource = CreateMemoryDatasource(ApplicationHelper.GetWorkspace(), datasourceSrc.Alias, EngineType.UDB);
            DatasetVectorInfo datasetVectorInfo2D = new DatasetVectorInfo() {
                Name = pointDataset.Name,
                Type = DatasetType.Point
            };
            point2DDataset = datasource.Datasets.Create(datasetVectorInfo2D);

            Recordset rcdPoint3DDataset = pointDataset.Query("", CursorType.Static);
            FieldInfos pointFieldInfos = point2DDataset.FieldInfos;
            GeoPoint point2D = null;
            GeoPoint3D point3D = null;

            //二维点的属性值参照三维点的属性
            Dictionary<string, object> attributes3D = new Dictionary<string, object>();
            FieldInfos fieldInfos3D = pointDataset.FieldInfos;
            //记录对象的属性以备数据集的属性通过
            for (int i = 0; i < fieldInfos3D.Count; i++) {
                if (!fieldInfos3D[i].Name.ToUpper().StartsWith("SM"))
                    pointFieldInfos.Add(fieldInfos3D[i].Clone());
            }

            Recordset rcdPoint2D = point2DDataset.Query("", CursorType.Dynamic);
            // Batch writing begins here, and Batch.Update after the loop commits every point
            // added.
            rcdPoint2D.Batch.Begin();
            rcdPoint3DDataset.MoveFirst();
            while (!rcdPoint3DDataset.IsEOF) {
                // Each record is read as GeoPoint3D. Z is dropped, attributes of non-system fields
                // are copied, and both point objects are disposed before moving on.
                point3D = rcdPoint3DDataset.GetGeometry() as GeoPoint3D;
                point2D = new GeoPoint(point3D.X, point3D.Y);

                attributes3D.Clear();
                for (int ifieldindex = 0; ifieldindex < fieldInfos3D.Count; ifieldindex++) {
                    FieldInfo fieldInfo = fieldInfos3D[ifieldindex];
                    if (!fieldInfo.IsSystemField)
                        attributes3D[fieldInfo.Name] = rcdPoint3DDataset.GetFieldValue(fieldInfo.Name);
                }
                rcdPoint2D.AddNew(point2D, attributes3D);
                point2D.Dispose();
                point3D.Dispose();
                rcdPoint3DDataset.MoveNext();
            }
            rcdPoint2D.Batch.Update();
            rcdPoint3DDataset.Dispose();
            rcdPoint2D.Dispose();

            return point2DDataset;
        }

        /// <summary>
        /// 将二维数据集转换为三维数据集
        /// </summary>
        /// <param name="lineDataset">二维线数据集</param>
        /// <param name="line3DDatasetName">三维线数据集名称</param>
        /// <param name="startZFieldName">线起点的Z字段</param>
        /// <param name="endZFieldName">线终点的Z字段</param>
        /// <returns>三维数据集对象</returns>
        public static DatasetVector ConvertLineTo3D(DatasetVector lineDataset, string line3DDatasetName, string startZFieldName, string endZFieldName) {
            // Builds a Line3D dataset beside the 2D line dataset. A converted line gets Z from
            // startZFieldName at its first vertex and from endZFieldName at its second. Records
            // with a null Z field, more than one part, or more than two vertices are logged and
            // skipped, so the new dataset may hold fewer records. Schema copy, attribute copy and
            // the batch commit in finally work as in Convert2DPointTo3D.
            DatasetVector line3Ddataset = null;
            Datasource datasource = lineDataset.Datasource;
            // A free variant of the requested name is used, so the returned dataset's Name may
            // differ from line3DDatasetName.
            line3DDatasetName = datasource.Datasets.GetAvailableDatasetName(line3DDatasetName);

            //建立三维线数据集
            DatasetVectorInfo datasetVectorInfo3D = new DatasetVectorInfo() {
                Name = line3DDatasetName,
                Type = DatasetType.Line3D
            };
            line3Ddataset = datasource.Datasets.Create(datasetVectorInfo3D);

            Recordset rcdLine2D = lineDataset.Query("", CursorType.Static);
            FieldInfos lineFieldInfos = line3Ddataset.FieldInfos;
            GeoLine line = null;
            GeoLine3D line3D = null;
            //二维线字段信息
            FieldInfos lineFieldInfos2D = lineDataset.FieldInfos;
            for (int afieldIndex = 0; afieldIndex < lineFieldInfos2D.Count; afieldIndex++) {
                if (!lineFieldInfos2D[afieldIndex].Name.ToUpper().StartsWith("SM"))
                    lineFieldInfos.Add(lineFieldInfos2D[afieldIndex].Clone());
            }
            Recordset rcdLineNew3d = line3Ddataset.Query("", CursorType.Dynamic);
            Dictionary<string, object> attributesname2D = new Dictionary<string, object>();
            rcdLineNew3d.Batch.Begin();
            try {
                rcdLine2D.MoveFirst();
                while (!rcdLine2D.IsEOF) {
                    line = rcdLine2D.GetGeometry() as GeoLine;
                    if (rcdLine2D.GetFieldValue(startZFieldName) == null || rcdLine2D.GetFieldValue(endZFieldName) == null) {
                        LoggingService.Error(string.Format("调用ConvertLineTo3D方法失败，由二维线数据转换为三维线数据时出错，获取线[{0}]起始及终止点的高程为空。", rcdLine2D.GetID()));
                    }
                    else if (line.PartCount > 1 || line[0].Count > 2) {
                        LoggingService.Error(string.Format("调用ConvertLineTo3D方法失败，由二维线数据转换为三维线数据时出错，获取线[{0}]的节点超过两个或线对象有子对象。", rcdLine2D.GetID()));
                    }
                    else {
                        // A Z value that is present but not numeric makes double.Parse throw. The
                        // finally block still commits the lines written before it and disposes
                        // both recordsets.
                        double dstartElevation = double.Parse((rcdLine2D.GetFieldValue(startZFieldName)).ToString());
                        double dendElevation = double.Parse((rcdLine2D.GetFieldValue(endZFieldName)).ToString());
                        //生成线对象的起始点坐标串
                        Point3D startPoint = new Point3D(line[0][0].X, line[0][0].Y, dstartElevation);
                        Point3D endPoint = new Point3D(line[0][1].X, line[0][1].Y, dendElevation);
                        Point3Ds point3Ds = new Point3Ds(new Point3D[] { startPoint, endPoint });
                        line3D = new GeoLine3D(point3Ds);
                        //拷贝源数据集的属性值到新的数据集
                        attributesname2D.Clear();
                        for (int ifieldindex = 0; ifieldindex < lineFieldInfos2D.Count; ifieldindex++) {
                            FieldInfo lineFieldInfo = lineFieldInfos2D[ifieldindex];
                            if (!lineFieldInfo.IsSystemField)
                                attributesname2D[lineFieldInfo.Name] = rcdLine2D.GetFieldValue(lineFieldInfo.Name);
                        }
                        rcdLineNew3d.AddNew(line3D, attributesname2D);
                        line3D.Dispose();
                    }
                    if (line != null) line.Dispose();
                    rcdLine2D.MoveNext();
                }
            }
            finally {
                rcdLineNew3d.Batch.Update();
                rcdLine2D.Dispose();
                rcdLineNew3d.Dispose();
            }

            return line3Ddataset;
        }

        /// <summary>
        /// 将三维线数据集转换为二维线数据集
        /// </summary>
        /// <param name="line3dDataset">三维线数据集</param>
        /// <returns>二维线数据集</returns>
        public static DatasetVector ConvertLine3DTo2D(DatasetVector line3dDataset) {
            // Mirror of Convert3DPointTo2D for lines: a new memory datasource and a Line dataset
            // with the source's name. Each record gives one two-point 2D line built from the first
            // two vertices of the first part, so further vertices and parts are not carried over.
            DatasetVector line2DDataset = null;
            Datasource datasourceSrc = line3dDataset.Datasource;
            Datasource datasource = CreateMemoryDatasource(ApplicationHelper.GetWorkspace(), datasourceSrc.Alias, EngineType.UDB);
            DatasetVectorInfo datasetVectorInfo2D = new DatasetVectorInfo() {
                Name = line3dDataset.Name,
                Type = DatasetType.Line
            };
            line2DDataset = datasource.Datasets.Create(datasetVectorInfo2D);

            //三维线数据集的记录集，作为二维化的数据来源
            Recordset rcdLine3D = line3dDataset.Query("", CursorType.Static);
            FieldInfos lineFieldInfos = line2DDataset.FieldInfos;
            GeoLine line2D = null;
            GeoLine3D line3D = null;
            //三维线字段信息
            FieldInfos lineFieldInfos3D = line3dDataset.FieldInfos;
            for (int afieldIndex = 0; afieldIndex < lineFieldInfos3D.Count; afieldIndex++) {
                if (!lineFieldInfos3D[afieldIndex].Name.ToUpper().StartsWith("SM"))
                    lineFieldInfos.Add(lineFieldInfos3D[afieldIndex].Clone());
            }
            Recordset rcdLine2D = line2DDataset.Query("", CursorType.Dynamic);
            Dictionary<string, object> attributesname2D = new Dictionary<string, object>();
            rcdLine2D.Batch.Begin();
            rcdLine3D.MoveFirst();
            while (!rcdLine3D.IsEOF) {
                line3D = rcdLine3D.GetGeometry() as GeoLine3D;

                //生成二维点
                Point2D startPoint = new Point2D(line3D[0][0].X, line3D[0][0].Y);
                Point2D endPoint = new Point2D(line3D[0][1].X, line3D[0][1].Y);
                Point2Ds point2Ds = new Point2Ds(new Point2D[] { startPoint, endPoint });
                line2D = new GeoLine(point2Ds);
                //拷贝源数据集的属性值到新的数据集
                attributesname2D.Clear();
                for (int ifieldindex = 0; ifieldindex < lineFieldInfos3D.Count; ifieldindex++) {
                    FieldInfo lineFieldInfo = lineFieldInfos3D[ifieldindex];
                    if (!lineFieldInfo.IsSystemField)
                        attributesname2D[lineFieldInfo.Name] = rcdLine3D.GetFieldValue(lineFieldInfo.Name);
                }
                rcdLine2D.AddNew(line2D, attributesname2D);
                line2D.Dispose();
                line3D.Dispose();
                rcdLine3D.MoveNext();
            }
            rcdLine2D.Batch.Update();
            rcdLine3D.Dispose();
            rcdLine2D.Dispose();

            return line2DDataset;
        }

        /// <summary>
        /// 二维几何对象转换为三维对象
        /// </summary>
        /// <param name="geometry">二维几何对象</param>
        /// <param name="z">高程值</param>
        /// <returns>三维几何对象</returns>
        public static Geometry3D Geometry2DTo3D(Geometry geometry, double z) {
            // Gives every vertex the same Z and keeps parts in their order. Points, lines and
            // regions are handled; any other type throws ArgumentOutOfRangeException. Circles and
            // rectangles are not converted here, whereas the scene overload below converts them.
            GeoRegion region = null;
            Geometry3D geometry3D = null;
            if (geometry is GeoRegion) {
                region = geometry as GeoRegion;
                GeoRegion3D region3D = new GeoRegion3D();
                for (int i = 0; i < region.PartCount; i++) {
                    Point3Ds point3Ds = new Point3Ds();
                    for (int j = 0; j < region[i].Count; j++) {
                        point3Ds.Add(new Point3D(region[i][j].X, region[i][j].Y, z));
                    }
                    region3D.AddPart(point3Ds);
                }
                geometry3D = region3D;
            }
            else if (geometry is GeoLine) {
                GeoLine geoLine = geometry as GeoLine;
                GeoLine3D geoLine3D = new GeoLine3D();
                for (int i = 0; i < geoLine.PartCount; i++) {
                    Point3Ds point3DS = new Point3Ds();
                    for (int j = 0; j < geoLine[i].Count; j++) {
                        point3DS.Add(new Point3D(geoLine[i][j].X, geoLine[i][j].Y, z));
                    }
                    geoLine3D.AddPart(point3DS);
                }
                geometry3D = geoLine3D;
            }
            else if (geometry is GeoPoint) {
                GeoPoint geoPoint = geometry as GeoPoint;
                geometry3D = new GeoPoint3D(geoPoint.X, geoPoint.Y, z);
            }
            else {
                throw new ArgumentOutOfRangeException("二维转三维只支持简单几何对象点/线/面。");
            }
            return geometry3D;
        }

        /// <summary>
        /// 二维转换为三维
        /// </summary>
        /// <param name="geometry">二维几何对象</param>
        /// <param name="scene">三维场景</param>
        /// <returns>三维几何对象</returns>
        public static Geometry3D Geometry2DTo3D(Geometry geometry, Scene scene) {
            // Order matters: a geometry that is already 3D is returned as the same object before
            // any 2D check. Regions, lines and points get Z from GetAltitude, and rectangles and
            // circles are turned into regions first. Other types return null rather than throwing.
            Geometry3D geometry3D = null;
            if (geometry is Geometry3D)
                geometry3D = geometry as Geometry3D;
            else if (geometry is GeoRegion)
                geometry3D = ConvertToRegion3D(scene, geometry as GeoRegion);
            else if (geometry is GeoLine)
                geometry3D = ConvertToLine3D(scene, geometry as GeoLine);
            else if (geometry is GeoPoint)
                geometry3D = ConvertToPoint3D(scene, geometry as GeoPoint);
            else if (geometry is GeoRectangle) {
                GeoRegion geoRegion = (geometry as GeoRectangle).ConvertToRegion();
                geometry3D = ConvertToRegion3D(scene, geoRegion);
            }
            else if (geometry is GeoCircle) {
                GeoCircle geoCircle = geometry as GeoCircle;
                GeoRegion geoRegion = null;
                //添加圆对象的转换
                PrjCoordSys geoCirclePrj = GetPrjCoordSys(geoCircle.Center);
                // On a globe, when the center lies in a zone, the radius is worked out in metres.
                // The center and a point radius units east are projected, and the distance between
                // them becomes the projected radius. A 100-segment circle is drawn in the
                // projected plane, and its points are unprojected. Near latitude 40, a radius of
                // 0.01 becomes roughly 850 metres. Otherwise the circle is segmented directly in
                // its own coordinates.
                if (scene.Type == SceneType.Globe && geoCirclePrj != null) {
                    Point2D geoCircleCenter = geoCircle.Center;
                    Point2D point2D = new Point2D(geoCircleCenter.X + geoCircle.Radius, geoCircleCenter.Y);
                    Point2Ds pointcircleCenter = new Point2Ds(new Point2D[] { geoCircleCenter, point2D });

                    CoordSysTranslator.Forward(pointcircleCenter, geoCirclePrj);
                    double dRadius = Math.Sqrt((pointcircleCenter[0].X - pointcircleCenter[1].X) * (pointcircleCenter[0].X - pointcircleCenter[1].X)
                        + (pointcircleCenter[0].Y - pointcircleCenter[1].Y) * (pointcircleCenter[0].Y - pointcircleCenter[1].Y));
                    GeoCircle geo = new GeoCircle(pointcircleCenter[0], dRadius);
                    geoRegion = geo.ConvertToRegion(100);
                    // The part is a copy of the region's points, so it is written back once
                    // unprojected.
                    Point2Ds regionPoints = geoRegion[0];
                    CoordSysTranslator.Inverse(regionPoints, geoCirclePrj);
                    geoRegion[0] = regionPoints;
                }
                else {
                    geoRegion = geoCircle.ConvertToRegion(100);
                }

                // Both branches end in a 2D region whose vertices receive Z from GetAltitude
                // through ConvertToRegion3D.
                geometry3D = ConvertToRegion3D(scene, geoRegion);
            }
            return geometry3D;
        }

        /// <summary>
        /// 二维转三维
        /// </summary>
        /// <param name="geometry">二维几何对象</param>
        /// <param name="scene">三维场景</param>
        /// <param name="height">高程值(默认为0)</param>
        /// <returns>三维几何对象</returns>
        public static Geometry3D Geometry2DTo3D(Geometry geometry, Scene scene, double height) {
            // Each vertex's Z is GetElevation, which is scene.GetHeight at its X and Y, plus the
            // height offset. Ground at 50 with height 10 gives 60. Types other than point, line
            // and region throw.
            GeoRegion region = null;
            Geometry3D geometry3D = null;
            double dElevation = 0;
            if (geometry is GeoRegion) {
                region = geometry as GeoRegion;
                GeoRegion3D region3D = new GeoRegion3D();
                for (int i = 0; i < region.PartCount; i++) {
                    Point3Ds point3DS = new Point3Ds();
                    for (int j = 0; j < region[i].Count; j++) {
                        // The 0 passed as Z only builds the Point3D argument, because GetElevation
                        // reads X and Y alone.
                        dElevation = GetElevation(new Point3D(region[i][j].X, region[i][j].Y, 0), scene) + height;
                        point3DS.Add(new Point3D(region[i][j].X, region[i][j].Y, dElevation));
                    }
                    region3D.AddPart(point3DS);
                }
                geometry3D = region3D;
            }
            else if (geometry is GeoLine) {
                GeoLine geoLine = geometry as GeoLine;
                GeoLine3D geoLine3D = new GeoLine3D();
                for (int i = 0; i < geoLine.PartCount; i++) {
                    Point3Ds point3DS = new Point3Ds();
                    for (int j = 0; j < geoLine[i].Count; j++) {
                        dElevation = GetElevation(new Point3D(geoLine[i][j].X, geoLine[i][j].Y, 0), scene) + height;
                        point3DS.Add(new Point3D(geoLine[i][j].X, geoLine[i][j].Y, dElevation));
                    }
                    geoLine3D.AddPart(point3DS);
                }
                geometry3D = geoLine3D;
            }
            else if (geometry is GeoPoint) {
                GeoPoint geoPoint = geometry as GeoPoint;
                dElevation = GetElevation(new Point3D(geoPoint.X, geoPoint.Y, 0), scene) + height;
                geometry3D = new GeoPoint3D(geoPoint.X, geoPoint.Y, dElevation);
            }
            else {
                throw new ArgumentOutOfRangeException("二维转三维只支持简单几何对象点/线/面。");
            }
            return geometry3D;
        }

        /// <summary>
        /// 根据DataGrid获得高度二维转三维
        /// </summary>
        /// <param name="geometry">二维几何对象</param>
        /// <param name="dataGrid">表示栅格数据集的对象，是栅格数据集提供的极其重要的数据来源之一。</param>
        /// <returns>三维几何对象</returns>
        public static Geometry3D Geometry2DTo3D(Geometry geometry, DatasetGrid dataGrid) {
            // Z is read from the grid cell under each vertex. A value at or below NoValue, or any
            // exception from the lookup, makes the vertex reuse the Z of the previous vertex in
            // the same part. The first vertex of a part falls back to 0. Cell values 12, NoValue,
            // 15 give Z values 12, 12 and 15. Other types return null.
            GeoRegion region = null;
            Geometry3D geometry3D = null;
            double dElevation = 0;
            if (geometry is GeoRegion) {
                region = geometry as GeoRegion;
                GeoRegion3D region3D = new GeoRegion3D();
                for (int i = 0; i < region.PartCount; i++) {
                    Point3Ds point3DS = new Point3Ds();
                    for (int j = 0; j < region[i].Count; j++) {
                        dElevation = 0;
                        try {
                            Point2D point = region[i][j];
                            // XYToGrid turns the vertex into a column and row, and GetValue reads
                            // that cell.
                            System.Drawing.Point gridLocation = dataGrid.XYToGrid(point);
                            dElevation = dataGrid.GetValue(gridLocation.X, gridLocation.Y);
                            if (dElevation <= dataGrid.NoValue) {
                                if (point3DS.Count > 0) {
                                    dElevation = point3DS[point3DS.Count - 1].Z;
                                }
                                else {
                                    dElevation = 0;
                                }
                            }
                        }
                        catch (Exception) {
                            if (point3DS.Count > 0) dElevation = point3DS[point3DS.Count - 1].Z; else dElevation = 0;
                        }
                        point3DS.Add(new Point3D(region[i][j].X, region[i][j].Y, dElevation));
                    }
                    region3D.AddPart(point3DS);
                }
                geometry3D = region3D;
            }
            else if (geometry is GeoLine) {
                GeoLine geoLine = geometry as GeoLine;
                GeoLine3D geoLine3D = new GeoLine3D();
                for (int i = 0; i < geoLine.PartCount; i++) {
                    Point3Ds point3DS = new Point3Ds();
                    for (int j = 0; j < geoLine[i].Count; j++) {
                        dElevation = 0;
                        try {
                            System.Drawing.Point gridLocation = dataGrid.XYToGrid(geoLine[i][j]);
                            dElevation = dataGrid.GetValue(gridLocation.X, gridLocation.Y);
                            if (dElevation <= dataGrid.NoValue) {
                                if (point3DS.Count > 0) {
                                    dElevation = point3DS[point3DS.Count - 1].Z;
                                }
                                else {
                                    dElevation = 0;
                                }
                            }
                        }
                        catch (Exception) {
                            // In the line branch, dElevation was reset to 0 before the try, so a
                            // failing first vertex keeps 0 just as in the region branch.
                            if (point3DS.Count > 0) dElevation = point3DS[point3DS.Count - 1].Z;
                        }
                        point3DS.Add(new Point3D(geoLine[i][j].X, geoLine[i][j].Y, dElevation));
                    }
                    geoLine3D.AddPart(point3DS);
                }
                geometry3D = geoLine3D;
            }
            else if (geometry is GeoPoint) {
                GeoPoint geoPoint = geometry as GeoPoint;
                // The point branch has no try block and no NoValue comparison. A lookup exception
                // reaches the caller, and the cell value, whatever it is, becomes Z.
                System.Drawing.Point gridLocation = dataGrid.XYToGrid(geoPoint.InnerPoint);
                dElevation = dataGrid.GetValue(gridLocation.X, gridLocation.Y);

                geometry3D = new GeoPoint3D(geoPoint.X, geoPoint.Y, dElevation);
            }
            return geometry3D;
        }

        /// <summary>
        /// 二维转三维
        /// </summary>
        /// <param name="geometry">二维几何对象</param>
        /// <returns>三维几何对象</returns>
        public static Geometry3D Geometry2DTo3D(Geometry geometry) {
            // Has no elevation source. A point gets Z 0, and each part of a line or region goes
            // through Point2Ds.ToPoint3Ds. Other types throw.
            GeoRegion region = null;
            Geometry3D geometry3D = null;
            if (geometry is GeoRegion) {
                region = geometry as GeoRegion;
                GeoRegion3D region3D = new GeoRegion3D();
                for (int i = 0; i < region.PartCount; i++) {
                    region3D.AddPart(region[i].ToPoint3Ds());
                }
                geometry3D = region3D;
            }
            else if (geometry is GeoLine) {
                GeoLine geoLine = geometry as GeoLine;
                GeoLine3D geoLine3D = new GeoLine3D();
                for (int i = 0; i < geoLine.PartCount; i++) {
                    geoLine3D.AddPart(geoLine[i].ToPoint3Ds());
                }
                geometry3D = geoLine3D;
            }
            else if (geometry is GeoPoint) {
                GeoPoint geoPoint = geometry as GeoPoint;
                geometry3D = new GeoPoint3D(geoPoint.X, geoPoint.Y, 0);
            }
            else {
                throw new ArgumentOutOfRangeException("二维转三维只支持简单几何对象点/线/面。");
            }
            return geometry3D;
        }

        ///<summary>
        /// 将三维的几何对象转换为二维的几何对象
        ///</summary>
        ///<param name="geometry">三维的几何对象</param>
        ///<remarks>用于量算和分析</remarks>
        public static Geometry Geometry3DTo2D(Geometry3D geometry) {
            // Drops Z through ToPoint2Ds for each part and returns new objects without disposing
            // the input, unlike Get2DMetry, which disposes 3D lines and regions. Unsupported types
            // throw here, whereas Get2DMetry returns them unchanged.
            Geometry geometry2d = null;
            if (geometry is GeoRegion3D) {
                GeoRegion3D region3D = geometry as GeoRegion3D;
                GeoRegion region = new GeoRegion();
                for (int i = 0; i < region3D.PartCount; i++) {
                    region.AddPart(region3D[i].ToPoint2Ds());
                }
                geometry2d = region;
            }
            else if (geometry is GeoLine3D) {
                GeoLine3D geoLine3D = geometry as GeoLine3D;
                GeoLine geoLine = new GeoLine();
                for (int i = 0; i < geoLine3D.PartCount; i++) {
                    geoLine.AddPart(geoLine3D[i].ToPoint2Ds());
                }
                geometry2d = geoLine;
            }
            else if (geometry is GeoPoint3D) {
                GeoPoint3D geoPoint3D = geometry as GeoPoint3D;
                geometry2d = new GeoPoint(geoPoint3D.X, geoPoint3D.Y);
            }
            else {
                throw new ArgumentOutOfRangeException(" 三维转换为二维只支持简单几何对象点/线/面。");
            }
            return geometry2d;
        }

        #endregion

        #endregion
    }
}
