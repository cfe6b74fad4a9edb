/*
 * Defines a section type that adds nothing beyond the base section's title, description and
 * hidden-by-default settings, and differs only in the section type value it reports.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {

	using Interop.Adsi.Management.WebUI.Sections;

	public class AdmWebUIAdditionalPropertiesSection : AdmWebUIDirectoryObjectViewSection {
		public AdmWebUIAdditionalPropertiesSection() {
		}

		public AdmWebUIAdditionalPropertiesSection(string title, string description, bool hiddenByDefault)
			: base(title, description, hiddenByDefault) {
		}

		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType {
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_ADDITIONAL_PROPERTIES; }
		}
	}
}
