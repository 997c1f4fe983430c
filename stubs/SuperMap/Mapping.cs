// Stand-in for the GIS component suite's 2D map (SuperMap.Mapping), written from the library's
// callers. A plain map that draws nothing: it keeps its view (centre, scale, bounds), its layers with
// their selections, and a tracking layer of tagged geometries that a caller can read back.
using System.Collections.Generic;
using System.Linq;
using SuperMap.Data;

namespace SuperMap.Mapping
{
    /// <summary>Tagged geometries; Add stores a copy. The scene's tracking layer is one too.</summary>
    public class TrackingLayer
    {
        private readonly List<KeyValuePair<string, Geometry>> items = new List<KeyValuePair<string, Geometry>>();

        public int Count { get { return items.Count; } }

        public int Add(Geometry geometry, string tag)
        {
            items.Add(new KeyValuePair<string, Geometry>(tag, geometry.Clone()));
            return items.Count - 1;
        }

        /// <summary>The first index of the tag, or -1.</summary>
        public int IndexOf(string tag) { return items.FindIndex(i => i.Key == tag); }

        /// <summary>Throws on an index out of range.</summary>
        public Geometry Get(int index) { return items[index].Value; }

        /// <summary>Throws on an index out of range.</summary>
        public bool Remove(int index)
        {
            items.RemoveAt(index);
            return true;
        }

        public void Clear() { items.Clear(); }
    }

    public class Selection
    {
        private readonly DatasetVector dataset;
        private readonly List<int> ids = new List<int>();

        internal Selection(DatasetVector dataset) { this.dataset = dataset; }

        public int Count { get { return ids.Count; } }

        /// <summary>Selects the record with this SmID.</summary>
        public int Add(int smId)
        {
            ids.Add(smId);
            return ids.Count - 1;
        }

        public void Clear() { ids.Clear(); }

        public Recordset ToRecordset()
        {
            return new Recordset(dataset, dataset.Table.Select("", "SmID").Where(r => ids.Contains((int)r["SmID"])));
        }
    }

    public class Layer
    {
        internal Layer(Dataset dataset)
        {
            Dataset = dataset;
            Name = dataset.Name + "@" + dataset.Datasource.Alias;
            if (dataset is DatasetVector) Selection = new Selection((DatasetVector)dataset);
        }

        public string Name { get; private set; }
        public Dataset Dataset { get; private set; }
        public Selection Selection { get; private set; }
    }

    public class Layers
    {
        private readonly List<Layer> items = new List<Layer>();

        /// <summary>The layer of this name, or null.</summary>
        public Layer this[string name] { get { return items.FirstOrDefault(l => l.Name == name); } }

        public Layer Add(Dataset dataset, bool addToHead)
        {
            var layer = new Layer(dataset);
            items.Insert(addToHead ? 0 : items.Count, layer);
            return layer;
        }

        internal IEnumerable<Layer> All { get { return items; } }
    }

    public class Map
    {
        public Map()
        {
            TrackingLayer = new TrackingLayer();
            Layers = new Layers();
            PrjCoordSys = new PrjCoordSys(PrjCoordSysType.EarthLongitudeLatitude);
            ViewBounds = new Rectangle2D(new Point2D(-180, -90), new Point2D(180, 90));
            Scale = 1e-5;
        }

        public TrackingLayer TrackingLayer { get; private set; }
        public Layers Layers { get; private set; }
        public PrjCoordSys PrjCoordSys { get; private set; }
        public double Scale { get; set; }
        public Rectangle2D ViewBounds { get; private set; }

        /// <summary>Setting the centre moves the view bounds with it.</summary>
        public Point2D Center
        {
            get { return ViewBounds.Center; }
            set
            {
                var size = new Size2D(ViewBounds.Width, ViewBounds.Height);
                ViewBounds = new Rectangle2D(new Point2D(value.X - size.Width / 2, value.Y - size.Height / 2), size);
            }
        }

        /// <summary>Centres the view on the geometry.</summary>
        public void EnsureVisible(Geometry geometry, int ratio) { Center = geometry.Bounds.Center; }

        /// <summary>The non-empty selections of the layers.</summary>
        public Selection[] FindSelection(bool isOnlyVisible)
        {
            return Layers.All.Where(l => l.Selection != null && l.Selection.Count > 0).Select(l => l.Selection).ToArray();
        }

        public void Refresh() { }
        public void RefreshTrackingLayer() { }
    }
}
