/*
 * Translates the Microsoft 365 account settings held in an AdmM365AccountProperties object into
 * property-cache entries, and reads such entries back. Each Save method builds at most one entry,
 * or returns null when there is nothing to write. It picks the control code from the modification
 * flags: UPDATE for a changed value, CLEAR for an erased one, and NONE for an unchanged value that
 * is sent only when not saving modifications only. The Load methods read an entry's control code
 * and values back into the properties object, restoring both the values and the modification
 * flags. Licenses are written as prefixed strings such as "+SKU,+svcA,-svcB" or "-SKU", which
 * private helpers parse back, creating license and service objects on demand for names the lists
 * do not hold. IsLicenseAssigned, IsServiceAssigned and the public BuildValueForLicense use a
 * separate unprefixed form, "SKU,svcA,svcB".
 */
using System;
using System.Collections.Generic;
using System.Text;

using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;

namespace Daldalio.Adaxes.Adsi.CloudServices
{
    /// <summary>
    /// Converts Microsoft 365 account properties to and from property cache entries.
    /// </summary>
    internal static class AdmM365AccountPersistHelper
    {
        /// <summary>
        /// Marks an assigned license in the encoded license values. The same sign also marks an
        /// assigned service inside a value, as in "+E3,+A".
        /// </summary>
        private const string assignLicensePrefix = "+";
        /// <summary>
        /// Marks a revoked license, as in "-P1", and also a revoked service inside an assigned
        /// license's value, as in "+E3,-B".
        /// </summary>
        private const string revokeLicensePrefix = "-";
        /// <summary>
        /// Separates the SKU part number from the service entries that follow it, in both the
        /// prefixed and the unprefixed value forms.
        /// </summary>
        private const char serviceAssignmentSeparator = ',';

        /// <summary>
        /// Resets the location, licenses and sign-in-blocked items of the list; the initial
        /// password item is not among them. Each reset has its own try block, so a COMException
        /// from one item does not stop the others from being reset.
        /// </summary>
        public static void RemoveM365AccountProperties(IAdmPropertyList propertyList)
        {
            try { propertyList.ResetPropertyItem("adm-O365AccountLocation"); } catch (System.Runtime.InteropServices.COMException) { }
            try { propertyList.ResetPropertyItem("adm-O365AccountLicenses"); } catch (System.Runtime.InteropServices.COMException) { }
            try { propertyList.ResetPropertyItem("adm-O365AccountBlocked"); } catch (System.Runtime.InteropServices.COMException) { }
        }

        /// <summary>
        /// Returns an UPDATE entry with the location when modification is enabled and the location
        /// is non-empty. When modification is enabled but the location is empty, it returns a CLEAR
        /// entry. When modification is off, saveModificationsOnly is false and a location exists,
        /// it returns a NONE entry with the current value. Otherwise it returns null, so callers
        /// must expect no entry.
        /// </summary>
        public static IADsPropertyEntry SaveLocation(
            AdmM365AccountProperties properties,
            bool saveModificationsOnly)
        {
            if (properties.LocationModificationEnabled)
            {
                if (!string.IsNullOrEmpty(properties.Location))
                {
                    return new AdsPropertyEntry(
                        "adm-O365AccountLocation",
                        ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                        new object[] { properties.Location });
                }
                else
                {
                    // With modification enabled, an empty or null location means "erase the
                    // value", so the entry carries no values. LoadLocation maps CLEAR back to a
                    // null location with modification enabled.
                    return new AdsPropertyEntry(
                        "adm-O365AccountLocation",
                        ADSTYPEENUM.ADSTYPE_UNKNOWN,
                        ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                        (object[])null);
                }
            }
            else if (!saveModificationsOnly
                     && !string.IsNullOrEmpty(properties.Location))
            {
                // NONE carries the current value without marking it as a change. LoadLocation
                // reads it back with LocationModificationEnabled set to false.
                return new AdsPropertyEntry(
                    "adm-O365AccountLocation",
                    ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE,
                    new object[] { properties.Location });
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A boolean always has a value, so unlike location there is no empty case. The result is
        /// UPDATE when the flag is marked modified, NONE when saving everything, and null when
        /// saving modifications only and nothing changed.
        /// </summary>
        public static IADsPropertyEntry SaveSignInBlocked(
            AdmM365AccountProperties properties,
            bool saveModificationsOnly)
        {
            if (properties.SignInBlockedModificationEnabled)
            {
                return new AdsPropertyEntry(
                    "adm-O365AccountBlocked",
                    ADSTYPEENUM.ADSTYPE_BOOLEAN,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    new object[] { properties.SignInBlocked });
            }
            else if (!saveModificationsOnly)
            {
                return new AdsPropertyEntry(
                    "adm-O365AccountBlocked",
                    ADSTYPEENUM.ADSTYPE_BOOLEAN,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE,
                    new object[] { properties.SignInBlocked });
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// RevokeAllLicenses takes priority: it yields a CLEAR entry with an empty value array and
        /// ignores the license list. Otherwise each license with AssignedModificationEnabled is
        /// encoded, and unchanged licenses give null and are skipped. For example, assigned "E3"
        /// with service A assigned and B revoked gives "+E3,+A,-B", and revoked "P1" gives "-P1".
        /// If no license changed, null is returned.
        /// </summary>
        public static IADsPropertyEntry SaveLicenses(AdmM365AccountProperties properties)
        {
            if (properties.RevokeAllLicenses)
            {
                return new AdsPropertyEntry(
                    "adm-O365AccountLicenses",
                    ADSTYPEENUM.ADSTYPE_UNKNOWN,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR,
                    Array.Empty<object>());
            }

            // The list count is only an upper bound on the capacity, since unmodified licenses add
            // nothing.
            var valuesToWrite = new List<object>(properties.LicenseList.Count);
            foreach (AdmM365License license in properties.LicenseList)
            {
                string value = BuildValueForLicense(license);
                if (!string.IsNullOrEmpty(value))
                {
                    valuesToWrite.Add(value);
                }
            }

            if (valuesToWrite.Count > 0)
            {
                return new AdsPropertyEntry(
                    "adm-O365AccountLicenses",
                    ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    valuesToWrite.ToArray());
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The initial password is written only when one is set. There is no NONE or CLEAR form
        /// here, so a null or empty password produces no entry.
        /// </summary>
        public static IADsPropertyEntry SaveInitialPassword(AdmM365AccountProperties properties)
        {
            if (!string.IsNullOrEmpty(properties.InitialPassword))
            {
                return new AdsPropertyEntry(
                    "adm-O365AccountInitialPassword",
                    ADSTYPEENUM.ADSTYPE_CASE_IGNORE_STRING,
                    ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE,
                    new object[] { properties.InitialPassword });
            }

            return null;
        }

        /// <summary>
        /// UPDATE and NONE both carry the value. The first value is used, and an empty value array
        /// sets the location to null. The modification flag is set only for UPDATE, which mirrors
        /// SaveLocation. CLEAR sets a null location and marks it modified. Any other control code
        /// leaves the properties unchanged.
        /// </summary>
        public static void LoadLocation(
            AdmM365AccountProperties properties,
            IADsPropertyEntry propertyEntry)
        {
            switch (propertyEntry.ControlCode)
            {
                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_NONE:
                    string[] values = AdsPropertyEntry.ExtractRawValues<string>(
                        propertyEntry,
                        false);
                    if (values.Length == 0)
                    {
                        properties.Location = null;
                    }
                    else
                    {
                        properties.Location = values[0];
                    }
                    properties.LocationModificationEnabled =
                        (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE);
                    break;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                    properties.Location = null;
                    properties.LocationModificationEnabled = true;
                    break;
            }
        }

        /// <summary>
        /// Reads the flag only for UPDATE or a control code of 0, and marks it modified only for
        /// UPDATE. An entry with no values leaves both SignInBlocked and its modification flag as
        /// they were.
        /// </summary>
        public static void LoadSignInBlocked(
            AdmM365AccountProperties properties,
            IADsPropertyEntry propertyEntry)
        {
            if (
                propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE ||
                propertyEntry.ControlCode == 0)
            {
                var values = AdsPropertyEntry.ExtractRawValues<bool>(
                    propertyEntry,
                    false);
                if (values.Length != 0)
                {
                    properties.SignInBlocked = values[0];
                    properties.SignInBlockedModificationEnabled =
                        (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE);
                }
            }
        }

        /// <summary>
        /// Builds a case-insensitive command of licenses to assign, each mapped to its service
        /// changes, and/or a set of licenses to revoke, and then applies them to LicenseList. CLEAR
        /// only sets RevokeAllLicenses and returns, leaving the list untouched. UPDATE expects "+"
        /// or "-" prefixed values and ignores values with neither. APPEND treats every value as an
        /// assignment. DELETE adds every raw value to the revoke set as-is, without prefix
        /// stripping or service parsing.
        /// </summary>
        public static void LoadLicenses(
            AdmM365AccountProperties properties,
            IADsPropertyEntry propertyEntry)
        {
            Dictionary<string, ServiceModificationInfo> assignLicenseCommand = null;
            HashSet<string> revokeLicenseCommand = null;

            switch (propertyEntry.ControlCode)
            {
                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR:
                    properties.RevokeAllLicenses = true;
                    return;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE:
                    assignLicenseCommand = new Dictionary<string, ServiceModificationInfo>(
                        StringComparer.OrdinalIgnoreCase);
                    revokeLicenseCommand = new HashSet<string>(
                        StringComparer.OrdinalIgnoreCase);
                    foreach (var value in AdsPropertyEntry.ExtractRawValues<string>(
                                 propertyEntry,
                                 false))
                    {
                        // For example, "+E3,+A,-B" assigns SKU "E3" with service A assigned and B
                        // revoked, and "-P1" revokes "P1".
                        if (value.StartsWith(assignLicensePrefix, StringComparison.Ordinal))
                        {
                            var serviceModifications = GetServiceModificationInfo(value);
                            // Dictionary.Add throws ArgumentException if the same SKU, ignoring
                            // case, occurs twice among the entry's values.
                            assignLicenseCommand.Add(
                                GetSkuPartNumber(value),
                                serviceModifications);
                        }
                        else if (value.StartsWith(revokeLicensePrefix, StringComparison.Ordinal))
                        {
                            // A repeated revoke of the same SKU is absorbed by the set.
                            revokeLicenseCommand.Add(GetSkuPartNumber(value));
                        }
                    }
                    break;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_APPEND:
                    assignLicenseCommand = new Dictionary<string, ServiceModificationInfo>(
                        StringComparer.OrdinalIgnoreCase);
                    foreach (var value in AdsPropertyEntry.ExtractRawValues<string>(
                                 propertyEntry,
                                 false))
                    {
                        // The prefix is optional here: GetSkuPartNumber strips a leading "+" or
                        // "-" if one is present.
                        var serviceModifications = GetServiceModificationInfo(value);
                        assignLicenseCommand.Add(
                            GetSkuPartNumber(value),
                            serviceModifications);
                    }
                    break;

                case ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_DELETE:
                    revokeLicenseCommand = new HashSet<string>(
                        StringComparer.OrdinalIgnoreCase);
                    revokeLicenseCommand.UnionWith(AdsPropertyEntry.ExtractRawValues<string>(
                        propertyEntry,
                        false));
                    break;
            }

            // Existing licenses are matched by SkuPartNumber, ignoring case because of the
            // commands' comparers. If a SKU is in both commands, the assignment wins. Matched keys
            // are removed, so afterwards the commands hold only SKUs that are absent from the
            // list.
            foreach (AdmM365License license in properties.LicenseList)
            {
                if (assignLicenseCommand != null &&
                    assignLicenseCommand.ContainsKey(license.Sku.SkuPartNumber))
                {
                    license.Assigned = true;
                    license.AssignedModificationEnabled = true;
                    var serviceModifications = assignLicenseCommand[license.Sku.SkuPartNumber];
                    assignLicenseCommand.Remove(license.Sku.SkuPartNumber);
                    // Service changes are applied only after the license is marked assigned.
                    // InitServices also updates the flags of the license's other services.
                    InitServices(license, serviceModifications);
                }
                else if (
                    revokeLicenseCommand != null &&
                    revokeLicenseCommand.Contains(license.Sku.SkuPartNumber))
                {
                    // Revoking a license also resets each of its services to unassigned and
                    // unmodified. BuildValueForLicense writes no services for a revoked license
                    // anyway.
                    license.Assigned = false;
                    license.AssignedModificationEnabled = true;
                    revokeLicenseCommand.Remove(license.Sku.SkuPartNumber);
                    var services = license.Services;
                    if (services != null)
                    {
                        for (int i = 0; i < services.Length; i++)
                        {
                            services[i].Assigned = false;
                            services[i].AssignedModificationEnabled = false;
                        }
                    }
                }
            }

            // Licenses left in the commands were not found in the license list,
            // so license objects are created for them on demand.
            if (assignLicenseCommand != null)
            {
                foreach (var value in assignLicenseCommand)
                {
                    // Licenses missing from the list are created from CreateUnavailableSkuInfo
                    // using only the part number, marked as modified, and appended so that a later
                    // SaveLicenses writes them back.
                    var license = new AdmM365License(AdmM365SkuInfo.CreateUnavailableSkuInfo(value.Key), null)
                    {
                        Assigned = true,
                        AssignedModificationEnabled = true
                    };
                    var serviceModifications = value.Value;
                    InitServices(license, serviceModifications);
                    properties.LicenseList.Add(license);
                }
            }
            // Revoked SKUs that are missing from the list also get placeholder licenses, so the
            // revocation is kept in the list.
            if (revokeLicenseCommand != null)
            {
                foreach (string license in revokeLicenseCommand)
                {
                    var lic = new AdmM365License(AdmM365SkuInfo.CreateUnavailableSkuInfo(license), null)
                    {
                        Assigned = false,
                        AssignedModificationEnabled = true
                    };
                    properties.LicenseList.Add(lic);
                }
            }
        }

        /// <summary>
        /// UPDATE takes the first value, if there is one, and CLEAR sets the password to null. NONE
        /// and any other control code leave the stored password unchanged.
        /// </summary>
        public static void LoadInitialPassword(
            AdmM365AccountProperties properties,
            IADsPropertyEntry propertyEntry)
        {
            if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE)
            {
                var values = AdsPropertyEntry.ExtractRawValues<string>(
                    propertyEntry,
                    false);
                if (values.Length != 0)
                {
                    properties.InitialPassword = values[0];
                }
            }
            else if (propertyEntry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
            {
                properties.InitialPassword = null;
            }
        }

        /// <summary>
        /// Checks the unprefixed value form. For example, "E3" matches "E3" and "e3,A" but not
        /// "E35". A null or empty SKU gives false, and propertyValues must not be null because the
        /// loop enumerates it.
        /// </summary>
        public static bool IsLicenseAssigned(string skuPartNumber, string[] propertyValues)
        {
            if (string.IsNullOrEmpty(skuPartNumber))
            {
                return false;
            }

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
        /// The SKU and the service must match within the same value. For SKU "E3" and service "A",
        /// "E3,A,B" gives true, while "E3,B" and "E4,A" give false. A null or empty SKU or service
        /// name gives false.
        /// </summary>
        public static bool IsServiceAssigned(
            string skuPartNumber,
            string serviceName,
            string[] propertyValues)
        {
            if (string.IsNullOrEmpty(skuPartNumber))
            {
                return false;
            }
            if (string.IsNullOrEmpty(serviceName))
            {
                return false;
            }

            foreach (string propertyValue in propertyValues)
            {
                if (IsLicenseAssigned(skuPartNumber, propertyValue) &&
                    IsServiceAssigned(serviceName, propertyValue))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the unprefixed "SKU,svc1,svc2" form that IsLicenseAssigned and IsServiceAssigned
        /// parse, listing only enabled services. A null or empty SKU gives null, and null services
        /// give just the SKU.
        /// </summary>
        public static string BuildValueForLicense(
            string skuPartNumber,
            IEnumerable<AdmM365Service> services)
        {
            if (string.IsNullOrEmpty(skuPartNumber))
            {
                return null;
            }

            var value = new StringBuilder();
            value.Append(skuPartNumber);
            if (services != null)
            {
                foreach (var service in services)
                {
                    if (service != null && service.Enabled)
                    {
                        value.Append(serviceAssignmentSeparator);
                        value.Append(service.ServiceName);
                    }
                }
            }

            return value.ToString();
        }

        /// <summary>
        /// Holds the service changes parsed from one license value. A set stays null when the value
        /// lists no services of that kind, so a default instance means "no service changes". Copies
        /// of the struct share the same set objects.
        /// </summary>
        private struct ServiceModificationInfo
        {
            public HashSet<string> AssignedServices;
            public HashSet<string> RevokedServices;
        }

        /// <summary>
        /// Marks the license's existing service assignments as assigned or revoked according to the
        /// sets, and flags every other service as unmodified. It then adds on-demand assignments
        /// for names that no existing service matched. When both sets are null it returns at once,
        /// leaving every service flag as it was.
        /// </summary>
        private static void InitServices(
            AdmM365License license,
            ServiceModificationInfo serviceModifications)
        {
            if (serviceModifications.AssignedServices == null &&
                serviceModifications.RevokedServices == null)
            {
                return;
            }

            var services = license.Services;
            if (services != null)
            {
                for (int i = 0; i < services.Length; i++)
                {
                    if (serviceModifications.AssignedServices != null &&
                        serviceModifications.AssignedServices.Contains(services[i].Service.ServiceName))
                    {
                        services[i].Assigned = true;
                        services[i].AssignedModificationEnabled = true;
                        // Removing matched names leaves only unknown names in the set, and these
                        // get placeholder assignments below. The set object is shared with the
                        // caller's copy of the struct.
                        serviceModifications.AssignedServices.Remove(services[i].Service.ServiceName);
                    }
                    else if (
                        serviceModifications.RevokedServices != null &&
                        serviceModifications.RevokedServices.Contains(services[i].Service.ServiceName))
                    {
                        services[i].Assigned = false;
                        services[i].AssignedModificationEnabled = true;
                        serviceModifications.RevokedServices.Remove(services[i].Service.ServiceName);
                    }
                    else
                    {
                        // Services that are not mentioned are marked unmodified, so the private
                        // BuildValueForLicense leaves them out of the written value.
                        services[i].AssignedModificationEnabled = false;
                    }
                }
            }

            // If we are here, than there are some services for which no service assignment object found,
            // and we need to create such an object on demand. Limited set of information can be set for
            // a service assignment created on demand (see AdmM365Service.CreateUnavailableService)
            if (serviceModifications.AssignedServices != null)
            {
                foreach (string service in serviceModifications.AssignedServices)
                {
                    var serviceAssignment = new AdmM365ServiceAssignment(
                        AdmM365Service.CreateUnavailableService(service))
                    {
                        Assigned = true,
                        AssignedModificationEnabled = true
                    };
                    license.AddService(serviceAssignment);
                }
            }
            if (serviceModifications.RevokedServices != null)
            {
                foreach (string service in serviceModifications.RevokedServices)
                {
                    var serviceAssignment = new AdmM365ServiceAssignment(
                        AdmM365Service.CreateUnavailableService(service))
                    {
                        Assigned = false,
                        AssignedModificationEnabled = true
                    };
                    license.AddService(serviceAssignment);
                }
            }
        }

        /// <summary>
        /// Returns null for an unmodified license, which SaveLicenses then skips. An assigned
        /// license gives "+SKU" followed by ",+name" or ",-name" for each modified service, and a
        /// revoked license gives just "-SKU". This is the form that the UPDATE branch of
        /// LoadLicenses parses back.
        /// </summary>
        private static string BuildValueForLicense(AdmM365License license)
        {
            if (!license.AssignedModificationEnabled)
            {
                return null;
            }

            if (license.Assigned)
            {
                var value = new StringBuilder();
                value.Append(assignLicensePrefix);
                value.Append(license.Sku.SkuPartNumber);
                var services = license.Services;
                if (services != null)
                {
                    foreach (var service in services)
                    {
                        if (service != null && service.AssignedModificationEnabled)
                        {
                            value.Append(serviceAssignmentSeparator);
                            value.Append(service.Assigned ? assignLicensePrefix : revokeLicensePrefix);
                            value.Append(service.Service.ServiceName);
                        }
                    }
                }

                return value.ToString();
            }

            return revokeLicensePrefix + license.Sku.SkuPartNumber;
        }

        /// <summary>
        /// Matches the whole value or a value that starts with "SKU,", ignoring case. The trailing
        /// separator keeps "E3" from matching "E35,A".
        /// </summary>
        private static bool IsLicenseAssigned(string skuPartNumber, string propertyValue)
        {
            if (string.IsNullOrEmpty(propertyValue))
            {
                return false;
            }

            return propertyValue.Equals(skuPartNumber, StringComparison.OrdinalIgnoreCase) ||
                propertyValue.StartsWith(
                    skuPartNumber + serviceAssignmentSeparator,
                    StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looks for ",name," after the first character or ",name" at the end, so partial names do
        /// not match. For example, "A" does not match "E3,AB". The leading SKU segment has no
        /// preceding comma, so it is never taken for a service.
        /// </summary>
        private static bool IsServiceAssigned(string serviceName, string propertyValue)
        {
            if (string.IsNullOrEmpty(propertyValue))
            {
                return false;
            }

            return
                propertyValue.IndexOf(serviceAssignmentSeparator + serviceName + serviceAssignmentSeparator,
                                      StringComparison.OrdinalIgnoreCase) > 0 ||
                propertyValue.EndsWith(serviceAssignmentSeparator + serviceName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Skips the first segment, which is the SKU, and sorts the "+name" and "-name" segments
        /// into the assigned and revoked sets. Segments with neither prefix are ignored. For
        /// example, "+E3,+A,-B,C" gives assigned {A} and revoked {B}. A value without a comma gives
        /// both sets null.
        /// </summary>
        private static ServiceModificationInfo GetServiceModificationInfo(string value)
        {
            var result = new ServiceModificationInfo();

            if (string.IsNullOrEmpty(value))
            {
                return result;
            }
            if (value.IndexOf(serviceAssignmentSeparator) < 0)
            {
                return result;
            }

            string[] values = value.Split(serviceAssignmentSeparator);
            if (values.Length > 1)
            {
                for (int i = 1; i < values.Length; i++)
                {
                    string serviceNameString = values[i];
                    if (serviceNameString.StartsWith(assignLicensePrefix, StringComparison.Ordinal))
                    {
                        // The sets are created lazily, so null means none were listed.
                        // InitServices relies on this for its early return.
                        result.AssignedServices ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        result.AssignedServices.Add(serviceNameString.Substring(assignLicensePrefix.Length));
                    }
                    else if (serviceNameString.StartsWith(revokeLicensePrefix, StringComparison.Ordinal))
                    {
                        result.RevokedServices ??= new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        result.RevokedServices.Add(serviceNameString.Substring(revokeLicensePrefix.Length));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the text before the first comma and strips one leading "+" or "-". For example,
        /// "+E3,+A" gives "E3", "-P1" gives "P1" and "E3" gives "E3". A null or empty value gives
        /// an empty string.
        /// </summary>
        private static string GetSkuPartNumber(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            int indexOfService = value.IndexOf(serviceAssignmentSeparator);
            // A comma at index 0 is not treated as a separator, so in that case the whole value is
            // used.
            string skuPartString = indexOfService > 0
                ? value.Substring(0, indexOfService)
                : value;
            if (skuPartString.StartsWith(assignLicensePrefix, StringComparison.Ordinal))
            {
                return skuPartString.Substring(assignLicensePrefix.Length);
            }
            else if (skuPartString.StartsWith(revokeLicensePrefix, StringComparison.Ordinal))
            {
                return skuPartString.Substring(revokeLicensePrefix.Length);
            }
            else
            {
                return skuPartString;
            }
        }
    }
}
