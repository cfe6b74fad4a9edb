/*
 * Parameters for a password item, holding three flags that set whether the generate, spell-out and
 * view-password-policy links are shown; each flag is an XML attribute and is false when absent.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using System.Xml.Serialization;

	using Interop.Adsi.Management.WebUI.Sections;

	public class AdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams :
		AdmWebUIDirectoryPropertiesSectionItemParams, IAdmWebUIDirectoryPropertiesSectionItemUnicodePwdParams {
		public override ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM ParametersType {
			get { return ADM_WEBUI_DIRPROPSSECTIONITEM_PARAMSTYPE_ENUM.ADM_WEBUI_DIRPROPSSECIONITEM_PARAMSTYPE_UNICODEPWD; }
		}

		[XmlAttribute("isGenerateLinkVisible")]
		public bool IsGenerateLinkVisible { get; set; }

		[XmlAttribute("isSpelloutLinkVisible")]
		public bool IsSpelloutLinkVisible { get; set; }

		[XmlAttribute("isViewPasswordPolicyLinkVisible")]
		public bool IsViewPasswordPolicyLinkVisible { get; set; }
	}
}
