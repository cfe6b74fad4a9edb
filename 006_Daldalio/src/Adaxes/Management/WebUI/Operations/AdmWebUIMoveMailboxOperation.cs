namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Xml.Serialization;

	using Adaxes.Management.WebUI.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Exchange;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "move mailbox" type.
	/// </summary>
	[XmlRoot("moveMailbox", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIMoveMailboxOperation:
		AdmWebUIOperation,
		IAdmWebUIMoveMailboxOperation
	{
		/// <summary>
		/// Stays null until set or deserialized; the public getter substitutes a default.
		/// </summary>
		AdmWebUIMoveExchangeMailboxSettings moveMailboxSettings;


		/// <summary>
		/// Gets or sets object which containes parameters of the mailboxes moving.
		/// </summary>
		[XmlIgnore]
		public IAdmWebUIMoveExchangeMailboxSettings MoveMailboxSettings
		{
			// When nothing is stored, each call returns a new default object that is never kept;
			// assign it back to persist changes.
			get { return moveMailboxSettings ?? new AdmWebUIMoveExchangeMailboxSettings(); }
			// Casts to the concrete type, so other implementations throw InvalidCastException;
			// null clears it.
			set { moveMailboxSettings = (AdmWebUIMoveExchangeMailboxSettings)value; }
		}


		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults are group 0, position 5.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE_MAILBOX; }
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
			get { return 5; }
		}

        /// <summary>
        /// Gets internal implementation of <see cref="MoveMailboxSettings"/>.
        /// </summary>
        [XmlElement("moveMailboxSettings", Namespace = AdaxesXml.NamespaceUri)]
        public AdmWebUIMoveExchangeMailboxSettings MoveMailboxSettingsInternal
        {
            // Raw field for serialization; null omits the element from the XML.
            get { return this.moveMailboxSettings; }
            set { this.moveMailboxSettings = value; }
        }
	}
}
