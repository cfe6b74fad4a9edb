using System.Drawing;
using System.Windows.Forms;
using Daldalio.Adaxes.Web.UI.Configuration.Forms;
namespace Daldalio.Adaxes.Web.UI.Configuration.Controls
{
	/// <summary>
	/// Label to be shown next totip with caption icon.
	/// </summary>
	internal class InformationIconLabel : Label
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InformationIconLabel"/> class.
		/// </summary>
		public InformationIconLabel()
		{
			// The label shows only the icon, with no text.
			InitializeIcon();
		}

		/// <summary>
		/// Initializes icon.
		/// </summary>
		private void InitializeIcon()
		{
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth24Bit;
			ImageList.Images.Add(ResourceRetriever.GetImageResource("Information.bmp"));
			// Black pixels in the bitmap are drawn transparent, so the icon sits on the label's
			// background.
			ImageList.TransparentColor = Color.Black;
			ImageIndex = 0;
			// The label is sized to the icon itself.
			Size = ImageList.ImageSize;
		}
	}
}
