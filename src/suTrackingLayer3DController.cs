/*
 * Keeps a scene's tracking layer in step with a private list of tags. Incoming 2D and 3D
 * geometries are rebuilt as 3D points, lines or regions raised to a fixed height, then added to
 * the layer. Every Show overload ends in the four-argument form, which builds the 3D geometry,
 * picks or generates a tag, removes any item already under that tag, and adds the new item. Remove
 * and Clear take items off the layer by tag and drop the tags from the list, so the list is the
 * record of what this object added.
 */
using System;
using System.Collections.Generic;
using SuperMap.Data;
using SuperMap.Realspace;
using SuperMap.Realspace.SpatialAnalyst;
using SuperMap.Mapping;
using System.Collections;
using System.IO;
using System.Reflection;

namespace AlriLio.Utils.Supermap
{
    public class suTrackingLayer3DController:IDisposable
    {
        private GeoStyle3D mvarStyle = null;
        private ArrayList mvarTags = null;
        private Scene mvarScene = null;
        private bool mvarAlreadyDisposed = false;
        /// <summary>
        /// Height above ground used in two places: as the default style's bottom altitude and as
        /// the Z given to every converted 2D point or vertex.
        /// </summary>
        private double mvarZ = 1;


        public suTrackingLayer3DController(Scene scene)
        {
            mvarStyle = new GeoStyle3D();
            mvarStyle.MarkerAnchorPoint = new Point2D(0.5,1);
            mvarStyle.AltitudeMode = AltitudeMode.RELATIVETOGROUND;
            mvarStyle.BottomAltitude = mvarZ;//标注点在地面上方1m
            mvarTags = new ArrayList();
            // The marker image path is built from the directory of the executing assembly's code
            // base with the file-URI prefix removed, so the image must sit in a Resources folder
            // beside the assembly.
            string strAssemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", ""));
            mvarStyle.MarkerFile = strAssemblyDir + @"\Resources\Locate3D_48.png";
            mvarScene = scene;
        }


        /// <summary>
        /// Releases only the default style and the tag list, and leaves items already on the
        /// tracking layer in place, so call Clear first to empty the layer. A second call returns
        /// at once.
        /// </summary>
        public void Dispose()
        {
            if (mvarAlreadyDisposed) return;

            mvarStyle.Dispose();
            mvarTags = null;

            mvarAlreadyDisposed = true;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 设置新风格
        /// </summary>
        public GeoStyle3D Style
        {
            set
            {
                // Affects only the overloads that take no style. The previous style object is not
                // disposed here, and Dispose later disposes whichever style is current.
                mvarStyle = value;
            }
        }

        public void Show(Geometry oGeometry, string strTag)
        {
            Show(oGeometry, mvarStyle, strTag);
        }

        public void Show(Geometry oGeometry, bool bEnsureVisible)
        {
            Show(oGeometry, mvarStyle, "", bEnsureVisible);
        }
        
        public void Show(Geometry oGeometry, GeoStyle3D oStyle, string strTag)
        {
            Show(oGeometry, oStyle, strTag, false);
        }
        

        /// <summary>
        /// The input is copied into a new 3D geometry: a 3D input keeps only its inner point,
        /// points and models become a point at the fixed height, and lines and regions keep the
        /// vertices of their first part with Z set to that height. Line, region and 3D inputs are
        /// disposed once copied, so the caller must not use them afterwards; point and model inputs
        /// are left untouched.
        /// </summary>
        public void Show(Geometry oGeometry, GeoStyle3D oStyle, string strTag, bool bEnsureVisible)
        {
            string strGuid = "";
            if (oGeometry == null)
            {
                return;
            }
            Geometry3D oGeometry3D = null;
            if (oGeometry is Geometry3D)
            {
                Geometry3D gm = oGeometry as Geometry3D;
                oGeometry3D = new GeoPoint3D(gm.InnerPoint3D.X, gm.InnerPoint3D.Y, gm.InnerPoint3D.Z);
                gm.Dispose();
            }
            else if (oGeometry is GeoModel || oGeometry is GeoPoint)
            {
                oGeometry3D = new GeoPoint3D(oGeometry.InnerPoint.X, oGeometry.InnerPoint.Y, mvarZ);
            }
            else if (oGeometry is GeoRegion)
            {
                GeoRegion gr = oGeometry as GeoRegion;
                // Only part 0 is read, so a region with several parts is shown as its first ring
                // alone.
                Point2Ds oPoints2d = gr[0];
                Point3Ds oPoints3d = new Point3Ds();
                for (int i = 0; i < oPoints2d.Count; i++)
                {
                    Point3D oPoint3d = new Point3D();
                    oPoint3d.X = oPoints2d[i].X;
                    oPoint3d.Y = oPoints2d[i].Y;
                    oPoint3d.Z = mvarZ;
                    oPoints3d.Add(oPoint3d);
                }
                GeoRegion3D oGeoRegion3D = new GeoRegion3D();
                oGeoRegion3D.AddPart(oPoints3d);
                gr.Dispose();
                oGeometry3D = oGeoRegion3D;
            }
            else if (oGeometry is GeoLine)
            {
                GeoLine gl = oGeometry as GeoLine;
                Point2Ds oPoints2d = gl[0];
                Point3Ds oPoints3d = new Point3Ds();
                for (int i = 0; i < oPoints2d.Count; i++)
                {
                    Point3D oPoint3d = new Point3D();
                    oPoint3d.X = oPoints2d[i].X;
                    oPoint3d.Y = oPoints2d[i].Y;
                    oPoint3d.Z = mvarZ;
                    oPoints3d.Add(oPoint3d);
                }
                GeoLine3D oGeoLine3D = new GeoLine3D();
                oGeoLine3D.AddPart(oPoints3d);
                oGeometry3D = oGeoLine3D;
                gl.Dispose();
            }
            // A geometry type that matches none of the branches above is not shown.
            if (oGeometry3D == null)
            {
                return;
            }
            // A null or empty tag gets a fresh GUID with the hyphens stripped (32 hex digits).
            // Each such call therefore adds a new item that only Clear can reach later.
            if (null == strTag  ||  0 == strTag.Length )
            {
                strGuid = Guid.NewGuid().ToString();
                strGuid = strGuid.Replace("-", "");
            }
            else
            {
                strGuid = strTag;
            }
            // Reusing a tag replaces the earlier item, so one tag maps to at most one item on the
            // layer.
            if (mvarTags.Contains(strGuid))
            {
                Remove(strGuid);   
            }
            mvarTags.Add(strGuid);
            oGeometry3D.Style3D = oStyle;
            mvarScene.TrackingLayer.Add(oGeometry3D, strGuid);
        }

        public Geometry GetObjectEvent(object o, string strTag)
        {
            return GetObjectEvent(o.GetType().Name, strTag);
        }

        /// <summary>
        /// 获取事件对象
        /// </summary>
        /// <param name="objectName">哪个类型的事件</param>
        /// <returns>返回事件对象</returns>
        public Geometry GetObjectEvent(string objectName, string strTag)
        {
            try
            {
                // An empty or null tag returns null, and so does a tag that is not on the layer.
                if (!(strTag == null || strTag.Length <= 0))
                {
                    return mvarScene.TrackingLayer.Get(mvarScene.TrackingLayer.IndexOf(strTag));
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the short runtime type name of o as the tag, so it removes only an item shown under
        /// exactly that tag.
        /// </summary>
        public void Remove(object o)
        {
            Remove(o.GetType().Name);
        }

        /// <summary>
        /// The layer item is removed only when the tag is found on the layer. The tag is dropped
        /// from the list whether or not it was on the layer. Any exception is swallowed, leaving
        /// the layer and list as they were at that point.
        /// </summary>
        public void Remove(string objectName)
        {
            int nIndex = 0;
            try
            {
                nIndex = mvarScene.TrackingLayer.IndexOf(objectName);
                if (nIndex >= 0 ) mvarScene.TrackingLayer.Remove(nIndex);
                if (mvarTags.Contains(objectName))
                {
                    mvarTags.Remove(objectName);
                }


            }
            catch
            {
                return;
            }

        }

        public void Clear()
        {
            try
            {
                if (mvarTags.Count > 0)
                {
                    // The loop runs over a copy, because Remove changes mvarTags while it is
                    // being enumerated.
                    foreach (string strTag in mvarTags.ToArray())
                    {
                        Remove(strTag);
                    }
                    // Each Remove has already taken its tag out. This also empties the list of any
                    // tag whose Remove returned early through its catch.
                    mvarTags.Clear();
                }
            }
            catch
            {
                return;
            }
        }

    }
}
