/*
 * Link button contract with a server-side Click event, client-click script and text.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region ILinkButton

	public interface ILinkButton : IWebControl
	{
		event EventHandler Click;

		string OnClientClick { get; set; }
		string Text { get; set; }
	}

	#endregion
}
