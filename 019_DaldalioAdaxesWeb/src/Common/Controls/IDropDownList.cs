/*
 * Drop-down list contract that mirrors ASP.NET list binding: text and value field names, a text
 * format string, a data source, the item collection and the selected value.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security.Permissions;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IDropDownList

	/// <summary>
	/// Callers linking to it and its implementers must hold Minimal ASP.NET hosting permission.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDropDownList : IWebControl
	{
		string DataTextField { get; set; }
		string DataTextFormatString { get; set; }
		string DataValueField { get; set; }
		object DataSource { get; set; }
		ListItemCollection Items { get; }
		string SelectedValue { get; set; }
	}

	#endregion
}
