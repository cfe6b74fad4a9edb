using System.Security.Permissions;
using System.Web;
using Daldalio.Adaxes.Web.Common;

namespace Daldalio.Adaxes.Web.ManageDirectory.Controls
{
	/// <summary>
	/// The control that lists the mailbox storages of the Exchange servers of a domain for a new
	/// mailbox.
	/// </summary>
	[AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	[AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
	public interface IExchangeMailboxStorageEditor : IView
	{
		/// <summary>
		/// Gets the name of the domain whose Exchange servers are listed.
		/// </summary>
		string DomainName { get; }
	}
}
