/*
 * Builds the default operation, execution-log and search settings of a built-in web interface
 * configuration as plain DTO object graphs. CreateOperationsDisplayData lays out operation
 * references in named groups. The Init methods each take an operation DTO the caller has already
 * created and overwrite selected settings properties on it in place. The protected virtual members
 * let derived creators change or extend those defaults. CreateSearch puts the advanced search
 * property list together with the object-type lists. The methods shown here build new objects and
 * arrays on each call, so a caller may change a result without affecting results from other calls.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Directory.Criteria;
using Daldalio.Adaxes.Models.Directory.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Backend
{
	abstract partial class BuiltinWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreatorBase
	{        
		/// <summary>
		/// Returns the operation groups in display order, each holding OperationRefDto entries
		/// keyed by OperationType. An operation type can appear in more than one group:
		/// EditExchangeProperties is listed both under Primary and under Exchange. The custom
		/// command entry also carries CustomCommandId, because OperationType.CustomCommand alone
		/// does not say which command to show.
		/// </summary>
		protected virtual OperationsDisplayDataDto CreateOperationsDisplayData()
		{
			return new OperationsDisplayDataDto
			{
				Groups = new OperationGroupDto[]                
				{
                    new OperationGroupDto
                    {
						// Only the Exchange group sets a Title besides its Name; the other groups
						// set just Name.
						Name = "Primary",
                        Operations = new OperationRefDto[]
                        {
                            new OperationRefDto{OperationType = OperationType.Edit},
                            new OperationRefDto{OperationType=OperationType.Rename},
                            new OperationRefDto{OperationType=OperationType.ResetPassword},
                            new OperationRefDto{OperationType=OperationType.ChangePassword},
                            new OperationRefDto{OperationType=OperationType.Copy},
                            new OperationRefDto{OperationType=OperationType.Edit},
                            new OperationRefDto{OperationType=OperationType.EditExchangeProperties},
                            new OperationRefDto{OperationType=OperationType.AdvancedParameters},
                            new OperationRefDto{OperationType=OperationType.MoveMailbox},
                            new OperationRefDto{OperationType=OperationType.ConvertMailbox},
                            new OperationRefDto{OperationType=OperationType.ChangeManager},
                            new OperationRefDto{OperationType=OperationType.AddSecondaryManagers},
                            new OperationRefDto{OperationType=OperationType.RestoreDeletedObject}
                        }
                    },
                    new OperationGroupDto
                    {
						Name = "General",
                        Operations = new OperationRefDto[]
                        {
							new OperationRefDto{OperationType = OperationType.AssignRoles },
							new OperationRefDto{OperationType = OperationType.DisableAccount },
							new OperationRefDto{OperationType = OperationType.Connect },
                            new OperationRefDto{OperationType=OperationType.Delete}
						}
                    },
                    new OperationGroupDto
                    {
						Name = "Exchange",
						Title = "Configuration.Exchange",
						Operations = new OperationRefDto[]
                        {
                            new OperationRefDto{OperationType=OperationType.EditExchangeProperties},
                            new OperationRefDto{OperationType=OperationType.ExchangeEnableActiveSync},
                            new OperationRefDto{OperationType=OperationType.ExchangeDisableActiveSync},
                            new OperationRefDto{OperationType=OperationType.ExchangeEnableOWA},
                            new OperationRefDto{OperationType=OperationType.ExchangeDisableOWA},
                            new OperationRefDto{OperationType=OperationType.ExchangeOpenInOwa},
                            new OperationRefDto{OperationType=OperationType.ExchangeEnableMailTips},
                            new OperationRefDto{OperationType=OperationType.ExchangeDisableMailTips}
                        }
                    },
					new OperationGroupDto
					{
						Name = "Custom commands",
						Operations = new OperationRefDto[]
						{
                            new OperationRefDto{OperationType = OperationType.CustomCommand, CustomCommandId = BuiltinConfigObjectCreator.DeprovisionCustomCommandId}
						}
					},
                    new OperationGroupDto
                    {
						Name = "Secondary",
						Operations = new OperationRefDto[]
                        {
                            new OperationRefDto{OperationType = OperationType.View  },
                            new OperationRefDto{OperationType = OperationType.PerformQuery },
                            new OperationRefDto{OperationType = OperationType.ChangeScheduleDialog},
                            new OperationRefDto{OperationType = OperationType.ChangeScheduleWorkweek },
                            new OperationRefDto{OperationType = OperationType.ExportXml },
                            new OperationRefDto{OperationType = OperationType.GenerateDocument },
                            new OperationRefDto{OperationType = OperationType.Help }
						}
                    }
                }
			};
		}

		/// <summary>
		/// Sets up add-members criteria in Specific mode, with the default criteria item and the
		/// common criteria for specific object types both disabled. No per-type entries are added,
		/// so only these two disabled items are configured.
		/// </summary>
		private static void InitAddMembersOperation(AddMembersOperationDto operation)
		{
			// Replaces any criteria settings already on the operation rather than merging with
			// them.
			operation.CriteriaSettings = new CriteriaSettingsDto
			{
				Mode = CriteriaSettingsMode.Specific,
				Default = new CriteriaItemSettingsDto
				{
					Enabled = false
				},
				Specific = new ObjectTypesCriteriaSettingsDto
				{
					CommonCriteria = new CriteriaItemSettingsDto
					{
						Enabled = false
					}
				}
			};
		}

		/// <summary>
		/// Uses the same criteria layout as the add-members setup, so that adding and removing
		/// members start with matching criteria defaults.
		/// </summary>
		private static void InitRemoveMembersOperation(RemoveMembersOperationDto operation)
		{
			operation.CriteriaSettings = new CriteriaSettingsDto
			{
				Mode = CriteriaSettingsMode.Specific,
				Default = new CriteriaItemSettingsDto
				{
					Enabled = false
				},
				Specific = new ObjectTypesCriteriaSettingsDto
				{
					CommonCriteria = new CriteriaItemSettingsDto
					{
						Enabled = false
					}
				}
			};
		}

        /// <summary>
        /// Assigns a default-constructed criteria item, so the criteria hold whatever
        /// CriteriaItemSettingsDto initialises them to.
        /// </summary>
        private static void InitAddToGroupOperation(AddToGroupOperationDto operation)
        {
            operation.Criteria = new CriteriaItemSettingsDto();
        }

        /// <summary>
        /// Mirrors the add-to-group setup by giving the operation a default-constructed criteria
        /// item.
        /// </summary>
        private static void InitRemoveFromGroupOperation(RemoveFromGroupOperationDto operation)
        {
            operation.Criteria = new CriteriaItemSettingsDto();
        }

        /// <summary>
        /// Enables MFA reset in both M365 and Adaxes and sets AllowChoose, so none of the reset
        /// options is switched off by default.
        /// </summary>
        private static void InitResetMfaOperationOperation(ResetMfaOperationDto operation)
        {
			operation.Parameters = new ResetMfaSettingsDto
			{
				CanResetInM365 = true,
				CanResetInAdaxes = true,
				AllowChoose = true
			};
        }

        /// <summary>
        /// The base version leaves Edit operations unchanged; it exists only so that derived
        /// creators can override it.
        /// </summary>
        protected virtual void InitEditOperation(OperationDtoBase operation)
        {
        }

        /// <summary>
        /// The base version leaves Rename operations unchanged; it is an override point for derived
        /// creators.
        /// </summary>
        protected virtual void InitRenameOperation(OperationDtoBase operation)
        {
        }

        /// <summary>
        /// Change-password defaults: an empty template, an editable field, and both password
        /// generation and spell-out enabled.
        /// </summary>
        protected virtual void InitChangePasswordOperation(ChangePasswordOperationDto operation)
        {
            operation.Parameters = new ChangePasswordSettingsDto
            {
                Template = String.Empty,
                ReadOnly = false,
                GenerateEnabled = true,
                SpelloutEnabled = true
            };
            // Gives the operation an empty custom message object, so the property is non-null even
            // when no text is set.
            operation.CustomMessage = new ConfigurableTextDto();
        }

        /// <summary>
        /// Copy defaults: copying group members starts unchecked, while group membership and M365
        /// licenses start checked. All three options are visible and allow preview and selection,
        /// and licenses also allow picking individual apps.
        /// </summary>
        private static void InitCopyOperation(CopyOperationDto operation)
        {
            operation.CopyObjectSettings = new CopyObjectSettingsDto
            {
                GroupMembers = new CheckboxDisplayOptionsDto
                {
                    DefaultValue = false,
                    Visible = true,
                    PreviewAndSelect = true
                },     
                GroupMembership = new CheckboxDisplayOptionsDto
                {
                    DefaultValue = true,
                    Visible = true,
                    PreviewAndSelect = true
                },
                M365Licenses = new CheckboxDisplayOptionsM365Dto
                {
                    DefaultValue = true,
                    Visible = true,
                    PreviewAndSelect = true,
                    SelectApps = true
                }
            };
            // The summary step covers the same object types as the create operation, because both
            // call GetObjectTypesForReview.
            operation.Summary = new OperationSummarySettingsDto
            {
                Enabled = true,
                ObjectTypes = GetObjectTypesForReview()
            };
        }

        /// <summary>
        /// Create defaults allow every object type: AllowSpecificTypesOnly is false and the
        /// specific list is empty. A summary is shown for the review object types.
        /// </summary>
        protected virtual void InitCreateOperation(CreateOperationDto operation)
        {
            operation.AllowSpecificTypesOnly = false;
            // An empty array rather than null, so code that reads the list can iterate it without
            // a null check.
            operation.SpecificObjectTypes = new String[0];
            operation.Summary = new OperationSummarySettingsDto
            {
                Enabled = true,
                ObjectTypes = GetObjectTypesForReview()
            };
        }

        /// <summary>
        /// Returns the nine object types that get a review summary, as a new array on each call; a
        /// caller that changes one operation's list therefore does not change another's.
        /// </summary>
        public static string[] GetObjectTypesForReview()
        {
            return new[] { "user", "contact", "computer", "group", "adm-RoomMailbox", "adm-EquipmentMailbox", "msDS-ManagedServiceAccount", "msDS-GroupManagedServiceAccount", "msDS-DelegatedManagedServiceAccount" };
        }

        /// <summary>
        /// The mailbox alias field is pre-filled with defaultMailboxAlias but starts disabled. The
        /// database field has no preset value, and neither field is hidden.
        /// </summary>
        private static void InitCreateMailboxOperation(CreateMailboxOperationDto operation)
        {
            operation.CreateMailboxSettings = new CreateExchangeMailboxSettingsDto
            {
                Alias = new FieldOptionsDto<string> { Enabled = false, Value = defaultMailboxAlias, Hidden = false },
                MailboxDb = new MailboxDBOptionsDto { Enabled = false, Value = null, Hidden = false }
            };
        }

        /// <summary>
        /// Move-mailbox defaults: move both the primary and the archive mailbox, with no preset
        /// target databases and bad-item and large-item limits of 0. Every field stays visible.
        /// </summary>
        private static void InitMoveMailboxOperation(MoveMailboxOperationDto operation)
        {
            operation.MoveMailboxSettings = new MoveExchangeMailboxSettingsDto
            {
                MoveMailboxMode = new FieldOptionsBaseDto<MoveMailboxMode> { Value = MoveMailboxMode.PrimaryAndArchive, Hidden = false },
                TargetMailboxDb = new FieldOptionsBaseDto<Guid?> { Value = null, Hidden = false },
                TargetArchiveDb = new FieldOptionsBaseDto<Guid?> { Value = null, Hidden = false },
                BadItemLimit = new FieldOptionsBaseDto<int> { Value = 0, Hidden = false },
                LargeItemLimit = new FieldOptionsBaseDto<int> { Value = 0, Hidden = false }
            };
        }

        /// <summary>
        /// Builds per-recipient-type Exchange property settings, switches on the linked master
        /// account option for users, and then adds hidden-display customizations for seven object
        /// types.
        /// </summary>
        private void InitEditExchangePropertiesOperation(EditExchangePropertiesOperationDto operation)
        {
            // Taken from a virtual method, so a derived creator controls which recipient types get
            // settings entries.
            var exchangeRecipientTypes = GetEditExchangePropertiesRecipientTypes();
            operation.RecipientTypeSettings = CreateRecipientTypeSettings(exchangeRecipientTypes);
            // Looks only for the first User entry; the loop breaks as soon as it finds one,
            // whether or not it changes that entry.
            foreach (var typeSettings in operation.RecipientTypeSettings)
            {
                if (typeSettings.RecipientType == ExchangePropertiesRecipientType.User)
                {
                    // Some recipient-type settings may have no General section; in that case
                    // nothing is set and the search stops.
                    if (typeSettings.ExchangePropertiesSettings.General == null)
                    {
                        break;
                    }
                    // Only the User entry gets LinkedMasterAccountEnabled set. If
                    // GetEditExchangePropertiesRecipientTypes leaves out User, no entry gets this
                    // flag.
                    typeSettings.ExchangePropertiesSettings.General.LinkedMasterAccountEnabled = true;
                    break;
                }
            }

            // Replaces any existing customizations with a Hidden display mode for each listed
            // object type, including adm-LinkedMailbox and adm-WebUIMyAccount. These two are not
            // in the review list.
            operation.ObjectTypeCustomizations = new[] {
                CreateHiddenOperationCustomization("user"),
                CreateHiddenOperationCustomization("group"),
                CreateHiddenOperationCustomization("contact"),
                CreateHiddenOperationCustomization("adm-LinkedMailbox"),
                CreateHiddenOperationCustomization("adm-RoomMailbox"),
                CreateHiddenOperationCustomization("adm-EquipmentMailbox"),
                CreateHiddenOperationCustomization("adm-WebUIMyAccount")
            };
        }

        /// <summary>
        /// Default recipient types: six entries, with User first. An override that drops User also
        /// stops the linked master account flag from being set.
        /// </summary>
        protected virtual ExchangePropertiesRecipientType[] GetEditExchangePropertiesRecipientTypes()
        {
            return new[]
            {
                ExchangePropertiesRecipientType.User,
                ExchangePropertiesRecipientType.LinkedMailbox,
                ExchangePropertiesRecipientType.RoomMailbox,
                ExchangePropertiesRecipientType.EquipmentMailbox,
                ExchangePropertiesRecipientType.MailEnabledContact,
                ExchangePropertiesRecipientType.MailEnabledGroup
            };
        }

        /// <summary>
        /// Uses the shared static settings factory, so derived creators can build the same
        /// reset-password defaults without calling this method.
        /// </summary>
        protected virtual void InitResetPasswordOperation(ResetPasswordOperationDto operation)
        {
            operation.Parameters = CreateResetPasswordOperationSettings();
            operation.CustomMessage = new ConfigurableTextDto();
        }

        /// <summary>
        /// Gives the restore operation a location picker with default-constructed criteria and
        /// column settings.
        /// </summary>
        private static void InitRestoreObjectOperation(RestoreObjectOperationDto operation)
        {
            operation.Parameters = new RestoreObjectSettingsDto
            {
                LocationSelection = new LocationSelectionDto
                {
                    CriteriaSettings = new CriteriaSettingsDto(),
                    ColumnsSettings = new ColumnsCustomizationDto()
                }
            };
        }

        /// <summary>
        /// Allows conversion to every mailbox type. The specific list is left empty rather than
        /// null because AllTypes already covers it.
        /// </summary>
        private static void InitConvertMailboxOperation(ConvertMailboxOperationDto operation)
        {
            operation.Settings = new ConvertMailboxSettingsDto
            {
                AllTypes = true,
                SpecificTypes = Array.Empty<ConvertMailboxType>()
            };
        }

        /// <summary>
        /// Turns on every advanced-parameters section at once instead of listing sections one by
        /// one.
        /// </summary>
        private static void InitAdvancedParametersOperation(EditUserAdvancedParametersOperationDto operation)
        {
            operation.Settings = new EditUserAdvancedParametersSettingsDto
            {
                AllSections = true
            };
        }

        /// <summary>
        /// Reset-password defaults. Generation, spell-out, unlocking, SMS verification and changes
        /// to account options are all enabled, and Mode is All. Both option blocks are visible and
        /// editable, with "must change password" on by default. In the all-options block, "password
        /// never expires" and "cannot change password" default to false, and
        /// UseCurrentOptionsForSingleUser is true.
        /// </summary>
        protected static ResetPasswordSettingsDto CreateResetPasswordOperationSettings()
        {
            return new ResetPasswordSettingsDto
            {
                GenerateEnabled = true,
                SpelloutEnabled = true,
                UnlockAccountEnabled = true,
                SmsVerificationEnabled = true,
                ModifyAccountOptionsEnabled = true,
                Mode = ResetPasswordAccountOptionsMode.All,
                MustChangePasswordOptions = new MustChangePasswordOptionsDto
                {
                    Visible = true,
                    ReadOnly = false,
                    DefaultValue = true,
                },
                AllPasswordRelatedOptions = new AllPasswordRelatedOptionsDto
                {
                    Visible = true,
                    ReadOnly = false,
                    MustChangePasswordDefaultValue = true,
                    PasswordNeverExpiresDefaultValue = false,
                    CannotChangePasswordDefaultValue = false,
                    UseCurrentOptionsForSingleUser = true
                }
            };
        }

        /// <summary>
        /// The base version always returns true; derived creators can override it to return a
        /// different value.
        /// </summary>
        protected virtual bool IsDeprovisionCommandEnabled()
        {
            return true;
        }

        // Advanced configuration

        protected virtual ExecutionLogSettingsDto CreateExecutionLog()
        {
            // Default execution-log behaviour: DisplayMode is Never and ExpandMode is PreviewPane.
            return new ExecutionLogSettingsDto
            {
                DisplayMode = ExecutionLogDisplayMode.Never,
                ExpandMode = ExecutionLogExpandMode.PreviewPane
            };
        }

        /// <summary>
        /// Creates a customization that sets the operation's display mode to Hidden for the given
        /// object type. The type string is stored exactly as passed, with no checks.
        /// </summary>
        protected static OperationObjectTypeCustomizationDto CreateHiddenOperationCustomization(string objectType)
        {
            return new OperationObjectTypeCustomizationDto
            {
                ObjectType = objectType,
                DisplayMode = OperationDisplayMode.Hidden
            };
        }

        /// <summary>
        /// Puts together the search settings from the advanced search property list and the
        /// advanced and quick search object-type settings.
        /// </summary>
        private SearchSettingsDto CreateSearch()
        {
            return new SearchSettingsDto
            {
                AdvancedSearchProperties = CreateAdvancedSearchProperties(),
                AdvancedSearchObjectTypes = CreateAdvancedSearchSettings(),
                QuickSearchObjectTypes = CreateQuickSearchSettings()
            };
        }

        /// <summary>
        /// Returns the LDAP attributes offered in advanced search, followed by all virtual criteria
        /// attributes. The order of the fixed list is kept, and duplicates between the two parts
        /// are not removed.
        /// </summary>
        virtual protected string[] CreateAdvancedSearchProperties()
        {
            // A List is used so that the fixed attributes and the virtual attributes can be joined
            // before a single conversion to an array.
            var all = new List<string>();

            all.AddRange(new[]
            {
                Daldalio.Adaxes.Ldap.AttributeNames.AccountExpires,
                Daldalio.Adaxes.Ldap.AttributeNames.Assistant,
                Daldalio.Adaxes.Ldap.AttributeNames.BusinessCategory,
                Daldalio.Adaxes.Ldap.AttributeNames.CarLicense,
                Daldalio.Adaxes.Ldap.AttributeNames.L,
                Daldalio.Adaxes.Ldap.AttributeNames.CodePage,
                Daldalio.Adaxes.Ldap.AttributeNames.Company,
                Daldalio.Adaxes.Ldap.AttributeNames.CountryCode,
                Daldalio.Adaxes.Ldap.AttributeNames.C,
                Daldalio.Adaxes.Ldap.AttributeNames.Department,
                Daldalio.Adaxes.Ldap.AttributeNames.DepartmentNumber,
                Daldalio.Adaxes.Ldap.AttributeNames.Description,
                Daldalio.Adaxes.Ldap.AttributeNames.DisplayName,
                Daldalio.Adaxes.Ldap.AttributeNames.Division,
                Daldalio.Adaxes.Ldap.AttributeNames.Mail,
                Daldalio.Adaxes.Ldap.AttributeNames.EmployeeId,
                Daldalio.Adaxes.Ldap.AttributeNames.EmployeeNumber,
                Daldalio.Adaxes.Ldap.AttributeNames.EmployeeType,
                Daldalio.Adaxes.Ldap.AttributeNames.FacsimileTelephoneNumber,
                Daldalio.Adaxes.Ldap.AttributeNames.OtherFacsimileTelephoneNumber,
                Daldalio.Adaxes.Ldap.AttributeNames.GivenName,
                Daldalio.Adaxes.Ldap.AttributeNames.GenerationQualifier,
                Daldalio.Adaxes.Ldap.AttributeNames.MsExchHideFromAddressLists,
                Daldalio.Adaxes.Ldap.AttributeNames.HomePostalAddress,
                Daldalio.Adaxes.Ldap.AttributeNames.HomeDirectory,
                Daldalio.Adaxes.Ldap.AttributeNames.HomeDrive,
                Daldalio.Adaxes.Ldap.AttributeNames.HomePhone,
                Daldalio.Adaxes.Ldap.AttributeNames.OtherHomePhone,
                Daldalio.Adaxes.Ldap.AttributeNames.HouseIdentifier,
                Daldalio.Adaxes.Ldap.AttributeNames.Initials,
                Daldalio.Adaxes.Ldap.AttributeNames.InternationalIsdnNumber,
                Daldalio.Adaxes.Ldap.AttributeNames.IPPhone,
                Daldalio.Adaxes.Ldap.AttributeNames.OtherIPPhone,
                Daldalio.Adaxes.Ldap.AttributeNames.Title,
                Daldalio.Adaxes.Ldap.AttributeNames.LastLogonTimestamp,
                Daldalio.Adaxes.Ldap.AttributeNames.SN,
                Daldalio.Adaxes.Ldap.AttributeNames.Location,
                Daldalio.Adaxes.Ldap.AttributeNames.UserPrincipalName,
                Daldalio.Adaxes.Ldap.AttributeNames.MachineRole,
                Daldalio.Adaxes.Ldap.AttributeNames.Manager,
                Daldalio.Adaxes.Ldap.AttributeNames.MiddleName,
                Daldalio.Adaxes.Ldap.AttributeNames.Mobile,
                Daldalio.Adaxes.Ldap.AttributeNames.OtherMailbox,
                Daldalio.Adaxes.Ldap.AttributeNames.OtherMobile,
                Daldalio.Adaxes.Ldap.AttributeNames.Name,
                Daldalio.Adaxes.Ldap.AttributeNames.Notes,
                Daldalio.Adaxes.Ldap.AttributeNames.PhysicalDeliveryOfficeName,
                Daldalio.Adaxes.Ldap.AttributeNames.OperatingSystem,
                Daldalio.Adaxes.Ldap.AttributeNames.OperatingSystemHotfix,
                Daldalio.Adaxes.Ldap.AttributeNames.OperatingSystemServicePack,
                Daldalio.Adaxes.Ldap.AttributeNames.OperatingSystemVersion,
                Daldalio.Adaxes.Ldap.AttributeNames.O,
                Daldalio.Adaxes.Ldap.AttributeNames.OU,
                Daldalio.Adaxes.Ldap.AttributeNames.PostOfficeBox,
                Daldalio.Adaxes.Ldap.AttributeNames.Pager,
                Daldalio.Adaxes.Ldap.AttributeNames.OtherPager,
                Daldalio.Adaxes.Ldap.AttributeNames.PersonalTitle,
                Daldalio.Adaxes.Ldap.AttributeNames.PhysicalLocationObject,
                Daldalio.Adaxes.Ldap.AttributeNames.PostalAddress,
                Daldalio.Adaxes.Ldap.AttributeNames.PreferredLanguage,
                Daldalio.Adaxes.Ldap.AttributeNames.RoomNumber,
                Daldalio.Adaxes.Ldap.AttributeNames.SamAccountName,
                Daldalio.Adaxes.Ldap.AttributeNames.Secretary,
                Daldalio.Adaxes.Ldap.AttributeNames.SeeAlso,
                Daldalio.Adaxes.Ldap.AttributeNames.St,
                Daldalio.Adaxes.Ldap.AttributeNames.Street,
                Daldalio.Adaxes.Ldap.AttributeNames.StreetAddress,
                Daldalio.Adaxes.Ldap.AttributeNames.TelephoneNumber,
                Daldalio.Adaxes.Ldap.AttributeNames.OtherTelephone,
                Daldalio.Adaxes.Ldap.AttributeNames.Comment,
                Daldalio.Adaxes.Ldap.AttributeNames.UserSharedFolder,
                Daldalio.Adaxes.Ldap.AttributeNames.UserSharedFolderOther,
                Daldalio.Adaxes.Ldap.AttributeNames.WwwHomePage,
                Daldalio.Adaxes.Ldap.AttributeNames.WhenCreated,
                Daldalio.Adaxes.Ldap.AttributeNames.Url,
                Daldalio.Adaxes.Ldap.AttributeNames.PostalCode
            });

            // Virtual attributes are added after the fixed LDAP attributes, so they appear at the
            // end of the returned array.
            all.AddRange(CriteriaSchema.AllVirtualAttributes);

            // Returns a new array on each call, so derived overrides can add or remove entries
            // freely.
            return all.ToArray();
        }

        /// <summary>
        /// Creates one search entry that covers user, inetOrgPerson and contact together. The
        /// caller's two flags decide whether the entry is visible and whether it is searched by
        /// default.
        /// </summary>
        protected static SearchObjectTypeDto CreatePeopleSearchType(bool visible, bool searchByDefault)
        {
            return new SearchObjectTypeDto
            {
                ObjectTypes = new String[] {
                    Daldalio.Adaxes.Ldap.ObjectClassNames.User,
                    Daldalio.Adaxes.Ldap.ObjectClassNames.InetOrgPerson,
                    Daldalio.Adaxes.Ldap.ObjectClassNames.Contact
                },
                Visible = visible,
                Default = searchByDefault
            };
        }

        /// <summary>
        /// Creates a search entry for the group class only, with visibility and default-search
        /// taken from the arguments.
        /// </summary>
        protected static SearchObjectTypeDto CreateGroupSearchType(bool visible, bool searchByDefault)
        {
            return new SearchObjectTypeDto
            {
                ObjectTypes = new String[] { Daldalio.Adaxes.Ldap.ObjectClassNames.Group },
                Visible = visible,
                Default = searchByDefault
            };
        }

        /// <summary>
        /// Creates a search entry for the computer class only, with the same pair of
        /// caller-supplied flags.
        /// </summary>
        protected static SearchObjectTypeDto CreateComputerSearchType(bool visible, bool searchByDefault)
        {
            return new SearchObjectTypeDto
            {
                ObjectTypes = new String[] { Daldalio.Adaxes.Ldap.ObjectClassNames.Computer },
                Visible = visible,
                Default = searchByDefault
            };
        }

        /// <summary>
        /// Creates a search entry for organizational units only; the visible and searchByDefault
        /// flags are copied as given.
        /// </summary>
        protected static SearchObjectTypeDto CreateOUSearchType(bool visible, bool searchByDefault)
        {
            return new SearchObjectTypeDto
            {
                ObjectTypes = new String[] { Daldalio.Adaxes.Ldap.ObjectClassNames.OrganizationalUnit },
                Visible = visible,
                Default = searchByDefault
            };
        }
	}
}
