/*
 * Rename button settings: fixes the operation type to rename and supplies the fallback layout
 * values. Its XmlRoot uses the rename element name.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUIRenameOperation

	/// <summary>
	/// Represents a Rename button custom settings.
	/// </summary>
	[XmlRoot(ElementName=AdmWebUIOperation.RenameOperationName, Namespace=AdaxesXml.NamespaceUri)]
	public class AdmWebUIRenameOperation : AdmWebUIOperation
	{
		#region Properties
		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RENAME; }
		}

		protected override int DefaultGroupIndex
		{
			// Used when no explicit group index is stored. Among the shown operations, only rename
			// falls into group 2, with priority 3.
			get { return 2; }
		}
		

		protected override int DefaultOrderPriority
		{
			get { return 3; }
		}
		#endregion
	}
	#endregion
}
