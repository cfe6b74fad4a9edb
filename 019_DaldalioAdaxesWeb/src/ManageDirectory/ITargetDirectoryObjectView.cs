using System.Collections.Generic;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory
{
	/// <summary>
	/// Specifies the view that includes methods for binding to target directory object.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface ITargetDirectoryObjectView : IView2
	{
		/// <summary>
		/// Gets or sets the target object.
		/// </summary>
		BoundDirectoryObjectInfo TargetObject { get; set; }

		/// <summary>
		/// Adds the required properties to the list of the properties to retrieve.
		/// </summary>
		/// <param name="requiredProperties">List of properties.</param>
		void AddRequiredProperties(HashSet<string> requiredProperties);
	}
}
