using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GK_604D_LiveRdgs2.View
{
    partial class CompassCalibration
    {
        private IContainer components = null;

        private System.Windows.Forms.MenuItem menuStartDone;
        private GK_Lib.CustomControls.AnimatedControl animatedControl1;
        private System.Windows.Forms.MenuItem menuCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.menuStartDone = new System.Windows.Forms.MenuItem();
            this.animatedControl1 = new GK_Lib.CustomControls.AnimatedControl();
            this.menuCancel = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuStartDone);
            this.mainMenu1.MenuItems.Add(this.menuCancel);
            // 
            // menuStartDone
            // 
            this.menuStartDone.Text = "Start";
            this.menuStartDone.Click += new EventHandler(this.menuStartDone_Click);
            // 
            // animatedControl1
            // 
            this.animatedControl1.Location = new Point(52, 128);
            this.animatedControl1.Name = "animatedControl1";
            this.animatedControl1.Size = new Size(138, 123);
            this.animatedControl1.TabIndex = 0;
            this.animatedControl1.Text = "animatedControl1";
            // 
            // menuCancel
            // 
            this.menuCancel.Text = "Cancel";
            this.menuCancel.Click += new EventHandler(this.menuCancel_Click);
            // 
            // CompassCalibration
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.animatedControl1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "CompassCalibration";
            this.Text = "Compass Calibration";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
