using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.Common.Controls
{
	#region ITreeView

	/// <summary>
	/// A tree view whose nodes are loaded through its presenter.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface ITreeView : IView
	{
	}

	#endregion
}
