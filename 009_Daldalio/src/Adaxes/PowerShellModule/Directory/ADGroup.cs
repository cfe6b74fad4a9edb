/*
 * Typed view of a group entity. GroupCategory and GroupScope read and write entries in the
 * inherited property bag by name. The constants name further group properties by key.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.PowerShellModule.Directory.TypeDescriptors;

namespace Daldalio.Adaxes.PowerShellModule.Directory
{
	[TypeDescriptor(typeof(ADGroupTypeDescriptor))]
	public class ADGroup : ADPrincipal
	{
		public ADGroup()
		{ }

		public ADGroup(AdsPath adsPath)
			: base(adsPath)
		{ }

		#region Properties

		/// <summary>
		/// Returns null when GetPropertyValue returns null. A stored value of any other type makes
		/// the nullable cast throw.
		/// </summary>
		public ADGroupCategory? GroupCategory
		{
			get
			{ return (ADGroupCategory?)GetPropertyValue(GroupCategoryPropertyName); }
			set
			{ SetPropertyValue(GroupCategoryPropertyName, value); }
		}

		public ADGroupScope? GroupScope
		{
			get
			{ return (ADGroupScope?)GetPropertyValue(GroupScopePropertyName); }
			set
			{ SetPropertyValue(GroupScopePropertyName, value); }
		}

		internal const string GroupCategoryPropertyName = "GroupCategory";
		internal const string GroupScopePropertyName = "GroupScope";

		internal const string ManagedByPropertyName = "ManagedBy";
		internal const string ManagedByListPropertyName = "ManagedByList";
		internal const string MembersPropertyName = "Members";
		internal const string OwnersPropertyName = "Owners";
		internal const string EmailPropertyName = "Email";
		internal const string EmailProxyAddressesPropertyName = "EmailProxyAddresses";
		internal const string MailNicknamePropertyName = "MailNickname";
		internal const string VisibilityPropertyName = "Visibility";
		internal const string RequireSenderAuthenticationEnabledPropertyName =
			"RequireSenderAuthenticationEnabled";

		#endregion
	}
}
