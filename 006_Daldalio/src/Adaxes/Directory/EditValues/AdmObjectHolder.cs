/*
 * Wraps a directory object for an edit dialog or wizard page. Property reads are answered first
 * from a caller-supplied dictionary of initial values and otherwise from the object itself. The
 * constructor resolves the object class once, and the user, group and resource flags compare that
 * class name without regard to case. EnsurePropertyValuesLoaded fetches, in one GetInfoEx call,
 * only those requested names found in neither the initial values nor the object's cache.
 * GetPropertyList builds a separate list holding the cached entries plus the initial values, while
 * the remaining helpers delegate to domain, forest, permission, tenant and property pattern
 * services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Microsoft365;
using Daldalio.Adaxes.Adsi.Utils;
using Daldalio.Adaxes.AccessControl;
using Daldalio.Adaxes.Directory;
using Daldalio.Adaxes.Directory.Configuration;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Microsoft365;
using Daldalio.Adaxes.PropertyPatterns;
using Daldalio.Adaxes.Utils;
using AdsiCache = Daldalio.Adaxes.Interop.Adsi.Cache;
using Interop = Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.EditValues
{
    /// <summary>
    /// Wrapper for <see cref="IAdmObject"/> in edit dialog or wizard page.
    /// </summary>
    internal class AdmObjectHolder
    {
        private readonly IAdmObject obj;
        /// <summary>
        /// May be null; every lookup uses a null-conditional check, so a null dictionary sends all
        /// reads to the object.
        /// </summary>
        private readonly IDictionary<string, object[]> initialValues = null;
        private readonly ObjectClass objectClass = null;


        public AdmObjectHolder(IAdmObject obj, IDictionary<string, object[]> initialValues)
        {
            this.obj = obj;
            this.initialValues = initialValues;

            // Resolved once with the non-pipelined view; IsUser, IsGroup and IsResource all rely
            // on this cached class.
            this.objectClass = AdsiHelper.GetObjectClass(this.obj.AsNonPipelined(), false);
        }


        public AdsPath Path => this.obj.ObjectInfo.Path;

        public DirectoryType DirectoryType => ((IAdmTop)this.obj).DirectoryType;

        public ObjectClass ObjectClass => this.objectClass;

        public ClientContext ClientContext => this.obj.ObjectInfo.ClientContext;

        public bool Pipelined => this.obj.Pipelined;

        public bool IsUser
        {
            get
            {
                // A computer object yields false here even when it implements the user interface.
                return this.obj is Interop.Adsi.PersistentObjects.IAdmUser
                    && !StringComparer.OrdinalIgnoreCase.Equals(ObjectClass.Name, "computer");
            }
        }

        public bool IsGroup => StringComparer.OrdinalIgnoreCase.Equals(this.objectClass.Name, "group");

        public bool IsResource
        {
            get
            {
                return StringComparer.OrdinalIgnoreCase.Equals(this.objectClass.Name, "adm-RoomMailbox") ||
                    StringComparer.OrdinalIgnoreCase.Equals(this.objectClass.Name, "adm-EquipmentMailbox");
            }
        }


        /// <summary>
        /// Loads the specified properties from the directory.
        /// </summary>
        /// <param name="names">List of property names to request from the directory.</param>
        public void EnsurePropertyValuesLoaded(IEnumerable<string> names)
        {
            // Case-insensitive, so names such as "mail" and "Mail" are requested only once.
            var propertyNamesToLoad = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            var adsPropertyList = (AdsiCache.IADsPropertyList)this.obj;

            // Load non-loaded or non-cached properties from directory.
            foreach (var name in names)
            {
                // ContainsKey uses the dictionary's own comparer, so whether this check ignores
                // case depends on how the caller built the dictionary.
                bool propertyExistsInInitialValues = this.initialValues?.ContainsKey(name) ?? false;

                if (!propertyExistsInInitialValues &&
                    !AdmPropertyList.IsEntryInCache(adsPropertyList, name))
                {
                    propertyNamesToLoad.Add(name);
                }
            }

            // Skips the directory round trip when every name is already available; GetInfoEx takes
            // zero as its reserved argument.
            if (propertyNamesToLoad.Count > 0)
            {
                ((IADs)this.obj).GetInfoEx(propertyNamesToLoad.ToArray(), 0);
            }
        }

        public T GetPropertyValue<T>(string name, T defaultValue = default)
        {
            object[] initialValue;

            // Initial values take priority even when they are empty. A key mapped to an empty
            // array returns defaultValue without reading the object, so an initial value can blank
            // out a stored one.
            if (this.initialValues?.TryGetValue(name, out initialValue) ?? false)
            {
                if (initialValue.IsNullOrEmpty())
                {
                    return defaultValue;
                }
                else
                {
                    // Only the first value is used, and the cast throws if the stored value is not
                    // of type T.
                    return (T)initialValue[0];
                }
            }
            else
            {
                return this.obj.GetAttributeValue<T>(name, defaultValue, false);
            }
        }

        public object[] GetPropertyValues(string name)
        {
            object[] initialValue;

            if (this.initialValues?.TryGetValue(name, out initialValue) ?? false)
            {
                // Returns the caller's array itself, so changes to it alter the held initial
                // values.
                return initialValue;
            }
            else
            {
                return this.obj.GetAttributeValues<object>(name, false);
            }
        }

        public ManagedDomain GetDomain()
        {
            return ManagedDomainServices.GetManagedDomainFor(this.obj);
        }

        public string GetForestName()
        {
            var serverInfo = ServerInfoFactory.GetServerInfo(this.obj.ObjectInfo.Path.Server);

            return serverInfo.ForestName;
        }

        public string[] GetSyncPendingProperties()
        {
            return this.obj.AsNonPipelined().GetAttributeValues<string>(
                "adm-SyncPendingProperties",
                false);
        }

        public string[] GetAllowedToModifyProperties()
        {
            return AllowedOperationsInfoProvider.Instance.GetPropertiesAllowedToBeModified(
                this.obj.AsNonPipelined(),
                this.obj.ObjectInfo.ClientContext.AccessToken.UserSid);
        }

        public IAdmObject GetAdmObject()
        {
            return this.obj;
        }

        public AdsiCache.IADsPropertyList GetPropertyList()
        {
            // With no initial values, the object is returned as its own list, so edits through it
            // act on the object. Otherwise a separate list is built.
            if (this.initialValues == null || this.initialValues.Count == 0)
            {
                return (AdsiCache.IADsPropertyList)this.obj;
            }

            var pplResult = new AdmPropertyList();

            ((AdsiCache.IAdmPropertyList)this.obj).CopyTo((AdsiCache.IAdmPropertyList)pplResult);

            foreach (var item in this.initialValues)
            {
                var type = AdsiCache.ADSTYPEENUM.ADSTYPE_UNKNOWN;

                // An empty value array has no element to infer a type from, so it stays
                // ADSTYPE_UNKNOWN. Otherwise the first element alone sets the type for the whole
                // entry.
                if (item.Value.Length > 0)
                {
                    type = AdsType.GetAdsType(item.Value[0]).Type;
                }

                var entry = new AdsPropertyEntry(
                    item.Key,
                    type,
                    default(AdsiCache.ADS_PROPERTY_OPERATION_ENUM),
                    item.Value);

                // Initial values are added after the cached entries have been copied in.
                pplResult.PutPropertyItem(entry);
            }

            return pplResult;
        }

        public M365Tenant GetAssociatedM365Tenant()
        {
            return M365TenantManager.Instance.GetAssociatedTenant(obj);
        }

        public IAdmM365AccountProperties GetM365AccountProperties()
        {
            // Null is returned for non-Microsoft 365 accounts, for accounts with no associated
            // tenant DN, and when the loaded properties have no ObjectId.
            if (this.obj is not IAdmM365Account account)
            {
                return null;
            }

            if (string.IsNullOrEmpty(account.AssociatedTenantDN))
            {
                return null;
            }

            var properties = account.GetMicrosoft365Properties();

            if (string.IsNullOrEmpty(properties.ObjectId))
            {
                properties = null;
            }

            return properties;
        }

        public IDictionary<string, PropertyPatternItem> LoadPropertyPatternItems(
            bool allowNonSuitableProperties)
        {
            var nonPipelinedObject = this.obj.AsNonPipelined();

            var propertyPatternItems =
                PropertyPatternItem.LoadFor(nonPipelinedObject, allowNonSuitableProperties);

            // Only for Azure AD objects whose mailNickname pattern has a default value: generation
            // of that default is forced both when creating and when editing, and other directories
            // and properties are left as loaded.
            if (((IAdmTop)nonPipelinedObject).DirectoryType == DirectoryType.AzureAD &&
                propertyPatternItems.TryGetValue("mailNickname", out var mailNicknameItem) &&
                mailNicknameItem.DefaultValue != null)
            {
                mailNicknameItem.GenerateDefaultValueDuringCreating = true;
                mailNicknameItem.GenerateDefaultValueDuringEditing = true;
            }

            return propertyPatternItems;
        }
    }
}
