using System;
using System.Drawing;
using System.Windows.Forms;

namespace GK_Lib.CustomControls
{
    /// <summary>
    /// Plays an animation stored as a horizontal strip of equal-width frames, centred in the
    /// control.
    /// </summary>
    public class AnimatedControl : Control
    {
        private readonly Timer _timer = new Timer();
        private Bitmap _strip;
        private int _frameWidth;
        private int _frameCount;
        private int _frame;
        private int _loopsLeft;

        public AnimatedControl()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            _timer.Tick += Timer_Tick;
        }

        /// <param name="strip">The frames side by side.</param>
        /// <param name="frameWidth">Width of one frame in pixels.</param>
        /// <param name="frameMs">Time each frame shows.</param>
        /// <param name="loops">How many times the frames play; -1 plays forever.</param>
        /// <param name="start">True starts at once; false shows the first frame until Running is set.</param>
        public void StartAnimation(Bitmap strip, int frameWidth, int frameMs, int loops, bool start)
        {
            _strip = strip;
            _frameWidth = frameWidth;
            _frameCount = Math.Max(1, strip.Width / frameWidth);
            _frame = 0;
            _loopsLeft = loops;
            _timer.Interval = frameMs;
            Running = start;
            Invalidate();
        }

        /// <summary>True while the frames advance; false stops on the current frame.</summary>
        public bool Running
        {
            get { return _timer.Enabled; }
            set { _timer.Enabled = value && _strip != null && _loopsLeft != 0; }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (++_frame == _frameCount)
            {
                if (_loopsLeft > 0 && --_loopsLeft == 0)
                {
                    // The last loop ends on its last frame.
                    _frame--;
                    _timer.Enabled = false;
                    return;
                }
                _frame = 0;
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_strip != null)
            {
                Rectangle dest = new Rectangle((Width - _frameWidth) / 2, (Height - _strip.Height) / 2, _frameWidth, _strip.Height);
                e.Graphics.DrawImage(_strip, dest, _frame * _frameWidth, 0, _frameWidth, _strip.Height, GraphicsUnit.Pixel);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
