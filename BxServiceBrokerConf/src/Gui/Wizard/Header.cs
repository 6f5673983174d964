/*
 * Paints the wizard header itself rather than through child controls. Each property setter
 * invalidates, so a change appears on the next paint. ResizeRedraw repaints the whole band
 * whenever its size changes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
    /// <summary>
    /// The band above the wizard pages: a white area with the bold title, the description below
    /// it, the image at the right and a line at the bottom.
    /// </summary>
    public class Header : UserControl
    {
        private string myTitle = "";
        private string myDescription = "";
        private Image myImage;

        public Header()
        {
            // OptimizedDoubleBuffer draws into a buffer first, so filling the background white
            // before the text does not flicker.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public string Title
        {
            get { return myTitle; }
            set { myTitle = value; Invalidate(); }
        }

        public string Description
        {
            get { return myDescription; }
            set { myDescription = value; Invalidate(); }
        }

        public Image Image
        {
            get { return myImage; }
            set { myImage = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Starts 32 pixels narrower than the control and loses the image width plus 8 more
            // when an image is set; e.g. width 500 with a 48-pixel image gives 500 - 32 - 56 =
            // 412.
            int textWidth = Width - 32;
            g.FillRectangle(Brushes.White, ClientRectangle);
            if (myImage != null)
            {
                g.DrawImage(myImage, Width - myImage.Width - 8, (Height - myImage.Height) / 2, myImage.Width, myImage.Height);
                textWidth -= myImage.Width + 8;
            }
            using (Font bold = new Font(Font, FontStyle.Bold))
                g.DrawString(myTitle, bold, Brushes.Black, 16, 12);
            g.DrawString(myDescription, Font, Brushes.Black, new RectangleF(24, 32, textWidth, Height - 36));
            // Two lines, dark above light, give the bottom edge a sunken look.
            g.DrawLine(SystemPens.ControlDark, 0, Height - 2, Width, Height - 2);
            g.DrawLine(SystemPens.ControlLightLight, 0, Height - 1, Width, Height - 1);
        }
    }
}
