/*
 * View button settings: fixes the operation type and falls back to group 0 and priority 11 when no
 * explicit values are stored.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUIViewOperation

	/// <summary>
	/// Represents a View button custom settings.
	/// </summary>
	[XmlRoot(ElementName=AdmWebUIOperation.ViewOperationName, Namespace=AdaxesXml.NamespaceUri)]
	public class AdmWebUIViewOperation : AdmWebUIOperation
	{
		#region Properties
		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			// The holder maps this class to the literal element name "view", which equals
			// ViewOperationName used in the XmlRoot here.
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_VIEW; }
		}

		protected override int DefaultGroupIndex
		{
			get { return 0; }
		}
		
		protected override int DefaultOrderPriority
		{
			get { return 11; }
		}
		#endregion
	}
	#endregion
}
