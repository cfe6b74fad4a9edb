/*
 * User control that only exposes a loading image, with no logic of its own.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Lorverio.Web.UI.UserControls
{
	public class LoadingControl : UserControl
	{
		protected Image LoadingImage;
	}
}
