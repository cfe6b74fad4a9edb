/*
 * Header with an icon, a name and a description. Name and Description read and write the labels
 * directly, and SetIconUrl rejects a null or empty URL before setting the image.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
	public partial class SimpleHeader : UserControl
	{
		public string Name
		{
			get { return NameLabel.Text; }
			set { NameLabel.Text = value; }
		}

		public string Description
		{
			get { return DescriptionLabel.Text; }
			set { DescriptionLabel.Text = value; }
		}

		public void SetIconUrl(string value)
		{
			ExceptionHelper.ThrowIfNullOrEmpty(value, "value");

			IconImg.ImageUrl = value;
		}
	}
}
