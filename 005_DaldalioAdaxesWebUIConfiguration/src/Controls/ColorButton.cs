/*
 * Shows its color as a filled rectangle inside the button face. A click opens a full color dialog;
 * the color changes only when the user confirms with OK, and setting Color repaints the button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
    /// <summary>
    /// A button that shows a color and lets the user pick another one.
    /// </summary>
    internal class ColorButton : Button
    {
        private Color color = Color.Black;

        public Color Color
        {
            get { return this.color; }
            set
            {
                this.color = value;
                Invalidate();
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            using (var dialog = new ColorDialog())
            {
                dialog.Color = this.color;
                dialog.FullOpen = true;
                // The dialog is owned by the form that contains the button. If the user cancels,
                // the color stays as it was.
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                {
                    Color = dialog.Color;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);

            Rectangle swatch = ClientRectangle;
            // The swatch is inset 6 pixels on each side. For example, a 75x23 button gets a 63x11
            // swatch.
            swatch.Inflate(-6, -6);
            // A button too small for the inset gets no swatch.
            if (swatch.Width <= 0 || swatch.Height <= 0)
            {
                return;
            }

            using (var brush = new SolidBrush(this.color))
            {
                pevent.Graphics.FillRectangle(brush, swatch);
            }
            // The outline is drawn in gray when the button is disabled.
            pevent.Graphics.DrawRectangle(Enabled ? SystemPens.ControlText : SystemPens.GrayText, swatch);
        }
    }
}
