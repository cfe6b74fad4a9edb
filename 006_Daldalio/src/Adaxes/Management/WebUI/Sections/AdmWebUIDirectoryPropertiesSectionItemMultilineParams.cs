/*
 * Parameters for a directory-properties item of the multiline type, holding one flag, stored as an
 * XML attribute, that tells whether a multiline editor is used.
 */
using System.Xml.Serialization;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Management.WebUI.Sections
{
	/// <exclude />
	public class AdmWebUIDirectoryPropertiesSectionItemMultilineParams :
		AdmWebUIDirectoryPropertiesSectionItemParams,
		IAdmWebUIDirectoryPropertiesSectionItemMultilineParams
	{
		/// <exclude />
		public AdmWebUIDirectoryPropertiesSectionItemMultilineParams()
		{}

		/// <exclude />
		public AdmWebUIDirectoryPropertiesSectionItemMultilineParams(bool useMultilineEditor)
		{
			// XmlSerializer needs the parameterless constructor, which leaves this flag false.
			this.useMultilineEditor = useMultilineEditor;
		}

		/// <exclude />
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType
		{
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.
									ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_MULTILINE; }
		}

		private bool useMultilineEditor;

		/// <exclude />
		[XmlAttribute("useMultilineEditor")]
		public bool UseMultilineEditor
		{
			get { return this.useMultilineEditor; }
			set { this.useMultilineEditor = value; }
		}
	}
}
