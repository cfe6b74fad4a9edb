/*
 * Restore Deleted Object button settings. Adds optional restore object settings, kept in one field
 * and exposed both as an interface-typed property and as the parameters XML element. When no
 * explicit values are stored, it falls back to group 0 and priority 3.
 */
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Operations;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Management.WebUI.Actions.Parts;

namespace Daldalio.Adaxes.Management.WebUI.Operations
{
	#region AdmWebUIRestoreDeletedObjectOperation
	[XmlRoot(ElementName=AdmWebUIOperation.RestoreDeletedObjectOperationName, Namespace=AdaxesXml.NamespaceUri)]
	public class AdmWebUIRestoreDeletedObjectOperation : AdmWebUIOperation, IAdmWebUIRestoreObjectOperation
	{
		private AdmWebUIRestoreObjectSettings parameters;

		#region Properties
		[XmlIgnore]
		public IAdmWebUIRestoreObjectSettings Parameters
		{
			// Returns a new default when none is stored, and that object is not kept, so edit it
			// and assign it back. The setter requires the concrete AdmWebUIRestoreObjectSettings,
			// or the cast throws.
			get { return parameters ?? new AdmWebUIRestoreObjectSettings(); }
			set { parameters = (AdmWebUIRestoreObjectSettings)value; }
		}
		/// <summary>
		/// OperationType property.
		/// </summary>
		[XmlIgnore]
		public override ADM_WEBUI_OPERATION_TYPE_ENUM OperationType
		{
			get { return ADM_WEBUI_OPERATION_TYPE_ENUM.ADM_WEBUI_OPERATION_TYPE_RESTORE_DELETED_OBJECT; }
		}

		protected override int DefaultGroupIndex
		{
			get { return 0; }
		}


		protected override int DefaultOrderPriority
		{
			get { return 3; }
		}
		#endregion

		#region XML serialization
		/// <summary>
		/// Gets or sets the restore object settings
		/// </summary>
		[XmlElement("parameters", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIRestoreObjectSettings RestoreObjectSettingsInternal
		{
			get
			{
				// Raw field for XmlSerializer, so null means no parameters element is written.
				return parameters;
			}
			set
			{
				parameters = value;
			}
		}

		#endregion
	}
	#endregion
}
