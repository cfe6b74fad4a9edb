/*
 * Keeps a parameters element that matched no known type as its raw XML element so it can be
 * written back unchanged; the parameter type it reports is zero.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using System.Xml;

	using Interop.Adsi.Management.WebUI.Sections;

	class AdmWebUIDirectoryPropertiesSectionItemUnknownParams : AdmWebUIDirectoryPropertiesSectionItemParams {
		private XmlElement xmlElement;

		public AdmWebUIDirectoryPropertiesSectionItemUnknownParams(XmlElement xmlElement) {
			this.xmlElement = xmlElement;
		}

		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType {
			get { return 0; }
		}

		public XmlElement XmlElement {
			get { return this.xmlElement; }
		}
	}
}
