/*
 * Builds the built-in on-premises layout of the user forms as four arrays of section DTOs, one
 * each for viewing, creating, modifying and renaming a user. Each array is an ordered list of
 * sections, and each property section holds an ordered list of items that name directory
 * attributes by string. Section titles are key strings of the form Configuration.XxxSectionTitle,
 * and the same keys recur across the four arrays. Apart from PhoneLinkPrefixDefault and two
 * section helpers from elsewhere in the partial class, nothing outside the method is read, so no
 * call order is needed and each call builds new arrays.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Backend
{
	partial class BuiltinWebInterfaceConfigurationCreator
	{
        /// <summary>
        /// All four out arrays are assigned before the method returns, so a caller gets a complete
        /// set. Each attribute name appears at most once within a section, but a name may sit in
        /// different sections in different arrays. For example, initials is under Other in view and
        /// under General in create and modify.
        /// </summary>
        private void CreateFormsAndViewsForUserOnPrem(out DirectoryObjectViewSectionDtoBase[] view, out DirectoryObjectViewSectionDtoBase[] create, out DirectoryObjectViewSectionDtoBase[] modify, out DirectoryObjectViewSectionDtoBase[] rename)
        {
			// The view array has ten sections: General, Account, Profile, Organization, Address,
			// Telephones, group membership, Exchange, Microsoft 365 and Other. None is hidden by
			// default. Group membership enables adding and removing groups, multiple selection and
			// a visible indirect-membership checkbox, with empty criteria and column settings.
			// Exchange is built by CreateExchangePropertiesSection for three recipient types (user
			// mailbox, mail-enabled user and plain user) with null as its second argument. Of
			// these sections, only view has group membership and Exchange.
			view = new DirectoryObjectViewSectionDtoBase[]
			{
				// "General" section.
				new DirectoryPropertiesSectionDto()
				{
					// Description is null and Editable is true on every property section in all
					// four arrays, so view sections are marked editable too.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Only the view array attaches Parameters to items. telephoneNumber
							// gets phone parameters with DisplaySecondaryProperty and
							// PhoneLinkPrefixDefault, and wWWHomePage gets the plain
							// primary/secondary type. The create and modify arrays list the same
							// attributes with no Parameters.
							Name = "displayName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "description",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "physicalDeliveryOfficeName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "telephoneNumber",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto()
							{
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "mail",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "wWWHomePage",
							Parameters = new DirectoryPropertiesSectionItemPrimarySecondaryParamsDto()
							{
								DisplaySecondaryProperty = true
							}
						},
					}
				},

				// "Account" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.AccountSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// The view Account section is the only place that lists
							// wkfield-passwordExpiration. Modify keeps the other five items, and
							// create swaps this set for unicodePwd, userAccountControl and
							// accountExpires.
							Name = "userPrincipalName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "sAMAccountName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "userAccountControl",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "accountExpires",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "wkfield-passwordExpiration",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "logonHours"
						},
					}
				},

				// "Profile" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.ProfileSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// View lists three profile attributes; modify lists the same three and
							// adds homeDrive, which appears nowhere else in the method.
							Name = "profilePath",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "scriptPath",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homeDirectory",
						},
					}
				},

				// "Organization" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.OrganizationSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// These eight organization items match modify's list exactly, in the
							// same order. Create's list also has physicalDeliveryOfficeName, which
							// view and modify place under General instead.
							Name = "title",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "department",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "company",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "manager",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "assistant",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "secretary",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "employeeType",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "employeeID",
						},
					}
				},

				// "Address" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.AddressSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// View uses the single item wkfield-address where create and modify
							// list streetAddress, l, st, postalCode and c one by one.
							// postOfficeBox and homePostalAddress stay as their own items in all
							// three arrays.
							Name = "wkfield-address",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "postOfficeBox",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homePostalAddress",
						},
					}
				},

				// "Telephones" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.TelephonesSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Each of the five phone items here gets the same phone parameters as
							// telephoneNumber in General: DisplaySecondaryProperty true and
							// PhoneLinkPrefixDefault. info closes the section with no parameters.
							// In create and modify, the same phone attributes carry no Parameters.
							Name = "mobile",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto()
							{
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homePhone",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto()
							{
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "facsimileTelephoneNumber",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto()
							{
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "pager",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto()
							{
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "ipPhone",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto()
							{
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault
							}
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "info",
						},
					}
				},

				// "Group membership" section
				new MemberOfSectionDto {
					Title = "Configuration.MemberOfSectionTitle",
					Description = null,
					HiddenByDefault = false,
					ManageMemberOfSettings = new ManageMemberOfSettingsDto() {
						AddGroupEnabled = true,
						RemoveGroupEnabled = true,
						IndirectMembershipOptions = new CheckboxDisplayOptionsDto() {
							Visible = true,
							PreviewAndSelect = true,
						},
						Criteria = new CriteriaItemSettingsDto(),
						ColumnsSettings = new ColumnsCustomizationDto(),
						AddGroupColumnsSettings = new ColumnsCustomizationDto(),
						MultipleSelectionEnabled = true,
					},
				},

				// "Exchange" section
				CreateExchangePropertiesSection(new ExchangePropertiesRecipientType[] { ExchangePropertiesRecipientType.UserMailbox, ExchangePropertiesRecipientType.MailEnabledUser, ExchangePropertiesRecipientType.User }, null),

				// "Microsoft 365" section
				CreateMicrosoft365PropertiesSection(),

				// "Other" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// In view, Other is the last of the ten sections, after the Exchange
							// and Microsoft 365 helper sections. It is the only section in the
							// method that lists whenCreated. adm-ProtectedFromDeletion also
							// appears in create's General and modify's Other.
							Name = "initials",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "personalTitle",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "middleName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "generationQualifier",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "seeAlso",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "whenCreated",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "adm-ProtectedFromDeletion",
						},
					}
				},
			};

			// The create array has seven sections: General, Account, Organization, Address,
			// Telephones, Other and an additional-properties section. Only the first two are
			// visible by default; the remaining five set HiddenByDefault to true. Create has no
			// group membership, Exchange or Microsoft 365 section.
			create = new DirectoryObjectViewSectionDtoBase[]
			{
				// "General" section.
				new DirectoryPropertiesSectionDto()
				{
					// The title key is the same one view and modify use for General. Only the item
					// list differs, so the key alone does not tell the three General sections
					// apart.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// On create, General gathers the naming attributes: givenName, sn,
							// initials and cn, then userPrincipalName and sAMAccountName. It ends
							// with description and adm-ProtectedFromDeletion. In Active Directory,
							// cn is the naming attribute of a user object, which is why it is
							// offered here as well as in the rename array.
							Name = "givenName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "sn",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "initials",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "cn",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "userPrincipalName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "sAMAccountName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "description",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "adm-ProtectedFromDeletion",
						},
					}
				},

				// "Account" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.AccountSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// unicodePwd, the Active Directory password attribute, appears only in
							// the create array. View and modify do not list it, and they expose
							// account settings such as logonHours instead.
							Name = "unicodePwd",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "userAccountControl",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "accountExpires",
						},
					}
				},

				// "Organization" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.OrganizationSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Create's Organization section adds physicalDeliveryOfficeName to the
							// eight items view and modify use, because create's General section
							// leaves that attribute out.
							Name = "title",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "department",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "company",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "physicalDeliveryOfficeName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "manager",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "assistant",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "secretary",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "employeeType",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "employeeID",
						},
					}
				},

				// "Address" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.AddressSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Create and modify share this seven-item address list in the same
							// order; the only difference is that create hides the section by
							// default. View replaces the first five items with wkfield-address.
							Name = "streetAddress",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "postOfficeBox",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "l",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "st",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "postalCode",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "c",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homePostalAddress",
						},
					}
				},

				// "Telephones" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.TelephonesSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Create lists telephoneNumber here rather than in General. Its six
							// phone items carry no Parameters, and unlike view and modify it has
							// neither info nor any other* variants.
							Name = "telephoneNumber",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "mobile",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homePhone",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "facsimileTelephoneNumber",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "pager",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "ipPhone",
						},
					}
				},

				// "Other" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Create's Other section picks up displayName and wWWHomePage, which
							// view and modify place in General. initials is not in this list
							// because create has it under General.
							Name = "displayName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "personalTitle",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "middleName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "generationQualifier",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "wWWHomePage",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "seeAlso",
						},
					}
				},

				// Additional properties section.
				new AdditionalPropertiesSectionDto()
				{
					Title = "Configuration.AdditionalPropertiesSectionTitle",
					Description = null,
					HiddenByDefault = true,
				},
			};

			// The modify array has eight sections: General, Account, Profile, Organization,
			// Address, Telephones, Microsoft 365 and Other. All of them are visible by default.
			// Unlike view, modify has no group membership or Exchange section; it has the same
			// CreateMicrosoft365PropertiesSection call, placed just before Other.
			modify = new DirectoryObjectViewSectionDtoBase[]
			{
				// "General" section.
				new DirectoryPropertiesSectionDto()
				{
					// In modify, General and every other property section set HiddenByDefault to
					// false. Create, by contrast, hides everything after Account.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Where view puts DisplaySecondaryProperty on telephoneNumber and
							// wWWHomePage, modify lists otherTelephone and Url as items of their
							// own, each right after its counterpart, and no item carries
							// Parameters. The Url string is kept exactly as written, capital U
							// included.
							Name = "givenName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "sn",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "initials",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "displayName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "description",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "physicalDeliveryOfficeName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "telephoneNumber",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "otherTelephone",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "mail",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "wWWHomePage",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "Url",
						},
					}
				},

				// "Account" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.AccountSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Modify's Account section is view's without
							// wkfield-passwordExpiration. unicodePwd is not offered here either,
							// so the modify array has no password item.
							Name = "userPrincipalName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "sAMAccountName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "userAccountControl",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "accountExpires",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "logonHours"
						},
					}
				},

				// "Profile" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.ProfileSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// homeDrive is the fourth item and exists only in this section. The
							// first three items match view's Profile section in the same order.
							Name = "profilePath",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "scriptPath",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homeDirectory",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homeDrive",
						},
					}
				},

				// "Organization" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.OrganizationSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// This list is identical to view's Organization section. Keep the two
							// in step if one changes, unless the difference is meant.
							Name = "title",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "department",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "company",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "manager",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "assistant",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "secretary",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "employeeType",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "employeeID",
						},
					}
				},

				// "Address" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.AddressSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Identical items and order to create's Address section; only
							// HiddenByDefault differs (false here, true there).
							Name = "streetAddress",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "postOfficeBox",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "l",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "st",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "postalCode",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "c",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homePostalAddress",
						},
					}
				},

				// "Telephones" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.TelephonesSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Each phone attribute is followed by its other* counterpart:
							// mobile/otherMobile, homePhone/otherHomePhone and so on, five pairs
							// in all. info comes last, giving eleven items.
							Name = "mobile",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "otherMobile"
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "homePhone",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "otherHomePhone"
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "facsimileTelephoneNumber",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "otherFacsimileTelephoneNumber"
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "pager",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "otherPager"
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "ipPhone",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "otherIpPhone"
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "info",
						},
					}
				},

				// "Microsoft 365" section
				CreateMicrosoft365PropertiesSection(),

				// "Other" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// Modify's Other section drops initials, which sits in General, and
							// whenCreated, which only view shows. It keeps
							// adm-ProtectedFromDeletion as its last item.
							Name = "personalTitle",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "middleName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "generationQualifier",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "seeAlso",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "adm-ProtectedFromDeletion",
						},
					}
				},
			};

			// The rename array has two visible sections: the naming attribute alone, then related
			// name and logon attributes that may be edited alongside it.
			rename = new DirectoryObjectViewSectionDtoBase[]
			{
				// "Rename" section.
				new DirectoryPropertiesSectionDto()
				{
					// Configuration.RenameSectionTitle and
					// Configuration.RelatedPropertiesSectionTitle are the only title keys that
					// appear in just one array.
					Title = "Configuration.RenameSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// cn is the only item in this section, so it is the only attribute the
							// rename form presents on its own.
							Name = "cn",
						},
					}
				},

				// "Related properties" section.
				new DirectoryPropertiesSectionDto()
				{
					Title = "Configuration.RelatedPropertiesSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]
					{
						new DirectoryPropertiesSectionItemDto()
						{
							// These six attributes repeat create's first names and logon names
							// (givenName, sn, initials, userPrincipalName, sAMAccountName), with
							// displayName added after initials. cn is left out here because the
							// Rename section already holds it.
							Name = "givenName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "sn",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "initials",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "displayName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "userPrincipalName",
						},
						new DirectoryPropertiesSectionItemDto()
						{
							Name = "sAMAccountName",
						},
					}
				},
            };
        }
    }
}
