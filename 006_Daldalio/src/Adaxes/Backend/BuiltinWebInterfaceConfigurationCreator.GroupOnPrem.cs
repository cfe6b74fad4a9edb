/*
 * Builds the built-in form and view layouts for a directory group as plain data. One method fills
 * four arrays of section objects: one each for viewing, creating, modifying and renaming a group.
 * Each array is an ordered list of sections. Most sections name directory attributes to show or
 * edit, and membership, member-of and Exchange sections are added where they apply. The method
 * reads no fields itself; its result depends on the literal values here and on the two section
 * helper methods it calls.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Actions;


namespace Daldalio.Adaxes.Backend
{
	abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
	{
		/// <summary>
		/// All four out arrays are assigned one after another with no branching, so C#'s rule that
		/// every out parameter is set before return always holds. Each call creates fresh arrays
		/// and section objects, and a section added to one layout does not appear in the others.
		/// </summary>
		private void CreateFormsAndViewsForGroupOnPrem(out DirectoryObjectViewSectionDtoBase[] view,
			out DirectoryObjectViewSectionDtoBase[] create, out DirectoryObjectViewSectionDtoBase[] modify,
			out DirectoryObjectViewSectionDtoBase[] rename)
		{
			// The view layout has these sections in array order: general properties, then members
			// with add, remove, indirect-membership preview and rule-based update options, then
			// membership type, then the groups this group belongs to. It ends with Exchange
			// properties limited to mail-enabled groups and other properties, including creation
			// time. CreateMembershipTypeSection gets false here, as in the modify layout; only the
			// create layout passes true.
			view = new DirectoryObjectViewSectionDtoBase[]
			{
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "mail" },
						new DirectoryPropertiesSectionItemDto { Name = "groupType" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" },
					},
				},
				new MembersSectionDto
				{
					Title = "Configuration.MembersSectionTitle",
					Description = null,
					HiddenByDefault = false,
					MemberManagement = new ManageGroupMembersSettingsDto
					{
						AddMemberEnabled = true,
						RemoveMemberEnabled = true,
						IndirectMembershipOptions = new CheckboxDisplayOptionsDto
						{
							Visible = true,
							PreviewAndSelect = true,
						},
						CriteriaSettings = new CriteriaSettingsDto(),
						ColumnsSettings = new ColumnsCustomizationDto(),
						AddMemberColumnsSettings = new ColumnsCustomizationDto(),
						RuleBasedMembershipSettings = new RuleBasedMembershipSettingsDto
						{
							AllowManualUpdate = true,
							DisplayLastUpdateTime = true
						},
						RootContainersEnabled = false,
						MultipleSelectionEnabled = true
					},
				},
				CreateMembershipTypeSection(false),
				new MemberOfSectionDto
				{
					Title = "Configuration.MemberOfSectionTitle",
					Description = null,
					HiddenByDefault = false,
					ManageMemberOfSettings = new ManageMemberOfSettingsDto
					{
						AddGroupEnabled = true,
						RemoveGroupEnabled = true,
						IndirectMembershipOptions = new CheckboxDisplayOptionsDto
						{
							Visible = true,
							PreviewAndSelect = true,
						},
						Criteria = new CriteriaItemSettingsDto(),
						ColumnsSettings = new ColumnsCustomizationDto(),
						AddGroupColumnsSettings = new ColumnsCustomizationDto(),
						MultipleSelectionEnabled = true
					},
				},
				CreateExchangePropertiesSection(
					new[] { ExchangePropertiesRecipientType.MailEnabledGroup }, null),
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "sAMAccountName" },
						new DirectoryPropertiesSectionItemDto { Name = "info" },
						new DirectoryPropertiesSectionItemDto { Name = "whenCreated" },
						new DirectoryPropertiesSectionItemDto {Name = "adm-ProtectedFromDeletion"}
					}
				},
			};

			// Actions for adding a group
			create = new DirectoryObjectViewSectionDtoBase[]
			{
				new DirectoryPropertiesSectionDto
				{
					// Create is the only layout whose general section lists cn together with
					// sAMAccountName. Owners get a section of their own here, while the
					// other-properties and additional-properties sections start hidden by default.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "cn" },
						new DirectoryPropertiesSectionItemDto { Name = "sAMAccountName" },
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "groupType" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ProtectedFromDeletion" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OwnersSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" }
					}
				},
				CreateMembershipTypeSection(true),
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "info" },
						new DirectoryPropertiesSectionItemDto { Name = "mail" },
					},
				},
				new AdditionalPropertiesSectionDto
				{
					Title = "Configuration.AdditionalPropertiesSectionTitle",
					Description = null,
					HiddenByDefault = true
				},
			};

			// Actions for modifying a group
			modify = new DirectoryObjectViewSectionDtoBase[]
			{
				new DirectoryPropertiesSectionDto
				{
					// Modify keeps the view's general attributes except mail, which moves to the
					// other-properties section. It leaves out cn, which appears only in the create
					// and rename layouts, and has no members, member-of or Exchange sections.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "groupType" },
						new DirectoryPropertiesSectionItemDto { Name = "adm-ManagedByList" }
					},
				},
				CreateMembershipTypeSection(false),
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "sAMAccountName" },
						new DirectoryPropertiesSectionItemDto { Name = "mail" },
						new DirectoryPropertiesSectionItemDto { Name = "info" },
						new DirectoryPropertiesSectionItemDto {Name = "adm-ProtectedFromDeletion"}
					}
				},
			};

			// Actions for renaming a group
			rename = new DirectoryObjectViewSectionDtoBase[]
			{
				new DirectoryPropertiesSectionDto
				{
					// Rename puts cn alone in the first section and lists displayName and
					// sAMAccountName in a second editable section, so all three can be changed in
					// the same form.
					Title = "Configuration.RenameSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "cn" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.RelatedPropertiesSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "displayName" },
						new DirectoryPropertiesSectionItemDto { Name = "sAMAccountName" },
					}
				},
			};
		}
	}
}
