/*
 * Builds the self-service web interface's configuration for groups and some mailbox types. For
 * groups, the Azure builder below fills four section arrays (view, create, modify, rename), and
 * CreateFormsAndViewsForGroup pairs them with the on-premises arrays into one configuration, with
 * on-premises under Default and Azure under Azure. Mailbox and shared mailbox Exchange settings
 * carry only automatic replies. Linked and resource mailboxes get null instead of a configuration.
 */
using System;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Model = Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;

namespace Daldalio.Adaxes.Backend
{
	partial class SelfServiceWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
	{
	    /// <summary>
	    /// Fills the four out arrays with new section objects on each call, so no caller shares
	    /// instances with another. Each array holds its sections in the order listed. Rename is the
	    /// only form left without sections. The create and modify forms are narrower than the view:
	    /// each shows a subset of its properties and adds a few of its own.
	    /// </summary>
	    private void CreateFormsAndViewsForGroupAzure(out DirectoryObjectViewSectionDtoBase[] view,
		                                                         out DirectoryObjectViewSectionDtoBase[] create,
		                                                         out DirectoryObjectViewSectionDtoBase[] modify,
		                                                         out DirectoryObjectViewSectionDtoBase[] rename)
		        {
			        view = new DirectoryObjectViewSectionDtoBase[]
			        {
				        new DirectoryPropertiesSectionDto
				        {
					        // The same title key is used for the General section in the view,
					        // create and modify arrays.
					        Title = "Configuration.GeneralSectionTitle",
                            Editable = true,
					        Items = new[]
					        {
						        new DirectoryPropertiesSectionItemDto()
						        {
							        // In the view, General shows description, mail and the owners
							        // list. Mail appears in no other Azure group form, so it
							        // cannot be set through the create or modify form.
							        Name = "description"
						        },
						        new DirectoryPropertiesSectionItemDto()
						        {
							        Name = "mail"
						        },
						        new DirectoryPropertiesSectionItemDto()
						        {
							        Name = "adm-ManagedByList",
							        Parameters = new DirectoryPropertiesSectionItemManagedByParamsDto
							        {
								        HideManagerCanUpdateMembership = true,
								        CriteriaSettings = new CriteriaSettingsDto
								        {
									        Mode = CriteriaSettingsMode.Specific,
									        Default = new CriteriaItemSettingsDto
									        {
									        },
									        Specific = new ObjectTypesCriteriaSettingsDto
									        {
										        ObjectTypes =
										        new[]
										        {
											        new ObjectTypeCriteriaSettingsDto
											        {
												        // Mode is Specific, and the Specific block enables
												        // exactly two object types, user and group, each
												        // with empty criteria. Default is set but empty. The
												        // same block is repeated in the modify form, so a
												        // change to which object types can be owners must be
												        // made in both places.
												        Type = "user",
												        Enabled = true,
												        Criteria = new CriteriaItemSettingsDto()
											        },
											        new ObjectTypeCriteriaSettingsDto
											        {
												        Type = "group",
												        Enabled = true,
												        Criteria = new CriteriaItemSettingsDto()
											        }
										        },
										        CommonCriteria = new CriteriaItemSettingsDto()
									        }
								        },
								        ColumnsSettings = new ColumnsCustomizationDto()
							        }
						        }
					        }
				        },

				        new MembersSectionDto()
				        {
					        Title = "Configuration.MembersSectionTitle",
					        MemberManagement = new ManageGroupMembersSettingsDto
					        {
						        AddMemberEnabled = true,
						        RemoveMemberEnabled = true,
						        IndirectMembershipOptions = new CheckboxDisplayOptionsDto { Visible = true, PreviewAndSelect = true },
						        CriteriaSettings = new CriteriaSettingsDto(),
						        ColumnsSettings = new ColumnsCustomizationDto(),
						        AddMemberColumnsSettings = new ColumnsCustomizationDto(),
						        RuleBasedMembershipSettings = new RuleBasedMembershipSettingsDto
						        {
							        DisplayLastUpdateTime = true,
							        AllowManualUpdate = false,
						        },
						        RootContainersEnabled = false,
						        MultipleSelectionEnabled = true,
					        }
				        },
				        new MemberOfSectionDto()
				        {
					        Title = "Configuration.MemberOfSectionTitle",
					        ManageMemberOfSettings = new ManageMemberOfSettingsDto
					        {
						        AddGroupEnabled = true,
						        RemoveGroupEnabled = true,
						        IndirectMembershipOptions = new CheckboxDisplayOptionsDto { Visible = true, PreviewAndSelect = true },
						        Criteria = new CriteriaItemSettingsDto(),
						        ColumnsSettings = new ColumnsCustomizationDto(),
						        AddGroupColumnsSettings = new ColumnsCustomizationDto(),
						        MultipleSelectionEnabled = true,
					        },
				        },
				        new AzureGroupSettingsSectionDto()
				        {
					        Title = "Configuration.SettingsSectionTitle",
					        GroupSettings = CreateAzureGroupSettings(FormViewType.View),
                            Editable = true,
				        },
				        CreateExchangePropertiesSection(new[] { Model.Exchange.ExchangePropertiesRecipientType.MailEnabledGroup }),
				        new DirectoryPropertiesSectionDto
				        {
					        Title = "Configuration.OtherSectionTitle",
					        Editable = true,
					        Items = new[]
					        {
						        new DirectoryPropertiesSectionItemDto
						        {
							        // The view's Other section lists whenCreated and protection
							        // from deletion. The modify form's Other section keeps only
							        // the protection item, since a creation time is read-only.
							        Name = "whenCreated",
						        },
						        new DirectoryPropertiesSectionItemDto
						        {
							        Name = "adm-ProtectedFromDeletion",
						        }
					        }
				        },
			        };

			        // The create form has three sections: General, Owners and Settings. Owners are
			        // split into their own section here, while view and modify keep them in
			        // General.
			        create = new DirectoryObjectViewSectionDtoBase[]
			        {
				        new DirectoryPropertiesSectionDto
				        {
					        Title = "Configuration.GeneralSectionTitle",
					        Editable = true,
					        Items = new[]
					        {
						        new DirectoryPropertiesSectionItemDto
						        {
							        // cn appears only in the create form. Modify has no name field
							        // and rename has no sections, so the name is set once at
							        // creation through this item.
							        Name = "cn",
						        },
						        new DirectoryPropertiesSectionItemDto
						        {
							        Name = "description"
						        },
						        new DirectoryPropertiesSectionItemDto
						        {
							        Name = "adm-AzureGroupType"
						        },
						        new DirectoryPropertiesSectionItemDto
						        {
							        Name = "adm-ProtectedFromDeletion"
						        }
					        }
				        },

				        new DirectoryPropertiesSectionDto
				        {
					        Title = "Configuration.OwnersSectionTitle",
					        Editable = true,
					        Items = new[]
					        {
						        new DirectoryPropertiesSectionItemDto
						        {
							        // Unlike the view and modify forms, the owners item here sets
							        // no CriteriaSettings, so the user-and-group restriction is
							        // not applied on this form.
							        Name = "adm-ManagedByList",
							        Parameters = new DirectoryPropertiesSectionItemManagedByParamsDto
							        {
								        HideManagerCanUpdateMembership = true,
								        ColumnsSettings = new ColumnsCustomizationDto()
							        }
						        },
					        }
				        },
				        new AzureGroupSettingsSectionDto()
				        {
					        Title = "Configuration.SettingsSectionTitle",
					        GroupSettings = CreateAzureGroupSettings(FormViewType.Create),
				        },
			        };

			        // The modify form keeps description and owners in General, with the same owner
			        // criteria as the view. It adds Settings built for FormViewType.Modify and an
			        // Other section holding only the protection item.
			        modify = new DirectoryObjectViewSectionDtoBase[]
			        {
				        new DirectoryPropertiesSectionDto
				        {
					        Title = "Configuration.GeneralSectionTitle",
					        Editable = true,
					        Items = new[]
					        {
						        new DirectoryPropertiesSectionItemDto
						        {
							        Name = "description"
						        },
						        new DirectoryPropertiesSectionItemDto
						        {
							        Name = "adm-ManagedByList",
							        Parameters = new DirectoryPropertiesSectionItemManagedByParamsDto
							        {
								        HideManagerCanUpdateMembership = true,
								        CriteriaSettings = new CriteriaSettingsDto
								        {
									        Mode = CriteriaSettingsMode.Specific,
									        Default = new CriteriaItemSettingsDto(),
									        Specific = new ObjectTypesCriteriaSettingsDto
									        {
										        ObjectTypes =
										        new[]
										        {
											        new ObjectTypeCriteriaSettingsDto
											        {
												        Type = "user",
												        Enabled = true,
												        Criteria = new CriteriaItemSettingsDto()
											        },
											        new ObjectTypeCriteriaSettingsDto
											        {
												        Type = "group",
												        Enabled = true,
												        Criteria = new CriteriaItemSettingsDto()
											        }
										        },
										        CommonCriteria = new CriteriaItemSettingsDto()
									        }
								        },
								        ColumnsSettings = new ColumnsCustomizationDto()
							        }
						        },
					        }
				        },
				        new AzureGroupSettingsSectionDto()
				        {
					        Title = "Configuration.SettingsSectionTitle",
					        GroupSettings = CreateAzureGroupSettings(FormViewType.Modify),
				        },
				        new DirectoryPropertiesSectionDto
				        {
					        Title = "Configuration.OtherSectionTitle",
					        Editable = true,
					        Items = new[]
					        {
						        new DirectoryPropertiesSectionItemDto
						        {
							        Name = "adm-ProtectedFromDeletion",
						        }
					        }
				        },
			        };

			        // Rename gets an empty array, not null, so code that loops over the sections
			        // handles it without a null check. The same holds if the on-premises rename
			        // array is non-empty: only the Azure half of RenameForm is empty.
			        rename = Array.Empty<DirectoryObjectViewSectionDtoBase>();
		        }

	    /// <summary>
	    /// Builds both the on-premises and Azure section sets, then wraps each of the four forms in
	    /// a DirectoryObjectViewDto with the on-premises sections as Default and the Azure sections
	    /// as Azure. For example, viewAzure becomes ObjectView.Azure.Sections.
	    /// NavigationLinksEnabled is true only for ObjectView; the create, modify and rename forms
	    /// turn it off for both variants.
	    /// </summary>
	    protected override ObjectTypeConfigurationDto CreateFormsAndViewsForGroup()
	    {
		        CreateFormsAndViewsForGroupOnPrem(out var viewOnPrem, out var createOnPrem, out var modifyOnPrem, out var renameOnPrem);
		        CreateFormsAndViewsForGroupAzure(out var viewAzure, out var createAzure, out var modifyAzure, out var renameAzure);
		        return new ObjectTypeConfigurationDto
		        {
			        ObjectType = "group",
			        ObjectView = new DirectoryObjectViewDto
			        {
				        Default = new DirectoryObjectViewSettingsDto
				        {
					        NavigationLinksEnabled = true,
					        Sections = viewOnPrem
				        },
				        Azure = new DirectoryObjectViewSettingsDto
				        {
					        NavigationLinksEnabled = true,
					        Sections = viewAzure
				        }
			        },
			        CreateForm = new DirectoryObjectViewDto
			        {
				        Default = new DirectoryObjectViewSettingsDto
				        {
					        NavigationLinksEnabled = false,
					        Sections = createOnPrem
				        },
				        Azure = new DirectoryObjectViewSettingsDto
				        {
					        NavigationLinksEnabled = false,
					        Sections = createAzure
				        }
			        },
			        ModifyForm = new DirectoryObjectViewDto
			        {
				        Default = new DirectoryObjectViewSettingsDto
				        {
					        NavigationLinksEnabled = false,
					        Sections = modifyOnPrem
				        },
				        Azure = new DirectoryObjectViewSettingsDto
				        {
					        NavigationLinksEnabled = false,
					        Sections = modifyAzure
				        }
			        },
			        RenameForm = new DirectoryObjectViewDto
			        {
				        Default = new DirectoryObjectViewSettingsDto
				        {
					        NavigationLinksEnabled = false,
					        Sections = renameOnPrem
				        },
				        Azure = new DirectoryObjectViewSettingsDto
				        {
					        NavigationLinksEnabled = false,
					        Sections = renameAzure
				        },
			        }
		        };
	    }

	    /// <summary>
	    /// Only AutomaticReplies is set, so every other Exchange property setting keeps the default
	    /// value of ExchangePropertiesSettingsDto.
	    /// </summary>
	    protected override Model.Exchange.ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForMailbox()
		{
			return new Model.Exchange.ExchangePropertiesSettingsDto
			{
				AutomaticReplies = CreateExchangeAutomaticReplies(),
			};
		}

	    /// <summary>
	    /// Built the same way as the regular mailbox settings. Changing automatic replies in
	    /// CreateExchangeAutomaticReplies affects both mailbox kinds at once.
	    /// </summary>
	    protected override Model.Exchange.ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForSharedMailbox()
		{
			return new Model.Exchange.ExchangePropertiesSettingsDto
			{
				AutomaticReplies = CreateExchangeAutomaticReplies(),
			};
		}

	    /// <summary>
	    /// Returns null, so this creator supplies no forms or views for linked mailboxes.
	    /// </summary>
	    protected override ObjectTypeConfigurationDto CreateFormsAndViewsForLinkedMailbox()
		{
			return null;
		}

	    /// <summary>
	    /// Returns null for every resource mailbox, whatever objectType is passed; the argument is
	    /// not used.
	    /// </summary>
	    protected override ObjectTypeConfigurationDto CreateFormsAndViewsForResourceMailbox(string objectType)
		{
			return null;
		}
	}
}
