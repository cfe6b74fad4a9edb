/*
 * Print button settings: fixes the operation type to print and supplies the fallback layout
 * values. Its XmlRoot uses the print element name from AdmWebUIOperation.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUIPrintOperation

	/// <summary>
	/// Represents a Print button custom settings.
	/// </summary>
	[XmlRoot(ElementName=AdmWebUIOperation.PrintOperationName, Namespace=AdaxesXml.NamespaceUri)]
	public class AdmWebUIPrintOperation : AdmWebUIOperation
	{
		#region Properties
		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_PRINT; }
		}

		protected override int DefaultGroupIndex
		{
			// Used when no explicit group index is stored. Among the shown operations, only print
			// falls into group 4, where it uses priority 0.
			get { return 4; }
		}
		

		protected override int DefaultOrderPriority
		{
			get { return 0; }
		}
		#endregion
	}
	#endregion
}
