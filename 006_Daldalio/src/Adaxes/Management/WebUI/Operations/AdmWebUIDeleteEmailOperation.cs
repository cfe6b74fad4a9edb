namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "delete e-mail" type.
	/// </summary>
	[XmlRoot("deleteEmail", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIDeleteEmailOperation: AdmWebUIOperation
	{
		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults for this type are group 0, position 9, the same as disable account.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DELETE_EMAIL; }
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
			// Shares priority 9 with disable account in group 0, so their relative order is set
			// elsewhere.
			get { return 9; }
		}
	}
}
