/*
 * Upgrade step for common sign-in and Web interface configurations. It fills empty descriptions of
 * the configurations with the admin, help desk and self-service Ids with translation keys, and
 * renames listed translation keys from the Common. and Directory. prefixes to Webui. It also adds
 * a disabled summary to create and copy operations that lack one, and replaces the create form for
 * room and equipment mailboxes. Each override runs the base upgrade first and returns true when
 * either that or its own change altered the configuration.
 */
using System;
using System.Collections.Generic;

using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Models.Utils;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Common;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.Operations;
using Daldalio.Adaxes.Models.WebApp.WebInterfaceConfiguration.TopLevelElements;

namespace Daldalio.Adaxes.Management.WebInterface.Upgrades
{
    internal class WebInterfaceUpgrade20262 : WebInterfaceUpgrade
    {
        /// <summary>
        /// Built once, when the class is first used; maps each old translation key to its new one.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> translationKeyReplacements = CreateTranslationKeyReplacements();

        /// <summary>
        /// Common sign-in configurations need only their description and translations upgraded.
        /// </summary>
        protected override string[] GetCommonSignInElementsToUpgrade()
        {
            return new[]
            {
                "description",
                "translations",
            };
        }

        /// <summary>
        /// Web interfaces also get their operations and forms and views upgraded.
        /// </summary>
        protected override string[] GetWebUIElementsToUpgrade()
        {
            return new[]
            {
                "description",
                "translations",
                "operations",
                "formsAndViews",
            };
        }

        /// <summary>
        /// Only an empty description is filled, and only for common sign-in or for a Web interface
        /// whose Id equals WebInterfaceConstants.AdminConfigurationId, HelpDeskConfigurationId or
        /// SelfServiceConfigurationId. The stored text is a translation key. Any other
        /// configuration keeps its empty description, and the base result is returned.
        /// </summary>
        protected override bool UpgradeDescription(WebInterfaceConfigurationDtoBase config)
        {
            var changed = base.UpgradeDescription(config);

            if (string.IsNullOrEmpty(config.Description))
            {
                switch (config.Type)
                {
                    case WebInterfaceConfigurationType.CommonSignIn:
                        config.Description = "Configuration.DescriptionBuiltinCommonSignIn";
                        return true;
                    case WebInterfaceConfigurationType.WebInterface:
                        // A missing Id is compared as Guid.Empty rather than failing on the
                        // nullable value.
                        var id = ((WebInterfaceConfigurationDto)config).Id ?? Guid.Empty;
                        if (id.Equals(WebInterfaceConstants.AdminConfigurationId))
                        {
                            config.Description = "Configuration.DescriptionBuiltinAdmin";
                            return true;
                        }

                        if (id.Equals(WebInterfaceConstants.HelpDeskConfigurationId))
                        {
                            config.Description = "Configuration.DescriptionBuiltinHelpDesc";
                            return true;
                        }

                        if (id.Equals(WebInterfaceConstants.SelfServiceConfigurationId))
                        {
                            config.Description = "Configuration.DescriptionBuiltinSelfService";
                            return true;
                        }

                        break;
                }
            }

            return changed;
        }

        /// <summary>
        /// Matching items are replaced in place by new ResourceItemDto objects that carry the new
        /// key with the old value, comment and default value. Keys are matched exactly and
        /// case-sensitively: "Common.Home" becomes "Webui.Home", while "common.home" is left alone.
        /// </summary>
        protected override bool UpgradeTranslations(TranslationOverridesDto[] config, UpgradeContext context)
        {
            var changed = base.UpgradeTranslations(config, context);

            foreach (var translationOverrides in config)
            {
                if (translationOverrides.Items == null)
                {
                    continue;
                }

                for (var i = 0; i < translationOverrides.Items.Length; i = i + 1)
                {
                    var translation = translationOverrides.Items[i];
                    var newKey = GetUpgradedTranslationKey(translation.Key);
                    // The ordinal comparison leaves the item, and the changed flag, untouched when
                    // the key has no replacement.
                    if (!StringComparer.Ordinal.Equals(translation.Key, newKey))
                    {
                        translationOverrides.Items[i] = new ResourceItemDto(
                            newKey, translation.Value, translation.Comment, translation.DefaultValue);
                        changed = true;
                    }
                }
            }

            return changed;
        }

        /// <summary>
        /// Keys without a replacement, including ones already under Webui., come back unchanged, so
        /// running the upgrade again changes nothing.
        /// </summary>
        private static string GetUpgradedTranslationKey(string key)
        {
            return translationKeyReplacements.TryGetValue(key, out var upgradedKey)
                ? upgradedKey
                : key;
        }

        /// <summary>
        /// Two groups of keys, one per old prefix, all move to the Webui. prefix with the same name
        /// after it. Dictionary.Add throws on a repeated key, so a name listed twice would fail
        /// static initialization of the class.
        /// </summary>
        private static IReadOnlyDictionary<string, string> CreateTranslationKeyReplacements()
        {
            var result = new Dictionary<string, string>(StringComparer.Ordinal);

            AddWebuiTranslationKeyReplacements(
                result,
                "Common.",
                "Actions",
                "Home",
                "Disable",
                "PasswordSelfService",
                "PageIsDisabled",
                "ErrorPssDisabledForWebui",
                "ErrorGetContainerDNTemplate",
                "AddedToBasketTemplate",
                "RemoveFromBasketTemplate",
                "BasketCleared",
                "AlreadyInBasketSingle",
                "AlreadyInBasketMulti",
                "ErrorAddToBasket",
                "ErrorRemoveFromBasket",
                "ErrorBasketLimitTemplate",
                "ApprovalsDescriptionLabel",
                "RequestsDescriptionLabel",
                "ConfirmPassword",
                "Charts",
                "DateTimeDaysAgo_Srv",
                "DateTimeToday_Srv",
                "DateTimeYesterday_Srv",
                "DateTimeDaysAgo",
                "DateTimeToday",
                "DateTimeYesterday",
                "ErrorObjectNotFound_Srv",
                "DontShowLogIfSucceeds",
                "DefaultStartPage",
                "MyProperties",
                "ErrorResponseTypeIsInvalid",
                "Checked",
                "ExcelWorkbook",
                "Dark",
                "Light",
                "Mode",
                "ShowLess",
                "RequiredPassword",
                "NoActions",
                "HidePanel",
                "Lists",
                "RefreshCharts",
                "ShowPanel",
                "ActionAwaiting",
                "ActionsAwaitingTemplate",
                "ErrorGetTopLevelContainer",
                "DownloadDescriptionLabel",
                "ErrorInvalidRequestParams",
                "ErrorFileDoesNotExist");

            AddWebuiTranslationKeyReplacements(
                result,
                "Directory.",
                "RecycleBinDisabledError_Srv",
                "ErrorEmailNotSpecified",
                "AddToGroupTemplate_Srv",
                "ExportFieldsStepHeader",
                "ModifyErrorPropertyWithEqualValues",
                "UserHasNoMailbox",
                "CardTitleTimeForPasswordRefresh",
                "CardPasswordExpireInDays",
                "CardPasswordExpireInOneDay",
                "CardPasswordExpireToday",
                "CardTitlePasswordExpiresInDays",
                "CardPasswordNeverExpire",
                "CardPasswordLastChangedDaysAgo",
                "CardPasswordLastChangedOneDayAgo",
                "CardPasswordLastChangedToday",
                "CardTitlePasswordUpdateRequired",
                "CardTitlePasswordRecentlyUpdated",
                "CardTitleConsiderRenewingPwd",
                "CardChangePasswordNoLosingAccess",
                "InvalidExchangeAliasEmpty",
                "AddMemberTemplate_Srv",
                "ExchangeSelectItemsAllTitle",
                "ExchangeSelectItemsNoneTitle",
                "ExchangeSelectItemsOofAllTitle",
                "ExchangeSelectItemsOofSpecificTitle",
                "ExchangeSelectItemsSpecificTitle",
                "ErrorResolvingValRefsIsEmpty_Srv");

            return result;
        }

        /// <summary>
        /// Builds old and new keys by prefixing the same name; for example,
        /// "Directory.UserHasNoMailbox" maps to "Webui.UserHasNoMailbox".
        /// </summary>
        private static void AddWebuiTranslationKeyReplacements(
            IDictionary<string, string> result, string oldPrefix, params string[] keyNames)
        {
            const string newPrefix = "Webui.";

            foreach (var keyName in keyNames)
            {
                result.Add(oldPrefix + keyName, newPrefix + keyName);
            }
        }

        /// <summary>
        /// Only create and copy operations get an upgrade here; other operation types return the
        /// base result.
        /// </summary>
        protected override bool UpgradeOperation(OperationDtoBase config, UpgradeContext context)
        {
            var changed = base.UpgradeOperation(config, context);

            switch (config.Type)
            {
                case OperationType.Copy:
                    changed |= UpdateOperationCopy((CopyOperationDto)config);
                    break;
                case OperationType.Create:
                    changed |= UpdateOperationCreate((CreateOperationDto)config);
                    break;
            }

            return changed;
        }

        /// <summary>
        /// Adds a summary only when none exists; it is disabled and uses the object types from
        /// BuiltinWebInterfaceConfigurationCreator. An existing summary is kept as it is and
        /// reports no change.
        /// </summary>
        private static bool UpdateOperationCreate(CreateOperationDto config)
        {
            if (config.Summary == null)
            {
                config.Summary = new OperationSummarySettingsDto
                {
                    Enabled = false,
                    ObjectTypes = BuiltinWebInterfaceConfigurationCreator.GetObjectTypesForReview(),
                };

                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as for create operations: only a missing summary is added, and it is disabled.
        /// </summary>
        private static bool UpdateOperationCopy(CopyOperationDto config)
        {
            if (config.Summary == null)
            {
                config.Summary = new OperationSummarySettingsDto
                {
                    Enabled = false,
                    ObjectTypes = BuiltinWebInterfaceConfigurationCreator.GetObjectTypesForReview(),
                };

                return true;
            }

            return false;
        }

        /// <summary>
        /// For room and equipment mailboxes, the create form is replaced with the resource mailbox
        /// form from BuiltinWebInterfaceConfigurationCreator whether or not it was customized, and
        /// the step reports a change.
        /// </summary>
        protected override bool UpgradeFormsAndViews(ObjectTypeConfigurationDto config, UpgradeContext context)
        {
            var changed = base.UpgradeFormsAndViews(config, context);

            switch (config.ObjectType)
            {
                // Both case labels share one body; the when clauses do the case-insensitive match
                // that a constant case label could not.
                case var x when StringComparer.OrdinalIgnoreCase.Equals(x, "adm-RoomMailbox"):
                case var x2 when StringComparer.OrdinalIgnoreCase.Equals(x2, "adm-EquipmentMailbox"):
                    config.CreateForm = BuiltinWebInterfaceConfigurationCreator.CreateCreateFormForResourceMailbox();
                    changed = true;
                    break;
            }

            return changed;
        }
    }
}
