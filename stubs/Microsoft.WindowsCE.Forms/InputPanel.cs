// Stand-in for Microsoft.WindowsCE.Forms (the Windows CE soft input panel).
// A desktop has a real keyboard and no soft input panel to show: this only keeps the
// Enabled state and raises EnabledChanged when it changes, so the callers' layout logic runs.
using System;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        private bool _enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
            }
        }
    }
}
