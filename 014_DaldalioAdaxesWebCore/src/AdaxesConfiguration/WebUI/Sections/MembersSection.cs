using System;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{

	/// <summary>
	/// Represents the configuration of the 'Members' tab in the object tree navigator.
	/// </summary>
	/// <remarks>
	/// The properties of the class must reflect properties of <c>IAdmWebUIMembersSection</c> object.
	/// </remarks>
	public class MembersSection : DirectoryObjectViewSection
	{
		private readonly ManageGroupMembersSettings manageMembersSettings;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.MembersSection"/> class with
		/// the specified section identifier, title, description, hide by default setting and
		/// management 'manage members' settings.
		/// </summary>
		public MembersSection(string id, string title, string description, bool hiddenByDefault, ManageGroupMembersSettings manageMembersSettings)
			: base(id, title, description, hiddenByDefault)
		{
			// This check ensures ManageMembersSettings is never null.
			if (manageMembersSettings == null)
			{
				throw new ArgumentNullException("manageMembersSettings");
			}

			this.manageMembersSettings = manageMembersSettings;
		}

		/// <inheritdoc/>
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			// A fixed value: every instance of this class reports the Members section type.
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_MEMBERS; }
		}

		/// <summary>
		/// Gets the settings for 'manage members' operation.
		/// </summary>
		public ManageGroupMembersSettings ManageMembersSettings
		{
			get { return this.manageMembersSettings; }
		}
	}
}
