namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Linq;
	using System.Xml.Serialization;

	using Adaxes.Management.WebUI.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "edit exchange attributes" type.
	/// </summary>
	[XmlRoot("editExchangeProperties", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIEditExchangePropertiesOperation:
		AdmWebUIOperation,
		IAdmWebUIEditExchangePropertiesOperation
	{
		AdmWebUIExchangePropertiesSettingsRecipientType[] recipientTypeSettings;

		/// <summary>
		/// Gets collection of settings for recipient types.
		/// </summary>
		[XmlIgnore]
		public IAdmWebUIExchangePropertiesSettingsRecipientType[] RecipientTypeSettings
		{
			// Always returns a new array: an empty one when nothing is stored, otherwise a copy,
			// so changing the returned array leaves stored settings unchanged.
			get { return this.GetRecipientTypeSettings(); }
			// Null clears the stored settings; null entries in a non-null array are dropped.
			set { this.SetRecipientTypeSettings(value); }
		}


		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults are group 0, position 2, the same as edit object.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_EXCHANGE_PROPERTIES; }
		}

		/// <summary>
		/// Gets default index of the menu group for the operation.
		/// </summary>
		protected override int DefaultGroupIndex
		{
			get { return 0; }
		}

		/// <summary>
		/// Gets default priority of the operations within a menu group.
		/// </summary>
		protected override int DefaultOrderPriority
		{
			get { return 2; }
		}

		/// <summary>
		/// Serialized form of the settings; the interface property above is ignored by the
		/// serializer, so only this one reaches the XML.
		/// </summary>
		[XmlArray("recipientTypeSettings", Namespace = AdaxesXml.NamespaceUri)]
        [XmlArrayItem("add", Type = typeof(AdmWebUIExchangePropertiesSettingsRecipientType))]
		public AdmWebUIExchangePropertiesSettingsRecipientType[] RecipientTypeSettingsInternal
		{
			get { return recipientTypeSettings; }
			set { recipientTypeSettings = value; }
		}


		IAdmWebUIExchangePropertiesSettingsRecipientType[] GetRecipientTypeSettings()
		{
			if (recipientTypeSettings == null)
			{
				return new IAdmWebUIExchangePropertiesSettingsRecipientType[0];
			}

			// Cast copies element references into a new interface-typed array.
			return recipientTypeSettings.Cast<IAdmWebUIExchangePropertiesSettingsRecipientType>().ToArray();
		}

		void SetRecipientTypeSettings(IAdmWebUIExchangePropertiesSettingsRecipientType[] items)
		{
			if (items == null)
			{
				// Stored as null, which the getter turns back into an empty array.
				recipientTypeSettings = null;
				return;
			}


			// Nulls are filtered before the cast, so they vanish instead of being stored; any
			// non-null item of another implementation makes the cast throw InvalidCastException.
			recipientTypeSettings = items
				.Where(item => item != null)
				.Cast<AdmWebUIExchangePropertiesSettingsRecipientType>()
				.ToArray();
		}
	}
}
