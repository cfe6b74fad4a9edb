namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Operations;


	/// <summary>
	/// Represents AWP operation of "move object" type.
	/// </summary>
	[XmlRoot("move", Namespace = AdaxesXml.NamespaceUri)]
	public class AdmWebUIMoveOperation: AdmWebUIOperation
	{
		/// <summary>
		/// Gets configurable operation type,.
		/// </summary>
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// Menu defaults are group 2, position 0, ahead of delete object.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_MOVE; }
		}

		/// <summary>
		/// Gets default index of the menu group for the operation.
		/// </summary>
		protected override int DefaultGroupIndex
		{
			// Group 2 is shared with delete object.
			get { return 2; }
		}

		/// <summary>
		/// Gets default priority of the operations within a menu group.
		/// </summary>
		protected override int DefaultOrderPriority
		{
			get { return 0; }
		}
	}
}
