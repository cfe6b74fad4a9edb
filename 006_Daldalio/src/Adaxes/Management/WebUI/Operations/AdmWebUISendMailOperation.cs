/*
 * Send Mail button settings: fixes the operation type and falls back to group 5 and priority 3
 * when no explicit values are stored.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUISendMailOperation

	/// <summary>
	/// Represents a Send Mail button custom settings.
	/// </summary>
	[XmlRoot(ElementName=AdmWebUIOperation.SendMailOperationName, Namespace=AdaxesXml.NamespaceUri)]
	public class AdmWebUISendMailOperation : AdmWebUIOperation
	{
		#region Properties
		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SEND_MAIL; }
		}
		
		protected override int DefaultGroupIndex
		{
			get { return 5; }
		}
		

		protected override int DefaultOrderPriority
		{
			// Shares group 5 with send SMS, whose default priority is 2.
			get { return 3; }
		}
		#endregion
	}
	#endregion
}
