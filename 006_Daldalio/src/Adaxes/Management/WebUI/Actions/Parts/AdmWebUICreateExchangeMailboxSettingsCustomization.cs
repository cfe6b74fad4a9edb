using System;
using System.Xml.Serialization;
using AdmWebUICreateExchangeMailboxSettings = Daldalio.Adaxes.Management.WebUI.Exchange.AdmWebUICreateExchangeMailboxSettings;
using IAfterDeserializationContext = Daldalio.Adaxes.Management.WebUI.IAfterDeserializationContext;

namespace Daldalio.Adaxes.Management.WebUI.Actions.Parts
{
	/// <summary>
	/// Contains settings that are used to update the customized create Exchange mailbox settings.
	/// </summary>
	/// <remarks><para>
	/// This element contains these child elements:
	/// </para><list type="table">
	/// <listheader>
	/// <term>Element</term>
	/// <description>Description</description>
	/// </listheader>
	/// <item>
	/// <description><see cref="Exchange.AdmWebUICreateExchangeMailboxSettings"/></description>
	/// <description>
	/// Custom set of the create Exchange mailbox settings that override the settings that
	/// were generated or built by Adaxes.
	/// </description>
	/// </item>
	/// </list></remarks>
	public class AdmWebUICreateExchangeMailboxSettingsCustomization
		: AdmWebUIConfigurationSettingsContainer
		, Interop.Adsi.Management.WebUI.Actions.IAdmWebUICreateExchangeMailboxSettingsCustomization
	{
		#region Runtime interface

		/// <summary>
		/// Gets or sets the value of the <c>overrideDefaults</c> attribute.
		/// </summary>
		/// <remarks>
		/// If the <c>overrideDefaults</c> attribute is set to <c>false</c>, default create Exchange
		/// mailbox settings customization are used and the create Exchange mailbox settings
		/// customization settings specified in the containing elements are ignored.
		/// </remarks>
		[XmlAttribute("overrideDefaults")]
		public bool OverrideDefaults
		{
			get { return overrideDefaults; }
			set { overrideDefaults = value; }
		}

		[XmlIgnore]
		public Interop.Adsi.Management.WebUI.Exchange.IAdmWebUICreateExchangeMailboxSettings CustomizedValue
		{
			// Returns a new default when unset without storing it, so the customizedValue element
			// stays absent.
			get { return customizedValue ?? new Exchange.AdmWebUICreateExchangeMailboxSettings(); }
			// The cast requires the concrete Exchange settings type; null removes the element.
			set { customizedValue = (Exchange.AdmWebUICreateExchangeMailboxSettings)value; }
		}

		#endregion

		#region Serializable members

		/// <summary>
		/// Custom set of the <see cref="Exchange.AdmWebUICreateExchangeMailboxSettings"/>
		/// that override the settings that were generated or built by Adaxes.
		/// </summary>
		[XmlElement("customizedValue", Namespace = "http://daldalio.com/adaxes")]
		public AdmWebUICreateExchangeMailboxSettings CustomizedValueInternal
		{
			get { return customizedValue; }
			set { customizedValue = value; }
		}

		#endregion

		#region Private fields

		// Default values should correspond to the default constructor
		private bool overrideDefaults;
		private AdmWebUICreateExchangeMailboxSettings customizedValue;

		#endregion
	}
}
