/*
 * Manages items drawn on a 2D map's tracking layer and records the tag of each item it adds, so
 * they can later be looked up, removed one by one or cleared together. Geometries, every record of
 * a selection, and text labels are given either a caller's style or a default built in the private
 * constructor. They are then added under a caller's tag or a fresh GUID. Adding under a tag
 * already recorded first removes the older item. The map must be supplied through the constructor
 * or the SuperMap setter before Show, Remove or Clear is called.
 */
using System;
using System.Collections.Generic;
using SuperMap.Data;
using SuperMap.Mapping;
using System.Collections;

namespace AlriLio.Utils.Supermap
{
    public class suTrackingLayerController:IDisposable
    {
        /// <summary>
        /// Default style, used when a Show overload has no style argument or is passed a null
        /// style.
        /// </summary>
        private GeoStyle mvarStyle = null;
        /// <summary>
        /// Tags added by this object, in insertion order. Clear works from this list.
        /// </summary>
        private ArrayList mvarTags = null;
        private Map mvarSuperMap = null;
        private bool mvarAlreadyDisposed = false;

        /// <summary>
        /// Private, so every instance gets these defaults through the public constructor's this()
        /// chain. The fill is yellow over red with an opacity rate of 20, markers are 50 by 50 with
        /// symbol 0, and outlines are red at width 1.
        /// </summary>
        private suTrackingLayerController()
        {
            mvarStyle = new GeoStyle();
            mvarStyle.MarkerSize = new Size2D(50, 50);
            mvarStyle.MarkerSymbolID = 0;
            mvarStyle.LineColor = System.Drawing.Color.Red;
            mvarStyle.LineWidth = 1;
            mvarStyle.FillForeColor = System.Drawing.Color.Yellow;
            mvarStyle.FillBackColor = System.Drawing.Color.Red;
            mvarStyle.FillSymbolID = 0;
            mvarStyle.FillBackOpaque = true;
            mvarStyle.FillOpaqueRate = 20;
            mvarTags = new ArrayList();
        }



        public suTrackingLayerController(Map axSuperMap): this()
        {
            mvarSuperMap = axSuperMap;
        }


        /// <summary>
        /// The finalizer passes false, so the map is not touched from the finalizer thread.
        /// </summary>
        ~suTrackingLayerController()
        {
            Dispose(false);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Only an explicit Dispose clears the items from the tracking layer. Both paths then drop
        /// the style, tag list and map, and the flag makes repeat calls return at once.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (mvarAlreadyDisposed) return;

            if (disposing) Clear();

            mvarStyle = null;
            mvarTags = null;
            mvarSuperMap = null;

            mvarAlreadyDisposed = true;
        }

        /// <summary>
        /// 设置MapControl对象
        /// </summary>
        public Map SuperMap
        {
            // Swapping the map does not move existing items, and the tag list still names items on
            // the old map. Clear before switching if those items should go.
            set
            {
                mvarSuperMap = value;
            }
        }

        /// <summary>
        /// 设置新风格
        /// </summary>
        public GeoStyle Style
        {
            // Affects only later Show calls that use the default style.
            set
            {
                mvarStyle = value;
            }
        }


        /// <summary>
        /// 显示一个对象
        /// </summary>
        /// <param name="o">显示的对象</param>
        /// <param name="oGeometry">图层对象</param>
        /// <param name="strTag">Tag标签</param>
        public void Show(object o, Geometry oGeometry, string strTag)
        {
            Show(o.GetType().Name, oGeometry, mvarStyle, strTag);
        }

        /// <summary>
        /// 显示一个对象
        /// </summary>
        /// <param name="o">显示的对象</param>
        /// <param name="oGeometry">图层对象</param>
        /// <param name="oStyle">风格</param>
        /// <param name="strTag">Tag标签</param>
        public void Show(object o, Geometry oGeometry, GeoStyle oStyle, string strTag)
        {
            Show(o.GetType().Name, oGeometry, oStyle, strTag);
        }



        /// <summary>
        /// 显示一个跟踪图层
        /// </summary>
        /// <param name="objectName">图层名称</param>
        /// <param name="oGeometry">图层对象</param>
        public void Show(string objectName, Geometry oGeometry, string strTag)
        {
            Show(objectName, oGeometry, mvarStyle, strTag);
        }

        /// <summary>
        /// 显示一个跟踪图层
        /// </summary>
        /// <param name="objectName">图层名称</param>
        /// <param name="oGeometry">图层对象</param>
        public void Show(string objectName, Geometry oGeometry, bool bEnsureVisible)
        {
            // Passes an empty tag, so a GUID is generated and the caller has no tag to look the
            // item up by later.
            Show(objectName, oGeometry, mvarStyle, "", bEnsureVisible);
        }

        /// <summary>
        /// 显示一个跟踪图层
        /// </summary>
        /// <param name="objectName">图层名称</param>
        /// <param name="oGeometry">图层对象</param>
        /// <param name="oStyle">风格</param>
        /// <param name="strTag">Tag标签</param>
        public void Show(string objectName, Geometry oGeometry, GeoStyle oStyle, string strTag)
        {
            Show(objectName, oGeometry, oStyle, strTag, false);
        }

        /// <summary>
        /// 显示一个跟踪图层
        /// </summary>
        /// <param name="objectName">图层名称</param>
        /// <param name="oGeometry">图层对象</param>
        /// <param name="oStyle">风格</param>
        public void Show(string objectName, Geometry oGeometry, GeoStyle oStyle, string strTag, bool bEnsureVisible)
        {
            // Steps run in this order: choose the tag, remove any old item with that tag, bring
            // the map to the geometry if asked, set the style, add the item, record the tag. The
            // style is written onto the caller's own geometry object.
            string strGuid = "";
            try
            {
                if (oGeometry == null)
                {
                    return;
                }
                if (null == strTag || 0 == strTag.Length)
                {
                    strGuid = Guid.NewGuid().ToString();
                    strGuid = strGuid.Replace("-", "");
                }
                else
                {
                    strGuid = strTag;
                }
                if (mvarTags.Contains(strGuid))
                {
                    Remove(strGuid);
                }
                // With bEnsureVisible set, the map is asked to bring the geometry into view and is
                // redrawn before the item is added. Without it nothing is refreshed here, so the
                // caller may need to refresh the map to see the new item.
                if (bEnsureVisible)
                {
                    mvarSuperMap.EnsureVisible(oGeometry, 4 );
                    mvarSuperMap.Refresh();
                }


                if (oStyle == null)
                {
                    oGeometry.Style = mvarStyle;
                }
                else
                {
                    oGeometry.Style = oStyle;
                }
                // Any failure here is swallowed. The tag is listed only once the add has happened.
                mvarSuperMap.TrackingLayer.Add(oGeometry, strGuid);
                mvarTags.Add(strGuid);


            }
            catch
            {
                return;
            }
        }

        /// <summary>
        /// Each record of the selection becomes its own item with a freshly generated tag, so these
        /// items can only be taken off again through Clear. Exceptions reach the caller, and the
        /// map is refreshed once after the loop rather than once per record.
        /// </summary>
        public void Show(string objectName, Selection oSelection, GeoStyle oStyle)
        {
            Recordset oRst = null;
            Geometry oGeometry = null;
            string strGuid = "";
            try
            {
                if (oSelection == null || oSelection.Count == 0)
                {
                    return;
                }
                oRst = oSelection.ToRecordset();
                oRst.MoveFirst();
                while (!oRst.IsEOF)
                {
                    strGuid = Guid.NewGuid().ToString();
                    strGuid = strGuid.Replace("-", "");
                    // A fresh GUID is not expected to be in the list already; the check only keeps
                    // the one-item-per-tag rule.
                    if (mvarTags.Contains(strGuid))
                    {
                        Remove(strGuid);
                    }
                    mvarTags.Add(strGuid);
                    oGeometry = oRst.GetGeometry();


                    if (oStyle == null)
                    {
                        oGeometry.Style = mvarStyle;
                        mvarSuperMap.TrackingLayer.Add(oGeometry, strGuid);
                    }
                    else
                    {
                        oGeometry.Style = oStyle;
                        mvarSuperMap.TrackingLayer.Add(oGeometry, strGuid);
                    }
                    oRst.MoveNext();
                }

                mvarSuperMap.Refresh();


            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs whether the loop finishes or throws, so any recordset obtained from
                // ToRecordset is released.
                if (oRst != null) oRst.Dispose();
            }
        }


        /// <summary>
        /// 在指定位置添加文本标注
        /// </summary>
        /// <param name="objectName">名称</param>
        /// <param name="oPoint">位置</param>
        /// <param name="strText">显示的文本</param>
        /// <param name="oStyle">风格</param>
        /// <param name="strTag">Tag标签</param>
        public void ShowTextAtPosition(string objectName, Point2D oPoint, string strText, GeoStyle oStyle, string strTag)
        {
            // Builds a one-part text geometry at the given point with a fixed look: bold blue
            // outlined text on an opaque white background, aligned top-centre, with a fixed size
            // of 40 by 40. The oStyle or the default style is set as the geometry style as well,
            // and the map is refreshed right after the add. Any failure is swallowed, so the label
            // may simply not appear.
            string strGuid = "";
            try
            {
                if (null == strTag || 0 == strTag.Length)
                {
                    strGuid = Guid.NewGuid().ToString();
                    strGuid = strGuid.Replace("-", "");
                }
                else
                {
                    strGuid = strTag;
                }
                if (mvarTags.Contains(strGuid))
                {
                    Remove(strGuid);
                }


                GeoText oGeoText = new GeoText();
                TextPart oTextPart = new TextPart();
                TextStyle oTextStyle = new TextStyle();
                oTextStyle.ForeColor = System.Drawing.Color.Blue;
                oTextStyle.BackColor = System.Drawing.Color.White;
                oTextStyle.Bold = true;
                oTextStyle.Outline = true;
                oTextStyle.BackOpaque = true;
                oTextStyle.Alignment = TextAlignment.TopCenter;
                oTextStyle.IsSizeFixed = true;
                oTextStyle.FontHeight = 40;
                oTextStyle.FontWidth = 40;
                oTextPart.X = oPoint.X;
                oTextPart.Y = oPoint.Y;
                oTextPart.Text = strText;
                // The text is emptied first, so after AddPart it holds exactly the one part.
                oGeoText.SetEmpty();
                oGeoText.AddPart(oTextPart);
                oGeoText.TextStyle = oTextStyle;
                if (oStyle == null)
                {
                    oGeoText.Style = mvarStyle;
                    mvarSuperMap.TrackingLayer.Add(oGeoText, strGuid);
                }
                else
                {
                    oGeoText.Style = oStyle;
                    mvarSuperMap.TrackingLayer.Add(oGeoText, strGuid);
                }
                mvarTags.Add(strGuid);
                mvarSuperMap.Refresh();


            }
            catch
            {
                return;
            }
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
            // Finds the item's index by tag and fetches the geometry at that index. A null or
            // empty tag returns null at once, and any exception during the lookup also returns
            // null.
            Geometry currEvent = null;
            int nIndex = 0;
            try
            {
                if (!(strTag == null || strTag.Length <= 0))
                {
                    nIndex = mvarSuperMap.TrackingLayer.IndexOf(strTag);
                    currEvent = mvarSuperMap.TrackingLayer.Get(nIndex);
                    return currEvent;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        public void Remove(object o)
        {
            // The tag removed is the short runtime type name of o. For example, an instance of a
            // class named Foo removes the item tagged "Foo".
            Remove(o.GetType().Name);
        }

        /// <summary>
        /// 根据ObjectName删除图层对象
        /// </summary>
        /// <param name="objectName">图层名称</param>
        public void Remove(string objectName)
        {
            // A tag not on the layer gives a negative index, so the layer is left alone, yet the
            // tag is still dropped from the list if present. Exceptions are swallowed.
            int nIndex = 0;
            try
            {
                nIndex = mvarSuperMap.TrackingLayer.IndexOf(objectName);
                if (nIndex >= 0) mvarSuperMap.TrackingLayer.Remove(nIndex);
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

        /// <summary>
        /// 清空整个事件对象数组
        /// </summary>
        public void Clear()
        {
            try
            {
                if (mvarTags.Count > 0)
                {
                    // Walks a snapshot array because each Remove takes its tag out of mvarTags.
                    // The Clear that follows also drops any tag whose Remove hit an exception
                    // before reaching the list.
                    foreach (string strTag in mvarTags.ToArray())
                    {
                        Remove(strTag);
                    }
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
