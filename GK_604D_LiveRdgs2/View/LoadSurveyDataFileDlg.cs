/*
 * A file-selection dialog adds Cancel and View items to the inherited menu. View takes the first
 * table row whose second column reads "Yes", stores that file's full path and closes with
 * DialogResult.Yes, while Cancel closes with DialogResult.Cancel; callers read FileSelected
 * afterwards.
 */
using System.Data;
using System.Windows.Forms;

using GK_Lib.Dialogs;

namespace GK_604D_LiveRdgs2.View
{
  public class LoadSurveyDataFileDlg : DataFileSelectionDlg
  {
    private string _fileSelected = "";
    public string FileSelected { get { return _fileSelected; } }

    public LoadSurveyDataFileDlg(string[] files, string name, bool selectMultiple) : base(files, name, selectMultiple)
    { InitControls(); }

    #region Methods

    private void InitControls()
    {
      Text = "Select Survey File:";

      MenuItem miCancel = new MenuItem();
      MenuItem miLoadSurveyData = new MenuItem();

      // Add the new menu options to the base menus
      mainMenu1.MenuItems.Add(miCancel);
      mainMenu1.MenuItems.Add(miLoadSurveyData);

      // Set the menu text
      miCancel.Text = "Cancel";
      miCancel.Click += new System.EventHandler(CancelClick);
      miLoadSurveyData.Text = "View";
      miLoadSurveyData.Click += new System.EventHandler(LoadClick);
    }

    #endregion

    #region Events
    private void CancelClick(object sender, System.EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void LoadClick(object sender, System.EventArgs e)
    {
      // Cleared first so an earlier choice cannot survive a View with nothing marked.
      _fileSelected = "";
      // Row i is paired with _fileInfo[i], so rows must stay in file order; only the first marked
      // row counts, even when multiple selection is allowed.
      for (int i = 0; i < _dataTab.Rows.Count; i++)
      {
        DataRow row = _dataTab.Rows[i];
        if ("Yes" == ((string)row[1]).Trim())
        {
          _fileSelected = _fileInfo[i].FullName;
          break;
        }
      }

      // The dialog stays open here so the user can mark a file and press View again.
      if (string.IsNullOrEmpty(_fileSelected)) { MessageBox.Show("No survey file selected to view. Please try again!", "File not selected", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1); }
      else
      {
        DialogResult = DialogResult.Yes;
        Close();
      }
    }
    #endregion
  }
}
