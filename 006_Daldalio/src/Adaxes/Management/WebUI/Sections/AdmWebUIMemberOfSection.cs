/*
 * Describes a member-of section whose only extra data is an optional settings object for managing
 * membership, serialized as a child element.
 */
namespace Daldalio.Adaxes.Management.WebUI.Sections {
	using Interop.Adsi.Management.WebUI.Base;
	using Interop.Adsi.Management.WebUI.Sections;

	using Daldalio.Adaxes.Management.WebUI.Base;

	public class AdmWebUIMemberOfSection : AdmWebUIDirectoryObjectViewSection, IAdmWebUIMemberOfSection {
		private AdmWebUIManageMemberOfSettings manageMemberOfSettings;

		public AdmWebUIMemberOfSection() {
		}

		public AdmWebUIMemberOfSection(string title, string description, bool hiddenByDefault, AdmWebUIManageMemberOfSettings manageMemberOfSettings)
			: base(title, description, hiddenByDefault)  {
			this.manageMemberOfSettings = manageMemberOfSettings;
		}

		[System.Xml.Serialization.XmlIgnore]
		public IAdmWebUIManageMemberOfSettings ManageMemberOfSettings {
			// When no settings are stored, the getter returns a new default object without keeping
			// it, so changes made to it are lost unless it is assigned back. The setter throws
			// InvalidCastException unless given the concrete settings class, and null clears the
			// stored settings.
			get { return this.manageMemberOfSettings ?? new AdmWebUIManageMemberOfSettings(); }
			set { this.manageMemberOfSettings = (AdmWebUIManageMemberOfSettings)value; }
		}

		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType {
			get
			{
				return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_TYPE_MEMBER_OF;
			}
		}

		[System.Xml.Serialization.XmlElement("manageMemberOfSettings", Namespace = AdaxesXml.NamespaceUri)]
		public AdmWebUIManageMemberOfSettings ManageMemberOfSettingsInternal {
			get { return manageMemberOfSettings; }
			set { this.manageMemberOfSettings = value; }
		}
	}
}
