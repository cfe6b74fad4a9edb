/*
 * Literal control exposing a single Text string.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region ILiteral

	public interface ILiteral : IControl
	{
		string Text { get; set; }
	}

	#endregion
}
