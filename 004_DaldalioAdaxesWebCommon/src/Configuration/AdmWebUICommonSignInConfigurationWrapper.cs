/*
 * Converts the common sign-in page configuration between the ADSI object held in AdmTop and the
 * web-side parameter objects, in both directions. GetConfiguration reads through the overridden
 * ReadConfigurationParameters, which adds password self-service settings and target WebUI
 * selection settings to the base parameters, building rules and conditions on the way.
 * ModifyConfigurationAsync writes in the other direction: WriteConfigurationParameters writes the
 * base parameters, then each sign-in section, with WriteRule rebuilding every condition onto the
 * same AdmTop object. SetInfoAsync then commits the changes. Both directions switch over the same
 * five condition types: on reading, any other type becomes a placeholder condition, while on
 * writing it throws NotSupportedException.
 */
using Autofac.Features.Indexed;
using Newtonsoft.Json.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common.Configuration.Conditions;
using Daldalio.Adaxes.Web.Common.Configuration.WebUISelection;
using Daldalio.Adaxes.Web.Common.Core;
using Daldalio.Adaxes.Web.Common.Directory;
using Daldalio.Adaxes.Web.Common.Utils.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Daldalio.Adaxes.Web.Core.OperationExecution;

namespace Daldalio.Adaxes.Web.Common.Configuration
{
    /// <summary>
    /// Represents a wrapper for the AdmWebUICommonSignInConfiguration object.
    /// </summary>
    public class AdmWebUICommonSignInConfigurationWrapper : AdmWebUIConfigurationWrapper, IAdmWebUICommonSignInConfigurationWrapper
    {
        #region Protected methods
        /// <inheritdoc />
        protected void WriteConfigurationParameters(CommonSignInConfigurationParameters parameters)
        {
            // The base parameters are written first, and the sign-in sections below then modify
            // the same AdmTop object. A null argument reaches this base call before the check
            // below runs.
            base.WriteConfigurationParameters(parameters);

            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // AdmTop must implement the sign-in configuration interface. If it is another kind of
            // object, this cast throws InvalidCastException.
            IAdmWebUICommonSignInConfiguration admConfiguration = (IAdmWebUICommonSignInConfiguration)AdmTop;
            // Each section writer returns without touching ADSI when its section is null, so a
            // modification can carry only the sections it means to change.
            WritePasswordSelfServiceSettings(admConfiguration, parameters);
            WriteSignInTargetWebUISelectionSettings(admConfiguration, parameters);
        }

        /// <summary>
        /// Writes the 'Sign-In target WebUI selection' settings.
        /// </summary>
        private void WriteSignInTargetWebUISelectionSettings(IAdmWebUICommonSignInConfiguration admConfiguration, CommonSignInConfigurationParameters parameters)
        {
            SignInTargetWebUISelectionSettings settings = parameters.SignInTargetWebUISelectionSettings;

            // A null section means no change: the stored selection settings keep their current
            // values.
            if (settings == null)
            {
                return;
            }

            // The settings object is fetched from the configuration and edited property by
            // property. It is then assigned back to the configuration at the end of this method.
            IAdmWebUISignInTargetWebUISelectionSettings admSettings = admConfiguration.SignInTargetWebUISelectionSettings;
            admSettings.SelectionType = settings.SelectionType;

            IAdmWebUISignInTargetWebUIManualSelection admManualSelection = admSettings.ManualSelection;
            // ManualSelection and AutoSelection are dereferenced without checks, so a non-null
            // settings object must carry both of them.
            SignInTargetWebUIManualSelection manualSelection = settings.ManualSelection;
            // A null list is written as an empty array, so null clears the stored allowed list
            // instead of leaving it as it was.
            if (manualSelection.AllowedOnly == null)
            {
                admManualSelection.AllowedOnly = new string[0];
            }
            else
            {
                admManualSelection.AllowedOnly = manualSelection.AllowedOnly.ToArray();
            }

            // The denied list follows the same rule: null becomes an empty array, and anything
            // else is copied into a string array.
            if (manualSelection.DeniedOnly == null)
            {
                admManualSelection.DeniedOnly = new string[0];
            }
            else
            {
                admManualSelection.DeniedOnly = manualSelection.DeniedOnly.ToArray();
            }
            admManualSelection.AvailabilityOption = manualSelection.AvailabilityOption;
            admManualSelection.DefaultWebUITypeEnabled = manualSelection.DefaultWebUITypeEnabled;
            admManualSelection.DefaultWebUIType = manualSelection.DefaultWebUIType;
            admManualSelection.RememberSelectedWebUITypeEnabled = manualSelection.RememberSelectedWebUITypeEnabled;

            IAdmWebUISignInTargetWebUIAutoSelection admAutoSelection = admSettings.AutoSelection;
            SignInTargetWebUIAutoSelection autoSelection = settings.AutoSelection;

            // The auto-selection scalar fields are copied directly. The rules below are handled
            // separately because they need per-item conversion.
            admAutoSelection.AutoSelectionType = autoSelection.AutoSelectionType;
            admAutoSelection.WhenAutoSelectionFails = autoSelection.WhenAutoSelectionFails;
            admAutoSelection.AutoSelectionErrorMessage = autoSelection.AutoSelectionErrorMessage;

            IAdmWebUISignInTargetWebUISelectionRulesCollection admRules = admAutoSelection.Rules;
            // The stored rules are cleared first, so the written list replaces them completely, in
            // the order of autoSelection.Rules, instead of merging with them.
            admRules.Clear();
            for (int i = 0; i < autoSelection.Rules.Count; i++)
            {
                SignInTargetWebUISelectionRule rule = autoSelection.Rules[i];
                // Create only makes a rule object. It joins the collection through Add below,
                // after WriteRule has filled it in.
                var admRule = admRules.Create();
                // WriteRule either returns true or throws, so each rule is added unless one of its
                // conditions has an unsupported type. That exception aborts the write after
                // earlier rules were already added.
                if (WriteRule(admRule, rule))
                {
                    admRules.Add(admRule);
                }
            }

            // Assigning the edited settings back hands the modified object to the configuration
            // property.
            admConfiguration.SignInTargetWebUISelectionSettings = admSettings;
        }

        /// <summary>
        /// Writes the target WebUI rule.
        /// </summary>
        private bool WriteRule(IAdmWebUISignInTargetWebUISelectionRule admRule, SignInTargetWebUISelectionRule rule)
        {
            // Copies a web-side rule onto an ADSI rule: first the target WebUI type and the
            // logical operator, then every condition, rebuilt from scratch.
            admRule.WebUIType = rule.WebUIType;
            admRule.LogicalOperator = rule.LogicalOperator;
            IAdmWebUISignInConditionCollection admConditions = admRule.Conditions;
            // The existing conditions are cleared, so the rule ends up with exactly the web-side
            // conditions, in their original order.
            admConditions.Clear();
            for (int i = 0; i < rule.Conditions.Count; i++)
            {
                WebUISignInCondition condition = rule.Conditions[i];

                // The ADSI condition is created for the web-side ConditionType, so the interface
                // cast in the matching case succeeds. The web-side cast there throws
                // InvalidCastException if ConditionType disagrees with the condition's actual
                // class.
                IAdmWebUISignInCondition admCondition = admConditions.Create(condition.ConditionType);

                switch (condition.ConditionType)
                {
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_GROUP_MEMBER:
                        {
                            IAdmWebUISignInGroupMemberCondition admGroupMemberCondition = (IAdmWebUISignInGroupMemberCondition)admCondition;
                            var groupMemberCondition = (WebUISignInGroupMemberCondition)condition;

                            admGroupMemberCondition.IsOperator = groupMemberCondition.IsOperator;
                            admGroupMemberCondition.CheckDirectMembersOnly = groupMemberCondition.CheckDirectMembersOnly;
                            // AdsiConvert turns the directory object reference into an ADSI object
                            // reference. The business unit, user and location cases below convert
                            // the same way.
                            admGroupMemberCondition.Group = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(groupMemberCondition.Group);
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_BUSINESS_UNIT:
                        {
                            IAdmWebUISignInBusinessUnitCondition admBusinessUnitCondition = (IAdmWebUISignInBusinessUnitCondition)admCondition;
                            var bussinessUnitCondition = (WebUISignInBusinessUnitCondition)condition;

                            admBusinessUnitCondition.IsOperator = bussinessUnitCondition.IsOperator;
                            admBusinessUnitCondition.BusinessUnit = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(bussinessUnitCondition.BusinessUnit);
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_IS_USER:
                        {
                            IAdmWebUISignInIsUserCondition admIsUserCondition = (IAdmWebUISignInIsUserCondition)admCondition;
                            var isUserCondition = (WebUISignInIsUserCondition)condition;

                            admIsUserCondition.IsOperator = isUserCondition.IsOperator;
                            admIsUserCondition.User = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(isUserCondition.User);
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_LOCATION:
                        {
                            IAdmWebUISignInLocationCondition admLocationCondition = (IAdmWebUISignInLocationCondition)admCondition;
                            var locationCondition = (WebUISignInLocationCondition)condition;

                            admLocationCondition.IsOperator = locationCondition.IsOperator;
                            admLocationCondition.Container = (IAdmObjectReference)Context.AdsiConvert.ToAdmObjectReference(locationCondition.Container);
                            // OneLevel is carried over as is next to the container reference.
                            admLocationCondition.OneLevel = locationCondition.OneLevel;
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ATTR_COMPARE_VALUE:
                        {
                            IAdmWebUISignInAttrOperatorValueCondition admAttrValueCondition = (IAdmWebUISignInAttrOperatorValueCondition)admCondition;
                            var attrValueCondition = (WebUISignInAttrOperatorValueCondition)condition;
                            admAttrValueCondition.AttributeName = attrValueCondition.AttributeName;
                            admAttrValueCondition.ComparisonOperator = attrValueCondition.ComparisonOperator;
                            // A null value is skipped, so Value keeps whatever the freshly created
                            // condition holds. Otherwise, the value and its ADS type are both
                            // derived from ValueType, so the two halves of AdsPropertyValue agree.
                            if (attrValueCondition.Value != null)
                            {
                                // The conversion also receives the attribute name, so the same raw
                                // value can be converted differently for different attributes.
                                object adsiValue = Context.AdsiConvert.PropertyValueConverter.ToAdsiValue(attrValueCondition.AttributeName, attrValueCondition.ValueType, attrValueCondition.Value);
                                var type = Context.AdsiConvert.PropertyValueConverter.ToAdsType(attrValueCondition.ValueType);
                                admAttrValueCondition.Value = new AdsPropertyValue(adsiValue, type);
                            }
                            admAttrValueCondition.CaseSensitive = attrValueCondition.CaseSensitive;
                            break;
                        }
                    default:
                        {
                            // On writing, types outside the five handled here are rejected,
                            // whereas reading keeps them as placeholder conditions.
                            throw new NotSupportedException();
                        }
                }
                // The condition is added only after all of its type-specific properties are set.
                admConditions.Add(admCondition);
            }

            return true;
        }

        /// <summary>
        /// Writes the password self-service settings.
        /// </summary>
        private void WritePasswordSelfServiceSettings(IAdmWebUICommonSignInConfiguration admConfiguration, CommonSignInConfigurationParameters parameters)
        {
            // A null password self-service section is skipped, which leaves the stored flag
            // unchanged.
            PasswordSelfServiceSettings settings = parameters.PasswordSelfServiceSettings;

            if (settings == null)
            {
                return;
            }

            // The same fetch, edit and assign-back pattern as the selection settings, limited to
            // the forgot-password link flag.
            IAdmWebUIPasswordSelfServiceSettings admSettings = admConfiguration.PasswordSelfServiceSettings;
            admSettings.ForgotPasswordLinkEnabled = settings.ForgotPasswordLinkEnabled;
            admConfiguration.PasswordSelfServiceSettings = admSettings;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// All dependencies go to the base class. This wrapper keeps no state of its own beyond
        /// what the base holds.
        /// </summary>
        public AdmWebUICommonSignInConfigurationWrapper(IAdmTop admTop, AdmTopWrapperContext context,
            IEmbeddedTranslationProvider embeddedTranslationProvider,
            IEnumerable<IConfigurationConverter> configurationConverters) : base(admTop, context, embeddedTranslationProvider, configurationConverters)
        {
        }
        #endregion

        #region Public methods
        /// <inheritdoc />
        public CommonSignInConfiguration GetConfiguration()
        {
            // The configuration is read fresh from AdmTop on every call. The result bundles the
            // parameters, the translations and the ID of the built-in configuration it started
            // from.
            IAdmWebUICommonSignInConfiguration admConfiguration = (IAdmWebUICommonSignInConfiguration)this.AdmTop;
            // ReadConfigurationParameters is the override below, so the cast to the sign-in
            // parameter type matches what that override returns.
            var parameters = (CommonSignInConfigurationParameters)ReadConfigurationParameters();
            TranslationCollection translations = BuildTranslations();
            return new CommonSignInConfiguration(parameters, translations, admConfiguration.InitialBuiltInConfigurationId);
        }

        /// <inheritdoc />
        public Task<OperationResult> ModifyConfigurationAsync(CommonSignInConfigurationParameters modifications)
        {
            // The explicit null check here runs before WriteConfigurationParameters would pass the
            // argument to the base class.
            if (modifications == null)
            {
                throw new ArgumentNullException(nameof(modifications));
            }

            // This step only changes the in-memory ADSI object. Nothing is stored until
            // SetInfoAsync runs.
            WriteConfigurationParameters(modifications);

            // The returned task carries the OperationResult of committing the changes to AdmTop.
            return SetInfoAsync();
        }

        /// <inheritdoc />
        public bool IsConditionMet(WebUISignInCondition condition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException(nameof(condition));
            }

            // Only the condition's Id is passed to the test on AdmTop. Its other properties,
            // including any unsaved changes, play no part in the result.
            return ((IAdmWebUISignInConditionTest)AdmTop).IsConditionMet(condition.Id);
        }
        #endregion

        #region Protected methods
        /// <inheritdoc />
        protected override WebUIConfigurationParameters ReadConfigurationParameters()
        {
            // The cast relies on the base method returning the holder type created by
            // CreateConfigurationParametersHolder below.
            var parameters = (CommonSignInConfigurationParameters)base.ReadConfigurationParameters();

            IAdmWebUICommonSignInConfiguration admConfiguration = (IAdmWebUICommonSignInConfiguration)AdmTop;

            IAdmWebUIPasswordSelfServiceSettings admSettings = admConfiguration.PasswordSelfServiceSettings;
            // The password self-service section is read back as a single flag, the same one the
            // write path copies.
            parameters.PasswordSelfServiceSettings = new PasswordSelfServiceSettings(admSettings.ForgotPasswordLinkEnabled);
            // The selection settings are rebuilt from ADSI, with their rules and conditions
            // converted to web-side objects.
            parameters.SignInTargetWebUISelectionSettings = CreateSignInTargetWebUISelectionSettings(admConfiguration.SignInTargetWebUISelectionSettings);

            return parameters;
        }

        /// <inheritdoc />
        protected override WebUIConfigurationParameters CreateConfigurationParametersHolder()
        {
            // Supplies the sign-in-specific parameter type so the base class fills a holder that
            // the casts in this class can accept.
            return new CommonSignInConfigurationParameters();
        }

        /// <inheritdoc />
        protected override bool IsResourceItemUsedByConfiguration(string resourceKey)
        {
            // A null or empty key throws before any prefix test runs.
            ExceptionHelper.ThrowIfNullOrEmpty(resourceKey, nameof(resourceKey));

            // Returns true when the key starts with one of five prefixes: "SignIn.Title" gives
            // true and "Admin.Title" gives false. Only the first two tests use ordinal comparison;
            // the other three call the overload that compares with the current culture.
            return resourceKey.StartsWith("Common.", StringComparison.Ordinal)
                || resourceKey.StartsWith("SignIn.", StringComparison.Ordinal)
                || resourceKey.StartsWith("Support.")
                || resourceKey.StartsWith("Pss.")
                || resourceKey.StartsWith("Configuration.");
        }
        #endregion

        #region Public properties
        /// <inheritdoc />
        public override WebUIConfigurationType ConfigurationType
        {
            // Marks this wrapper as handling the common sign-in page configuration.
            get { return WebUIConfigurationType.CommonSignInPage; }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Converts one ADSI rule into a web-side rule and always returns a new object. Each
        /// condition keeps its Id, and any unknown type becomes a placeholder, so the condition
        /// count and order match ADSI.
        /// </summary>
        private SignInTargetWebUISelectionRule CreateTargetWebUISelectionRule(IAdmWebUISignInTargetWebUISelectionRule admSettings)
        {
            ADM_LOGICALOPERATION_ENUM admLogicalOperator = admSettings.LogicalOperator;

            var conditions = new List<WebUISignInCondition>();
            IAdmWebUISignInConditionCollection admConditions = admSettings.Conditions;
            int countConditions = admConditions.Count;
            for (int i = 0; i < countConditions; i++)
            {
                // Items are fetched by index from 0 to Count - 1, so the conditions keep their
                // stored order.
                IAdmWebUISignInCondition admCondition = admConditions.GetItem(i);

                switch (admCondition.ConditionType)
                {
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_GROUP_MEMBER:
                        {
                            IAdmWebUISignInGroupMemberCondition admGroupMemberCondition = (IAdmWebUISignInGroupMemberCondition)admCondition;
                            // The ADSI group reference is converted back to a directory object
                            // reference. The business unit, user and location cases do the same
                            // for their references.
                            conditions.Add(new WebUISignInGroupMemberCondition(
                                    admGroupMemberCondition.Id,
                                    admGroupMemberCondition.IsOperator,
                                    admGroupMemberCondition.CheckDirectMembersOnly,
                                    Context.AdsiConvert.ToDirectoryObjectReference(admGroupMemberCondition.Group)));
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_BUSINESS_UNIT:
                        {
                            IAdmWebUISignInBusinessUnitCondition admBusinessUnitCondition = (IAdmWebUISignInBusinessUnitCondition)admCondition;
                            conditions.Add(new WebUISignInBusinessUnitCondition(
                                    admBusinessUnitCondition.Id,
                                    admBusinessUnitCondition.IsOperator,
                                    Context.AdsiConvert.ToDirectoryObjectReference(admBusinessUnitCondition.BusinessUnit)));
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_IS_USER:
                        {
                            IAdmWebUISignInIsUserCondition admIsUserCondition = (IAdmWebUISignInIsUserCondition)admCondition;
                            conditions.Add(new WebUISignInIsUserCondition(
                                    admIsUserCondition.Id,
                                    admIsUserCondition.IsOperator,
                                    Context.AdsiConvert.ToDirectoryObjectReference(admIsUserCondition.User)));
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_LOCATION:
                        {
                            IAdmWebUISignInLocationCondition admLocationCondition = (IAdmWebUISignInLocationCondition)admCondition;
                            conditions.Add(new WebUISignInLocationCondition(
                                    admLocationCondition.Id,
                                    admLocationCondition.IsOperator,
                                    Context.AdsiConvert.ToDirectoryObjectReference(admLocationCondition.Container),
                                    admLocationCondition.OneLevel));
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ATTR_COMPARE_VALUE:
                        {
                            IAdmWebUISignInAttrOperatorValueCondition admAttrValueCondition = (IAdmWebUISignInAttrOperatorValueCondition)admCondition;
                            // Attribute-value conditions go through a helper that tolerates stored
                            // values that cannot be read.
                            WebUISignInAttrOperatorValueCondition condition = SignInTargetWebUISelectionAttrValueCondition(admAttrValueCondition);
                            conditions.Add(condition);
                            break;
                        }
                    default:
                        {
                            // The placeholder keeps only the Id. The condition therefore stays in
                            // the list and can still be identified, for example by IsConditionMet.
                            conditions.Add(new WebUISignInUnknownCondition(admCondition.Id));
                            break;
                        }
                }
            }

            // The conditions list becomes an array, in the order the ADSI collection returned.
            return new SignInTargetWebUISelectionRule(
                admSettings.WebUIType,
                admLogicalOperator,
                conditions.ToArray());
        }

        /// <summary>
        /// Builds the web-side attribute comparison condition. When no value is stored, or
        /// extracting it fails, both the value and its type fall back to null and Unknown.
        /// </summary>
        private WebUISignInAttrOperatorValueCondition SignInTargetWebUISelectionAttrValueCondition(IAdmWebUISignInAttrOperatorValueCondition admCondition)
        {
            string attributeName = admCondition.AttributeName;
            IADsPropertyValue admValue = admCondition.Value;
            // These defaults stand when ADSI holds no value, so an empty condition reads back as
            // type Unknown with a null value.
            DirectoryPropertyType propertyType = DirectoryPropertyType.Unknown;
            object value = null;
            if (admValue != null)
            {
                // The type is set before the try block, so the catch must reset it. Otherwise a
                // known type would be paired with a null value.
                propertyType = Context.AdsiConvert.PropertyValueConverter.FromAdsType(admValue.ADsType);
                try
                {
                    // The raw value is extracted and then converted according to the attribute
                    // name and its ADS type. This mirrors the ToAdsiValue call on the write path.
                    value = Context.AdsiConvert.PropertyValueConverter.FromAdsiValue(
                        attributeName,
                        admValue.ADsType,
                        AdsPropertyValue.ExtractValue(admValue));
                }
                catch (System.Exception)
                {
                    // There is a problem in ADSI, property value may not be returned if it became disabled (e.g. ipPhone for business unit)
                    // In this case ExtractValue() method raises an exception.
                    propertyType = DirectoryPropertyType.Unknown;
                    value = null;
                }
            }

            // The comparison operator and the case-sensitivity flag are copied as they are,
            // whatever the outcome of reading the value.
            return new WebUISignInAttrOperatorValueCondition(
                    admCondition.Id,
                    attributeName,
                    admCondition.ComparisonOperator,
                    value,
                    propertyType,
                    admCondition.CaseSensitive);
        }

        /// <summary>
        /// Builds the web-side selection settings: the manual part straight from ADSI properties,
        /// the auto part from its rules converted one by one.
        /// </summary>
        private SignInTargetWebUISelectionSettings CreateSignInTargetWebUISelectionSettings(IAdmWebUISignInTargetWebUISelectionSettings admSettings)
        {
            IAdmWebUISignInTargetWebUIManualSelection admManualSelection = admSettings.ManualSelection;
            // The AllowedOnly and DeniedOnly values from ADSI are passed to the constructor as
            // they are.
            var manualSelection = new SignInTargetWebUIManualSelection(
                    admManualSelection.AvailabilityOption,
                    admManualSelection.AllowedOnly,
                    admManualSelection.DeniedOnly,
                    admManualSelection.DefaultWebUITypeEnabled,
                    admManualSelection.DefaultWebUIType,
                    admManualSelection.RememberSelectedWebUITypeEnabled);

            var rules = new List<SignInTargetWebUISelectionRule>();
            IAdmWebUISignInTargetWebUIAutoSelection admAutoSelection = admSettings.AutoSelection;
            IAdmWebUISignInTargetWebUISelectionRulesCollection admRules = admAutoSelection.Rules;
            int countRules = admRules.Count;
            // Rules are read by index in stored order, and each one goes through
            // CreateTargetWebUISelectionRule.
            for (int i = 0; i < countRules; i++)
            {
                SignInTargetWebUISelectionRule rule = CreateTargetWebUISelectionRule(admRules.GetItem(i));
                if (rule != null)
                {
                    rules.Add(rule);
                }
            }
            // The auto-selection object combines the converted rules with the failure behaviour
            // and the error message read from ADSI.
            var autoSelection = new SignInTargetWebUIAutoSelection(
                admAutoSelection.AutoSelectionType,
                rules.ToArray(),
                admAutoSelection.WhenAutoSelectionFails,
                admAutoSelection.AutoSelectionErrorMessage);

            // The three parts are combined; SelectionType comes from ADSI, as the write path
            // stores it.
            return new SignInTargetWebUISelectionSettings(admSettings.SelectionType, autoSelection, manualSelection);
        }
        #endregion
    }
}
