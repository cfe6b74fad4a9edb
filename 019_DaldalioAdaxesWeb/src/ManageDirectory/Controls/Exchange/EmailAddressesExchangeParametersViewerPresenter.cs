/*
 * Shows the e-mail addresses of an Exchange recipient read-only. LoadParameters checks the
 * EmailAddresses configuration section, and for each enabled part it makes that part's control
 * visible and fills it. The address panel gets one group per address prefix, plus a group for a
 * mail contact's external address. The policy-based updating row shows Yes or No.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Web.UI;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Configuration;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;
using Daldalio.Adaxes.Web.Resources;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Presenter for <see cref="EmailAddressesExchangeParametersViewerPresenter._IEmailAddressesExchangeParametersViewer"/>.
	/// </summary>
	internal class EmailAddressesExchangeParametersViewerPresenter : ExchangeParametersViewerPresenter<EmailAddressesExchangeParametersViewerPresenter._IEmailAddressesExchangeParametersViewer>
	{

		#region Construction

		public EmailAddressesExchangeParametersViewerPresenter(_IEmailAddressesExchangeParametersViewer view)
			: base(view)
		{
		}

		#endregion


		#region Actions

		public void LoadParameters(IAdmExchangeMailParameters parameters)
		{
			if (parameters == null) { throw new ArgumentNullException("parameters"); }

			ExchangePropertyEmailAddressesElement emailAddressSettings = View.ConfigurationElement.EmailAddresses;


			if (emailAddressSettings.EmailAddressesEnabled)
			{
				// Controls are only made visible here, never hidden, so a disabled part keeps
				// whatever visibility the view already had.
				View.EmailAddressViewer.Visible = true;
				FillEmailAddressPanel(parameters);
			}
			if (emailAddressSettings.AutoUpdateBasedOnPolicyEnabled)
			{
				View.AutoUpdateAddressesRow.Visible = true;
				FillAutoUpdateAddressesLabel(parameters);
			}
		}

		private void FillAutoUpdateAddressesLabel(IAdmExchangeMailParameters parameters)
		{
			try
			{
				View.AutoUpdateAddressesRow.Value = parameters.EmailAddressPolicyEnabled ? Strings.Yes : Strings.No;
			}
			catch (COMException ex)
			{
				// Only this one COM error code is swallowed, which leaves the row without a value;
				// any other COM error is rethrown.
				if (ex.ErrorCode != unchecked((int)0x8000500D))
				{
					throw;
				}
			}
		}

		private void FillEmailAddressPanel(IAdmExchangeMailParameters parameters)
		{
			IAdmExchangeProxyAddressModificationCollection pa = parameters.EmailAddresses;
			// Each prefix becomes one group of (address, isPrimary) pairs, titled by the prefix
			// upper-cased with the invariant culture. For example, prefix "smtp" with two
			// addresses gives group "SMTP" holding two pairs.
			foreach (string prefix in pa.GetAllPrefixes())
			{
				IAdmExchangeProxyAddress[] ads = pa.GetAddressesByPrefix(prefix);
				int len = ads.Length;
				Pair[] addrs = new Pair[len];
				for (int j = 0; j < len; j++)
				{
					addrs[j] = new Pair(ads[j].Address, ads[j].IsPrimary);
				}
				View.EmailAddressViewer.AddEMailAddressGroup(prefix.ToUpper(CultureInfo.InvariantCulture), addrs);
			}
			// mail contacts have "external email address"
			IAdmExchangeMailContactParameters mcparams = parameters as IAdmExchangeMailContactParameters;
			if (mcparams != null)
			{
				IAdmExchangeProxyAddress ea = mcparams.ExternalEmailAddress;
				if (ea != null)
				{
					Pair[] ap = new Pair[1];
					// The external address is shown through its ToString result rather than the
					// Address property used for the groups above, and it forms a group of one
					// pair.
					ap[0] = new Pair(ea.ToString(), ea.IsPrimary);
					View.EmailAddressViewer.AddEMailAddressGroup(Strings.ExternalEmailAddress, ap);
				}
			}
		}

		/// <summary>
		/// Represents control for viewing parameters in current group.
		/// </summary>
		public interface _IEmailAddressViewer : IPanel
		{
			/// <summary>
			/// This is called once per group, in the order the groups are built: prefix groups
			/// first, then the external address.
			/// </summary>
			void AddEMailAddressGroup(string group, Pair[] addresses);
		}

		public interface _IEmailAddressesExchangeParametersViewer : IExchangeParametersViewer
		{
			_IEmailAddressViewer EmailAddressViewer { get; }
			IExchangeStringPropertyRow AutoUpdateAddressesRow { get; }
		}

		#endregion
	}
}
