// Stand-in for the GIS component suite's styles (SuperMap.Data): property bags with the copy
// constructors that src/ calls; nothing is drawn with them.
using System;
using System.Drawing;

namespace SuperMap.Data
{
    public class GeoStyle : IDisposable
    {
        public GeoStyle() { }
        public GeoStyle(GeoStyle style) { CopyProperties(style, this); }

        /// <summary>Copies every property of a style bag onto another of its type.</summary>
        internal static void CopyProperties(object from, object to)
        {
            foreach (var property in from.GetType().GetProperties()) property.SetValue(to, property.GetValue(from));
        }

        public int MarkerSymbolID { get; set; }
        public Size2D MarkerSize { get; set; }
        public int LineSymbolID { get; set; }
        public Color LineColor { get; set; }
        public double LineWidth { get; set; }
        public int FillSymbolID { get; set; }
        public Color FillForeColor { get; set; }
        public Color FillBackColor { get; set; }
        public int FillOpaqueRate { get; set; }
        public bool FillBackOpaque { get; set; }

        /// <summary>
        /// Dispose does nothing in this stub because it holds no native object, whereas the
        /// library's styles free their underlying native object when disposed.
        /// </summary>
        public void Dispose() { }
    }

    public enum AltitudeMode { ClampToGround, RELATIVETOGROUND }

    public class GeoStyle3D : IDisposable
    {
        public GeoStyle3D() { }
        public GeoStyle3D(GeoStyle3D style) { GeoStyle.CopyProperties(style, this); }

        public Color LineColor { get; set; }
        public Color FillForeColor { get; set; }
        public Color MarkerColor { get; set; }
        public double MarkerSize { get; set; }
        public string MarkerFile { get; set; }
        public Point2D MarkerAnchorPoint { get; set; }
        public AltitudeMode AltitudeMode { get; set; }
        public double BottomAltitude { get; set; }

        public void Dispose() { }
    }

    public enum TextAlignment { TopCenter }

    public class TextStyle
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public bool Bold { get; set; }
        public bool Outline { get; set; }
        public bool BackOpaque { get; set; }
        public bool IsSizeFixed { get; set; }
        public double FontWidth { get; set; }
        public double FontHeight { get; set; }
        public TextAlignment Alignment { get; set; }
    }
}
