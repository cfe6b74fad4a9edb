/*
 * Extends the tree view contract with directory options: extra info strings for custom root nodes,
 * a filter for fetching child nodes, and a size limit.
 */
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region IDirectoryTreeView

	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryTreeView : ITreeView
	{
		string[] CustomRootNodesExtraInfo { get; set; }
		string FetchChildNodesFilter { get; set;  }
		int SizeLimit { get;  set; }
	}

	#endregion
}
