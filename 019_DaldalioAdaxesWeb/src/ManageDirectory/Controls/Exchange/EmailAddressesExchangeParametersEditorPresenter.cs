/*
 * Edits the e-mail addresses of an Exchange recipient: its proxy address list, the external
 * address of mail contacts, and whether addresses update from the address policy. Visibility comes
 * from the EmailAddresses configuration section and the modification flags from the allowed
 * operations. An Exchange version check can also make the policy flag read-only. Loading fills the
 * sub-editor, and saving writes each value back only when it is both shown and modifiable.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Interop.Adsi.Exchange;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.Common.Controls;
using Daldalio.Adaxes.Web.Configuration.Exchange;


namespace Daldalio.Adaxes.Web.ManageDirectory.Controls.Exchange
{
	/// <summary>
	/// Presenter for <see cref="EmailAddressesExchangeParametersEditorPresenter._IEmailAddressesExchangeParametersEditor"/>.
	/// </summary>
	internal class EmailAddressesExchangeParametersEditorPresenter : ExchangeParametersEditorPresenter
	{


		#region Construction

		public EmailAddressesExchangeParametersEditorPresenter(_IEmailAddressesExchangeParametersEditor view)
			: base(view)
		{ }

		#endregion


		#region Nested Types

		/// <summary>
		/// This interface is used to get/set data to/from editor of E-mail addresses.
		/// </summary>
		internal interface IEmailAddressesEditor : IWebControl
		{
			/// <summary>
			/// The editor carries its values plus a visible flag and a modification-allowed flag
			/// for each part. The presenter sets these flags and reads them again when saving.
			/// </summary>
			ExchangeRecipient Recipient { get; set; }
			bool EmailAddressesModificationAllowed { get; set; }
			bool EmailAddressesVisible { get; set; }
			IAdmExchangeProxyAddress ExternalAddress { get; set; }
			bool ExternalEmailAddressModificationAllowed { get; set; }
			bool AutoUpdateAddressBasedOnPolicy { get; set; }
			bool AutoUpdateAddressBasedOnPolicyModificationAllowed { get;  set; }
			bool AutoUpdateAddressBasedOnPolicyVisible { get; set; }

			/// <summary>
			/// Proxy addresses move in and out through a modification collection, which the
			/// presenter reads from the parameters and assigns back after saving.
			/// </summary>
			void LoadFrom(IAdmExchangeProxyAddressModificationCollection proxyAddresses);
			void SaveTo(IAdmExchangeProxyAddressModificationCollection proxyAddresses);
		}

		#endregion


		#region Event handlers

		protected override void SaveToParametersCore(IAdmExchangeMailParameters parameters)
		{
			// Null parameters save nothing and raise no error.
			if (parameters == null) { return; }

			if (View.EmailAddressEditor.EmailAddressesVisible)
			{

				// The address collection is edited in place by the sub-editor and then assigned
				// back to the parameters.
				if (View.EmailAddressEditor.EmailAddressesModificationAllowed)
				{
					IAdmExchangeProxyAddressModificationCollection collection = parameters.EmailAddresses;

					View.EmailAddressEditor.SaveTo(collection);
					parameters.EmailAddresses = collection;
				}

				// The external address is saved only for mail contacts and only inside the visible
				// block, so hiding the e-mail addresses also stops it from being saved.
				IAdmExchangeMailContactParameters mailContactParameters = parameters as IAdmExchangeMailContactParameters;
				if (mailContactParameters != null && View.EmailAddressEditor.ExternalEmailAddressModificationAllowed)
				{
					mailContactParameters.ExternalEmailAddress = View.EmailAddressEditor.ExternalAddress;
				}
			}
			// The policy flag is saved independently of the address section: it needs its own row
			// to be visible and its own modification to be allowed.
			if (View.EmailAddressEditor.AutoUpdateAddressBasedOnPolicyVisible && View.EmailAddressEditor.AutoUpdateAddressBasedOnPolicyModificationAllowed)
			{
				parameters.EmailAddressPolicyEnabled = View.EmailAddressEditor.AutoUpdateAddressBasedOnPolicy;
			}
		}

		protected override void ConfigureVisibility(ExchangePropertiesElement configurationElement, MailParametersInfo mailParamsInfo)
		{
			if (configurationElement == null) { throw new ArgumentNullException("configurationElement"); }
			if (mailParamsInfo == null) { throw new ArgumentNullException("mailParamsInfo"); }

			base.ConfigureVisibility(configurationElement, mailParamsInfo);

			ExchangePropertyEmailAddressesElement emailAddressSettings = configurationElement.EmailAddresses;
			// Both parts are shown or hidden according to the configuration. The external address
			// has no visibility flag of its own and follows EmailAddressesVisible.
			View.EmailAddressEditor.EmailAddressesVisible = emailAddressSettings.EmailAddressesEnabled;
			View.EmailAddressEditor.AutoUpdateAddressBasedOnPolicyVisible = emailAddressSettings.AutoUpdateBasedOnPolicyEnabled;

		}

		protected override void ApplyAccessControlRestrictions(HashSet<ADM_EXCHANGEOPS_ENUM> allowedOperations)
		{
			if (allowedOperations == null) { throw new ArgumentNullException("allowedOperations"); }

			base.ApplyAccessControlRestrictions(allowedOperations);

			// Each modification flag maps to one allowed operation. For example, a set holding
			// only ADM_EXCHANGEOPS_SET_PROXY_ADDRESSES lets the address list be saved, but not the
			// external address or the policy flag.
			View.EmailAddressEditor.EmailAddressesModificationAllowed = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_PROXY_ADDRESSES);
			View.EmailAddressEditor.ExternalEmailAddressModificationAllowed = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_MAILUSER_EXTERNAL_ADDRESS);
			View.EmailAddressEditor.AutoUpdateAddressBasedOnPolicyModificationAllowed = allowedOperations.Contains(ADM_EXCHANGEOPS_ENUM.ADM_EXCHANGEOPS_SET_EMAIL_ADDRESS_POLICY_ENABLED);

		}

		protected override void ApplyExchangeVersionRestrictions(ADM_EXCHANGE_VERSION exchangeVersion)
		{
			base.ApplyExchangeVersionRestrictions(exchangeVersion);

			// For ADM_EXCHANGE_2003_FP1 the policy flag becomes read-only even when access control
			// allowed it. Both this method and ApplyAccessControlRestrictions write the same
			// property, so whichever runs last decides its value.
			if (exchangeVersion == ADM_EXCHANGE_VERSION.ADM_EXCHANGE_2003_FP1)
			{
				View.EmailAddressEditor.AutoUpdateAddressBasedOnPolicyModificationAllowed = false;
			}

		}


		protected override void LoadFromParametersCore(IAdmExchangeMailParameters parameters)
		{
			if (parameters == null) { return; }
			// All values are loaded regardless of visibility, and visibility is checked only when
			// saving. Non-contact parameters leave ExternalAddress untouched.
			View.EmailAddressEditor.LoadFrom(parameters.EmailAddresses);
			View.EmailAddressEditor.AutoUpdateAddressBasedOnPolicy = parameters.EmailAddressPolicyEnabled;

			IAdmExchangeMailContactParameters mailContactParameters = parameters as IAdmExchangeMailContactParameters;
			if (mailContactParameters != null)
			{
				View.EmailAddressEditor.ExternalAddress = mailContactParameters.ExternalEmailAddress;
			}
		}

		#endregion


		#region Properties

		/// <summary>
		/// Gets the instance of <see cref="_IEmailAddressesExchangeParametersEditor"/> interface used by this presenter.
		/// </summary>
		protected _IEmailAddressesExchangeParametersEditor View
		{
			// The cast relies on the constructor accepting only this view interface.
			get { return (_IEmailAddressesExchangeParametersEditor)base.View; }
		}

		#endregion


		/// <summary>
		/// Exposes elements of the View that are required for this Presenter.
		/// </summary>
		public interface _IEmailAddressesExchangeParametersEditor : IExchangeParametersEditor
		{
			/// <summary>
			/// Represents control for editing parameters in current group.
			/// </summary>
			IEmailAddressesEditor EmailAddressEditor { get; }
		}
	}
}
