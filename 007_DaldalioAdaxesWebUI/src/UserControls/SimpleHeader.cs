/*
 * Header control that shows an icon, a name and a description. Name and Description read and write
 * the two labels directly, and SetIconSkinID swaps the icon.
 */
using System.Web.UI.WebControls;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
    public class SimpleHeader : System.Web.UI.UserControl
    {
        protected Panel IconPanel;
        protected Label NameLabel;
        protected Label DescriptionLabel;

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

        /// <summary>
        /// Clears the panel before adding, so repeated calls leave a single image. The skin decides
        /// the picture, and the alt text renders as empty.
        /// </summary>
        public void SetIconSkinID(string value)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(value, "value");
            IconPanel.Controls.Clear();

            Image img = new Image();
            img.SkinID = value;
            img.GenerateEmptyAlternateText = true;
            IconPanel.Controls.Add(img);
        }
    }
}
