using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Configuration.ManageDirectory;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Base interface for controls that display UI for creating directory objects.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectCreator
		: IDirectoryObjectFormViewControl
	{
		/// <summary>
		/// Gets or sets the new object info.
		/// </summary>
		BoundDirectoryObjectInfo NewObjectInfo { get; set; }

		/// <summary>
		/// Gets or sets the new object class name.
		/// </summary>
		string NewObjectType { get; set; }

		/// <summary>
		/// Gets or sets the parent object path.
		/// </summary>
		BoundDirectoryObjectInfo ParentObjectInfo { get; set; }

		/// <summary>
		/// Gets or sets the UI title for creating certain type of objects.
		/// </summary>
		string Title { get; set; }
	}
}
