/*
 * Send SMS button settings: fixes the operation type and falls back to group 5 and priority 2 when
 * no explicit values are stored.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUISendSmsOperation

	/// <summary>
	/// Represents a Send SMS button custom settings.
	/// </summary>
	[XmlRoot(ElementName=AdmWebUIOperation.SendSMSOperationName, Namespace=AdaxesXml.NamespaceUri)]
	public class AdmWebUISendSmsOperation : AdmWebUIOperation
	{
		#region Properties
		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_SEND_SMS; }
		}

		protected override int DefaultGroupIndex
		{
			get { return 5; }
		}
		

		protected override int DefaultOrderPriority
		{
			// Shares group 5 with send mail, whose default priority is 3.
			get { return 2; }
		}
		#endregion
	}
	#endregion
}
