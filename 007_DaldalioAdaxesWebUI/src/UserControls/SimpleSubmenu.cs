/*
 * Submenu control whose only state is a name, kept in its label's text.
 */
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.UserControls
{
    public class SimpleSubmenu : System.Web.UI.UserControl
    {
        protected Label NameLabel;

        public string Name
        {
            get { return NameLabel.Text; }
            set { NameLabel.Text = value; }
        }
    }
}
