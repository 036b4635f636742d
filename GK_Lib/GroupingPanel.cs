using System;
using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib
{
    /// <summary>
    /// A titled frame that lays out "caption: value" rows. Each row puts a caption label at the
    /// left and the value control in a column at the right; the caption label is kept in the
    /// value control's Tag.
    /// </summary>
    public class GroupingPanel : Panel
    {
        private string _title;
        private readonly bool _border;
        private int _valueWidth = -1;
        private int _lastValueWidth = -1;

        public GroupingPanel(string title, bool border)
        {
            _title = title;
            _border = border;
            Margin = new int[] { 0, 0, 0, 0 };
            CtrlFont = Font;
            CtrlHite = 20;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public string TitleText
        {
            get { return _title; }
            set { _title = value; Invalidate(); }
        }

        /// <summary>Frame insets: top, left, bottom, right.</summary>
        public new int[] Margin { get; set; }
        public int Xpad { get; set; }
        public int Ypad { get; set; }
        /// <summary>y of the first row, below the title.</summary>
        public int InitialPad { get; set; }
        /// <summary>Vertical gap between rows.</summary>
        public int InterPad { get; set; }
        /// <summary>Horizontal gap between caption and value.</summary>
        public int InterPadX { get; set; }
        public int CtrlHite { get; set; }
        public Font CtrlFont { get; set; }
        /// <summary>The running y of the next row.</summary>
        public int AccumulatedHite { get; set; }
        /// <summary>The last value control added.</summary>
        public Control PrevCtrl { get; set; }

        /// <summary>
        /// Width of the value controls; -1 fills the rest of the row, and then reads back the width
        /// the last row got.
        /// </summary>
        public int ValueWidth
        {
            get { return _valueWidth < 0 ? _lastValueWidth : _valueWidth; }
            set { _valueWidth = value; }
        }

        public void AddPropertyDisplayRow(string caption, Control value)
        {
            int y = (PrevCtrl == null) ? InitialPad : AccumulatedHite;
            Label label = new Label();
            label.Text = caption;
            label.Font = CtrlFont;
            label.AutoSize = false;
            int captionWidth = TextRenderer.MeasureText(caption, CtrlFont).Width;
            label.SetBounds(Xpad, y, captionWidth, CtrlHite);

            int right = Width - Margin[3] - Xpad / 2;
            int x = (_valueWidth < 0) ? Xpad + captionWidth + InterPadX : Math.Max(Xpad + captionWidth + InterPadX, right - _valueWidth);
            _lastValueWidth = (_valueWidth < 0) ? right - x : _valueWidth;
            value.Font = CtrlFont;
            value.SetBounds(x, y, _lastValueWidth, CtrlHite);
            value.Tag = label;
            Controls.Add(label);
            Controls.Add(value);

            label.Height = Math.Max(value.Height, label.PreferredHeight);
            AccumulatedHite = value.Bottom + InterPad;
            PrevCtrl = value;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Font titleFont = new Font(Font, FontStyle.Bold);
            Size titleSize = TextRenderer.MeasureText(_title ?? "", titleFont);
            int top = Margin[0] + titleSize.Height / 2;
            if (_border)
            {
                Rectangle frame = new Rectangle(Margin[1], top, Width - Margin[1] - Margin[3] - 1, Height - top - Margin[2] - 1);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, frame);
            }
            Rectangle titleRect = new Rectangle(Margin[1] + Xpad / 2, Margin[0], titleSize.Width, titleSize.Height);
            using (Brush back = new SolidBrush(BackColor))
            {
                e.Graphics.FillRectangle(back, titleRect);
            }
            TextRenderer.DrawText(e.Graphics, _title, titleFont, titleRect.Location, ForeColor);
            titleFont.Dispose();
        }
    }
}
