/*
 * Panel that carries an error message string.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IErrorMessagePanel

	public interface IErrorMessagePanel : IPanel
	{
		string ErrorMessage { get; set; }
	}

	#endregion
}
