/*
 * Implements the common IADs-style members of IAdmObject as static helpers: name, class, GUID,
 * parent path, schema path, property reads and writes on the property cache, copying, modification
 * log, mobile number, children and Azure id. Most helpers cast the object to IADs or
 * IADsPropertyList and turn E_ADS_PROPERTY_NOT_FOUND either into E_ADS_PROPERTY_NOT_SUPPORTED or
 * into a null result. Copy creates an unbound target object of the source's class and purges its
 * cache. It fills that cache with source entries filtered by schema, directory type, RDN and
 * forest, converting group type entries between on-premises and Azure AD form, and finally copies
 * rule-based group membership settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Daldalio.Adaxes.Adsi.Exceptions;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.Backend;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;
using Daldalio.Adaxes.Interop.Adsi.Logging;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Resources;
using Daldalio.Adaxes.Utils;

namespace Daldalio.Adaxes.Adsi;

internal static class AdmObjectHelper
{
    /// <summary>
    /// Bit tested against the options the schema reports for the target directory type; Copy skips
    /// any attribute whose options lack this bit.
    /// </summary>
    private const int CopyableAttributeOption = 32;

    /// <summary>
    /// Takes the leaf from the path itself when the path is DN-based, so nothing is read from the
    /// directory; for other path types it falls back to the distinguishedName attribute.
    /// </summary>
    public static string GetName(IAdmObject obj)
    {
        if (obj.ObjectInfo.Path.PathType == AdsPathType.DN)
        {
            return obj.ObjectInfo.DN.Leaf.ToString();
        }

        if (obj.ObjectInfo.Path.PathType == AdsPathType.RootDse)
        {
            return "RootDSE";
        }

        // Reached for paths that are neither DN nor RootDSE, so the DN has to come from the
        // object's own attribute.
        try
        {
            DN dn = new DN((string)((IADs)obj).Get("distinguishedName"));
            return dn.Leaf.ToString();
        }
        catch (COMException e)
        {
            if (e.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_FOUND)
            {
                throw;
            }
        }

        if (obj.ObjectInfo.Path.PathType == AdsPathType.RootDse)
        {
            return "RootDSE";
        }

        // Reached only when distinguishedName is missing; the caller sees
        // E_ADS_PROPERTY_NOT_SUPPORTED rather than PROPERTY_NOT_FOUND.
        throw new ComExceptionBuilder(ComHresult.E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
    }

    /// <summary>
    /// Tries the cached objectClass first; if that fails on a bound object, it re-reads objectClass
    /// once and then puts the original cache entry back.
    /// </summary>
    public static string GetClass(IAdmObject obj)
    {
        COMException ex;

        try
        {
            return GetClassImpl(obj);
        }
        catch (COMException e)
        {
            ex = e;
        }

        if (!obj.ObjectInfo.Bound)
        {
            // This means that we will not be able to load the object by DN. There is no point to do anything else.
            throw ex;
        }

        IADsPropertyEntry origClass;
        IADsPropertyList list = (IADsPropertyList)obj;

        try
        {
            // Without an existing cached objectClass entry there is nothing to restore later, so
            // the first failure is reported instead.
            origClass = (IADsPropertyEntry)list.Item("objectClass");
        }
        catch (COMException)
        {
            throw ex;
        }
        
        try
        {
            // Dropping the cached objectClass entry forces the GetEx in GetClassImpl to fetch the
            // value again instead of reusing the entry that just failed.
            list.ResetPropertyItem("objectClass");
            return GetClassImpl(obj);
        }
        finally
        {
            // Runs whether or not the retry succeeded, so the cache ends up holding the caller's
            // original objectClass entry rather than the re-read one.
            list.PutPropertyItem(origClass);
        }
    }

    /// <summary>
    /// Returns objectGuid as lowercase hex; a missing value is reported as
    /// E_ADS_PROPERTY_NOT_SUPPORTED, other COM errors pass through unchanged.
    /// </summary>
    public static string GetGuid(IAdmObject obj)
    {
        try
        {
            byte[] bytes = (byte[])((IADs)obj).Get("objectGuid");
            return Transform.ToHexString(bytes).ToLowerInvariant();
        }
        catch (COMException e)
        {
            if (e.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_FOUND)
            {
                throw;
            }

            throw new ComExceptionBuilder(ComHresult.E_ADS_PROPERTY_NOT_SUPPORTED)
                .CreateException();
        }
    }

    /// <summary>
    /// Builds the parent ADsPath with the same namespace and server as the object, replacing only
    /// the DN part with the parent DN.
    /// </summary>
    public static string GetParent(IAdmObject obj)
    {
        if (obj.ObjectInfo.Path.PathType == AdsPathType.DN)
        {
            DN parentDN = new DN(obj.ObjectInfo.Path.DN).Parent;
            return new AdsPath(obj.ObjectInfo.Path.Namespace, obj.ObjectInfo.Path.Server, parentDN.ToString()).ToString();
        }

        if (obj.ObjectInfo.Path.PathType == AdsPathType.RootDse)
        {
            // RootDSE has no DN, so its parent is a path on the same server with an empty DN.
            return new AdsPath(obj.ObjectInfo.Path.Namespace, obj.ObjectInfo.Path.Server, string.Empty).ToString();
        }

        // Only paths that are neither DN nor RootDSE get here, and they need the distinguishedName
        // attribute to find the parent.
        try
        {
            string dnRaw = (string)((IADs)obj).Get("distinguishedName");
            DN parentDN = new DN(dnRaw).Parent;
            return new AdsPath(obj.ObjectInfo.Path.Namespace, obj.ObjectInfo.Path.Server, parentDN.ToString()).ToString();
        }
        catch (COMException e)
        {
            if (e.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_FOUND)
            {
                throw;
            }

            if (obj.ObjectInfo.Path.PathType == AdsPathType.RootDse)
            {
                return new AdsPath(obj.ObjectInfo.Path.Namespace, obj.ObjectInfo.Path.Server, string.Empty).ToString();
            }
        }

        throw new ComExceptionBuilder(ComHresult.E_ADS_PROPERTY_NOT_SUPPORTED)
                .CreateException();
    }

    /// <summary>
    /// Appends ",schema" to the class name, so a "user" object on a given server yields a path
    /// whose DN part is "user,schema".
    /// </summary>
    public static string GetSchema(IAdmObject obj)
    {
        string cls = ((IADs)obj).Class;
        return new AdsPath(obj.ObjectInfo.Path.Namespace, obj.ObjectInfo.Path.Server, cls + ",schema").ToString();
    }

    /// <summary>
    /// Returns a single value unwrapped and several values as the array; for example one value "a"
    /// gives "a", while two values give a two-element object[].
    /// </summary>
    public static object Get(IAdmObject obj, string name)
    {
        object[] values = (object[])((IADs)obj).GetEx(name);
        return (values.Length == 1) ? values[0] : values;
    }

    /// <summary>
    /// Loads only the requested attribute when it is missing from the cache, then checks again, so
    /// a second directory round trip never happens for a cached value.
    /// </summary>
    public static object GetEx(IAdmObject obj, string name)
    {
        if (name == null)
        {
            throw new ArgumentNullException(nameof(name));
        }

        IADsPropertyList list = (IADsPropertyList)obj;
        if (!AdmPropertyList.IsEntryInCache(list, name))
        {
            ((IADs)obj).GetInfoEx(new[] { name }, 0);
        }
        //  Check again.
        if (!AdmPropertyList.IsEntryInCache(list, name))
        {
            // The attribute is still absent after the targeted load, so it has no value on the
            // object.
            throw new PropertyNotInCacheExceptionBuilder(name).CreateException();
        }
        
        IADsPropertyEntry entry = (IADsPropertyEntry)list.Item(name);
        object[] values = AdsPropertyEntry.ExtractRawValues<object>(entry);
        
        // An entry with no values, or one pending a clear such as the one written by Put with
        // null, counts as uninitialized and raises the same error as a missing entry.
        if (values.Length == 0 || entry.ControlCode == ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR)
        {
            //  Assume the entry value is not initialized.
            throw new PropertyNotInCacheExceptionBuilder(name).CreateException();
        }

        return values;
    }

    /// <summary>
    /// A null value clears the attribute; any other value replaces all current values.
    /// </summary>
    public static void Put(IAdmObject obj, string name, object property)
    {
        if (property == null)
        {
            ((IADs)obj).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_CLEAR, name, null);
            return;
        }
        
        // Wraps a scalar in a one-element array because PutEx expects an array; arrays are passed
        // through as they are.
        object property2 = (property is object[]) ? property : new[] { property };
        ((IADs)obj).PutEx(ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE, name, property2);
    }

    /// <summary>
    /// Writes the entry straight into the property cache without going through IADs.PutEx; the
    /// value must be null or an object[].
    /// </summary>
    public static void PutEx(IAdmObject obj, ADS_PROPERTY_OPERATION_ENUM controlCode, string name, object property)
    {
        if (name == null)
        {
            throw new ArgumentNullException(nameof(name));
        }

        // Zero is not a valid ADS_PROPERTY_OPERATION_ENUM member, so it is rejected with
        // E_ADS_BAD_PARAMETER.
        if (controlCode == 0)
        {
            string msg = AdsiStrings.ErrorControlCodeCanNotBeTemplate;
            throw new DirectoryComException(
                ExceptionHelper.FormatMessage(msg, controlCode),
                ComHresult.E_ADS_BAD_PARAMETER);
        }

        object[] property2 = property as object[];
        // A non-null value that is not an object[] is rejected; null is allowed and passed on as a
        // null value array.
        if (property2 == null && property != null)
        {
            throw new ParameterTypeExceptionBuilder(typeof(object[])).CreateException();
        }

        IADsPropertyList list = (IADsPropertyList)obj;
        AdsPropertyEntry entry = AdsPropertyEntry.Create(name, controlCode, property2);
        list.PutPropertyItem(entry);
    }

    /// <summary>
    /// Reads the log's DN from adm-ModificationLog and binds to it over LDAP on the backend server,
    /// keeping the caller's client context and pipelined mode.
    /// </summary>
    public static IAdmModificationLog GetModificationLog(IAdmObject obj)
    {
        string modificationLogDN = (string)((IADs)obj).Get("adm-ModificationLog");

        AdsPath logPath = new AdsPath("LDAP", BackendInfo.Instance.Server, modificationLogDN);
        // Preloads adm-InspectedObjectGuid so the returned log already has it cached.
        string[] loadProps = { "adm-InspectedObjectGuid" };

        return (IAdmModificationLog)AdmObjectBinder.BindToObject(logPath, obj.ObjectInfo.ClientContext, obj.Pipelined, loadProps);
    }

    public static IAdmObjectSnapshot GetSnapshot(IAdmObject obj, object properties)
    {
        // Passes the Bound flag so the snapshot can tell whether the object exists in the
        // directory.
        return new AdmObjectSnapshot((IADs)obj, AdsiConvert.ToArray<string>(properties), obj.ObjectInfo.Bound);
    }

    /// <summary>
    /// Like IADs.Get, but a missing property yields null instead of an exception; all other COM
    /// errors still propagate.
    /// </summary>
    public static object GetPropertyValue(IAdmTop obj, string propertyName)
    {
        ExceptionHelper.ThrowIfNull(obj, nameof(obj));
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

        try
        {
            return obj.Get(propertyName);
        }
        catch (COMException e) when (e.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
        {
            return null;
        }
    }

    /// <summary>
    /// Array counterpart of GetPropertyValue: a missing property yields null, not an empty array.
    /// </summary>
    public static object[] GetPropertyValues(IAdmTop obj, string propertyName)
    {
        ExceptionHelper.ThrowIfNull(obj, nameof(obj));
        ExceptionHelper.ThrowIfNullOrEmpty(propertyName, nameof(propertyName));

        try
        {
            return (object[])obj.GetEx(propertyName);
        }
        catch (COMException e) when (e.ErrorCode == ComHresult.E_ADS_PROPERTY_NOT_FOUND)
        {
            return null;
        }
    }

    /// <summary>
    /// Copies the specified object.
    /// </summary>
    /// <param name="obj">The object to copy.</param>
    /// <param name="targetPath">The path of the target object.</param>
    /// <returns>The copied object.</returns>
    public static IAdmObject Copy(IAdmObject obj, string targetPath)
    {
        if (obj == null)
        {
            throw new ArgumentNullException(nameof(obj));
        }

        ExceptionHelper.ThrowIfNullOrEmpty(targetPath, nameof(targetPath));

        // The target is created unbound, with the source's client context, an empty GUID and the
        // source's class, so nothing exists in the directory until the caller commits it.
        IAdmObject copiedObj = AdmObjectBinder.CreateAppropriateObject(
            new AdmObjectInfo(new AdsPath(targetPath), false, obj.ObjectInfo.ClientContext, Guid.Empty),
            new[] { ((IADs)obj).Class },
            null);

        // Keeps the copy in the same pipelined or non-pipelined mode as the source.
        copiedObj = obj.Pipelined ? copiedObj.AsPipelined() : copiedObj.AsNonPipelined();

        string sourceForest = AdsiHelper.GetObjectForest(obj.ObjectInfo.DN);

        ((IADs)obj).GetInfo();

        IServiceDirectorySchema schema = ServiceDirectorySchemaProvider.Schema;

        // When the target has no forest name, the default schema queries are used instead of
        // forest-specific ones.
        string targetForest = AdsiHelper.GetObjectForest(copiedObj.ObjectInfo.DN);
        IDirectorySchemaQueries schemaQueries = string.IsNullOrEmpty(targetForest)
            ? schema.GetQueries()
            : schema.GetQueries(targetForest);

        // The RDN attribute is skipped during copying because the new object's name comes from
        // targetPath; if the schema gives none, the leaf type of the target DN is used, e.g. "CN"
        // for a CN-based DN.
        ObjectClass objClass = schema.TryGetObjectClass(((IADs)obj).Class);
        string rdnAttribute = objClass?.RdnAttribute.ItemName;
        if (string.IsNullOrEmpty(rdnAttribute) && copiedObj.ObjectInfo.Path.PathType == AdsPathType.DN)
        {
            DN newObjectDN = new DN(copiedObj.ObjectInfo.Path.DN);
            rdnAttribute = newObjectDN.Leaf.Type;
        }

        // Built lazily, once per Copy call, and only when an Azure AD target actually needs the
        // lookup.
        Lazy<HashSet<string>> ExcludedFromCopyToO365Attributes = new Lazy<HashSet<string>>(() => new HashSet<string>(new[]
        {
            "description",
            "c"
        }, StringComparer.OrdinalIgnoreCase));
        Lazy<HashSet<string>> ExcludedFromCopyToLegacyAttributes = new Lazy<HashSet<string>>(() => new HashSet<string>(new[]
        {
            "hideFromOutlookClients",
            "msExchHideFromAddressLists",
            "autoSubscribeNewMembers",
            "allowExternalSenders",
            "visibility"
        }, StringComparer.OrdinalIgnoreCase));

        IADsPropertyList sourceList = (IADsPropertyList)obj;
        IADsPropertyList targetList = (IADsPropertyList)copiedObj;
        // Clears the target cache so that it holds only what this loop writes.
        targetList.PurgePropertyList();

        DirectoryType sourceType = ((IAdmTop)obj).DirectoryType;
        DirectoryType targetType = ((IAdmTop)copiedObj).DirectoryType;
        bool? isSourceUser = null, isSourceGroup = null;
        ((IADs)copiedObj).Put("objectClass", ((IADs)obj).Class);
        // A pipelined target also gets objectClass on its non-pipelined view, so both views report
        // the source class.
        if (copiedObj.Pipelined)
        {
            ((IADs)copiedObj.AsNonPipelined()).Put("objectClass", ((IADs)obj).Class);
        }

        // Walks every entry the preceding GetInfo loaded into the source cache; each check below
        // can drop the entry.
        for (int i = 0; i < sourceList.PropertyCount; i++)
        {
            IADsPropertyEntry entry = (IADsPropertyEntry)sourceList.Item(i);

            if (targetType == DirectoryType.AzureAD)
            {
                // The class check runs once, on the first entry, and the result is reused for the
                // remaining entries.
                if (!isSourceUser.HasValue)
                {
                    isSourceUser = ((IADs)obj).Class.Equals("user", StringComparison.OrdinalIgnoreCase);
                }

                // For users copied to Azure AD, description and c are left out.
                if (isSourceUser.Value && ExcludedFromCopyToO365Attributes.Value.Contains(entry.Name))
                {
                    continue;
                }

                if (!isSourceGroup.HasValue)
                {
                    isSourceGroup = ((IADs)obj).Class.Equals("group", StringComparison.OrdinalIgnoreCase);
                }

                // Skip properties not supported when copying a group into AAD
                if (isSourceGroup.Value && ExcludedFromCopyToLegacyAttributes.Value.Contains(entry.Name))
                {
                    continue;
                }
            }

            // Convert the property entry for cross-dir copy
            if (targetType != sourceType && targetType != DirectoryType.None && sourceType != DirectoryType.None)
            {
                switch (targetType)
                {
                    case DirectoryType.OnPremise:
                        entry = ConvertFromAzureToOnPrem(entry);
                        break;
                    case DirectoryType.AzureAD:
                        entry = ConvertFromOnPremToAzure(entry);
                        break;
                }
            }

            // Copy attribute only if it's allowed for the object class
            if (!schemaQueries.IsInAttributes(((IADs)obj).Class, entry.Name, QueryAttributeOptions.GetEverything))
            {
                continue;
            }

            AttributeType attributeType = schema.TryGetAttributeType(entry.Name);
            // Skips attributes unknown to the schema, attributes marked as not copyable, and
            // attributes without the copyable bit for the target directory type.
            if (attributeType == null || !attributeType.ShouldCopy || ((int)attributeType.GetOptionsFor(targetType) & CopyableAttributeOption) == 0)
            {
                continue;
            }

            if (!string.IsNullOrEmpty(rdnAttribute) && string.Equals(entry.Name, rdnAttribute, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // Copy DN attributes values pointing to objects in other forests
            if (entry.ADsType == ADSTYPEENUM.ADSTYPE_DN_STRING && !StringComparer.OrdinalIgnoreCase.Equals(sourceForest, targetForest))
            {
                entry = CopyDNAttributeCrossForest(entry, attributeType, obj, copiedObj);
                if (entry == null)
                {
                    continue;
                }
            }

            ((IADsPropertyEntry)entry).ControlCode = ADS_PROPERTY_OPERATION_ENUM.ADS_PROPERTY_UPDATE;

            // Every entry is written with UPDATE, whatever control code it had in the source
            // cache.
            targetList.PutPropertyItem((IADsPropertyEntry)entry);
        }

        // Runs after the attribute loop, so group-specific settings are applied on top of the
        // copied attributes.
        CopyExtendingProperties(obj, copiedObj);

        return copiedObj;
    }

    /// <summary>
    /// Returns the entry to keep, possibly with fewer values, or null to leave the attribute out of
    /// the copy.
    /// </summary>
    private static IADsPropertyEntry CopyDNAttributeCrossForest(IADsPropertyEntry entry, AttributeType attributeType, IAdmObject sourceObj, IAdmObject copiedObj)
    {
        // Adaxes attributes are copied unchanged across forests.
        if (attributeType.IsAdaxesAttribute())
        {
            return entry;
        }

        // Keep only values referring to objects synchronized with the target domain
        if (((IAdmTop)copiedObj).DirectoryType == DirectoryType.AzureAD)
        {
            // Azure AD to Azure AD across forests: the DN attribute is dropped.
            if (((IAdmTop)sourceObj).DirectoryType == DirectoryType.AzureAD)
            {
                return null;
            }

            ManagedDomain targetDomain = ManagedDomainServices.GetManagedDomainFor(copiedObj);

            string[] allManageValues = AdsPropertyEntry.ExtractRawValues<string>(entry, false);

            // An entry with no string values is kept as it is.
            if (allManageValues.Length == 0)
            {
                return entry;
            }

            List<object> allValues = new List<object>(allManageValues.Length);
            // Example: of three DNs, one synced to the target domain, one synced elsewhere and one
            // that cannot be bound, only the first is kept.
            foreach (string dn in allManageValues)
            {
                try
                {
                    IAdmObject dependant = AdmObjectBinder.BindToObject(new AdsPath(null, dn));
                    AzureADManagedDomain dependantDomain = dependant.GetAzureADSyncedObjectDomain();
                    // Domain names are compared without regard to case; objects not synced to any
                    // Azure AD domain are dropped.
                    if (dependantDomain == null ||
                        !StringComparer.OrdinalIgnoreCase.Equals(targetDomain.Name, dependantDomain.Name))
                    {
                        continue;
                    }

                    allValues.Add(dn);
                }
                catch (Exception)
                {
                    // Values that cannot be resolved are skipped.
                }
            }

            if (allValues.Count == 0)
            {
                // When no value survives, the whole attribute is dropped rather than written
                // empty.
                return null;
            }

            return new AdsPropertyEntry(
                entry.Name,
                entry.ADsType,
                entry.ControlCode,
                allValues.ToArray());
        }

        // Every other cross-forest case, including an on-premises target, drops the DN attribute.
        return null;
    }

    /// <summary>
    /// Replaces groupType with adm-AzureGroupType set to Security, whatever the source group type
    /// was; other entries pass through.
    /// </summary>
    private static IADsPropertyEntry ConvertFromOnPremToAzure(IADsPropertyEntry entry)
    {
        if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "groupType"))
        {
            // The group is always copied as a security group.
            return new AdsPropertyEntry(
                "adm-AzureGroupType",
                ADSTYPEENUM.ADSTYPE_INTEGER,
                entry.ControlCode,
                new object[] { (int)AzureADGroupType.Security });
        }

        return entry;
    }

    /// <summary>
    /// Maps adm-AzureGroupType back to groupType; the result is always a universal group, and
    /// Security or Microsoft365 also set the security-enabled flag.
    /// </summary>
    private static IADsPropertyEntry ConvertFromAzureToOnPrem(IADsPropertyEntry entry)
    {
        if (StringComparer.OrdinalIgnoreCase.Equals(entry.Name, "adm-AzureGroupType"))
        {
            ADS_GROUP_TYPE_ENUM groupType = ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_UNIVERSAL_GROUP;
            int[] o365GroupType = AdsPropertyEntry.ExtractRawValues<int>(entry);
            if (!o365GroupType.IsNullOrEmpty())
            {
                switch ((AzureADGroupType)o365GroupType[0])
                {
                    case AzureADGroupType.Security:
                    case AzureADGroupType.Microsoft365:
                        // With the standard ADSI flags 0x8 and 0x80000000 this gives 0x80000008,
                        // stored as the negative int -2147483640; any other Azure type stays 0x8,
                        // a universal distribution group.
                        groupType |= ADS_GROUP_TYPE_ENUM.ADS_GROUP_TYPE_SECURITY_ENABLED;
                        break;
                }
            }

            return new AdsPropertyEntry(
                "groupType",
                ADSTYPEENUM.ADSTYPE_INTEGER,
                entry.ControlCode,
                new object[] { (int)groupType });
        }

        return entry;
    }

    /// <summary>
    /// Only group-to-group copies carry extra settings; any other pair of types is left as it is.
    /// </summary>
    private static void CopyExtendingProperties(IAdmObject sourceObj, IAdmObject targetObj)
    {
        IAdmGroup2 sourceGroup = sourceObj as IAdmGroup2;
        if (sourceGroup != null)
        {
            IAdmGroup2 targetGroup = targetObj as IAdmGroup2;
            if (targetGroup != null)
            {
                CopyGroupExtendingProperties(sourceGroup, targetGroup);
            }
        }
    }

    /// <summary>
    /// Only rule-based groups are handled, and the three membership attributes are loaded first so
    /// that the property reads below see their values.
    /// </summary>
    private static void CopyGroupExtendingProperties(IAdmGroup2 sourceGroup, IAdmGroup2 targetGroup)
    {
        if (sourceGroup.MembershipType == ADM_GROUPMEMBERSHIPTYPE_ENUM.ADM_GROUPMEMBERSHIPTYPE_RULEBASED)
        {
            //  Load extending attributes
            ((IADsGroup)sourceGroup).GetInfoEx(
                new string[]
                {
                    "adm-GroupMembershipType",
                    "adm-GroupMembershipRulesXml",
                    "adm-GroupMembershipUpdateScheduleXml",
                },
                0);

            // The membership type is set before the rules and schedule that depend on it.
            targetGroup.MembershipType = sourceGroup.MembershipType;
            targetGroup.MembershipRules = sourceGroup.MembershipRules;
            targetGroup.MembershipUpdateSchedule = sourceGroup.MembershipUpdateSchedule;
        }
    }

    public static string GetMobileNumberPropertyName(IAdmObject obj)
    {
        // The attribute name is configured on the SmsSettings container; it is bound non-pipelined
        // with the caller's client context.
        AdsPath settingsPath = BackendInfo.GetContainerPath("SmsSettings");
        string[] loadAttrs = { "adm-MobileNumberPropertyName" };
        var smsSettings = AdmObjectBinder.BindToObject(settingsPath, obj.ObjectInfo.ClientContext, false, loadAttrs);
        // Falls back to "mobile" when the setting has no value.
        return smsSettings.GetAttributeValue<string>("adm-MobileNumberPropertyName", "mobile", false);
    }

    public static string GetMobileNumber(IAdmObject obj)
    {
        string mobileNumberName = GetMobileNumberPropertyName(obj);
        // Reads through the non-pipelined view; only the first value is returned.
        string[] mobileNumberValues = obj.AsNonPipelined().GetAttributeValues<string>(mobileNumberName, false);
        if (mobileNumberValues == null || mobileNumberValues.Length == 0)
        {
            // The message uses the attribute's display name for the object's class, not its LDAP
            // name.
            throw new DirectoryComException(
                string.Format(CultureInfo.CurrentCulture, AdsiStrings.ErrorMobileNotSpecifiedForObjectTemplate, PropertyNameHelper.GetDisplayName(mobileNumberName, ((IADs)obj).Class, (IAdmServiceContext)ServiceContext.Instance)),
                ComHresult.FromWin32(ComHresult.E_ADS_PROPERTY_NOT_FOUND));
        }

        return mobileNumberValues[0];
    }

    /// <summary>
    /// Returns the last objectClass value; for ["top","person","organizationalPerson","user"] that
    /// is "user".
    /// </summary>
    private static string GetClassImpl(IAdmObject obj)
    {
        try
        {
            string[] objClasses = AdsiConvert.ToArray<string>(((IADs)obj).GetEx("objectClass"));
            if (objClasses == null || objClasses.Length == 0)
            {
                // An empty class list is reported like a missing one.
                throw new ComExceptionBuilder(ComHresult.E_ADS_PROPERTY_NOT_SUPPORTED).CreateException();
            }
            return objClasses[objClasses.Length - 1];
        }
        catch (COMException e)
        {
            if (e.ErrorCode != ComHresult.E_ADS_PROPERTY_NOT_FOUND)
            {
                throw;
            }
            // PROPERTY_NOT_FOUND becomes PROPERTY_NOT_SUPPORTED, with the original error kept as
            // the inner exception.
            throw new ComExceptionBuilder(ComHresult.E_ADS_PROPERTY_NOT_SUPPORTED, e).CreateException();
        }
        catch (DirectorySchemaItemNotFoundException e)
        {
            // A class unknown to the schema is reported as E_ADS_UNKNOWN_OBJECT.
            throw new DirectoryComException(e.Message, ComHresult.E_ADS_UNKNOWN_OBJECT);
        }
    }

    /// <summary>
    /// Runs a one-level search under the object's path and binds each result; all children are
    /// bound before the list is returned.
    /// </summary>
    public static List<IAdmObject> GetChildren(IAdmObject obj)
    {
        DirectorySearcher searcher = DirectorySearcherBuilder
            .Default(obj.ObjectInfo.Path)
            .Scope(ADS_SCOPEENUM.ADS_SCOPE_ONELEVEL)
            .Build();

        List<IAdmObject> children = new List<IAdmObject>();

        foreach (AdmSearchResult result in searcher)
        {
            IAdmObject admObj = AdmObjectBinder.BindToObject(result);
            children.Add(admObj);
        }

        return children;
    }

    /// <summary>
    /// Extension form of GetPropertyValue for adm-AzureId: null when missing, a string returned as
    /// it is, any other type converted with ToString.
    /// </summary>
    public static string GetAzureId(this IAdmTop obj)
    {
        ExceptionHelper.ThrowIfNull(obj, nameof(obj));
        object propertyValue = obj.GetPropertyValue("adm-AzureId");
        return propertyValue switch
        {
            null => null,
            string stringId => stringId,
            _ => propertyValue.ToString()
        };
    }
}
