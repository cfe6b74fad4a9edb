using System;
using System.Windows.Forms;
using System.Drawing;

namespace Daldalio.Adaxes.Web.UI.Configuration.Controls.ImageComboBox
{
    /// <summary>
    /// A <see cref="ComboBox"/> control that supports defining custom 
    /// item images.
    /// </summary>
    internal class ImageComboBox : ComboBox
    {
        public ImageComboBox()
        {
            // Items are drawn by OnDrawItem, and all of them have the same height.
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }
        /// <summary>
        /// Fires when the combo is drawing an item.
        /// </summary>
        /// <remarks>
        /// This will draw the icon of the item plus
        /// a text.
        /// </remarks>
        /// <param name="ea">
        /// The draw event arguments object.
        /// </param>
        protected override void OnDrawItem(DrawItemEventArgs ea)
        {
            if (ea == null)
            {
                return;
            }

            ea.DrawBackground();
            ea.DrawFocusRectangle();

            // ImageList must be set before any item is drawn. The image width is how far the text
            // is shifted.
            Size size = this.ImageList.ImageSize;
            Rectangle bounds = ea.Bounds; 
            using (SolidBrush brush = new SolidBrush(ea.ForeColor))
            {
                ImageComboBoxItem item;

                // Index -1, an out-of-range index, or an entry that is not an ImageComboBoxItem
                // falls back to drawing the combo's Text.
                if (ea.Index < 0 || ea.Index >= this.Items.Count || (item = (this.Items[ea.Index] as ImageComboBoxItem)) == null)
                {
                    ea.Graphics.DrawString(this.Text, ea.Font, brush, bounds.Left, bounds.Top);
                    base.OnDrawItem(ea);
                    return;
                }
                try
                {
                    // An ImageIndex of -1 means no image, and the text starts at the left edge.
                    if (item.ImageIndex != -1)
                    {
                        this.ImageList.Draw(ea.Graphics, bounds.Left, bounds.Top, item.ImageIndex);
                        // With 16-pixel images, the text starts 16 pixels to the right of the
                        // item's left edge.
                        ea.Graphics.DrawString(item.Text, ea.Font, brush, bounds.Left + size.Width, bounds.Top);
                    }
                    else
                    {
                        ea.Graphics.DrawString(item.Text, ea.Font, brush, bounds.Left, bounds.Top);
                    }

                }
                catch
                {
                    // Any failure while drawing falls back to the item's ToString at the left
                    // edge, without an image.
                    ea.Graphics.DrawString(item.ToString(), ea.Font, brush, bounds.Left, bounds.Top);
                }
            }

            // Calling the base raises DrawItem for subscribers after the custom drawing.
            base.OnDrawItem(ea);
        }
        /// <summary>
        /// Gets or sets the image list.
        /// </summary>
        public ImageList ImageList { get; set; }
    }
}
