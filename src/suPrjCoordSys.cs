/*
 * Converts between geographic degree coordinates and spherical Mercator metres, and turns SuperMap
 * projection objects and enum values into readable Chinese text. The scalar pair
 * CoordsConvertFromJWToMKT and CoordsConvertFromMKTToJW hold the formulas. The Forward and Inverse
 * overloads wrap them for single points, then for GeoLine and GeoRegion geometries part by part.
 * PointForward and PointInverse instead hand a point to the library's CoordSysTranslator with a
 * caller-supplied projection, and GetPrjCoordSys picks a Gauss-Kruger zone from a longitude. All
 * members are static, and the only shared state is the constants, which nothing here reassigns.
 */
using System;
using System.Text;
using SuperMap.Data;

namespace AlriLio.Utils.Supermap
{
    /// <summary>
    /// Every method is static and reads only the constants below, so calls need no setup and may
    /// come in any order.
    /// </summary>
    public class suPrjCoordSys
    {
        /// <summary>
        /// 弧度常量PI/360
        /// </summary>
        private static double M_PI_360 = 0.008726646259971648;
        /// <summary>
        /// 常量360/PI
        /// </summary>
        private static double M_PI_360_RECIPROCAL = 114.59155902616465;
        /// <summary>
        /// 常量值R
        /// </summary>
        private static double M_R = 6378137.0;
        /// <summary>
        /// 常量值R*PI/180
        /// </summary>
        private static double M_R_PI_180 = 111319.49079327357;
        /// <summary>
        /// 常量值180/(R*PI)
        /// </summary>
        private static double M_R_PI_180_RECIPROCAL = 8.983152841195214E-06;
        /// <summary>
        /// Creates an instance with no state.
        /// </summary>
        public suPrjCoordSys()
        {
        }
        /// <summary> 获取坐标系统参数信息
        /// 获取坐标系统参数信息
        /// </summary>
        /// <param name="osmPrjCoorSys"></param>
        /// <returns></returns>
        public static string GetProjInfo(PrjCoordSys osmPrjCoorSys)
        {
            // Each entry is a label, a tab and a value. AppendLine follows every entry except the
            // last, so the returned text has no trailing newline.
            StringBuilder sCoordInfo = new StringBuilder("");
            PrjCoordSysType OsmPrjCoordSysType = osmPrjCoorSys.Type;
            // The NonEarth note is appended, but execution continues. Whatever GeoCoordSys returns
            // decides whether more lines follow the note.
            if (OsmPrjCoordSysType == PrjCoordSysType.NonEarth)
            {
                sCoordInfo.Append("平面坐标系无投影参数");
            }
            PrjParameter osmPrjCoordSysPar = osmPrjCoorSys.PrjParameter;
            GeoCoordSys osmGeoCoordSys = osmPrjCoorSys.GeoCoordSys;
            // With a null geographic system, the result is just the NonEarth note or an empty
            // string.
            if (osmGeoCoordSys != null)
            {
                GeoDatum osmGeoDatum = osmGeoCoordSys.GeoDatum;
                GeoSpheroid osmGeoSpheroid = osmGeoDatum.GeoSpheroid;
                GeoPrimeMeridian osmGeoPrimeMeridian = osmGeoCoordSys.GeoPrimeMeridian;
                // Longitude/latitude systems list only datum, spheroid and prime meridian. Axis
                // and meridian use six decimals, while flattening uses default double formatting.
                if (OsmPrjCoordSysType == PrjCoordSysType.EarthLongitudeLatitude)
                {
                    sCoordInfo.Append("大地参照系\t" + osmGeoDatum.Name);
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("参考椭球体\t" + osmGeoSpheroid.Name);
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("椭球长轴\t" + osmGeoSpheroid.Axis.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("椭球扁率\t" + osmGeoSpheroid.Flatten);
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("本初子午线\t" + osmGeoPrimeMeridian.LongitudeValue.ToString("f6"));
                }
                else
                {
                    // Substring(6) keeps the projection enum name from its seventh character on. A
                    // name of exactly six characters yields an empty value, and a shorter one
                    // makes Substring throw ArgumentOutOfRangeException.
                    sCoordInfo.Append("投影方式\t" + osmPrjCoorSys.Projection.ToString().Substring(6));
                    sCoordInfo.AppendLine();

                    // Every projection parameter is printed whether or not the projection uses it,
                    // each fixed to six decimals.
                    sCoordInfo.Append("中央经线\t" + osmPrjCoordSysPar.CentralMeridian.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("原点纬线\t" + osmPrjCoordSysPar.CentralParallel.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("标准纬线(1)\t" + osmPrjCoordSysPar.StandardParallel1.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("标准纬线(2)\t" + osmPrjCoordSysPar.StandardParallel2.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("水平偏移量\t" + osmPrjCoordSysPar.FalseEasting.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("垂直偏移量\t" + osmPrjCoordSysPar.FalseNorthing.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("比例因子\t" + osmPrjCoordSysPar.ScaleFactor.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("方位角\t\t" + osmPrjCoordSysPar.Azimuth.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("第一点经线\t" + osmPrjCoordSysPar.FirstPointLongitude.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("第二点经线\t" + osmPrjCoordSysPar.SecondPointLongitude.ToString("f6"));
                    sCoordInfo.AppendLine();

                    // The geographic block repeats the longitude/latitude listing, preceded by the
                    // geographic system's name.
                    sCoordInfo.Append("地理坐标系\t" + osmGeoCoordSys.Name);
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("大地参照系\t" + osmGeoDatum.Name);
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("参考椭球体\t" + osmGeoSpheroid.Name);
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("椭球长轴\t" + osmGeoSpheroid.Axis.ToString("f6"));
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("椭球扁率\t" + osmGeoSpheroid.Flatten);
                    sCoordInfo.AppendLine();

                    sCoordInfo.Append("本初子午线\t" + osmGeoPrimeMeridian.LongitudeValue.ToString("f6"));
                }
            }
            return sCoordInfo.ToString();
        }
        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <param name="seUnit">单位类型</param>
        /// <returns>单位名称</returns>
        public static string GetUnit(Unit seUnit)
        {
            // The switch has no default, so any unit not listed returns this empty string.
            string strName = "";
            switch (seUnit)
            {
                case Unit.Degree:
                    strName = "度";
                    break;
                case Unit.Second:
                    strName = "秒";
                    break;
                case Unit.Minute:
                    strName = "分";
                    break;
                case Unit.Radian:
                    strName = "弧度";
                    break;
                case Unit.Foot:
                    strName = "英尺";
                    break;
                case Unit.Inch:
                    strName = "英寸";
                    break;
                case Unit.Yard:
                    strName = "码";
                    break;
                case Unit.Mile:
                    strName = "英里";
                    break;
                case Unit.Millimeter:
                    strName = "毫米";
                    break;
                case Unit.Centimeter:
                    strName = "厘米";
                    break;
                case Unit.Decimeter:
                    strName = "分米";
                    break;
                case Unit.Meter:
                    strName = "米";
                    break;
                case Unit.Kilometer:
                    strName = "千米";
                    break;
            }
            return strName;
        }
        /// <summary>
        ///获取坐标系统类型 
        /// </summary>
        /// <param name="coordType">系统投影类型</param>
        public static string GetPJType(PrjCoordSysType coordType)
        {
            string sTypeName;
            // Only three types get specific labels. Every other value, each Gauss-Kruger zone
            // included, falls to the predefined label.
            switch (coordType)
            {
                case PrjCoordSysType.UserDefined:
                    sTypeName = "投影坐标系----用户自定义";
                    break;
                case PrjCoordSysType.NonEarth:
                    sTypeName = "普通平面坐标系";
                    break;
                case PrjCoordSysType.EarthLongitudeLatitude:
                    sTypeName = "经纬坐标系";
                    break;
                default:
                    sTypeName = "投影坐标系----系统预定义";
                    break;
            }
            return sTypeName;
        }

        /// <summary> 墨卡托平面坐标与度坐标的转换
        /// 墨卡托平面坐标转换为度
        /// </summary>
        /// <param name="x">X坐标</param>
        /// <param name="y">Y坐标</param>
        /// <returns></returns>
        public static double[] CoordsConvertFromMKTToJW(double x, double y)
        {
            double dLo;
            double dLa;
            // Longitude is linear in x, computed as x divided by R*PI/180. For example, x =
            // 20037508.34 gives about 180.
            dLo = x * M_R_PI_180_RECIPROCAL;
            // This inverts the Mercator y formula: latitude = 2*atan(e^(y/R)) in degrees, minus
            // 90, where 360/PI merges the doubling with the radian-to-degree step. For y = 0,
            // atan(1) = PI/4, and times 360/PI that is 90, so the result is 90 - 90 = 0.
            dLa = Math.Atan(Math.Exp(y / M_R)) * M_PI_360_RECIPROCAL - 90D;
            // The array holds longitude at index 0 and latitude at index 1.
            double[] p={dLo,dLa};
            return p;
          
        }
/// <summary>
/// 度坐标转换为墨卡托平面坐标
/// </summary>
/// <param name="Longitude">X坐标</param>
/// <param name="Latitude">Y坐标</param>
/// <returns>平面坐标信息</returns>
        public static double[] CoordsConvertFromJWToMKT(double Longitude, double Latitude)
        {
            double dX;
            double dY;
            // Longitude 180 gives 180 * 111319.49 ≈ 20037508.34 metres.
            dX = Longitude * M_R_PI_180;
            // y = R * ln(tan(PI/4 + lat/2)), written here as (90+lat)*PI/360. Latitude 0 gives
            // tan(PI/4) = 1 and ln 1 = 0. Latitude -90 makes the tangent exactly 0, so Math.Log
            // returns negative infinity; near +90 the value grows very large.
            dY = Math.Log(Math.Tan((90D + Latitude) * M_PI_360)) * M_R;
            double[] p = { dX, dY };
            return p;
          
        }
        /// <summary> 利用CoordSysTranslator由平面坐标转换为地理坐标
        /// 利用CoordSysTranslator由平面坐标转换为地理坐标
        /// </summary>
        /// <param name="prjCoordSys"></param>
        /// <param name="point"></param>
        public static Point2D PointInverse(PrjCoordSys prjCoordSys,Point2D point)
        {
           
            // The translator works on Point2Ds collections, so the point is wrapped in a
            // one-element collection and the converted point is read back from index 0.
            var sourcePnt2Ds = new Point2Ds { point };
            // prjCoordSys is the projection being inverted. A false return becomes a generic
            // Exception instead of handing back the input.
            if (CoordSysTranslator.Inverse(sourcePnt2Ds, prjCoordSys)) return sourcePnt2Ds[0];
            throw new Exception("投影坐标转地理坐标失败。");
            

        }
        /// <summary> 利用CoordSysTranslator由地理坐标转换为平面坐标
        /// 利用CoordSysTranslator由地理坐标转换为平面坐标
        /// </summary>
        /// <param name="prjCoordSys"></param>
        /// <param name="point"></param>
        public static Point2D PointForward(PrjCoordSys prjCoordSys, Point2D point)
        {
            
            var sourcePnt2Ds = new Point2Ds { point };
            // Same wrapping as PointInverse, projecting from geographic coordinates into
            // prjCoordSys. A false result throws.
            if (CoordSysTranslator.Forward(sourcePnt2Ds, prjCoordSys)) return sourcePnt2Ds[0];
            throw new Exception("地理坐标转投影坐标失败。");
           
        }

        /// <summary>
        /// 将传入的图层度坐标  转换为米坐标
        /// </summary>
        /// <param name="dLongitude">度</param>
        /// <param name="dLatitude">度</param>
        /// <returns></returns>
        public static Point2D Forward(double dLongitude, double dLatitude)
        {
            // This uses the fixed spherical formulas with radius 6378137, not any PrjCoordSys, so
            // the result is always Mercator metres on that sphere.
            var p = CoordsConvertFromJWToMKT(dLongitude, dLatitude);
            double dX = p[0];
            double dY = p[1];

            return new Point2D(dX, dY);
        }

        /// <summary> 地理坐标的转换(从度到平面坐标)
        /// 地理坐标的转换(从度到平面坐标)
        /// </summary>
        /// <param name="line"></param>
        public static GeoLine Forward(GeoLine line)
        {
            // A null line yields an empty GeoLine rather than null.
            var line2 = new GeoLine();
            if (line != null)
            {
                for (int t = 0; t < line.PartCount; t++)
                {
                    // Each converted point is written back into the Point2Ds obtained from
                    // line[t], and that collection becomes a part of the new line. Part and point
                    // order are kept.
                    var point2Ds = line[t];
                    for (int n = 0; n < point2Ds.Count; n++)
                    {
                        point2Ds[n] = Forward(point2Ds[n].X, point2Ds[n].Y);
                    }
                    line2.AddPart(point2Ds);

                }
               
            }
            return line2;
        }
        /// <summary> 地理坐标的转换(从度到平面坐标)
        /// 地理坐标的转换(从度到平面坐标)
        /// </summary>
        /// <param name="region"></param>
        public static GeoRegion Forward(GeoRegion region)
        {
            // A null region yields an empty GeoRegion rather than null.
            var region2 = new GeoRegion();
            if (region != null)
            {
                for (int t = 0; t < region.PartCount; t++)
                {
                    Point2Ds point2Ds = region[t];
                    // A fresh collection is filled for each part, so the points read from
                    // region[t] are not assigned to. Ring and point order are kept.
                    var pt = new Point2Ds();
                    for (int n = 0; n < point2Ds.Count; n++)
                    {
                        pt.Add(Forward(point2Ds[n].X, point2Ds[n].Y));
                    }
                    region2.AddPart(pt);
                    
                }
                
            }
            return region2;
        }
        /// <summary>
        /// 将地图上的平面坐标反算成度坐标
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <returns>点坐标</returns>
        public static Point2D Inverse(double x, double y)
        {
            var p = CoordsConvertFromMKTToJW(x, y);
            double dX = p[0];
            double dY = p[1];
            return new Point2D(dX, dY);
        }

        /// <summary> 地理坐标的反向转换(从平面到度)
        /// 地理坐标的反向转换(从平面到度)
        /// </summary>
        /// <param name="line"></param>
        public static GeoLine Inverse(GeoLine line)
        {
            // A null line yields an empty GeoLine, mirroring Forward(GeoLine) with the inverse
            // formula.
            var line2 = new GeoLine();
            if (line != null)
            {
                for (int t = 0; t < line.PartCount; t++)
                {
                    // Converted degree points are written back into the Point2Ds obtained from
                    // line[t] before it is added to the new line.
                    Point2Ds point2Ds = line[t];
                    for (int n = 0; n < point2Ds.Count; n++)
                    {
                        point2Ds[n] = Inverse(point2Ds[n].X, point2Ds[n].Y);
                    }
                    line2.AddPart(point2Ds);

                }
               
            }
            return line2;
        }
        /// <summary> 地理坐标的反向转换(从平面到度)
        /// 地理坐标的反向转换(从平面到度)
        /// </summary>
        /// <param name="region"></param>
        public static GeoRegion Inverse(GeoRegion region)
        {
            // A null region yields an empty GeoRegion.
            var region2 = new GeoRegion();
            if (region != null)
            {
                for (int t = 0; t < region.PartCount; t++)
                {
                    Point2Ds point2Ds = region[t];
                    // Each part gets a new collection of inverse-converted points in the same
                    // order.
                    var pt = new Point2Ds();
                    for (int n = 0; n < point2Ds.Count; n++)
                    {
                        pt.Add(Inverse(point2Ds[n].X, point2Ds[n].Y));
                    }
                    region2.AddPart(pt);
                    
                }
                
            }
            return region2;
        }
        /// <summary>
        /// 根据要转换的经度计算经图投影坐标系统
        /// </summary>
        /// <param name="point">进行投影的坐标</param>
        /// <returns>投影坐标系统</returns>
        /// <remarks></remarks>
        public static PrjCoordSys GetPrjCoordSys(Point2D point)
        {
            // 72 -- 78 
            if (72D <= point.X && point.X <= 78D)
            {
                // X is read as longitude in degrees and tested against 6-degree bands in ascending
                // order with inclusive bounds, so a shared edge such as 78 matches the earlier
                // band (zone 13). For example, X = 116.4 fails the first seven tests and returns
                // zone 20. Y is never examined.
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone13);
            }
            // 78 -- 84
            if (78D <= point.X && point.X <= 84D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone14);
            }
            // 84 -- 90
            if (84D <= point.X && point.X <= 90D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone15);
            }
            // 90 -- 96
            if (90D <= point.X && point.X <= 96D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone16);
            }
            // 96 -- 102
            if (96D <= point.X && point.X <= 102D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone17);
            }
            // 102 -- 108
            if (102D <= point.X && point.X <= 108D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone18);
            }
            // 108 -- 114
            if (108D <= point.X && point.X <= 114D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone19);
            }
            // 114 -- 120
            if (114D <= point.X && point.X <= 120D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone20);
            }
            // 120 -- 126
            if (120D <= point.X && point.X <= 126D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone21);
            }
            // 126 -- 132
            if (126D <= point.X && point.X <= 132D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone22);
            }
            // 132 -- 138
            if (132D <= point.X && point.X <= 138D)
            {
                return new PrjCoordSys(PrjCoordSysType.GaussKruger_Zone23);
            }

            // Longitudes below 72, above 138, or NaN fail every comparison and reach this null, so
            // callers must handle a missing system.
            return null;
        }
    }
}
