/*
 * A section listing a group's members. It holds the required settings for managing those members.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;


	public class MembersSection : DirectoryObjectViewSection
	{
		private readonly ManageGroupMembersSettings manageMembersSettings;

		public MembersSection(string id, string title, string description, bool hiddenByDefault,
			ManageGroupMembersSettings manageMembersSettings) :
			base(id, title, description, hiddenByDefault)

		{
			// Required; the section cannot be built without member-management settings.
			if (manageMembersSettings == null)
				throw new ArgumentNullException("manageMembersSettings");

			this.manageMembersSettings = manageMembersSettings;
		}


		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_MEMBERS; }
		}


		public ManageGroupMembersSettings ManageMembersSettings
		{
			get { return manageMembersSettings; }
		}
	}
}
