using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Everything that is displayed when a user views or modifies directory objects must
	/// implement this interface. It's implemented by <c>DirectoryObjectFormViewControl</c>
	/// and it's derivatives.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectControl
		: ITargetDirectoryObjectView
	{
		/// <summary>
		/// Applies the control element and object type settings; both interfaces derived here
		/// declare no other setup member, so it is the one entry point for configuration.
		/// </summary>
		void Configure(DirectoryObjectControlElement controlElement, DirectoryObjectTypeElementFacade objectTypeElementFacade);
	}
}
