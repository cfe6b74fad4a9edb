/*
 * A section listing the groups an object belongs to. It holds the required settings for managing
 * those memberships.
 */
namespace Daldalio.Adaxes.Web.Common.Configuration.Sections
{
	using System;
	using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
	using Daldalio.Adaxes.Web.Common.Configuration.Base;


	public class MemberOfSection : DirectoryObjectViewSection
	{
		private readonly ManageMemberOfSettings manageMemberOfSettings;

		public MemberOfSection(string id, string title, string description, bool hiddenByDefault,
			ManageMemberOfSettings manageMemberOfSettings) :
			base(id, title, description, hiddenByDefault)

		{
			// Required; the section cannot be built without membership settings.
			if (manageMemberOfSettings == null)
				throw new ArgumentNullException("manageMemberOfSettings");

			this.manageMemberOfSettings = manageMemberOfSettings;
		}


		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_MEMBER_OF; }
		}


		public ManageMemberOfSettings ManageMemberOfSettings
		{
			get { return manageMemberOfSettings; }
		}
	}
}
