using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents the "Additional Properties" WebUI object view section, which displays 
	/// multi-valued and rarely used object properties.
	/// </summary>
	public class AdditionalPropertiesSection : DirectoryObjectViewSection
	{
		/// <summary>
		/// Initializes a new instance of <see cref="AdditionalPropertiesSection"/> class.
		/// </summary>
		public AdditionalPropertiesSection(string id, string title, string description, bool hiddenByDefault)
			: base(id, title, description, hiddenByDefault)
		{
		}

		/// <summary>
		/// Gets the section type.
		/// </summary>
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			// Constant per subclass; the JSON converter maps this same value back to this class
			// when settings are loaded.
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.AdmWUSectTypeAdditionalProps; }
		}
	}
}
