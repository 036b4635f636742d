/*
 * Draws a clickable image with an optional caption line under it, all in OnPaint with double
 * buffering. Mouse down sets a pressed flag that shifts the image one pixel and draws a sunken
 * border, and mouse up clears it; the Click event itself comes from the base Control. One colour
 * of the image can be keyed out as transparent, and the image is drawn faded while the control is
 * disabled.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace GK_Lib
{
    /// <summary>
    /// A push button that shows an image, optionally with a caption below it.
    /// </summary>
    public class ImageButton : Control
    {
        private Image _image;
        private readonly bool _border;
        private readonly Color _transparentColor = Color.Empty;
        private bool _pressed;

        public ImageButton(bool border, Image image)
            : this(border, "", image)
        {
        }

        public ImageButton(bool border, string text, Image image)
        {
            _border = border;
            _image = image;
            Text = text;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            // Image plus 2 pixels on each side, plus one font line when there is a caption; with
            // no image the control keeps its default size.
            if (image != null)
                Size = new Size(image.Width + 4, image.Height + 4 + (string.IsNullOrEmpty(text) ? 0 : Font.Height));
        }

        /// <summary>The color of the image drawn as transparent.</summary>
        public ImageButton(bool border, string text, Image image, Color transparentColor)
            : this(border, text, image)
        {
            _transparentColor = transparentColor;
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; Invalidate(); }
        }

        public void UpdateText(string text)
        {
            Text = text;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            _pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int textHite = string.IsNullOrEmpty(Text) ? 0 : Font.Height;
            int offset = _pressed ? 1 : 0;
            if (_image != null)
            {
                // Centres the image in the area above the caption, and pressing moves it one pixel
                // right and down: a 32-pixel image in a 40-high button with no caption lands at y
                // = 4, or 5 when pressed.
                Rectangle dest = new Rectangle((Width - _image.Width) / 2 + offset, (Height - textHite - _image.Height) / 2 + offset, _image.Width, _image.Height);
                using (ImageAttributes attr = new ImageAttributes())
                {
                    if (_transparentColor != Color.Empty)
                        attr.SetColorKey(_transparentColor, _transparentColor);
                    // Scales alpha by 0.4 so the image of a disabled button shows faint; the other
                    // matrix entries stay at the identity the constructor gives.
                    if (!Enabled)
                        attr.SetColorMatrix(new ColorMatrix { Matrix33 = 0.4f });
                    g.DrawImage(_image, dest, 0, 0, _image.Width, _image.Height, GraphicsUnit.Pixel, attr);
                }
            }
            if (textHite > 0)
            {
                Rectangle textRect = new Rectangle(0, Height - textHite, Width, textHite);
                TextRenderer.DrawText(g, Text, Font, textRect, Enabled ? ForeColor : SystemColors.GrayText, TextFormatFlags.HorizontalCenter);
            }
            if (_border || _pressed)
                ControlPaint.DrawBorder3D(g, ClientRectangle, _pressed ? Border3DStyle.Sunken : Border3DStyle.Raised);
        }
    }
}
