/*
 * Base web control contract for CSS class, enabled state, tooltip, and height and width given as
 * ASP.NET Unit values.
 */
using System.Security.Permissions;
using System.Web;
using System.Web.UI;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IWebControl

	/// <summary>
	/// Callers linking to it and its implementers must hold Minimal ASP.NET hosting permission.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IWebControl : IControl
	{
		string CssClass { get; set; }
		bool Enabled { get; set; }
		System.Web.UI.WebControls.Unit Height { get; set; }

		string ToolTip { get; set; }

		System.Web.UI.WebControls.Unit Width { get; set; }
	}

	#endregion
}
