using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents the configuration of the section for unknown directory object class.
	/// </summary>
	/// <remarks>
	/// The properties of the class must reflect properties of <c>IAdmWebUIUnknownDoSection</c> object.
	/// </remarks>
	public class UnknownDirectoryObjectViewSection : DirectoryObjectViewSection
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.UnknownDirectoryObjectViewSection"/> class with
		/// the specified section identifier, title, description and hide by default setting.
		/// </summary>
		public UnknownDirectoryObjectViewSection(string id, string title, string description, bool hiddenByDefault)
			: base(id, title, description, hiddenByDefault)
		{
		}

		/// <inheritdoc/>
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			// The section type is the only member this class adds. Id, title, description and the
			// hidden flag all come from the base class.
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_UNKNOWN; }
		}
	}
}
