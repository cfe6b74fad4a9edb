/*
 * Tests whether a Microsoft 365 account meets a licensing rule, and describes that rule in text.
 * The rule can require the account to have any license, no license, or a chosen set of licenses or
 * services present or absent, combined with AND or OR. The requirement lists are built lazily from
 * the registered licenses and services. Each entry carries an Enabled flag, which says whether it
 * takes part, and an expected state. The internal string-array properties turn the lists to and
 * from '+name'/'-name' form for directory serialization. Test gets the account's assigned licenses
 * through its tenant and checks them according to ConditionType; the description methods read the
 * same lists.
 */
namespace Daldalio.Adaxes.BusinessRules
{
    using Daldalio.Adaxes.Adsi.BusinessRules;
    using Daldalio.Adaxes.Adsi.CloudServices;
    using Daldalio.Adaxes.Adsi.Microsoft365;
    using Daldalio.Adaxes.CommandPipeline;
    using Daldalio.Adaxes.Directory.Serialization;
    using Daldalio.Adaxes.Interop.Adsi;
    using Daldalio.Adaxes.Interop.Adsi.BusinessRules;
    using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
    using Daldalio.Adaxes.Resources;
    using Daldalio.Adaxes.Utils;

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Text;

    [Guid("05F03C6F-F08F-4D30-B56E-34215CD74790")]
    [DirectorySerializable]
    [ComVisible(true)]
    public class M365LicenseCondition : ConditionBase, IAdmM365LicenseCondition, IAdmCondition
    {
        /// <summary>
        /// Chooses the branch taken by Test and by the description code. A value none of their
        /// switches handles makes Test throw, while the description falls back to
        /// Strings.NotAvailable.
        /// </summary>
        private ADM_M365ACCOUNT_CONDITION_TYPE_ENUM conditionType;

        /// <summary>
        /// Used by the specific-requirement tests, where AND stops at the first unmet entry and OR
        /// at the first met one. The description code also uses it to pick the conjunction word and
        /// the single or multi template.
        /// </summary>
        private ADM_LOGICALOPERATION_ENUM logicalOperator;

        /// <summary>
        /// Cached license requirements.
        /// </summary>
        private List<AdmM365LicenseStateRequirement> licenseRequirementsList = null;

        /// <summary>
        /// Cached service requirements.
        /// </summary>
        private List<AdmM365ServiceStateRequirement> serviceRequirementsList = null;

        /// <summary>
        /// Prefix of a serialized requirement that expects the enabled (assigned) state.
        /// </summary>
        private const char enabledStatePrefix = '+';

        /// <summary>
        /// Prefix of a serialized requirement that expects the disabled (not assigned) state.
        /// </summary>
        private const char disabledStatePrefix = '-';

        /// <summary>
        /// Chains to the main constructor with a null client context and pipelined set to false.
        /// </summary>
        public M365LicenseCondition() : this(null, false)
        {
        }

        public M365LicenseCondition(ClientContext clientContext, bool pipelined) : base(clientContext, pipelined)
        {
        }

        #region IAdmCondition public properties (type, logical operator)

        [DirectorySerializableMember("adm-ConditionType",
                                     DefaultValue = ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_ISLICENSED)]
        public ADM_M365ACCOUNT_CONDITION_TYPE_ENUM ConditionType
        {
            get
            {
                return conditionType;
            }
            set
            {
                conditionType = value;
            }
        }

        [DirectorySerializableMember("adm-ConditionLogicalOperation",
                                     DefaultValue = ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND)]
        public ADM_LOGICALOPERATION_ENUM LogicalOperator
        {
            get
            {
                return logicalOperator;
            }
            set
            {
                logicalOperator = value;
            }
        }

        #endregion

        #region IAdmM365LicenseCondition public properties

        /// <summary>
        /// Return the list of all Microsoft 365 license definitions with the 'State' attribute.
        /// </summary>
        public IAdmM365LicenseStateRequirement[] LicenseRequirements
        {
            get
            {
                // Reading the property triggers the lazy load from the registered licenses. The
                // array is new, but its elements are the same requirement instances, so changing
                // one changes this condition.
                IAdmM365LicenseStateRequirement[] requirements =
                    new IAdmM365LicenseStateRequirement[LicenseRequirementsList.Count];

                for (int i = 0; i < LicenseRequirementsList.Count; i++)
                {
                    requirements[i] = LicenseRequirementsList[i];
                }

                return requirements;
            }
            set
            {
                // A null array is rejected. An empty array is accepted and leaves an empty list,
                // which is not reloaded from the registry because the field is no longer null.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Replaces the whole list rather than merging with the registered licenses, so
                // only the supplied requirements remain, converted through ToAdmRequirement.
                licenseRequirementsList = new List<AdmM365LicenseStateRequirement>(value.Length);

                foreach (var requirement in value)
                {
                    // Null elements are skipped, so the list can end up shorter than the array
                    // passed in.
                    if (requirement != null)
                    {
                        licenseRequirementsList.Add(AdmM365LicenseStateRequirement.ToAdmRequirement(requirement));
                    }
                }
            }
        }

        /// <summary>
        /// Return the list of all Microsoft 365 service definitions with the 'State' attribute.
        /// </summary>
        public IAdmM365ServiceStateRequirement[] ServiceRequirements
        {
            get
            {
                // Same copy-out behaviour as LicenseRequirements: the first read loads the
                // registered services, and the array shares the requirement instances.
                IAdmM365ServiceStateRequirement[] requirements =
                    new IAdmM365ServiceStateRequirement[ServiceRequirementsList.Count];

                for (int i = 0; i < ServiceRequirementsList.Count; i++)
                {
                    requirements[i] = ServiceRequirementsList[i];
                }

                return requirements;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // Discards the previous list entirely; a null array throws, null elements are
                // skipped, and an empty array gives an empty list that stays empty.
                serviceRequirementsList = new List<AdmM365ServiceStateRequirement>(value.Length);

                foreach (var requirement in value)
                {
                    if (requirement != null)
                    {
                        serviceRequirementsList.Add(AdmM365ServiceStateRequirement.ToAdmRequirement(requirement));
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the serialized service requirements.
        /// Each element is interpreted as follows: '[+-]serviceName', where the '+' or '-' prefix
        /// means whether a service should be enabled or disabled.
        /// </summary>
        [DirectorySerializableMember("adm-O365ServiceStateRequirements")]
        internal string[] ServiceRequirementsInternal
        {
            get
            {
                // Serializes only the entries that take part; entries whose Enabled is false, or
                // whose Service is null, are left out, so they are not stored.
                var serviceRequirements = new List<string>(ServiceRequirementsList.Count);

                foreach (var serviceRequirement in ServiceRequirementsList)
                {
                    // The state picks the prefix. For example, an enabled entry for service "x"
                    // whose ServiceState is false is written as "-x".
                    if (serviceRequirement.Enabled && serviceRequirement.Service != null)
                    {
                        serviceRequirements.Add(
                            (serviceRequirement.ServiceState ? enabledStatePrefix : disabledStatePrefix)
                            + serviceRequirement.Service.ServiceName);
                    }
                }

                return serviceRequirements.ToArray();
            }

            set
            {
                // Both sets compare names ignoring case, so repeated or differently cased names
                // collapse into one requirement.
                var myServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var notMyServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                if (value != null)
                {
                    foreach (string serviceState in value)
                    {
                        // A string must have a prefix plus at least one character; a bare "+" or
                        // "-", a null element, or any other first character is ignored.
                        if (serviceState != null && serviceState.Length > 1)
                        {
                            switch (serviceState[0])
                            {
                                case enabledStatePrefix:
                                    myServices.Add(serviceState.Substring(1));
                                    break;
                                case disabledStatePrefix:
                                    notMyServices.Add(serviceState.Substring(1));
                                    break;
                            }
                        }
                    }
                }

                // Clearing the cache makes the next property read rebuild the list from the
                // registered services, so the flags below are applied to a fresh list and never to
                // stale entries.
                serviceRequirementsList = null;

                // Each registered service is marked by name. For example, with input {"+a", "-b"}
                // and registered a, b, c: a becomes enabled and expected on, b becomes enabled and
                // expected off, c becomes not taking part. A registered entry whose Service is
                // null keeps its default flags.
                foreach (var registeredService in ServiceRequirementsList)
                {
                    if (registeredService.Service != null)
                    {
                        // The '+' set is checked first. If a registered name appears with both
                        // prefixes, it is set to expected-on and removed only from the '+' set, so
                        // the '-' loop below also appends a separate expected-off entry with that
                        // name.
                        if (myServices.Contains(registeredService.Service.ServiceName))
                        {
                            registeredService.Enabled = true;
                            registeredService.ServiceState = true;
                            myServices.Remove(registeredService.Service.ServiceName);
                        }
                        else if (notMyServices.Contains(registeredService.Service.ServiceName))
                        {
                            registeredService.Enabled = true;
                            registeredService.ServiceState = false;
                            notMyServices.Remove(registeredService.Service.ServiceName);
                        }
                        else
                        {
                            // A registered service not named in the input stays in the list but no
                            // longer takes part, so Test skips it and the getter does not write it
                            // out.
                            registeredService.Enabled = false;
                            registeredService.ServiceState = false;
                        }
                    }
                }

                // Names that match no registered service are kept as new requirements built around
                // a service created from the bare name. They are constructed with false, where
                // registry-built entries pass true, so they round-trip through serialization.
                foreach (string unregisteredService in myServices)
                {
                    var requirement = new AdmM365ServiceStateRequirement(new AdmM365Service(unregisteredService, false, false), false)
                    {
                        Enabled = true,
                        ServiceState = true
                    };
                    ServiceRequirementsList.Add(requirement);
                }

                // Unmatched '-' names are appended after all unmatched '+' names, so list order
                // is: registered entries, then extra '+' names, then extra '-' names. Equals
                // depends on this order.
                foreach (string unregisteredService in notMyServices)
                {
                    var requirement = new AdmM365ServiceStateRequirement(new AdmM365Service(unregisteredService, false, false), false)
                    {
                        Enabled = true,
                        ServiceState = false
                    };
                    ServiceRequirementsList.Add(requirement);
                }
            }
        }

        /// <summary>
        /// Gets or sets the serialized license requirements.
        /// Each element is interpreted as follows: '[+-]skuPartNumber', where the '+' or '-' prefix
        /// means whether a license should be assigned or not assigned.
        /// </summary>
        [DirectorySerializableMember("adm-O365LicenseStateRequirements")]
        internal string[] LicenseRequirementsInternal
        {
            get
            {
                // Mirrors the service getter: only entries that take part and have a License are
                // written, as the prefix followed by the SKU part number.
                var licenseRequirements = new List<string>(LicenseRequirementsList.Count);

                foreach (var licenseRequirement in LicenseRequirementsList)
                {
                    // An entry for part number "P" with LicenseState true is written as "+P";
                    // entries that are not enabled are dropped.
                    if (licenseRequirement.Enabled && licenseRequirement.License != null)
                    {
                        licenseRequirements.Add(
                            (licenseRequirement.LicenseState ? enabledStatePrefix : disabledStatePrefix)
                            + licenseRequirement.License.Sku.SkuPartNumber);
                    }
                }

                return licenseRequirements.ToArray();
            }

            set
            {
                // Part numbers compare ignoring case, so "+p" and "+P" name the same requirement.
                var myLicenses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var notMyLicenses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                if (value != null)
                {
                    foreach (string licenseState in value)
                    {
                        // Entries shorter than two characters, null entries and entries without a
                        // '+' or '-' prefix are skipped silently.
                        if (licenseState != null && licenseState.Length > 1)
                        {
                            switch (licenseState[0])
                            {
                                case enabledStatePrefix:
                                    myLicenses.Add(licenseState.Substring(1));
                                    break;
                                case disabledStatePrefix:
                                    notMyLicenses.Add(licenseState.Substring(1));
                                    break;
                            }
                        }
                    }
                }

                // Resets the cache so the loop below runs over a list freshly built from all
                // registered licenses.
                licenseRequirementsList = null;

                foreach (var registeredLicense in LicenseRequirementsList)
                {
                    // Registered entries with no License are left as built; the rest are matched
                    // by SKU part number.
                    if (registeredLicense.License != null)
                    {
                        // As with services, '+' wins for a registered part number given with both
                        // prefixes, and the leftover '-' copy is appended later as a separate
                        // entry.
                        if (myLicenses.Contains(registeredLicense.License.Sku.SkuPartNumber))
                        {
                            registeredLicense.Enabled = true;
                            registeredLicense.LicenseState = true;
                            myLicenses.Remove(registeredLicense.License.Sku.SkuPartNumber);
                        }
                        else if (notMyLicenses.Contains(registeredLicense.License.Sku.SkuPartNumber))
                        {
                            registeredLicense.Enabled = true;
                            registeredLicense.LicenseState = false;
                            notMyLicenses.Remove(registeredLicense.License.Sku.SkuPartNumber);
                        }
                        else
                        {
                            // A registered license that is not listed stays in the list but does
                            // not take part in Test or in serialization.
                            registeredLicense.Enabled = false;
                            registeredLicense.LicenseState = false;
                        }
                    }
                }

                // Part numbers not found among registered licenses still become requirements, so a
                // stored rule keeps naming a license the registry does not list.
                foreach (string unregisteredLicense in myLicenses)
                {
                    // The placeholder SKU is built from the part number alone, with Guid.Empty and
                    // zero counts. Its display name comes from ServiceDisplayNameProvider, and the
                    // description code shows that name.
                    var requirement = new AdmM365LicenseStateRequirement(
                        new AdmM365License(new AdmM365SkuInfo(Guid.Empty, string.Empty, unregisteredLicense, 0, 0,
                            ServiceDisplayNameProvider.GetServicePlanDisplayName(unregisteredLicense)),
                            null),
                        false)
                    {
                        Enabled = true,
                        LicenseState = true
                    };
                    LicenseRequirementsList.Add(requirement);
                }

                // Unmatched '-' part numbers are appended after the unmatched '+' ones.
                foreach (string unregisteredLicense in notMyLicenses)
                {
                    var requirement = new AdmM365LicenseStateRequirement(
                        new AdmM365License(new AdmM365SkuInfo(Guid.Empty, string.Empty, unregisteredLicense, 0, 0,
                            ServiceDisplayNameProvider.GetServicePlanDisplayName(unregisteredLicense)),
                            null),
                        false)
                    {
                        Enabled = true,
                        LicenseState = false
                    };
                    LicenseRequirementsList.Add(requirement);
                }
            }
        }

        /// <summary>
        /// Returns the service requirements, initially built from all registered Microsoft 365 services.
        /// </summary>
        private List<AdmM365ServiceStateRequirement> ServiceRequirementsList
        {
            get
            {
                // Lazy load: the first read builds one requirement per registered service. Later
                // reads return the same list until a setter replaces it or clears the field.
                if (serviceRequirementsList == null)
                {
                    // The list is sized from the registry result, and its order follows the order
                    // of that result.
                    var requestedServices = AdmM365ContainerHelper.GetRegisteredServices(false);
                    serviceRequirementsList = new List<AdmM365ServiceStateRequirement>(requestedServices.Length);

                    foreach (var service in requestedServices)
                    {
                        var requirement = new AdmM365ServiceStateRequirement(service, true);
                        serviceRequirementsList.Add(requirement);
                    }
                }

                return serviceRequirementsList;
            }
        }

        /// <summary>
        /// Returns the license requirements, initially built from all registered Microsoft 365 licenses.
        /// </summary>
        private List<AdmM365LicenseStateRequirement> LicenseRequirementsList
        {
            get
            {
                // Lazy load of one requirement per registered license, kept until a setter
                // replaces or clears the field.
                if (licenseRequirementsList == null)
                {
                    // Every registered license becomes a candidate requirement. Whether each one
                    // takes part is decided later by its Enabled flag.
                    var requestedLicenses = AdmM365ContainerHelper.GetAllRegisteredLicenses(false);
                    licenseRequirementsList = new List<AdmM365LicenseStateRequirement>(requestedLicenses.Length);

                    foreach (var license in requestedLicenses)
                    {
                        var requirement = new AdmM365LicenseStateRequirement(license, true);
                        licenseRequirementsList.Add(requirement);
                    }
                }

                return licenseRequirementsList;
            }
        }

        #region ConditionBase overrides and public methods, IAdmCondition implementation

        /// <summary>
        /// Reading the lists on either object can trigger their lazy load from the registry, so
        /// comparing two fresh conditions queries the registered licenses and services.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Same-reference shortcut; it runs before any list is loaded.
            if (obj == this)
            {
                return true;
            }
            // Base-class equality must hold before the type check and the field comparison.
            if (!base.Equals(obj))
            {
                return false;
            }

            var cond = obj as M365LicenseCondition;
            if (cond == null)
            {
                return false;
            }
            if (ConditionType != cond.ConditionType)
            {
                return false;
            }
            if (LogicalOperator != cond.LogicalOperator)
            {
                return false;
            }
            // Lists must match in length and element by element in order, so the same requirements
            // in a different order make two conditions unequal.
            if (LicenseRequirementsList.Count != cond.LicenseRequirementsList.Count)
            {
                return false;
            }

            // Each pair is compared with Object.Equals, which handles null elements and then uses
            // the requirement type's own Equals.
            for (int i = 0; i < LicenseRequirementsList.Count; i++)
            {
                if (!Object.Equals(LicenseRequirementsList[i], cond.LicenseRequirementsList[i]))
                {
                    return false;
                }
            }

            if (ServiceRequirementsList.Count != cond.ServiceRequirementsList.Count)
            {
                return false;
            }

            for (int i = 0; i < ServiceRequirementsList.Count; i++)
            {
                if (!Object.Equals(ServiceRequirementsList[i], cond.ServiceRequirementsList[i]))
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Combines the base hash with every field compared in Equals. Each step multiplies by
            // 397 and XORs, so list order affects the hash just as it affects Equals.
            int hash = base.GetHashCode();

            // For example, with hash h the result after this line is (h*397) XOR the ConditionType
            // hash. Overflow wraps, since the default unchecked context applies.
            hash = (hash * 397) ^ ConditionType.GetHashCode();
            hash = (hash * 397) ^ LogicalOperator.GetHashCode();

            foreach (var lic in LicenseRequirementsList)
                hash = (hash * 397) ^ lic.GetHashCode();

            foreach (var svc in ServiceRequirementsList)
                hash = (hash * 397) ^ svc.GetHashCode();

            return hash;
        }

        public override string WhatIsChecked
        {
            get
            {
                return ConditionNameTemplates.O365LicenseConditionWhatIsChecked;
            }
        }

        public override string GetDescription(string objectName)
        {
            return GetDescriptionImpl(objectName, false);
        }

        public override string GetDescriptionXml(string objectName)
        {
            // Wraps the XML-escaped description text in a formatted-message document.
            return FormattedMessageXml.BuildDocument(GetDescriptionImpl(objectName, true));
        }

        protected override string[] GetInvolvedProperties()
        {
            return null;
        }

        /// <summary>
        /// A null command throws. For the two specific types, Test returns true when no requirement
        /// takes part.
        /// </summary>
        public override bool Test(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Retrieve the list of licenses assigned to the account
            // which is currently being tested.
            IList<M365UserLicense> assignedLicenses = GetAssignedLicenses(command);

            // The assigned licenses are fetched once, before the switch, for all four types.
            switch (ConditionType)
            {
                case ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_ISLICENSED:
                    // A null list, meaning no tenant, a non-account target or no account info,
                    // counts as unlicensed, just like an empty one.
                    return !assignedLicenses.IsNullOrEmpty();

                case ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_ISNOTLICENSED:
                    return assignedLicenses.IsNullOrEmpty();

                case ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_SERVICESPECIFIC:
                    return TestServiceSpecificConditionType(assignedLicenses);

                case ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_LICENSESPECIFIC:
                    return TestLicenseSpecificConditionType(assignedLicenses);

                // An unknown condition type throws here, whereas the description code returns
                // Strings.NotAvailable for the same value.
                default:
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.CurrentCulture, ConditionNameTemplates.ErrorConditionTypeNotSupportedTemplate,
                        this.ConditionType));
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Gets the description for the rule condition based on its settings.
        /// </summary>
        /// <param name="objectName">Object name in which the rule is set up.</param>
        /// <param name="forXml">Whether this description will be included into an XML document.</param>
        /// <returns>Human-readable description of the rule condition.</returns>
        private string GetDescriptionImpl(string objectName, bool forXml)
        {
            // Only the object name is escaped here; the requirement names are enclosed later,
            // inside JoinRequirements, when forXml is set.
            if (forXml && !string.IsNullOrEmpty(objectName))
            {
                var encoder = new XmlEncoder();
                try
                {
                    objectName = encoder.XmlElementTextEncode(objectName);
                }
                finally
                {
                    // The encoder is closed in finally so that it is released even if encoding
                    // throws.
                    encoder.Close();
                }
            }

            // Chooses the same branches as Test, but an unknown type yields Strings.NotAvailable
            // instead of throwing.
            switch (ConditionType)
            {
                case ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_ISLICENSED:
                    return GetIsLicensedDescription(objectName);

                case ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_ISNOTLICENSED:
                    return GetIsNotLicensedDescription(objectName);

                case ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_SERVICESPECIFIC:
                    return GetServiceSpecificDescription(objectName, forXml);

                case ADM_M365ACCOUNT_CONDITION_TYPE_ENUM.ADM_M365ACCOUNT_CONDITION_TYPE_LICENSESPECIFIC:
                    return GetLicenseSpecificDescription(objectName, forXml);

                default:
                    return Strings.NotAvailable;
            }
        }

        /// <summary>
        /// Uses the no-name text when the object name is null or empty; otherwise it fills the
        /// template with the name.
        /// </summary>
        private static string GetIsLicensedDescription(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
            {
                return ConditionNameTemplates.O365LicenseConditionIsLicensedNoName;
            }
            else
            {
                return string.Format(CultureInfo.CurrentCulture,
                    ConditionNameTemplates.O365LicenseConditionIsLicensedWithNameTemplate, objectName);
            }
        }

        private static string GetIsNotLicensedDescription(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
            {
                return ConditionNameTemplates.O365LicenseConditionIsNotLicensedNoName;
            }
            else
            {
                return string.Format(CultureInfo.CurrentCulture,
                    ConditionNameTemplates.O365LicenseConditionIsNotLicensedWithNameTemplate, objectName);
            }
        }

        /// <summary>
        /// Builds the human-readable description of the service-specific rule condition.
        /// </summary>
        /// <param name="objectName">Object name in which the rule is set up.</param>
        /// <param name="forXml">Whether this description will be included into an XML document.</param>
        /// <returns>Human-readable description of the rule condition.</returns>
        private string GetServiceSpecificDescription(string objectName, bool forXml)
        {
            // Names are collected in list order, so the description lists services in the same
            // order Test checks them.
            List<string> mustBeEnabled = new List<string>();
            List<string> mustBeDisabled = new List<string>();

            // Reads the field rather than the lazy property, so no registry load happens here. If
            // the list was never loaded or set, both name lists stay empty and the result is
            // Strings.NotAvailable.
            if (serviceRequirementsList != null)
            {
                foreach (var requirement in serviceRequirementsList)
                {
                    if (requirement.Enabled)
                    {
                        if (requirement.ServiceState)
                            mustBeEnabled.Add(requirement.Service.ServiceDisplayName);
                        else
                            mustBeDisabled.Add(requirement.Service.ServiceDisplayName);
                    }
                }
            }

            // Services use their display names, while Test matches on ServiceName.
            string result = BuildSpecificRequirementsDescription(
                mustBeEnabled,
                mustBeDisabled,
                ConditionNameTemplates.O365LicenseConditionServiceIsEnabledTemplate,
                ConditionNameTemplates.O365LicenseConditionServicesAreEnabledTemplate,
                ConditionNameTemplates.O365LicenseConditionServiceIsDisabledTemplate,
                ConditionNameTemplates.O365LicenseConditionServicesAreDisabledTemplate,
                forXml);

            // The object name, when present, is inserted into the outer template after the
            // requirement phrase.
            if (string.IsNullOrEmpty(objectName))
            {
                return result;
            }
            else
            {
                return string.Format(CultureInfo.CurrentCulture,
                    ConditionNameTemplates.O365LicenseConditionForTemplate, result, objectName);
            }
        }

        /// <summary>
        /// Works like the service description but lists SKU display names and uses the license
        /// templates. It reads the field directly too, so an unloaded list gives
        /// Strings.NotAvailable.
        /// </summary>
        private string GetLicenseSpecificDescription(string objectName, bool forXml)
        {
            List<string> mustBeAssigned = new List<string>();
            List<string> mustNotBeAssigned = new List<string>();

            // Only entries that take part are listed; LicenseState decides whether a license goes
            // into the must-be-assigned or the must-not-be-assigned phrase.
            if (licenseRequirementsList != null)
            {
                foreach (var requirement in licenseRequirementsList)
                {
                    if (requirement.Enabled)
                    {
                        if (requirement.LicenseState)
                            mustBeAssigned.Add(requirement.License.Sku.DisplayName);
                        else
                            mustNotBeAssigned.Add(requirement.License.Sku.DisplayName);
                    }
                }
            }

            // The required and excluded license phrases are combined with the condition's logical
            // operator.
            string result = BuildSpecificRequirementsDescription(
                mustBeAssigned,
                mustNotBeAssigned,
                ConditionNameTemplates.O365LicenseConditionLicenseIsAssignedTemplate,
                ConditionNameTemplates.O365LicenseConditionLicensesAreAssignedTemplate,
                ConditionNameTemplates.O365LicenseConditionLicenseIsNotAssignedTemplate,
                ConditionNameTemplates.O365LicenseConditionLicensesAreNotAssignedTemplate,
                forXml);

            if (string.IsNullOrEmpty(objectName))
            {
                return result;
            }
            else
            {
                return string.Format(CultureInfo.CurrentCulture,
                    ConditionNameTemplates.O365LicenseConditionSpecificLicensesTemplate, result, objectName);
            }
        }

        /// <summary>
        /// Assembles a phrase with the list of services or licenses which should be enabled for users.
        /// This may be followed by a second phrase with the list of services or licenses which should be disabled for users.
        /// The phrases differ depending on the number of list items.
        /// Items are joined with "or" / "and" as specified in condition settings.
        /// </summary>
        private string BuildSpecificRequirementsDescription(
            IList<string> mustBeEnabled,
            IList<string> mustBeDisabled,
            string templateMustBeEnabledSingle,
            string templateMustBeEnabledMulti,
            string templateMustBeDisabledSingle,
            string templateMustBeDisabledMulti,
            bool forXml)
        {
            // Each phrase is built only when its list has items; a null phrase means that side is
            // left out.
            string enabledRequirements = null;
            if (!mustBeEnabled.IsNullOrEmpty())
            {
                enabledRequirements = JoinRequirements(
                    mustBeEnabled,
                    LogicalOperator,
                    forXml,
                    templateMustBeEnabledSingle,
                    templateMustBeEnabledMulti);
            }

            string disabledRequirements = null;
            if (!mustBeDisabled.IsNullOrEmpty())
            {
                disabledRequirements = JoinRequirements(
                    mustBeDisabled,
                    LogicalOperator,
                    forXml,
                    templateMustBeDisabledSingle,
                    templateMustBeDisabledMulti);
            }

            string result;
            // With both phrases present, they are joined with the same operator word used inside
            // each phrase. For example, required {A, B} and excluded {C} under AND give the multi
            // "enabled" phrase for "A and B", then the operator word, then the single "disabled"
            // phrase for "C".
            if (enabledRequirements != null && disabledRequirements != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(enabledRequirements);
                sb.Append(' ');
                // The operator word comes from GetLogicalOperatorName, so an unknown operator
                // shows Strings.NotAvailable between the two phrases.
                sb.Append(GetLogicalOperatorName(LogicalOperator));
                sb.Append(' ');
                sb.Append(disabledRequirements);

                result = sb.ToString();
            }
            else if (enabledRequirements != null)
            {
                result = enabledRequirements;
            }
            else if (disabledRequirements != null)
            {
                result = disabledRequirements;
            }
            else
            {
                // With no requirement taking part on either side, the description is
                // Strings.NotAvailable rather than an empty string.
                return Strings.NotAvailable;
            }

            return result;
        }

        /// <summary>
        /// Joins a list of items (services or licenses) into a phrase with the "or"/"and" conjunction,
        /// encloses each item for XML output if needed and inserts the entire list into the template.
        /// </summary>
        private static string JoinRequirements(
            IList<string> itemDisplayNames,
            ADM_LOGICALOPERATION_ENUM logicalOperator,
            bool forXml,
            string templateSingle,
            string templateMulti)
        {
            // Items are joined as name, space, operator word, space, name; for example ["A", "B",
            // "C"] becomes "A or B or C" under OR.
            const char itemSeparator = ' ';
            string logicalOperatorName = GetLogicalOperatorName(logicalOperator);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < itemDisplayNames.Count; i++)
            {
                // The separator goes before every item except the first, so a single item gets no
                // operator word.
                if (i > 0)
                {
                    sb.Append(itemSeparator);
                    sb.Append(logicalOperatorName);
                    sb.Append(itemSeparator);
                }

                string itemName = itemDisplayNames[i];
                // Each display name is enclosed separately for XML output, so names are marked
                // item by item rather than as one string.
                if (forXml)
                {
                    itemName = FormattedMessageUtils.EnclosePropertyName(itemName, true);
                }

                sb.Append(itemName);
            }

            // The single-item template is used for one item and for any OR list, since one of
            // several is enough. The multi-item template is used only for AND with two or more
            // items.
            if (itemDisplayNames.Count == 1
                || logicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR)
            {
                return string.Format(CultureInfo.CurrentCulture, templateSingle, sb);
            }
            else
            {
                return string.Format(CultureInfo.CurrentCulture, templateMulti, sb);
            }
        }

        /// <summary>
        /// Maps the operator to its text; an unknown value gives Strings.NotAvailable rather than
        /// throwing.
        /// </summary>
        private static string GetLogicalOperatorName(ADM_LOGICALOPERATION_ENUM logicalOperator)
        {
            switch (logicalOperator)
            {
                case ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_OR:
                    return ConditionNameTemplates.LogicalOperatorOr;

                case ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND:
                    return ConditionNameTemplates.LogicalOperatorAnd;

                default:
                    return Strings.NotAvailable;
            }
        }

        /// <summary>
        /// Checks whether an account has the required Microsoft 365 services enabled or disabled.
        /// </summary>
        private bool TestServiceSpecificConditionType(IList<M365UserLicense> licenses)
        {
            // A null license list (no tenant, non-account target or no account info) gives a null
            // set, which the checks below treat as "no service enabled".
            var enabledServices = licenses != null ? GetEnabledM365Services(licenses): null;

            // Stays null until the first requirement that takes part is reached, so a list where
            // no entry takes part can be told apart from a real result.
            Nullable<bool> result = null;

            // With AND, the result is true until a requirement is not met.
            // With OR, the result is false until a requirement is met.
            bool initialResult = LogicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;

            // Requirements are checked in list order, and the loop stops early, so later entries
            // may never be looked at.
            foreach (var registeredService in ServiceRequirementsList)
            {
                // Entries whose Enabled is false do not affect the result at all.
                if (registeredService.Enabled)
                {
                    if (result == null)
                    {
                        result = initialResult;
                    }

                    // Holds whether this requirement is met, not only whether the service is on.
                    // For example, a must-be-disabled requirement for service "b" is met when "b"
                    // is missing from the enabled set.
                    bool userHasEnabledService;
                    if (registeredService.ServiceState)
                    {
                        // The user must have this Microsoft 365 service enabled.
                        userHasEnabledService = enabledServices != null && enabledServices.Contains(registeredService.Service.ServiceName);
                    }
                    else
                    {
                        // The user must NOT have this Microsoft 365 service enabled.
                        userHasEnabledService = enabledServices == null || !enabledServices.Contains(registeredService.Service.ServiceName);
                    }

                    // Worked example under AND with +a, -b: if the user has a enabled and b not,
                    // both are met and the result stays true; if b is enabled, the second check
                    // sets false and stops.
                    if (initialResult)
                    {
                        // AND: stop at the first requirement that is not met.
                        if (userHasEnabledService)
                        {
                            continue;
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    {
                        // OR: stop at the first requirement that is met.
                        if (userHasEnabledService)
                        {
                            result = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }

            // When no requirement takes part, the condition passes, under both AND and OR.
            if (result == null)
            {
                // No requirements are specified.
                result = true;
            }

            return result.Value;
        }

        /// <summary>
        /// Same short-circuit rules as the service check, but it matches SKU part numbers against
        /// the assigned licenses ignoring case.
        /// </summary>
        private bool TestLicenseSpecificConditionType(IList<M365UserLicense> assignedLicenses)
        {
            // Null until the first requirement that takes part, which tells "no requirements"
            // apart from a computed result.
            Nullable<bool> result = null;

            // True for AND, so that every requirement must hold. False for OR, so that one met
            // requirement is enough.
            bool initialResult = LogicalOperator == ADM_LOGICALOPERATION_ENUM.ADM_LOGICALOPERATION_AND;

            // Checked in list order, with an early exit on the deciding entry.
            foreach (var requirement in LicenseRequirementsList)
            {
                if (requirement.Enabled)
                {
                    if (result == null)
                    {
                        result = initialResult;
                    }

                    // Holds whether this requirement is met. A null assigned list means every
                    // must-be-assigned requirement fails and every must-not-be-assigned
                    // requirement passes.
                    bool userHasLicense;
                    if (requirement.LicenseState)
                    {
                        // The user must have this Microsoft 365 license assigned.
                        userHasLicense = assignedLicenses != null
                            && assignedLicenses.Any(
                                l => l.SkuPartNumber.Equals(requirement.License.Sku.SkuPartNumber, StringComparison.OrdinalIgnoreCase));
                    }
                    else
                    {
                        // The user must NOT have this Microsoft 365 license assigned.
                        userHasLicense = assignedLicenses == null
                            || !assignedLicenses.Any(
                                l => l.SkuPartNumber.Equals(requirement.License.Sku.SkuPartNumber, StringComparison.OrdinalIgnoreCase));
                    }

                    // Example under OR with +P1, +P2 and an account holding only P2: P1 is not met
                    // and the loop continues, then P2 sets true and stops.
                    if (initialResult)
                    {
                        // AND: stop at the first requirement that is not met.
                        if (userHasLicense)
                        {
                            continue;
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    {
                        // OR: stop at the first requirement that is met.
                        if (userHasLicense)
                        {
                            result = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
            }

            // With no requirement taking part, the license-specific condition passes for every
            // account.
            if (result == null)
            {
                // No requirements are specified.
                result = true;
            }

            return result.Value;
        }

        /// <summary>
        /// Returns null in three cases: the target has no associated tenant, the target is not a
        /// Microsoft 365 account, or no account info was returned. It throws only when a tenant is
        /// found without credentials.
        /// </summary>
        private static IList<M365UserLicense> GetAssignedLicenses(ICommand command)
        {
            // The tenant is looked up from the command's target object through the shared tenant
            // manager instance.
            var tenant = M365TenantManager.Instance.GetAssociatedTenant(command.TargetObject);
            if (tenant == null)
            {
                return null;
            }

            // The missing-credential check comes before the account cast, so a tenant with no
            // credentials throws even if the target is not an account.
            if (tenant.Credential == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                    ConditionNameTemplates.ErrorCheckO365LicenseConditionNoTenantCredentialsTemplate, tenant.Name));
            }

            // Targets that do not implement IM365Account are treated as having no licenses instead
            // of causing an error.
            var account = command.TargetObject as IM365Account;
            if (account == null)
            {
                return null;
            }

            // The null-conditional operator turns a missing account info into a null list rather
            // than an exception.
            return account.GetAccountInfo(tenant)?.Licenses;
        }

        /// <summary>
        /// Iterates through the user licenses to collect the names of all services enabled in them.
        /// </summary>
        /// <param name="licenses">User licenses.</param>
        /// <returns>
        /// A case-insensitive set of enabled service names, or null if no licenses are given.
        /// </returns>
        private static HashSet<string> GetEnabledM365Services(IList<M365UserLicense> licenses)
        {
            // A null input returns null, which callers read as "no services enabled". An empty
            // license list instead returns an empty set.
            if (licenses == null)
            {
                return null;
            }

            // Case-insensitive, so that lookups in the service test ignore case, matching how the
            // serialized names are parsed.
            HashSet<string> enabledServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var license in licenses)
            {
                // The set is a union across all licenses, so a service enabled in one license and
                // disabled in another counts as enabled.
                foreach (var service in license.Services)
                {
                    // Only enabled services are added; disabled ones in a license are left out.
                    if (service.Enabled)
                    {
                        enabledServices.Add(service.ServiceName);
                    }
                }
            }

            return enabledServices;
        }

        #endregion
    }
}
