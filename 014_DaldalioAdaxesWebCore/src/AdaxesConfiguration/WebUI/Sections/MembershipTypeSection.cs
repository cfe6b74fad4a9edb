using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Sections;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
namespace Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Sections
{
	/// <summary>
	/// Represents the configuration of the 'Dynamic Groups' tab in the object tree navigator.
	/// </summary>
	/// <remarks>
	/// The properties of the class must reflect properties of <c>IAdmWebUIMembershipTypeSection</c> object.
	/// </remarks>
	public class MembershipTypeSection : DirectoryObjectViewSection
	{
		private readonly bool isEditable;
		private readonly MembershipTypeSettings membershipTypeSettings;
		private readonly UpdateScheduleSettings updateScheduleSettings;

		/// <summary>
		/// Initializes a new instance of the <see cref="WebUI.MembershipTypeSection"/> class with
		/// the specified section identifier, title, description, hide by default setting,
		/// editable in html page setting and 'membership type' settings.
		/// </summary>
		public MembershipTypeSection(string id, string title, string description, bool hiddenByDefault, bool isEditable, MembershipTypeSettings membershipTypeSettings, UpdateScheduleSettings updateScheduleSettings)
			: base(id, title, description, hiddenByDefault)
		{
			// Unlike MembersSection and MemberOfSection, neither settings object is checked for
			// null, so both getters may return null.
			this.isEditable = isEditable;
			this.membershipTypeSettings = membershipTypeSettings;
			this.updateScheduleSettings = updateScheduleSettings;
		}

		/// <inheritdoc/>
		public override ADM_WEBUI_SECTION_TYPE_ENUM SectionType
		{
			get { return ADM_WEBUI_SECTION_TYPE_ENUM.ADM_WEBUI_SECTION_MEMBERSHIP_TYPE; }
		}

		/// <summary>
		/// Gets a value indicating whether the properties displayed in the objects view page are editable in html.
		/// </summary>
		public bool IsEditable
		{
			get { return this.isEditable; }
		}

		/// <summary>
		/// Gets the settings for 'membership type' operation.
		/// </summary>
		public MembershipTypeSettings MembershipTypeSettings
		{
			// May be null, since the constructor accepts null.
			get { return this.membershipTypeSettings; }
		}

		/// <summary>
		/// Gets the settings for 'update schedule' operation.
		/// </summary>
		public UpdateScheduleSettings UpdateScheduleSettings
		{
			// May be null, since the constructor accepts null.
			get { return this.updateScheduleSettings; }
		}
	}
}
