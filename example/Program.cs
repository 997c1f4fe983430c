/*
 * Runs the library end to end on a form that is never shown. It initialises ApplicationHelper with
 * a new workspace and the form, then creates a memory datasource that holds a point dataset of
 * three cities. It reads the points back through suSuperMap.GetDataset, sends each one through
 * suPrjCoordSys to pick a zone and project into it, and passes all of them to
 * suSuperMap.GetDistance. Last, it adds the dataset to the map so suShowEffact can highlight two
 * of its records.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlriLio.Utils.Supermap;
using SuperMap.Data;
using SuperMap.UI;

namespace AlriLio.Utils.Supermap.Example
{
    /// <summary>
    /// A form with a map and a scene, a memory datasource with a few cities, and what the library
    /// computes from them.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var form = new Form { Text = "AlriLio.Utils.Supermap" };
            var mapControl = new MapControl { Dock = DockStyle.Left, Width = 400 };
            var sceneControl = new SceneControl { Dock = DockStyle.Fill };
            // WinForms docks controls in reverse order of addition, so adding the Fill control
            // first lets the map take its 400 pixels on the left and the scene fill the rest; in
            // the other order the scene would cover the whole form.
            form.Controls.Add(sceneControl);
            form.Controls.Add(mapControl);

            var workspace = new Workspace();
            ApplicationHelper.Inistial(workspace, () => form);
            Console.WriteLine("AppId: " + ApplicationHelper.AppSystemId);

            Datasource datasource = suSuperMap.CreateMemoryDatasource(workspace, "example");
            string name = suSuperMap.GenerateValidDatasetName(datasource, "cities 2024");
            DatasetVector cities = datasource.Datasets.Create(new DatasetVectorInfo { Name = name, Type = DatasetType.Point });
            cities.FieldInfos.Add(new FieldInfo("Name", FieldType.Text));
            Recordset records = cities.Query("", CursorType.Dynamic);
            records.AddNew(new GeoPoint(116.39, 39.91), new Dictionary<string, object> { { "Name", "Beijing" } });
            records.AddNew(new GeoPoint(121.47, 31.23), new Dictionary<string, object> { { "Name", "Shanghai" } });
            records.AddNew(new GeoPoint(104.07, 30.67), new Dictionary<string, object> { { "Name", "Chengdu" } });

            // The lookup key joins the dataset name and the alias of its datasource with '@'.
            string datasetName = name + "@" + datasource.Alias;
            var dataset = (DatasetVector)suSuperMap.GetDataset(datasetName);
            Recordset all = dataset.Query("", CursorType.Static);
            var points = new Point2Ds();
            for (all.MoveFirst(); !all.IsEOF; all.MoveNext())
            {
                Point2D point = all.GetGeometry().InnerPoint;
                points.Add(point);
                PrjCoordSys zone = suPrjCoordSys.GetPrjCoordSys(point);
                Point2D projected = suPrjCoordSys.PointForward(zone, point);
                Console.WriteLine("{0} ({1}, {2}) in {3}: {4:F1} m E, {5:F1} m N", all.GetStringValue("Name"),
                    point.X, point.Y, zone.Type, projected.X, projected.Y);
            }
            Console.WriteLine("Route through the cities: {0:F0} m", suSuperMap.GetDistance(points));
            Console.WriteLine(suPrjCoordSys.GetProjInfo(suPrjCoordSys.GetPrjCoordSys(points[0])));

            mapControl.Map.Layers.Add(dataset, true);
            // The IDs are SmID values passed as strings; the records were added as Beijing,
            // Shanghai and Chengdu, so if IDs count from 1 these two are Beijing and Chengdu.
            suShowEffact.ShowHighLight(new[] { "1", "3" }, datasetName, mapControl.Map);
            Console.WriteLine("Marks on the tracking layer after highlighting SmID 1 and 3: " + mapControl.Map.TrackingLayer.Count);
            form.Dispose();
        }
    }
}
