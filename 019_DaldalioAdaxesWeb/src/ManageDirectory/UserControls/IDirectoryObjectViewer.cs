using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Everything that displays directory objects without changing them implements
	/// this interface server control.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectViewer
		: IDirectoryObjectControl
	{
		/// <summary>
		/// Specifies ConfigurationElementProvider for creating PrintView page.
		/// </summary>
		ConfigurationElementProvider PrintViewConfigurationElementProvider { get; set; }
	}
}
