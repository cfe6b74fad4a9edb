/*
 * Fills four arrays of section descriptors for the user object type: a read-only view, a creation
 * form, a modification form and a rename form. Each section has a title key, visibility and
 * editability flags, and an ordered list of directory attribute names. The method's only outputs
 * are its out parameters, and every call allocates new arrays and DTOs. The only other things it
 * uses are the PhoneLinkPrefixDefault value for phone items in the view and the
 * CreateExchangePropertiesSection helper, which supplies the view's Exchange section. The four
 * arrays differ in which attributes appear, whether sections are hidden at first, and which items
 * carry display parameters.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;

namespace Daldalio.Adaxes.Backend
{
	internal partial class SelfServiceWebInterfaceConfigurationCreator: BuiltinWebInterfaceConfigurationCreator
	{
		/// <summary>
		/// C# requires every out parameter to be assigned before the method returns, so each of the
		/// four arrays is assigned exactly once below. The caller receives separate arrays and
		/// separate DTO instances on every call, so changing one result cannot affect another
		/// call's result. The sections stay in the order written in each initializer, and a caller
		/// that keeps that order will show them that way.
		/// </summary>
		void CreateFormsAndViewsForUserOnPrem(
			out DirectoryObjectViewSectionDtoBase[] view,
			out DirectoryObjectViewSectionDtoBase[] create,
			out DirectoryObjectViewSectionDtoBase[] modify,
			out DirectoryObjectViewSectionDtoBase[] rename)
		{
			// The view array has six entries: five property sections built here and, in fifth
			// place, the section returned by CreateExchangePropertiesSection. All five literal
			// sections are visible (HiddenByDefault false) and read-only (Editable false). The
			// view is the only array here whose items carry Parameters objects.
			view = new DirectoryObjectViewSectionDtoBase[]{
				new DirectoryPropertiesSectionDto {
					// Title is a dotted key string, not literal text, and the same keys are reused
					// across the view, create and modify arrays. Here telephoneNumber gets phone
					// parameters (secondary property shown, PhoneLinkPrefixDefault as link
					// prefix), and wWWHomePage gets primary/secondary parameters with the
					// secondary property shown. The same two attributes appear in the modify form
					// with no Parameters at all. The view's address section lists
					// "wkfield-address" as one item, while the create and modify forms list
					// streetAddress, l, st, postalCode and c separately.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = false,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name = "displayName"},
						new DirectoryPropertiesSectionItemDto {Name = "description"},
						new DirectoryPropertiesSectionItemDto {Name = "physicalDeliveryOfficeName"},
						new DirectoryPropertiesSectionItemDto {
							Name = "telephoneNumber",
							Parameters = new DirectoryPropertiesSectionItemPhoneParamsDto {
								DisplaySecondaryProperty=true,
								LinkPrefix = PhoneLinkPrefixDefault,
							},
						},
						new DirectoryPropertiesSectionItemDto {Name = "mail"},
						new DirectoryPropertiesSectionItemDto {
							Name = "wWWHomePage",
							Parameters= new DirectoryPropertiesSectionItemPrimarySecondaryParamsDto {
								DisplaySecondaryProperty = true,
							},
						},
					},
				}, // eo General section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.OrganizationSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = false,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="title"},
						new DirectoryPropertiesSectionItemDto {Name="department"},
						new DirectoryPropertiesSectionItemDto {Name="company"},
						new DirectoryPropertiesSectionItemDto {Name = "manager"},
						new DirectoryPropertiesSectionItemDto {Name = "assistant"},
						new DirectoryPropertiesSectionItemDto {Name = "secretary"},
						new DirectoryPropertiesSectionItemDto {Name = "employeeType"},
					}
				}, // eo Organization section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.AddressSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = false,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name ="wkfield-address"},
						new DirectoryPropertiesSectionItemDto {Name ="postOfficeBox"},
						new DirectoryPropertiesSectionItemDto {Name ="homePostalAddress"},
					}
				}, // eo address section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.TelephonesSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = false,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {
							// Each phone item builds its own
							// DirectoryPropertiesSectionItemPhoneParamsDto rather than sharing one
							// instance. A later change to one item's parameters therefore leaves
							// the other four untouched. Of the six items in this section, five
							// (mobile, homePhone, facsimileTelephoneNumber, pager, ipPhone) get
							// phone parameters, and info gets none. The Exchange section that
							// follows is requested for two recipient types, User and
							// MailEnabledContact, with its own title key.
							Name="mobile",
							Parameters= new DirectoryPropertiesSectionItemPhoneParamsDto {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault,
							}
						},
						new DirectoryPropertiesSectionItemDto {
							Name="homePhone",
							Parameters= new DirectoryPropertiesSectionItemPhoneParamsDto {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault,
							}
						},
						new DirectoryPropertiesSectionItemDto {
							Name="facsimileTelephoneNumber",
							Parameters= new DirectoryPropertiesSectionItemPhoneParamsDto {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault,
							}
						},
						new DirectoryPropertiesSectionItemDto {
							Name="pager",
							Parameters= new DirectoryPropertiesSectionItemPhoneParamsDto {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault,
							}
						},
						new DirectoryPropertiesSectionItemDto {
							Name="ipPhone",
							Parameters= new DirectoryPropertiesSectionItemPhoneParamsDto {
								DisplaySecondaryProperty = true,
								LinkPrefix = PhoneLinkPrefixDefault,
							}
						},
						new DirectoryPropertiesSectionItemDto {Name="info"},
					}
				}, // eo telephones section
				CreateExchangePropertiesSection(
					new ExchangePropertiesRecipientType[]{
						ExchangePropertiesRecipientType.User,
						ExchangePropertiesRecipientType.MailEnabledContact,
					},
					"Configuration.ExchangePropertiesOofSectionTitle"),
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = false,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="initials"},
						new DirectoryPropertiesSectionItemDto {Name="personalTitle"},
						new DirectoryPropertiesSectionItemDto {Name="middleName"},
						new DirectoryPropertiesSectionItemDto {Name="generationQualifier"},
						new DirectoryPropertiesSectionItemDto {Name="seeAlso"},
						new DirectoryPropertiesSectionItemDto {Name="whenCreated"},
					}
				}, // eo other section
			};

			// The create array has seven sections. Only the first two, General and Account, have
			// HiddenByDefault false; the other five are true, including the trailing
			// AdditionalPropertiesSectionDto. The Account section's unicodePwd, userAccountControl
			// and accountExpires appear only in this array and in none of the other three. The
			// AdditionalPropertiesSectionDto sets only Title, Description and HiddenByDefault: it
			// has no Items list and leaves Editable at its default. All six property sections set
			// Editable to true.
			create = new DirectoryObjectViewSectionDtoBase[]{
				new DirectoryPropertiesSectionDto {
					// This General section holds the naming attributes cn, userPrincipalName and
					// sAMAccountName next to givenName, sn, initials and description. The rename
					// array's sections list the same three again. displayName is not placed here
					// but in the hidden Other section further down. physicalDeliveryOfficeName and
					// employeeID sit in the Organization section of this form, and employeeID
					// appears in no other array.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="givenName"},
						new DirectoryPropertiesSectionItemDto {Name="sn"},
						new DirectoryPropertiesSectionItemDto {Name="initials"},
						new DirectoryPropertiesSectionItemDto {Name="cn"},
						new DirectoryPropertiesSectionItemDto {Name="userPrincipalName"},
						new DirectoryPropertiesSectionItemDto {Name="sAMAccountName"},
						new DirectoryPropertiesSectionItemDto {Name="description"},
					}
				}, // eo General section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.AccountSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="unicodePwd"},
						new DirectoryPropertiesSectionItemDto {Name="userAccountControl"},
						new DirectoryPropertiesSectionItemDto {Name="accountExpires"},
					}
				}, // eo account section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.OrganizationSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="title"},
						new DirectoryPropertiesSectionItemDto {Name="department"},
						new DirectoryPropertiesSectionItemDto {Name="company"},
						new DirectoryPropertiesSectionItemDto {Name="physicalDeliveryOfficeName"},
						new DirectoryPropertiesSectionItemDto {Name = "manager"},
						new DirectoryPropertiesSectionItemDto {Name = "assistant"},
						new DirectoryPropertiesSectionItemDto {Name = "secretary"},
						new DirectoryPropertiesSectionItemDto {Name = "employeeType"},
						new DirectoryPropertiesSectionItemDto {Name = "employeeID"},
					}
				}, // eo Organization section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.AddressSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name ="streetAddress"},
						new DirectoryPropertiesSectionItemDto {Name ="postOfficeBox"},
						new DirectoryPropertiesSectionItemDto {Name ="l"},
						new DirectoryPropertiesSectionItemDto {Name ="st"},
						new DirectoryPropertiesSectionItemDto {Name ="postalCode"},
						new DirectoryPropertiesSectionItemDto {Name ="c"},
						new DirectoryPropertiesSectionItemDto {Name ="homePostalAddress"},
					}
				}, // eo address section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.TelephonesSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="telephoneNumber"},
						new DirectoryPropertiesSectionItemDto {Name="mobile"},
						new DirectoryPropertiesSectionItemDto {Name="homePhone"},
						new DirectoryPropertiesSectionItemDto {Name="facsimileTelephoneNumber"},
						new DirectoryPropertiesSectionItemDto {Name="pager"},
						new DirectoryPropertiesSectionItemDto {Name="ipPhone"},
					}
				}, // eo telephones section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = true,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="displayName"},
						new DirectoryPropertiesSectionItemDto {Name="personalTitle"},
						new DirectoryPropertiesSectionItemDto {Name="middleName"},
						new DirectoryPropertiesSectionItemDto {Name="generationQualifier"},
						new DirectoryPropertiesSectionItemDto {Name="wWWHomePage"},
						new DirectoryPropertiesSectionItemDto {Name="seeAlso"},
					}
				}, // eo other section
				new AdditionalPropertiesSectionDto {
					Title = "Configuration.AdditionalPropertiesSectionTitle",
					Description = null,
					HiddenByDefault = true,
				}, // eo additional properities section
			};

			// The modify array has five sections, all visible and editable. It contains neither
			// the Exchange section nor the additional-properties section. Several attributes are
			// followed by their "other" counterparts, for example telephoneNumber then
			// otherTelephone, wWWHomePage then Url, and each phone in the Telephones section then
			// its other* attribute, e.g. mobile then otherMobile. So the Telephones section lists
			// eleven items: five pairs plus info. None of the items set Parameters.
			modify = new DirectoryObjectViewSectionDtoBase[]{
				new DirectoryPropertiesSectionDto {
					// This General section has eleven items. Unlike the create form it leaves out
					// cn, userPrincipalName and sAMAccountName, and it includes displayName, which
					// the create form places in its Other section. Compared with the view's
					// General section, it adds givenName, sn, initials, otherTelephone and Url.
					Title = "Configuration.GeneralSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="givenName"},
						new DirectoryPropertiesSectionItemDto {Name="sn"},
						new DirectoryPropertiesSectionItemDto {Name="initials"},
						new DirectoryPropertiesSectionItemDto {Name="displayName"},
						new DirectoryPropertiesSectionItemDto {Name="description"},
						new DirectoryPropertiesSectionItemDto {Name="physicalDeliveryOfficeName"},
						new DirectoryPropertiesSectionItemDto {Name="telephoneNumber"},
						new DirectoryPropertiesSectionItemDto {Name="otherTelephone"},
						new DirectoryPropertiesSectionItemDto {Name="mail"},
						new DirectoryPropertiesSectionItemDto {Name="wWWHomePage"},
						new DirectoryPropertiesSectionItemDto {Name="Url"},
					}
				}, // eo General section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.OrganizationSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="title"},
						new DirectoryPropertiesSectionItemDto {Name="department"},
						new DirectoryPropertiesSectionItemDto {Name="company"},
						new DirectoryPropertiesSectionItemDto {Name = "manager"},
						new DirectoryPropertiesSectionItemDto {Name = "assistant"},
						new DirectoryPropertiesSectionItemDto {Name = "secretary"},
						new DirectoryPropertiesSectionItemDto {Name = "employeeType"},
					}
				}, // eo Organization section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.AddressSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name ="streetAddress"},
						new DirectoryPropertiesSectionItemDto {Name ="postOfficeBox"},
						new DirectoryPropertiesSectionItemDto {Name ="l"},
						new DirectoryPropertiesSectionItemDto {Name ="st"},
						new DirectoryPropertiesSectionItemDto {Name ="postalCode"},
						new DirectoryPropertiesSectionItemDto {Name ="c"},
						new DirectoryPropertiesSectionItemDto {Name ="homePostalAddress"},
					}
				}, // eo address section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.TelephonesSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="mobile"},
						new DirectoryPropertiesSectionItemDto {Name="otherMobile"},
						new DirectoryPropertiesSectionItemDto {Name="homePhone"},
						new DirectoryPropertiesSectionItemDto {Name="otherHomePhone"},
						new DirectoryPropertiesSectionItemDto {Name="facsimileTelephoneNumber"},
						new DirectoryPropertiesSectionItemDto {Name="otherFacsimileTelephoneNumber"},
						new DirectoryPropertiesSectionItemDto {Name="pager"},
						new DirectoryPropertiesSectionItemDto {Name="otherPager"},
						new DirectoryPropertiesSectionItemDto {Name="ipPhone"},
						new DirectoryPropertiesSectionItemDto {Name="otherIpPhone"},
						new DirectoryPropertiesSectionItemDto {Name="info"},
					}
				}, // eo telephones section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.OtherSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="personalTitle"},
						new DirectoryPropertiesSectionItemDto {Name="middleName"},
						new DirectoryPropertiesSectionItemDto {Name="generationQualifier"},
						new DirectoryPropertiesSectionItemDto {Name="seeAlso"},
					}
				}, // eo other section
			};

			// The rename array has two visible, editable sections. The first holds only cn. The
			// second lists six related naming attributes: givenName, sn, initials, displayName,
			// userPrincipalName and sAMAccountName. The order is cn first, then the related
			// section. The Editable flags here are true, unlike the read-only view.
			rename = new DirectoryObjectViewSectionDtoBase[]{
				new DirectoryPropertiesSectionDto {
					// cn is the only item in this first section, and it appears in no other
					// section of this array. The second section keeps the other name attributes
					// separate from it.
					Title = "Configuration.RenameSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="cn"},
					}
				}, // eo the rdn section
				new DirectoryPropertiesSectionDto {
					Title = "Configuration.RelatedPropertiesSectionTitle",
					Description = null,
					HiddenByDefault = false,
					Editable = true,
					Items = new DirectoryPropertiesSectionItemDto[]{
						new DirectoryPropertiesSectionItemDto {Name="givenName"},
						new DirectoryPropertiesSectionItemDto {Name="sn"},
						new DirectoryPropertiesSectionItemDto {Name="initials"},
						new DirectoryPropertiesSectionItemDto {Name="displayName"},
						new DirectoryPropertiesSectionItemDto {Name="userPrincipalName"},
						new DirectoryPropertiesSectionItemDto {Name="sAMAccountName"},
					}
				}, // eo related properties section
			}; // eo rename
		} // eo CreateFormsAndViewsForUserOnPrem()
	}
}
