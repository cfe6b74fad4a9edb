/*
 * Reset Multifactor Authentication button settings: fixes the operation type and falls back to
 * group 0 and priority 13 when no explicit values are stored.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUIResetMultifactorAuthenticationOperation

	/// <summary>
	/// Represents a Reset Multifactor Authentication button custom settings.
	/// </summary>
	[XmlRoot(ElementName=AdmWebUIOperation.ResetMultifactorAuthenticationName, Namespace=AdaxesXml.NamespaceUri)]
	public class AdmWebUIResetMultifactorAuthenticationOperation : AdmWebUIOperation
	{
		#region Properties
		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESET_MULTIFACTOR_AUTHENTICATION; }
		}

		protected override int DefaultGroupIndex
		{
			get { return 0; }
		}


		protected override int DefaultOrderPriority
		{
			// 13 is the largest default priority among the shown group 0 operations. Next come
			// view with 11 and unlock account with 10.
			get { return 13; }
		}
		#endregion
	}
	#endregion
}
