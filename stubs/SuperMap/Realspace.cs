// Stand-in for the GIS component suite's 3D globe (SuperMap.Realspace) and its projection image
// (SuperMap.Realspace.SpatialAnalyst), written from the library's callers. A plain scene that renders
// nothing: it keeps its camera (flights end at once), its layers and a tracking layer, turns pixels
// into globe points linearly around the camera, and samples terrain and surface heights from two
// grids that the caller may set.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using SuperMap.Data;

namespace SuperMap.Realspace
{
    public enum SceneType { Globe, Flat }

    public struct Camera
    {
        public double Longitude { get; set; }
        public double Latitude { get; set; }
        public double Altitude { get; set; }
        public double Heading { get; set; }
        public double Tilt { get; set; }
        public AltitudeMode AltitudeMode { get; set; }
    }

    public class TrackingLayer3D : SuperMap.Mapping.TrackingLayer { }

    public class Layer3DSettingVector
    {
        public GeoStyle3D Style { get; set; }
    }

    public class Theme3DLabel
    {
        public string LabelExpression { get; set; }
        public TextStyle UniformStyle { get; set; }
    }

    public class Layer3DDataset
    {
        internal Layer3DDataset(string name) { Name = name; }

        public string Name { get; private set; }

        public void UpdateData() { }
    }

    public class Layer3Ds
    {
        private readonly List<Layer3DDataset> items = new List<Layer3DDataset>();

        public Layer3DDataset Add(Dataset dataset, Layer3DSettingVector setting, bool addToHead)
        {
            return Add(dataset, setting, addToHead, dataset.Name + "@" + dataset.Datasource.Alias);
        }

        public Layer3DDataset Add(Dataset dataset, Layer3DSettingVector setting, bool addToHead, string layerName)
        {
            return Add(new Layer3DDataset(layerName), addToHead);
        }

        public Layer3DDataset Add(Dataset dataset, Theme3DLabel theme, bool addToHead, string layerName)
        {
            return Add(new Layer3DDataset(layerName), addToHead);
        }

        private Layer3DDataset Add(Layer3DDataset layer, bool addToHead)
        {
            items.Insert(addToHead ? 0 : items.Count, layer);
            return layer;
        }

        public bool Contains(string layerName) { return items.Any(l => l.Name == layerName); }

        public bool Remove(string layerName) { return items.RemoveAll(l => l.Name == layerName) > 0; }
    }

    public class Scene
    {
        private readonly System.Windows.Forms.Control owner;

        internal Scene(System.Windows.Forms.Control owner)
        {
            this.owner = owner;
            Camera = new Camera { Altitude = 1000 };
            CameraFOV = 60;
            Layers = new Layer3Ds();
            TrackingLayer = new TrackingLayer3D();
        }

        public event SuperMap.UI.SceneClosedEventHandler Closed;

        public Camera Camera { get; set; }
        public SceneType Type { get; set; }
        public double CameraFOV { get; set; }
        public bool IsFirstPersonView { get; set; }
        public Layer3Ds Layers { get; private set; }
        public TrackingLayer3D TrackingLayer { get; private set; }

        /// <summary>Input: the terrain heights that GetAltitude samples.</summary>
        public DatasetGrid TerrainGrid { get; set; }

        /// <summary>Input: the surface heights (terrain and what stands on it) that GetHeight samples.</summary>
        public DatasetGrid SurfaceGrid { get; set; }

        public void Fly(Camera camera, int milliseconds) { Camera = camera; }
        public void Fly(Camera camera, int milliseconds, bool wait) { Camera = camera; }
        public void StopFly() { }
        public void Refresh() { }

        /// <summary>Turns the heading by the angle, in degrees.</summary>
        public void Roll(Point2D center, double angle)
        {
            var camera = Camera;
            camera.Heading = ((camera.Heading + angle) % 360 + 360) % 360;
            Camera = camera;
        }

        /// <summary>Changes the tilt by the angle, in degrees.</summary>
        public void Pitch(double angle)
        {
            var camera = Camera;
            camera.Tilt += angle;
            Camera = camera;
        }

        /// <summary>The globe point under the pixel, Point3D.Empty off the globe.</summary>
        public Point3D PixelToGlobe(Point pixel)
        {
            int width = Math.Max(1, owner.Width), height = Math.Max(1, owner.Height);
            double degreesPerPixel = Camera.Altitude / PrjCoordSys.MetresPerDegree / width;
            double longitude = Camera.Longitude + (pixel.X - width / 2.0) * degreesPerPixel;
            double latitude = Camera.Latitude + (height / 2.0 - pixel.Y) * degreesPerPixel;
            if (Math.Abs(longitude) > 180 || Math.Abs(latitude) > 90) return Point3D.Empty;
            return new Point3D(longitude, latitude, GetAltitude(longitude, latitude));
        }

        public double GetAltitude(double x, double y) { return Sample(TerrainGrid, x, y); }
        public double GetHeight(double x, double y) { return Sample(SurfaceGrid, x, y); }

        private static double Sample(DatasetGrid grid, double x, double y)
        {
            if (grid == null) return 0;
            try
            {
                var cell = grid.XYToGrid(new Point2D(x, y));
                double value = grid.GetValue(cell.X, cell.Y);
                return value <= grid.NoValue ? 0 : value;
            }
            catch (IndexOutOfRangeException)
            {
                return 0;
            }
        }

        internal void Close()
        {
            if (Closed != null) Closed(this, EventArgs.Empty);
        }
    }
}

namespace SuperMap.Realspace.SpatialAnalyst
{
    /// <summary>An image projected into the scene; it keeps the latest frame set.</summary>
    public class ProjectionImage : IDisposable
    {
        private readonly object gate = new object();
        private Bitmap image;

        public ProjectionImage(Scene scene) { }

        public Point3D Position { get; set; }
        public double Heading { get; set; }
        public double Pitch { get; set; }
        public double VerticalFov { get; set; }
        public double HorizontalFov { get; set; }

        /// <summary>A copy of the latest frame, or null.</summary>
        public Bitmap Image
        {
            get { lock (gate) return image == null ? null : new Bitmap(image); }
        }

        public void Build() { }

        public void SetImage(Bitmap frame)
        {
            lock (gate)
            {
                if (image != null) image.Dispose();
                image = new Bitmap(frame);
            }
        }

        public void Dispose()
        {
            lock (gate)
            {
                if (image != null) image.Dispose();
                image = null;
            }
        }
    }
}
