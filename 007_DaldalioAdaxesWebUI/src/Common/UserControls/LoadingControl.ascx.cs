using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.Common.UserControls
{
	public partial class LoadingControl : UserControl
	{
	}
}
