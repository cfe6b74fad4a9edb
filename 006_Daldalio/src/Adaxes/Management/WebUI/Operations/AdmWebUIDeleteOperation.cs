namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "delete object" type.
	/// </summary>
	[XmlRoot("delete", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIDeleteOperation: AdmWebUIOperation
	{
		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults are group 2, position 2, placing it after move object (group 2,
			// priority 0).
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_DELETE; }
		}

		/// <summary>
		/// Gets default index of the menu group for the operation.
		/// </summary>
		protected override int DefaultGroupIndex
		{
			// Group 2 also holds move object.
			get { return 2; }
		}

		/// <summary>
		/// Gets default priority of the operations within a menu group.
		/// </summary>
		protected override int DefaultOrderPriority
		{
			get { return 2; }
		}
	}
}
