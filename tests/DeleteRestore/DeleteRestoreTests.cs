/*
 * Tests the File > Delete/Restore dialogs against a temporary app-data folder and the shared
 * "temp$$$$" trash folder. Each test creates its trash entries either with Archive (a folder
 * holding only an empty marker file) or with Park (moving a real element's folder). The dialogs'
 * private fields and handlers are reached by reflection through TestApp's Get and Call. Restore
 * and delete raise message boxes, which Answer clicks from a polling timer; it has to be armed
 * before the call that shows them. Dispose disposes those timers and removes the app folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;
using GK_604_IRA;
using GK_604_IRA.View.Dialog;
using GK_Lib.utils;
using Xunit;
using static Tests.TestApp;

namespace Tests.DeleteRestore
{
    /// <summary>
    /// File > Delete/Restore: FileMaintenanceDialog lists what Delete Element parked in
    /// "Workspaces/temp$$$$/" and the current hole's data files; DeleteRestoreBase lists one kind,
    /// toggles the selection, and restores or deletes the selected entries.
    /// </summary>
    public class DeleteRestoreTests : IDisposable
    {
        /// <summary>
        /// Temporary app-data root; Dispose deletes it with everything under it, trash included.
        /// </summary>
        private readonly string _app;
        /// <summary>
        /// Ends with a directory separator, so a trash entry's name is simply appended.
        /// </summary>
        private readonly string _trash;
        private readonly WorkspaceManager _mgr;
        /// <summary>
        /// Every timer Answer starts, kept so Dispose can stop it.
        /// </summary>
        private readonly List<Timer> _timers = new List<Timer>();

        public DeleteRestoreTests()
        {
            _app = TempFolder("dr-");
            UseAppData(_app);
            // The manager is both assigned to the program and kept, so tests add and remove
            // elements through the program's own manager.
            _mgr = NewProgram().WorkspaceMgr = NewConfiguration(_app);
            _trash = Program.SharedWorkspacesFolder + "temp$$$$" + Path.DirectorySeparatorChar;
            // Each test starts with the trash present; CreateDirectory does nothing if it already
            // exists.
            Directory.CreateDirectory(_trash);
        }

        public void Dispose()
        {
            // Timers are disposed before the folder goes.
            _timers.ForEach(t => t.Dispose());
            Directory.Delete(_app, true);
        }

        /// <summary>Moves element's folder into the trash under name, as Delete Element does.</summary>
        private void Park(BaseConfigObject element, string name)
        {
            // Trash names join the owners' names with "!", e.g. "Site B!P1!H2" for hole H2 of
            // project P1 in workspace Site B. Directory.Move throws if that name is already taken.
            Directory.Move(element.FullPath, _trash + name);
        }

        /// <summary>A trash folder holding only the marker file of its kind.</summary>
        private void Archive(string name, string marker)
        {
            Directory.CreateDirectory(_trash + name);
            // The marker's name decides the kind: the first test shows a folder without one
            // enables no button.
            File.WriteAllText(_trash + name + "/" + marker, "");
        }

        /// <summary>What FileMaintenanceDialog lists in field ("_holeFolders", "_dataFiles", ...).</summary>
        private static string[] Listed(string field, string dataFolder = "")
        {
            // A fresh dialog is built for each lookup and the field is read by reflection. Some
            // fields are string[] and others List<string>, so both are turned into an array.
            object list = typeof(FileMaintenanceDialog).GetField(field, Any).GetValue(new FileMaintenanceDialog(dataFolder));
            return list as string[] ?? ((List<string>)list).ToArray();
        }

        /// <summary>A DeleteRestoreBase set up as FileMaintenanceDialog's buttons do.</summary>
        private static DeleteRestoreBase Open(string[] files, ConfigElements kind, params string[] captions)
        {
            // Same order as the dialog's buttons: the info pane's captions are set before the grid
            // is filled for the kind.
            DeleteRestoreBase dlg = new DeleteRestoreBase(files, new[] { "Name", "Selected" }, "Delete/Restore");
            dlg.InfoPaneInit("Information", captions);
            dlg.InitGrid(kind);
            return dlg;
        }

        private static string[] Info(DeleteRestoreBase dlg)
        {
            // The info pane's texts, in the order of the captions passed to Open.
            return Array.ConvertAll(Get<TextBox[]>(dlg, "_infoTxtBoxes"), box => box.Text);
        }

        /// <summary>Taps the "Selected" cell of row; returns the cell's text afterwards.</summary>
        private static string Tap(DeleteRestoreBase dlg, int row)
        {
            DataTable table = Get<DataTable>(dlg, "_dataTab");
            // Calls the cell-selected handler directly with row, column 1 and the cell's current
            // value, as a tap on it would. The text is trimmed because the test compares it with
            // "Yes" and "No".
            Call(dlg, "dataGridEx1_CellSelected", null, new SelectionEventArgs(row, 1, table.Rows[row][1]));
            return ((string)table.Rows[row][1]).Trim();
        }

        /// <summary>
        /// Answers the message boxes to come by clicking the button with each text in turn, and closes
        /// any other box; the list gets each box's text (Mono's message box keeps it in "msgbox_text").
        /// </summary>
        private List<string> Answer(params string[] buttons)
        {
            List<string> texts = new List<string>();
            Form last = null;
            // A Windows Forms timer ticks through the message loop, and so also while a modal
            // message box is open.
            Timer timer = new Timer { Interval = 20 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms)
                {
                    // last skips the box already handled, so a box still open while its click is
                    // processed is not counted twice.
                    if (!IsMessageBox(box, out string text) || box == last)
                    {
                        continue;
                    }
                    last = box;
                    texts.Add(text);
                    foreach (Control c in box.Controls)
                    {
                        // The nth box gets buttons[n - 1]; the count check keeps the index in
                        // range. With Answer("Yes", "No"), the first box gets Yes, the second No,
                        // and any third is just closed.
                        if (texts.Count <= buttons.Length && c.Text == buttons[texts.Count - 1])
                        {
                            ((Button)c).PerformClick();
                            return;
                        }
                    }
                    box.Close();
                    return;
                }
            };
            timer.Start();
            _timers.Add(timer);
            // The list fills later, as boxes appear, so callers read it after the click that shows
            // them.
            return texts;
        }

        [Fact]
        public void TheDialogEnablesOneButtonPerKindInTheTrashAndOneForTheHolesDataFiles()
        {
            Archive("Site A!P1!H2", ".hole");
            Archive("Lib 1!Probe2", ".probe");
            Directory.CreateDirectory(_trash + "no marker");
            string data = _app + "data";
            Directory.CreateDirectory(data);
            File.WriteAllText(data + "/H1_001.gkn", "");
            FileMaintenanceDialog dlg = new FileMaintenanceDialog(data);

            // UpdateButtons returns false here, where there is something to list, and true in the
            // next test, where there is nothing.
            Assert.False((bool)Call(dlg, "UpdateButtons"));
            string[] enabled = Array.FindAll(new[] { "btnHoles", "btnProjects", "btnProbes", "btnProbeLibs", "btnWorkspaces", "btnDataFiles" },
                b => Get<Button>(dlg, b).Enabled);
            // One button for each kind that has a marked trash folder, plus the data-files button;
            // the unmarked folder adds none.
            Assert.Equal(new[] { "btnHoles", "btnProbes", "btnDataFiles" }, enabled);
        }

        [Fact]
        public void WithNothingToShowTheDialogEnablesNoButton()
        {
            Assert.True((bool)Call(new FileMaintenanceDialog(""), "UpdateButtons"));
        }

        [Fact]
        public void TheGridListsTheArchivedHoleTogglesItsSelectionAndShowsItsNameParts()
        {
            Archive("Site B!P1!H2", ".hole");
            using (DeleteRestoreBase dlg = Open(Listed("_holeFolders"), ConfigElements.Hole, "Hole Name:", "Project:", "Workspace:"))
            {
                // The grid gets its window with the table's only row already added.
                dlg.Show();
                // The grid shows only the last part of the trash name, while the info pane gives
                // the parts from the hole outwards.
                Assert.Equal("H2", Get<DataTable>(dlg, "_dataTab").Rows[0][0]);
                Assert.Equal(new[] { "H2", "P1", "Site B" }, Info(dlg));
                Assert.Equal("Yes", Tap(dlg, 0));
                Assert.Equal("No", Tap(dlg, 0));
                // After two calls to the select handler the row reads Yes, which is checked after
                // the loop below.
                Call(dlg, "selectFile_Click", null, EventArgs.Empty);
                Call(dlg, "selectFile_Click", null, EventArgs.Empty);
                Assert.Equal("Yes", ((string)Get<DataTable>(dlg, "_dataTab").Rows[0][1]).Trim());
            }
        }

        [Fact]
        public void ArchivedNamesShowTheirElementsNameAndTheOwnersInTheInfoPane()
        {
            Archive("Site A!P2", ".proj");
            Archive("Lib 1!Probe2", ".probe");
            Archive("Site B", ".wkspc");
            Assert.Equal(new[] { "P2", "Site A" }, Info(Open(Listed("_projectFolders"), ConfigElements.Project, "Project Name:", "Workspace:")));
            Assert.Equal(new[] { "Probe2", "Lib 1" }, Info(Open(Listed("_probeFolders"), ConfigElements.Probe, "Probe Name:", "Probe Library:")));
            // A workspace name has a single part, so only the grid's row is checked.
            Assert.Equal("Site B", Get<DataTable>(Open(Listed("_workspaceFolders"), ConfigElements.Workspace, "Name:"), "_dataTab").Rows[0][0]);
        }

        [Fact]
        public void RestorePutsTheSelectedHoleBackInItsProjectAndCountsIt()
        {
            AddWorkspace(_mgr, "Site A");
            WorkspaceConfig site = AddWorkspace(_mgr, "Site B");
            HoleConfig hole = AddHole(AddProject(site, "P1"), "H2");
            ProjectConfig project = site.getProjects()[0];
            // Deleting from the project and then parking the folder is what Delete Element does.
            project.delete(hole);
            Park(hole, "Site B!P1!H2");
            DeleteRestoreBase dlg = Open(Listed("_holeFolders"), ConfigElements.Hole, "Hole Name:", "Project:", "Workspace:");
            Tap(dlg, 0);

            // One box is expected, reporting the count.
            List<string> texts = Answer("OK");
            Call(dlg, "menuRestore_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "Restored 1 Hole" }, texts);
            // The restored hole is found by its name under the project's folder, under its
            // original Id.
            Assert.Equal(project.FullPath + hole.Id + Path.DirectorySeparatorChar, project.FindHole(project.GetHoleId("H2")).FullPath);
            Assert.True(File.Exists(project.FullPath + hole.Id + "/.hole"));
            // A restore moves the folder out of the trash rather than copying it.
            Assert.Empty(Directory.GetDirectories(_trash));
        }

        [Fact]
        public void AWorkspaceIsRestoredBesideTheCurrentOne()
        {
            AddWorkspace(_mgr, "Site A");
            WorkspaceConfig site = AddWorkspace(_mgr, "Site B");
            _mgr.RemoveWorkspace(site);
            Park(site, "Site B");
            DeleteRestoreBase dlg = Open(Listed("_workspaceFolders"), ConfigElements.Workspace, "Name:");
            Tap(dlg, 0);

            // Yes answers the first box, which names the folder to restore into (checked below);
            // OK answers the result box.
            List<string> texts = Answer("Yes", "OK");
            Call(dlg, "menuRestore_Click", null, EventArgs.Empty);
            Assert.Contains("folder:  \"" + Program.SharedWorkspacesFolder + "\"", texts[0]);
            Assert.Equal(Program.SharedWorkspacesFolder + "Site B" + Path.DirectorySeparatorChar, _mgr.getWorkspace("Site B").FullPath);
            Assert.True(File.Exists(Program.SharedWorkspacesFolder + "Site B/.wkspc"));
        }

        [Fact]
        public void DecliningToReplaceAProbeLibraryOfTheSameNameLeavesTheArchive()
        {
            _mgr.CurrentProbLib = AddProbeLib(_mgr, "Lib 1");
            ProbeLibConfig old = AddProbeLib(_mgr, "Lib 2");
            _mgr.RemoveProbeLibrary(old);
            Park(old, "Lib 2");
            // A new library with the same name makes the restore meet a clash.
            AddProbeLib(_mgr, "Lib 2");
            DeleteRestoreBase dlg = Open(Listed("_probeLibFolders"), ConfigElements.ProbeLib, "Library Name:");
            Tap(dlg, 0);

            // Yes starts the restore, and No declines to replace the existing library.
            List<string> texts = Answer("Yes", "No");
            Call(dlg, "menuRestore_Click", null, EventArgs.Empty);
            Assert.StartsWith("Probe Library \"Lib 2\" exists", texts[1]);
            Assert.True(Directory.Exists(_trash + "Lib 2"));
        }

        [Fact]
        public void DeleteRemovesTheSelectedArchivedFolderOrDataFileForGood()
        {
            Archive("Site A!P1!H2", ".hole");
            DeleteRestoreBase holes = Open(Listed("_holeFolders"), ConfigElements.Hole, "Hole Name:", "Project:", "Workspace:");
            Tap(holes, 0);
            // One Answer covers both deletes below: an OK for each result box, in order.
            List<string> texts = Answer("OK", "OK");
            Call(holes, "menuDelete_Click", null, EventArgs.Empty);
            Assert.Empty(Directory.GetDirectories(_trash));

            HoleConfig hole = AddHole(AddProject(AddWorkspace(_mgr, "Site A"), "P1"), "H1");
            // Data files sit in the hole's "data" folder; one of the two is selected and deleted.
            File.WriteAllText(hole.FullPath + "data/H1_001.gkn", "");
            File.WriteAllText(hole.FullPath + "data/H1_002.gkn", "");
            DeleteRestoreBase files = Open(Listed("_dataFiles", hole.FullPath + "data"), ConfigElements.Data, "Hole:", "Project:", "Date/Time:");
            Assert.Equal(new[] { "H1", "P1" }, new[] { Info(files)[0], Info(files)[1] });
            Tap(files, 0);
            Call(files, "menuDelete_Click", null, EventArgs.Empty);
            // Only the selected file goes; the other stays.
            Assert.Single(Directory.GetFiles(hole.FullPath + "data"));
            Assert.Equal(new[] { "Deleted 1 Hole", "Deleted 1 Data File" }, texts);
        }
    }
}
