namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "edit user advanced parameters" type.
	/// </summary>
	[XmlRoot("editUserAdvancedParameters", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIEditUserAdvancedParametersOperation: AdmWebUIOperation
	{
		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults are group 0, position 12, the highest priority value among the group 0
			// operations in these files.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_EDIT_USER_ADVANCED_PARAMETERS; }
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
			// Priority 12 in group 0.
			get { return 12; }
		}
	}
}
