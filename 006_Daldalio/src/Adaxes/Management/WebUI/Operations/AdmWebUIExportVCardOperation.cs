namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "export VCard" type.
	/// </summary>
	[XmlRoot("exportVCard", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIExportVCardOperation: AdmWebUIOperation
	{
		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults are group 5, position 1, after plain export.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EXPORT_VCARD; }
		}

		/// <summary>
		/// Gets default index of the menu group for the operation.
		/// </summary>
		protected override int DefaultGroupIndex
		{
			// Same group as export.
			get { return 5; }
		}

		/// <summary>
		/// Gets default priority of the operations within a menu group.
		/// </summary>
		protected override int DefaultOrderPriority
		{
			get { return 1; }
		}
	}
}
