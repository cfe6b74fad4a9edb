using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.CloudServices.Office365;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace Daldalio.Adaxes.Adsi.CloudServices.Office365
{
    /// <summary>
    /// Performs save/load for Office 365 account properties into/from IAdmPropertyList
    /// </summary>
    internal static class AdmO365AccountPersistHelper
    {
        // An object stored in ADSI cache contains the following O365 related properties:
        //
        // "adm-O365AccountLocation" with the control code ADS_PROPERTY_CLEAR
        //      - set to clear the current Location property value (no value is specified)
        // "adm-O365AccountLocation" with the control code ADS_PROPERTY_UPDATE
        //      - set to update the current Location property value (single value is specified)
        // "adm-O365AccountLocation" with the control code ADS_PROPERTY_NONE
        //      - set to keep current Location property value (no explicit updates specified)
        //      - might be absent in the cached O365 account object
        // "adm-O365AccountBlocked" with the control code ADS_PROPERTY_UPDATE
        //      - represents a new SignInBlocked value
        // "adm-O365AccountBlocked" with the control code ADS_PROPERTY_NONE
        //      - represents a current SignInBlocked value
        //      - not saved when only modifications are saved
        // "adm-O365AccountLicenses" with the control code ADS_PROPERTY_CLEAR
        //      - set to revoke all licenses (no values should be specified)
        // "adm-O365AccountLicenses" with the control code ADS_PROPERTY_DELETE
        //      - represents all licenses to revoke
        // "adm-O365AccountLicenses" with the control code ADS_PROPERTY_APPEND
        //      - represents all licenses to be assigned without an explicit flag for services assignments
        // "adm-O365AccountLicenses" with the control code ADS_PROPERTY_UPDATE
        //      - represents all license to be assigned/revoked with an explicit modification flags for each service in each license
        //      - these modification flags are reflected and could be loaded, updated and saved separately per service in each license

        // A non-empty InitialPassword property of AdmO365AccountProperties is saved as a value for the adm-O365AccountInitialPassword property.


        // When assigning a license:
        // +License
        private const string AssignLicensePrefix = "+";

        // When revoking a license:
        // -License
        private const string RevokeLicensePrefix = "-";

        /// <summary>
        /// The same character splits license from services when reading and joins them when
        /// writing; changing it breaks values that are already cached.
        /// </summary>
        private const char ServiceAssignmentSeparator = ',';
        // When assigning a service:
        // +Service
        // When revoking a service:
        // -Service

        // Examples of the whole value for a single license (that is an item of the array):
        // When assigning all services for a license (or when the license doesn't have any services at all):
        // +License
        // When assigning a license with individual service assignment flags for each service:
        // +License,+Service1,-Service2,Service3

        // In case the license values contain individual services assign/revoke flags,
        // the values will have a slighly different format in UPDATE and APPEND operation types.

        // In case of APPEND operation type:
        // License
        // License,+Service1,-Service2,Service3
        //
        //The format of the values for UPDATE operation type is as follows: 
        //+License
        //-License
        //+License,+Service1,-Service2,Service3


        public static void RemoveO365AccountProperties(IAdmPropertyList propertyList)
        {
            try
            {
                // Each reset is wrapped on its own so that a property missing from the list does
                // not stop the other two from being reset.
                propertyList.ResetPropertyItem("adm-O365AccountLocation");
            }
            catch (COMException)
            {
            }

            try
            {
                propertyList.ResetPropertyItem("adm-O365AccountLicenses");
            }
            catch (COMException)
            {
            }

            try
            {
                propertyList.ResetPropertyItem("adm-O365AccountBlocked");
            }
            catch (COMException)
            {
            }
        }


        public static IADsPropertyEntry SaveLocation(AdmO365AccountProperties properties, bool saveModificationsOnly)
        {
            // A modification flag takes precedence over saveModificationsOnly: the change is
            // always written out.
            if (properties.LocationModificationEnabled)
            {
                // An empty string counts as no location, so it turns into CLEAR instead of an
                // UPDATE with an empty value.
                if (!String.IsNullOrEmpty(properties.Location))
                {
                    // Value set has changed
                    // Update the current value
                    return new AdsPropertyEntry("adm-O365AccountLocation", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, properties.Location);
                }
                else
                {
                    // Value was reset
                    // Clear the current value
                    return new AdsPropertyEntry("adm-O365AccountLocation", ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, null);
                }
            }

            // No modifications to save - keep the current value
            if (!saveModificationsOnly && !String.IsNullOrEmpty(properties.Location))
            {
                // NONE carries the current value without changing it, and LoadLocation maps it
                // back with the modification flag off.
                return new AdsPropertyEntry("adm-O365AccountLocation", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE, properties.Location);
            }

            // With no change and no value, the property is left out altogether.
            return null;
        }

        public static IADsPropertyEntry SaveSignInBlocked(AdmO365AccountProperties properties, bool saveModificationsOnly)
        {
            // The value is a bool, so there is no clear case; unchanged values are written as NONE
            // unless only modifications are wanted.
            if (properties.SignInBlockedModificationEnabled)
            {
                // Value set has changed
                // Update the current value
                return new AdsPropertyEntry("adm-O365AccountBlocked", ADSTYPEENUM.ADSTYPE_BOOLEAN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, properties.SignInBlocked);
            }
            else if (!saveModificationsOnly)
            {
                // No modifications to save - keep the current value
                return new AdsPropertyEntry("adm-O365AccountBlocked", ADSTYPEENUM.ADSTYPE_BOOLEAN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE, properties.SignInBlocked);
            }

            return null;
        }

        public static IADsPropertyEntry SaveLicenses(AdmO365AccountProperties properties)
        {
            // Revoke-all wins over every entry in LicenseList; per-license values are not saved
            // alongside CLEAR.
            if (properties.RevokeAllLicenses)
            {
                return new AdsPropertyEntry("adm-O365AccountLicenses", ADSTYPEENUM.ADSTYPE_UNKNOWN, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR);
            }
            else
            {
                // Only licenses with AssignedModificationEnabled produce a value, so untouched
                // licenses are skipped without notice.
                List<object> values = new List<object>(properties.LicenseList.Count);
                foreach (AdmO365License license in properties.LicenseList)
                {
                    string value = BuildValueForLicense(license);
                    if (!String.IsNullOrEmpty(value))
                    {
                        values.Add(value);
                    }
                }

                if (values.Count > 0)
                {
                    // Always written as UPDATE, in which every value starts with + or -, for
                    // example "+SKU,+Svc1,-Svc2".
                    return new AdsPropertyEntry("adm-O365AccountLicenses", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, values.ToArray());
                }

                // With nothing modified no entry is returned, so the cached licenses stay
                // untouched.
                return null;
            }
        }

        public static IADsPropertyEntry SaveInitialPassword(AdmO365AccountProperties properties)
        {
            // A null or empty password produces no entry; it is never written as CLEAR.
            if (!String.IsNullOrEmpty(properties.InitialPassword))
            {
                return new AdsPropertyEntry("adm-O365AccountInitialPassword", ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING, ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, properties.InitialPassword);
            }

            return null;
        }

        public static void LoadLocation(AdmO365AccountProperties properties, IADsPropertyEntry propertyEntry)
        {
            // Any other control code leaves Location and its flag as they were.
            switch (propertyEntry.ControlCode)
            {
                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                    // Property cleared
                    properties.Location = null;
                    // Matches SaveLocation, which writes CLEAR only for an enabled modification
                    // with an empty location.
                    properties.LocationModificationEnabled = true;    // On save clear the current value
                    break;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE:
                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                    // Property updated
                    string[] values = AdsPropertyEntry.ExtractRawValues<string>(propertyEntry, false);
                    if (values == null || values.Length == 0)
                    {
                        // Location was set to null explicitly
                        properties.Location = null;
                    }
                    else
                    {
                        // Exactly one value is expected
                        properties.Location = values[0];
                    }
                    // NONE restores the value without marking it modified, so a second save does
                    // not turn it into an update.
                    properties.LocationModificationEnabled = (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE);
                    break;
            }
        }

        public static void LoadSignInBlocked(AdmO365AccountProperties properties, IADsPropertyEntry propertyEntry)
        {
            // CLEAR and any other code are ignored; SaveSignInBlocked never writes CLEAR.
            if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE
                || propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE)
            {
                bool[] values = AdsPropertyEntry.ExtractRawValues<bool>(propertyEntry, false);
                // With no values the existing SignInBlocked and its flag stay as they were.
                if (values != null && values.Length > 0)
                {
                    // Just one value is expected
                    properties.SignInBlocked = values[0];
                    properties.SignInBlockedModificationEnabled = (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE);
                }
            }
        }

        public static void LoadLicenses(AdmO365AccountProperties properties, IADsPropertyEntry propertyEntry)
        {
            // Both stay null for codes that do not use them, and the null checks below depend on
            // that.
            Dictionary<string, ServiceModificationInfo> assignedLicenses = null;
            HashSet<string> revokedLicenses = null;

            switch (propertyEntry.ControlCode)
            {
                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                    // Revoke all licenses
                    properties.RevokeAllLicenses = true;
                    // Returns before touching LicenseList, so per-license flags are left as they
                    // were.
                    return;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                    // In this case values format can vary per license (see comments in the beginning of the .cs file)
                    // Initialize both lists and assign given licenses to corresponding lists
                    // Assign operation is prefixed with AssignLicensePrefix and revoke operation is prefixed with RevokeLicensePrefix
                    assignedLicenses = new Dictionary<string, ServiceModificationInfo>(StringComparer.OrdinalIgnoreCase);
                    revokedLicenses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    // Values without a + or - prefix are skipped silently in UPDATE format.
                    foreach (string value in AdsPropertyEntry.ExtractRawValues<string>(propertyEntry, false))
                    {
                        if (value.StartsWith(AssignLicensePrefix, StringComparison.Ordinal))
                        {
                            ServiceModificationInfo serviceModificationInfo = GetServiceModificationInfo(value);
                            // Dictionary.Add throws when the same SKU appears twice, ignoring
                            // case.
                            assignedLicenses.Add(GetSkuPartNumber(value), serviceModificationInfo);
                        }
                        else if (value.StartsWith(RevokeLicensePrefix, StringComparison.Ordinal))
                        {
                            revokedLicenses.Add(GetSkuPartNumber(value));
                        }
                    }
                    break;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                    // In this case values format can vary per license (see comments in the beginning of the .cs file)
                    // Initialize the list of assigned licenses. All assigned licenses will be processed within the foreach loop below
                    assignedLicenses = new Dictionary<string, ServiceModificationInfo>(StringComparer.OrdinalIgnoreCase);
                    // APPEND values have no license prefix, and GetSkuPartNumber still strips one
                    // if it is there.
                    foreach (string value in AdsPropertyEntry.ExtractRawValues<string>(propertyEntry, false))
                    {
                        ServiceModificationInfo serviceModificationInfo = GetServiceModificationInfo(value);
                        assignedLicenses.Add(GetSkuPartNumber(value), serviceModificationInfo);
                    }
                    break;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                    // Initialize the list of revoked licenses. All revoked licenses will be processed within the foreach loop below
                    revokedLicenses = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    // DELETE values are taken as plain SKU names; a leading prefix is not stripped
                    // here.
                    revokedLicenses.UnionWith(AdsPropertyEntry.ExtractRawValues<string>(propertyEntry, false));
                    break;
            }

            // Process all licenses. Some licenses may be revoked and some assigned (+ may have an initialized list of services to assign/revoke)
            foreach (AdmO365License license in properties.LicenseList)
            {
                // A SKU listed as both assigned and revoked is treated as assigned, because this
                // branch is checked first.
                if (assignedLicenses != null && assignedLicenses.ContainsKey(license.Sku.SkuPartNumber))
                {
                    // Licenses to assign
                    license.Assigned = true;
                    license.AssignedModificationEnabled = true;

                    // Initialize assign/revoke flags for all services per license
                    ServiceModificationInfo serviceModifications = assignedLicenses[license.Sku.SkuPartNumber];
                    // Removing matched SKUs leaves only the unknown ones, which are added further
                    // down as unavailable licenses.
                    assignedLicenses.Remove(license.Sku.SkuPartNumber);

                    InitServices(license, serviceModifications);
                }
                else if (revokedLicenses != null && revokedLicenses.Contains(license.Sku.SkuPartNumber))
                {
                    // Licenses to revoke
                    license.Assigned = false;
                    license.AssignedModificationEnabled = true;
                    revokedLicenses.Remove(license.Sku.SkuPartNumber);

                    // All services assignments are to be set to false in this case (revoked)
                    IAdmO365ServiceAssignment[] services = license.Services;
                    if (services != null)
                    {
                        foreach (IAdmO365ServiceAssignment serviceAssignment in services)
                        {
                            serviceAssignment.Assigned = false;
                            // The revoke is carried by the license itself, so no per-service flag
                            // is kept and none is saved.
                            serviceAssignment.AssignedModificationEnabled = false;
                        }
                    }
                }
            }


            // Unknown SKUs are kept so that a later save writes them back instead of dropping
            // them.
            if (assignedLicenses != null)
            {

                // There still remain assigned licenses which are not used within Adaxes - add them to LicenseList as unavailable
                foreach (var item in assignedLicenses)
                {
                    // The license has no known services, so InitServices adds every named service
                    // as unavailable.
                    AdmO365License license = new AdmO365License(AdmO365SkuInfo.CreateUnavailableSkuInfo(item.Key), null);
                    license.Assigned = true;
                    license.AssignedModificationEnabled = true;

                    // Initialize assign/revoke flags for all services per license
                    ServiceModificationInfo serviceModifications = item.Value;
                    InitServices(license, serviceModifications);

                    properties.LicenseList.Add(license);
                }
            }

            if (revokedLicenses != null)
            {
                // There still remain revoked licenses which are not used within Adaxes - add them to LicenseList as unavailable
                foreach (string revokedLicense in revokedLicenses)
                {
                    AdmO365License license = new AdmO365License(AdmO365SkuInfo.CreateUnavailableSkuInfo(revokedLicense), null);
                    license.Assigned = false;
                    license.AssignedModificationEnabled = true;

                    properties.LicenseList.Add(license);
                }
            }
        }

        public static void LoadInitialPassword(AdmO365AccountProperties properties, IADsPropertyEntry propertyEntry)
        {
            if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            {
                string[] values = AdsPropertyEntry.ExtractRawValues<string>(propertyEntry, false);
                if (values != null && values.Length > 0)
                {
                    // Exactly one value is expected
                    properties.InitialPassword = values[0];
                }
            }
            else if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                // Property cleared
                properties.InitialPassword = null;
            }
        }


        /// <summary>
        /// Determines whether the license with the specified SKU part number was actually assigned based on the given license property values
        /// </summary>
        /// <param name="skuPartNumber">SKU part number</param>
        /// <param name="propertyValues">License property values (property values retrieved from an account on which the license is assigned)</param>
        /// <returns>true if the license with the specified SKU part number was assigned; otherwise, false</returns>
        public static bool IsLicenseAssigned(string skuPartNumber, string[] propertyValues)
        {
            // A null or empty SKU never matches, even when a value is empty.
            if (String.IsNullOrEmpty(skuPartNumber))
            {
                return false;
            }

            // Throws if propertyValues is null. Values are expected without a prefix, e.g. "SKU"
            // or "SKU,Svc1".
            foreach (string propertyValue in propertyValues)
            {
                if (IsLicenseAssigned(skuPartNumber, propertyValue))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the service with the specified service name is assigned to the license with the specified SKU part number 
        /// based on the given license property values
        /// </summary>
        /// <param name="skuPartNumber">SKU part number of the license to check if the specified service is assigned to</param>
        /// <param name="serviceName">Name of the service to check whether it is assigned to the specified license</param>
        /// <param name="propertyValues">License property values</param>
        /// <returns>true if the service, specified by its service name, is assigned to the license with the specified SKU part number; otherwise, false</returns>
        public static bool IsServiceAssigned(string skuPartNumber, string serviceName, string[] propertyValues)
        {
            if (String.IsNullOrEmpty(skuPartNumber))
            {
                return false;
            }
            if (String.IsNullOrEmpty(serviceName))
            {
                return false;
            }

            foreach (string propertyValue in propertyValues)
            {
                // The service must sit inside the value of that same license; a match in another
                // license does not count.
                if (IsLicenseAssigned(skuPartNumber, propertyValue) && IsServiceAssigned(serviceName, propertyValue))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Builds the unprefixed form listing only enabled services, e.g. "SKU,Svc1,Svc2", which
        /// the IsLicenseAssigned and IsServiceAssigned checks read back.
        /// </summary>
        public static string BuildValueForLicense(string skuPartNumber, IEnumerable<AdmO365Service> services)
        {
            if (String.IsNullOrEmpty(skuPartNumber))
            {
                return null;
            }

            StringBuilder valueBuilder = new StringBuilder();
            valueBuilder.Append(skuPartNumber);
            if (services != null)
            {
                // Append each enabled service of the license
                foreach (AdmO365Service service in services)
                {
                    if (service != null && service.Enabled)
                    {
                        valueBuilder.Append(ServiceAssignmentSeparator);
                        valueBuilder.Append(service.ServiceName);
                    }
                }
            }

            return valueBuilder.ToString();
        }


        private static void InitServices(AdmO365License license, ServiceModificationInfo serviceModifications)
        {
            // When the value names no services, the existing per-service flags are left unchanged.
            if (serviceModifications.AssignedServices == null && serviceModifications.RevokedServices == null)
            {
                return;
            }

            IAdmO365ServiceAssignment[] services = license.Services;
            if (services != null)
            {
                foreach (IAdmO365ServiceAssignment service in services)
                {
                    if (serviceModifications.AssignedServices != null && serviceModifications.AssignedServices.Contains(service.Service.ServiceName))
                    {
                        service.Assigned = true;
                        service.AssignedModificationEnabled = true;
                        // Matched names are removed so that only unknown service names are left
                        // for the loops below.
                        serviceModifications.AssignedServices.Remove(service.Service.ServiceName);
                    }
                    else if (serviceModifications.RevokedServices != null && serviceModifications.RevokedServices.Contains(service.Service.ServiceName))
                    {
                        service.Assigned = false;
                        service.AssignedModificationEnabled = true;
                        serviceModifications.RevokedServices.Remove(service.Service.ServiceName);
                    }
                    else
                    {
                        // Service not revoked or assigned explicitly - setting by default
                        service.AssignedModificationEnabled = false;
                    }
                }
            }

            // The sets are changed in place, so the ServiceModificationInfo passed in must not be
            // used again afterwards.
            if (serviceModifications.AssignedServices != null)
            {
                // All these services are modified and assigned but actually do not represent known services
                foreach (string serviceName in serviceModifications.AssignedServices)
                {
                    AdmO365ServiceAssignment serviceAssignment = new AdmO365ServiceAssignment(AdmO365Service.CreateUnavailableService(serviceName));
                    serviceAssignment.Assigned = true;
                    serviceAssignment.AssignedModificationEnabled = true;
                    license.AddService(serviceAssignment);
                }
            }
            if (serviceModifications.RevokedServices != null)
            {
                // All these services are modified and revoked but actually do not represent known services
                foreach (string serviceName in serviceModifications.RevokedServices)
                {
                    AdmO365ServiceAssignment serviceAssignment = new AdmO365ServiceAssignment(AdmO365Service.CreateUnavailableService(serviceName));
                    serviceAssignment.Assigned = false;
                    serviceAssignment.AssignedModificationEnabled = true;
                    license.AddService(serviceAssignment);
                }
            }
        }


        // Builds a string of values for the given license
        private static string BuildValueForLicense(AdmO365License license)
        {
            // An unmodified license returns null, and SaveLicenses drops it.
            if (!license.AssignedModificationEnabled)
            {
                // Just in case - although this property should always have AssignedModificationEnabled set to true
                return null;
            }

            if (license.Assigned)
            {
                StringBuilder valueBuilder = new StringBuilder();
                valueBuilder.Append(AssignLicensePrefix);
                valueBuilder.Append(license.Sku.SkuPartNumber);

                IAdmO365ServiceAssignment[] services = license.Services;
                if (services != null)
                {
                    foreach (IAdmO365ServiceAssignment service in services)
                    {
                        if (service != null && service.AssignedModificationEnabled)
                        {
                            valueBuilder.Append(ServiceAssignmentSeparator);
                            // Services use the same +/- characters as licenses, e.g.
                            // "+SKU,+Svc1,-Svc2".
                            valueBuilder.Append(service.Assigned ? AssignLicensePrefix : RevokeLicensePrefix);
                            valueBuilder.Append(service.Service.ServiceName);
                        }
                    }
                }

                return valueBuilder.ToString();
            }
            else
            {
                // A revoke never lists services, because LoadLicenses resets all services of a
                // revoked license.
                return RevokeLicensePrefix + license.Sku.SkuPartNumber;
            }
        }


        /// <summary>
        /// Determines whether the license with the specified SKU part number was actually assigned based on the given license property value
        /// </summary>
        /// <param name="skuPartNumber">SKU part number to check whether the license is assigned or not</param>
        /// <param name="propertyValue">License property value element for a single license</param>
        /// <returns>true if the license with the specified SKU part number was assigned; otherwise, false</returns>
        private static bool IsLicenseAssigned(string skuPartNumber, string propertyValue)
        {
            if (String.IsNullOrEmpty(propertyValue))
            {
                return false;
            }

            // Also checks for the separator so that "SKU" does not match "SKU2,..."; the first
            // element is the license name, never a service.
            return propertyValue.Equals(skuPartNumber, StringComparison.OrdinalIgnoreCase) || propertyValue.StartsWith(skuPartNumber + ServiceAssignmentSeparator, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether the service is actually assigned based on the given license property value
        /// </summary>
        /// <param name="serviceName">Service name to check whether the service is assigned or not</param>
        /// <param name="propertyValue">License property value element for a single license, containing the specified service</param>
        /// <returns>true if the service (specified by its service name) is assigned; otherwise, false</returns>
        private static bool IsServiceAssigned(string serviceName, string propertyValue)
        {
            if (String.IsNullOrEmpty(propertyValue))
            {
                return false;
            }

            // Wrapping in separators keeps partial names from matching; IndexOf > 0 skips the
            // license slot at position 0.
            return propertyValue.IndexOf(ServiceAssignmentSeparator + serviceName + ServiceAssignmentSeparator, StringComparison.OrdinalIgnoreCase) > 0
                || propertyValue.EndsWith(ServiceAssignmentSeparator + serviceName, StringComparison.OrdinalIgnoreCase);
        }


        private static ServiceModificationInfo GetServiceModificationInfo(string value)
        {
            ServiceModificationInfo serviceModificationInfo = new ServiceModificationInfo();

            if (String.IsNullOrEmpty(value))
            {
                return serviceModificationInfo;
            }

            int serviceSeparatorIndex = value.IndexOf(ServiceAssignmentSeparator);
            if (serviceSeparatorIndex < 0)
            {
                // Assign all services to the license
                return serviceModificationInfo;
            }

            // Element 0 is the license and is skipped; service entries without a + or - prefix are
            // ignored.
            string[] servicesToAssignOrRevoke = value.Split(ServiceAssignmentSeparator);
            if (servicesToAssignOrRevoke.Length > 1)
            {
                // Assign individual services flags where needed
                for (int i = 1; i < servicesToAssignOrRevoke.Length; i++)
                {
                    string serviceValue = servicesToAssignOrRevoke[i];
                    if (serviceValue.StartsWith(AssignLicensePrefix, StringComparison.Ordinal))
                    {
                        if (serviceModificationInfo.AssignedServices == null)
                        {
                            serviceModificationInfo.AssignedServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        }

                        serviceModificationInfo.AssignedServices.Add(serviceValue.Substring(AssignLicensePrefix.Length));
                    }
                    else if (serviceValue.StartsWith(RevokeLicensePrefix, StringComparison.Ordinal))
                    {
                        if (serviceModificationInfo.RevokedServices == null)
                        {
                            serviceModificationInfo.RevokedServices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        }

                        serviceModificationInfo.RevokedServices.Add(serviceValue.Substring(RevokeLicensePrefix.Length));
                    }
                }
            }

            return serviceModificationInfo;
        }

        private static string GetSkuPartNumber(string value)
        {
            // Strip assign and revoke prefixes
            // For values in the first element of the array the separator char might not be found 

            if (String.IsNullOrEmpty(value))
            {
                return String.Empty;
            }

            string skuString;

            int serviceSeparatorIndex = value.IndexOf(ServiceAssignmentSeparator);
            // Greater than zero rather than zero or more: a value that starts with the separator
            // is kept whole.
            if (serviceSeparatorIndex > 0)
            {
                skuString = value.Substring(0, serviceSeparatorIndex);
            }
            else
            {
                skuString = value;
            }

            if (skuString.StartsWith(AssignLicensePrefix, StringComparison.Ordinal))
            {
                return skuString.Substring(AssignLicensePrefix.Length);
            }
            else if (skuString.StartsWith(RevokeLicensePrefix, StringComparison.Ordinal))
            {
                return skuString.Substring(RevokeLicensePrefix.Length);
            }

            return skuString;
        }


        /// <summary>
        /// A null set means no services of that kind; an empty set is never created.
        /// </summary>
        private struct ServiceModificationInfo
        {
            public HashSet<string> AssignedServices;
            public HashSet<string> RevokedServices;
        }
    }
}
