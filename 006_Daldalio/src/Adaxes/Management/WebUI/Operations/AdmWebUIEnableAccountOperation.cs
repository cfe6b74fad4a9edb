namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "enable account" type.
	/// </summary>
	[XmlRoot("enableAccount", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIEnableAccountOperation: AdmWebUIOperation
	{
		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults are group 0, position 8, shared with establish email on group.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_ENABLE_ACCOUNT; }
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
			get { return 8; }
		}
	}
}
