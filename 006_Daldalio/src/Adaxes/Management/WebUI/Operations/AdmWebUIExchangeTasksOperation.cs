namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Xml.Serialization;

	using Adaxes.Management.WebUI.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "exchange tasks" type.
	/// </summary>
	[XmlRoot("exchangeTasks", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIExchangeTasksOperation:
		AdmWebUIOperation,
		IAdmWebUIExchangeTasksOperation
	{
		/// <summary>
		/// Each enabled flag is written as an XML attribute and defaults to false when the
		/// attribute is absent.
		/// </summary>
		bool createMailboxEnabled;
		/// <summary>
		/// Stays null until set or deserialized; the interface getter hands out a fresh default
		/// instead of null.
		/// </summary>
		AdmWebUICreateExchangeMailboxSettings createMailboxSettings;

		bool moveMailboxEnabled;
		AdmWebUIMoveExchangeMailboxSettings moveMailboxSettings;

		bool deleteMailboxEnabled;

		bool deleteEMailAddressEnabled;

		bool establishEMailAddressEnabled;

		bool removeExchangeAttributesEnabled;

		bool establishEMailAddressOnGroupEnabled;

		bool editExchangePropertiesEnabled;
		AdmWebUIExchangePropertiesSettings editExchangePropertiesSettings;


		/// <summary>
		/// Gets or sets a value indicating whether the creation of mailboxes by the operation is enabled.
		/// </summary>
		[XmlAttribute("createMailboxEnabled")]
		public bool CreateMailboxEnabled
		{
			get { return createMailboxEnabled; }
			set { createMailboxEnabled = value; }
		}

		/// <summary>
		/// Gets or sets parameters of the mailbox creation operation.
		/// </summary>
		[XmlIgnore]
		public IAdmWebUICreateExchangeMailboxSettings CreateMailboxSettings
		{
			// When nothing is stored, each call returns a new default object that is not kept, so
			// changes made to it are lost; assign the object back to keep them.
			get { return createMailboxSettings ?? new AdmWebUICreateExchangeMailboxSettings(); }
			// Any implementation other than the concrete class throws InvalidCastException;
			// assigning null clears the stored settings.
			set { createMailboxSettings = (AdmWebUICreateExchangeMailboxSettings)value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the moving of mailboxes is enabled.
		/// </summary>
		[XmlAttribute("moveMailboxEnabled")]
		public bool MoveMailboxEnabled
		{
			get { return moveMailboxEnabled; }
			set { moveMailboxEnabled = value; }
		}

		/// <summary>
		/// Gets or sets object which containes parameters of the mailboxes moving.
		/// </summary>
		[XmlIgnore]
		public IAdmWebUIMoveExchangeMailboxSettings MoveMailboxSettings
		{
			// Same rule as the create settings: a fresh, unstored default while the field is null.
			get { return moveMailboxSettings ?? new AdmWebUIMoveExchangeMailboxSettings(); }
			// Casts to the concrete type; null clears the stored value.
			set { moveMailboxSettings = (AdmWebUIMoveExchangeMailboxSettings)value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the deleting of mailboxes is enabled.
		/// </summary>
		[XmlAttribute("deleteMailboxEnabled")]
		public bool DeleteMailboxEnabled
		{
			get { return deleteMailboxEnabled; }
			set { deleteMailboxEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the deleting of an e-mail address is enabled.
		/// </summary>
		[XmlAttribute("deleteEMailAddressEnabled")]
		public bool DeleteEMailAddressEnabled
		{
			get { return deleteEMailAddressEnabled; }
			set { deleteEMailAddressEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the establishing of an e-mail address is enabled.
		/// </summary>
		[XmlAttribute("establishEMailAddressEnabled")]
		public bool EstablishEMailAddressEnabled
		{
			get { return establishEMailAddressEnabled; }
			set { establishEMailAddressEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the remove of exchange attributes is enabled.
		/// </summary>
		[XmlAttribute("removeExchangeAttributesEnabled")]
		public bool RemoveExchangeAttributesEnabled
		{
			get { return removeExchangeAttributesEnabled; }
			set { removeExchangeAttributesEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the establishing of an e-mail address for groups is enabled.
		/// </summary>
		[XmlAttribute("establishEMailAddressOnGroupEnabled")]
		public bool EstablishEMailAddressOnGroupEnabled
		{
			get { return establishEMailAddressOnGroupEnabled; }
			set { establishEMailAddressOnGroupEnabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the Edit Exchange Properties operation is enabled.
		/// </summary>
		[XmlAttribute("editExchangePropertiesEnabled")]
		public bool EditExchangePropertiesEnabled
		{
			get { return editExchangePropertiesEnabled; }
			set { editExchangePropertiesEnabled = value; }
		}

		/// <summary>
		/// Gets or sets Edit Exchange Properties operation settings.
		/// </summary>
		[XmlIgnore]
		public IAdmWebUIExchangePropertiesSettings EditExchangePropertiesSettings
		{
			// Returns a new unstored default while the field is null; edits to it do not persist
			// unless assigned back.
			get { return editExchangePropertiesSettings ?? new AdmWebUIExchangePropertiesSettings(); }
			// Casts to the concrete type; null clears the stored value.
			set { editExchangePropertiesSettings = (AdmWebUIExchangePropertiesSettings)value; }
		}

		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults are group 1, position 0; no other operation in these files uses group
			// 1.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXCHANGE_TASKS; }
		}

		/// <summary>
		/// Gets default index of the menu group for the operation.
		/// </summary>
		protected override int DefaultGroupIndex
		{
			get  { return 1; }
		}

		/// <summary>
		/// Gets default priority of the operations within a menu group.
		/// </summary>
		protected override int DefaultOrderPriority
		{
			get  { return 0; }
		}

        /// <summary>
        /// Get internal implementation of <see cref="CreateMailboxSettings"/>.
        /// </summary>
        [XmlElement("createMailboxSettings", Namespace = AdaxesXml.NamespaceUri)]
        public AdmWebUICreateExchangeMailboxSettings CreateMailboxSettingsInternal
        {
            // Serialized view of the create settings; returns the raw field, so null means the
            // element is omitted from the XML.
            get { return this.createMailboxSettings; }
            set { this.createMailboxSettings = value; }
        }

        /// <summary>
        /// Get internal implementation of <see cref="MoveMailboxSettings"/>.
        /// </summary>
        [XmlElement("moveMailboxSettings", Namespace = AdaxesXml.NamespaceUri)]
        public AdmWebUIMoveExchangeMailboxSettings MoveMailboxSettingsInternal
        {
            // Raw field for serialization; null omits the element.
            get { return this.moveMailboxSettings; }
            set { this.moveMailboxSettings = value; }
        }

        /// <summary>
        /// Get internal implementation of <see cref="EditExchangePropertiesSettings"/>.
        /// </summary>
        [XmlElement("editExchangePropertiesSettings", Namespace = AdaxesXml.NamespaceUri)]
        public AdmWebUIExchangePropertiesSettings EditExchangePropertiesSettingsInternal
        {
            // Raw field for serialization; null omits the element.
            get { return this.editExchangePropertiesSettings; }
            set { this.editExchangePropertiesSettings = value; }
        }
    }
}
