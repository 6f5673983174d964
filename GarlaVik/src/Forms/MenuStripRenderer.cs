/*
 * Overrides the professional renderer's item backgrounds so that hovered or pressed buttons and
 * hovered menu items fill with one flat light-blue colour. All other states fall back to the base
 * renderer.
 */
namespace GarlaVik.Forms
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Draws tool strips and menus with the program's selection colour.
    /// </summary>
    public class MenuStripRenderer : ToolStripProfessionalRenderer
    {
        public static readonly Color BXSelectionColor = Color.FromArgb(255, 204, 232, 255);

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            if (e.Item.Selected || e.Item.Pressed)
                FillSelection(e);
            else
                base.OnRenderButtonBackground(e);
        }

        protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
        {
            if (e.Item.Selected)
                FillSelection(e);
            else
                base.OnRenderMenuItemBackground(e);
        }

        private static void FillSelection(ToolStripItemRenderEventArgs e)
        {
            using (var brush = new SolidBrush(BXSelectionColor))
                e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.Item.Size));
        }
    }
}
