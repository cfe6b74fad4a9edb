using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;

namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents the configuration of the 'MemberOf' tab in the object tree navigator.
	/// </summary>
	/// <remarks>
	/// The properties of the class must reflect properties of <c>IAdmWebUIMemberOfSection</c> object.
	/// </remarks>
	public class MemberOfSection : DirectoryObjectViewSection
	{
		private readonly ManageMemberOfSettings manageMemberOfSettings;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.MemberOfSection"/> class with
		/// the specified section identifier, title, description, hide by default setting and
		/// management 'manage member of' settings.
		/// </summary>
		public MemberOfSection(string id, string title, string description, bool hiddenByDefault, ManageMemberOfSettings manageMemberOfSettings)
			: base(id, title, description, hiddenByDefault)
		{
			// This check ensures ManageMemberOfSettings is never null.
			if (manageMemberOfSettings == null)
			{
				throw new ArgumentNullException("manageMemberOfSettings");
			}

			this.manageMemberOfSettings = manageMemberOfSettings;
		}

		/// <inheritdoc/>
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			// A fixed value: every instance of this class reports the MemberOf section type.
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_MEMBEROF; }
		}

		/// <summary>
		/// Gets the settings for 'manage member of' operation.
		/// </summary>
		public ManageMemberOfSettings ManageMemberOfSettings
		{
			get { return this.manageMemberOfSettings; }
		}
	}
}
