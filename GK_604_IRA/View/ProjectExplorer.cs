/*
 * Shows the current probe library and workspace as a tree with two roots: probes under the first
 * root, and projects with their holes under the second. It also records which configuration object
 * the user has selected. Each node's Tag holds its configuration object. DrawTree builds nodes
 * from the configs sorted by creation date. RestoreTree clears the tree, redraws it, and reselects
 * an element through SetExplorerVars and then FindNodeToSelect. SetExplorerVars turns a selected
 * object into the current-object fields, the CurrentlyDisplaying label and the enabled state of
 * the context menu items. The _noReselect flag makes AfterSelect ignore selections made while the
 * tree is rebuilt or repainted. Deleting an element moves its folder into a temp folder under the
 * shared workspaces folder.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;
using GK_604_IRA.Configuration;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using System.Data.Common;
using GK_Lib.Settings.Probe;
using GK_Lib.Settings.Project;
using GK_604_IRA.Settings.Hole;
using GK_Lib.Workspace;
using GK_Lib.Workspace.Configuration;
using GK_Lib.Dialogs;
using System.IO;

namespace GK_604_IRA.View
{
    /// <summary>
    /// A TreeView subclass that the main form reaches through Program.MainForm.ProjectExplorer, as
    /// AddProjectMenu_Click shows.
    /// </summary>
    public class ProjectExplorer : TreeView
    {
        #region Constants

        /// <summary>
        /// Indexes of the two root nodes. They hold only because DrawTree adds the probe library
        /// root first and the workspace root second to an empty tree.
        /// </summary>
        private const int PROBES = 0;
        private const int WORKSPACE = 1;

        #endregion Constants

        #region Fields
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 1 means newest first and -1 means oldest first. This value is passed to
        /// CreationDateCompare for every sort in DrawTree and is kept in step with the "sortOrder"
        /// preference.
        /// </summary>
        private int _sortOrder = 1;
        /// <summary>
        /// While true, ProjectExplorer_AfterSelect returns at once. Selections made by RestoreTree
        /// or by the repaint after a rejected click then leave _currentNodeSelection alone and do
        /// not re-run SetExplorerVars.
        /// </summary>
        private bool _noReselect = false;
        /// <summary>
        /// When true, DrawTree switches the image list to 32x32 images.
        /// </summary>
        private bool _hiRes = false;
        /// <summary>
        /// The node this explorer treats as selected, which can differ from SelectedNode after a
        /// rejected selection. CurrentSelection, IsDataLoggerSelected, IsProjectSelected and the
        /// sort and delete handlers read its Tag, so a node must have been recorded before they
        /// run.
        /// </summary>
        private TreeNode _currentNodeSelection = null;
        /// <summary>
        /// The node last given highlight colours by PaintSelectedNode. The next accepted selection
        /// in AfterSelect resets its colours and clears this field.
        /// </summary>
        private TreeNode _nodeToDeselect = null;
        /// <summary>
        /// Kind label set by SetExplorerVars: "Workspace", "Project", "Probe Library", "Probe" or
        /// "Hole". FindNodeToSelect switches on it, and DeleteConfigElement puts it in the
        /// confirmation text.
        /// </summary>
        private string _currentlyDisplaying = "";
        /// <summary>
        /// DrawTree writes the workspace and probe library fields, and SetExplorerVars writes all
        /// five current-object fields. A field keeps its old value when the selection moves to
        /// another kind. The exception is selecting the workspace, which clears the project and the
        /// hole.
        /// </summary>
        private WorkspaceConfig _currentWorkspaceConfig = null;
        private ProbeLibConfig _currentProbeLibConfig = null;
        private ProbeConfig _currentProbeConfig = null;
        private ProjectConfig _currentProjectConfig = null;
        private HoleConfig _currentHoleConfig = null;
        /// <summary>
        /// Built once in InitializeTreeView. The order of its Add calls fixes each image's index,
        /// and ExplorerImageList values cast to int are used as those indexes.
        /// </summary>
        private ImageList _myImageList = null;

        #region Context menu items
        /// <summary>
        /// Menu items are kept as fields so SetExplorerVars can enable or disable them for each
        /// selected kind. InitializeTreeView gives them their text and click handlers.
        /// </summary>
        MenuItem _mnuSwWrkspc = new MenuItem();
        MenuItem _mnuSwPrbLib = new MenuItem();
        MenuItem _mnuAddProbe = new MenuItem();
        MenuItem _mnuAddProj = new MenuItem();
        MenuItem _mnuAddHole = new MenuItem();
        MenuItem _mnuDeleteElement = new MenuItem();
        MenuItem _mnuEditSets = new MenuItem();
        MenuItem _mnuSortElements = new MenuItem();
        #endregion Context menu items

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Stores the configs, sort order and resolution before InitializeTreeView, because the
        /// first DrawTree reads all of them and the sort menu's check mark depends on _sortOrder.
        /// </summary>
        public ProjectExplorer(WorkspaceConfig wrkSpcConfig, ProbeLibConfig probeLibConfig, 
            bool isHiRes)
        {
            InitializeComponent();
            this._currentWorkspaceConfig = wrkSpcConfig;
            this._currentProbeLibConfig = probeLibConfig;

            Location = new Point(0, 0);
            Name = "treeView1";


            // Only the exact text "Newest first" gives 1. Any other stored text gives -1, which is
            // oldest first.
            string sortPreference = WorkspaceManager.getInstance().Preferences.GetPreference("sortOrder", "Newest first");
            if (sortPreference == "Newest first")
                _sortOrder = 1;
            else
                _sortOrder = -1;
            _hiRes = isHiRes;
            InitializeTreeView();
        }

        #endregion Constructors

        #region Properties (18)

        /// <summary>
        /// Read-only from outside; only SetExplorerVars changes the value.
        /// </summary>
        public string CurrentlyDisplaying
        {
            get { return _currentlyDisplaying; }
        }

        // for setting the probe asscociated with this hole in the main display
        public HoleConfig CurrentHoleConfig
        {
            // Set by SetExplorerVars when a hole is selected, and cleared when the workspace is
            // selected.
            get { return _currentHoleConfig; }
        }

        public TreeNode CurrentNodeSelection
        {
            get { return _currentNodeSelection; }
        }

        public ProbeConfig CurrentProbeConfig
        {
            get { return _currentProbeConfig; }
        }

        public ProbeLibConfig CurrentProbeLibConfig
        {
            get { return _currentProbeLibConfig; }
            set { _currentProbeLibConfig = value; }
        }

        /// <summary>
        /// The first root, which DrawTree fills from the probe library. Between DeleteTree and
        /// DrawTree the collection is empty and indexing it throws.
        /// </summary>
        public TreeNode CurrentProbeLibNode
        {
            get
            {
                return this.Nodes[PROBES];
            }
        }

        public ProjectConfig CurrentProjectConfig
        {
            get { return _currentProjectConfig; }
            set { _currentProjectConfig = value; }
        }

        /// <summary>
        /// Every node DrawTree builds carries a BaseConfigObject in its Tag, so this cast holds for
        /// those nodes. It throws if no node has been recorded yet.
        /// </summary>
        public BaseConfigObject CurrentSelection
        {
            get
            {
                return (BaseConfigObject)_currentNodeSelection.Tag;
            }
        }

        public WorkspaceConfig CurrentWorkspaceConfig
        {
            get { return _currentWorkspaceConfig; }
            set { _currentWorkspaceConfig = value; }
        }

        /// <summary>
        /// Compares the recorded node's config type with DATALOGGER. Like CurrentSelection, it
        /// needs a recorded node.
        /// </summary>
        public bool IsDataLoggerSelected
        {
            get
            {
                if (((BaseConfigObject)_currentNodeSelection.Tag).ConfigType ==
                       ConfigurationType.DATALOGGER)
                    return (true);
                else
                    return (false);
            }
        }

        /// <summary>
        /// Same check as IsDataLoggerSelected, against PROJECT.
        /// </summary>
        public bool IsProjectSelected
        {
            get
            {
                if (((BaseConfigObject)_currentNodeSelection.Tag).ConfigType ==
                       ConfigurationType.PROJECT)
                    return (true);
                else
                    return (false);
            }
        }
        #endregion Properties

        #region Methods (31)

        /// <summary>
        /// Asks for confirmation, removes the selected element from its parent config and moves its
        /// folder into the temp folder. It returns "" from the workspace and probe library cases
        /// whatever the second answer was; otherwise it returns the first dialog's result as text,
        /// "Yes" or "No". Project, probe and hole deletions rebuild the tree with the parent
        /// selected and clear main-form state that pointed at the deleted element.
        /// </summary>
        private string DeleteConfigElement()
        {
            string deletedConfigName = "";
            string deletedConfigId;
            BaseConfigObject bco = null;
            // The parent node is captured before any rebuild, because RestoreTree replaces every
            // node. The old parent node is detached from the tree, but its Tag still holds the
            // parent config used below.
            TreeNode parentNode = _currentNodeSelection.Parent;

            bco = (BaseConfigObject)_currentNodeSelection.Tag;
            deletedConfigName = bco.Name;
            deletedConfigId = bco.Id;

            DialogResult result = MessageBox.Show("Are your sure that you want to delete " +
                _currentlyDisplaying +
                " element: " + deletedConfigName + "?", "Delete Element", MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            switch (result)
            {
                case DialogResult.Yes:
                    Cursor.Current = Cursors.WaitCursor;
                    string sourceFolderName = bco.FullPath;
                    // The folder name is appended straight onto SharedWorkspacesFolder, so that
                    // value must end with a backslash for the temp folder to land inside it.
                    string destFolderName = Program.SharedWorkspacesFolder + "temp$$$$" + "\\";
                    if (!Directory.Exists(destFolderName))
                    {
                        Directory.CreateDirectory(destFolderName);
                    }
                    switch (bco.ConfigType)
                    {
                        // Workspace deletion needs a second OK. The manager drops the workspace
                        // first. Any older copy with the same name in the temp folder is then
                        // deleted, since Directory.Move throws when the destination exists, and
                        // the folder is moved.
                        case ConfigurationType.WORKSPACE:
                            DialogResult wkResult = MessageBox.Show("Removal of this workspace" +
                                " will terminate this session and require selection of another" +
                                " workspace. The current workspace may be restored at a later " +
                                "time.\n\nOK to continue?", "Delete Workspace?",
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                            if (wkResult == DialogResult.OK)
                            {
                                Program.Instance.WorkspaceMgr.RemoveWorkspace((WorkspaceConfig)bco);
                                destFolderName += deletedConfigName;
                                if (Directory.Exists(destFolderName))
                                    Directory.Delete(destFolderName, true);
                                Directory.Move(sourceFolderName, destFolderName);
                                // The cursor is reset before SwitchWorkspace opens its dialog, so
                                // the dialog does not show the wait cursor.
                                Cursor.Current = Cursors.Default;
                                SwitchWorkspace();
                            }
                            Cursor.Current = Cursors.Default;
                            return "";
                        // Same steps as the workspace case, for a probe library, ending with
                        // selection of another library.
                        case ConfigurationType.PROBE_LIBRARY:
                            DialogResult libResult = MessageBox.Show("Removal of this probe library" +
                                " will require selection of another probe library. Probes referenced" +
                                " in the existing workspace may no longer be found, requiring" +
                                " additional configuration. The current probe library may be " +
                                "restored at a later time.\n\nOK to continue?", "Delete Probe Library?",
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                            if (libResult == DialogResult.OK)
                            {
                                Program.Instance.WorkspaceMgr.RemoveProbeLibrary((ProbeLibConfig)bco);
                                destFolderName += deletedConfigName;
                                if (Directory.Exists(destFolderName))
                                    Directory.Delete(destFolderName, true);
                                Directory.Move(sourceFolderName, destFolderName);
                                Cursor.Current = Cursors.Default;
                                SwitchProbeLibrary();
                            }
                            Cursor.Current = Cursors.Default;
                            return "";
                        case ConfigurationType.PROJECT:
                            // If the parent's delete returns false, none of the steps below run,
                            // so the tree, the folders and the main form stay as they were.
                            if (((BaseConfigObject)parentNode.Tag).delete(bco))
                            {
                                // refresh the tree
                                WorkspaceConfig wkConfig = Program.Instance.WorkspaceMgr.CurrentWorkspace;
                                // Redrawing with the parent config selects the workspace node, and
                                // SetExplorerVars points the current fields at the workspace.
                                RestoreTree(wkConfig, (BaseConfigObject)parentNode.Tag);
                                // The backup name joins the parent's name and the element's name
                                // with "!". For example, workspace "W1" and project "P2" give
                                // temp$$$$\W1!P2\. With no parent Tag, only the element's name is
                                // used.
                                if (parentNode.Tag == null)
                                    destFolderName += deletedConfigName + "\\";
                                else
                                {
                                    destFolderName += ((WorkspaceConfig)parentNode.Tag).Name +
                                        "!" + deletedConfigName + "\\";
                                }
                                // update file system with deletions
                                if (Directory.Exists(destFolderName))
                                    Directory.Delete(destFolderName, true);
                                Directory.Move(sourceFolderName, destFolderName);
                                // Only a deleted project takes the main form's current hole along.
                                if (((ProjectConfig)bco).Holes.Contains(Program.MainForm.CurrentHole))
                                {
                                    // Hole and probe are cleared together; SetExplorerVars sets
                                    // the main form's probe from the selected hole's ProbeID.
                                    Program.MainForm.CurrentHole = null;
                                    Program.MainForm.CurrentProbe = null;
                                }
                            }
                            break;
                        // Probes live under the probe library node, so the backup name is
                        // library!probe, built from the parent's Tag as a ProbeLibConfig.
                        case ConfigurationType.PROBE:
                            if (((BaseConfigObject)parentNode.Tag).delete(bco))
                            {
                                // refresh the tree
                                WorkspaceConfig wkConfig = Program.Instance.WorkspaceMgr.CurrentWorkspace;
                                RestoreTree(wkConfig, (BaseConfigObject)parentNode.Tag);
                                if (parentNode.Tag == null)
                                    destFolderName += deletedConfigName + "\\";
                                else
                                {
                                    destFolderName += ((ProbeLibConfig)parentNode.Tag).Name +
                                        "!" + deletedConfigName + "\\";
                                }
                                // update file system with deletions
                                if (Directory.Exists(destFolderName))
                                    Directory.Delete(destFolderName, true);
                                Directory.Move(sourceFolderName, destFolderName);
                                // The main form's probe is cleared only when its Id matches the
                                // deleted probe's Id, which was saved before deletion.
                                if (Program.MainForm.CurrentProbe != null && 
                                    Program.MainForm.CurrentProbe.Id == deletedConfigId)
                                    Program.MainForm.CurrentProbe = null;
                            }
                            break;
                        // A hole's backup name has three parts, taken from the grandparent and
                        // parent Tags. For example, W1!P2!H3 for hole "H3" in project "P2" of
                        // workspace "W1".
                        case ConfigurationType.HOLE:
                            if (((BaseConfigObject)parentNode.Tag).delete(bco))
                            {
                                // refresh the tree
                                WorkspaceConfig wkConfig = Program.Instance.WorkspaceMgr.CurrentWorkspace;
                                RestoreTree(wkConfig, (BaseConfigObject)parentNode.Tag);
                                if (parentNode.Tag == null)
                                    destFolderName += deletedConfigName + "\\";
                                else
                                    destFolderName += ((WorkspaceConfig)parentNode.Parent.Tag).Name + "!" +
                                        ((ProjectConfig)parentNode.Tag).Name + "!" + deletedConfigName + "\\";
                                // update file system with deletions
                                if (Directory.Exists(destFolderName))
                                    Directory.Delete(destFolderName, true);
                                Directory.Move(sourceFolderName, destFolderName);
                                // The main form's hole is cleared only when its Id matches the
                                // deleted hole's Id.
                                if (Program.MainForm.CurrentHole != null && 
                                    Program.MainForm.CurrentHole.Id == deletedConfigId)
                                    Program.MainForm.CurrentHole = null;
                            }
                            break;
                    }
                    // After the type switch, control reaches the cursor reset and returns "Yes".
                    break;
                // On "No" nothing changes and "No" is returned.
                case DialogResult.No:
                    break;
            }
            Cursor.Current = Cursors.Default;
            return result.ToString();
        }
        /// <summary>
        /// RestoreTree calls this before DrawTree, because DrawTree appends the roots and relies on
        /// them landing at PROBES and WORKSPACE.
        /// </summary>
        private void DeleteTree()
        {
            if (this.Nodes != null && this.Nodes.Count > 0)
            {
                this.Nodes.Clear();
            }
        }
        /// <summary>
        /// Builds both roots and their children inside BeginUpdate and EndUpdate, so the control
        /// repaints once. It expects an empty tree; on a filled tree the new roots would follow the
        /// old ones and the root indexes would point at the old roots. Children are placed by the
        /// counters i and j, which match node indexes because each Add appends.
        /// </summary>
        private void DrawTree(WorkspaceConfig parent, ProbeLibConfig parentProbeLib)
        {
            int i = 0;
            int j = 0;
            // The displayed configs become the current ones here, before any selection is applied.
            _currentWorkspaceConfig = parent;
            _currentProbeLibConfig = parentProbeLib;

            this.BeginUpdate();
            this.ImageList = _myImageList;
            // Only a hi-res view changes ImageSize; otherwise the list keeps its default size.
            if (_hiRes)
                this.ImageList.ImageSize = new Size(32, 32);
            this.Nodes.Add("Probe Library: " + parentProbeLib.Name);
            // Only ImageIndex is set on this root. The expand and collapse handlers set both
            // indexes later.
            this.Nodes[PROBES].ImageIndex = (int)ExplorerImageList.WRKSPC_CLOSED;
            this.Nodes[PROBES].Tag = parentProbeLib;
            // The handler attached by the previous redraw is taken off first, so redraws do not
            // pile up handlers on top of the one InitializeTreeView attaches.
            this.AfterCollapse -= new TreeViewEventHandler(ProjectExplorer_AfterCollapse);
            this.AfterCollapse += new TreeViewEventHandler(ProjectExplorer_AfterCollapse);

            // Probes are copied into a new list and sorted by creation date with _sortOrder. An
            // exception from the sort is caught, and drawing goes on with the list as it stands.
            List<BaseConfigObject> probeList = parentProbeLib.Probes.Cast<BaseConfigObject>().ToList();
            // create sort method object based upon creation date and sort order
            // sort the projects list
            try
            {
                probeList.Sort(new CreationDateCompare(_sortOrder));
            }
            catch (Exception e)
            { }
            foreach (ProbeConfig bco in probeList)
            {
                // A null entry is skipped without advancing i, so i stays equal to the index of
                // the next added node.
                if (bco == null)
                    continue;
                // Probes and holes are labelled by GetLabel, while projects get a "Project: "
                // prefix on their name.
                this.Nodes[PROBES].Nodes.Add(bco.GetLabel());
                this.Nodes[PROBES].Nodes[i].ImageIndex = (int)ExplorerImageList.PROBE;
                this.Nodes[PROBES].Nodes[i].SelectedImageIndex = (int)ExplorerImageList.PROBE;
                this.Nodes[PROBES].Nodes[i++].Tag = bco;
            }

            this.Nodes.Add("Workspace: "+ parent.Name);
            // set image index
            this.Nodes[WORKSPACE].ImageIndex = (int)ExplorerImageList.WRKSPC_CLOSED;
            this.Nodes[WORKSPACE].Tag = parent;
            i = 0;
            // Projects are sorted the same way as probes, with the same caught exception.
            List<BaseConfigObject> projects = parent.getProjects().Cast<BaseConfigObject>().ToList();
            // create sort method object based upon creation date and sort order
            // sort the projects list
            try
            {
                projects.Sort(new CreationDateCompare(_sortOrder));
            }
            catch (Exception e)
            { }
            foreach (ProjectConfig bco in projects)
            {
                this.Nodes[WORKSPACE].Nodes.Add("Project: " + bco.Name);
                // set image index
                this.Nodes[WORKSPACE].Nodes[i].ImageIndex = (int)ExplorerImageList.PROJECT;
                this.Nodes[WORKSPACE].Nodes[i].SelectedImageIndex = (int)ExplorerImageList.PROJECT;
                // set its tag value so we can easily retrieve the objects
                this.Nodes[WORKSPACE].Nodes[i].Tag = bco;
                // Each project's holes are sorted with the same comparer, and j restarts at 0 for
                // each project's children.
                List<BaseConfigObject> holes = bco.Holes.Cast<BaseConfigObject>().ToList();
                j = 0;
                holes.Sort(new CreationDateCompare(_sortOrder));
                foreach (HoleConfig hbco in holes)
                {
                    this.Nodes[WORKSPACE].Nodes[i].Nodes.Add(hbco.GetLabel());
                    this.Nodes[WORKSPACE].Nodes[i].Nodes[j].ImageIndex = 
                        (int)ExplorerImageList.HOLE;
                    this.Nodes[WORKSPACE].Nodes[i].Nodes[j].SelectedImageIndex =
                        (int)ExplorerImageList.HOLE;
                    this.Nodes[WORKSPACE].Nodes[i].Nodes[j].Tag = hbco;
                    j++;
                }
                i++;
            }
            // The workspace root is expanded first. The loop below walks the same sorted projects
            // list as the build loop, so position i still finds each project's node. Only projects
            // whose IsExpanded flag is set reopen; the expand and collapse handlers keep that
            // flag.
            this.Nodes[WORKSPACE].Expand();
            i = 0;
            foreach (ProjectConfig bco in projects)
            {
                if (bco.IsExpanded)
                    this.Nodes[WORKSPACE].Nodes[i].Expand();
                i++;
            }
            // i now counts the projects. With none, the workspace root is collapsed; otherwise it
            // gets the open icon for its selected image.
            if (i == 0)
                this.Nodes[WORKSPACE].Collapse();
            else
                this.Nodes[WORKSPACE].SelectedImageIndex = 
                    (int)ExplorerImageList.WRKSPC_OPEN;

            this.EndUpdate();
        }

        /// <summary>
        /// Runs once from the constructor: builds the image list, draws the first tree, attaches
        /// the select, expand and collapse handlers, and builds the context menu. The select and
        /// expand handlers are attached after the first DrawTree, so they do not run while that
        /// first tree is built.
        /// </summary>
        private void InitializeTreeView()
        {
            // The add order fixes the indexes: closed workspace 0, project 1, hole 2, probe 3,
            // open workspace 4. ExplorerImageList values must equal these numbers.
            _myImageList = new ImageList();
            _myImageList.Images.Add(GK_Lib.Resources.MyResources.GetImage("IMG_WRKSPC_CLOSED"));
            _myImageList.Images.Add(GK_Lib.Resources.MyResources.GetImage("IMG_PROJECT"));
            _myImageList.Images.Add(GK_604_IRA.Properties.Resources.IMG_HOLE);
            _myImageList.Images.Add(GK_Lib.Resources.MyResources.GetImage("IMG_PROBE"));
            _myImageList.Images.Add(GK_Lib.Resources.MyResources.GetImage("IMG_WRKSPC_OPEN"));

            DrawTree(_currentWorkspaceConfig, _currentProbeLibConfig);
            this.Visible = true;

            // we want to storey the user's selection
            this.AfterSelect += new
                System.Windows.Forms.TreeViewEventHandler(ProjectExplorer_AfterSelect);
            this.AfterExpand += new
                System.Windows.Forms.TreeViewEventHandler(this.ProjectExplorer_AfterExpand);
            this.AfterCollapse += new
                System.Windows.Forms.TreeViewEventHandler(this.ProjectExplorer_AfterCollapse);

            // The items come from field initializers; here they get text, handlers and order.
            // Items with the text "-" show as separators.
            ContextMenu menu = new ContextMenu();
            _mnuSwWrkspc.Text = "Switch Workspace";
            _mnuSwWrkspc.Click += new EventHandler(this.SwitchWorkspaceMenu_Click);
            menu.MenuItems.Add(_mnuSwWrkspc);
            _mnuSwPrbLib.Text = "Switch Probe Library";
            _mnuSwPrbLib.Click += new EventHandler(this.SwitchProbeLibMenu_Click);
            menu.MenuItems.Add(_mnuSwPrbLib);
            _mnuAddProj.Text = "Add Project";
            _mnuAddProj.Click += new EventHandler(this.AddProjectMenu_Click);
            menu.MenuItems.Add(_mnuAddProj);
            _mnuAddHole.Text = "Add Hole";
            _mnuAddHole.Click += new EventHandler(this.AddHoleMenu_Click);
            menu.MenuItems.Add(_mnuAddHole);
            _mnuAddProbe.Text = "Add Probe";
            _mnuAddProbe.Click += new EventHandler(this.AddProbeMenu_Click);
            menu.MenuItems.Add(_mnuAddProbe);
            MenuItem divider0 = new MenuItem();
            divider0.Text = "-";
            menu.MenuItems.Add(divider0);
            _mnuDeleteElement.Text = "Delete Element";
            _mnuDeleteElement.Click += new EventHandler(this._mnuDeleteElement_Click);
            menu.MenuItems.Add(_mnuDeleteElement);
            MenuItem divider1 = new MenuItem();
            divider1.Text = "-";
            menu.MenuItems.Add(divider1);
            _mnuEditSets.Text = "Edit Settings";
            _mnuEditSets.Click += new EventHandler(this.EditSettingsMenu_Click);
            menu.MenuItems.Add(_mnuEditSets);
            _mnuSortElements.Text = "Sort Elements";
            // The two sort choices are local items. The sort handlers reach them through
            // _mnuSortElements.MenuItems to uncheck both, then check the sender.
            MenuItem mnuSortLast1st = new MenuItem();
            mnuSortLast1st.Text = "Newest first";
            _mnuSortElements.MenuItems.Add(mnuSortLast1st);
            mnuSortLast1st.Click += new EventHandler(this.SortNewestFirst_Click);
            MenuItem mnuSort1stLast = new MenuItem();
            mnuSort1stLast.Text = "Oldest first";
            _mnuSortElements.MenuItems.Add(mnuSort1stLast);
            mnuSort1stLast.Click += new EventHandler(this.SortOldestFirst_Click);
            menu.MenuItems.Add(_mnuSortElements);
            // The starting check mark follows _sortOrder, which the constructor read from the
            // preference.
            if (_sortOrder < 0)
                mnuSort1stLast.Checked = true;
            else
                mnuSortLast1st.Checked = true;
            this.ContextMenu = menu;
        }
        /// <summary>
        /// Makes the recorded node the control's selected node, gives the tree focus and paints the
        /// node in highlight colours. It remembers the node in _nodeToDeselect so AfterSelect can
        /// reset it later. Nothing happens when the tree is hidden or no node is recorded. Setting
        /// SelectedNode raises AfterSelect, so the calls from AfterSelect and RestoreTree run with
        /// _noReselect true.
        /// </summary>
        private void PaintSelectedNode()
        {
            if (this.Visible && _currentNodeSelection != null)
            {
                try
                {
                    this.SelectedNode = _currentNodeSelection;
                    // Mono paints the selected node of an unfocused tree in the tree's back colour,
                    // which would hide the highlight text, so the tree takes the focus.
                    this.Focus();
                    this.SelectedNode.ForeColor = SystemColors.HighlightText;
                    this.SelectedNode.BackColor = SystemColors.Highlight;
                    _nodeToDeselect = this.SelectedNode;
                }
                catch (Exception e)
                {
                    string msg = e.Message;
                }
            }
        }
        private void _mnuDeleteElement_Click(object sender, EventArgs e)
        {
            // The delete flow works on the recorded node; its returned text is not used here.
            DeleteConfigElement();
        }

        private void EditSettingsMenu_Click(object sender, EventArgs e)
        {
            // Edit Settings is handed on to the main form.
            Program.MainForm.EditExplorerElement();
        }

        /// <summary>
        /// Unchecks both sort items, checks the clicked one, stores the choice and sets _sortOrder.
        /// It then redraws with the same element reselected, so the new order shows at once.
        /// </summary>
        private void SortNewestFirst_Click(object sender, EventArgs e)
        {
            foreach (MenuItem mi in _mnuSortElements.MenuItems)
                mi.Checked = false;
            ((MenuItem)sender).Checked = true;
            // The sort choice is stored under the "sortOrder" preference key, the same key the
            // constructor reads it from.
            WorkspaceManager.getInstance().Preferences.SetPreference("sortOrder", "Newest first");
            _sortOrder = 1;
            RestoreTree(_currentWorkspaceConfig, (BaseConfigObject)_currentNodeSelection.Tag);
        }

        /// <summary>
        /// Mirror of SortNewestFirst_Click, with "Oldest first" and -1.
        /// </summary>
        private void SortOldestFirst_Click(object sender, EventArgs e)
        {
            foreach (MenuItem mi in _mnuSortElements.MenuItems)
                mi.Checked = false;
            ((MenuItem)sender).Checked = true;
            WorkspaceManager.getInstance().Preferences.SetPreference("sortOrder", "Oldest first");
            _sortOrder = -1;
            RestoreTree(_currentWorkspaceConfig, (BaseConfigObject)_currentNodeSelection.Tag);
        }

        private void SwitchWorkspaceMenu_Click(object sender, EventArgs e)
        {
            SwitchWorkspace();
        }

        private void SwitchProbeLibMenu_Click(object sender, EventArgs e)
        {
            SwitchProbeLibrary();
        }

        /// <summary>
        /// Add Project is enabled only while the workspace is selected, so the recorded node's Tag
        /// is the WorkspaceConfig cast below. On OK, RestoreTree clears every node, including the
        /// one just added, redraws from the workspace config and selects the new project.
        /// </summary>
        private void AddProjectMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            TreeNode node = _currentNodeSelection;
            ProjectPropertiesDialog dialog = new ProjectPropertiesDialog(node);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                TreeNode newNode = new TreeNode(dialog.Project.Name);
                newNode.Tag = dialog.Project;
                node.Nodes.Add(newNode);
                Program.MainForm.ProjectExplorer.RestoreTree((WorkspaceConfig)node.Tag, dialog.Project);
                Cursor.Current = Cursors.Default;
            }
            dialog.Dispose();
            // The main form is made visible after the dialog closes, whether or not OK was
            // pressed.
            Program.MainForm.Visible = true;
        }

        /// <summary>
        /// Add Hole is enabled only while a project is selected. The dialog receives the project
        /// node, and unlike AddProjectMenu_Click no RestoreTree call is made here.
        /// </summary>
        private void AddHoleMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            TreeNode node = _currentNodeSelection;
            HolePropertiesDialog dialog = new HolePropertiesDialog(node);
            dialog.ShowDialog(); // we don't need the return value...the owner is doing it!
            dialog.Dispose();
            // The dialog redrew the tree while it had the focus; the tree takes it back so the
            // new hole shows selected.
            this.Focus();
        }

        /// <summary>
        /// Add Probe is enabled only while the probe library is selected. After the dialog closes,
        /// the tree is rebuilt with dialog.Probe as the element to select, as long as
        /// Program.MainForm exists.
        /// </summary>
        private void AddProbeMenu_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            TreeNode node = _currentNodeSelection;
            ProbePropertiesDialog dialog = new ProbePropertiesDialog(node);
            dialog.ShowDialog(); // we don't need the return value...the owner is doing it!
            WorkspaceConfig wkConfig = Program.Instance.WorkspaceMgr.CurrentWorkspace;
            if(!(null == Program.MainForm))
                RestoreTree(wkConfig, dialog.Probe);
            dialog.Dispose();
        }

        /// <summary>
        /// Records a project's collapse on its config, so the next DrawTree keeps it closed. The
        /// probe library and workspace roots get the closed icon, while probe and hole nodes are
        /// left as they are.
        /// </summary>
        private void ProjectExplorer_AfterCollapse(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.PROJECT)
                ((ProjectConfig)e.Node.Tag).IsExpanded = false;
            else if (((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.WORKSPACE  ||
                ((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.PROBE_LIBRARY)
            {
                e.Node.ImageIndex = (int)ExplorerImageList.WRKSPC_CLOSED;
                e.Node.SelectedImageIndex = (int)ExplorerImageList.WRKSPC_CLOSED;
            }
        }

        /// <summary>
        /// Counterpart of the collapse handler. The IsExpanded flag set here is what DrawTree reads
        /// to reopen a project after a redraw.
        /// </summary>
        private void ProjectExplorer_AfterExpand(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.PROJECT)
                ((ProjectConfig)e.Node.Tag).IsExpanded = true;
            else if (((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.WORKSPACE||
                ((BaseConfigObject)e.Node.Tag).ConfigType == ConfigurationType.PROBE_LIBRARY)
            {
                e.Node.ImageIndex = (int)ExplorerImageList.WRKSPC_OPEN;
                e.Node.SelectedImageIndex = (int)ExplorerImageList.WRKSPC_OPEN;
            }
        }

        /// <summary>
        /// Records the clicked node and applies it through SetExplorerVars, which returns false
        /// only for a null Tag. On success, colours left by PaintSelectedNode are reset. On
        /// failure, the previous node is recorded again and repainted with _noReselect set, so the
        /// repaint's own AfterSelect is ignored.
        /// </summary>
        private void ProjectExplorer_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (_noReselect)
                return;
            TreeNode tempNode = _currentNodeSelection;
            _currentNodeSelection = e.Node;

            // look for the project
            if (SetExplorerVars((BaseConfigObject)e.Node.Tag))
            {
                if (_nodeToDeselect != null)
                {
                    // DarkBlue on the window colour is what an unhighlighted node gets back here.
                    _nodeToDeselect.ForeColor = Color.DarkBlue;
                    _nodeToDeselect.BackColor = SystemColors.Window;
                    _nodeToDeselect = null;
                }
            }
            else
            {
                // broken so allow selection to stay on old one
                _currentNodeSelection = tempNode;
                _noReselect = true;
                PaintSelectedNode();
                _noReselect = false;
            }
        }

        /// <summary>
        /// This method finds and indentifies the last node that the user opened...probably a
        /// project or a log session
        /// </summary>
        public void FindNodeToSelect(string displaying)
        {
            // Finds the node whose Tag is the current project or hole config and paints it. For
            // "Probe", "Probe Library" or an empty label it returns without painting. A missed
            // project leaves the previously recorded node in place. The hole search starts from
            // null, so a miss leaves nothing recorded and PaintSelectedNode does nothing.
            switch (displaying)
            {
                case "Project":
                    foreach (TreeNode n in this.Nodes[WORKSPACE].Nodes)
                    {
                        if ((ProjectConfig)n.Tag == _currentProjectConfig)
                        {
                            _currentNodeSelection = n;
                            break;
                        }
                    }
                    break;
                case "Hole":
                    _currentNodeSelection = null;
                    // Searches two levels, projects and then their holes, and stops both loops at
                    // the first match.
                    foreach (TreeNode n in this.Nodes[WORKSPACE].Nodes)
                    {
                        foreach (TreeNode m in n.Nodes)
                        {
                            if ((HoleConfig)m.Tag == _currentHoleConfig)
                            {
                                _currentNodeSelection = m;
                                break;
                            }
                        }
                        if (_currentNodeSelection != null)
                            break;
                    }
                    break;
                case "Workspace":
                    _currentNodeSelection = this.Nodes[WORKSPACE];
                    break;
                default:
                    return;
            }
            PaintSelectedNode();
        }
        /// <summary>
        /// This method restores the tree control to a previous state...after calling DeleteTree()
        /// </summary>
        /// <param name="parentWrkspc">the workspace to restore</param>
        /// <param name="configObject">the element to select after restoring; a probe library
        /// replaces the displayed probe library</param>
        public void RestoreTree(WorkspaceConfig parentWrkspc, BaseConfigObject configObject)
        {
            // Order matters. DeleteTree empties the roots so DrawTree's fixed indexes hold, and
            // SetExplorerVars sets the current fields and label from configObject.
            // FindNodeToSelect then uses those to pick and paint a node. For example, passing a
            // project gives "Project", and that project's node is reselected.
            _noReselect = true; // to prevent onAfterSelect from capturing change in selection by
            // this method
            DeleteTree();
            // Only a ProbeLibConfig passed as configObject replaces the displayed library. The
            // test is an exact type match, so a subclass would not count.
            if (configObject.GetType() == typeof(ProbeLibConfig))
                DrawTree(parentWrkspc, (ProbeLibConfig)configObject);
            else
                DrawTree(parentWrkspc, _currentProbeLibConfig);
            SetExplorerVars(configObject);
            FindNodeToSelect(_currentlyDisplaying);
            _noReselect = false;
        }

        /// <summary>
        /// Points the current-object fields at bco, sets the label and enables the menu items for
        /// that kind. Add Project goes with the workspace, Add Hole with a project and Add Probe
        /// with the probe library; sorting is off for probes and holes. It returns false only for
        /// null.
        /// </summary>
        public bool SetExplorerVars(BaseConfigObject bco)
        {
            string fullPath = "";
            string owningConfigName = "";
            if (null == bco)
                return false; ;
            switch (bco.ConfigType)
            {
                case ConfigurationType.WORKSPACE:
                    _currentlyDisplaying = "Workspace";
                    _currentWorkspaceConfig = (WorkspaceConfig)bco;
                    _currentProjectConfig = null;
                    _currentHoleConfig = null;
                    _mnuSwWrkspc.Enabled = true;
                    _mnuAddProj.Enabled = true;
                    _mnuAddHole.Enabled = false;
                    _mnuAddProbe.Enabled = false;
                    _mnuEditSets.Enabled = true;
                    _mnuSortElements.Enabled = true;
                    break;
                case ConfigurationType.PROJECT:
                    _currentlyDisplaying = "Project";
                    _currentProjectConfig = (ProjectConfig)bco;
                    _mnuSwWrkspc.Enabled = true;
                    _mnuAddProj.Enabled = false;
                    _mnuAddHole.Enabled = true;
                    _mnuAddProbe.Enabled = false;
                    _mnuEditSets.Enabled = true;
                    _mnuSortElements.Enabled = true;
                    break;
                case ConfigurationType.PROBE_LIBRARY:
                    _currentlyDisplaying = "Probe Library";
                    _currentProbeLibConfig = (ProbeLibConfig)bco;
                    _mnuSwWrkspc.Enabled = true;
                    _mnuAddProj.Enabled = false;
                    _mnuAddHole.Enabled = false;
                    _mnuAddProbe.Enabled = true;
                    _mnuEditSets.Enabled = true;
                    _mnuSortElements.Enabled = true;
                    break;
                case ConfigurationType.PROBE:
                    _currentlyDisplaying = "Probe";
                    _currentProbeConfig = (ProbeConfig)bco;
                    _mnuSwWrkspc.Enabled = true;
                    _mnuAddProj.Enabled = false;
                    _mnuAddHole.Enabled = false;
                    _mnuAddProbe.Enabled = false;
                    _mnuEditSets.Enabled = true;
                    _mnuSortElements.Enabled = false;
                    break;
                case ConfigurationType.HOLE:
                    _currentlyDisplaying = "Hole";
                    _currentHoleConfig = (HoleConfig)bco;
                    // The owning folder name is cut from the hole's FullPath. For example, with
                    // path C:\ws\P2\H3 and Id "H3", the text before the Id less one separator is
                    // C:\ws\P2, and its last segment is "P2". The Id must occur in FullPath;
                    // otherwise the length is negative and Substring throws.
                    fullPath = _currentHoleConfig.FullPath;
                    fullPath = fullPath.Substring(0, fullPath.IndexOf(bco.Id) - 1);
                    owningConfigName = fullPath.Substring(fullPath.LastIndexOf("\\") + 1);
                    Program.MainForm.CurrentHole = _currentHoleConfig;
                    _mnuSwWrkspc.Enabled = true;
                    _mnuAddProj.Enabled = false;
                    _mnuAddHole.Enabled = false;
                    _mnuAddProbe.Enabled = false;
                    _mnuEditSets.Enabled = true;
                    _mnuSortElements.Enabled = false;
                    // set the current probe to the probe associated with this hole or null
                    Program.MainForm.CurrentProbe =
                        Program.Instance.WorkspaceMgr.CurrentProbLib.GetProbe(
                        _currentHoleConfig.ProbeID);
                    Program.MainForm.LiveReadingsEnableDisable = 
                        !(null == _currentHoleConfig);
                    break;
                default:
                    // Other config types return true without changing anything, so AfterSelect
                    // treats them as accepted.
                    return true;
            }
            return true;
        }

        /// <summary>
        /// On OK, the library chosen in the dialog is read back from the workspace manager into
        /// _currentProbeLibConfig before RestoreTree. Passing the workspace as the selection makes
        /// DrawTree draw that field, and the workspace node ends up selected.
        /// </summary>
        public void SwitchProbeLibrary()
        {
            ProbeLibrarySelectionDialog plDlg =
                new ProbeLibrarySelectionDialog(Program.Instance, false);
            DialogResult res = plDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                WorkspaceConfig wkConfig = Program.Instance.WorkspaceMgr.CurrentWorkspace;
                _currentProbeLibConfig = Program.Instance.WorkspaceMgr.CurrentProbLib;
                // redraw the Tree view
                RestoreTree(wkConfig, wkConfig);
                this.Visible = true;
            }
            plDlg.Dispose();
        }

        /// <summary>
        /// On OK, the manager's current workspace is redrawn and selected. The displayed probe
        /// library stays as it was, since the workspace is passed as the selection.
        /// </summary>
        public void SwitchWorkspace()
        {
            WorkspaceSelectionDialog wksDlg =
                new WorkspaceSelectionDialog("SELSAVIO-604D", false);
            DialogResult res = wksDlg.ShowDialog();
            if (res == DialogResult.OK)
            {
                WorkspaceConfig wkConfig = Program.Instance.WorkspaceMgr.CurrentWorkspace;
                // redraw the Tree view
                RestoreTree(wkConfig, wkConfig);
                this.Visible = true;
            }
            wksDlg.Dispose();
        }
        #endregion Methods

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container when there is one, then the TreeView itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.Location = new Point(0, 0);
            this.Name = "treeView1";
            this.Size = new Size(240, 241);
            this.TabIndex = 0;
            // 
            // ProjectExplorer
            // 
            this.ClientSize = new Size(240, 268);
            this.Name = "ProjectExplorer";
            this.ResumeLayout(false);

        }

        #endregion


        #endregion
    }

}
