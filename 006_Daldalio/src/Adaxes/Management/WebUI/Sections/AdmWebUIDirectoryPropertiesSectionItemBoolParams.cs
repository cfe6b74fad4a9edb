/*
 * Parameters for an item edited as a boolean: an editor mode plus optional custom display text for
 * the true and false values, each stored as an XML attribute.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using Interop.Adsi.Management.WebUI.Sections;

	public class AdmWebUIDirectoryPropertiesSectionItemBoolParams :
		AdmWebUIDirectoryPropertiesSectionItemParams,
		IAdmWebUIDirectoryPropertiesSectionItemBoolParams {
		private ADM_WEBUI_BOOL_EDITOR_MODE_ENUM editorMode;

		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType {
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_BOOL; }
		}

		[System.Xml.Serialization.XmlIgnore]
		public ADM_WEBUI_BOOL_EDITOR_MODE_ENUM EditorMode {
			get { return this.editorMode; }
			set { this.editorMode = value; }
		}

		[System.Xml.Serialization.XmlAttribute("customTextForTrue")]
		public string CustomTextForTrue { get; set; }

		[System.Xml.Serialization.XmlAttribute("customTextForFalse")]
		public string CustomTextForFalse { get; set; }
		
		/// <summary>
		/// The editor mode is written as its integer value and cast back unchecked on read, so an
		/// absent attribute leaves the enum's zero value.
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("editorMode")]
		public int EditorModeInternal {
			get { return (int)this.editorMode; }
			set { this.editorMode = (ADM_WEBUI_BOOL_EDITOR_MODE_ENUM)value; }
		}
	}
}
