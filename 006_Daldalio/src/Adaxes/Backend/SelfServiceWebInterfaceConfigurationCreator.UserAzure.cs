/*
 * Builds the form and view layouts for one kind of user object and returns them through four out
 * arrays: the read-only view, the create form, the modify form and the rename form. Each array is
 * an ordered list of section objects, and each section holds a dotted title key and a list of
 * directory property names. The method only fills the arrays and reads no shared state, so callers
 * can call it at any time and get new objects each time. The view also takes one Exchange section
 * from CreateExchangePropertiesSection.
 */
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;

namespace Daldalio.Adaxes.Backend
{
	internal partial class SelfServiceWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
	{
		//----------------------------------------------------------------------------------------------------------------

		private void CreateFormsAndViewsForUserAzure(
			out DirectoryObjectViewSectionDtoBase[] view, out DirectoryObjectViewSectionDtoBase[] create,
			out DirectoryObjectViewSectionDtoBase[] modify, out DirectoryObjectViewSectionDtoBase[] rename)
		{
			// The view has five sections, all with Editable = false. The fourth entry is the
			// Exchange section from CreateExchangePropertiesSection, limited to the UserMailbox
			// and MailEnabledUser recipient types, with the OOF title key. The trailing comma
			// after the last section is legal in a C# array initializer and adds no element.
			view = new DirectoryObjectViewSectionDtoBase[]
			{
				new DirectoryPropertiesSectionDto
				{
					// Title holds a dotted key string such as "Configuration.GeneralSectionTitle"
					// rather than display text, and the same keys are reused across the four
					// arrays.
					Title = "Configuration.GeneralSectionTitle",
					Editable = false,
					Items = new []
					{
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
						new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "mail" },
						new DirectoryPropertiesSectionItemDto { Name = "wWWHomePage" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OrganizationSectionTitle",
					Editable = false,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "title" },
						new DirectoryPropertiesSectionItemDto { Name = "department" },
						new DirectoryPropertiesSectionItemDto { Name = "company" },
						new DirectoryPropertiesSectionItemDto { Name = "manager" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeType" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeHireDate" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.ContactInfoSectionTitle",
					Editable = false,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "mobile" },
						new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "wkfield-address" }
					}
				},
				CreateExchangePropertiesSection(
					new[] { ExchangePropertiesRecipientType.UserMailbox, ExchangePropertiesRecipientType.MailEnabledUser },
					"Configuration.ExchangePropertiesOofSectionTitle"),
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OtherSectionTitle",
					Editable = false,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "whenCreated" }
					}
				},
			};
			// The create form has six sections. The first two set no HiddenByDefault flag. The
			// other four set HiddenByDefault = true: Organization, Address, Telephones and the
			// final AdditionalPropertiesSectionDto. That last section sets no Items, unlike every
			// DirectoryPropertiesSectionDto here. Each property name appears in only one section
			// of this array. For example, telephoneNumber is only under Telephones, and
			// physicalDeliveryOfficeName is only under Organization.
			create = new DirectoryObjectViewSectionDtoBase[]
			{
				new DirectoryPropertiesSectionDto
				{
					// This section holds the naming properties givenName, sn, cn and
					// userPrincipalName, plus description. Of these, cn and userPrincipalName
					// appear in neither the view nor the modify form. The rename form lists them
					// again.
					Title = "Configuration.GeneralSectionTitle",
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "givenName" },
						new DirectoryPropertiesSectionItemDto { Name = "sn" },
						new DirectoryPropertiesSectionItemDto { Name = "cn" },
						new DirectoryPropertiesSectionItemDto { Name = "userPrincipalName" },
						new DirectoryPropertiesSectionItemDto { Name = "description" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.AccountSectionTitle",
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "unicodePwd" },
						new DirectoryPropertiesSectionItemDto { Name = "userAccountControl" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OrganizationSectionTitle",
					HiddenByDefault = true,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "title" },
						new DirectoryPropertiesSectionItemDto { Name = "department" },
						new DirectoryPropertiesSectionItemDto { Name = "company" },
						new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
						new DirectoryPropertiesSectionItemDto { Name = "manager" },
						new DirectoryPropertiesSectionItemDto { Name = "assistant" },
						new DirectoryPropertiesSectionItemDto { Name = "secretary" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeType" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeID" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeHireDate" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.AddressSectionTitle",
					HiddenByDefault = true,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "streetAddress" },
						new DirectoryPropertiesSectionItemDto { Name = "l" },
						new DirectoryPropertiesSectionItemDto { Name = "st" },
						new DirectoryPropertiesSectionItemDto { Name = "postalCode" },
						new DirectoryPropertiesSectionItemDto { Name = "c" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.TelephonesSectionTitle",
					HiddenByDefault = true,
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
						new DirectoryPropertiesSectionItemDto { Name = "mobile" },
						new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" }
					}
				},
				new AdditionalPropertiesSectionDto
				{
					Title = "Configuration.AdditionalPropertiesSectionTitle",
					HiddenByDefault = true
				}
			};
			// The modify form has four editable sections and sets no HiddenByDefault flag on any
			// of them. It leaves out cn, userPrincipalName, unicodePwd and userAccountControl, and
			// has no Exchange or additional-properties section. Unlike the create form, it places
			// telephoneNumber under General, so the Telephones section lists only mobile and
			// facsimileTelephoneNumber. No property name is listed twice in this array.
			modify = new DirectoryObjectViewSectionDtoBase[]
			{
				new DirectoryPropertiesSectionDto
				{
					// This General section mixes name fields with office and phone fields:
					// givenName, sn, description, physicalDeliveryOfficeName and telephoneNumber.
					Title = "Configuration.GeneralSectionTitle",
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "givenName" },
						new DirectoryPropertiesSectionItemDto { Name = "sn" },
						new DirectoryPropertiesSectionItemDto { Name = "description" },
						new DirectoryPropertiesSectionItemDto { Name = "physicalDeliveryOfficeName" },
						new DirectoryPropertiesSectionItemDto { Name = "telephoneNumber" },
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.OrganizationSectionTitle",
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "title" },
						new DirectoryPropertiesSectionItemDto { Name = "department" },
						new DirectoryPropertiesSectionItemDto { Name = "company" },
						new DirectoryPropertiesSectionItemDto { Name = "manager" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeType" },
						new DirectoryPropertiesSectionItemDto { Name = "employeeHireDate" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.AddressSectionTitle",
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "streetAddress" },
						new DirectoryPropertiesSectionItemDto { Name = "l" },
						new DirectoryPropertiesSectionItemDto { Name = "st" },
						new DirectoryPropertiesSectionItemDto { Name = "postalCode" },
						new DirectoryPropertiesSectionItemDto { Name = "c" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.TelephonesSectionTitle",
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "mobile" },
						new DirectoryPropertiesSectionItemDto { Name = "facsimileTelephoneNumber" }
					}
				},
			};
			// The rename form splits the fields into two sections. The first holds cn alone. The
			// second holds givenName, sn and userPrincipalName, which the create form shows in the
			// same section as cn.
			rename = new DirectoryObjectViewSectionDtoBase[]
			{
				new DirectoryPropertiesSectionDto
				{
					// cn is the only item in this section, and the rename form is the only layout
					// apart from create that lists it.
					Title = "Configuration.RenameSectionTitle",
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "cn" }
					}
				},
				new DirectoryPropertiesSectionDto
				{
					Title = "Configuration.RelatedPropertiesSectionTitle",
					Editable = true,
					Items = new[]
					{
						new DirectoryPropertiesSectionItemDto { Name = "givenName" },
						new DirectoryPropertiesSectionItemDto { Name = "sn" },
						new DirectoryPropertiesSectionItemDto { Name = "userPrincipalName" }
					}
				}
			};
		}
	}
}
