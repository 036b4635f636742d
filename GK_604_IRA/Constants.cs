/*
 * Application-wide fonts, file names, window titles, prompt texts, field labels, node-type names
 * and a set of numeric multipliers, all kept as static members of one static class. Nothing here
 * computes a value or changes state. The only objects it creates are the five Font instances,
 * built once when the class is first used and then shared by every reader.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GK_604_IRA
{
    /// <summary>
    /// A static class, so it is never instantiated and its members are reached as Constants.NAME.
    /// </summary>
    static class Constants
    {
        #region contants...

        /// <summary>
        /// These are static, writable fields holding single shared Font objects. Every control that
        /// uses one gets the same instance, so disposing it or replacing the field affects every
        /// user.
        /// </summary>
        public static Font FONT_REGULAR_9PT = new Font("Tahoma", 9, FontStyle.Regular);
        public static Font FONT_SMALL_BUTTON = new Font("Tahoma", 10, FontStyle.Regular);
        /// <summary>
        /// This label font is bold at 14 pt, larger than FONT_Normal at 12 pt, despite the SMAL in
        /// its name.
        /// </summary>
        public static Font FONT_SMAL_LABEL = new Font("Tahoma", 14, FontStyle.Bold);
        public static Font FONT_Normal = new Font("Tahoma", 12, FontStyle.Regular);
        public static Font FONT_MEDIUM_LABEL = new Font("Tahoma", 18, FontStyle.Regular);

        /// <summary>
        /// Values are explicit and implicit: Portrait is 0 and Landscape follows as 1. Code that
        /// stores or compares the numbers depends on this order.
        /// </summary>
        public enum Orient
        {
            Portrait = 0,
            Landscape
        }

        /// <summary>
        /// These are three unit pairs. In each pair the 2PT5 value is 0.8 times its 2SIN partner,
        /// for example 6e-4 × 0.8 = 4.8e-4. Each MM value is ten times the matching CM value (0.05
        /// against 0.005).
        /// </summary>
        public const double DR_MULT_2SIN_THETA_IN = 6e-4;
        public const double DR_MULT_2PT5SIN_THETA_IN = 4.8e-4;
        public const double DR_MULT_2SIN_THETA_MM = 0.05;
        public const double DR_MULT_2PT5SIN_THETA_MM = 0.04;
        public const double DR_MULT_2SIN_THETA_CM = 0.005;
        public const double DR_MULT_2PT5SIN_THETA_CM = 0.004;

        /// <summary>
        /// These are bare file names with no folder, so the code that opens them decides which
        /// folder they are resolved against.
        /// </summary>
        public const string CONFIG_FILE = "Config.xml";
        public const string CONVERSIONS_FILE = "Conversions.xml";
        public const string TEMP_DATA_COLLECTION_FILE = "tempDataCollection.dat";

        public const string APPLICATION_TITLE = "Caltetix LogView";

        /// <summary>
        /// These lowercase tokens are compared as exact strings wherever a date format is chosen by
        /// name.
        /// </summary>
        public const string JULIAN_DATE = "julian";
        public const string GREGORIAN_DATE = "gregorian";

        public const string CHAR_DASH = "-";
        public const string CHAR_COMMA = ",";
        /// <summary>
        /// Three dashes, distinct from the single CHAR_DASH.
        /// </summary>
        public const string DASHES = "---";

        public const string MSG_WRKSPC_TITLE_FOLDER = "Select Workspace Folder";
        public const string MSG_WRKSPC_TITLE_NAME = "Select Workspace Name";

        public const string MSG_WRKSPC_LINE1_FOLDER = "LogView stores your projects in a folder called a workspace.";
        public const string MSG_WRKSPC_LINE2_FOLDER = "Choose a workspace folder for this session.";

        public const string MSG_NO_WORKSPACES_LINE1 = "An initial folder called a workspace must be created to store projects and data in.";
        public const string MSG_NO_WORKSPACES_LINE2 = "Enter a workspace folder or use the Browse button [...] to navigate to or create a new folder.";

        public const string MSG_WORKSPACES_INIT_LINE1 = "Enter a unique, descriptive, name for the initial workspace.";
        /// <summary>
        /// The quoted word must match the text of the button the user actually presses, or the
        /// prompt points at nothing.
        /// </summary>
        public const string MSG_WORKSPACES_INIT_LINE2 = "After pressing \"Select\", you'll be asked to specify a location for your new workspace.";

        public const string MSG_WRKSPC_LINE2_NAME = "Select the workspace to switch to from the list of names below (or enter a new name):";

        public const string MSG_SELECT_PROJECT_NAME = "Select the project (or enter a new name) where the new datalogger will be imported to:";
        public const string MSG_SELECT_PROJECT_EXPORT = "Select the project to be exported:";
        public const string MSG_SELECT_HOLE_TO_EXPORT = "Select the hole to be exported:";
        public const string MSG_SELECT_PROBE_TO_EXPORT = "Select the probe to be exported:";
        public const string MSG_WRKSPC_LINE2_NEW_NAME = "Choose a name for this new workspace.";

        public const string MSG_PROBE_LIB_INIT_LINE1 = "Enter a unique, descriptive, name for the initial probe library.";
        public const string MSG_PROBE_LIB_INIT_LINE2 = "After pressing \"Select\", you'll be asked to specify a location for your new library.";

        public const string MSG_PROBE_LIB_LINE2_NAME = "Select the probe library to switch to from the list of names below (or enter a new name):";
        public const string MSG_NO_PROBE_LIB_LINE2 = "Enter a probe library folder or use the Browse button [...] to navigate to or create a new folder.";

        public const string MSG_Unstable = "Unstable";
        public const string MSG_Stable = "Stable";
        public const string MSG_UNKNOWN = "UNKNOWN";

        public const string MSG_HoleGeneralSettings = "Hole General Settings";
        public const string MSG_Hole_ID = "Hole ID:";
        public const string MSG_Hole_name = "Hole name:";
        public const string MSG_Description = "Description:";
        public const string MSG_Hole_units = "Hole units:";
        public const string MSG_Probe_name = "Probe name:";

        /// <summary>
        /// These strings name workspace node types and a metadata header. Code that matches them as
        /// text needs them spelled exactly as given here.
        /// </summary>
        public const string META_DATA_HDR = "METADATA";
        public const string WORKSPACE = "Workspace";
        public const string PROJECT = "Project";
        public const string HOLE = "Hole";
        public const string PROBE = "Probe";
        public const string PROBE_LIBRARY = "Probe Library";
        public const string INCLINOMETER = "Inclinometer";
        public const string COMPASS = "Compass";

        #endregion
    }
}
