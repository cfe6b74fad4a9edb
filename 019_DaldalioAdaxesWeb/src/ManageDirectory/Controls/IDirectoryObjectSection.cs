using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using Daldalio.Adaxes.Web.Common.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// Represents a base class for sections of a <see cref="IDirectoryObjectFormView"/>
	/// control.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IDirectoryObjectSection : IWebControl
	{
		/// <summary>
		/// Gets or sets the title of the section.
		/// </summary>
		[DefaultValue("")]
		[Category("Appearance")]
		[Localizable(true)]
		string Title { get; set; }
	}
}
