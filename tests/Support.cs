using System;
using System.Collections.Generic;
using System.Linq;
using BindingFlags = System.Reflection.BindingFlags;
using System.Windows.Forms;
using SuperMap.Data;
using SuperMap.Mapping;

// The WinForms controls and timers of the tests share one UI thread.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AlriLio.Utils.Supermap.Tests
{
    internal static class Support
    {
        /// <summary>Runs this thread's WinForms timers until the condition holds or the time is up.</summary>
        public static bool PumpUntil(Func<bool> done, int milliseconds = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(2);
            }
            return true;
        }

        public static void Pump(int milliseconds) { PumpUntil(() => false, milliseconds); }

        /// <summary>
        /// Runs the owner's animation timer (a private field) to its end and gives what the tracking
        /// layer held after each tick.
        /// </summary>
        public static List<string> Frames(object owner, string timerField, TrackingLayer layer, int milliseconds = 15000)
        {
            var timer = (Timer)owner.GetType().GetField(timerField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
            var frames = new List<string>();
            timer.Tick += (s, e) => frames.Add(Describe(layer));
            if (!PumpUntil(() => !timer.Enabled, milliseconds)) throw new TimeoutException("the animation did not stop");
            return frames;
        }

        /// <summary>Each item of the layer: its type, a circle's radius, its line colour.</summary>
        public static string Describe(TrackingLayer layer)
        {
            return string.Join(",", Enumerable.Range(0, layer.Count).Select(i => layer.Get(i)).Select(g =>
                g.GetType().Name + (g is GeoCircle ? "(" + ((GeoCircle)g).Radius + ")" : "")
                + (g.Style != null ? "/" + g.Style.LineColor.Name : "")));
        }

        public static Point2Ds Points(params double[] xy)
        {
            var points = new Point2Ds();
            for (int i = 0; i < xy.Length; i += 2) points.Add(new Point2D(xy[i], xy[i + 1]));
            return points;
        }

        public static GeoLine Line(params double[] xy) { return new GeoLine(Points(xy)); }

        public static GeoRegion Region(params double[] xy)
        {
            var region = new GeoRegion();
            region.AddPart(Points(xy));
            return region;
        }

        /// <summary>A memory datasource with one vector dataset and its records: a geometry and values each.</summary>
        public static DatasetVector Dataset(Workspace workspace, string name, DatasetType type, FieldInfo[] fields, params object[][] records)
        {
            Datasource datasource = suSuperMap.CreateMemoryDatasource(workspace, "mem");
            DatasetVector dataset = datasource.Datasets.Create(new DatasetVectorInfo { Name = name, Type = type });
            foreach (var field in fields) dataset.FieldInfos.Add(field);
            Recordset recordset = dataset.Query("", CursorType.Dynamic);
            foreach (var record in records)
            {
                var values = new Dictionary<string, object>();
                for (int i = 1; i < record.Length; i++) values[fields[i - 1].Name] = record[i];
                recordset.AddNew((Geometry)record[0], values);
            }
            return dataset;
        }
    }
}
