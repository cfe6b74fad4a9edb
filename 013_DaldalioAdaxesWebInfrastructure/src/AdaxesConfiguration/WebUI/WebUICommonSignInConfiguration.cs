/*
 * Converts the ADSI-level common sign-in Web interface configuration into the web layer's model
 * and writes that model back. On the read side, GetSnapshot calls ReadConfigurationParameters,
 * which lets the base fill a CommonSignInConfigurationParameters holder and then adds password
 * self-service settings and target Web interface selection settings converted from Adaptee. On the
 * write side, ModifyConfigurationAsync pushes parameters through WriteConfigurationParameters into
 * Adaptee's sub-objects and then calls SetInfoAsync(null), returning its task to the caller.
 * Selection-rule conditions are mapped by condition type in both directions. Password self-service
 * component settings are read or written only after a ping on the second settings interface
 * succeeds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.BusinessRules;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Base;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.Conditions;
using Daldalio.Adaxes.Interop.Adsi.Management.WebUI.WebUISelection;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Base;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.Conditions;
using Daldalio.Adaxes.Web.Core.AdaxesConfiguration.WebUI.WebUISelection;
using Daldalio.Adaxes.Web.Core.Common;
using Daldalio.Adaxes.Web.Core.Localization;
using Daldalio.Adaxes.Web.Core.OperationExecution;
using Daldalio.Adaxes.Web.Core.Utils.DI;
using Daldalio.Adaxes.Web.Infrastructure.Common;
using ADM_LOGICALOPERATION_ENUM = Daldalio.Adaxes.Interop.Adsi.BusinessRules.ADM_LOGICALOPERATION_ENUM;

namespace Daldalio.Adaxes.Web.Infrastructure.AdaxesConfiguration.WebUI
{
    /// <summary>
    /// Registered for dependency injection under IWebUICommonSignInConfiguration, so consumers
    /// resolve this class through that interface.
    /// </summary>
    [ServiceRegistration(typeof(IWebUICommonSignInConfiguration))]
    public class WebUICommonSignInConfiguration : WebUIConfiguration<IAdmWebUICommonSignInConfiguration>, IWebUICommonSignInConfiguration
    {
        /// <summary>
        /// Holds no state of its own; every dependency goes to the base, and later code reaches
        /// them through Adaptee and Context.
        /// </summary>
        public WebUICommonSignInConfiguration(
            IAdmTop admTop,
            AdmTopAdapterContext context,
            IEmbeddedTranslationProvider embeddedTranslationProvider,
            IConfigurationConverterFactory converterFactory)
            : base(admTop, context, embeddedTranslationProvider, converterFactory)
        {
        }

        #region IWebUICommonSignInConfiguration Members

        public PasswordSelfServiceSettings PasswordSelfServiceSettings
        {
            // Each get converts the current Adaptee values anew, so two reads return separate
            // objects, each reflecting Adaptee at the time of its call.
            get { return CreatePasswordSelfServiceSettings(Adaptee.PasswordSelfServiceSettings); }
        }

        public SignInTargetWebUISelectionSettings SignInTargetWebUISelectionSettings
        {
            // Like PasswordSelfServiceSettings, the result is rebuilt on every access and is not
            // cached.
            get { return CreateSignInTargetWebUISelectionSettings(Adaptee.SignInTargetWebUISelectionSettings); }
        }

        public CommonSignInConfigurationSnapshot GetSnapshot()
        {
            IAdmWebUICommonSignInConfiguration admConfiguration = Adaptee;

            // The cast relies on the base reader building its holder through
            // CreateConfigurationParametersHolder, which is overridden below to return
            // CommonSignInConfigurationParameters.
            var parameters = (CommonSignInConfigurationParameters)ReadConfigurationParameters();
            var translations = BuildTranslations();

            // The initial built-in configuration Id comes straight from the ADSI object and is not
            // carried in the parameters.
            return new CommonSignInConfigurationSnapshot(parameters, translations, admConfiguration.InitialBuiltInConfigurationId);
        }

        public Task<OperationResult> ModifyConfigurationAsync(CommonSignInConfigurationParameters modifications)
        {
            // Rejected before anything is written, so a null argument leaves Adaptee unchanged.
            if (modifications == null)
            {
                throw new ArgumentNullException("modifications");
            }

            // Writing only fills Adaptee's sub-objects; the SetInfoAsync call below is what this
            // method relies on to commit them.
            WriteConfigurationParameters(modifications);

            return SetInfoAsync(null);
        }

        public bool IsConditionMet(WebUISignInCondition condition)
        {
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }

            // Only the condition's Id is passed to the ADSI test. The rest of the condition object
            // is not consulted here, and the cast fails if Adaptee does not implement
            // IAdmWebUISignInConditionTest.
            return ((IAdmWebUISignInConditionTest)Adaptee).IsConditionMet(condition.Id);
        }

        #endregion

        #region IWebUIConfiguration Members

        public override WebUIConfigurationType ConfigurationType
        {
            get { return WebUIConfigurationType.CommonSignIn; }
        }

        #endregion

        #region IConfigurationSnapshotReader Members

        public override WebUIConfigurationSnapshot ReadSnapshot()
        {
            // Both snapshot entry points share GetSnapshot, so they return the same data.
            return GetSnapshot();
        }

        #endregion

        protected override WebUIConfigurationParameters ReadConfigurationParameters()
        {
            // The base fills the common fields first; the two sign-in specific groups are then
            // added on top of the same holder.
            var parameters = (CommonSignInConfigurationParameters)base.ReadConfigurationParameters();

            IAdmWebUICommonSignInConfiguration admConfiguration = Adaptee;

            parameters.PasswordSelfServiceSettings = CreatePasswordSelfServiceSettings(admConfiguration.PasswordSelfServiceSettings);
            parameters.SignInTargetWebUISelectionSettings = CreateSignInTargetWebUISelectionSettings(admConfiguration.SignInTargetWebUISelectionSettings);

            return parameters;
        }

        protected override WebUIConfigurationParameters CreateConfigurationParametersHolder()
        {
            // Supplies the concrete holder type that the casts in GetSnapshot and
            // ReadConfigurationParameters depend on.
            return new CommonSignInConfigurationParameters();
        }

        protected override bool IsResourceItemUsedByConfiguration(string resourceKey)
        {
            // A null or empty key is rejected by the helper before any prefix test runs.
            ExceptionHelper.ThrowIfNullOrEmpty(resourceKey, "resourceKey");

            // Ordinal, case-sensitive prefix match. For example, "SignIn.Title" and "Pss.Header"
            // match, but "signin.Title" and "Home.Title" do not.
            return resourceKey.StartsWith("Common.", StringComparison.Ordinal)
                || resourceKey.StartsWith("SignIn.", StringComparison.Ordinal)
                || resourceKey.StartsWith("Support.", StringComparison.Ordinal)
                || resourceKey.StartsWith("Pss.", StringComparison.Ordinal)
                || resourceKey.StartsWith("Configuration.", StringComparison.Ordinal)
                || resourceKey.StartsWith("ApprovalRequests.", StringComparison.Ordinal);
        }

        #region Convertion

        /// <summary>
        /// Builds one rule from its ADSI form. Conditions are read in collection order, each is
        /// cast to its typed interface by ConditionType, and directory references are converted
        /// through Context.AdsiConvert. The resulting array keeps the same order and count as the
        /// ADSI collection.
        /// </summary>
        private SignInTargetWebUISelectionRule CreateTargetWebUISelectionRule(IAdmWebUISignInTargetWebUISelectionRule admSettings)
        {
            ADM_LOGICALOPERATION_ENUM operatorFromAdm = admSettings.LogicalOperator;

            var conditions = new System.Collections.Generic.List<WebUISignInCondition>();
            IAdmWebUISignInConditionCollection admConditions = admSettings.Conditions;
            // The count is read once, before the loop starts.
            for (int i = 0, count = admConditions.Count; i < count; ++i)
            {
                IAdmWebUISignInCondition admCondition = admConditions.GetItem(i);

                switch (admCondition.ConditionType)
                {
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_GROUP:
                        {
                            var typedAdmCondition = (IAdmWebUISignInGroupMemberCondition)admCondition;
                            conditions.Add(new WebUISignInGroupMemberCondition(
                                typedAdmCondition.Id,
                                typedAdmCondition.IsOperator,
                                typedAdmCondition.CheckDirectMembersOnly,
                                Context.AdsiConvert.ToDirectoryObjectReference(typedAdmCondition.Group)));
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_BU:
                        {
                            var typedAdmCondition = (IAdmWebUISignInBusinessUnitCondition)admCondition;
                            conditions.Add(new WebUISignInBusinessUnitCondition(
                                typedAdmCondition.Id,
                                typedAdmCondition.IsOperator,
                                Context.AdsiConvert.ToDirectoryObjectReference(typedAdmCondition.BusinessUnit)));
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_USER:
                        {
                            var typedAdmCondition = (IAdmWebUISignInIsUserCondition)admCondition;
                            conditions.Add(new WebUISignInIsUserCondition(
                                typedAdmCondition.Id,
                                typedAdmCondition.IsOperator,
                                Context.AdsiConvert.ToDirectoryObjectReference(typedAdmCondition.User)));
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_LOCATION:
                        {
                            var typedAdmCondition = (IAdmWebUISignInLocationCondition)admCondition;
                            conditions.Add(new WebUISignInLocationCondition(
                                typedAdmCondition.Id,
                                typedAdmCondition.IsOperator,
                                Context.AdsiConvert.ToDirectoryObjectReference(typedAdmCondition.Container),
                                typedAdmCondition.OneLevel));
                            break;
                        }
                    case ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ATTR:
                        {
                            var typedAdmCondition = (IAdmWebUISignInAttrOperatorValueCondition)admCondition;
                            // Attribute conditions need schema lookup and value conversion, so
                            // they are built by a separate method.
                            WebUISignInAttrOperatorValueCondition condition =
                                SignInTargetWebUISelectionAttrValueCondition(typedAdmCondition);

                            conditions.Add(condition);
                            break;
                        }
                    default:
                        // A type with no matching case keeps only its Id, so the rule's condition
                        // count and positions stay intact.
                        conditions.Add(new WebUISignInUnknownCondition(admCondition.Id));
                        break;
                }
            }

            // The logical operator and Web interface type are copied as-is from the ADSI rule.
            var ret = new SignInTargetWebUISelectionRule(admSettings.WebUIType, operatorFromAdm, conditions.ToArray());

            return ret;
        }

        
        /// <summary>
        /// Builds an attribute condition. It defaults to a String type with a null value. When an
        /// ADSI value exists, the type comes from the directory schema and the value is converted.
        /// Any exception during conversion resets both fields to the default, so one bad value does
        /// not break the whole read.
        /// </summary>
        private WebUISignInAttrOperatorValueCondition SignInTargetWebUISelectionAttrValueCondition(IAdmWebUISignInAttrOperatorValueCondition admCondition)
        {
            string propertyName = admCondition.AttributeName;
            IADsPropertyValue admValue = admCondition.Value;
            DirectoryPropertyType valueType = DirectoryPropertyType.String;
            object value = null;
            if (admValue != null)
            {
                // The schema lookup sits outside the try block, so an exception here propagates to
                // the caller.
                valueType = Context.DirectorySchema.GetPropertyType(propertyName);
                try
                {
                    // ExtractValue pulls the raw value from the ADSI property value, and
                    // PropertyValueConverter maps it to the web-layer form for this property name.
                    value = Context.PropertyValueConverter.FromAdsiValue(propertyName, AdsPropertyValue.ExtractValue(admValue, false));
                }
                catch(Exception)
                {
                    // Falls back to the same defaults as when no value is stored, so the caller
                    // sees a String condition with a null value.
                    valueType = DirectoryPropertyType.String;
                    value = null;
                }
            }

            var condition = new WebUISignInAttrOperatorValueCondition(
                admCondition.Id,
                propertyName,
                admCondition.ComparisonOperator,
                value,
                valueType,
                admCondition.CaseSensitive);

            return condition;
        }

        /// <summary>
        /// Reads the forgot-password flag in every case. The component settings are filled only
        /// when the object implements the second settings interface and the ping does not throw;
        /// otherwise they are null.
        /// </summary>
        private static PasswordSelfServiceSettings CreatePasswordSelfServiceSettings(IAdmWebUIPasswordSelfServiceSettings admSettings)
        {
            PasswordSelfServiceComponentSettings settingsWOWNG = null;
            var admSettings2 = admSettings as IAdmWebUIPasswordSelfServiceSettings2;
            if (admSettings2 != null)
            {
                bool isWOWNGAvailable = false;
                try
                {
                    // Used only as a probe: any exception means the component settings are treated
                    // as unavailable, and the exception is swallowed.
                    admSettings2.PingIAdmWebUIPasswordSelfServiceSettings2();
                    isWOWNGAvailable = true;
                }
                catch (Exception)
                {
                }

                if (isWOWNGAvailable)
                {
                    IAdmWebUIPasswordSelfServiceComponentSettings admComponentSettings = admSettings2.Settings;
                    IAdmWebUICustomMessage admCustomMessage = admComponentSettings.CustomMessage;

                    // A missing ADSI custom message becomes null rather than a disabled message.
                    CustomMessage customMessage = admCustomMessage != null
                        ? new CustomMessage(admCustomMessage.Enabled, admCustomMessage.Text)
                        : null;

                    settingsWOWNG = new PasswordSelfServiceComponentSettings(
                        admComponentSettings.IsGenerateLinkVisible,
                        admComponentSettings.IsSpelloutLinkVisible,
                        admComponentSettings.IsViewPasswordPolicyLinkVisible,
                        customMessage);
                }
            }

            return new PasswordSelfServiceSettings(admSettings.ForgotPasswordLinkEnabled, settingsWOWNG);
        }

        /// <summary>
        /// Copies the manual selection options field by field. Auto-selection rules are converted
        /// in order, and any null rule is left out. The selection type, auto settings and manual
        /// settings are then combined into one settings object.
        /// </summary>
        private SignInTargetWebUISelectionSettings CreateSignInTargetWebUISelectionSettings(IAdmWebUISignInTargetWebUISelectionSettings admSettings)
        {
            IAdmWebUISignInTargetWebUIManualSelection admManualSelectionSettings = admSettings.ManualSelection;
            var manualSelectionSettings = new SignInTargetWebUIManualSelection(
                admManualSelectionSettings.AvailabilityOption,
                admManualSelectionSettings.AllowedOnly,
                admManualSelectionSettings.DeniedOnly,
                admManualSelectionSettings.DefaultWebUITypeEnabled,
                admManualSelectionSettings.DefaultWebUIType,
                admManualSelectionSettings.RememberSelectedWebUITypeEnabled);

            var rules = new System.Collections.Generic.List<SignInTargetWebUISelectionRule>();
            IAdmWebUISignInTargetWebUIAutoSelection admAutoSelectionSettings = admSettings.AutoSelection;
            {
                // Rules are read by index with the count taken once, matching the condition loop
                // in CreateTargetWebUISelectionRule.
                IAdmWebUISignInTargetWebUISelectionRulesCollection admRules = admAutoSelectionSettings.Rules;
                for (int i = 0, count = admRules.Count; i < count; ++i)
                {
                    SignInTargetWebUISelectionRule rule = CreateTargetWebUISelectionRule(admRules.GetItem(i));
                    if (rule != null)
                    {
                        rules.Add(rule);
                    }
                }
            }

            // The failure behaviour and error message are copied unchanged from the ADSI
            // auto-selection object.
            var autoSelectionSettings = new SignInTargetWebUIAutoSelection(
                admAutoSelectionSettings.AutoSelectionType,
                rules.ToArray(),
                admAutoSelectionSettings.WhenAutoSelectionFails,
                admAutoSelectionSettings.AutoSelectionErrorMessage);

            // The selection type on the outer settings object decides how the auto and manual
            // parts are used; both parts are always populated here.
            var settings = new SignInTargetWebUISelectionSettings(admSettings.SelectionType, autoSelectionSettings, manualSelectionSettings);

            return settings;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Base parameters are written first. The password self-service and selection settings
        /// follow, in that order, each skipped when its settings object is null.
        /// </summary>
        protected void WriteConfigurationParameters(CommonSignInConfigurationParameters parameters)
        {
            base.WriteConfigurationParameters(parameters);

            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            // Both writers receive the same Adaptee instance, so each edits and reassigns its own
            // sub-object on it.
            IAdmWebUICommonSignInConfiguration admConfiguration = Adaptee;

            WritePasswordSelfServiceSettings(admConfiguration, parameters);
            WriteSignInTargetWebUISelectionSettings(admConfiguration, parameters);
        }

        /// <summary>
        /// Overwrites the ADSI selection settings from the parameters: manual options, auto
        /// options, and a full rebuild of the rule list. It ends by assigning the edited object
        /// back to the configuration property.
        /// </summary>
        private void WriteSignInTargetWebUISelectionSettings(
            IAdmWebUICommonSignInConfiguration admConfiguration,
            CommonSignInConfigurationParameters parameters)
        {
            SignInTargetWebUISelectionSettings parameterSettings = parameters.SignInTargetWebUISelectionSettings;
            // Null means "leave unchanged", so the stored selection settings keep their current
            // values.
            if (parameterSettings == null)
            {
                return;
            }

            IAdmWebUISignInTargetWebUISelectionSettings admSettings = admConfiguration.SignInTargetWebUISelectionSettings;
            admSettings.SelectionType = parameterSettings.SelectionType;
            
            IAdmWebUISignInTargetWebUIManualSelection admManual = admSettings.ManualSelection;
            SignInTargetWebUIManualSelection manual = parameterSettings.ManualSelection;
            // A null list is written as an empty array, which clears it rather than leaving the
            // old entries. For example, null becomes {}, and ["A","B"] is copied as ["A","B"].
            if (manual.AllowedOnly == null)
            {
                admManual.AllowedOnly = new string[] { };
            }
            else
            {
                admManual.AllowedOnly = manual.AllowedOnly.ToArray();
            }

            // The denied list follows the same rule as the allowed list: null becomes an empty
            // array.
            if (manual.DeniedOnly == null)
            {
                admManual.DeniedOnly = new string[] { };
            }
            else
            {
                admManual.DeniedOnly = manual.DeniedOnly.ToArray();
            }

            admManual.AvailabilityOption = manual.AvailabilityOption;
            admManual.DefaultWebUITypeEnabled = manual.DefaultWebUITypeEnabled;
            admManual.DefaultWebUIType = manual.DefaultWebUIType;
            admManual.RememberSelectedWebUITypeEnabled = manual.RememberSelectedWebUITypeEnabled;

            IAdmWebUISignInTargetWebUIAutoSelection admAuto = admSettings.AutoSelection;
            SignInTargetWebUIAutoSelection auto = parameterSettings.AutoSelection;
            admAuto.AutoSelectionType = auto.AutoSelectionType;
            admAuto.WhenAutoSelectionFails = auto.WhenAutoSelectionFails;
            admAuto.AutoSelectionErrorMessage = auto.AutoSelectionErrorMessage;
            IAdmWebUISignInTargetWebUISelectionRulesCollection admRules = admAuto.Rules;
            // Existing rules are dropped, and the list is rebuilt in the order of auto.Rules. A
            // rule created with Create is added only after WriteRule has filled it in.
            admRules.Clear();
            for (int i = 0; i < auto.Rules.Count; ++i)
            {
                SignInTargetWebUISelectionRule rule = auto.Rules[i];
                IAdmWebUISignInTargetWebUISelectionRule admRule = admRules.Create();

                // WriteRule returns true whenever it finishes; an unsupported condition type
                // throws out of this loop instead.
                if (WriteRule(admRule, rule))
                {
                    admRules.Add(admRule);
                }
            }

            // The edited settings object is assigned back to the configuration after all of its
            // parts have been changed.
            admConfiguration.SignInTargetWebUISelectionSettings = admSettings;
        }

        /// <summary>
        /// Fills one ADSI rule from the web model. It sets the Web interface type and logical
        /// operator, clears the conditions, then creates, fills and adds one ADSI condition per
        /// source condition in order. Unlike the reader, there is no fallback for unknown types:
        /// they raise NotSupportedException. Any conditions already added by that point stay in the
        /// cleared collection.
        /// </summary>
        private bool WriteRule(IAdmWebUISignInTargetWebUISelectionRule admRule, SignInTargetWebUISelectionRule rule)
        {
            admRule.WebUIType = rule.WebUIType;
            admRule.LogicalOperator = rule.LogicalOperator;
            IAdmWebUISignInConditionCollection admConditions = admRule.Conditions;
            admConditions.Clear();
            for (int i = 0; i < rule.Conditions.Count; ++i)
            {
                WebUISignInCondition condition = rule.Conditions[i];
                // The ADSI condition is created for the source's ConditionType, so each cast in
                // the branches below matches the object Create returned.
                IAdmWebUISignInCondition admCondition = admConditions.Create(condition.ConditionType);
                if (condition.ConditionType == ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_GROUP)
                {
                    var typedAdmCondition = (IAdmWebUISignInGroupMemberCondition)admCondition;
                    var typedCondition = (WebUISignInGroupMemberCondition)condition;

                    typedAdmCondition.IsOperator = typedCondition.IsOperator;
                    typedAdmCondition.CheckDirectMembersOnly = typedCondition.CheckDirectMembersOnly;
                    // Object references go back through Context.AdsiConvert, mirroring
                    // ToDirectoryObjectReference on the read side.
                    typedAdmCondition.Group = Context.AdsiConvert.ToAdmObjectReference(typedCondition.Group);
                }
                else if (condition.ConditionType == ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_BU)
                {
                    var typedAdmCondition = (IAdmWebUISignInBusinessUnitCondition)admCondition;
                    var typedCondition = (WebUISignInBusinessUnitCondition)condition;

                    typedAdmCondition.IsOperator = typedCondition.IsOperator;
                    typedAdmCondition.BusinessUnit = Context.AdsiConvert.ToAdmObjectReference(typedCondition.BusinessUnit);
                }
                else if (condition.ConditionType == ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_USER)
                {
                    var typedAdmCondition = (IAdmWebUISignInIsUserCondition)admCondition;
                    var typedCondition = (WebUISignInIsUserCondition)condition;

                    typedAdmCondition.IsOperator = typedCondition.IsOperator;
                    typedAdmCondition.User = Context.AdsiConvert.ToAdmObjectReference(typedCondition.User);
                }
                else if (condition.ConditionType == ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_LOCATION)
                {
                    var typedAdmCondition = (IAdmWebUISignInLocationCondition)admCondition;
                    var typedCondition = (WebUISignInLocationCondition)condition;

                    typedAdmCondition.IsOperator = typedCondition.IsOperator;
                    typedAdmCondition.Container = Context.AdsiConvert.ToAdmObjectReference(typedCondition.Container);
                    typedAdmCondition.OneLevel = typedCondition.OneLevel;
                }
                else if (condition.ConditionType == ADM_WEBUI_CONDITIONTYPE_ENUM.ADM_WEBUI_CONDITIONTYPE_ATTR)
                {
                    var typedAdmCondition = (IAdmWebUISignInAttrOperatorValueCondition)admCondition;
                    var typedCondition = (WebUISignInAttrOperatorValueCondition)condition;
                    typedAdmCondition.AttributeName = typedCondition.AttributeName;
                    typedAdmCondition.ComparisonOperator = typedCondition.ComparisonOperator;
                    // When the value is null, Value is not assigned, so the freshly created
                    // condition keeps whatever default Create gave it.
                    if (typedCondition.Value != null)
                    {
                        // The value and its ADSI type are both derived from ValueType, so the
                        // stored value and its declared type stay consistent. For instance, a
                        // String ValueType yields a string-typed AdsPropertyValue.
                        object valueFromUi = Context.PropertyValueConverter.ToAdsiValue(typedCondition.ValueType, typedCondition.Value, null);
                        ADSTYPEENUM valueAdsType = Context.AdsiConvert.ToAdsType(typedCondition.ValueType);

                        typedAdmCondition.Value = new AdsPropertyValue(valueFromUi, valueAdsType);
                    }
                    typedAdmCondition.CaseSensitive = typedCondition.CaseSensitive;
                }
                else
                {
                    // Reached for any condition type outside the five mapped ones, including
                    // conditions read back as WebUISignInUnknownCondition.
                    throw new NotSupportedException();
                }

                // Added only after its fields are set, which keeps the order of rule.Conditions.
                admConditions.Add(admCondition);
            }

            return true;
        }

        /// <summary>
        /// Writes the forgot-password flag whenever settings are supplied. It then probes the
        /// second interface the same way the reader does, and copies the component settings only if
        /// the probe succeeds. A null PasswordSelfServiceSettings leaves the stored values
        /// untouched.
        /// </summary>
        private static void WritePasswordSelfServiceSettings(
            IAdmWebUICommonSignInConfiguration admConfiguration,
            CommonSignInConfigurationParameters parameters)
        {
            PasswordSelfServiceSettings parameterSettings = parameters.PasswordSelfServiceSettings;
            if (parameterSettings == null)
            {
                return;
            }

            IAdmWebUIPasswordSelfServiceSettings admSettings = admConfiguration.PasswordSelfServiceSettings;
            
            admSettings.ForgotPasswordLinkEnabled = parameterSettings.ForgotPasswordLinkEnabled;

            // This is a direct cast, unlike the as-cast in the reader, so an object without the
            // second interface raises InvalidCastException here.
            var admSettings2 = (IAdmWebUIPasswordSelfServiceSettings2)admSettings;
            bool isWOWNGAvailable = false;
            try
            { 
                // Any exception from the ping is swallowed and simply skips the component-settings
                // block below.
                admSettings2.PingIAdmWebUIPasswordSelfServiceSettings2();
                isWOWNGAvailable = true;
            }
            catch(Exception)
            {
            }

            if (isWOWNGAvailable)
            {
                // Once the ping succeeds, Settings is dereferenced; its CustomMessage is written
                // only when present. The caller must supply Settings whenever
                // PasswordSelfServiceSettings is non-null.
                PasswordSelfServiceComponentSettings parameterSettingsWOWNG = parameterSettings.Settings;
                IAdmWebUIPasswordSelfServiceComponentSettings admSettingsWOWNG = admSettings2.Settings;
                admSettingsWOWNG.IsGenerateLinkVisible = parameterSettingsWOWNG.IsGenerateLinkVisible;
                admSettingsWOWNG.IsSpelloutLinkVisible = parameterSettingsWOWNG.IsSpelloutLinkVisible;
                admSettingsWOWNG.IsViewPasswordPolicyLinkVisible = parameterSettingsWOWNG.IsViewPasswordPolicyLinkVisible;
                CustomMessage pwSsCustomMessage = parameterSettingsWOWNG.CustomMessage;
                if (pwSsCustomMessage != null)
                {
                    IAdmWebUICustomMessage admChangePasswordCustomMessage = admSettingsWOWNG.CustomMessage;
                    admChangePasswordCustomMessage.Enabled = pwSsCustomMessage.Enabled;
                    admChangePasswordCustomMessage.Text = pwSsCustomMessage.Text;
                    // The custom message, when present, and then the component settings are
                    // assigned back to their parents after being changed.
                    admSettingsWOWNG.CustomMessage = admChangePasswordCustomMessage;
                }
                admSettings2.Settings = admSettingsWOWNG;
            }

            // The edited settings object is assigned back to the configuration, whether or not the
            // component settings were written.
            admConfiguration.PasswordSelfServiceSettings = admSettings;
        }

        #endregion
    }
}
