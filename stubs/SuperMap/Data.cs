// Stand-in for the GIS component suite's data engine (SuperMap.Data), written from the library's
// callers. Real and in memory: datasources and datasets by name, records of a vector dataset kept in
// a System.Data.DataTable (system field SmID, the user fields, the geometry), attribute filters
// evaluated by DataTable.Select, spatial intersection through NetTopologySuite. Nothing is written
// to disk; a file datasource only checks that its folder exists.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SuperMap.Data
{
    public enum EngineType { UDB }

    public class DatasourceConnectionInfo
    {
        public string Alias { get; set; }
        public string Server { get; set; }
        public EngineType EngineType { get; set; }
    }

    public class ErrorInfo
    {
        internal ErrorInfo(string message) { Message = message; }
        public string Message { get; private set; }
    }

    public static class Toolkit
    {
        private static readonly List<ErrorInfo> errors = new List<ErrorInfo>();

        /// <summary>The newest errors first.</summary>
        public static ErrorInfo[] GetLastErrors(int count)
        {
            lock (errors) return Enumerable.Reverse(errors).Take(count).ToArray();
        }

        internal static Exception Fail(string message)
        {
            lock (errors) errors.Add(new ErrorInfo(message));
            return new InvalidOperationException(message);
        }
    }

    public class Workspace
    {
        public Workspace() { Datasources = new Datasources(); }
        public Datasources Datasources { get; private set; }
    }

    public class Datasources
    {
        private readonly List<Datasource> items = new List<Datasource>();

        public Datasource this[string alias] { get { return items.FirstOrDefault(d => string.Equals(d.Alias, alias, StringComparison.OrdinalIgnoreCase)); } }

        public bool Contains(string alias) { return this[alias] != null; }

        /// <summary>":memory:" makes a memory datasource; any other server is a file whose folder must exist.</summary>
        public Datasource Create(DatasourceConnectionInfo info)
        {
            if (Contains(info.Alias)) throw Toolkit.Fail("数据源别名已存在：" + info.Alias);
            if (info.Server != ":memory:" && !Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(info.Server))))
                throw Toolkit.Fail("数据源路径不存在：" + info.Server);
            var datasource = new Datasource(info.Alias);
            items.Add(datasource);
            return datasource;
        }
    }

    public class Datasource
    {
        internal Datasource(string alias) { Alias = alias; Datasets = new Datasets(this); }
        public string Alias { get; private set; }
        public Datasets Datasets { get; private set; }
    }

    public enum DatasetType { Point, Line, Point3D, Line3D }

    public class DatasetVectorInfo
    {
        public string Name { get; set; }
        public DatasetType Type { get; set; }
    }

    public class Datasets
    {
        private readonly Datasource datasource;
        private readonly List<Dataset> items = new List<Dataset>();

        internal Datasets(Datasource datasource) { this.datasource = datasource; }

        public Dataset this[string name] { get { return items.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase)); } }

        /// <summary>A name is available when it starts with a letter or '_', holds only letters, digits and '_', and is not taken.</summary>
        public bool IsAvailableDatasetName(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, @"^[\p{L}_][\p{L}\p{N}_]*$") && this[name] == null;
        }

        public string GetAvailableDatasetName(string name)
        {
            string valid = Regex.Replace(name ?? "", @"[^\p{L}\p{N}_]", "_");
            if (valid.Length == 0 || char.IsDigit(valid[0])) valid = "_" + valid;
            string available = valid;
            for (int i = 1; !IsAvailableDatasetName(available); i++) available = valid + "_" + i;
            return available;
        }

        public DatasetVector Create(DatasetVectorInfo info)
        {
            if (!IsAvailableDatasetName(info.Name)) throw Toolkit.Fail("数据集名称不可用：" + info.Name);
            var dataset = new DatasetVector(info.Name, datasource);
            items.Add(dataset);
            return dataset;
        }
    }

    public abstract class Dataset
    {
        public string Name { get; protected set; }
        public Datasource Datasource { get; protected set; }
        public PrjCoordSys PrjCoordSys { get; protected set; }
    }

    public enum FieldType { Int32, Double, Text, DateTime }

    public class FieldInfo
    {
        private readonly FieldType type;

        public FieldInfo(string name, FieldType type) { Name = name; this.type = type; }

        public string Name { get; private set; }
        public bool IsSystemField { get { return Name.StartsWith("Sm", StringComparison.OrdinalIgnoreCase); } }
        public FieldInfo Clone() { return new FieldInfo(Name, type); }

        internal Type ClrType
        {
            get
            {
                switch (type)
                {
                    case FieldType.Int32: return typeof(int);
                    case FieldType.Double: return typeof(double);
                    case FieldType.DateTime: return typeof(DateTime);
                    default: return typeof(string);
                }
            }
        }
    }

    /// <summary>The fields of a vector dataset, SmID first; adding one adds a column to the records.</summary>
    public class FieldInfos
    {
        private readonly List<FieldInfo> items = new List<FieldInfo>();
        private readonly DataTable table;

        internal FieldInfos(DataTable table) { this.table = table; }

        public int Count { get { return items.Count; } }
        public FieldInfo this[int index] { get { return items[index]; } }

        public int IndexOf(string name) { return items.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)); }

        public int Add(FieldInfo fieldInfo)
        {
            table.Columns.Add(fieldInfo.Name, fieldInfo.ClrType);
            items.Add(fieldInfo);
            return items.Count - 1;
        }
    }

    public class DatasetVector : Dataset
    {
        internal const string GeometryColumn = "SmGeometry";
        internal readonly DataTable Table = new DataTable();
        private int nextId = 1;

        internal DatasetVector(string name, Datasource datasource)
        {
            Name = name;
            Datasource = datasource;
            PrjCoordSys = new PrjCoordSys(PrjCoordSysType.EarthLongitudeLatitude);
            Table.Columns.Add(GeometryColumn, typeof(Geometry));
            FieldInfos = new FieldInfos(Table);
            FieldInfos.Add(new FieldInfo("SmID", FieldType.Int32));
        }

        public FieldInfos FieldInfos { get; private set; }

        /// <summary>
        /// This stub ignores cursorType, so a Static recordset accepts AddNew here, while in
        /// SuperMap a static cursor is read-only.
        /// </summary>
        public Recordset Query(string attributeFilter, CursorType cursorType)
        {
            return new Recordset(this, Table.Select(attributeFilter, "SmID"));
        }

        public Recordset Query(QueryParameter parameter)
        {
            var rows = Table.Select(parameter.AttributeFilter ?? "", "SmID").AsEnumerable();
            if (parameter.SpatialQueryObject != null && parameter.SpatialQueryMode == SpatialQueryMode.Intersect)
            {
                var shape = parameter.SpatialQueryObject.ToNts();
                rows = rows.Where(r => r[GeometryColumn] is Geometry && ((Geometry)r[GeometryColumn]).ToNts().Intersects(shape));
            }
            return new Recordset(this, rows.ToArray());
        }

        internal DataRow Add(Geometry geometry, IDictionary<string, object> values)
        {
            var row = Table.NewRow();
            row["SmID"] = nextId++;
            row[GeometryColumn] = geometry == null ? null : geometry.Clone();
            foreach (var value in values) row[value.Key] = value.Value ?? DBNull.Value;
            Table.Rows.Add(row);
            return row;
        }
    }

    public enum CursorType { Static, Dynamic }

    public enum SpatialQueryMode { None, Intersect }

    public class QueryParameter
    {
        public string AttributeFilter { get; set; }
        public bool HasGeometry { get; set; }
        public SpatialQueryMode SpatialQueryMode { get; set; }
        public Geometry SpatialQueryObject { get; set; }
    }

    public class Recordset : IDisposable
    {
        private readonly DatasetVector dataset;
        private readonly List<DataRow> rows;
        private int position;

        internal Recordset(DatasetVector dataset, IEnumerable<DataRow> rows)
        {
            this.dataset = dataset;
            this.rows = rows.ToList();
            Batch = new BatchEditor(this);
        }

        public int RecordCount { get { return rows.Count; } }
        public bool IsEOF { get { return position >= rows.Count; } }
        public BatchEditor Batch { get; private set; }

        public bool MoveFirst() { position = 0; return !IsEOF; }
        public bool MoveNext() { position++; return !IsEOF; }

        public Geometry GetGeometry()
        {
            var geometry = rows[position][DatasetVector.GeometryColumn] as Geometry;
            return geometry == null ? null : geometry.Clone();
        }

        public int GetID() { return (int)rows[position]["SmID"]; }
        public FieldInfos GetFieldInfos() { return dataset.FieldInfos; }

        /// <summary>The value of the current record; null for an empty value.</summary>
        public object GetFieldValue(string name)
        {
            if (dataset.FieldInfos.IndexOf(name) < 0) throw new ArgumentException("字段不存在：" + name);
            var value = rows[position][name];
            return value == DBNull.Value ? null : value;
        }

        public object GetFieldValue(int index) { return GetFieldValue(dataset.FieldInfos[index].Name); }

        public bool AddNew(Geometry geometry, Dictionary<string, object> values)
        {
            if (Batch.IsEditing) Batch.Pending.Add(Tuple.Create(geometry == null ? null : geometry.Clone(), new Dictionary<string, object>(values)));
            else rows.Add(dataset.Add(geometry, values));
            return true;
        }

        /// <summary>
        /// The body is empty in this stub, while SuperMap's Recordset.Dispose releases the native
        /// recordset.
        /// </summary>
        public void Dispose() { }

        /// <summary>Holds the records added between Begin and Update.</summary>
        public class BatchEditor
        {
            private readonly Recordset recordset;
            internal readonly List<Tuple<Geometry, Dictionary<string, object>>> Pending = new List<Tuple<Geometry, Dictionary<string, object>>>();

            internal BatchEditor(Recordset recordset) { this.recordset = recordset; }

            internal bool IsEditing { get; private set; }

            public void Begin() { IsEditing = true; }

            public bool Update()
            {
                IsEditing = false;
                foreach (var record in Pending) recordset.rows.Add(recordset.dataset.Add(record.Item1, record.Item2));
                Pending.Clear();
                return true;
            }
        }
    }

    /// <summary>A grid of values over a rectangle: row 0 is the top. Made by the caller from its bounds and values.</summary>
    public class DatasetGrid : Dataset
    {
        private readonly Rectangle2D bounds;
        private readonly double[,] values;

        public DatasetGrid(string name, Rectangle2D bounds, double[,] values)
        {
            Name = name;
            this.bounds = bounds;
            this.values = values;
            NoValue = -9999;
        }

        public double NoValue { get; private set; }

        /// <summary>The column (X) and row (Y) of the cell that holds the point.</summary>
        public System.Drawing.Point XYToGrid(Point2D point)
        {
            int columns = values.GetLength(1), rowCount = values.GetLength(0);
            return new System.Drawing.Point(
                (int)Math.Floor((point.X - bounds.Left) / bounds.Width * columns),
                (int)Math.Floor((bounds.Top - point.Y) / bounds.Height * rowCount));
        }

        /// <summary>Throws outside the grid.</summary>
        public double GetValue(int column, int row) { return values[row, column]; }
    }
}
