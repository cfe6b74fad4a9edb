/*
 * A label showing one of three icons cut from a localized image strip, sized by screen DPI.
 */
using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.BackupRestore.Resources;

namespace Daldalio.Adaxes.BackupRestore
{
	public class IconLabel : Label
	{
		public enum IconType
		{
			Error,
			Warning,
			Success
		}

		public IconLabel()
		{
			InitializeImageList();
		}

		public IconType Icon
		{
			get
			{
				// Enum order is the image index: Error 0, Warning 1, Success 2, so the strip must
				// hold its images in that order.
				return (IconType)ImageIndex;
			}
			set
			{
				ImageIndex = (int)value;
			}
		}

		private void InitializeImageList()
		{
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth24Bit;
			// Above 100 DPI, for example at 120, the 32-pixel strip is used.
			bool dpiHigh = DeviceDpi > 100;
			ImageList.ImageSize = dpiHigh ? new Size(32, 32) : new Size(16, 16);
			ImageList.Images.AddStrip(dpiHigh ? Strings.MessageType_ImageList32 : Strings.MessageType_ImageList);
			Size = new Size(16, 16);
		}
	}
}
