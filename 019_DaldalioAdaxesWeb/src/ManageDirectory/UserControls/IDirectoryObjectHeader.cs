using System.Security.Permissions;
using System.Web;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Represents directory object control that displays the object's name.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectHeader
		: ITargetDirectoryObjectView
	{
		/// <summary>
		/// Gets or sets the string that should be displayed in the header.
		/// </summary>
		string Name { get; set; }
	}
}
