/*
 * Reset Account button settings: fixes the operation type and falls back to group 0 and priority 7
 * when no explicit values are stored.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUIResetAccountOperation

	/// <summary>
	/// Represents a Reset Account button custom settings.
	/// </summary>
	[XmlRoot(ElementName=AdmWebUIOperation.ResetAccountOperationName, Namespace=AdaxesXml.NamespaceUri)]
	public class AdmWebUIResetAccountOperation : AdmWebUIOperation
	{
		#region Properties
		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_ACCOUNT; }
		}

		protected override int DefaultGroupIndex
		{
			get { return 0; }
		}


		protected override int DefaultOrderPriority
		{
			// Within group 0 this sits between reset password (5) and unlock account (10) among
			// the shown operations.
			get { return 7; }
		}
		#endregion
	}
	#endregion
}
