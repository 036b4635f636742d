/*
 * Tests File > View Data end to end against the sample survey files. The constructor builds a
 * fresh configuration in a temp folder, adds holes H1 and H2 to a workspace project and hands the
 * manager to a new Program; FileData is expected to find its hole through that state. Each test
 * reads one or two files with FileData and checks either the parsed values, the rows and headers
 * of a table view, a graph's points and axes, or the lines of a saved report. The last tests drive
 * the save and options dialogs by setting their private controls and calling their handlers
 * through reflection, answering any modal form through Answering.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;
using GK_604_IRA.View.Dialog;
using GK_604_IRA.View.Graphs;
using GK_604_IRA.View.Reports;
using GK_604_IRA.View.Tables;
using GK_Lib.utils;
using Mooseworks.GI;
using Xunit;
using static Tests.TestApp;

namespace Tests.ViewData
{
    /// <summary>
    /// File > View Data: survey files (tests/data/ViewData) read by FileData, shown as tables and
    /// graphs, and saved as reports. Holes H1 (feet, top elevation 100, skew 30°, interval 2) and
    /// H2 (meters, top elevation 50, interval 0.5) are in the current workspace. Expected numbers
    /// are worked out by hand from the files: e.g. H1_001 A diffs 1000, 500, 0, -500 (levels 8 to 2)
    /// times 0.0006 in give the cumulative bottom-up deflections .60, .90, .90, .60.
    /// </summary>
    public class ViewDataTests : IDisposable
    {
        /// <summary>
        /// Built from the test binary's folder, so the sample files must be copied to data/ViewData
        /// in the output. The trailing separator lets file names be appended directly.
        /// </summary>
        private static readonly string Data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "ViewData") + Path.DirectorySeparatorChar;
        private readonly string _temp;

        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own temp folder,
        /// configuration and Program instance.
        /// </summary>
        public ViewDataTests()
        {
            _temp = TempFolder("viewdata-");
            WorkspaceManager mgr = NewConfiguration(_temp);
            // The workspace is saved under the temp folder rather than the shared workspaces
            // folder, so Dispose removes it with everything else.
            ProjectConfig project = AddProject(AddWorkspace(mgr, "WS", _temp + "WS"), "Demo Project");
            project.AddHole(Hole("H1", 2, 100, 30));
            project.AddHole(Hole("H2", 0.5, 50, 0));
            // The manager is attached last, after both holes are in the project, so FileData sees
            // them when it looks up a file's hole. The first test checks this through H1's top
            // elevation of 100.
            NewProgram().WorkspaceMgr = mgr;
        }

        public void Dispose()
        {
            // Recursive, so the configuration, the workspace and every report or file a test wrote
            // into the temp folder go with it.
            Directory.Delete(_temp, true);
        }

        /// <summary>
        /// Sets only the fields the views read: increment, top elevation and the azimuth that the
        /// class comment calls skew.
        /// </summary>
        private static HoleConfig Hole(string name, double increment, double top, double azimuth)
        {
            HoleConfig hole = new HoleConfig("");
            hole.Name = name;
            hole.Increment = increment;
            hole.TopElevation = top;
            hole.AzimuthAngle = azimuth;
            return hole;
        }

        /// <summary>
        /// Hides System.IO.File inside this class, which is why the tests spell out System.IO.File
        /// when they need the real one.
        /// </summary>
        private static FileData File(string name)
        {
            return new FileData(Data + name);
        }

        /// <summary>
        /// Walks up the base types with DeclaredOnly because GetField on the derived type does not
        /// return private fields declared in a base class. TestApp.Get would miss those, and the
        /// forms here keep their controls in such fields.
        /// </summary>
        private static T Get<T>(object o, string field)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(field);
        }

        /// <summary>The grid's header texts and the rows of its bound list, fields joined by ','.</summary>
        private static string[] Rows(Form view, out string[] headers)
        {
            // Every view tested here keeps its grid in a field named dataGridEx1, and the headers
            // are read from its first table style.
            DataGridEx grid = Get<DataGridEx>(view, "dataGridEx1");
            GridColumnStylesCollection columns = grid.TableStyles[0].GridColumnStyles;
            headers = new string[columns.Count];
            for (int i = 0; i < headers.Length; i++) headers[i] = columns[i].HeaderText;
            IListSource source = grid.DataSource as IListSource;
            // An IListSource source must yield a DataView from GetList. Any other source must be a
            // DataTable, whose default view is used. Rows come back in the view's order, and each
            // field is the value's own ToString.
            DataView rows = (DataView)(source != null ? source.GetList() : ((DataTable)grid.DataSource).DefaultView);
            string[] lines = new string[rows.Count];
            for (int r = 0; r < rows.Count; r++) lines[r] = string.Join(",", rows[r].Row.ItemArray);
            return lines;
        }

        [Fact]
        public void FileDataReadsTheHeaderTheReadingsAndFindsTheHole()
        {
            FileData fd = File("H1_001.gkn");
            // The values are boxed, so each must match in type as well as value: Readings is
            // compared as the int 4 and Interval as the float 2f. An int 2 would not be equal.
            Assert.Equal(new object[] { "feet", "Demo Project", "H1", "07/12/2009", "15:21:36", "P1", "H1_001.gkn", 4, 2f },
                new object[] { fd.Units, fd.Project, fd.Hole, fd.Date, fd.Time, fd.Probe, fd.Name, fd.Readings, fd.Interval });
            Assert.Equal(new float[] { 8, 6, 4, 2 }, fd.Levels);
            Assert.Equal(new float[] { 255, 5, -245, 505 }, fd.BplusVals);
            Assert.Equal(100, fd.HoleCfg.TopElevation);
            Assert.Equal("meters", File("H2_001.gkn").Units);
        }

        [Fact]
        public void FileDataTellsCompassAndTiltmeterFilesByNameAndRejectsACorruptHeader()
        {
            FileData compass = File("H1_Compass001.gkn");
            Assert.True(compass.IsCompassData);
            Assert.Equal(new float[] { 6, 4, 2 }, compass.Levels);
            Assert.Equal(new float[] { 123.4f, 124.1f, 125.0f }, compass.CompassVals);
            FileData tilt = File("H1_Tiltmeter.gkn");
            Assert.True(tilt.IsTiltData);
            Assert.Equal("degrees", tilt.Units);
            Assert.Equal(2, tilt.Readings);
            Assert.Equal(new float[] { 0.0047f }, new[] { tilt.BplusVals[1] });
            Assert.Throws<FormatException>(() => File("H1_003.gkn"));
            // The rejected file is closed again.
            using (new FileStream(Data + "H1_003.gkn", FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            // Compass rows without a value are skipped, and a compass file may hold no rows.
            string head = string.Join("\n", System.IO.File.ReadAllLines(Data + "H1_Compass001.gkn").Take(10)) + "\n";
            // The head is the first ten lines of the real compass file. The body has a full row at
            // 6.0, a blank line, a row at 4.0 with no value and a full row at 2.0, so the levels
            // expected back are 6 and 2.
            System.IO.File.WriteAllText(_temp + "H1_Compass002.gkn", head + "6.0,123.4\n\n4.0\n2.0,125.0\n");
            System.IO.File.WriteAllText(_temp + "H1_Compass003.gkn", head);
            Assert.Equal(new float[] { 6, 2 }, new FileData(_temp + "H1_Compass002.gkn").Levels);
            Assert.Equal(0, new FileData(_temp + "H1_Compass003.gkn").Readings);
        }

        [Fact]
        public void ProfileTopDownWithSkewRotatesTheAxesAndSumsFromTheTop()
        {
            // A steps are A·cos30 − B·sin30 (A 0.6, 0.3, 0, -0.3 in; B 0.3, 0, -0.3, 0.6 in, levels
            // 8 to 2): .3696, .2598, .15, -.5598; summed from level 2 down: -.56, -.41, -.15, .22.
            DataParser parser = new DataParser(File("H1_001.gkn"), null, new[] { true, true, false, true });
            // One newline-terminated row per level, bottom level 2.0 first. Level 2 is the row
            // -245,255 → sum 10, diff -500, half -250. The 100 passed here equals H1's top
            // elevation.
            Assert.Equal("-245,255,10,-500,-250,-.56,2.0\n20,20,40,0,0,-.41,4.0\n265,-235,30,500,250,-.15,6.0\n510,-490,20,1000,500,.22,8.0\n",
                parser.ParseDataForProfile(0.0006, 100));
            // Sums 20, 30, 40, 10 without the largest and smallest: (30 + 20) / 2 / 2.
            Assert.Equal(12.5, parser.MaxOffset);
        }

        [Fact]
        public void RawDataViewShowsTheHeaderAndTheReadingsLastFirstWithElevation()
        {
            // Rows run from level 2 to level 8, the reverse of the file. Elevation is top minus
            // level, e.g. 100 − 2 = 98.0 and 100 − 8 = 92.0.
            using (RawDataFileView view = new RawDataFileView(File("H1_001.gkn"), new[] { true, false, true, false }))
            {
                string[] headers;
                Assert.Equal(new[] { "2.0,-245,255,505,-495,98.0", "4.0,20,20,-245,255,96.0", "6.0,265,-235,5,5,94.0", "8.0,510,-490,255,-245,92.0" },
                    Rows(view, out headers));
                Assert.Equal(new[] { "Level\n(ft)", " A+\n(dig)", " A-\n(dig)", " B+\n(dig)", " B-\n(dig)", " Elev\n(ft)" }, headers);
                Assert.Equal("4", Get<TextBox>(view, "txbReadings").Text);
                Assert.Equal("P1", Get<TextBox>(view, "txbProbe").Text);
            }
        }

        [Fact]
        public void RawDataViewColumnsFollowTheCompassAndTiltmeterData()
        {
            string[] headers;
            using (RawDataFileView view = new RawDataFileView(File("H1_Compass001.gkn"), new[] { true, false, false, false }))
            {
                // A compass file gives only a level and a heading column. The readings 123.4,
                // 124.1, 125.0 at levels 6, 4, 2 come back from level 2 up.
                Assert.Equal(new[] { "2.0,125.0", "4.0,124.1", "6.0,123.4" }, Rows(view, out headers));
                Assert.Equal(new[] { "Level\n(ft)", " Compass\nHeading (deg)" }, headers);
            }
            using (RawDataFileView view = new RawDataFileView(File("H1_Tiltmeter.gkn"), new[] { true, false, true, false }))
            {
                // A tiltmeter row has no level column and starts with the A+ reading. Only the
                // readings are checked, so the Date/Time field at the end is left out of the
                // match.
                Assert.StartsWith("0.0125,-0.0121,0.0047,-0.0043,", Rows(view, out headers)[0]);
                Assert.Equal(new[] { "A+\n(deg)", " A-\n(deg)", " B+\n(deg)", " B-\n(deg)", " Date/Time" }, headers);
            }
        }

        [Fact]
        public void ProfileTableShowsTheAxisReadingsAndDeflectionUnderTwoLineHeaders()
        {
            using (AxisProfileTableDataView view = new AxisProfileTableDataView(File("H1_001.gkn"), "in", new[] { true, false, true, false }))
            {
                string[] headers;
                // Sum is A+ + A−, Diff is A+ − A− and Diff/2 is half of that. At level 8: 510 +
                // (−490) = 20, 510 − (−490) = 1000, 500. Elev comes first and Level last in each
                // row.
                Assert.Equal(new[] { "98.0,-245,255,10,-500,-250,.60,2.0", "96.0,20,20,40,0,0,.90,4.0", "94.0,265,-235,30,500,250,.90,6.0", "92.0,510,-490,20,1000,500,.60,8.0" },
                    Rows(view, out headers));
                Assert.Equal(new[] { "Elev\n(ft)", "A+\n(dig)", "A-\n(dig)", "Sum\n(dig)", "Diff\n(dig)", "Diff/2\n(dig)", "Defl\n(in)", "Level\n(ft)" }, headers);
            }
        }

        [Fact]
        public void ProfileTableInMillimetresOfAMetricHole()
        {
            // H2: A diffs 800, 400, 0 (levels 1.5, 1.0, 0.5) × 0.05 × 0.5 / 2 mm = 10, 5, 0 mm.
            using (AxisProfileTableDataView view = new AxisProfileTableDataView(File("H2_001.gkn"), "mm", new[] { true, false, false, false }))
            {
                string[] headers;
                // These rows have no leading Elev field, so headers[5] is the Defl column. Summing
                // from the deepest level up: 1.5 gives 10, 1.0 adds 5 for 15.00, and 0.5 adds 0
                // for 15.00.
                Assert.Equal(new[] { "20,20,40,0,0,15.00,0.5", "220,-180,40,400,200,15.00,1.0", "420,-380,40,800,400,10.00,1.5" }, Rows(view, out headers));
                Assert.Equal("Defl\n(mm)", headers[5]);
            }
        }

        [Fact]
        public void DeflectionTableComparesTheCurrentFileWithTheInitialOne()
        {
            // A changes 100, 0, 50, 0 digits (levels 8 to 2) × 0.0006 in: .06, .06, .09, .09.
            FileData[] files = { File("H1_001.gkn"), File("H1_002.gkn") };
            using (AxisDeflectionTableDataView view = new AxisDeflectionTableDataView(files, "in", new[] { true, false, true, false }))
            {
                string[] headers;
                // Corrected Diff is the current diff minus the initial one: level 8 gives 1100 −
                // 1000 = 100 and level 4 gives 50 − 0 = 50. Summed from level 8 up, .06 stays .06
                // at 6, becomes .09 at 4 and stays .09 at 2.
                Assert.Equal(new[] { "98.0,-245,255,-500,-245,255,-500,0,.09,2.0", "96.0,20,20,0,70,20,50,50,.09,4.0",
                    "94.0,265,-235,500,265,-235,500,0,.06,6.0", "92.0,510,-490,1000,610,-490,1100,100,.06,8.0" }, Rows(view, out headers));
                Assert.Equal(new[] { "Elev\n(ft)", "Initial\nA+ (dig)", "Corrected\nDiff (dig)", "Defl\n(in)" }, new[] { headers[0], headers[1], headers[7], headers[8] });
                // The second file's name is shown in its own box, so the view keeps both files.
                Assert.Equal("H1_002.gkn", Get<TextBox>(view, "_file2").Text);
            }
        }

        [Fact]
        public void ProfileGraphPlotsDeflectionAgainstLevelWithTheElevationAxis()
        {
            using (ViewProfileGraph view = new ViewProfileGraph(File("H1_001.gkn"), "in", new[] { true, false, true, false }))
            {
                Graph graph = Get<Graph>(view, "_graph1");
                double[,] xy = graph.XYValues;
                // Row 0 of XYValues holds the deflections and row 1 the levels, in file order.
                // Tolerance absorbs float error from the unit conversion.
                Assert.Equal(new[] { 0.6, 0.9, 0.9, 0.6, 2, 4, 6, 8 }, new[] { xy[0, 0], xy[0, 1], xy[0, 2], xy[0, 3], xy[1, 0], xy[1, 1], xy[1, 2], xy[1, 3] }, new Tolerance());
                Assert.Equal(new object[] { -1d, 1d, 3, "Deflection (in)", XAxisPlacement.Bottom }, new object[] { graph.XAxis.MinValue, graph.XAxis.MaxValue, graph.XAxis.MajorTickCount, graph.XAxis.Label, graph.XAxisPlacement });
                // The left axis spans the levels 2 to 8, and the visible right axis spans the
                // matching elevations 100 − 8 = 92 to 100 − 2 = 98.
                Assert.Equal(new object[] { 2d, 8d, 92d, 98d, true, "Elev\nfeet" }, new object[] { graph.YLeftAxis.MinValue, graph.YLeftAxis.MaxValue, graph.YRightAxis.MinValue, graph.YRightAxis.MaxValue, graph.YRightAxis.Visible, graph.YRightAxis.Label });
            }
        }

        [Fact]
        public void DeflectionGraphOfTheBAxisTopDownWithSkew()
        {
            // B steps are A·sin30 + B·cos30 of the changes (A 100, 0, 50, 0; B 0, 50, 0, 0 digits ×
            // 0.0006 in, levels 8 to 2): .03, .02598, .015, 0, summed from level 2 down.
            FileData[] files = { File("H1_001.gkn"), File("H1_002.gkn") };
            using (ViewDeflectionGraph view = new ViewDeflectionGraph(files, "in", new[] { false, true, false, true }))
            {
                Graph graph = Get<Graph>(view, "_graph1");
                double[,] xy = graph.XYValues;
                // Points run from level 8 to 2. Summing the steps from level 2 down: 0 at 2, .015
                // at 4, .015 + .025981 = .040981 at 6, and .070981 at 8.
                Assert.Equal(new[] { 0.070981, 0.040981, 0.015, 0, 8, 6, 4, 2 }, new[] { xy[0, 0], xy[0, 1], xy[0, 2], xy[0, 3], xy[1, 0], xy[1, 1], xy[1, 2], xy[1, 3] }, new Tolerance());
                // Unlike the profile graph, this graph puts its X axis at the top and hides the
                // right elevation axis.
                Assert.Equal(XAxisPlacement.Top, graph.XAxisPlacement);
                Assert.False(graph.YRightAxis.Visible);
            }
        }

        [Fact]
        public void RawReportHoldsTheHeaderAndTheRowsOfTheView()
        {
            string file = _temp + "raw.csv";
            new RawDataReport(File("H2_001.gkn"), new[] { true, false, true, false }, ',').SaveData("cm", file);
            string[] lines = System.IO.File.ReadAllLines(file);
            Assert.Equal(new[] { ",    Hole Name:,H2", ",Top Elevation:,50.0" }, new[] { lines[3], lines[4] });
            Assert.Equal(new[] { "Level,A+,A-,B+,B-,Elev.", " (m)  ,(dig),(dig),(dig),(dig),(m)" }, new[] { lines[11], lines[12] });
            // Rows run from level 0.5 up, and Elev is 50 − level, e.g. 49.5 at 0.5.
            Assert.Equal(new[] { "0.5,20,20,-100,100,49.5", "1.0,220,-180,0,0,49.0", "1.5,420,-380,100,-100,48.5" }, new[] { lines[14], lines[15], lines[16] });
        }

        [Fact]
        public void ProfileReportAsTabSeparatedTextEndsWithTheAverageOffset()
        {
            string file = _temp + "profile.txt";
            // The tab separator applies to every line of the report, headers included.
            new ProfileTableDataReport(File("H1_001.gkn"), new[] { true, false, true, false }, '\t').SaveData("in", file);
            string[] lines = System.IO.File.ReadAllLines(file);
            Assert.Equal("Report: A-Axis Digits and Profile in inches (Bottom Up)", lines[0]);
            Assert.Equal("Elev\tA+\tA-\tSum\tDiff\tDiff/2\tDefl\tLevel", lines[12]);
            Assert.Equal("98.0\t-245\t255\t10\t-500\t-250\t.60\t2.0", lines[15]);
            // The same 12.5 that DataParser.MaxOffset gives for this file.
            Assert.Equal("Average Channel A Offset: 12.5", lines[lines.Length - 1]);
        }

        [Fact]
        public void DeflectionReportAsCsvHoldsBothFilesAndTheTableRows()
        {
            string file = _temp + "deflection.csv";
            // The class is internal; the options selector is its only user.
            Type report = typeof(DataReport).Assembly.GetType("GK_604_IRA.View.Reports.DeflectionTableDataReport");
            ((DataReport)Activator.CreateInstance(report, File("H1_001.gkn"), File("H1_002.gkn"), new[] { true, false, false, false }, ','))
                .SaveData("in", file);
            string[] lines = System.IO.File.ReadAllLines(file);
            Assert.Equal(",File Name:,,H1_001.gkn,,H1_002.gkn", lines[8]);
            Assert.Equal(new[] { "-245,255,-500,-245,255,-500,0,.09,2.0", "510,-490,1000,610,-490,1100,100,.06,8.0" }, new[] { lines[16], lines[19] });
        }

        [Fact]
        public void GraphReportSavesTheShownGraphAsABitmap()
        {
            // A path written the device's way, as the save dialog's default "\My Documents" gives.
            using (ViewProfileGraph view = new ViewProfileGraph(File("H1_001.gkn"), "in", new[] { true, false, false, false }))
            {
                // The bitmap is opened on the next line from the unconverted path, so saving to
                // the backslash form must produce that same file.
                view.ShowAndSave(_temp.Replace('/', '\\') + "profile.bmp");
            }
            // Disposing the bitmap closes the file before Dispose deletes the temp folder.
            using (Bitmap bmp = new Bitmap(_temp + "profile.bmp"))
            {
                Assert.Equal(new Size(240, 294), bmp.Size);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Bmp, bmp.RawFormat);
            }
        }

        [Fact]
        public void SaveDialogGivesTheFolderTheNameAndTheExtensionOfTheFormat()
        {
            // The folder given here becomes the prefix of FileToSave.
            using (SelectFormatForSaving dialog = new SelectFormatForSaving(_temp))
            {
                Get<TextBox>(dialog, "_nameField").Text = "report";
                Get<ComboBox>(dialog, "_formatCB").SelectedIndex = 1;
                // Calls the Save handler directly with a null sender. The expected result is
                // folder + name + the extension of the format at index 1, here ".txt".
                Call(dialog, "menuSave_Click", null, EventArgs.Empty);
                Assert.Equal(_temp + "report.txt", dialog.FileToSave);
            }
        }

        /// <summary>Answers the file dialog by typing path into its file name box and opening it.</summary>
        private static Action<Form> Pick(string path)
        {
            return f =>
            {
                // The file dialog's text box is found by position: the plain ComboBox, matched on
                // its exact type so subclasses are excluded, whose top is closest to the "File
                // name:" label.
                Label caption = f.Controls.OfType<Label>().First(l => l.Text == "File name:");
                f.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => Math.Abs(c.Top - caption.Top)).First().Text = path;
                Press("Open")(f);
            };
        }

        [Fact]
        public void OptionsRefuseOtherFilesAndKeepBothFilesWhenTheDeflectionAxisChanges()
        {
            using (ViewOptionsSelector selector = new ViewOptionsSelector(Data))
            {
                ComboBox views = Get<ComboBox>(selector, "comboViewOptions");
                MenuItem menu = Get<MenuItem>(selector, "menuOptions");
                // A file that is not a survey file is refused for view 0.
                Assert.False((bool)Call(selector, "FileSelectionCheck", Data + "H1_notes.txt", 0, false));
                // Views 3 and 4 take two files. The second file is picked first so that the test
                // can check the menu stays off until both are set.
                views.SelectedIndex = 3;
                // The second file alone leaves the menu off.
                Answering(() => Call(selector, "btnSelectFile2_Click", null, EventArgs.Empty), Pick(Data + "H1_002.gkn"));
                Assert.False(menu.Enabled);
                // Setting the first file directly makes view 3 complete. Switching to view 4 must
                // then keep _file1 and leave the menu on.
                Call(selector, "FileSelectionCheck", Data + "H1_001.gkn", 3, false);
                views.SelectedIndex = 4;
                Assert.Equal("H1_001.gkn", Get<FileData>(selector, "_file1").Name);
                Assert.True(menu.Enabled);
                // The menu itself only opens; View shows the report.
                Assert.Empty(Answering(menu.PerformClick));
                // View shows exactly one modal form, and cancelling it ends the call.
                Assert.Single(Answering(Get<MenuItem>(selector, "menuView").PerformClick, f => f.DialogResult = DialogResult.Cancel));
                // The raw report takes its level unit from the units box, which follows the file.
                views.SelectedIndex = 0;
                // Loading the meters file H2 while view 0 is selected switches the units box to
                // "cm".
                Call(selector, "FileSelectionCheck", Data + "H2_001.gkn", 0, false);
                Assert.Equal("cm", Get<ComboBox>(selector, "_unitsCombo").Text);
            }
        }

        /// <summary>Compares doubles to six decimals.</summary>
        private class Tolerance : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double x, double y)
            {
                // Equal when the values differ by less than 1e-6, enough for the six-decimal
                // figures used in the graph tests.
                return Math.Abs(x - y) < 1e-6;
            }

            public int GetHashCode(double d)
            {
                // A constant hash keeps values that compare equal under the tolerance from falling
                // into different buckets. Every value shares one bucket, and Equals decides.
                return 0;
            }
        }
    }
}
