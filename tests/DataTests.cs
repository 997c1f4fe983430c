/*
 * Checks the workspace and dataset helpers. These cover ApplicationHelper holding the workspace
 * and active form, creating datasources, naming datasources and datasets uniquely, and finding
 * datasets by a name@datasource string. They also cover reading typed field values from a
 * recordset with defaults, converting point and line datasets between 2D and 3D with heights taken
 * from fields, and finding the direction of the road nearest a point. ApplicationHelper's state is
 * static, so tests that read it call Inistial first with their own workspace.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SuperMap.Data;
using Xunit;
using static AlriLio.Utils.Supermap.Tests.Support;

namespace AlriLio.Utils.Supermap.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Each record gives the geometry first and then values for H, N, S and T in this order;
        /// read by index, H is at 1 through T at 4.
        /// </summary>
        private static readonly FieldInfo[] Fields =
        {
            new FieldInfo("H", FieldType.Double), new FieldInfo("N", FieldType.Int32),
            new FieldInfo("S", FieldType.Text), new FieldInfo("T", FieldType.DateTime)
        };

        /// <summary>
        /// Builds a point dataset named pts; when one already exists in the workspace, the name is
        /// taken, which is why Job12's pts target becomes pts_1.
        /// </summary>
        private static DatasetVector Points(Workspace workspace, params object[][] records)
        {
            return Dataset(workspace, "pts", DatasetType.Point, Fields, records);
        }

        [Fact]
        public void Job1_HoldsWorkspaceActiveFormAndApplicationId()
        {
            var workspace = new Workspace();
            using (var form = new Form())
            {
                // Inistial takes the form through a function, so GetActiveForm reports whatever
                // that function returns when asked; passing null makes GetActiveForm give null.
                ApplicationHelper.Inistial(workspace, () => form);
                Assert.Same(workspace, ApplicationHelper.GetWorkspace());
                Assert.Same(form, ApplicationHelper.GetActiveForm());
                Assert.Equal("AlriLio.Tests", ApplicationHelper.AppSystemId);
                ApplicationHelper.Inistial(workspace, null);
                Assert.Null(ApplicationHelper.GetActiveForm());
            }
        }

        [Fact]
        public void Job10_DatasourcesAndDatasetsByName()
        {
            var workspace = new Workspace();
            ApplicationHelper.Inistial(workspace, null);
            // The first memory datasource takes the alias mem. Asking for mem again gives mem_1,
            // and the next free name is then mem_2, so the suffix counts up until the name is
            // unused.
            Datasource memory = suSuperMap.CreateMemoryDatasource(workspace, "mem");
            Assert.Equal("mem_1", suSuperMap.CreateMemoryDatasource(workspace, "mem", EngineType.UDB).Alias);
            Assert.Equal("mem_2", suSuperMap.GetAvailableDatasourceName(workspace, "mem"));
            string file = Path.Combine(Path.GetTempPath(), "alrilio.udb");
            Assert.Equal("file", suSuperMap.CreateDatasource(workspace, "file", EngineType.UDB, file).Alias);

            // Characters not allowed in dataset names become underscores one for one: the
            // full-width brackets, the dot and the hyphen each give '_', so '）.' turns into '__'.
            string name = suSuperMap.GenerateValidDatasetName(memory, "道路（主干）.中心线-2024");
            Assert.Equal("道路_主干__中心线_2024", name);
            DatasetVector roads = memory.Datasets.Create(new DatasetVectorInfo { Name = name, Type = DatasetType.Line });
            // A name already in the datasource gets _1 appended.
            Assert.Equal(name + "_1", suSuperMap.GenerateValidDatasetName(memory, name));
            // The one-argument GetDataset uses the workspace stored by Inistial; an unknown
            // dataset in a known datasource gives null, not an exception.
            Assert.Same(roads, suSuperMap.GetDataset(name + "@mem"));
            Assert.Same(roads, suSuperMap.GetDataset(workspace, name + "@mem"));
            Assert.Null(suSuperMap.GetDataset(workspace, "none@mem"));
        }

        [Fact]
        public void GetDataset_WantsDatasetAtDatasourceAndAKnownDatasource()
        {
            var workspace = new Workspace();
            ApplicationHelper.Inistial(workspace, null);
            suSuperMap.CreateMemoryDatasource(workspace, "mem");
            // A name needs exactly one '@': none or two throw ArgumentException, and an empty name
            // or a null workspace throws ArgumentNullException.
            Assert.Throws<ArgumentException>(() => suSuperMap.GetDataset("pts"));
            Assert.Throws<ArgumentException>(() => suSuperMap.GetDataset(workspace, "pts@mem@x"));
            Assert.Throws<ArgumentNullException>(() => suSuperMap.GetDataset(""));
            Assert.Throws<ArgumentNullException>(() => suSuperMap.GetDataset(null, "pts@mem"));
            // An unknown datasource throws ArgumentException whose message names it, from both
            // overloads alike.
            Assert.Equal("获取数据源other失败。", Assert.Throws<ArgumentException>(() => suSuperMap.GetDataset("pts@other")).Message);
            Assert.Equal("获取数据源other失败。", Assert.Throws<ArgumentException>(() => suSuperMap.GetDataset(workspace, "pts@other")).Message);
            // Clearing the stored workspace makes the one-argument overload throw
            // ArgumentNullException even for a well-formed name.
            ApplicationHelper.Inistial(null, null);
            Assert.Throws<ArgumentNullException>(() => suSuperMap.GetDataset("pts@mem"));
        }

        [Fact]
        public void CreateDatasource_FailsForAMissingFolderAndGetLastErrorTellsWhy()
        {
            var workspace = new Workspace();
            string path = Path.Combine(Path.GetTempPath(), "no-such-folder", "a.udb");
            // A folder that does not exist makes creation throw a plain Exception with a fixed
            // message, while GetLastError keeps the detail, including the path.
            var error = Assert.Throws<Exception>(() => suSuperMap.CreateDatasource(workspace, "a", EngineType.UDB, path));
            Assert.Equal("创建数据源失败。", error.Message);
            Assert.Contains(path, suSuperMap.GetLastError());
            // An empty path, an empty alias and a null workspace are argument errors.
            Assert.Throws<ArgumentNullException>(() => suSuperMap.CreateDatasource(workspace, "a", EngineType.UDB, ""));
            Assert.Throws<ArgumentNullException>(() => suSuperMap.CreateMemoryDatasource(workspace, ""));
            Assert.Throws<ArgumentNullException>(() => suSuperMap.GetAvailableDatasourceName(null, "a"));
        }

        [Fact]
        public void Job11_ReadsTypedValuesByNameAndIndex()
        {
            // Typed reads go by field name or by index once MoveFirst has placed the cursor; name
            // lookup ignores case ('n' finds N).
            Recordset records = Points(new Workspace(), new object[] { new GeoPoint(1, 2), 12.5, 7, "east", new DateTime(2024, 5, 6) })
                .Query("", CursorType.Static);
            records.MoveFirst();
            Assert.Equal(12.5, records.GetDoubleValue("H"));
            Assert.Equal(7, records.GetInt32Value("n"));
            Assert.Equal("east", records.GetStringValue("S"));
            Assert.Equal(new DateTime(2024, 5, 6), records.GetDateTimeValue("T"));
            Assert.Equal(12.5, records.GetDoubleValue(1));
            Assert.Equal(7, records.GetInt32Value(2));
            Assert.Equal("east", records.GetStringValue(3));
            Assert.Equal(new DateTime(2024, 5, 6), records.GetDateTimeValue(4));
        }

        [Fact]
        public void RecordsetReaders_GiveDefaultsForMissingEmptyOrUnparsableValues()
        {
            // In this record H, N and T are null, and S holds text that parses as neither a number
            // nor a date.
            var dataset = Points(new Workspace(), new object[] { new GeoPoint(1, 2), null, null, "x", null });
            Recordset records = dataset.Query("", CursorType.Static);
            records.MoveFirst();
            // Each reader returns a default instead of throwing: 0 for numbers, an empty string
            // for text and null for dates. This holds whether the field is missing, empty-named,
            // null, unparsable or out of index range (5, -1, 9).
            Assert.Equal(0, records.GetDoubleValue("Missing"));
            Assert.Equal(0, records.GetInt32Value(""));
            Assert.Equal("", records.GetStringValue("Missing"));
            Assert.Null(records.GetDateTimeValue("Missing"));
            Assert.Equal(0, records.GetDoubleValue("H"));
            // A null Int32 value read as a string gives an empty string, not '0'.
            Assert.Equal("", records.GetStringValue("N"));
            Assert.Null(records.GetDateTimeValue("T"));
            Assert.Equal(0, records.GetDoubleValue("S"));
            Assert.Equal(0, records.GetInt32Value("S"));
            Assert.Null(records.GetDateTimeValue("S"));
            Assert.Equal(0, records.GetDoubleValue(5));
            Assert.Equal(0, records.GetInt32Value(-1));
            Assert.Equal("", records.GetStringValue(9));
            Assert.Null(records.GetDateTimeValue(9));
            // A query matching nothing, read without MoveFirst, still gives the empty-string
            // default.
            Recordset none = dataset.Query("SmID > 5", CursorType.Static);
            Assert.Equal("", none.GetStringValue("S"));
        }

        [Fact]
        public void Job12_ConvertsPointAndLineDatasetsBetween2DAnd3D()
        {
            var workspace = new Workspace();
            ApplicationHelper.Inistial(workspace, null);
            var points = Points(workspace, new object[] { new GeoPoint(1, 2), 30.5, 1, "a", null });
            // Each point's H value (30.5) becomes its Z and the other fields are copied; the name
            // pts is taken, so the new dataset is pts_1.
            DatasetVector points3D = suSuperMap.Convert2DPointTo3D(points, "H", "pts");
            Assert.Equal("pts_1", points3D.Name);
            Recordset records = points3D.Query("", CursorType.Static);
            Assert.Equal(30.5, ((GeoPoint3D)records.GetGeometry()).Z);
            Assert.Equal("a", records.GetStringValue("S"));
            // The 2D copy lands in a datasource aliased mem_1 and puts Z back into the H field.
            DatasetVector points2D = suSuperMap.Convert3DPointTo2D(points3D);
            Assert.Equal("mem_1", points2D.Datasource.Alias);
            records = points2D.Query("", CursorType.Static);
            Assert.Equal(2, ((GeoPoint)records.GetGeometry()).Y);
            Assert.Equal(30.5, records.GetDoubleValue("H"));

            var lineFields = new[] { new FieldInfo("Z0", FieldType.Double), new FieldInfo("Z1", FieldType.Double) };
            var lines = Dataset(workspace, "lines", DatasetType.Line, lineFields, new object[] { Line(0, 0, 5, 5), 1.0, 9.0 });
            // Z0 gives the first vertex its height and Z1 the second, so the line from (0,0) to
            // (5,5) gets heights 1 and 9.
            DatasetVector lines3D = suSuperMap.ConvertLineTo3D(lines, "lines3d", "Z0", "Z1");
            var line3D = (GeoLine3D)lines3D.Query("", CursorType.Static).GetGeometry();
            Assert.Equal(new[] { 1.0, 9 }, line3D[0].Select(p => p.Z));
            // Going back to 2D keeps X and Y along with the Z1 field.
            DatasetVector lines2D = suSuperMap.ConvertLine3DTo2D(lines3D);
            records = lines2D.Query("", CursorType.Static);
            Assert.Equal(5, ((GeoLine)records.GetGeometry())[0][1].X);
            Assert.Equal(9, records.GetDoubleValue("Z1"));
        }

        [Fact]
        public void Conversions_SkipRecordsWithoutElevationOrWithMoreThanTwoVertices()
        {
            var workspace = new Workspace();
            var points = Points(workspace, new object[] { new GeoPoint(1, 2), null, 1, "a", null }, new object[] { new GeoPoint(3, 4), 8.0, 2, "b", null });
            // A record whose elevation field is null is skipped, so only point b remains.
            Recordset records = suSuperMap.Convert2DPointTo3D(points, "H", "pts3d").Query("", CursorType.Static);
            Assert.Equal(1, records.RecordCount);
            Assert.Equal("b", records.GetStringValue("S"));
            var points2 = Points(workspace, new object[] { new GeoPoint(1, 2), 1.0, 1, "x", null });
            // A text field whose value is not a number throws FormatException here, unlike the
            // recordset readers, which give 0.
            Assert.Throws<FormatException>(() => suSuperMap.Convert2DPointTo3D(points2, "S", "pts3d"));

            var lineFields = new[] { new FieldInfo("Z0", FieldType.Double), new FieldInfo("Z1", FieldType.Double) };
            var lines = Dataset(workspace, "lines", DatasetType.Line, lineFields,
                new object[] { Line(0, 0, 5, 5, 6, 6), 1.0, 9.0 }, new object[] { Line(0, 0, 5, 5), null, 9.0 }, new object[] { Line(1, 1, 2, 2), 2.0, 3.0 });
            // Only the third line survives: the first has three vertices and the second a null Z0.
            records = suSuperMap.ConvertLineTo3D(lines, "lines3d", "Z0", "Z1").Query("", CursorType.Static);
            Assert.Equal(1, records.RecordCount);
            Assert.Equal(2, records.GetDoubleValue("Z0"));
        }

        [Fact]
        public void Job13_AngleOfTheNearestRoad()
        {
            // Three roads, one drawn eastward, one drawn westward and one drawn northward; each
            // test point lies a few ten-thousandths of a degree off one of them.
            var roads = Dataset(new Workspace(), "roads", DatasetType.Line, new FieldInfo[0],
                new object[] { Line(116.30, 39.90, 116.31, 39.90) }, new object[] { Line(116.41, 39.95, 116.40, 39.95) },
                new object[] { Line(116.50, 39.80, 116.50, 39.81) });
            // The angle is the direction in which the road is drawn, counterclockwise from east:
            // east 0, west 180, north 90. With no road within radius 100, 380 is expected.
            Assert.Equal(0, suSuperMap.ComputeAlongRoadAngle(roads, new Point2D(116.305, 39.9004), 100), 6);
            Assert.Equal(180, suSuperMap.ComputeAlongRoadAngle(roads, new Point2D(116.405, 39.9496), 100), 6);
            Assert.Equal(90, suSuperMap.ComputeAlongRoadAngle(roads, new Point2D(116.5003, 39.805), 100), 6);
            Assert.Equal(380, suSuperMap.ComputeAlongRoadAngle(roads, new Point2D(116.6, 39.6), 100));
        }

        [Fact]
        public void ComputeAlongRoadAngle_TakesTheNearestOfAllRoadsWithoutARadius()
        {
            var roads = Dataset(new Workspace(), "roads", DatasetType.Line, new FieldInfo[0],
                new object[] { Line(116.30, 39.90, 116.31, 39.90) }, new object[] { Line(116.50, 39.80, 116.50, 39.81, 116.51, 39.81) });
            // With radius 0 every road is a candidate, and the angle comes from the nearest
            // segment, not the whole line: near the bent road's first segment it is 90, near its
            // second 0.
            Assert.Equal(90, suSuperMap.ComputeAlongRoadAngle(roads, new Point2D(116.49, 39.802), 0), 6);
            Assert.Equal(0, suSuperMap.ComputeAlongRoadAngle(roads, new Point2D(116.505, 39.811), 0), 6);
        }
    }
}
