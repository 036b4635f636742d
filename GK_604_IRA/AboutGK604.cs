/*
 * Builds a simple about window whose text comes entirely from the executing assembly's attributes.
 * The constructor reads the properties once, and each property looks up one attribute through the
 * generic helper at the bottom; the joined lines go into a single label that fills the form.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace GK_604_IRA
{
    /// <summary>
    /// About box in the style of the Visual Studio AboutBox template: shows the program's
    /// assembly attributes, which its properties read.
    /// </summary>
    public class AboutGK604 : Form
    {
        public AboutGK604()
        {
            this.Text = "About " + AssemblyTitle;
            Label info = new Label();
            info.Dock = DockStyle.Fill;
            info.Text = AssemblyProduct + "\nVersion " + AssemblyVersion + "\n" + AssemblyCopyright
                + "\n" + AssemblyCompany + "\n\n" + AssemblyDescription;
            this.Controls.Add(info);
        }

        public string AssemblyTitle
        {
            get { return GetAttribute<AssemblyTitleAttribute>().Title; }
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        public string AssemblyDescription
        {
            get { return GetAttribute<AssemblyDescriptionAttribute>().Description; }
        }

        public string AssemblyProduct
        {
            get { return GetAttribute<AssemblyProductAttribute>().Product; }
        }

        public string AssemblyCopyright
        {
            get { return GetAttribute<AssemblyCopyrightAttribute>().Copyright; }
        }

        public string AssemblyCompany
        {
            get { return GetAttribute<AssemblyCompanyAttribute>().Company; }
        }

        private static T GetAttribute<T>() where T : Attribute
        {
            // Looks T up on the executing assembly, which is the one holding this class, so the
            // values describe this program's build.
            return (T)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T));
        }
    }
}
