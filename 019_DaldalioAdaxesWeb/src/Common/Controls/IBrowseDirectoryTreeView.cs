using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.Common.Controls {
	/// <summary>
	/// Represents Browse Directory tree view control.
	/// </summary>
	[AspNetHostingPermission( SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	[AspNetHostingPermission( SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal )]
	public interface IBrowseDirectoryTreeView: IDirectoryTreeView {
		/// <summary>
		/// Gets or sets a value indicating whether
		/// domain nodes should be displayed in the directory tree view.
		/// </summary>
		bool DisplayDomains { get; set; }

		/// <summary>
		/// Gets the options of domain nodes displaying.
		/// </summary>
		BrowseDirectoryDisplayDomainsSettings DisplayDomainsSettings { get; }


		/// <summary>
		/// Gets or sets a value indicating whether
		/// the business units node should be displayed in the directory tree view.
		/// </summary>
		bool DisplayBusinessUnitsNode { get; set; }
	}
}
