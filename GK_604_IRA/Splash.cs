/*
 * Shows a borderless, maximized, topmost startup screen with a logo, a title and a progress bar
 * that a timer fills step by step. CreateSplash builds and shows the instance kept in a static
 * field, on the calling thread. StopProgress halts the bar and CloseSplash closes the form through
 * that same field. The form's Load event starts the timer, so the bar moves only once the form is
 * shown. Dispose unhooks both handlers and releases the timer and the logo image.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using GK_Lib;
using GK_Lib.utils;
using GK_Lib.Resources;

namespace GK_604_IRA 
{
	/// <summary>
	/// Summary description for Splash.
	/// </summary>
	public class Splash : System.Windows.Forms.Form
	{
		private const int LabelGap = 10;

        private System.Windows.Forms.Timer _timer1;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ProgressBar progressBar1;

        private int _progress = 0;
        private float _incrX = 0.0f;
        private float _accum = 0.0f;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Splash()
		{

			InitializeComponent();

            GraphicUtils.SetImage(ref pictureBox1, (Bitmap)MyResources.GetImage("IMG_Caltetix_Logo"));
	
			// Centers label1 horizontally and puts it LabelGap pixels below label2; the label is
			// hidden further down, so this only fixes its place.
			label1.Left = ((this.Width - label1.Width) / 2);
			label1.Top  = label2.Bottom + LabelGap;

			_incrX = (float)(label1.Left + label1.Width) / 40;
			_accum = -label1.Width;

			_timer1 = new Timer();
			// At 250 ms per tick the bar goes from 0 to 100 in 101 ticks, about 25 seconds.
			_timer1.Interval = 250;
			_timer1.Tick += new EventHandler(_timer1_Tick);
			Load += new EventHandler(Splash_Load);
			TopMost = true;
			label1.Visible = false;

			progressBar1.Maximum = 100;
			progressBar1.Minimum = 0;
		}

		/// <summary>
		/// Shows the splash without blocking, on the calling thread; CloseSplash closes it. Under
		/// Mono, text drawn from two threads at once can crash the program, so the splash does not
		/// get a thread of its own. _me lets StopProgress and CloseSplash reach the instance.
		/// </summary>
		public static void CreateSplash() 
		{
			_me = new Splash();

			_me.Show();
			_me.Refresh();
		}

		/// <summary>
		/// Closes the splash shown by CreateSplash, if it is still open.
		/// </summary>
		public static void CloseSplash()
		{
			// Close disposes a form shown with Show, so the IsDisposed check makes a repeated call
			// do nothing.
			if (_me != null && !_me.IsDisposed) _me.Close();
		}

		/// <summary>
		/// Freezes the bar where it is; the form stays open until CloseSplash.
		/// </summary>
		public static void StopProgress()
		{
			if (_me != null) _me._timer1.Enabled = false;
		}

		public bool ProgressBarEnable
		{
			get { return _timer1.Enabled; }
			set { _timer1.Enabled = value; }
		}

		private void _timer1_Tick(object sender, EventArgs e)
		{
			// Value takes the count before the increment. The last tick sets 100 and leaves
			// _progress at 101, which stops the timer, so Value never exceeds Maximum.
			progressBar1.Value = _progress++;
			if (_progress > progressBar1.Maximum)
			{
				_timer1.Enabled = false;
			}
		}

        private void Splash_Load(object sender, EventArgs e)
		{
			_timer1.Enabled = true;
		}

        /// <summary>
        /// Set by CreateSplash; a second call replaces it, so the static methods reach only the
        /// newest splash.
        /// </summary>
        private static Splash _me = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The timer and the logo are not in components, so they are released here.
                if (pictureBox1.Image != null) pictureBox1.Image.Dispose();
                _timer1.Tick -= new EventHandler(_timer1_Tick);
                Load -= new EventHandler(Splash_Load);
                _timer1.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer-created code (avoid editing)
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(12, 25);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(146, 37);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 28F, System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic);
            this.label1.Location = new System.Drawing.Point(50, 256);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(146, 48);
            this.label1.Text = "Digital";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 22F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(0, 86);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(240, 158);
            this.label2.Text = "SELSAVIO-604 Inclinometer Readout Application";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 267);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(210, 19);
            // 
            // Splash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "Splash";
            this.Text = "Splash";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
