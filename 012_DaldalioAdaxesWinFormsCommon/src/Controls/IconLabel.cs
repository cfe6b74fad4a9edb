/*
 * A label that shows one of three icons cut from an image strip, chosen through an enum that maps
 * directly to the image index.
 */
namespace Daldalio.Adaxes.WinForms.Common.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    public class IconLabel: Label
    {
        public IconLabel()
        {
            InitializeImageList();
        }

        public IconType Icon
        {
            get { return (IconType)ImageIndex; }
            set { ImageIndex = (int)value; }
        }

        private void InitializeImageList()
        {
            ImageList = new ImageList();
            ImageList.ColorDepth = ColorDepth.Depth24Bit;
            ImageList.Images.AddStrip(Resources.Strings.Information);
            ImageList.TransparentColor = Color.FromArgb(255, 0, 255);
            // Sizes the label to exactly one icon.
            this.Size = ImageList.ImageSize;
        }

        /// <summary>
        /// Each value is the icon's position in the strip, so the two orders must match.
        /// </summary>
        public enum IconType
        {
            Error = 0,
            Warning = 1,
            Information = 2,
        };
    }
}
