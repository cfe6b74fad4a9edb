/*
 * Supplies the self-service variant of the built-in web interface configuration by overriding
 * hooks of BuiltinWebInterfaceConfigurationCreator. The overrides decide which Exchange property
 * settings exist per recipient type, which operations and commands are enabled, how operations
 * treat particular directory object types, and the execution log, search, reports and component
 * settings. Value-returning overrides build a new DTO or array on every call, so callers never
 * share instances across calls. The Init overrides first let the base class initialize the
 * operation they receive and then overwrite selected properties on it. Two private helpers build
 * group-type search criteria from string values converted to Int32 directory values.
 */
using Daldalio.Adaxes.Models.Directory;
using Daldalio.Adaxes.Models.Directory.Criteria;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Exchange;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.FormsAndViews;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Backend
{
    internal partial class SelfServiceWebInterfaceConfigurationCreator : BuiltinWebInterfaceConfigurationCreator
    {
        /// <summary>
        /// Ignores the recipient type and returns a DTO with every property left at its default, so
        /// users and contacts of any type get the same empty settings object.
        /// </summary>
        protected override ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForUserAndContact(ExchangePropertiesRecipientType type)
        {
            return new ExchangePropertiesSettingsDto();
        }

        /// <summary>
        /// Groups get four populated sub-settings (general, mail tip, delivery restrictions and
        /// message approval) with the listed switches set to true; every other property of the DTO
        /// keeps its default.
        /// </summary>
        protected override ExchangePropertiesSettingsDto CreateExchangePropertiesSettingsForGroup()
        {
            return new ExchangePropertiesSettingsDto
            {
                General = new ExchangeGeneralPropertiesSettingsDto
                {
                    HideFromExAddressListEnabled = true,
                    CustomAttributesEnabled = true,
                },
                MailTip = new ExchangeMailTipSettingsDto { Enabled = true },
                MessageDeliveryRestrictions = new ExchangeMessageDeliveryRestrictionsSettingsDto
                {
                    AcceptMessagesFromEnabled = true,
                    RejectMessagesFromEnabled = true,
                },
                MessageApproval = new ExchangeMessageApprovalSettingsDto
                {
                    ModerationSwitchEnabled = true,
                    ModeratorsEnabled = true,
                    DoNotRequireMsgApprovalEnabled = true,
                    NotificationsEnabled = true,
                },
            };
        }

        protected override bool IsExchangePropertiesSettingsEnabled(ExchangePropertiesRecipientType recipientType)
        {
            // Returns false only for SharedMailbox and UserMailbox; every other recipient type,
            // including All, yields true.
            return recipientType != ExchangePropertiesRecipientType.SharedMailbox &&
                   recipientType != ExchangePropertiesRecipientType.UserMailbox;
        }

        protected override MemberOfSectionDto CreateContactMemberOfSection()
        {
            // Contacts get no member-of section object; null is returned instead of an instance.
            return null;
        }

        protected override ExchangePropertiesSectionDto CreateExchangePropertiesSectionForContact()
        {
            // As with the member-of section, contacts get null rather than an Exchange properties
            // section.
            return null;
        }

        protected override bool IsOperationEnabled(OperationDtoBase operation)
        {
            // A deny list: the result is true for any operation type not named here. For example,
            // UnlockAccount gives false, while a type absent from the list, including any type
            // later added to OperationType, gives true. A null operation throws when Type is read.
            return operation.Type != OperationType.RestoreDeletedObject &&
                   operation.Type != OperationType.Deprovision &&
                   operation.Type != OperationType.DeletePermanently &&
                   operation.Type != OperationType.UnlockAccount &&
                   operation.Type != OperationType.DisableAccount &&
                   operation.Type != OperationType.EnableAccount &&
                   operation.Type != OperationType.LinkMailbox &&
                   operation.Type != OperationType.UnlinkMailbox &&
                   operation.Type != OperationType.RestrictEasSynchronization &&
                   operation.Type != OperationType.AllowEasSynchronization &&
                   operation.Type != OperationType.AddEasDevice &&
                   operation.Type != OperationType.ClearEasDevicesList &&
                   operation.Type != OperationType.RemoveEasDevice &&
                   operation.Type != OperationType.UndoHoldMessages &&
                   operation.Type != OperationType.HoldMessagesInMailbox &&
                   operation.Type != OperationType.UndoHoldRecoveredMessages &&
                   operation.Type != OperationType.HoldRecoveredMessages &&
                   operation.Type != OperationType.UndoHoldPlacedByUsers &&
                   operation.Type != OperationType.HoldPlacedByUsers &&
                   operation.Type != OperationType.DisconnectMailbox &&
                   operation.Type != OperationType.ChangeIndexingType;
        }

        protected override void InitResetPasswordOperation(ResetPasswordOperationDto operation)
        {
            // The base initialization runs first so its other settings stay in place; the
            // assignment below then replaces any customizations it set rather than appending to
            // them.
            base.InitResetPasswordOperation(operation);
            operation.ObjectTypeCustomizations = new[]
            {
                new OperationObjectTypeCustomizationDto
                {
                    // A single entry: only the user object type gets display mode Other for
                    // password reset.
                    ObjectType = "user",
                    DisplayMode = OperationDisplayMode.Other,
                },
            };
        }

        protected override bool IsDeprovisionCommandEnabled()
        {
            // Always false, so the self-service interface never enables the deprovision command,
            // in line with Deprovision being excluded from enabled operations above.
            return false;
        }

        protected override void InitEditOperation(OperationDtoBase operation)
        {
            // Base setup runs before the customization array is replaced wholesale, so the base's
            // own customizations for edit do not survive.
            base.InitEditOperation(operation);
            operation.ObjectTypeCustomizations = new[]
            {
                new OperationObjectTypeCustomizationDto
                {
                    // Six object types, each with display mode Other; the rename override below
                    // repeats these six and adds two more.
                    ObjectType = "user",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "computer",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "container",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "domainDns",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "organizationalUnit",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "printQueue",
                    DisplayMode = OperationDisplayMode.Other,
                },
            };
        }

        protected override void InitRenameOperation(OperationDtoBase operation)
        {
            // Same order as edit: base initialization first, then the customization list is
            // overwritten.
            base.InitRenameOperation(operation);
            operation.ObjectTypeCustomizations = new[]
            {
                new OperationObjectTypeCustomizationDto
                {
                    // Eight entries: the six used for edit plus builtinDomain and
                    // adm-BusinessUnit, all with display mode Other.
                    ObjectType = "user",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "computer",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "container",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "domainDns",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "organizationalUnit",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "printQueue",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "builtinDomain",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "adm-BusinessUnit",
                    DisplayMode = OperationDisplayMode.Other,
                },
            };
        }

        protected override void InitChangePasswordOperation(ChangePasswordOperationDto operation)
        {
            // The base initializer runs first; both the customizations and the custom message it
            // may have set are then overwritten.
            base.InitChangePasswordOperation(operation);
            operation.ObjectTypeCustomizations = new[]
            {
                new OperationObjectTypeCustomizationDto
                {
                    // Two entries, user and adm-WebUIMyAccount, each with display mode Other.
                    ObjectType = "user",
                    DisplayMode = OperationDisplayMode.Other,
                },
                new OperationObjectTypeCustomizationDto
                {
                    ObjectType = "adm-WebUIMyAccount",
                    DisplayMode = OperationDisplayMode.Other,
                },
            };

            // Replaces any message from the base initializer with a newly constructed
            // ConfigurableTextDto whose properties are at their defaults.
            operation.CustomMessage = new ConfigurableTextDto();
        }

        protected override ExchangePropertiesRecipientType[] GetEditExchangePropertiesRecipientTypes()
        {
            // Returns four recipient types in a fixed order; the array is rebuilt on each call.
            return new[]
            {
                ExchangePropertiesRecipientType.All,
                ExchangePropertiesRecipientType.MailEnabledContact,
                ExchangePropertiesRecipientType.UserMailbox,
                ExchangePropertiesRecipientType.MailEnabledGroup,
            };
        }

        protected override ExecutionLogSettingsDto CreateExecutionLog()
        {
            // Shows the log for the current user and expands the last operation.
            return new ExecutionLogSettingsDto
            {
                DisplayMode = ExecutionLogDisplayMode.ShowForCurrentUser,
                ExpandMode = ExecutionLogExpandMode.ExpandLastOperation,
            };
        }

        protected override string[] CreateAdvancedSearchProperties()
        {
            // Directory attribute names offered as advanced search properties, returned in this
            // order; the adm- entries are attribute names kept exactly as the search expects them.
            return new[]
            {
                "assistant",
                "carLicense",
                "l",
                "company",
                "co",
                "department",
                "departmentNumber",
                "description",
                "directReports",
                "adm-SearchAttrSubordinates",
                "displayName",
                "division",
                "mail",
                "employeeID",
                "employeeNumber",
                "employeeType",
                "facsimileTelephoneNumber",
                "otherFacsimileTelephoneNumber",
                "givenName",
                "title",
                "sn",
                "manager",
                "adm-SearchAttrAllManagers",
                "mobile",
                "otherMobile",
                "name",
                "info",
                "physicalDeliveryOfficeName",
                "o",
                "postOfficeBox",
                "postalAddress",
                "roomNumber",
                "secretary",
                "st",
                "street",
                "streetAddress",
                "telephoneNumber",
                "otherTelephone",
                "wWWHomePage",
                "Url",
                "postalCode",
            };
        }

        protected override SearchObjectTypeDto[] CreateAdvancedSearchSettings()
        {
            // Only the people type is created with both flags true; the other six types pass false
            // for both.
            return new[]
            {
                CreatePeopleSearchType(true, true),
                CreateGroupSearchType(false, false),
                CreateComputerSearchType(false, false),
                CreateServiceAccountsSearchType(false, false),
                CreateOUSearchType(false, false),
                CreateResourcesSearchType(false, false),
                CreateLinkedMailboxesSearchType(false, false),
            };
        }

        protected override SearchObjectTypeDto[] CreateQuickSearchSettings()
        {
            // Same seven types and flags as advanced search, but built by separate calls into a
            // separate array, so editing one method's entries leaves the other unchanged.
            return new[]
            {
                CreatePeopleSearchType(true, true),
                CreateGroupSearchType(false, false),
                CreateComputerSearchType(false, false),
                CreateServiceAccountsSearchType(false, false),
                CreateOUSearchType(false, false),
                CreateResourcesSearchType(false, false),
                CreateLinkedMailboxesSearchType(false, false),
            };
        }

        protected override bool IsReportsEnabled()
        {
            // Always false for this interface.
            return false;
        }

        protected override void InitComponents(ComponentsSettingsDto components)
        {
            // Only this one flag is set on the object passed in; every other component setting
            // keeps whatever value it already had.
            components.MyMenuPssEnabled = true;
        }

        private static SimpleCriteriaItemDto CreateGroupTypeEqualCriteria(params string[] groupTypes)
        {
            // The values array matches the input length; with no arguments the criteria carry an
            // empty Values array, and a null array argument throws on Length.
            var values = new DirectoryValueDto[groupTypes.Length];
            for (int i = 0; i < groupTypes.Length; i++)
            {
                // Each string is converted with Int32 syntax, and value i comes from input i, so
                // the order of values follows the order of the arguments.
                values[i] = DirectoryPropertyValueConverter.ToDto(
                    groupTypes[i],
                    Directory.Schema.SyntaxType.Int32);
            }

            // Built on the adm-SearchAttrGroupType property with operator "eq"; for example, two
            // strings passed in produce one criteria item holding two converted values.
            return new SimpleCriteriaItemDto
            {
                Property = "adm-SearchAttrGroupType",
                Operator = "eq",
                Values = values
            };
        }

        private static SimpleCriteriaItemDto CreateGroupTypeNotEqualCriteria(params string[] groupTypes)
        {
            // Same conversion loop as the equality helper: one Int32 value per input string, in
            // argument order.
            var values = new DirectoryValueDto[groupTypes.Length];
            for (int i = 0; i < groupTypes.Length; i++)
            {
                values[i] = DirectoryPropertyValueConverter.ToDto(
                    groupTypes[i],
                    Directory.Schema.SyntaxType.Int32);
            }

            // Identical to the equality helper except for the operator "ne", so only the
            // comparison differs between the two criteria.
            return new SimpleCriteriaItemDto
            {
                Property = "adm-SearchAttrGroupType",
                Operator = "ne",
                Values = values
            };
        }
    }
}
