using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Base interface for controls that display UI for editing a directory object: the form view
	/// control over the object in TargetObject.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectEditor
		: IDirectoryObjectFormViewControl
	{
	}
}
