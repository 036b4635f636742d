using System;
using System.Drawing;
using System.Windows.Forms;
using GK_Lib.utils;

namespace GK_Lib.Settings
{
    /// <summary>Raised by a wizard page's previous or next button.</summary>
    public delegate void PrevNextButtonClickEvent(object sender, EventArgs e);

    /// <summary>Raised when a field of a wizard page gains or loses focus; the sender is the field.</summary>
    public delegate void FocusChangedEvent(object sender, EventArgs e);

    /// <summary>
    /// A page of a settings wizard: the derived page's group pane and error label, and previous and
    /// next buttons that the owning dialog listens to.
    /// </summary>
    public abstract class DialogPane : Panel
    {
        internal const string NameRequired = "A name is required";

        /// <summary>Design pads; the derived page scales them in place once.</summary>
        protected int _xPad = 5;
        protected int _yPad = 5;
        /// <summary>True on high-resolution (192 DPI) screens; selects the larger images.</summary>
        protected bool _hiRes;
        protected GroupingPanel _myPane;
        protected Label errorMessageLabel = new Label();
        protected ImageButton _nextBtn = new ImageButton(false, null);
        protected ImageButton _prevBtn = new ImageButton(false, null);

        public event PrevNextButtonClickEvent PreviousButtonClick;
        public event PrevNextButtonClickEvent NextButtonClick;
        public event FocusChangedEvent GotFocusEvent;
        public event FocusChangedEvent LostFocusEvent;

        protected DialogPane()
        {
            _hiRes = GraphicUtils.HiRes;
            errorMessageLabel.ForeColor = Color.Red;
            // Sized to its text: the pages size it to a control height, less than a line under Mono.
            errorMessageLabel.AutoSize = true;
            _nextBtn.Click += new EventHandler(NextBtn_Click);
            _prevBtn.Click += new EventHandler(PrevBtn_Click);
            Controls.Add(_nextBtn);
            Controls.Add(_prevBtn);
        }

        /// <summary>
        /// The page fills the parent's client area, so the derived page lays out from its final size.
        /// </summary>
        protected DialogPane(Control parent)
            : this()
        {
            Bounds = parent.ClientRectangle;
        }

        public int ScaleX(int designPixels)
        {
            return GraphicUtils.ScaleX(designPixels);
        }

        public int ScaleY(int designPixels)
        {
            return GraphicUtils.ScaleY(designPixels);
        }

        protected string ConvertDate(DateTime date)
        {
            return date.ToString("g");
        }

        /// <summary>Moves the page up by pixels (down when negative).</summary>
        public void ShiftPane(int pixels)
        {
            Top -= pixels;
        }

        /// <summary>The control on the page that has focus, or null.</summary>
        public Control ControlWithFocus()
        {
            return FocusedIn(this);
        }

        private static Control FocusedIn(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                Control found = c.Focused ? c : FocusedIn(c);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Writes the page's fields back to the element.</summary>
        public abstract void UpdateSettings();
        public abstract void setErrorMessage(string message);
        /// <summary>Runs on a next click, before NextButtonClick is raised.</summary>
        public abstract void NextButtonClickAction();
        /// <summary>Runs on a previous click, before PreviousButtonClick is raised.</summary>
        public abstract void PreviousButtonClickAction();

        public virtual void setLoggerModel(Caltetix_Lib.Workspace.Models.DataLoggerModel.DataLoggerModels model)
        {
        }

        public virtual void setLoggerModel(DataLoggerModel.DataLoggerModels model)
        {
        }

        protected void ControlGotFocus(object sender, EventArgs e)
        {
            GotFocusEvent?.Invoke(sender, e);
        }

        protected void ControlLostFocus(object sender, EventArgs e)
        {
            LostFocusEvent?.Invoke(sender, e);
        }

        /// <summary>An empty name shows the error message; a name hides it.</summary>
        protected void NameField_TextChanged(object sender, EventArgs e)
        {
            if (((Control)sender).Text.Trim().Length == 0)
                setErrorMessage(NameRequired);
            else
                errorMessageLabel.Visible = false;
        }

        private void NextBtn_Click(object sender, EventArgs e)
        {
            NextButtonClickAction();
            NextButtonClick?.Invoke(this, e);
        }

        private void PrevBtn_Click(object sender, EventArgs e)
        {
            PreviousButtonClickAction();
            PreviousButtonClick?.Invoke(this, e);
        }
    }
}
