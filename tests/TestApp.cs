using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Manager;
using GK_604_IRA;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What the test classes share: the program's static state pointed at a temp folder, a
    /// configuration and its elements, and reflection on the forms under test.
    /// </summary>
    internal static class TestApp
    {
        internal const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>A new folder path in the temp folder, prefix + a GUID, ending in a separator (not created).</summary>
        internal static string TempFolder(string prefix)
        {
            return Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        }

        /// <summary>Points the program's application data folder, and so its shared folders, at folder.</summary>
        internal static void UseAppData(string folder)
        {
            typeof(Program).GetField("_commonAppDataFolder", Any).SetValue(null, folder);
        }

        /// <summary>A new Program (its constructor is private), registered as Program.Instance.</summary>
        internal static Program NewProgram()
        {
            Program program = (Program)Activator.CreateInstance(typeof(Program), true);
            typeof(Program).GetField("_program", Any).SetValue(null, program);
            return program;
        }

        /// <summary>A new configuration: folder + "Config.xml" and folder + "Conversions.xml".</summary>
        internal static WorkspaceManager NewConfiguration(string folder)
        {
            return WorkspaceManager.createNewConfiguration(folder + "Config.xml", folder + "Conversions.xml");
        }

        /// <summary>A new workspace saved in folder (by default the shared workspaces folder + name), registered in mgr.</summary>
        internal static WorkspaceConfig AddWorkspace(WorkspaceManager mgr, string name, string folder = null)
        {
            WorkspaceConfig ws = new WorkspaceConfig("", name, "", "", true);
            ws.saveAsNewConfiguration(folder ?? Program.SharedWorkspacesFolder + name);
            mgr.AddWorkspace(ws);
            return ws;
        }

        /// <summary>A new probe library saved in folder (by default the shared probe library folder + name), registered in mgr.</summary>
        internal static ProbeLibConfig AddProbeLib(WorkspaceManager mgr, string name, string folder = null)
        {
            ProbeLibConfig lib = new ProbeLibConfig("", name, "", "", true);
            lib.saveAsNewConfiguration(folder ?? Program.SharedProbeLibFolder + name);
            mgr.AddProbeLib(lib);
            return lib;
        }

        internal static ProjectConfig AddProject(WorkspaceConfig ws, string name)
        {
            ProjectConfig project = new ProjectConfig(ProjectConfig.generateNewId());
            project.Name = name;
            ws.addProject(project);
            return project;
        }

        internal static HoleConfig AddHole(ProjectConfig project, string name)
        {
            HoleConfig hole = new HoleConfig(HoleConfig.generateNewId());
            hole.Name = name;
            project.AddHole(hole);
            return hole;
        }

        /// <summary>
        /// The form whose modal loop runs now (Mono keeps it in the thread's context): a form that was
        /// answered stays there until its loop ends, so the form under it is not answered too early.
        /// </summary>
        private static Form Waiting()
        {
            Type thread = typeof(Application).GetNestedType("MWFThread", Any);
            object context = thread.GetProperty("Context", Any).GetValue(thread.GetProperty("Current", Any).GetValue(null));
            return context == null ? null : ((ApplicationContext)context).MainForm;
        }

        /// <summary>
        /// Runs run, answering each modal form it shows with the next answer; returns each form's
        /// message (a message box's text, else its title). A form beyond the answers is cancelled.
        /// </summary>
        internal static List<string> Answering(Action run, params Action<Form>[] answers)
        {
            List<string> seen = new List<string>();
            EventHandler idle = (s, e) =>
            {
                Form top = Waiting();
                if (top == null || !top.Visible || top.DialogResult != DialogResult.None) return;
                seen.Add(IsMessageBox(top, out string msg) ? msg : top.Text);
                if (seen.Count > answers.Length) top.DialogResult = DialogResult.Cancel;
                else answers[seen.Count - 1](top);
            };
            Application.Idle += idle;
            try
            {
                run();
            }
            finally
            {
                Application.Idle -= idle;
            }
            Assert.True(seen.Count <= answers.Length, "unanswered: " + string.Join(" | ", seen));
            return seen;
        }

        /// <summary>Whether f is Mono's message box form, which keeps its message in "msgbox_text".</summary>
        internal static bool IsMessageBox(Form f, out string text)
        {
            FieldInfo field = f.GetType().GetField("msgbox_text", Any);
            text = field == null ? null : (string)field.GetValue(f);
            return field != null;
        }

        internal static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        internal static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, Any).Invoke(o, args);
        }

        /// <summary>Types text into a selection dialog's field and presses Select.</summary>
        internal static Action<Form> Fill(string text)
        {
            return f =>
            {
                f.Controls.OfType<TextBox>().First().Text = text;
                Press("Select")(f);
            };
        }

        /// <summary>Clicks the menu item or button labelled label.</summary>
        internal static Action<Form> Press(string label)
        {
            return f =>
            {
                MenuItem item = (f.Menu == null) ? null : f.Menu.MenuItems.Cast<MenuItem>().FirstOrDefault(m => m.Text == label);
                if (item != null) item.PerformClick();
                else f.Controls.OfType<Button>().First(b => b.Text.Trim() == label).PerformClick();
            };
        }
    }
}
