/*
 * Fills in and checks the pending property list of a create or set-properties action against the
 * property pattern items loaded for the command's target object. The constructor loads the items
 * and lets a class-specific preprocessor adjust them in place for groups and users. Apply can then
 * generate default values and afterwards check requirements and constraints, so the checks see any
 * generated values. Default generation first appends a default suffix to a UPN that has none, then
 * a ValueGenerator builds value templates, resolves their value references through a context that
 * reads the pending list before the stored object, and writes the results back as update entries,
 * logging invalid or circular references as warnings. A failed check does not throw; it marks the
 * command failed with no continue and adds an error entry to its execution log.
 */
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.PropertyPatterns;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.CommandPipeline;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Remoting;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Utils.ValueReferences;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Daldalio.Adaxes.Interop.Adsi.PropertyPatterns;

namespace Daldalio.Adaxes.PropertyPatterns
{
    /// <summary>
    /// Applies property patterns correspondent to property manipulations to an object.
    /// </summary>
    internal class PropertyPatternApplier
    {
        /// <summary>
        /// Adjusts the loaded pattern items in place for one object class before any generation or
        /// checking runs; Create picks the subclass and the applier's constructor calls Do once.
        /// </summary>
        private abstract class ItemPreprocessor
        {
            private readonly DirectoryType directoryType;

            public abstract void Do(IDictionary<string, PropertyPatternItem> items);

            protected ItemPreprocessor(DirectoryType directoryType)
            {
                this.directoryType = directoryType;
            }

            protected DirectoryType DirectoryType => directoryType;

            /// <summary>
            /// Returns null when either argument is null or when the class is none of group, user
            /// or inetOrgPerson, compared case-insensitively; the constructor calls Do through a
            /// null-conditional, so in that case the items stay as loaded.
            /// </summary>
            public static ItemPreprocessor Create(IAdmObject obj, IAdmSetPropertiesAction action)
            {
                if (obj == null || action == null)
                    return null;

                DirectoryType directoryType = obj.DirectoryType;
                string objectClassName = obj.Class;

                // For groups, the Azure group type is read from the action's pending property list
                // under adm-AzureGroupType, with Unknown passed as the fallback, so a group whose
                // type isn't in the list gets no Azure-specific adjustment.
                return
                    objectClassName.Equals("group", StringComparison.OrdinalIgnoreCase) ?
                        new GroupItemPreprocessor(
                            AdsiHelper.GetAttributeValue(
                                action.PropertyList,
                                "adm-AzureGroupType",
                                AzureADGroupType.Unknown),
                            directoryType)
                        :
                    objectClassName.Equals("user", StringComparison.OrdinalIgnoreCase) ||
                    objectClassName.Equals("inetOrgPerson", StringComparison.OrdinalIgnoreCase) ?
                        new UserItemPreprocessor(directoryType)
                        :
                        (ItemPreprocessor)null;
            }
        }

        private class GroupItemPreprocessor : ItemPreprocessor
        {
            private readonly AzureADGroupType azureGroupType;

            public GroupItemPreprocessor(AzureADGroupType azureGroupType, DirectoryType directoryType) : base(directoryType)
            {
                this.azureGroupType = azureGroupType;
            }

            /// <summary>
            /// Acts only on Azure AD groups of a known type. The visibility default is reset for
            /// every type except Microsoft365, the allowExternalSenders default for every type
            /// except Distribution and Microsoft365, and for Microsoft365 a mailNickname default is
            /// enabled for both create and edit. For example, a Distribution group keeps its
            /// allowExternalSenders default but loses its visibility default.
            /// </summary>
            public override void Do(IDictionary<string, PropertyPatternItem> items)
            {
                if (DirectoryType == DirectoryType.AzureAD
                    && azureGroupType != AzureADGroupType.Unknown)
                {
                    PropertyPatternItem item;

                    if (items.TryGetValue("visibility", out item)
                        && item.DefaultValue != null
                        && azureGroupType != AzureADGroupType.Microsoft365)
                    {
                        item.ResetDefaultValue();
                    }

                    if (items.TryGetValue("allowExternalSenders", out item)
                        && item.DefaultValue != null
                        && azureGroupType != AzureADGroupType.Distribution
                        && azureGroupType != AzureADGroupType.Microsoft365
                        )
                    {
                        item.ResetDefaultValue();
                    }

                    if (items.TryGetValue("mailNickname", out item)
                        && item.DefaultValue != null
                        && azureGroupType == AzureADGroupType.Microsoft365)
                    {
                        // Setting both flags makes the create generator take mailNickname into its
                        // templates and lets the edit generator put it in its dependency map,
                        // since each generator tests only its own flag.
                        item.GenerateDefaultValueDuringCreating = true;
                        item.GenerateDefaultValueDuringEditing = true;
                    }
                }
            }
        }

        private class UserItemPreprocessor : ItemPreprocessor
        {
            public UserItemPreprocessor(DirectoryType directoryType) : base(directoryType)
            {
            }

            /// <summary>
            /// Enables mailNickname generation only for Azure AD users, but clears the required
            /// flag of the three adm-O365 account properties for every directory type, so
            /// CheckPropertyRequirement returns early for them.
            /// </summary>
            public override void Do(IDictionary<string, PropertyPatternItem> items)
            {
                PropertyPatternItem item;

                if (DirectoryType == DirectoryType.AzureAD
                    && items.TryGetValue("mailNickname", out item)
                    && item.DefaultValue != null)
                {
                    item.GenerateDefaultValueDuringCreating = true;
                    item.GenerateDefaultValueDuringEditing = true;
                }

                if (items.TryGetValue("adm-O365AccountLocation", out item)
                    && item.IsPropertyRequired)
                {
                    item.IsPropertyRequired = false;
                }

                if (items.TryGetValue("adm-O365AccountLicenses", out item)
                    && item.IsPropertyRequired)
                {
                    item.IsPropertyRequired = false;
                }

                if (items.TryGetValue("adm-O365AccountBlocked", out item)
                    && item.IsPropertyRequired)
                {
                    item.IsPropertyRequired = false;
                }
            }
        }

        /// <summary>
        /// Value source used while resolving value references: values pending in the action take
        /// precedence over what the target object holds, so a generated default can refer to a
        /// value set in the same action.
        /// </summary>
        private class PropertyListAndAdmObjectRetriever : AdmObjectPropertyValueRetriever
        {
            private readonly IADsPropertyList propertyList;

            public PropertyListAndAdmObjectRetriever(IADsPropertyList propertyList, IAdmObject targetObject)
                : base(targetObject)
            {
                this.propertyList = propertyList;
            }

            /// <summary>
            /// An entry that is absent, or whose operation is delete or clear, falls through to the
            /// base retriever built on the target object. For example, if the action clears a
            /// property that a pattern refers to, the reference resolves through the base retriever
            /// instead of through the clear entry.
            /// </summary>
            public override object[] GetPropertyValues(string propertyName)
            {
                if (AdmPropertyList.IsEntryInCache(propertyList, propertyName))
                {
                    IADsPropertyEntry entry = (IADsPropertyEntry)propertyList.Item(propertyName);

                    if (entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE
                        && entry.ControlCode != ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                    {
                        return AdsPropertyEntry.ExtractRawValues<object>(entry, false);
                    }
                }

                return base.GetPropertyValues(propertyName);
            }
        }

        /// <summary>
        /// Builds default values for one action. Subclasses only decide which properties get
        /// templates; GenerateDefaultValues resolves, filters, writes and reports. The private
        /// constructor limits subclasses to the nested ones, and Create chooses between them.
        /// </summary>
        private abstract class ValueGenerator
        {
            private class CreateObjectActionValueGenerator : ValueGenerator
            {
                public CreateObjectActionValueGenerator(ICommand command, IAdmSetPropertiesAction action, Dictionary<string, PropertyPatternItem> items)
                    : base(command, action, items)
                {
                }

                /// <summary>
                /// Takes every item that has a default, is flagged for generation on create, isn't
                /// ignored and isn't already modified by the action. Each template is a one-element
                /// array holding the raw default, with its references still unresolved.
                /// </summary>
                protected override IDictionary<string, object[]> CreateValueTemplates()
                {
                    Dictionary<string, object[]> result = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);

                    foreach(var item in items)
                    {
                        if (item.Value.DefaultValue != null
                            && item.Value.GenerateDefaultValueDuringCreating
                            && !ignoreValueGenerationProperties.Contains(item.Key)
                            && !IsPropertyBeingModified(item.Key))
                        {
                            // The ignore set is always empty here, because only the set-properties
                            // generator's constructor fills it.
                            result.Add(item.Key, new object[] { item.Value.DefaultValue });
                        }
                    }

                    return result;
                }
            }

            /// <summary>
            /// On edit, regenerates only defaults whose patterns refer, directly or through other
            /// generated defaults, to a property the action changes.
            /// </summary>
            private class SetPropertiesActionValueGenerator : ValueGenerator
            {
                public SetPropertiesActionValueGenerator(ICommand command, IAdmSetPropertiesAction action, Dictionary<string, PropertyPatternItem> items)
                    : base(command, action, items)
                {
                    // Runs after the base constructor, which has already built the resolve context
                    // from the same command, action and items.
                    InitIgnoreValueGenerationProperties();
                }

                /// <summary>
                /// Each entry with a nonzero control code seeds the walk over the dependency map.
                /// For example, if A's default refers to B and C's default refers to A, the map is
                /// {B: {A}, A: {C}}; changing B yields templates for A and then C, unless a check
                /// in AddTemplatesForDependentProperties excludes one.
                /// </summary>
                protected override IDictionary<string, object[]> CreateValueTemplates()
                {
                    Dictionary<string, object[]> result = new Dictionary<string, object[]>();
                    Dictionary<string, HashSet<string>> dependenciesMap = BuildDependenciesMap();

                    for (int i = 0; i < action.PropertyList.PropertyCount; i++)
                    {
                        IADsPropertyEntry entry = (IADsPropertyEntry)action.PropertyList.Item(i);

                        if (entry.ControlCode != 0)
                        {
                            AddTemplatesForDependentProperties(entry.Name, dependenciesMap, result);
                        }
                    }

                    return result;
                }

                /// <summary>
                /// On edit, mailNickname is never regenerated when the target object, read outside
                /// the pipeline, has no mailNickname attribute yet.
                /// </summary>
                private void InitIgnoreValueGenerationProperties()
                {
                    if (items.ContainsKey("mailNickname"))
                    {
                        if (!AdsiHelper.DoesAttributeExist(command.TargetObject.AsNonPipelined(), "mailNickname"))
                        {
                            ignoreValueGenerationProperties.Add("mailNickname");
                        }
                    }
                }

                /// <summary>
                /// Maps each referenced property, under the name its reference resolves to through
                /// the shared context, to the set of item names whose edit-enabled default patterns
                /// contain that reference. Keys and sets compare case-insensitively.
                /// </summary>
                private Dictionary<string, HashSet<string>> BuildDependenciesMap()
                {
                    Dictionary<string, HashSet<string>> result = new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);

                    foreach (KeyValuePair<string, PropertyPatternItem> pair in items)
                    {
                        if (pair.Value.DefaultValue != null && pair.Value.GenerateDefaultValueDuringEditing)
                        {
                            PropertyValueWithValueReferences wrapper = PropertyValueWithValueReferencesFactory.Create(pair.Key, pair.Value.DefaultValue, resolveValueReferenceContext);
                            foreach (ValueReference reference in wrapper.FindAllValueReferences())
                            {
                                HashSet<string> dependencies;
                                if (!result.TryGetValue(reference.ResolvedPropertyName, out dependencies))
                                {
                                    dependencies = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                                    result.Add(reference.ResolvedPropertyName, dependencies);
                                }

                                dependencies.Add(pair.Key);
                            }
                        }
                    }

                    return result;
                }

                /// <summary>
                /// Adds a template for each eligible dependent property and then recurses from it.
                /// Because a property is put into the result before recursing, and anything already
                /// in the result is skipped, a cycle such as A referring to B and B to A ends after
                /// each has been visited once. A dependent that the user already modified is
                /// skipped, and the walk doesn't continue through it.
                /// </summary>
                private void AddTemplatesForDependentProperties(
                    string name,
                    Dictionary<string, HashSet<string>> dependenciesMap,
                    Dictionary<string, object[]> result)
                {
                    HashSet<string> dependencies;
                    if (!dependenciesMap.TryGetValue(name, out dependencies))
                    {
                        return;
                    }

                    foreach (string dependentProperty in dependencies)
                    {
                        PropertyPatternItem item;
                        if (!result.ContainsKey(dependentProperty)
                            && !ignoreValueGenerationProperties.Contains(dependentProperty)
                            && items.TryGetValue(dependentProperty, out item)
                            && item.DefaultValue != null
                            && item.GenerateDefaultValueDuringEditing
                            && !IsPropertyBeingModified(dependentProperty))
                        {
                            result.Add(dependentProperty, new object[] { item.DefaultValue });
                            AddTemplatesForDependentProperties(dependentProperty, dependenciesMap, result);
                        }
                    }
                }
            }

            /// <summary>
            /// Per-property override for writing a resolved default; returning false makes
            /// InsertDefaultValue fall back to the generic update entry.
            /// </summary>
            private abstract class DefaultValueApplier
            {
                public abstract bool InsertDefaultValue(IAdmPropertyList propertyList, object[] propertyValues);
            }

            private class UserAccountControlApplier : DefaultValueApplier
            {
                /// <summary>
                /// Inserts calculated default value to the property list.
                /// </summary>
                /// <returns>
                /// <c>false</c> if specified <paramref name="propertyValues"/> are invalid to apply default value
                /// and default value applier should be skipped; <c>true</c> otherwise.
                /// </returns>
                public override bool InsertDefaultValue(IAdmPropertyList propertyList, object[] propertyValues)
                {
                    if (propertyValues == null)
                    {
                        return false;
                    }

                    if (propertyValues.Length != 1)
                    {
                        return false;
                    }

                    int option;
                    try
                    {
                        option = (int)propertyValues[0];
                    }
                    catch (InvalidCastException)
                    {
                        return false;
                    }

                    // The resolved value is treated as flags and turned into modifications: the
                    // userAccountControl value itself plus optional pwdLastSet and
                    // cannot-change-password values.
                    UserAccountControlModifications modifications = UserAccountControlHelper.GetModifications((ADS_USER_FLAG_ENUM)option, null);

                    AdsPropertyEntry propertyEntry = new AdsPropertyEntry(
                        Daldalio.Adaxes.Ldap.AttributeNames.UserAccountControl, ADSTYPEENUM.ADSTYPE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { (int)modifications.UserAccountControlValue });
                    // PutPropertyItem with an update entry replaces any userAccountControl entry
                    // already in the list with the computed value.
                    propertyList.PutPropertyItem(propertyEntry);

                    // The companion values are added only when the list has no entry for them yet,
                    // so a value the caller supplied in the same action is kept.
                    if (modifications.PwdLastSetValue != null && !AdmPropertyList.IsEntryInCache(propertyList, Daldalio.Adaxes.Ldap.AttributeNames.PwdLastSet))
                    {
                        propertyEntry = new AdsPropertyEntry(
                            Daldalio.Adaxes.Ldap.AttributeNames.PwdLastSet, ADSTYPEENUM.ADSTYPE_LARGE_INTEGER, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { modifications.PwdLastSetValue });
                        propertyList.PutPropertyItem(propertyEntry);
                    }

                    if (modifications.CannotChangePasswordValue != null && !AdmPropertyList.IsEntryInCache(propertyList, "adm-CanNotChangePassword"))
                    {
                        propertyEntry = new AdsPropertyEntry(
                            "adm-CanNotChangePassword", ADSTYPEENUM.ADSTYPE_BOOLEAN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, new object[] { modifications.CannotChangePasswordValue.Value });
                        propertyList.PutPropertyItem(propertyEntry);
                    }

                    return true;
                }
            }

            /// <summary>
            /// Shared, case-insensitive registry of custom appliers; userAccountControl is the only
            /// key.
            /// </summary>
            private static readonly Dictionary<string, DefaultValueApplier> customDefaultValueAppliers = new Dictionary<string, ValueGenerator.DefaultValueApplier>(StringComparer.OrdinalIgnoreCase)
            {
                { "userAccountControl", new UserAccountControlApplier() }
            };

            private readonly ICommand command;
            private readonly IAdmSetPropertiesAction action;
            /// <summary>
            /// The same dictionary instance the applier loaded and the preprocessor adjusted; the
            /// generator reads it but doesn't change the items.
            /// </summary>
            private readonly Dictionary<string, PropertyPatternItem> items;
            /// <summary>
            /// Properties that never get a generated value in this run; filled only for edits.
            /// </summary>
            private readonly HashSet<string> ignoreValueGenerationProperties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            private readonly ResolveValueReferenceContext resolveValueReferenceContext;

            private ValueGenerator(ICommand command, IAdmSetPropertiesAction action, Dictionary<string, PropertyPatternItem> items)
            {
                this.command = command;
                this.action = action;
                this.items = items;

                // Must come after the three assignments above, because building the context reads
                // command, action and items.
                this.resolveValueReferenceContext = CreateResolveValueReferenceContext();
            }

            public static ValueGenerator Create(ICommand command, IAdmSetPropertiesAction action, Dictionary<string, PropertyPatternItem> items)
            {
                // A create operation on the target gets the create generator; anything else is
                // treated as an edit.
                if (((IAdmAction)action).IsOperationOfType(command.TargetObject, "create"))
                {
                    return new CreateObjectActionValueGenerator(command, action, items);
                }

                return new SetPropertiesActionValueGenerator(command, action, items);
            }

            protected abstract IDictionary<string, object[]> CreateValueTemplates();

            /// <summary>
            /// Sets default values for all properties in an action that were not set by the user explicitly and have property patterns.
            /// </summary>
            public void GenerateDefaultValues()
            {
                IDictionary<string, object[]> valueTemplates = this.CreateValueTemplates();
                // With no templates, nothing is resolved, written or logged.
                if (valueTemplates.Count == 0)
                {
                    return;
                }

                ValueReferenceProcessor processor = new ValueReferenceProcessor(resolveValueReferenceContext);

                IDictionary<string, object[]> resolvedValueTemplates;
                // Resolution runs under a custom localization context built from the client
                // context; the previous context is restored when the using block ends, so
                // insertion and logging below run outside it.
                using (LocalizationContext.SetCustom(new ClientLocalizationContext(command.ClientContext)))
                {
                    resolvedValueTemplates = processor.ResovleValueReferences(valueTemplates);
                }

                // Resolved values are checked again so that no property the action modifies is
                // overwritten, and they are collected before any insertion. This order matters:
                // each insertion adds an update entry with a nonzero control code, so checking
                // during insertion would treat earlier generated values as user changes. For
                // example, a generated co would then block a generated c, because country-specific
                // properties count as one group.
                Dictionary<string, object[]> userDefinedValues = new Dictionary<string, object[]>(StringComparer.OrdinalIgnoreCase);
                foreach (var item in resolvedValueTemplates)
                {
                    if (!IsPropertyBeingModified(item.Key))
                    {
                        userDefinedValues.Add(item.Key, item.Value);
                    }
                }

                foreach (KeyValuePair<string, object[]> resolvedValueTemplate in userDefinedValues)
                {
                    InsertDefaultValue(resolvedValueTemplate.Key, resolvedValueTemplate.Value);
                }

                // Invalid references only add warnings to the log and the execution log and never
                // fail the command. The outer key names the property whose pattern held the
                // references, and each inner value is the list of references reported for it.
                foreach (var propertyDependentReferences in processor.InvalidReferences)
                {
                    foreach (var createdPropertyInvalidReferences in propertyDependentReferences.Value)
                    {
                        string errorMessage = this.BuildInvalidReferenceErrorMessage(
                            createdPropertyInvalidReferences.Value,
                            propertyDependentReferences.Key);

                        Logger.Log(
                            this.GetInvalidReferenceErrorMessageId(createdPropertyInvalidReferences.Value),
                            this.BuildReferenceErrorMessageArgs(createdPropertyInvalidReferences.Value, propertyDependentReferences.Key));

                        command.ExecutionLog.Add(new AdmExecutionLogEntry(
                            1,
                            MessageType.Warning,
                            errorMessage,
                            PropertyPatternsCommandProcessor.Name));
                    }
                }

                // Circular references are reported the same way as invalid ones, using the
                // cyclical message templates and ids.
                foreach (var propertyDependentReferences in processor.CircularReferences)
                {
                    foreach (var createdPropertyCircularReferences in propertyDependentReferences.Value)
                    {
                        string errorMessage = this.BuildCyclicalReferenceErrorMessage(
                            createdPropertyCircularReferences.Value,
                            propertyDependentReferences.Key);

                        Logger.Log(
                            this.GetCyclicalReferenceErrorMessageId(createdPropertyCircularReferences.Value),
                            this.BuildReferenceErrorMessageArgs(createdPropertyCircularReferences.Value, propertyDependentReferences.Key));

                        command.ExecutionLog.Add(new AdmExecutionLogEntry(
                            1,
                            MessageType.Warning,
                            errorMessage,
                            PropertyPatternsCommandProcessor.Name));
                    }
                }
            }

            /// <summary>
            /// The context combines an alias resolver, the pending-list-first value retriever and a
            /// schema-based syntax detector. The target's single DirectoryType is cast to the
            /// DirectoryTypes flags, or None when there is no target object.
            /// </summary>
            private ResolveValueReferenceContext CreateResolveValueReferenceContext()
            {
                PropertyListAliasResolver aliasResolver = PropertyListAliasResolver.Create(command.TargetObject);
                AdmObjectPropertyValueRetriever valueRetriever = new PropertyListAndAdmObjectRetriever(action.PropertyList, command.TargetObject);
                ServiceSchemaPropertySyntaxDetector syntaxDetector = new ServiceSchemaPropertySyntaxDetector(ServiceDirectorySchemaProvider.Schema);

                DirectoryTypes directoryTypes = command.TargetObject != null
                    ? (DirectoryTypes)((IAdmTop)command.TargetObject).DirectoryType
                    : DirectoryTypes.None;

                ResolveValueReferenceContext context = new ResolveValueReferenceContext(aliasResolver, valueRetriever, syntaxDetector)
                {
                    ObjectClass = AdsiHelper.GetObjectClassName(command.TargetObject),
                    DirectoryTypes = directoryTypes,
                };

                // A UPN value modifier is registered only when a userPrincipalName item exists and
                // a default suffix can be found; the allowed suffixes passed along may be null.
                if (items.ContainsKey("userPrincipalName"))
                {
                    string defaultSuffix = PropertyPatternApplier.GetUsernameDefaultSuffix(command, items);
                    if (defaultSuffix != null)
                    {
                        string[] allowedSuffixes = PropertyPatternApplier.GetUsernameAllowedSuffixes(command, items);

                        context.RegisterValueModifier(
                            Daldalio.Adaxes.Ldap.AttributeNames.UserPrincipalName,
                            new UpnGeneratedValueModifier(
                                directoryTypes,
                                defaultSuffix,
                                allowedSuffixes));
                    }
                }

                return context;
            }

            /// <summary>
            /// Country-specific properties count as one group: if the action modifies any of them,
            /// every one of them counts as modified. For example, a change to c stops a generated
            /// value for co.
            /// </summary>
            private bool IsPropertyBeingModified(string propertyName)
            {
                if (CountryPropertyHelper.IsCountrySpecificProperty(propertyName))
                {
                    string[] countrySpecificProperties = CountryPropertyHelper.GetCountrySpecificProperties();
                    foreach (string property in countrySpecificProperties)
                    {
                        if (IsPropertyBeingModifiedCore(property))
                        {
                            return true;
                        }
                    }
                    return false;
                }

                return IsPropertyBeingModifiedCore(propertyName);
            }

            /// <summary>
            /// A property counts as modified only when it has an entry in the list whose control
            /// code is nonzero.
            /// </summary>
            private bool IsPropertyBeingModifiedCore(string propertyName)
            {
                return
                    AdmPropertyList.IsEntryInCache(action.PropertyList, propertyName)
                    && ((IADsPropertyEntry)action.PropertyList.Item(propertyName)).ControlCode != 0;
            }

            /// <summary>
            /// A registered custom applier gets the first try; when there is none or it returns
            /// false, the values are written as a single update entry that replaces any existing
            /// one.
            /// </summary>
            private void InsertDefaultValue(string propertyName, object[] propertyValues)
            {
                DefaultValueApplier defaultValueApplier;

                if (customDefaultValueAppliers.TryGetValue(propertyName, out defaultValueApplier)
                    && defaultValueApplier.InsertDefaultValue(action.PropertyList, propertyValues))
                {
                    return;
                }

                // The ADS type comes from the first value, so mixed-type arrays take the type of
                // their first element; null or empty values get the unknown type.
                AdsType adsType = (propertyValues != null && propertyValues.Length > 0) ?
                    AdsType.GetAdsType(propertyValues[0])
                    :
                    AdsType.GetAdsType(ADSTYPEENUM.ADSTYPE_UNKNOWN);

                AdsPropertyEntry propertyEntry = new AdsPropertyEntry(
                    propertyName, adsType.Type, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, propertyValues);

                action.PropertyList.PutPropertyItem(propertyEntry);
            }

            /// <summary>
            /// Chooses the singular or plural template by reference count; both use the argument
            /// array from BuildReferenceErrorMessageArgs, whose layout differs between the two
            /// cases.
            /// </summary>
            private string BuildInvalidReferenceErrorMessage(IList<string> invalidReferences, string propertyName)
            {
                if (invalidReferences.Count == 1)
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        PropertyPatternsStrings.ErrorInvalidReferenceTemplate,
                        this.BuildReferenceErrorMessageArgs(invalidReferences, propertyName));
                }
                else
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        PropertyPatternsStrings.ErrorInvalidReferencesTemplate,
                        this.BuildReferenceErrorMessageArgs(invalidReferences, propertyName));
                }
            }

            private string BuildCyclicalReferenceErrorMessage(IList<string> invalidReferences, string propertyName)
            {
                if (invalidReferences.Count == 1)
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        PropertyPatternsStrings.ErrorCyclicalReferenceTemplate,
                        this.BuildReferenceErrorMessageArgs(invalidReferences, propertyName));
                }
                else
                {
                    return string.Format(
                        CultureInfo.CurrentCulture,
                        PropertyPatternsStrings.ErrorCyclicalReferencesTemplate,
                        this.BuildReferenceErrorMessageArgs(invalidReferences, propertyName));
                }
            }

            /// <summary>
            /// The log message id follows the same one-versus-many split as the message template.
            /// </summary>
            private int GetInvalidReferenceErrorMessageId(IList<string> invalidReferences)
            {
                if (invalidReferences.Count == 1)
                {
                    return 2210;
                }
                else
                {
                    return 2211;
                }
            }

            private int GetCyclicalReferenceErrorMessageId(IList<string> invalidReferences)
            {
                if (invalidReferences.Count == 1)
                {
                    return 2212;
                }
                else
                {
                    return 2213;
                }
            }

            /// <summary>
            /// With one reference the arguments are reference, property and pattern name. With
            /// more, the arguments start with all but the last reference joined by ", ", followed
            /// by the last one on its own and then property and pattern name. For example,
            /// references a, b, c give "a, b" and "c", each enclosed by EnclosePropertyValue.
            /// </summary>
            private object[] BuildReferenceErrorMessageArgs(IList<string> invalidReferences, string propertyName)
            {
                string createdPropertyPatternConfigName = GetPropertyPatternAppliedToPropertyName(propertyName);
                string formattedPropertyName = FormattedMessageUtils.EnclosePropertyName(propertyName, false);

                if (invalidReferences.Count == 1)
                {
                    string formattedInvalidReference = FormattedMessageUtils.EnclosePropertyValue(invalidReferences[0], false);

                    return new object[]
                    {
                        formattedInvalidReference,
                        formattedPropertyName,
                        createdPropertyPatternConfigName,
                    };
                }
                else
                {
                    StringBuilder invalidReferencesBulder = new StringBuilder();

                    for (int i = 0; i < invalidReferences.Count - 1; i++)
                    {
                        invalidReferencesBulder.Append(FormattedMessageUtils.EnclosePropertyValue(invalidReferences[i], false));
                        if (i < invalidReferences.Count - 2)
                        {
                            invalidReferencesBulder.Append(", ");
                        }
                    }

                    string formattedInvalidReference = FormattedMessageUtils.EnclosePropertyValue(invalidReferences[invalidReferences.Count - 1], false);

                    return new object[]
                    {
                        invalidReferencesBulder,
                        formattedInvalidReference,
                        formattedPropertyName,
                        createdPropertyPatternConfigName,
                    };
                }
            }

            /// <summary>
            /// Names the property pattern that supplied the property's default for the error
            /// message, or an empty string when no item exists for the property.
            /// </summary>
            private string GetPropertyPatternAppliedToPropertyName(string propertyName)
            {
                if (!items.TryGetValue(propertyName, out PropertyPatternItem propertyPatternItem))
                {
                    return string.Empty;
                }

                return ObjectNameHelper.GetConfigObjectNameForErrorMessage(propertyPatternItem.DefaultValuePropertyPattern);
            }
        }

        private readonly ICommand command;
        private readonly IAdmSetPropertiesAction action;
        /// <summary>
        /// Pattern items for the target object, keyed by property name; loaded once in the
        /// constructor and shared with the generator.
        /// </summary>
        private readonly Dictionary<string, PropertyPatternItem> items;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:PropertyPatternApplier"/> class.
        /// </summary>
        /// <param name="command">Command to take information from</param>
        public PropertyPatternApplier(ICommand command)
        {
            this.command = command;
            action = (IAdmSetPropertiesAction)(this.command.Action);

            items = PropertyPatternItem.LoadFor(command.TargetObject, false);

            ItemPreprocessor preprocessor = ItemPreprocessor.Create(this.command.TargetObject, action);
            preprocessor?.Do(items);
        }

        /// <summary>
        /// Applies all property patterns to properties.
        /// </summary>
        public void Apply()
        {
            Apply(ApplyPropertyPatternOptions.All);
        }

        /// <summary>
        /// Applies specified property patterns to properties.
        /// </summary>
        public void Apply(ApplyPropertyPatternOptions options)
        {
            // The two options are tested independently. Generation comes first so that generated
            // defaults can satisfy required properties and are themselves validated by the
            // constraints.
            if ((options & ApplyPropertyPatternOptions.GenerateDefaultValues) != 0)
            {
                GenerateValues();
            }

            if ((options & ApplyPropertyPatternOptions.CheckConstraints) != 0)
            {
                // Every item is checked, not only the properties present in the list. A missing
                // entry still goes through the requirement check, but its constraint check is
                // skipped. Failures don't stop the loop, so several errors can be logged for one
                // command.
                foreach (KeyValuePair<string, PropertyPatternItem> pair in items)
                {
                    IADsPropertyEntry entry = GetPropertyEntry(pair.Key);
                    CheckPropertyRequirement(pair.Key, entry, pair.Value);
                    if (entry != null)
                    {
                        CheckPropertyConstraints(entry, pair.Value);
                    }
                }
            }
        }

        #region Default Value Generation

        private void GenerateValues()
        {
            // The UPN suffix is completed first so that, during resolution, references to the UPN
            // read the completed value from the pending list.
            ApplyUsernameUpnSuffix();
            ValueGenerator.Create(command, action, items).GenerateDefaultValues();
        }

        /// <summary>
        /// A lookup of a missing name throws a COMException; this one error code is treated as
        /// absence and any other COM error is rethrown. For Azure AD country-specific properties,
        /// an entry may instead be built from the counterpart entry.
        /// </summary>
        private IADsPropertyEntry GetPropertyEntry(string propertyName)
        {
            try
            {
                return (IADsPropertyEntry)action.PropertyList.Item(propertyName);
            }
            catch (COMException comEx)
            {
                if (comEx.ErrorCode != unchecked((int)0x8000500D))
                    throw;

                if (((IAdmTop)command.TargetObject).DirectoryType == DirectoryType.AzureAD
                    && CountryPropertyHelper.IsCountrySpecificProperty(propertyName))
                {
                    return TryCreateCountryPropertyEntry(propertyName);
                }

                return null;
            }
        }

        /// <summary>
        /// Builds a co entry from a pending c entry, or a c entry from a pending co entry, copying
        /// the counterpart's ADS type and control code so that the requirement check sees the same
        /// operation. It returns null for any other name or when the counterpart isn't in the list.
        /// </summary>
        private IADsPropertyEntry TryCreateCountryPropertyEntry(string propertyName)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "co"))
            {
                if (!AdmPropertyList.IsEntryInCache(action.PropertyList, "c"))
                {
                    return null;
                }

                object[] values = null;
                IADsPropertyEntry countryEntry = (IADsPropertyEntry)action.PropertyList.Item("c");
                if (AdsPropertyEntry.TryExtractValue(countryEntry, out string countryValue))
                {
                    try
                    {
                        string newPropertyValue = CountryPropertyHelper.TwoLetterIsoNameToEnglishName(countryValue);
                        values = new object[] { newPropertyValue };
                    }
                    catch (ArgumentException)
                    {
                        // will be checked if it's required or not
                    }
                }

                // When extraction or conversion fails, the entry is still returned but with null
                // values, so the requirement check can still act on its operation.
                return new AdsPropertyEntry(propertyName, countryEntry.ADsType, countryEntry.ControlCode, values);
            }
            else if (StringComparer.OrdinalIgnoreCase.Equals(propertyName, "c"))
            {
                if (!AdmPropertyList.IsEntryInCache(action.PropertyList, "co"))
                {
                    return null;
                }

                object[] values = null;
                IADsPropertyEntry coEntry = (IADsPropertyEntry)action.PropertyList.Item("co");
                if (AdsPropertyEntry.TryExtractValue(coEntry, out string coValue))
                {
                    string newPropertyValue = CountryPropertyHelper.CountryNameToTwoLetterIsoName(coValue);

                    // A null or empty ISO code also leaves the values null.
                    if (!string.IsNullOrEmpty(newPropertyValue))
                    {
                        values = new object[] { newPropertyValue };
                    }
                }

                return new AdsPropertyEntry(propertyName, coEntry.ADsType, coEntry.ControlCode, values);
            }
            else
            {
                return null;
            }
        }

        private void ApplyUsernameUpnSuffix()
        {
            if (!AdmPropertyList.IsEntryInCache(action.PropertyList, Daldalio.Adaxes.Ldap.AttributeNames.UserPrincipalName))
            {
                return;
            }

            string className = AdsiHelper.GetObjectClassName(command.TargetObject);
            if (StringComparer.OrdinalIgnoreCase.Equals(className, "adm-ManagedDomain"))
            {
                return;
            }

            IADsPropertyEntry upnEntry = (IADsPropertyEntry)action.PropertyList.Item(Daldalio.Adaxes.Ldap.AttributeNames.UserPrincipalName);

            string[] upnValues = AdsPropertyEntry.ExtractRawValues<string>(upnEntry);
            if (upnValues.IsNullOrEmpty())
            {
                return;
            }

            if (TryGetUpnSuffix(upnValues[0], out _))
            {
                return;
            }

            string defaultDomainSuffix = GetUsernameDefaultSuffix(command, items);
            if (defaultDomainSuffix.IsNullOrEmpty())
            {
                return;
            }

            var newUpnEntry = new AdsPropertyEntry(
                upnEntry.Name,
                upnEntry.ADsType,
                upnEntry.ControlCode,
                new object[] { upnValues[0] + '@' + defaultDomainSuffix });

            action.PropertyList.PutPropertyItem(newUpnEntry);
        }

        /// <summary>
        /// A suffix already on the target object's stored UPN takes precedence, so an edit keeps
        /// the existing suffix. Otherwise the suffix comes from the userPrincipalName item's domain
        /// options and the domain in the object's path, or is null when no domain can be found.
        /// </summary>
        private static string GetUsernameDefaultSuffix(ICommand command, Dictionary<string, PropertyPatternItem> items)
        {
            if (TryGetUpnSuffix(
                    command.TargetObject.GetAttributeValue<string>(Daldalio.Adaxes.Ldap.AttributeNames.UserPrincipalName, null),
                    out string currentSuffix
                ))
            {
                return currentSuffix;
            }

            string[] usernameDomainOptions = null;
            PropertyPatternItem usernamePpItem;
            if (items.TryGetValue(Daldalio.Adaxes.Ldap.AttributeNames.UserPrincipalName, out usernamePpItem))
            {
                usernameDomainOptions = usernamePpItem.UsernameDomainOptions;
            }

            string domain = AdsiHelper.GetObjectDomain(command.TargetObject.ObjectInfo.Path);
            if (string.IsNullOrEmpty(domain))
            {
                return null;
            }

            return AdmUsernamePropertyPatternItemInfo.GetDefaultUpnSuffix(ServiceContext.Instance, domain, usernameDomainOptions);
        }

        /// <summary>
        /// Same lookup as the default suffix but without the stored-UPN step, returning the allowed
        /// suffixes or null when no domain can be found.
        /// </summary>
        private static string[] GetUsernameAllowedSuffixes(ICommand command, Dictionary<string, PropertyPatternItem> items)
        {
            string[] usernameDomainOptions = null;
            PropertyPatternItem usernamePpItem;
            if (items.TryGetValue(Daldalio.Adaxes.Ldap.AttributeNames.UserPrincipalName, out usernamePpItem))
            {
                usernameDomainOptions = usernamePpItem.UsernameDomainOptions;
            }

            string domain = AdsiHelper.GetObjectDomain(command.TargetObject.ObjectInfo.Path);
            if (string.IsNullOrEmpty(domain))
            {
                return null;
            }

            return AdmUsernamePropertyPatternItemInfo.GetAllowedUpnSuffix(ServiceContext.Instance, domain, usernameDomainOptions);
        }

        private static bool TryGetUpnSuffix(string upn, out string suffix)
        {
            if (string.IsNullOrEmpty(upn))
            {
                suffix = null;
                return false;
            }

            int i = upn.LastIndexOf('@');
            if (i < 0 || i == upn.Length - 1)
            {
                suffix = null;
                return false;
            }

            suffix = upn.Substring(i + 1);
            return true;
        }

        #endregion

        #region Constraints Checking

        /// <summary>
        /// Required properties fail as follows. With no entry, only a create fails, and the class's
        /// RDN attribute is exempt. A clear always fails. A delete fails on create, and on edit
        /// only when it would remove every stored value. Any other operation passes. The message is
        /// built before the branches whether or not it is used.
        /// </summary>
        private void CheckPropertyRequirement(string propertyName, IADsPropertyEntry propertyEntry, PropertyPatternItem propertyPatternItem)
        {
            if (!propertyPatternItem.IsPropertyRequired)
            {
                return;
            }

            IAdmObject nonPipelinedTargetObject = command.TargetObject.AsNonPipelined();

            string propDisplayName = PropertyNameHelper.GetDisplayName(
                propertyName, AdsiHelper.GetObjectClassName(nonPipelinedTargetObject), ServiceContext.Instance);

            string messageTemplate = DirectoryStrings.ErrorPropertyIsRequiredTemplate;

            string message = string.Format(
                CultureInfo.CurrentCulture,
                messageTemplate,
                FormattedMessageUtils.EnclosePropertyName(propDisplayName, false));

            if (propertyEntry == null)
            {
                if (((IAdmAction)command.Action).IsOperationOfType(nonPipelinedTargetObject, "create"))
                {
                    // The RDN attribute is looked up in the service schema for the object's class
                    // and compared by name case-insensitively.
                    ObjectClass ac = ServiceDirectorySchemaProvider.Schema.GetObjectClass(nonPipelinedTargetObject.Class);
                    if (StringComparer.OrdinalIgnoreCase.Equals(ac.RdnAttribute.ItemName, propertyName))
                    {
                        return;
                    }
                    FailCommand(message);
                }
            }
            else
            {
                if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
                {
                    FailCommand(message);
                }
                else if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE)
                {
                    if (((IAdmAction)command.Action).IsOperationOfType(nonPipelinedTargetObject, "create"))
                    {
                        FailCommand(message);
                    }
                    else
                    {
                        if (AreAllPropertyValuesDeletes(propertyEntry, nonPipelinedTargetObject))
                        {
                            FailCommand(message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when every stored value matches some deleted value under the schema syntax's
        /// equality comparer. It returns false when the entry has no values, nothing is stored,
        /// more values are stored than deleted, or the attribute isn't in the schema. For example,
        /// stored x, y with deletes y, x empties the table and returns true, while deleting only x
        /// returns false at the length check.
        /// </summary>
        private static bool AreAllPropertyValuesDeletes(IADsPropertyEntry propertyEntry, IAdmObject targetObject)
        {
            if (propertyEntry.Values == null)
            {
                return false;
            }

            object[] allAttributeValues = targetObject.GetRangeValue<object>(propertyEntry.Name);

            if (allAttributeValues.Length == 0)
            {
                return false;
            }

            if (allAttributeValues.Length > ((object[])propertyEntry.Values).Length)
            {
                return false;
            }

            AttributeType attrSchema = ServiceDirectorySchemaProvider.Schema.TryGetAttributeType(propertyEntry.Name);
            if (attrSchema == null)
            {
                return false;
            }

            AdsType type = attrSchema.Syntax.AdsType;
            object[] deletedValues = AdsPropertyEntry.ExtractRawValues<object>(propertyEntry, false);

            Hashtable values = new Hashtable(allAttributeValues.Length, type.EqualityComparer);

            foreach (object value in allAttributeValues)
            {
                try
                {
                    // A value the table rejects with an ArgumentException, such as one that is a
                    // duplicate under the comparer, is skipped, so duplicates are counted once.
                    values.Add(value, null);
                }
                catch (ArgumentException)
                {
                }
            }

            if (values.Count == 0)
            {
                return false;
            }

            foreach (object value in deletedValues)
            {
                // Deleted values that raise ArgumentException during lookup are ignored and leave
                // the table unchanged.
                try
                {
                    if (values.ContainsKey(value))
                    {
                        values.Remove(value);
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            return values.Count == 0;
        }

        private void CheckPropertyConstraints(IADsPropertyEntry propertyEntry, PropertyPatternItem propertyPatternItem)
        {
            IAdmObject nonPipelinedTargetObject = command.TargetObject.AsNonPipelined();

            // Every constraint is checked even after one fails, and each failure adds its own
            // error entry.
            foreach (IAdmPropertyPatternConstraint constraint in propertyPatternItem.Constraints)
            {
                string message;
                if (!constraint.Check(propertyEntry, nonPipelinedTargetObject, out message))
                {
                    FailCommand(message);
                }
            }
        }

        /// <summary>
        /// Doesn't throw or stop the caller: it sets the command state to failed with no continue
        /// and appends an error entry whose code is built from a Win32 code; repeated calls add
        /// further entries.
        /// </summary>
        private void FailCommand(string message)
        {
            command.State = OPERATION_STATE_ENUM.OPERATION_STATE_FAILED_NO_CONTINUE;
            AdmExecutionLogEntry logEntry = new AdmExecutionLogEntry(
                ComHresult.FromWin32(8239), MessageType.Error, message, PropertyPatternsCommandProcessor.Name);

            command.ExecutionLog.Add(logEntry);
        }
        #endregion
    }
}
