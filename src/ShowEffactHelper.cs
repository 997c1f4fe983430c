/*
 * Flashes one shape on a 2D map or 3D scene by redrawing a copy on the tracking layer, alternating
 * yellow and red. Each ShowGeometry overload clears an earlier flash, stores the target, a clone
 * of the shape and its own style, resets the counter to 20 and draws the first frame at once. A
 * 500 ms WinForms timer draws the later frames, and once the counter drops below zero it stops the
 * timer and removes the shape. Every instance tags its entries with its own GUID, so several
 * helpers on one layer never remove each other's shapes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SuperMap.UI;
using SuperMap.Mapping;
using SuperMap.Data;
using SuperMap.Realspace;

namespace AlriLio.Utils.Supermap
{
    /// <summary>
    /// 用于过对象呼吸闪烁的类
    /// </summary>
    public class ShowEffactHelper:IDisposable 
    {
        #region VariableFields

        /// <summary>
        /// A WinForms timer, so ticks run on the UI thread, as the map and scene calls here do.
        /// </summary>
        private Timer timer = null;
        /// <summary>
        /// Holds either a Map or a Scene; its runtime type picks the branch in timer_Tick.
        /// </summary>
        private object superMapObject = null;
        private Geometry oGeometry = null;
        private GeoStyle style = null;
        private GeoStyle3D style3D = null;
        /// <summary>
        /// Frames left to draw; its parity picks the colour.
        /// </summary>
        private int count = 20;
        private readonly string trackTag="";

        #endregion

        #region Properties

        /// <summary>
        /// The setters dispose the previous value, so each overload's new clone or style releases
        /// the one from the last call.
        /// </summary>
        private Geometry OGeometry 
        {
            get { return oGeometry; }
            set 
            {
                if (oGeometry != null) oGeometry.Dispose(); 
                oGeometry = value;
            }
        }

        private GeoStyle Style
        {
            get { return style; }
            set 
            {
                if (style != null) style.Dispose();
                style = value; 
            }
        }

        private GeoStyle3D Style3D
        {
            get { return style3D; }
            set 
            {
                if (style3D != null) style3D.Dispose();
                style3D = value; 
            }
        }

        #endregion

        /// <summary>
        /// 构造函数，该类供呼吸闪烁功能使用
        /// </summary>
        public ShowEffactHelper()
        {
            // Created disabled; ShowGeometry turns it on. After Dispose it is null, so the helper
            // cannot be used again.
            timer = new Timer(){Interval=500,Enabled=false};
            trackTag = Guid.NewGuid().ToString();
            timer.Tick+=new EventHandler(timer_Tick);
        }

        /// <summary>
        /// 显示呼吸闪烁，支持二三维
        /// </summary>
        /// <param name="map">地图</param>
        /// <param name="geometry">图元</param>
        public void ShowGeometry(Map map, Geometry geometry)
        {
            if (map == null||geometry == null) return;
            // A flash still running on another map or scene leaves it first.
            ClearTrackLayer();
            superMapObject = map;
            // The helper styles and later disposes its clone, not the caller's geometry.
            OGeometry = geometry.Clone();
            // Only line symbol and width are set here; timer_Tick writes the colours on every
            // frame.
            Style = new GeoStyle() 
            {
                LineSymbolID = 0,
                LineWidth = 0.4
            };
            // Turning the timer off and on restarts its interval, so the next tick comes a full
            // 500 ms after the frame drawn right away.
            timer.Enabled = false;
            count = 20;
            timer.Enabled = true;
            // Draws the first frame at once instead of waiting for the first tick.
            timer_Tick(null, null);
        }

        /// <summary>
        ///  显示呼吸闪烁，支持二三维
        /// </summary>
        public void ShowGeometry(Map map, Geometry geometry, GeoStyle geoStyle)
        {
            if (map == null || geometry == null || geoStyle == null) return;
            ClearTrackLayer();
            superMapObject = map;
            OGeometry = geometry.Clone();
            // A copy, so the colours written on each tick never change the caller's geoStyle.
            Style = new GeoStyle(geoStyle);
            timer.Enabled = false;
            count = 20;
            timer.Enabled = true;
            timer_Tick(null, null);
        }

        /// <summary>
        /// 显示呼吸闪烁，支持二三维
        /// </summary>
        public void ShowGeometry(Scene scene, Geometry geometry, GeoStyle3D geoStyle3D)
        {
            if (scene == null || geometry == null || geoStyle3D == null) return;
            ClearTrackLayer();
            superMapObject = scene;
            OGeometry = geometry.Clone();
            Style3D = new GeoStyle3D(geoStyle3D);
            timer.Enabled = false;
            count = 20;
            timer.Enabled = true;
            timer_Tick(null, null);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (OGeometry == null) return;
            if (superMapObject is Scene)
            {
                if (Style3D != null && OGeometry is Geometry3D)
                {
                    Geometry3D geometry3D = OGeometry as Geometry3D;
                    Scene scene = superMapObject as Scene;
                    // Trace: the first call lowers 20 to 19 (red), frames run through 0 (yellow),
                    // and the 21st call reaches -1 and clears, so the flash lasts about 10 s.
                    count--;
                    if (count < 0)
                    {
                        count = 20;
                        this.timer.Enabled = false;
                        ClearTrackLayer(scene,trackTag);
                    }
                    else
                    {
                        if (count % 2 == 0)
                        {
                            Style3D.LineColor = System.Drawing.Color.Yellow;
                            Style3D.FillForeColor = System.Drawing.Color.FromArgb(125, System.Drawing.Color.Yellow);
                            Style3D.MarkerColor = System.Drawing.Color.Yellow;
                        }
                        else
                        {
                            Style3D.LineColor = System.Drawing.Color.Red;
                            Style3D.FillForeColor = System.Drawing.Color.FromArgb(125, System.Drawing.Color.Red);
                            Style3D.MarkerColor = System.Drawing.Color.Red;
                        }

                        // The style is reassigned on every frame so the new colours reach the
                        // shape before it is re-added.
                        geometry3D.Style3D = Style3D;
                        AddTrackLayer(scene, geometry3D, trackTag);
                    }
                }
            }
            else if (superMapObject is Map)
            {
                if (Style != null && OGeometry != null)
                {
                    Map map = superMapObject as Map;
                    count--;
                    if (count < 0)
                    {
                        count = 20;
                        this.timer.Enabled = false;
                        ClearTrackLayer(map, trackTag);
                        // The map path refreshes after removal; the scene path does not.
                        map.RefreshTrackingLayer();
                    }
                    else
                    {
                        if (count % 2 == 0)
                        {
                            Style.LineColor = System.Drawing.Color.Yellow;
                            Style.FillForeColor = System.Drawing.Color.FromArgb(125, System.Drawing.Color.Yellow);
                        }
                        else
                        {
                            Style.LineColor = System.Drawing.Color.Red;
                            Style.FillForeColor = System.Drawing.Color.FromArgb(125, System.Drawing.Color.Red);
                        }

                        OGeometry.Style = Style;
                        AddTrackLayer(map, OGeometry, trackTag);
                    }
 
                }
            }
        }

        private static void AddTrackLayer(Map map, Geometry geometry, string tag)
        {
            if (string.IsNullOrEmpty(tag)) return;
            // Removes any earlier frame with this tag first, so the layer holds at most one entry
            // per tag.
            ClearTrackLayer(map, tag);
            map.TrackingLayer.Add(geometry, tag);
            map.RefreshTrackingLayer();
            // Both the tracking layer and the whole map are refreshed so the new colour shows.
            map.Refresh(); 
        }

        private static void ClearTrackLayer(Map map, string tag) 
        {
            if (string.IsNullOrEmpty(tag)) return;
            // IndexOf finds a single entry and only that one is removed; the clear-before-add rule
            // keeps it the only one.
            int index = map.TrackingLayer.IndexOf(tag);
            if (index > -1) map.TrackingLayer.Remove(index);
        }

        private static void AddTrackLayer(Scene scene, Geometry geometry, string tag)
        {
            if (string.IsNullOrEmpty(tag)) return ;
            ClearTrackLayer(scene, tag);
            // Unlike the map version, the scene is not explicitly refreshed here.
            scene.TrackingLayer.Add(geometry, tag);
        }

        private static void ClearTrackLayer(Scene scene, string tag) 
        {
            if (string.IsNullOrEmpty(tag)) return;
            int index = scene.TrackingLayer.IndexOf(tag);
            if (index > -1) scene.TrackingLayer.Remove(index); 
        }

        /// <summary>
        /// Removes this helper's shape from the map or scene it flashes on.
        /// </summary>
        private void ClearTrackLayer()
        {
            // With no target yet, or after Dispose sets it to null, nothing is removed.
            if (superMapObject is Map)
            {
                ClearTrackLayer(superMapObject as Map, trackTag);
                (superMapObject as Map).RefreshTrackingLayer();
            }
            else if (superMapObject is Scene) ClearTrackLayer(superMapObject as Scene, trackTag);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // A frame still shown is removed before the map or scene is let go.
            ClearTrackLayer();
            // Dropping the target makes any later clear do nothing.
            superMapObject = null;
            if (style != null) 
            {
                style.Dispose(); style = null;
            }
            if (style3D != null)
            {
                style3D.Dispose(); style3D = null;
            }
            if (timer != null)
            {
                // The handler is detached and the timer stopped before it is disposed.
                timer.Tick-=new EventHandler(timer_Tick);
                timer.Enabled = false; timer.Dispose(); timer = null; 
            }
            if (oGeometry != null) 
            {
                // The clone is disposed last, after nothing can draw it any more.
                oGeometry.Dispose(); oGeometry = null; 
            }
        }
    }
}
