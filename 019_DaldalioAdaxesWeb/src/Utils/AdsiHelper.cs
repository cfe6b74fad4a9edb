/*
 * Wraps directory operations on Adaxes ADSI objects so that web pages get an OperationResult
 * instead of a raised COMException. Each mutating helper follows one pattern: it calls the COM
 * operation, reads the object's last-operation info, builds a success or error result, and reports
 * the object's refreshed path through the newPath out parameter via RestoreObjectPath. Reading
 * helpers share GetSinglePropertyValue and GetPropertyValues, which turn one particular COM error
 * code into a null or default answer and rethrow every other COM error. Name helpers parse an
 * AdsPath into a DN and build display names from its leaf and parent. SMS helpers first probe
 * IAdmSmsOps support with PingIAdmSmsOps and only then call its operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;
using System.DirectoryServices;

using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Utils;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Common;
using Daldalio.Adaxes.Web.ManageDirectory;
using Daldalio.Adaxes.Web.Resources;

using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Utils;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Schema;
using Daldalio.Adaxes.Interop.Adsi.Exchange;

using cad = Daldalio.Adaxes.Interop.Adsi.ADS_AUTHENTICATION_ENUM;

namespace Daldalio.Adaxes.Web.Utils
{
    /// <summary>
    /// Stateless static helpers: the only fields are constants, so every method depends only on its
    /// arguments, the COM objects passed in and the nearest-service lookup some methods make.
    /// </summary>
    static class AdsiHelper
    {
        // http://support.microsoft.com/kb/242989
        private const Int32 DOMAIN_GROUP_RID_ADMINS = 512;
        /// <summary>
        /// The group RID constants cover 512 through 520 with no gaps, one constant each, and
        /// IsWellKnownRid tests a value against every one of them.
        /// </summary>
        private const Int32 DOMAIN_GROUP_RID_USERS = 513;
        private const Int32 DOMAIN_GROUP_RID_GUESTS = 514;
        private const Int32 DOMAIN_GROUP_RID_COMPUTERS = 515;
        private const Int32 DOMAIN_GROUP_RID_CONTROLLERS = 516;
        private const Int32 DOMAIN_GROUP_RID_CERT_ADMINS = 517;
        private const Int32 DOMAIN_GROUP_RID_SCHEMA_ADMINS = 518;
        private const Int32 DOMAIN_GROUP_RID_ENTERPRISE_ADMINS = 519;
        private const Int32 DOMAIN_GROUP_RID_POLICY_ADMINS = 520;

        // http://support.microsoft.com/kb/287868
        private const Int32 DOMAIN_ALIAS_RID_ADMINS = 544;
        /// <summary>
        /// The alias RID constants cover 544 through 562 with no gaps, so together with the group
        /// RIDs the well-known set is two contiguous ranges.
        /// </summary>
        private const Int32 DOMAIN_ALIAS_RID_USERS = 545;
        private const Int32 DOMAIN_ALIAS_RID_GUESTS = 546;
        private const Int32 DOMAIN_ALIAS_RID_POWER_USERS = 547;
        private const Int32 DOMAIN_ALIAS_RID_ACCOUNT_OPS = 548;
        private const Int32 DOMAIN_ALIAS_RID_SYSTEM_OPS = 549;
        private const Int32 DOMAIN_ALIAS_RID_PRINT_OPS = 550;
        private const Int32 DOMAIN_ALIAS_RID_BACKUP_OPS = 551;
        private const Int32 DOMAIN_ALIAS_RID_REPLICATOR = 552;
        private const Int32 DOMAIN_ALIAS_RID_RAS_SERVERS = 553;
        private const Int32 DOMAIN_ALIAS_RID_PREW2KCOMPACCESS = 554;
        private const Int32 DOMAIN_ALIAS_RID_REMOTE_DESKTOP_USERS = 555;
        private const Int32 DOMAIN_ALIAS_RID_NETWORK_CONFIGURATION_OPS = 556;
        private const Int32 DOMAIN_ALIAS_RID_INCOMING_FOREST_TRUST_BUILDERS = 557;
        private const Int32 DOMAIN_ALIAS_RID_MONITORING_USERS = 558;
        private const Int32 DOMAIN_ALIAS_RID_LOGGING_USERS = 559;
        private const Int32 DOMAIN_ALIAS_RID_AUTHORIZATIONACCESS = 560;
        private const Int32 DOMAIN_ALIAS_RID_TS_LICENSE_SERVERS = 561;
        private const Int32 DOMAIN_ALIAS_RID_DCOM_USERS = 562;

        /// <summary>
        /// Fallback returned by GetSmsMaxLength when the nearest service's RootDSE cannot report
        /// its own maximum message length.
        /// </summary>
        private const Int32 DefaultMaxSmsLength = 160;

        /// <summary>
        /// Returns true only for a real expiry time that lies before the local current time; the
        /// "never" and "unspecified" sentinel encodings are treated as not expired.
        /// </summary>
        public static Boolean IsAccountExpired(Int64 accountExpiresValue)
        {
            // Both sentinels must be screened out before conversion, because neither stands for an
            // actual point in time.
            if (AdsLargeInteger.IsNever(accountExpiresValue) ||
                AdsLargeInteger.IsUnspecified(accountExpiresValue))
            {
                return false;
            }

            // A value that AdsiConvert cannot turn into a DateTime raises ArgumentException, which
            // is read as "not expired" rather than passed on to the page.
            try
            {
                DateTime accountExpires = AdsiConvert.ToDateTime(accountExpiresValue);
                // Compares against DateTime.Now, so the converted value is taken to be in local
                // time; an expiry equal to the current instant is not yet expired.
                return accountExpires < DateTime.Now;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds targetObjectPath to the group and always returns a result instead of throwing
        /// COMException; the operation name shown to the user is customOperationName, or the
        /// service's own name for the operation when that argument is null or empty.
        /// </summary>
        public static OperationResult AddGroupMember(IADsGroup group, String targetObjectPath,
            String customOperationName)
        {
            IAdmTop groupObject = (IAdmTop)group;
            OperationResult result;
            IAdmOperationInfo operationInfo;

            try
            {
                group.Add(targetObjectPath);

                // Operation info is read right after the call so it describes this Add and not a
                // later operation on the same object.
                operationInfo = GetLastOperationInfo(groupObject);
                if (String.IsNullOrEmpty(customOperationName))
                {
                    customOperationName = operationInfo.OperationName;
                }

                result = OperationResult.CreateSuccessOperationResult(customOperationName, operationInfo);
            }
            catch (COMException exc)
            {
                // The operation info is read again in the error path, because the failed Add still
                // leaves its own record on the group object.
                operationInfo = GetLastOperationInfo(groupObject);
                if (String.IsNullOrEmpty(customOperationName))
                {
                    customOperationName = operationInfo.OperationName;
                }

                // Two specific Win32 error codes are turned into a success result, so for these
                // codes the caller sees the same outcome as a completed add.
                if (exc.ErrorCode == ComHresult.FromWin32(8205) ||
                        exc.ErrorCode == ComHresult.FromWin32(5010))
                {
                    result = OperationResult.CreateSuccessOperationResult(customOperationName, operationInfo);
                }
                else
                {
                    result = OperationResult.CreateErrorOperationResult(customOperationName, exc, operationInfo);
                }
            }

            return result;
        }

        /// <summary>
        /// Mirrors AddGroupMember for removal, but no error code becomes a success here; one code
        /// is only marked as ignorable inside the error result.
        /// </summary>
        public static OperationResult RemoveGroupMember(IADsGroup group, String targetObjectPath,
            String customOperationName)
        {
            IAdmTop groupObject = (IAdmTop)group;
            OperationResult result;
            IAdmOperationInfo operationInfo;

            try
            {
                group.Remove(targetObjectPath);

                operationInfo = GetLastOperationInfo(groupObject);
                if (String.IsNullOrEmpty(customOperationName))
                {
                    customOperationName = operationInfo.OperationName;
                }
                result = OperationResult.CreateSuccessOperationResult(customOperationName, operationInfo);
            }
            catch (COMException exc)
            {
                operationInfo = GetLastOperationInfo(groupObject);

                Boolean ignoreException = false;
                // For this one Win32 code the error result is built with ignoreException set to
                // true, so the result still carries the exception but flags it as one to
                // disregard.
                if (exc.ErrorCode == ComHresult.FromWin32(8245))
                {
                    ignoreException = true;
                }

                if (String.IsNullOrEmpty(customOperationName))
                {
                    customOperationName = operationInfo.OperationName;
                }
                result = OperationResult.CreateErrorOperationResult(customOperationName, exc, operationInfo, ignoreException);
            }

            return result;
        }

        /// <summary>
        /// Identity is decided by objectGuid alone, not by path, so the same object bound through
        /// different paths still compares equal. Two nulls are equal, and a null against a non-null
        /// is not.
        /// </summary>
        public static bool AreObjectsEqual(IADs first, IADs second)
        {
            if (first == null)
            {
                return (second == null);
            }

            if (second == null)
            {
                return false;
            }

            byte[] firstGuid = GetSinglePropertyValue<byte[]>(first, "objectGuid");
            byte[] secondGuid = GetSinglePropertyValue<byte[]>(second, "objectGuid");
            // If either object has no readable objectGuid, the answer is false, even when both
            // arguments are the same instance.
            if (firstGuid == null || secondGuid == null)
            {
                return false;
            }

            // A comparer result of 0 means the two GUID byte arrays match byte for byte.
            return ByteArrayComparer.Default.Compare(firstGuid, secondGuid) == 0;
        }

        /// <summary>
        /// Finds the pre-Windows 2000 style flat name for a DNS domain: the NetBIOS name recorded
        /// in the managed-domain cache when there is one, otherwise the first DNS label in upper
        /// case.
        /// </summary>
        public static String ConvertToFlatDomain(String dnsDomainName, IHttpContext context)
        {
            if (dnsDomainName == null)
            {
                throw new ArgumentNullException("dnsDomainName");
            }
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // A new cache wrapper is built for each call over the given HTTP context; a domain the
            // cache does not know raises InvalidDomainException, which is swallowed so the string
            // fallback below runs instead.
            ManagedDomainCache domainCache = new ManagedDomainCache(context);
            try
            {
                ManagedDomain domain = domainCache.GetDomain(dnsDomainName);
                if (!String.IsNullOrEmpty(domain.NetbiosName))
                {
                    return domain.NetbiosName;
                }
            }
            catch (InvalidDomainException)
            {
            }

            // Fallback example: "child.domain.local" has its first dot at index 5, so Substring(0,
            // 5) gives "child", returned as "CHILD"; a name with no dot is simply upper-cased
            // whole.
            int index = dnsDomainName.IndexOf(".", StringComparison.Ordinal);
            if (index < 0)
            {
                return dnsDomainName.ToUpperInvariant();
            }

            return dnsDomainName.Substring(0, index).ToUpperInvariant();
        }

        /// <summary>
        /// Writes every modification into the new object's property cache and commits them with one
        /// SetInfo call; the path assigned by the directory comes back through newPath in both the
        /// success and the failure case.
        /// </summary>
        internal static OperationResult CreateObject(IAdmTop newObject,
            ICollection<PropertyModification> modifications, out String newPath)
        {
            IAdmPropertyList list;

            try
            {
                list = (IAdmPropertyList)newObject;

                // Values go in through Put, and a modification with a Mask also gets that mask
                // applied to the same property item, so a masked write never happens without its
                // values being set first.
                foreach (PropertyModification modification in modifications)
                {
                    newObject.Put(modification.PropertyName, modification.Values);
                    if (modification.Mask != null)
                    {
                        list.PutPropertyItemMask(modification.PropertyName, modification.Mask.Value);
                    }
                }

                // Nothing reaches the directory until this single commit, so a failure here leaves
                // the whole creation undone and lands in the catch below.
                newObject.SetInfo();

                OperationResult result = OperationResult.CreateSuccessOperationResult(
                    GetLastOperationInfo(newObject));

                // The path is refreshed after SetInfo because the committed object may now carry a
                // path that differs from the one it was built with.
                newPath = RestoreObjectPath(newObject);

                return result;
            }
            catch (COMException exc)
            {
                // For two specific Win32 codes the generic COM error is replaced with a message
                // naming the property, but only when one of the modifications really holds a
                // repeated value; otherwise the original exception is reported.
                if (exc.ErrorCode == ComHresult.FromWin32(8205) ||
                    exc.ErrorCode == ComHresult.FromWin32(8245))
                {
                    String name = GetPropertyNameWithEqualValues(modifications);
                    if (name != null)
                    {
                        // The message shows the schema display name of the property for the
                        // object's class rather than its LDAP name; GetObjectClass gives null if
                        // the class cannot be read.
                        String propertyName = ExceptionHelper.FormatMessage(
                            Strings.PropertyWithEqualValuesTemplate,
                            AdsiSchemaHelper.GetPropertyDisplayName(name, GetObjectClass(newObject), null));

                        // The new exception keeps the original HRESULT, so code that checks
                        // ErrorCode still sees the same value.
                        exc = new DirectoryComException(propertyName, exc.ErrorCode);
                    }
                }

                OperationResult result = OperationResult.CreateErrorOperationResult(exc,
                    GetLastOperationInfo(newObject));

                newPath = RestoreObjectPath(newObject);

                return result;
            }
        }

        /// <summary>
        /// Deletes the object together with everything beneath it, because the subtree flag is
        /// passed; on success newPath is the path the object held before deletion.
        /// </summary>
        internal static OperationResult DeleteObject(IAdmTop objectToDelete, out String newPath)
        {
            try
            {
                ((IADsDeleteOps)objectToDelete).DeleteObject(ADM_DELETEOBJECTFLAGS_ENUM.ADM_DELETEOBJECTFLAGS_SUBTREE);
                OperationResult result = OperationResult.CreateSuccessOperationResult(
                    GetLastOperationInfo(objectToDelete));

                // Unlike the other success paths this one does not call RestoreObjectPath; it
                // reads the ADsPath the object still holds.
                newPath = objectToDelete.ADsPath;

                return result;
            }
            catch (COMException exc)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(exc,
                    GetLastOperationInfo(objectToDelete));

                // After a failed delete the object still exists, so its path is refreshed in the
                // usual way.
                newPath = RestoreObjectPath(objectToDelete);

                return result;
            }
        }

        /// <summary>
        /// Three overloads narrow a path step by step: the string is parsed into an AdsPath, a DN
        /// path is parsed into a DN, and the DN's leaf supplies the name.
        /// </summary>
        public static String ExtractObjectName(String objectPath)
        {
            // Null or empty input is rejected here, before the AdsPath constructor ever sees it.
            ExceptionHelper.ThrowIfNullOrEmpty(objectPath, "objectPath");

            return ExtractObjectName(new AdsPath(objectPath));
        }

        public static String ExtractObjectName(AdsPath objectPath)
        {
            if (objectPath == null)
            {
                throw new ArgumentNullException("objectPath");
            }

            // Only DN-type paths carry an RDN to extract; any other path kind is returned whole as
            // its Path string.
            if (objectPath.PathType == AdsPathType.DN)
            {
                return ExtractObjectName(new DN(objectPath.DN));
            }

            return objectPath.Path;
        }

        /// <summary>
        /// Example: "CN=Printers,OU=Sales,DC=corp,DC=local" gives "Printers", while a DN whose leaf
        /// is a DC component is turned into a domain name by Transform instead of returning a
        /// single label.
        /// </summary>
        public static String ExtractObjectName(DN objectDN)
        {
            if (objectDN == null)
            {
                throw new ArgumentNullException("objectDN");
            }

            // The "dc" check ignores case, so "DC" and "dc" leaves are both treated as domains.
            if (StringComparer.OrdinalIgnoreCase.Equals(objectDN.Leaf.Type, "dc"))
            {
                return Daldalio.Adaxes.Utils.Transform.ExtractDomainNameFromDN(objectDN);
            }
            else
            {
                return objectDN.Leaf.Value;
            }
        }

        /// <summary>
        /// Returns null when the object does not implement IAdmLastOperationOps, so every caller
        /// must tolerate a result with no operation info.
        /// </summary>
        public static IAdmOperationInfo GetLastOperationInfo(IADs adsObject)
        {
            IAdmLastOperationOps lastOperationOps = adsObject as IAdmLastOperationOps;
            if (lastOperationOps == null)
            {
                return null;
            }

            return GetLastOperationInfo(lastOperationOps);
        }

        /// <summary>
        /// An InvalidOperationException from the service, for example when no operation info is
        /// available, becomes null instead of an exception.
        /// </summary>
        public static IAdmOperationInfo GetLastOperationInfo(IAdmLastOperationOps lastOperationOps)
        {
            try
            {
                return lastOperationOps.GetLastOperationInfo();
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the class cannot be read over COM; only a null
        /// argument throws.
        /// </summary>
        public static String GetObjectClass(IADs obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            try
            {
                return obj.Class;
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when objectGuid is absent. The Guid constructor needs exactly 16 bytes, so
        /// a value of another length raises ArgumentException from there.
        /// </summary>
        public static Guid? GetObjectGuid(IADs obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            byte[] value = GetSinglePropertyValue<byte[]>(obj, "objectGuid");
            if (value == null)
            {
                return null;
            }

            return new Guid(value);
        }

        /// <summary>
        /// Returns the domain name taken from a DN path, or null for any path that is not a DN,
        /// such as a namespace root.
        /// </summary>
        public static String GetObjectDomain(String objectPath)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(objectPath, "objectPath");

            return GetObjectDomain(new AdsPath(objectPath));
        }

        /// <summary>
        /// The DN is handed to Transform.ExtractDomainNameFromDN, which takes the domain from the
        /// DN's components rather than from the server part of the path.
        /// </summary>
        public static String GetObjectDomain(AdsPath objectPath)
        {
            if (objectPath == null)
            {
                throw new ArgumentNullException("objectPath");
            }

            if (objectPath.PathType != AdsPathType.DN)
            {
                return null;
            }

            DN objectDN = new DN(objectPath.DN);

            return Transform.ExtractDomainNameFromDN(objectDN);
        }

        /// <summary>
        /// Builds the label shown for an object: the namespace root becomes the localized "all
        /// domains" text, non-DN paths are shown as they are, and DN paths are formatted by the DN
        /// overload.
        /// </summary>
        public static String GetObjectFullName(AdsPath adsPath)
        {
            if (adsPath == null)
            {
                throw new ArgumentNullException("adsPath");
            }

            if (adsPath.PathType == AdsPathType.NamespaceRoot)
            {
                return Strings.AllDomains;
            }

            if (adsPath.PathType != AdsPathType.DN)
            {
                return adsPath.Path;
            }

            DN dn = new DN(adsPath.DN);

            return GetObjectFullName(dn);
        }

        /// <summary>
        /// Example: "CN=Printers,OU=Sales,DC=corp,DC=local" gives "Printers" followed by the
        /// canonical name of "OU=Sales,DC=corp,DC=local" in parentheses; a single-RDN DN or a
        /// domain DN gives the bare name with no suffix.
        /// </summary>
        public static String GetObjectFullName(DN dn)
        {
            String name = ExtractObjectName(dn);
            // Both exits skip the parenthesized parent: a one-RDN DN has no parent to show, and a
            // domain's name already is its full name.
            if (dn.Rdns.Count == 1 ||
                StringComparer.OrdinalIgnoreCase.Equals(dn.Leaf.Type, "dc"))
            {
                return name;
            }

            return name + " (" + Daldalio.Adaxes.Utils.CanonicalNameBuilder.BuildObjectName(dn.Parent, false) + ")";
        }

        /// <summary>
        /// Same shape as GetObjectFullName, but for objects in the service's configuration store,
        /// whose parent is described relative to backendContainerAdsPath.
        /// </summary>
        public static String GetConfigurationObjectFullName(AdsPath adsPath,
            String backendContainerAdsPath)
        {
            if (adsPath == null)
            {
                throw new ArgumentNullException("adsPath");
            }

            if (adsPath.PathType == AdsPathType.NamespaceRoot)
            {
                return Strings.AllDomains;
            }

            if (adsPath.PathType != AdsPathType.DN)
            {
                return adsPath.Path;
            }

            DN dn = new DN(adsPath.DN);

            return GetConfigurationObjectFullName(dn, backendContainerAdsPath);
        }

        /// <summary>
        /// An object whose parent is exactly the backend container gets its bare name, and any
        /// deeper object gets the name plus a configuration-style canonical name of its parent.
        /// </summary>
        public static String GetConfigurationObjectFullName(DN objectDN, String backendContainerAdsPath)
        {
            String name = ExtractObjectName(objectDN);
            if (objectDN.Rdns.Count == 1)
            {
                return name;
            }

            DN parentDn = objectDN.Parent;

            // A malformed or null backend path makes the AdsPath constructor throw; both exception
            // types are swallowed and leave backendContainerPath null, so the parent suffix is
            // always appended.
            AdsPath backendContainerPath = null;
            try
            {
                backendContainerPath = new AdsPath(backendContainerAdsPath);
            }
            catch (ArgumentException)
            {
            }
            catch (FormatException)
            {
            }

            // The bare-name shortcut needs three things: a parsed backend path, a DN-type backend
            // path, and a parent DN equal to it as compared by DN.Equals.
            if (backendContainerPath != null &&
                backendContainerPath.PathType == AdsPathType.DN &&
                parentDn.Equals(new DN(backendContainerPath.DN)))
            {
                return name;
            }

            return name + " (" +
                Daldalio.Adaxes.Utils.CanonicalNameBuilder.BuildConfigurationObjectName(
                    objectDN.Parent.ToString(), backendContainerAdsPath, false) +
                ")";
        }

        /// <summary>
        /// Reads every value of one property from an already loaded property list. A property
        /// missing from the list gives null rather than an empty array, and every other COM error
        /// is rethrown.
        /// </summary>
        public static T[] GetPropertyValues<T>(IADsPropertyList propertyList, String propertyName)
        {
            if (propertyList == null)
            {
                throw new ArgumentNullException("propertyList");
            }
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            try
            {
                IADsPropertyEntry entry = (IADsPropertyEntry)propertyList.Item(propertyName);
                return AdsPropertyEntry.ExtractRawValues<T>(entry, false);
            }
            catch (COMException exc)
            {
                // Only this one HRESULT, the same one swallowed by GetSinglePropertyValue and
                // GetSearchFilterForBusinessUnitMembers, is read as "property not present".
                if (exc.ErrorCode != -2147463155)
                {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds an LDAP filter that matches the business unit's members by objectGuid, using at
        /// most sizeLimit GUIDs, and sets exceedLimit when the stored list had more entries than
        /// were used.
        /// </summary>
        public static String GetSearchFilterForBusinessUnitMembers(IADs businessUnit,
            Int32 sizeLimit, out Boolean exceedLimit)
        {
            if (businessUnit == null)
            {
                throw new ArgumentNullException("businessUnit");
            }

            exceedLimit = false;
            try
            {
                // The GUID list is read from the stored attribute; if it is absent, the same
                // not-present COM code makes the method return null instead of a filter.
                object[] guids = (object[])businessUnit.GetEx("adm-BusinessUnitMembersGuid");
                StringBuilder filter = new StringBuilder();

                // The OR wrapper depends on the total count, not on how many terms were added.
                // With 3 GUIDs and sizeLimit 2 the result is "(|" plus two objectGuid terms plus
                // ")", with exceedLimit true; with one GUID it is a single unwrapped term.
                if (guids.Length > 1)
                {
                    filter.Append("(|");
                }

                for (int i = 0; i < guids.Length; i++)
                {
                    // The check sits before the append, so exactly sizeLimit terms are added; a
                    // sizeLimit of 0 with any GUIDs present gives an empty term list and sets
                    // exceedLimit.
                    if (i == sizeLimit)
                    {
                        exceedLimit = true;
                        break;
                    }

                    filter.Append(FilterBuilder.Create("objectGuid", (byte[])guids[i]));
                }

                if (guids.Length > 1)
                {
                    filter.Append(")");
                }

                return filter.ToString();
            }
            catch (COMException exc)
            {
                if (exc.ErrorCode != -2147463155)
                {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first value of a property fetched with GetEx, or default(T) when the
        /// property is empty or missing. T must match the runtime type of the stored value,
        /// otherwise the cast throws InvalidCastException.
        /// </summary>
        public static T GetSinglePropertyValue<T>(IADs obj, String propertyName)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            try
            {
                // GetEx is used rather than Get so that single-valued and multi-valued properties
                // both come back as an object array.
                object[] values = (object[])obj.GetEx(propertyName);
                if (values.Length > 0)
                {
                    return (T)values[0];
                }
            }
            catch (COMException exc)
            {
                if (exc.ErrorCode != -2147463155)
                {
                    throw;
                }
            }

            return default(T);
        }

        /// <summary>
        /// List-based counterpart of the IADs overload; it delegates to GetPropertyValues and takes
        /// index 0, so a missing or empty property gives default(T).
        /// </summary>
        public static T GetSinglePropertyValue<T>(IADsPropertyList propertyList, String propertyName)
        {
            if (propertyList == null)
            {
                throw new ArgumentNullException("propertyList");
            }
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            T[] values = GetPropertyValues<T>(propertyList, propertyName);
            if (values != null && values.Length > 0)
            {
                return values[0];
            }

            return default(T);
        }

        /// <summary>
        /// Reads pwdLastSet and userAccountControl from the cached object info and applies the same
        /// rule as the overload below.
        /// </summary>
        public static bool GetUserMustChangePasswordFlag(DirectoryObjectInfo userInfo)
        {
            if (userInfo == null)
            {
                throw new ArgumentNullException("userInfo");
            }

            IADsLargeInteger pwdLastSet = userInfo.GetPropertyValue<IADsLargeInteger>("pwdLastSet");
            ADS_USER_FLAG_ENUM userAccountControl = userInfo.GetPropertyValue<ADS_USER_FLAG_ENUM>("userAccountControl");

            return GetUserMustChangePasswordFlag(pwdLastSet, userAccountControl);
        }

        /// <summary>
        /// True only when pwdLastSet is unset or zero (both halves 0) and the "password never
        /// expires" bit of userAccountControl is clear. A zero pwdLastSet with that bit set gives
        /// false.
        /// </summary>
        public static bool GetUserMustChangePasswordFlag(IADsLargeInteger pwdLastSet, ADS_USER_FLAG_ENUM userAccountControl)
        {
            return ((pwdLastSet == null || (pwdLastSet.HighPart == 0 && pwdLastSet.LowPart == 0)) &&
                ((userAccountControl & ADS_USER_FLAG_ENUM.ADS_UF_DONT_EXPIRE_PASSWD) == 0));
        }

        /// <summary>
        /// Determines whether the specified right is granted.
        /// </summary>
        /// <param name="grantedRights">The granted rights.</param>
        /// <param name="extendedRight">The extended right.</param>
        /// <returns>
        /// 	<c>true</c> if the specified right is granted; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsExtendedRightGranted(string[] grantedRights, Guid extendedRight)
        {
            // Every entry is parsed as a GUID and compared by value, so the textual format and
            // letter case of the stored strings do not matter.
            for (int i = 0; i < grantedRights.Length; i++)
            {
                // Entries that are not GUIDs throw FormatException or OverflowException and are
                // skipped, so one malformed entry cannot hide a match further along the array.
                try
                {
                    Guid right = new Guid(grantedRights[i]);
                    if (right.Equals(extendedRight))
                    {
                        return true;
                    }
                }
                catch (FormatException)
                {
                }
                catch (OverflowException)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Example: 513 and 545 return true, while 521 and 543 fall into the gap between the two
        /// ranges and return false.
        /// </summary>
        public static Boolean IsWellKnownRid(Int32 rid)
        {
            return (DOMAIN_GROUP_RID_ADMINS == rid ||
                DOMAIN_GROUP_RID_USERS == rid ||
                DOMAIN_GROUP_RID_GUESTS == rid ||
                DOMAIN_GROUP_RID_COMPUTERS == rid ||
                DOMAIN_GROUP_RID_CONTROLLERS == rid ||
                DOMAIN_GROUP_RID_CERT_ADMINS == rid ||
                DOMAIN_GROUP_RID_SCHEMA_ADMINS == rid ||
                DOMAIN_GROUP_RID_ENTERPRISE_ADMINS == rid ||
                DOMAIN_GROUP_RID_POLICY_ADMINS == rid ||

                DOMAIN_ALIAS_RID_ADMINS == rid ||
                DOMAIN_ALIAS_RID_USERS == rid ||
                DOMAIN_ALIAS_RID_GUESTS == rid ||
                DOMAIN_ALIAS_RID_POWER_USERS == rid ||
                DOMAIN_ALIAS_RID_ACCOUNT_OPS == rid ||
                DOMAIN_ALIAS_RID_SYSTEM_OPS == rid ||
                DOMAIN_ALIAS_RID_PRINT_OPS == rid ||
                DOMAIN_ALIAS_RID_BACKUP_OPS == rid ||
                DOMAIN_ALIAS_RID_REPLICATOR == rid ||
                DOMAIN_ALIAS_RID_RAS_SERVERS == rid ||
                DOMAIN_ALIAS_RID_PREW2KCOMPACCESS == rid ||
                DOMAIN_ALIAS_RID_REMOTE_DESKTOP_USERS == rid ||
                DOMAIN_ALIAS_RID_NETWORK_CONFIGURATION_OPS == rid ||
                DOMAIN_ALIAS_RID_INCOMING_FOREST_TRUST_BUILDERS == rid ||
                DOMAIN_ALIAS_RID_MONITORING_USERS == rid ||
                DOMAIN_ALIAS_RID_LOGGING_USERS == rid ||
                DOMAIN_ALIAS_RID_AUTHORIZATIONACCESS == rid ||
                DOMAIN_ALIAS_RID_TS_LICENSE_SERVERS == rid ||
                DOMAIN_ALIAS_RID_DCOM_USERS == rid);
        }

        /// <summary>
        /// Convenience overload: commits through plain SetInfoEx with no custom operation name.
        /// </summary>
        internal static OperationResult ModifyObject(IAdmTop targetObject,
            ICollection<PropertyModification> modifications, out String newPath)
        {
            return ModifyObject(targetObject, modifications, false, out newPath);
        }

        /// <summary>
        /// Keeps the value-reference choice but leaves the operation name null, so the result uses
        /// the name taken from the operation info.
        /// </summary>
        internal static OperationResult ModifyObject(IAdmTop targetObject,
            ICollection<PropertyModification> modifications, Boolean useValueReferences, out String newPath)
        {
            return ModifyObject(targetObject, modifications, useValueReferences, null, out newPath);
        }

        /// <summary>
        /// Puts every modification into the cache and commits only the named properties in one
        /// call; failures become error results, and newPath is refreshed on both paths.
        /// </summary>
        internal static OperationResult ModifyObject(IAdmTop targetObject,
            ICollection<PropertyModification> modifications, Boolean useValueReferences, String operationName,
            out String newPath)
        {
            try
            {
                IAdmPropertyList list = (IAdmPropertyList)targetObject;
                // The names collected here are exactly the properties written by Put, so SetInfoEx
                // receives the list of properties just changed.
                List<Object> propNamesList = new List<Object>(modifications.Count);

                foreach (PropertyModification modification in modifications)
                {
                    targetObject.Put(modification.PropertyName, modification.Values);
                    propNamesList.Add(modification.PropertyName);

                    if (modification.Mask != null)
                    {
                        list.PutPropertyItemMask(modification.PropertyName, modification.Mask.Value);
                    }
                }

                // Value-reference resolution needs IAdmTop3; a cast that gives null, or a ping
                // that fails, raises FeatureNotSupportedException before anything is committed.
                if (useValueReferences)
                {
                    IAdmTop3 targetObjectEx = targetObject as IAdmTop3;
                    if (targetObjectEx == null)
                    {
                        throw new FeatureNotSupportedException();
                    }

                    try
                    {
                        // The cast alone does not prove the service supports the interface, so the
                        // ping call is what actually confirms support.
                        targetObjectEx.PingIAdmTop3();
                    }
                    catch (Exception)
                    {
                        throw new FeatureNotSupportedException();
                    }

                    // Resolves the value references (the value qualifiers of multi-valued
                    // attributes), which the plain SetInfoEx path does not request.
                    targetObjectEx.SetInfoEx2(propNamesList.ToArray(), ADM_SETINFOPARAMS_ENUM.ADM_SETINFOPARAMS_RESOLVEVALUEREFERENCES);
                }
                else
                {
                    targetObject.SetInfoEx(propNamesList.ToArray());
                }

                OperationResult result = OperationResult.CreateSuccessOperationResult(operationName,
                    GetLastOperationInfo(targetObject));

                newPath = RestoreObjectPath(targetObject);
                return result;
            }
            catch (COMException exc)
            {
                // Same duplicate-value handling as CreateObject: for these two codes, if some
                // modification repeats a value, the error names that property.
                if (exc.ErrorCode == ComHresult.FromWin32(8205) ||
                    exc.ErrorCode == ComHresult.FromWin32(8245))
                {
                    String name = GetPropertyNameWithEqualValues(modifications);
                    if (name != null)
                    {
                        String propertyName = ExceptionHelper.FormatMessage(
                            Strings.PropertyWithEqualValuesTemplate,
                            AdsiSchemaHelper.GetPropertyDisplayName(name, GetObjectClass(targetObject), null));

                        exc = new DirectoryComException(propertyName, exc.ErrorCode);
                    }
                }

                // Unlike CreateObject, the error result carries the operation name passed by the
                // caller, which may be null.
                OperationResult result = OperationResult.CreateErrorOperationResult(operationName, exc,
                    GetLastOperationInfo(targetObject));

                newPath = RestoreObjectPath(targetObject);
                return result;
            }
        }

        /// <summary>
        /// Binds the destination container with delegation authentication and then hands off to the
        /// container overload.
        /// </summary>
        internal static OperationResult MoveObject(IAdmTop targetObject,
            String newParentPath, IHttpContext context, out String newPath)
        {
            IADsContainer newParentContainer;
            try
            {
                newParentContainer = AdmObjectFactory.GetObject<IADsContainer>(newParentPath, context,
                    cad.ADS_USE_DELEGATION);
            }
            catch (COMException exc)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(exc, null);

                newPath = targetObject.ADsPath;

                return result;
            }

            return MoveObject(targetObject, newParentContainer, context, out newPath);
        }

        /// <summary>
        /// Moves the object under newParentContainer while keeping its RDN, since the new-name
        /// argument of MoveHere is null; operation info is read from the destination container,
        /// which carried out the move.
        /// </summary>
        internal static OperationResult MoveObject(IAdmTop targetObject,
            IADsContainer newParentContainer, IHttpContext context, out String newPath)
        {
            IAdmTop newParentObject = (IAdmTop)newParentContainer;
            try
            {
                newParentContainer.MoveHere(targetObject.ADsPath, null);

                OperationResult result = OperationResult.CreateSuccessOperationResult(
                    GetLastOperationInfo(newParentObject));

                newPath = RestoreObjectPath(targetObject);

                return result;
            }
            catch (COMException exc)
            {
                // A failure with this Win32 code is examined further to give a clearer message:
                // moving into itself or into a descendant is checked first, then whether the
                // schema allows the object's class under the destination's class.
                COMException actualError = null;
                if (exc.ErrorCode == ComHresult.FromWin32(8245))
                {
                    if (IsObjectBeingMovedToItSelf(targetObject, newParentContainer))
                    {
                        actualError = new DirectoryComException(
                            Strings.ErrorObjectCanNotBeMovedToItself, exc.ErrorCode);
                    }
                    else if (!CanBeMovedToContainer(targetObject, newParentContainer, context))
                    {
                        actualError = new DirectoryComException(
                            Strings.ErrorObjectCanNotBeMoved, exc.ErrorCode);
                    }
                }

                // Any other code, or a case neither check explains, reports the original exception
                // unchanged.
                if (actualError == null)
                {
                    actualError = exc;
                }

                IAdmOperationInfo operationInfo = null;
                if (newParentObject != null)
                {
                    operationInfo = GetLastOperationInfo(newParentObject);
                }

                OperationResult result = OperationResult.CreateErrorOperationResult(
                    actualError,
                    operationInfo);

                newPath = RestoreObjectPath(targetObject);

                return result;
            }
        }

        /// <summary>
        /// Renames by moving the object within its own parent under a new RDN that keeps the old
        /// naming attribute. Example: a leaf of type CN with newName "Archive" becomes the RDN
        /// built from "CN" and "Archive".
        /// </summary>
        internal static OperationResult RenameObject(IAdmTop targetObject, String newName,
            IHttpContext context, out String newPath)
        {
            IAdmTop containerObject = null;
            try
            {
                // The parent is bound with authentication flags 0, unlike MoveObject, which
                // requests delegation.
                containerObject = AdmObjectFactory.GetObject<IAdmTop>(targetObject.Parent,
                    context, 0);

                IADsContainer container = (IADsContainer)containerObject;
                AdsPath adPath = new AdsPath(targetObject.ADsPath);
                DN dn = new DN(adPath.DN);
                Rdn rdn = new Rdn(dn.Leaf.Type, newName);

                container.MoveHere(targetObject.ADsPath, rdn.ToString());

                // Operation info is read from the parent container, which performed the MoveHere.
                OperationResult result = OperationResult.CreateSuccessOperationResult(
                    GetLastOperationInfo(containerObject));

                newPath = RestoreObjectPath(targetObject);

                return result;
            }
            catch (COMException exc)
            {

                // containerObject stays null if binding the parent itself failed, and then the
                // result carries no operation info.
                IAdmOperationInfo operationInfo = null;
                if (containerObject != null)
                {
                    operationInfo = GetLastOperationInfo(containerObject);
                }

                OperationResult result = OperationResult.CreateErrorOperationResult(
                    exc,
                    operationInfo);

                newPath = RestoreObjectPath(targetObject);

                return result;
            }
        }

        /// <summary>
        /// Asks the object to refresh its path after a move, rename or creation; if the refresh
        /// throws COMException, the path the object already held is returned instead.
        /// </summary>
        public static String RestoreObjectPath(IAdmTop obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            try
            {
                obj.UpdateAdsPath();
                return obj.ADsPath;
            }
            catch (COMException)
            {
                return obj.ADsPath;
            }
        }

        /// <summary>
        /// Looks up the nearest service's backend RootDSE under the caller's HTTP context and
        /// checks SMS support there; any exception, including a failed bind, gives false with the
        /// exception's message.
        /// </summary>
        public static Boolean IsSendSmsSupported(IHttpContext context, out String notSupportedMessage)
        {
            IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);

            try
            {
                AdsPath rootDsePath = BackendExtender.GetRootDsePath(service.Backend);
                IAdmTop backendRootDse = AdmObjectFactory.GetObject<IAdmTop>(rootDsePath, context, 0);

                return IsSendSmsSupported(backendRootDse, service, out notSupportedMessage);
            }
            catch (Exception exc)
            {
                notSupportedMessage = exc.Message;
                return false;
            }
        }

        /// <summary>
        /// Determines whether admObject is AdmSmsOps-compatible and SMS service is configured in Settings.
        /// </summary>
        /// <param name="admObject">The admObject.</param>
        /// <param name="admService">The service.</param>
        /// <param name="notSupportedMessage">The not supported message.</param>
        /// <returns>
        /// 	<c>true</c> if this object as well as SMS settings make SMS sending possible; otherwise, <c>false</c>.
        /// </returns>
        public static Boolean IsSendSmsSupported(IAdmTop admObject, IAdmService admService, out String notSupportedMessage)
        {
            // Support is tested by casting and pinging together, so a missing interface
            // (InvalidCastException) and an unsupported service (ping failure) both produce the
            // generic "feature not supported" message.
            IAdmSmsOps admSmsOps;
            try
            {
                admSmsOps = (IAdmSmsOps)admObject;
                admSmsOps.PingIAdmSmsOps();
            }
            catch (Exception)
            {
                notSupportedMessage = FeatureNotSupportedException.Create(admService).Message;
                return false;
            }

            // The interface may exist while SMS settings are still unconfigured; the message then
            // names the backend's DNS host.
            if (!admSmsOps.IsSmsSettingsConfigured())
            {
                notSupportedMessage = String.Format(CultureInfo.CurrentCulture,
                    Strings.ErrorSmsSettingsNotConfiguredTemplate, admService.Backend.DnsHostName);

                return false;
            }

            notSupportedMessage = null;
            return true;
        }

        /// <summary>
        /// Sends one SMS through the object's IAdmSmsOps in three guarded stages: interface
        /// support, presence of a mobile number, then the send itself. Each failure becomes an
        /// error result instead of an exception.
        /// </summary>
        public static OperationResult SendSms(IAdmTop obj, string smsText, IHttpContext context, out String newPath)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // A soft cast plus ping: an object without the interface and a service that rejects
            // the ping both end up with admSmsOps null.
            IAdmSmsOps admSmsOps = obj as IAdmSmsOps;
            if (admSmsOps != null)
            {
                try
                {
                    admSmsOps.PingIAdmSmsOps();
                }
                catch (Exception)
                {
                    admSmsOps = null;
                }
            }

            if (admSmsOps == null)
            {
                // The unsupported result carries no operation info, and newPath is the path held
                // now, because the object was never touched.
                FeatureNotSupportedException exc = FeatureNotSupportedException.Create(context);

                newPath = obj.ADsPath;
                return OperationResult.CreateErrorOperationResult(exc, null);
            }

            try
            {
                // A missing mobile number is reported before any send is tried, and the error
                // result is labelled with the object's display name rather than an operation name.
                admSmsOps.EnsureMobileNumberSpecified();
            }
            catch (Exception exc)
            {
                AdsPath path = new AdsPath(obj.ADsPath);
                String objectName = GetObjectFullName(path);
                OperationResult operationResult = OperationResult.CreateErrorOperationResult(objectName, exc, null);

                newPath = obj.ADsPath;

                return operationResult;
            }

            // Every exception type is caught here, not only COM errors, so any send failure
            // becomes an error result with a refreshed path.
            try
            {
                admSmsOps.SendSms(smsText, false);

                OperationResult result = OperationResult.CreateSuccessOperationResult(
                        GetLastOperationInfo(obj));

                newPath = RestoreObjectPath(obj);

                return result;
            }
            catch (Exception exc)
            {
                IAdmOperationInfo operationInfo = GetLastOperationInfo(obj);
                OperationResult operationResult = OperationResult.CreateErrorOperationResult(exc,
                    operationInfo);

                newPath = RestoreObjectPath(obj);

                return operationResult;
            }
        }

        /// <summary>
        /// Gets the maximum length of the SMS in the current environment
        /// based on service that serves current request.
        /// </summary>
        /// <returns></returns>
        public static Int32 GetSmsMaxLength(IHttpContext context)
        {
            // Resolves the RootDSE of the service serving this request; these two lookups come
            // before any fallback handling.
            IAdmService service = AdaxesServiceFactory.Instance.GetNearestService(context);
            AdsPath rootDsePath = BackendExtender.GetRootDsePath(service.Backend);
            // Read anonymously from the nearest service's RootDSE. Any failure, or a service
            // without IAdmSmsOps, gives the default of 160.
            IAdmSmsOps admSmsOps3 = AdmObjectFactory.GetObject<IAdmTop>(rootDsePath, (NetworkCredential)null,
                ADS_AUTHENTICATION_ENUM.ADS_NO_AUTHENTICATION,
                service) as IAdmSmsOps;

            // The cast alone does not guarantee support, so the ping must succeed before
            // GetMessageMaxLength is called; any exception here falls through to the default.
            if (admSmsOps3 != null)
            {
                try
                {
                    admSmsOps3.PingIAdmSmsOps();
                    return admSmsOps3.GetMessageMaxLength();
                }
                catch (Exception)
                {
                }
            }

            return DefaultMaxSmsLength;
        }

        // Reads objectClass property and returns case-insensitive text dictionary containig the data,
        // dictionary is empty if the property is not set.
        internal static IDictionary<String, Boolean> GetObjectClassMap(IADsPropertyList propertyList)
        {
            // Keys compare with OrdinalIgnoreCase, so lookups such as "User" and "user" find the
            // same entry.
            IDictionary<String, Boolean> classMap = new Dictionary<String, Boolean>(StringComparer.OrdinalIgnoreCase);
            String[] classes = GetPropertyValues<String>(propertyList, "objectClass");
            if (classes != null)
            {
                for (int i = 0; i < classes.Length; i++)
                {
                    // Every entry gets false, so only the keys carry information.
                    classMap.Add(classes[i], false);
                }
            }

            return classMap;
        }

        /// <summary>
        /// Clears the lockout flag on the cached user object and commits it with SetInfo; COM
        /// failures become an error result, and newPath is refreshed on both paths.
        /// </summary>
        internal static OperationResult UnlockAccount(IAdmTop user, out string newPath)
        {
            try
            {
                ((IADsUser)user).IsAccountLocked = false;
                user.SetInfo();

                OperationResult result = OperationResult.CreateSuccessOperationResult(
                    GetLastOperationInfo(user));

                newPath = RestoreObjectPath(user);

                return result;
            }
            catch (COMException exc)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(exc,
                    GetLastOperationInfo(user));

                newPath = RestoreObjectPath(user);

                return result;
            }
        }

        /// <summary>
        /// Clears the account-disable bit through ModifyObject, which already returns COM failures
        /// as error results; this catch only sees COM errors raised outside that call.
        /// </summary>
        internal static OperationResult EnableAccount(IAdmTop user, out string newPath)
        {
            try
            {
                // Writes 0 for the disable flag; DisableAccount passes the flag itself as the
                // value with the same flag as the other argument, so the two methods differ only
                // in the value.
                PropertyModification flags = new PropertyModification
                    ("userAccountControl", 0, (Int32)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);

                OperationResult result = AdsiHelper.ModifyObject(user, new PropertyModification[] { flags }, out newPath);

                return result;
            }
            catch (COMException exc)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(exc,
                    GetLastOperationInfo(user));

                newPath = RestoreObjectPath(user);

                return result;
            }
        }

        internal static OperationResult DisableAccount(IAdmTop user, out string newPath)
        {
            try
            {
                // Sets the disable bit with the same flag as both arguments, the counterpart of
                // EnableAccount's zero value.
                PropertyModification flags = new PropertyModification
                    ("userAccountControl", (Int32)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE, (Int32)ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE);

                OperationResult result = AdsiHelper.ModifyObject(user, new PropertyModification[] { flags }, out newPath);

                return result;
            }
            catch (COMException exc)
            {
                OperationResult result = OperationResult.CreateErrorOperationResult(exc,
                    GetLastOperationInfo(user));

                newPath = RestoreObjectPath(user);

                return result;
            }
        }

        /// <summary>
        /// Runs a custom command by its identifier through IAdmTop3; an object without that
        /// interface gets a "feature not supported" error result, and newPath is refreshed in every
        /// case.
        /// </summary>
        internal static OperationResult ExecuteCustomCommand(IAdmTop admObject, string commandId,
            out string newPath)
        {
            OperationResult result;

            IAdmTop3 admObject3 = admObject as IAdmTop3;
            if (admObject3 != null)
            {
                try
                {
                    // The ping confirms the service supports IAdmTop3 before the command is run; a
                    // ping failure that is a COM error becomes an ordinary error result.
                    admObject3.PingIAdmTop3();
                    admObject3.ExecuteCustomCommand(commandId);

                    result = OperationResult.CreateSuccessOperationResult(GetLastOperationInfo(admObject));
                }
                catch (COMException exc)
                {
                    result = OperationResult.CreateErrorOperationResult(exc, GetLastOperationInfo(admObject));
                }
            }
            else
            {
                FeatureNotSupportedException exc = new FeatureNotSupportedException();

                result = OperationResult.CreateErrorOperationResult(
                    exc, null);
            }

            newPath = RestoreObjectPath(admObject);

            return result;
        }

        /// <summary>
        /// Each Exchange helper from here on follows the same pattern: cast the Exchange interface
        /// to IAdmTop for operation info and path refresh, call one Exchange operation, catch only
        /// COMException, then refresh newPath.
        /// </summary>
        public static OperationResult CreateMailbox(IAdmExchangeMailboxOps obj, string alias,
            string stoargeDatabasePath, out string newPath)
        {
            // The cast to IAdmTop happens before the try, so an object that does not also
            // implement IAdmTop raises InvalidCastException instead of returning a result.
            IAdmTop asAdmTop = (IAdmTop)obj;
            OperationResult result;

            try
            {
                obj.CreateMailbox(alias, stoargeDatabasePath);
                result = OperationResult.CreateSuccessOperationResult(GetLastOperationInfo(asAdmTop));
            }
            catch (COMException exc)
            {
                result = OperationResult.CreateErrorOperationResult(exc, GetLastOperationInfo(asAdmTop));
            }

            newPath = RestoreObjectPath(asAdmTop);

            return result;
        }

        /// <summary>
        /// Passes both target database paths and the bad-item and large-item limits straight to the
        /// service in one call and wraps its outcome.
        /// </summary>
        public static OperationResult CreateMoveMailboxRequest(IAdmMoveExchangeMailboxOps obj,
                string primaryDBPath, string archiveDBPath, Int32 badItemLimit, Int32 largeItemLimit,
                out string newPath)
        {
            IAdmTop asAdmTop = (IAdmTop)obj;
            OperationResult result;

            try
            {
                obj.CreateMoveMailboxRequest(primaryDBPath, archiveDBPath, badItemLimit, largeItemLimit);
                result = OperationResult.CreateSuccessOperationResult(GetLastOperationInfo(asAdmTop));
            }
            catch (COMException exc)
            {
                result = OperationResult.CreateErrorOperationResult(exc, GetLastOperationInfo(asAdmTop));
            }

            newPath = RestoreObjectPath(asAdmTop);

            return result;
        }

        /// <summary>
        /// Same wrapper for removing the object's mailbox; newPath is refreshed whether or not the
        /// removal succeeded.
        /// </summary>
        public static OperationResult DeleteMailbox(IAdmExchangeMailboxOps obj, out string newPath)
        {
            IAdmTop asAdmTop = (IAdmTop)obj;
            OperationResult result;

            try
            {
                obj.DeleteMailbox();
                result = OperationResult.CreateSuccessOperationResult(GetLastOperationInfo(asAdmTop));
            }
            catch (COMException exc)
            {
                result = OperationResult.CreateErrorOperationResult(exc, GetLastOperationInfo(asAdmTop));
            }

            newPath = RestoreObjectPath(asAdmTop);

            return result;
        }

        /// <summary>
        /// Passes the alias, address, address type and administrative group path to MailEnable
        /// unchanged, with no checks of its own.
        /// </summary>
        public static OperationResult MailEnable(IAdmExchangeMailOps obj,
            string alias, string mailAddress, string mailAddressType, string administrativeGroupPath, out string newPath)
        {
            IAdmTop asAdmTop = (IAdmTop)obj;
            OperationResult result;

            try
            {
                obj.MailEnable(alias, mailAddress, mailAddressType, administrativeGroupPath);
                result = OperationResult.CreateSuccessOperationResult(GetLastOperationInfo(asAdmTop));
            }
            catch (COMException exc)
            {
                result = OperationResult.CreateErrorOperationResult(exc, GetLastOperationInfo(asAdmTop));
            }

            newPath = RestoreObjectPath(asAdmTop);

            return result;
        }

        /// <summary>
        /// Same wrapper for turning off mail for the object.
        /// </summary>
        public static OperationResult MailDisable(IAdmExchangeMailOps obj, out string newPath)
        {
            IAdmTop asAdmTop = (IAdmTop)obj;
            OperationResult result;

            try
            {
                obj.MailDisable();
                result = OperationResult.CreateSuccessOperationResult(GetLastOperationInfo(asAdmTop));
            }
            catch (COMException exc)
            {
                result = OperationResult.CreateErrorOperationResult(exc, GetLastOperationInfo(asAdmTop));
            }

            newPath = RestoreObjectPath(asAdmTop);

            return result;
        }

        /// <summary>
        /// Same wrapper for clearing the object's Exchange attributes.
        /// </summary>
        public static OperationResult RemoveExchangeAttributes(IAdmExchangeMailOps obj, out string newPath)
        {
            IAdmTop asAdmTop = (IAdmTop)obj;
            OperationResult result;

            try
            {
                obj.RemoveExchangeAttributes();
                result = OperationResult.CreateSuccessOperationResult(GetLastOperationInfo(asAdmTop));
            }
            catch (COMException exc)
            {
                result = OperationResult.CreateErrorOperationResult(exc, GetLastOperationInfo(asAdmTop));
            }

            newPath = RestoreObjectPath(asAdmTop);

            return result;
        }

        /// <summary>
        /// Picks the icon overlay file name; a disabled account shows the disabled overlay even
        /// when it has also expired, and null means no overlay.
        /// </summary>
        public static String GetOverlay(DirectoryObjectInfo objectInfo)
        {
            if (objectInfo.Disabled)
            {
                return "disabled.overlay.png";
            }

            if (objectInfo.IsAccountExpired())
            {
                return "expired.overlay.png";
            }

            return null;
        }


        /// <summary>
        /// Returns the AdsPath of the parent with the same namespace and server, or null for non-DN
        /// paths and for domain objects, whose parent is not shown as a container.
        /// </summary>
        public static AdsPath GetParentPath(AdsPath path)
        {
            if (path.PathType != AdsPathType.DN)
            {
                return null;
            }

            DN objectDN = new DN(path.DN);
            if (StringComparer.OrdinalIgnoreCase.Equals("dc", objectDN.Leaf.Type) ||
                objectDN.Rdns.Count == 0)
            {
                return null;
            }

            // Example: "OU=Sales,DC=corp,DC=local" on a given server gives the path to
            // "DC=corp,DC=local" on that same server.
            return new AdsPath(path.Namespace, path.Server, objectDN.Parent.ToString());
        }

        /// <summary>
        /// Reports whether the schema lets the object's class sit directly under the destination's
        /// class, by matching the destination's class name against the class's possible superiors.
        /// </summary>
        private static Boolean CanBeMovedToContainer(IAdmTop targetObject, IADsContainer newParent,
            IHttpContext context)
        {
            if (newParent == null)
            {
                return false;
            }

            try
            {
                // The class definition comes from the schema of the nearest service, not from the
                // object's own server.
                IAdmClass objectClass = AdsiSchemaHelper.GetObjectClassByName(AdaxesServiceFactory.Instance.GetNearestService(context).Schema, targetObject.Class);

                Object[] possibleSuperiors = (Object[])((IADsClass)objectClass).PossibleSuperiors;
                IAdmTop targetContainer = (IAdmTop)newParent;

                // Non-string entries are skipped, and the match ignores case. For example,
                // superiors "organizationalUnit" and "container" accept a destination whose class
                // is "organizationalUnit".
                for (Int32 i = 0; i < possibleSuperiors.Length; i++)
                {
                    String superior = possibleSuperiors[i] as String;
                    if (superior == null)
                    {
                        continue;
                    }

                    if (StringComparer.OrdinalIgnoreCase.Equals(superior, targetContainer.Class))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Detects a move into the object itself or into one of its descendants by walking up from
        /// the destination DN and comparing each ancestor with the object's DN.
        /// </summary>
        private static Boolean IsObjectBeingMovedToItSelf(IAdmTop targetObject, IADsContainer newParent)
        {
            if (newParent == null)
            {
                return false;
            }

            try
            {
                AdsPath containerPath = new AdsPath(((IAdmTop)newParent).ADsPath);
                if (containerPath.PathType != AdsPathType.DN)
                {
                    return false;
                }
                DN containerDN = new DN(containerPath.DN);

                AdsPath objectPath = new AdsPath(targetObject.ADsPath);
                if (objectPath.PathType != AdsPathType.DN)
                {
                    return false;
                }
                DN objectDN = new DN(objectPath.DN);

                // Example: object "OU=A,DC=x" and destination "OU=B,OU=A,DC=x"; the walk checks
                // the destination, then "OU=A,DC=x", which matches, so the result is true.
                DN tempDN = containerDN;
                // The loop ends once Parent yields a DN with no RDNs, so every ancestor, including
                // the destination itself, is checked once.
                while (tempDN.Rdns.Count > 0)
                {
                    if (tempDN.Equals(objectDN))
                    {
                        return true;
                    }

                    tempDN = tempDN.Parent;
                }

                return false;
            }
            catch (COMException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the name of the first modification whose values contain two equal entries, or
        /// null if none does, comparing with the equality rule of the ADS type inferred from the
        /// first value.
        /// </summary>
        private static String GetPropertyNameWithEqualValues(ICollection<PropertyModification> modifications)
        {
            foreach (PropertyModification unsortedModification in modifications)
            {
                String propertyName = unsortedModification.PropertyName;
                Object[] values = unsortedModification.Values;

                // A property with zero or one value cannot repeat, so only lists of two or more
                // values are compared.
                if (values != null && values.Length > 1)
                {
                    AdsType type = AdsType.GetAdsType(values[0]);
                    // Values whose ADS type cannot be determined are not compared at all, since no
                    // equality comparer applies to them.
                    if (type.Type != ADSTYPEENUM.ADSTYPE_INVALID &&
                        type.Type != ADSTYPEENUM.ADSTYPE_UNKNOWN)
                    {
                        // Every pair is compared once with i below j, which is quadratic in the
                        // number of values. For values {"a", "b", "a"} the pair i=0, j=2 matches
                        // and the property name is returned.
                        for (int i = 0; i < values.Length - 1; i++)
                        {
                            object value1 = values[i];
                            for (int j = i + 1; j < values.Length; j++)
                            {
                                object value2 = values[j];

                                if (type.EqualityComparer.Equals(value1, value2))
                                {
                                    return propertyName;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
