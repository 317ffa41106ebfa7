/*
 * Draws a single image centred in the client area. The image is sized to fit CanvasSize with its
 * aspect ratio kept, multiplied by Zoom and rotated by Angle. Each property setter stores its
 * value and invalidates the panel, so every change ends in an OnPaint that rebuilds the whole
 * picture from the five fields.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace EvmGui
{
    /// <summary>
    /// Panel that shows one image fitted inside CanvasSize, scaled by Zoom and turned by Angle
    /// degrees clockwise about the panel's centre. Setting any property repaints.
    /// </summary>
    public class ImagePanel : Panel
    {
        private Image m_Image = null;
        private float m_Zoom = 1F;
        private float m_Angle = 0F;
        private Size m_CanvasSize = new Size(600, 400);
        private InterpolationMode m_InterpolationMode = InterpolationMode.Default;

        public ImagePanel()
        {
            // Double buffering keeps the clear-then-draw in OnPaint from flickering. ResizeRedraw
            // repaints on resize because the drawing is centred on ClientSize.
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        public Image Image
        {
            get { return m_Image; }
            set
            {
                m_Image = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 1 draws the image at its fitted size.
        /// </summary>
        public float Zoom
        {
            get { return m_Zoom; }
            set
            {
                m_Zoom = value;
                Invalidate();
            }
        }

        public float Angle
        {
            get { return m_Angle; }
            set
            {
                m_Angle = value;
                Invalidate();
            }
        }

        public Size CanvasSize
        {
            get { return m_CanvasSize; }
            set
            {
                m_CanvasSize = value;
                Invalidate();
            }
        }

        public InterpolationMode InterpolationMode
        {
            get { return m_InterpolationMode; }
            set
            {
                m_InterpolationMode = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            if (m_Image == null)
            {
                return;
            }

            // Fit inside the canvas with the aspect ratio kept, then zoom.
            float scale = Math.Min((float)m_CanvasSize.Width / m_Image.Width, (float)m_CanvasSize.Height / m_Image.Height) * m_Zoom;
            // Example: a 1200x600 image in the default 600x400 canvas gives min(0.5, 0.667) = 0.5,
            // so it is drawn 600x300 at Zoom 1 and 1200x600 at Zoom 2. The size follows
            // CanvasSize, not the panel, so the image can extend past the client area.
            float width = m_Image.Width * scale;
            float height = m_Image.Height * scale;

            g.InterpolationMode = m_InterpolationMode;
            g.TranslateTransform(ClientSize.Width / 2F, ClientSize.Height / 2F);
            // Rotating after moving the origin to the centre, then drawing at minus half the size,
            // turns the image about its own centre. Positive angles turn clockwise because y
            // points down.
            g.RotateTransform(m_Angle);
            g.DrawImage(m_Image, -width / 2F, -height / 2F, width, height);
            g.ResetTransform();
        }
    }
}
