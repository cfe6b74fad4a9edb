/*
 * Base panel contract: client-side visibility, a default button, grouping text, and methods to add
 * child controls, insert them by position and clear them.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IPanel

	public interface IPanel : IWebControl
	{
		bool ClientVisible { get; set; }
		string DefaultButton { get; set; }
		string GroupingText { get; set; }

		void AddControl(IControl control);
		void AddControlAt(int position, IControl control);
		void ClearControls();
	}

	#endregion
}
