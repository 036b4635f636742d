/*
 * Round-trips elements through ImportExport. Each test builds separate configurations under a temp
 * folder with NewManager, exports an element into _temp/out, imports it elsewhere, and compares
 * the settings read back from disk with Settings, which leaves out Id. Failure cases check that
 * ErrorMessage names the reason and that nothing is added. The last two tests exercise the project
 * picker and data export dialogs directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ImpExp = Caltetix_Lib.ImporterExporter.ImportExport;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Conversions;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Models;
using GK_604_IRA.View.Dialog;
using GK_Lib.Dialogs;
using GK_Lib.utils;
using Xunit;
using static Tests.TestApp;

namespace Tests.ImportExport
{
    /// <summary>
    /// File > Export and File > Import: each element kind goes out to its file and comes back into
    /// another workspace or probe library with the same settings; data files are copied out.
    /// </summary>
    public class ImportExportTests : IDisposable
    {
        /// <summary>
        /// A unique folder per test instance, ending in "/" so that paths can be built by
        /// concatenation.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "impexp-" + Guid.NewGuid().ToString("N")) + "/";

        public ImportExportTests()
        {
            // Exports write into "out", so it exists from the start. The missing-folder test uses
            // "gone", which is never created.
            Directory.CreateDirectory(_temp + "out");
        }

        public void Dispose()
        {
            Directory.Delete(_temp, true);
        }

        /// <summary>A configuration of its own with a current workspace and probe library.</summary>
        private WorkspaceManager NewManager(string name)
        {
            // Each manager gets its own subfolder, with its workspace in "ws" and its library in
            // "lib". The library is named name + " lib", for example "B lib" in the messages.
            string root = _temp + name + "/";
            WorkspaceManager mgr = NewConfiguration(root);
            AddWorkspace(mgr, name, root + "ws");
            AddProbeLib(mgr, name + " lib", root + "lib");
            return mgr;
        }

        /// <summary>
        /// Non-default values in every field make the settings comparison meaningful. The probe id
        /// refers to no probe in any library.
        /// </summary>
        private static HoleConfig AddHole(ProjectConfig project, string name)
        {
            HoleConfig hole = new HoleConfig(HoleConfig.generateNewId());
            hole.Name = name;
            hole.ProbeID = "S1234ABCD";
            hole.InputUnits = UnitType.UnitTypes.METRIC;
            hole.Increment = 0.5;
            hole.InitialDepth = 1.5;
            hole.TopElevation = 102.25;
            hole.AzimuthAngle = 15;
            hole.AutoIncSfx = 7;
            project.AddHole(hole);
            return hole;
        }

        private static ProbeConfig AddProbe(ProbeLibConfig library, string name)
        {
            ProbeConfig probe = new ProbeConfig(ProbeConfig.generateNewId());
            probe.Name = name;
            probe.SerialNumber = "12345";
            probe.ModelNum = "6000";
            probe.GageCommandA = "A1";
            probe.GageCommandB = "B1";
            probe.TiltUnits = "Degrees";
            probe.Type = ProbeType.Spiral;
            library.AddProbe(probe);
            return probe;
        }

        /// <summary>The values in the element's config file on disk, without its Id.</summary>
        private static string Settings(BaseConfigObject element)
        {
            // Single requires the element's folder to hold exactly one file, its config;
            // subfolders such as "data" are not counted.
            XElement xml = XElement.Load(Directory.GetFiles(element.FullPath).Single());
            // Sorting the name=value pairs makes element order in the file irrelevant. Id is left
            // out because an import may give the element a new one.
            return string.Join(";", xml.Elements().Where(e => e.Name != "Id").Select(e => e.Name + "=" + e.Value).OrderBy(s => s));
        }

        [Fact]
        public void HoleExportedFromOneWorkspaceImportsIntoAProjectOfAnotherWithTheSameSettings()
        {
            WorkspaceManager a = NewManager("A");
            ProjectConfig north = AddProject(a.CurrentWorkspace, "North");
            HoleConfig hole = AddHole(north, "BH-1");
            ImpExp export = new ImpExp(a, north.Id, _temp + "out\\");
            export.ExportHoleConfig(hole.Id);
            // The export file is named after the hole with ".lvhe". ErrorMessage becomes the
            // assertion's message if the file is missing.
            Assert.True(File.Exists(_temp + "out/BH-1.lvhe"), export.ErrorMessage);

            WorkspaceManager b = NewManager("B");
            ProjectConfig south = AddProject(b.CurrentWorkspace, "South");
            ImpExp import = new ImpExp(b, south.Id, _temp + "out/BH-1.lvhe");
            Assert.NotNull(import.ImportHole());
            Assert.Equal("Hole \"BH-1\" imported into project \"South\".", import.ErrorMessage);
            // The project is reloaded from disk so the check covers the saved hole, not the
            // in-memory one.
            HoleConfig copy = ProjectConfig.createFromConfiguration(south.FullPath).Holes.Single();
            Assert.Equal(Settings(hole), Settings(copy));
            // The imported hole gets a "data" folder of its own.
            Assert.True(Directory.Exists(copy.FullPath + "data"));
        }

        [Fact]
        public void ProjectExportedWithItsHolesImportsIntoAnotherWorkspaceWithTheSameSettings()
        {
            WorkspaceManager a = NewManager("A");
            ProjectConfig north = AddProject(a.CurrentWorkspace, "North");
            AddHole(north, "BH-1");
            AddHole(north, "BH-2");
            new ImpExp(a, north.Id, _temp + "out\\").ExportProject();

            WorkspaceManager b = NewManager("B");
            // A project import takes no target project id.
            ImpExp import = new ImpExp(b, "", _temp + "out/North.lvpe");
            Assert.NotNull(import.ImportProject());
            Assert.Equal("Project \"North\" imported with 2 hole(s).", import.ErrorMessage);
            ProjectConfig copy = WorkspaceConfig.createFromConfiguration(b.CurrentWorkspace.FullPath).getProjects().Single();
            Assert.Equal(Settings(north), Settings(copy));
            // Holes are compared as sorted lists of settings, so their order does not matter.
            Assert.Equal(north.Holes.Select(Settings).OrderBy(s => s), copy.Holes.Select(Settings).OrderBy(s => s));
        }

        [Fact]
        public void ProbeExportedFromOneLibraryImportsIntoAnotherWithTheSameSettingsAndId()
        {
            WorkspaceManager a = NewManager("A");
            ProbeConfig probe = AddProbe(a.CurrentProbLib, "P-100");
            new ImpExp(a, "", _temp + "out\\").ExportProbe(probe.Id);

            WorkspaceManager b = NewManager("B");
            ImpExp import = new ImpExp(b, "", _temp + "out/P-100.gkpe");
            Assert.NotNull(import.ImportProbe());
            Assert.Equal("Probe \"P-100\" imported into probe library \"B lib\".", import.ErrorMessage);
            ProbeConfig copy = ProbeLibConfig.createFromConfiguration(b.CurrentProbLib.FullPath).Probes.Single();
            Assert.Equal(Settings(probe), Settings(copy));
            // Here the probe keeps its Id; compare the re-import test, where the Id is taken.
            Assert.Equal(probe.Id, copy.Id);
        }

        [Fact]
        public void ProbeLibraryImportedAsCurrentIsRegisteredWithItsProbesAndTheSameSettings()
        {
            WorkspaceManager a = NewManager("A");
            AddProbe(a.CurrentProbLib, "P-100");
            AddProbe(a.CurrentProbLib, "P-200");
            new ImpExp(a, "", _temp + "out\\").ExportProbeLibrary(_temp + "A/");

            WorkspaceManager b = NewManager("B");
            ImpExp import = new ImpExp(b, "", _temp + "out/A lib.gple");
            // true imports the library as current, placed under B/shared/. The manager is then
            // reloaded from Config.xml to prove the registration was saved.
            Assert.True(import.ImportProbeLibrary(true, _temp + "B/shared/"));
            Assert.Equal("Probe library \"A lib\" imported with 2 probe(s).", import.ErrorMessage);
            b = WorkspaceManager.initializeConfiguration(_temp + "B/Config.xml", _temp + "B/Conversions.xml");
            ProbeLibConfig copy = b.CurrentProbLib;
            // The library's folder is the shared folder plus the library name.
            Assert.Equal(_temp + "B/shared/A lib/", copy.FullPath);
            Assert.Equal(Settings(a.CurrentProbLib), Settings(copy));
            // Prefixing each probe's Id makes ids match as well as settings.
            Assert.Equal(a.CurrentProbLib.Probes.Select(p => p.Id + Settings(p)).OrderBy(s => s),
                copy.Probes.Select(p => p.Id + Settings(p)).OrderBy(s => s));
        }

        [Fact]
        public void ImportOfAMissingFileFailsWithTheReason()
        {
            WorkspaceManager a = NewManager("A");
            ImpExp import = new ImpExp(a, "", _temp + "out/none.gkpe");
            // A missing file yields null, and the message names the file.
            Assert.Null(import.ImportProbe());
            Assert.Contains("none.gkpe", import.ErrorMessage);
            Assert.Empty(a.CurrentProbLib.Probes);
        }

        [Fact]
        public void ImportOfAFileThatIsNotSuchAnExportFailsAndAddsNothing()
        {
            WorkspaceManager a = NewManager("A");
            ProjectConfig north = AddProject(a.CurrentWorkspace, "North");
            new ImpExp(a, "", _temp + "out\\").ExportProbe(AddProbe(a.CurrentProbLib, "P-100").Id);
            ImpExp import = new ImpExp(a, north.Id, _temp + "out/P-100.gkpe");
            // A probe export given to a hole import is rejected by its content.
            Assert.Null(import.ImportHole());
            Assert.Equal("\"" + _temp + "out/P-100.gkpe\" is not a hole export file.", import.ErrorMessage);
            Assert.Empty(north.Holes);

            // A plain data file, not a project export.
            File.WriteAllText(_temp + "out/H1_001.gkn", "BH-1,0.5\n");
            import = new ImpExp(a, "", _temp + "out/H1_001.gkn");
            Assert.Null(import.ImportProject());
            Assert.EndsWith("is not a project export file.", import.ErrorMessage);
            // Only North remains; the failed import added no project.
            Assert.Single(a.CurrentProjects);
        }

        [Fact]
        public void ProbeImportedBackFailsUnderATakenNameAndGetsANewIdUnderAFreeOne()
        {
            WorkspaceManager a = NewManager("A");
            ProbeConfig probe = AddProbe(a.CurrentProbLib, "P-100");
            new ImpExp(a, "", _temp + "out\\").ExportProbe(probe.Id);
            ImpExp import = new ImpExp(a, "", _temp + "out/P-100.gkpe");
            // Importing back into the same library fails while the name is taken.
            Assert.Null(import.ImportProbe());
            Assert.Equal("Probe library \"A lib\" already has a probe named \"P-100\".", import.ErrorMessage);

            // Renaming the original frees the name. The import then succeeds, but the probe gets a
            // new Id because the old one is still in use.
            probe.Name = "P-100 old";
            ProbeConfig copy = import.ImportProbe();
            Assert.NotEqual(probe.Id, copy.Id);
            Assert.Equal(2, a.CurrentProbLib.Probes.Length);
        }

        [Fact]
        public void ExportIntoAMissingFolderFailsWithTheReason()
        {
            WorkspaceManager a = NewManager("A");
            ProjectConfig north = AddProject(a.CurrentWorkspace, "North");
            // The folder is never created; export reports it and does not create it.
            ImpExp export = new ImpExp(a, north.Id, _temp + "gone\\");
            export.ExportProject();
            Assert.Contains(_temp + "gone", export.ErrorMessage);
            Assert.False(Directory.Exists(_temp + "gone"));
        }

        [Fact]
        public void HoleImportTakesThePickedProjectByIdOrATypedNameAsNew()
        {
            ProjectConfig north = new ProjectConfig(ProjectConfig.generateNewId()) { Name = "North" };
            ProjectConfig south = new ProjectConfig(ProjectConfig.generateNewId()) { Name = "South" };
            // The dialog starts on the first project. Choosing a combo index yields that project's
            // id, and typing a name yields the typed text as a new project.
            using (ProjectSelectionDialog dlg = new ProjectSelectionDialog(new[] { north, south }, true, "Select"))
            {
                Assert.Equal(north.Id, dlg.SelectedProject);
                dlg.Controls.OfType<ComboBox>().Single().SelectedIndex = 1;
                Assert.Equal(south.Id, dlg.SelectedProject);
                dlg.Controls.OfType<TextBox>().Single().Text = "East";
                Assert.Equal("East", dlg.SelectedProject);
            }
        }

        [Fact]
        public void DataExportCopiesTheTappedFilesToTheChosenFolderAndRemembersIt()
        {
            Directory.CreateDirectory(_temp + "data");
            string[] files = { _temp + "data/H1_001.gkn", _temp + "data/H1_002.gks" };
            foreach (string file in files)
            {
                File.WriteAllText(file, file);
            }
            using (DataExportDialog dlg = new DataExportDialog(files, "BH-1", true))
            {
                // Raises the grid's selection handler for row 1, column 1 with the given cell
                // text. Afterwards only H1_002.gks is exported.
                typeof(DataFileSelectionDlg).GetMethod("DataGrid_CellSelected", Any)
                    .Invoke(dlg, new object[] { null, new SelectionEventArgs(1, 1, "     No") });
                // Calls the private Export directly; it returns the summary text.
                object summary = typeof(DataExportDialog).GetMethod("Export", Any).Invoke(dlg, new object[] { _temp + "out" });
                Assert.Equal("Exported 1 data file(s) to \"" + _temp + "out\".", summary);
                Assert.Equal(new[] { "H1_002.gks" }, Directory.GetFiles(_temp + "out").Select(Path.GetFileName));
                // The dialog keeps the folder it exported to in ExportPath.
                Assert.Equal(_temp + "out", dlg.ExportPath);
            }
        }
    }
}
