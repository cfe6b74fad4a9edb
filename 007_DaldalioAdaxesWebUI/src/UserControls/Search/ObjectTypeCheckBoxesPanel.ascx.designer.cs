using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.UI.UserControls.Search
{
	public partial class ObjectTypeCheckBoxesPanel
	{
		protected Repeater MainRepeater;
	}
}
