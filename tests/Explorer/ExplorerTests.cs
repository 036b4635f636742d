/*
 * Drives the project explorer's context menu and dialogs against a fresh configuration built in a
 * temp folder for each test. The constructor points application data at that folder and sets the
 * program's loaded flag and workspace manager by reflection. Open then builds and shows the main
 * form. Menu selects an element's node, clicks a menu item, and hands each dialog that appears, in
 * order, to the given actions. Many tests re-read saved files through createFromConfiguration or
 * initializeConfiguration, so they prove a change reached disk and not only memory. Dispose closes
 * the form, clears the static main-form field and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Conversions;
using Caltetix_Lib.Workspace.Manager;
using Caltetix_Lib.Workspace.Models;
using GK_604_IRA;
using GK_604_IRA.Settings.Hole;
using GK_604_IRA.View;
using GK_604_IRA.View.Dialog;
using Xunit;
using static Tests.TestApp;

namespace Tests.Explorer
{
    /// <summary>
    /// The explorer's context-menu jobs on a configuration in a temp application data folder:
    /// workspace "WS" and probe library "Lib", current.
    /// </summary>
    public class ExplorerTests : IDisposable
    {
        /// <summary>
        /// Used to build expected paths with the platform's own separator, so they compare equal to
        /// the paths the code produces.
        /// </summary>
        private static readonly char Sep = Path.DirectorySeparatorChar;
        private readonly string _temp = TempFolder("explorer-");
        private readonly WorkspaceManager _mgr;
        private readonly WorkspaceConfig _ws;
        private readonly ProbeLibConfig _lib;
        /// <summary>
        /// Stays null until Open runs; tests that never open the window leave it null, which is why
        /// Dispose checks it.
        /// </summary>
        private MainForm1 _form;
        private ProjectExplorer _pe;

        public ExplorerTests()
        {
            // Points application data at this test's own temp folder before the program and
            // manager are created; Dispose deletes the folder.
            UseAppData(_temp);
            Program program = NewProgram();
            // Sets the private flag by reflection, because the test hands the program its manager
            // directly.
            typeof(Program).GetField("_workspaceLoaded", Any).SetValue(program, true);
            // The chained assignment makes the program and _mgr hold the same manager instance, so
            // changes made through the UI are visible to the assertions.
            program.WorkspaceMgr = _mgr = NewConfiguration(_temp);
            _ws = AddWorkspace(_mgr, "WS");
            _lib = AddProbeLib(_mgr, "Lib");
        }

        public void Dispose()
        {
            if (_form != null) _form.Dispose();
            // The main-form field is static. It is reset to null so the next test does not find
            // this test's disposed form.
            typeof(Program).GetField("_mainForm", Any).SetValue(null, null);
            Directory.Delete(_temp, true);
        }

        /// <summary>
        /// Adds a probe with a freshly generated id to the current library "Lib". The type defaults
        /// to Inclinometer and the model to empty; the unit-check test relies on both parameters.
        /// </summary>
        private ProbeConfig AddProbe(string name, ProbeType type = ProbeType.Inclinometer, string model = "")
        {
            ProbeConfig probe = new ProbeConfig(ProbeConfig.generateNewId());
            probe.Name = name;
            probe.Type = type;
            probe.ModelNum = model;
            _lib.AddProbe(probe);
            return probe;
        }

        /// <summary>
        /// Invokes the non-public Set with the value first and the property name second, so that
        /// DateCreated becomes 1 January of the given year. The sort test needs known creation
        /// dates.
        /// </summary>
        private static void Date(BaseConfigObject element, int year)
        {
            typeof(BaseConfigObject).GetMethod("Set", Any).Invoke(element, new object[] { new DateTime(year, 1, 1), "DateCreated" });
        }

        /// <summary>The main window as the program builds and shows it.</summary>
        private void Open()
        {
            // Registers the form in the static field before showing it, the same field Dispose
            // clears.
            _form = new MainForm1();
            typeof(Program).GetField("_mainForm", Any).SetValue(null, _form);
            _pe = _form.ProjectExplorer;
            _form.Show();
        }

        private static void Set(object o, string field, string text)
        {
            // Finds a control through the named private field and writes its Text, just as typing
            // into it would.
            Get<Control>(o, field).Text = text;
        }

        /// <summary>
        /// Depth-first search that starts at the explorer's top nodes. Tags are compared by
        /// reference, so the element passed must be the same object the tree holds. Returns the
        /// first match, or null if there is none.
        /// </summary>
        private TreeNode Node(object tag, TreeNodeCollection nodes = null)
        {
            foreach (TreeNode n in nodes ?? _pe.Nodes)
            {
                TreeNode found = (n.Tag == tag) ? n : Node(tag, n.Nodes);
                if (found != null) return found;
            }
            return null;
        }

        private static string[] Texts(TreeNode node)
        {
            // Child node texts in their current display order, used to check sorting.
            return node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        /// <summary>Selects element's node and clicks the context menu item, answering as Answering.</summary>
        private List<string> Menu(object element, string item, params Action<Form>[] answers)
        {
            // The menu item acts on the selected node, so the element's node is selected first.
            _pe.SelectedNode = Node(element);
            // Searches the top-level items and one level of submenus, so an item such as "Oldest
            // first" is found wherever it sits. First throws if no item has that text.
            return Answering(() => _pe.ContextMenu.MenuItems.Cast<MenuItem>().SelectMany(m => new[] { m }.Concat(m.MenuItems.Cast<MenuItem>()))
                .First(m => m.Text == item).PerformClick(), answers);
        }

        /// <summary>Sets the name field of a properties dialog and saves.</summary>
        private static Action<Form> Rename(string name)
        {
            // Returns an answer action that can be passed to Menu or called on an open form.
            return f =>
            {
                Set(f, "_nameField", name);
                Press("Save")(f);
            };
        }

        /// <summary>Fills the hole dialog's general page.</summary>
        private static void General(Form f, string name, string probe, string units)
        {
            // The hole dialog keeps its fields on the inner _holePane control, not on the form, so
            // the fields are looked up there.
            Control pane = Get<Control>(f, "_holePane");
            Set(pane, "_nameField", name);
            Set(pane, "_probeName", probe);
            Set(pane, "_units", units);
        }

        [Fact]
        public void Start_WithNoCurrentWorkspaceTheOnePickedIsShown()
        {
            // With no current workspace the start-up asks for one. Fill("WS") names the existing
            // workspace, which must then become the one shown.
            typeof(WorkspaceManager).GetField("_currentWorkspace", Any).SetValue(_mgr, null);
            Answering(Open, Fill("WS"));
            Assert.Same(_ws, _pe.CurrentWorkspaceConfig);
            // Nodes[1] is the workspace root and Nodes[0] is the probe library root.
            Assert.Equal("Workspace: WS", _pe.Nodes[1].Text);
        }

        [Fact]
        public void SwitchWorkspace_NewNameCreatesIt_KnownNameSwitches_FolderWithOneOffersImport()
        {
            // A workspace saved outside the shared folder, at _temp + "old". It serves later as
            // the folder offered for import.
            WorkspaceConfig old = new WorkspaceConfig("", "Old Site", "", "", true);
            old.saveAsNewConfiguration(_temp + "old");
            Open();
            // An unknown name, "South", creates a new workspace, so its .wkspc file must appear
            // under the shared workspaces folder.
            Menu(_ws, "Switch Workspace", Fill("South"), Press("Select"));
            Assert.Equal("South", _mgr.CurrentWorkspace.Name);
            Assert.True(File.Exists(Program.SharedWorkspacesFolder + "South" + Sep + ".wkspc"));
            Assert.Equal("Workspace: South", _pe.Nodes[1].Text);
            Menu(_mgr.CurrentWorkspace, "Switch Workspace", Fill("WS"));
            Assert.Same(_ws, _mgr.CurrentWorkspace);
            // Answers in order: type "West", give the old folder's path, press Try Again on the
            // third dialog (which must read "Workspace exists!"), then press Select and Import.
            // The imported workspace keeps its Id.
            List<string> seen = Menu(_ws, "Switch Workspace", Fill("West"), Fill(_temp + "old"), Press("Try Again"), Press("Select"), Press("Import"));
            Assert.Equal("Workspace exists!", seen[2]);
            Assert.Equal(old.Id, _mgr.CurrentWorkspace.Id);
            // Reloading the saved configuration lists all three workspaces in the order they were
            // added.
            Assert.Equal(new[] { "WS", "South", "Old Site" }, WorkspaceManager.initializeConfiguration(_temp + "Config.xml", "").WorkspaceNames);
        }

        [Fact]
        public void SwitchProbeLibrary_NewNameCreatesIt_KnownNameSwitches()
        {
            Open();
            bool fieldOverList = false;
            Menu(_lib, "Switch Probe Library", f =>
            {
                // In WinForms a lower child index is nearer the front of the z-order, so this
                // checks that the text field lies over the combo box.
                fieldOverList = f.Controls.GetChildIndex(f.Controls.OfType<TextBox>().First()) < f.Controls.GetChildIndex(f.Controls.OfType<ComboBox>().First());
                Fill("Lib2")(f);
            }, Press("Select"));
            Assert.True(fieldOverList);
            Assert.Equal("Lib2", _mgr.CurrentProbLib.Name);
            Assert.True(File.Exists(Program.SharedProbeLibFolder + "Lib2" + Sep + ".prblib"));
            Assert.Equal("Probe Library: Lib2", _pe.Nodes[0].Text);
            Menu(_mgr.CurrentProbLib, "Switch Probe Library", Fill("Lib"));
            Assert.Same(_lib, _mgr.CurrentProbLib);
        }

        [Fact]
        public void EditSettings_ShowsTheElementAndARenameShowsInTheTreeAndSurvivesARestart()
        {
            ProjectConfig project = AddProject(_ws, "P");
            Open();
            // The same check runs for a workspace, a project and a probe library.
            foreach (BaseConfigObject element in new BaseConfigObject[] { _ws, project, _lib })
            {
                string[] shown = null;
                Menu(element, "Edit Settings", f =>
                {
                    // The dialog fields are read before Rename changes the name.
                    shown = new[] { "_idField", "_nameField", "_descriptionField", "_dateCreatedField" }.Select(x => Get<TextBox>(f, x).Text).ToArray();
                    Rename(element.Name + "X")(f);
                });
                // Rename has already appended "X", so TrimEnd('X') gives the name the dialog
                // showed. The description is expected empty, and the date is shown in the "g"
                // short date and time format.
                Assert.Equal(new[] { element.Id, element.Name.TrimEnd('X'), "", element.DateCreated.ToString("g") }, shown);
                Assert.EndsWith(": " + element.Name, Node(element).Text);
            }
            // The project rename is checked by reloading its workspace file. The workspace and
            // library renames are checked through a manager reloaded from Config.xml.
            Assert.Equal("PX", WorkspaceConfig.createFromConfiguration(_ws.FullPath).GetProject(project.Id).Name);
            WorkspaceManager restarted = WorkspaceManager.initializeConfiguration(_temp + "Config.xml", "");
            Assert.Equal("WSX", restarted.CurrentWorkspace.Name);
            Assert.Equal("LibX", restarted.CurrentProbLib.Name);
            // A library file that cannot be written is told and keeps the dialog open.
            File.Delete(_lib.FullPath + ".prblib");
            // A directory now occupies the library file's path, so saving the library cannot write
            // the file.
            Directory.CreateDirectory(_lib.FullPath + ".prblib");
            // Rename saves, OK dismisses the error, and Cancel closes the properties dialog, which
            // is still open.
            List<string> seen = Menu(_lib, "Edit Settings", Rename("LibY"), Press("OK"), Press("Cancel"));
            Assert.StartsWith("Configuration Error: ", seen[1]);
        }

        [Fact]
        public void AddProject_IsSavedShownAndSelected()
        {
            Open();
            Menu(_ws, "Add Project", Rename("P1"));
            // Single also proves that exactly one project was added.
            ProjectConfig project = _ws.getProjects().Single();
            Assert.Equal("P1", ProjectConfig.createFromConfiguration(project.FullPath).Name);
            // The new project's node becomes the current selection.
            Assert.Same(project, _pe.CurrentNodeSelection.Tag);
            Assert.Equal("Project: P1", _pe.CurrentNodeSelection.Text);
        }

        [Fact]
        public void AddHole_ChecksProbeAndUnitsPagesToTheParametersAndSaves_EditRenames()
        {
            ProjectConfig project = AddProject(_ws, "P");
            ProbeConfig tilt = AddProbe("T", ProbeType.Tilt, "6000-E");
            Open();
            double meters = 0;
            string feet = "";
            bool refused = false;
            // Three attempts. Probe "none" gives "No probe selected!". Probe T with meters gives a
            // unit mismatch, and the default increment of 0.5 is captured before saving. The third
            // attempt, with feet, goes on to the next page.
            List<string> seen = Menu(project, "Add Hole",
                f => { General(f, "H", "none", "meters"); Press("Save")(f); }, Press("OK"),
                f => { General(f, "H", "T", "meters"); meters = Get<HoleConfig>(f, "_hole").Increment; Press("Save")(f); }, Press("OK"),
                f =>
                {
                    General(f, "H", "T", "feet");
                    // Raises the Next button's click through the protected OnClick to move to the
                    // depth page.
                    typeof(Control).GetMethod("OnClick", Any).Invoke(Get<Control>(Get<Control>(f, "_holePane"), "_nextBtn"), new object[] { EventArgs.Empty });
                    Control pane = Get<Control>(f, "_holePane");
                    // After choosing feet, the increment field is expected to default to "2".
                    feet = Get<TextBox>(pane, "_increment").Text;
                    Set(pane, "_initialDepth", "10");
                    // "two" is not a number, so Save must show the error label, leave InitialDepth
                    // unchanged and keep the dialog open.
                    Set(pane, "_increment", "two");
                    Press("Save")(f);
                    refused = Get<Label>(pane, "errorMessageLabel").Visible && Get<HoleConfig>(f, "_hole").InitialDepth != 10 && !f.IsDisposed;
                    Set(pane, "_increment", "2");
                    Set(pane, "_startingElev", "100");
                    Set(pane, "_angleAzimuth", "45");
                    Press("Save")(f);
                });
            Assert.StartsWith("No probe selected!", seen[1]);
            Assert.StartsWith("Probe units do not match Hole units!", seen[3]);
            Assert.Equal(0.5, meters);
            Assert.Equal("2", feet);
            Assert.True(refused);
            HoleConfig hole = HoleConfig.createFromConfiguration(project.Holes.Single().FullPath);
            // Choosing feet is stored as ENGLISH input units. The depth, increment, elevation and
            // azimuth are the values typed on the third attempt.
            Assert.Equal(new object[] { "H", tilt.Id, UnitType.UnitTypes.ENGLISH, 10.0, 2.0, 100.0, 45.0 },
                new object[] { hole.Name, hole.ProbeID, hole.InputUnits, hole.InitialDepth, hole.Increment, hole.TopElevation, hole.AzimuthAngle });
            Assert.Same(project.Holes[0], _pe.CurrentNodeSelection.Tag);
            // Editing a hole reuses the same general page. The rename must reach both the tree and
            // the file.
            Menu(project.Holes[0], "Edit Settings", f => { General(f, "H2", "T", "feet"); Press("Save")(f); });
            Assert.Equal("H2", Node(project.Holes[0]).Text);
            Assert.Equal("H2", HoleConfig.createFromConfiguration(hole.FullPath).Name);
        }

        [Fact]
        public void AddProbe_SavesItsFields_EditingAGageCommandAsksToUpload()
        {
            Open();
            Menu(_lib, "Add Probe", f =>
            {
                Set(f, "_serialNumField", "123");
                Set(f, "_modelNumField", "6000-E");
                // The type is chosen by selecting the enum value itself as the combo box item.
                Get<ComboBox>(f, "_typeField").SelectedItem = ProbeType.Tilt;
                Set(f, "_gageCmdAField", "A1");
                Set(f, "_gageCmdBField", "B1");
                Rename("T")(f);
            });
            ProbeConfig probe = ProbeConfig.createFromConfiguration(_lib.Probes.Single().FullPath);
            Assert.Equal(new object[] { "T", "123", "6000-E", ProbeType.Tilt, "A1", "B1" },
                new object[] { probe.Name, probe.SerialNumber, probe.ModelNum, probe.Type, probe.GageCommandA, probe.GageCommandB });
            Assert.Equal("T", Node(_lib.Probes[0]).Text);
            // A rename alone produces a single dialog, with no upload question.
            Assert.Single(Menu(_lib.Probes[0], "Edit Settings", Rename("T2")));
            // Changing a gage command asks whether the probe is connected to the Remote Module. No
            // skips that step, and OK closes the message that follows. The new command is saved
            // either way.
            List<string> seen = Menu(_lib.Probes[0], "Edit Settings", f => { Set(f, "_gageCmdAField", "A2"); Press("Save")(f); }, Press("No"), Press("OK"));
            Assert.StartsWith("Is probe, \"T2\", connected to the Remote Module", seen[1]);
            Assert.Equal("A2", ProbeConfig.createFromConfiguration(probe.FullPath).GageCommandA);
        }

        [Fact]
        public void ExportHole_WithNoHoleInAnyProjectSaysSoAndEnds()
        {
            AddProject(_ws, "P");
            Open();
            // The menu handler is called by name. With a project but no holes, two messages
            // appear, each answered with OK.
            List<string> seen = Answering(() => Call(_form, "menuFileExportHole_Click", null, EventArgs.Empty), Press("OK"), Press("OK"));
            Assert.Equal(new[] { "No Holes found!!", "No Hole for export was selected." }, seen);
        }

        [Fact]
        public void SelectingAHole_ShowsItAndItsProbeAndEnablesLiveReadings()
        {
            HoleConfig hole = AddHole(AddProject(_ws, "P"), "H");
            hole.ProbeID = AddProbe("S").Id;
            Open();
            // Cleared first so the assertion shows that selecting the hole turned live readings
            // on.
            _form.LiveReadingsEnableDisable = false;
            _pe.SelectedNode = Node(hole);
            Assert.Equal("H", Get<Label>(_form, "_currentHoleName").Text);
            Assert.Equal("S", Get<Label>(_form, "_currentPrbName").Text);
            Assert.True(_form.LiveReadingsEnableDisable);
        }

        [Fact]
        public void DeleteElement_ParksEachFolderUnderItsArchiveNameForFileMaintenance()
        {
            ProjectConfig project = AddProject(_ws, "P");
            AddHole(project, "H");
            AddProbe("S");
            AddWorkspace(_mgr, "Other");
            AddProbeLib(_mgr, "Lib2");
            Open();
            Menu(project.Holes[0], "Delete Element", Press("Yes"));
            Menu(_lib.Probes[0], "Delete Element", Press("Yes"));
            Menu(project, "Delete Element", Press("Yes"));
            // Deleting the current library or workspace asks for a replacement after the
            // confirmation and message: "Lib2" or "Other".
            Menu(_lib, "Delete Element", Press("Yes"), Press("OK"), Fill("Lib2"));
            Menu(_ws, "Delete Element", Press("Yes"), Press("OK"), Fill("Other"));
            // Deleted folders are moved into "temp$$$$" under the shared workspaces folder. Each
            // marker names the folder by its element names joined with '!', followed by its config
            // file.
            string parked = Program.SharedWorkspacesFolder + "temp$$$$" + Sep;
            foreach (string marker in new[] { "WS!P!H/.hole", "Lib!S/.probe", "WS!P/.proj", "Lib/.prblib", "WS/.wkspc" })
                Assert.True(File.Exists(parked + marker), marker);
            // The in-memory holes, probes and projects are all gone as well.
            Assert.Empty(project.Holes.Concat<BaseConfigObject>(_lib.Probes).Concat(_ws.getProjects()));
            WorkspaceManager restarted = WorkspaceManager.initializeConfiguration(_temp + "Config.xml", "");
            Assert.Equal(new[] { "Other" }, restarted.WorkspaceNames);
            Assert.Equal(new[] { "Lib2" }, restarted.ProbeLibrarys.Select(l => l.Name));
            Assert.Equal("Other", restarted.CurrentWorkspace.Name);
            // The maintenance dialog lists exactly one parked folder of each kind.
            using (FileMaintenanceDialog dlg = new FileMaintenanceDialog(""))
            {
                Assert.All(new[] { "_holeFolders", "_probeFolders", "_projectFolders", "_probeLibFolders", "_workspaceFolders" },
                    list => Assert.Single(Get<List<string>>(dlg, list)));
            }
        }

        [Fact]
        public void SortElements_OrdersProjectsHolesAndProbesByCreationDateAndTheChoiceIsKept()
        {
            ProjectConfig a = AddProject(_ws, "A"), b = AddProject(_ws, "B");
            HoleConfig h1 = AddHole(b, "H1"), h2 = AddHole(b, "H2");
            ProbeConfig s1 = AddProbe("S1"), s2 = AddProbe("S2");
            // A, H1 and S1 are dated 2020; B, H2 and S2 are dated 2021.
            Date(a, 2020); Date(h1, 2020); Date(s1, 2020);
            Date(b, 2021); Date(h2, 2021); Date(s2, 2021);
            Open();
            // Before any choice the projects show newest first, so B comes before A.
            Assert.Equal(new[] { "Project: B", "Project: A" }, Texts(_pe.Nodes[1]));
            // A single "Oldest first" choice reorders projects, the holes inside them and the
            // library's probes.
            Menu(_ws, "Oldest first");
            Assert.Equal(new[] { "Project: A", "Project: B" }, Texts(_pe.Nodes[1]));
            Assert.Equal(new[] { "H1", "H2" }, Texts(Node(b)));
            Assert.Equal(new[] { "S1", "S2" }, Texts(_pe.Nodes[0]));
            // Preferences are saved and the configuration reloaded. An explorer built afterwards
            // must keep the oldest-first order.
            _mgr.SavePreferences();
            WorkspaceManager.initializeConfiguration(_temp + "Config.xml", "");
            using (ProjectExplorer restarted = new ProjectExplorer(_ws, _lib, false))
                Assert.Equal(new[] { "Project: A", "Project: B" }, Texts(restarted.Nodes[1]));
        }

        [Fact]
        public void SortElements_TheChoiceAndTheExportFolderAreKeptApart()
        {
            Open();
            // The export path and the sort choice are separate preferences, and saving one must
            // not overwrite the other.
            _mgr.Preferences.SetPreference("exportPath", _temp);
            Menu(_ws, "Oldest first");
            _mgr.SavePreferences();
            WorkspaceManager.initializeConfiguration(_temp + "Config.xml", "");
            Assert.Equal(_temp, WorkspaceManager.getInstance().Preferences.GetPreference("exportPath", ""));
            using (ProjectExplorer restarted = new ProjectExplorer(_ws, _lib, false))
                Assert.Equal(-1, Get<int>(restarted, "_sortOrder"));
        }

        [Fact]
        public void Ids_AreNewForEachElementAndNameItsFolder()
        {
            ProjectConfig project = AddProject(_ws, "P");
            HoleConfig hole = AddHole(project, "H");
            // Two calls in a row give different ids.
            Assert.NotEqual(HoleConfig.generateNewId(), HoleConfig.generateNewId());
            // Ids begin with a letter for their kind: W for a workspace, P for a project, H for a
            // hole, S for a probe.
            Assert.Equal("WPHS", _ws.Id.Substring(0, 1) + project.Id[0] + hole.Id[0] + ProbeConfig.generateNewId()[0]);
            // A hole's folder lies under its project's folder, and both are named by id.
            Assert.Equal(_ws.FullPath + project.Id + Sep + hole.Id + Sep, hole.FullPath);
            Assert.Equal("H", WorkspaceConfig.createFromConfiguration(_ws.FullPath).GetProject(project.Id).FindHole(hole.Id).Name);
        }

        [Fact]
        public void Lookups_OfUnknownNamesGiveEmptyIdsAndOfUnknownIdsNull()
        {
            ProjectConfig project = AddProject(_ws, "P");
            AddHole(project, "H");
            AddProbe("S");
            Assert.Equal(project.Id, _ws.GetProjectId("P"));
            // Unknown names give empty strings rather than null.
            Assert.Equal(new[] { "", "", "", "" }, new[] { _ws.GetProjectId("Q"), _ws.GetProjectName("X"), project.GetHoleId("Q"), _lib.GetProbeId("Q") });
            Assert.Equal(new object[] { null, null, null, null, null, null },
                new object[] { _ws.GetProject("X"), project.FindHole("X"), _lib.GetProbe("X"), _mgr.getWorkspace("Q"), _mgr.GetProbeLibrary("Q"), HoleConfig.createFromConfiguration(_temp) });
            Assert.False(_lib.ContainsProbe("X"));
        }

        [Fact]
        public void UnitCheck_ATiltProbeModelTellsItsUnitsAndAnUnreadableOneIsConfirmed()
        {
            ProjectConfig project = AddProject(_ws, "P");
            HoleConfig hole = AddHole(project, "H");
            Open();
            // Each call adds a probe named after the model plus the current probe count, so names
            // never repeat; for example "6000-M0" and then "6000-E1". It then calls the private
            // SaveHole directly.
            bool Save(string model, ProbeType type, params Action<Form>[] answers)
            {
                hole.ProbeID = AddProbe(model + _lib.Probes.Length, type, model).Id;
                bool saved = false;
                using (HolePropertiesDialog dlg = new HolePropertiesDialog(hole, Node(project)))
                    Answering(() => saved = (bool)typeof(HolePropertiesDialog).GetMethod("SaveHole", Any).Invoke(dlg, null), answers);
                return saved;
            }
            // A tilt "6000-M" is refused with a message. A tilt "6000-E" saves silently, and an
            // inclinometer skips the check. A bare "6000" asks first: No refuses and Yes saves.
            Assert.False(Save("6000-M", ProbeType.Tilt, Press("OK")));
            Assert.True(Save("6000-E", ProbeType.Tilt));
            Assert.True(Save("6000-M", ProbeType.Inclinometer));
            Assert.False(Save("6000", ProbeType.Tilt, Press("No")));
            Assert.True(Save("6000", ProbeType.Tilt, Press("Yes")));
        }
    }
}
