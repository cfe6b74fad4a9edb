using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Pages;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.ManageDirectory.Controls;

namespace Daldalio.Adaxes.Web.ManageDirectory.UserControls
{
	/// <summary>
	/// Interface of the control implementing user interface of the Exchange Mail Enable task for
	/// user and group account objects.
	/// </summary>
	public interface IExchangeMailEnableControl : IMultipleDirectoryObjectControl
	{
		/// <summary>Gets the alias of the account object.</summary>
		string Alias
		{
			// Read-only here: the control supplies the alias and callers only consume it, so any
			// way of setting it belongs to the implementing control.
			get;
		}

		/// <summary>Gets the optional e-mail address for the mail enable account object.</summary>
		string MailAddress
		{
			// May be empty, since the address is optional for mail enabling.
			get;
		}

		/// <summary>Gets the type of the mail address of the account object.</summary>
		string MailAddressType
		{
			get;
		}

		/// <summary>Gets the optional administrative group for mailbox-enabled account objects.</summary>
		/// <remarks>Path to the administrative group for mailbox-enabled account objects.</remarks>
		string AdministrativeGroupPath
		{
			// Only meaningful for mailbox-enabled objects; may be empty when no administrative
			// group is chosen.
			get;
		}
	}
}
