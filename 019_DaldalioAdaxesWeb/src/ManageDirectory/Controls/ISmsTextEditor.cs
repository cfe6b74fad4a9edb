using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Allows to construct an SMS-message using textboxes and buttons.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface ISmsTextEditor : IWebControl
	{
		/// <summary>
		/// Gets or sets text value.
		/// </summary>
		string Text { get; set; }

		/// <summary>
		/// Gets or sets title value.
		/// </summary>
		string Title { get; set; }

		/// <summary>
		/// Gets or sets the maximum number of characters allowed.
		/// </summary>
		[DefaultValue(0)]
		int MessageMaxLength { get; set; }
	}
}
