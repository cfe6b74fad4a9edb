/*
 * Directory object wrapper built from a live Adaxes object rather than from a search result. The
 * constructor reads the object's class, takes one snapshot of the required properties, copies its
 * values into the base property map and then runs the base Init to work out the disabled state,
 * icons and display name. Later calls can fetch more properties into the same map, refresh the
 * path, or lazily create the allowed-operations info from the same underlying object.
 */
using System;
using System.Collections.Generic;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Cache;

namespace Daldalio.Adaxes.Web.Common
{
    public sealed class BoundDirectoryObjectInfo : DirectoryObjectInfo
    {
        private IAdmTop admObject;

        private bool isObjectBound;
        private DirectoryObjectAllowedOperationsInfo allowedOperationsInfo;

        public BoundDirectoryObjectInfo(IAdmTop admObject)
        {
            if (admObject == null)
            {
                throw new ArgumentNullException("admObject");
            }
            this.admObject = admObject;

            try
            {
                this.ObjectType = ((IADs)admObject).Class;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Only these two COM error codes are tolerated; for them the type falls back to
                // "top", and any other COM error leaves the constructor.
                const int errorBindFaild = unchecked((int)0x8000500D);
                const int errorGetObjectInfo = unchecked((int)0x80005006);
                if (e.ErrorCode != errorBindFaild && e.ErrorCode != errorGetObjectInfo)
                {
                    throw;
                }
                
                this.ObjectType = "top";
            }

            var allProperties = new List<string>();
            // objectClass is left out of the snapshot, so Init keeps the ObjectType set above
            // unless the returned property list carries objectClass anyway.
            foreach(var name in RequiredPropertyNames)
            {
                if (!StringComparer.OrdinalIgnoreCase.Equals("objectClass", name))
                {
                    allProperties.Add(name);
                }
            }

            var adsSnapshot = this.admObject.GetSnapshot(allProperties.ToArray());
            this.Path = new AdsPath(adsSnapshot.AdsPath);
            this.isObjectBound = adsSnapshot.IsObjectBound;

            // CopyFrom must run before Init, because Init reads objectClass, userAccountControl,
            // adm-Enabled, accountExpires and the name properties from the property map.
            this.CopyFrom(adsSnapshot.PropertyList);
            this.Init();
        }

        public IAdmTop AdmObject
        {
            get { return this.admObject; }
        }

        public bool IsObjectBound
        {
            get { return this.isObjectBound; }
        }

        public DirectoryObjectAllowedOperationsInfo AllowedOperationsInfo
        {
            get
            {
                // Created on first access and reused afterwards; the cast throws if the wrapped
                // object does not implement IAdmAllowedOperationsInfo.
                if (this.allowedOperationsInfo == null)
                {
                    this.allowedOperationsInfo = new DirectoryObjectAllowedOperationsInfo(
                        (IAdmAllowedOperationsInfo)this.admObject);
                }
                return allowedOperationsInfo;
            }
        }

        /// <summary>
        /// Values fetched here overwrite same-named entries in the map, but Init is not rerun, so
        /// Name, Icons and Disabled keep the values computed at construction.
        /// </summary>
        public void FetchProperties(ICollection<string> propertyNames)
        {
            string[] names = null;
            if (propertyNames != null)
            {
                names = new string[propertyNames.Count];
                propertyNames.CopyTo(names, 0);
            }
            IAdmObjectSnapshot snapshot = this.AdmObject.GetSnapshot(names);
            this.CopyFrom(snapshot.PropertyList);
        }

        public void CopyFrom(IADsPropertyList propertyList)
        {
            if (propertyList == null)
            {
                throw new ArgumentNullException("propertyList");
            }

            for (int i = 0, count = propertyList.PropertyCount; i < count; i++)
            {
                IADsPropertyEntry propertyEntry = (IADsPropertyEntry)propertyList.Item(i);
                // Each entry's raw values are stored under the entry name, replacing any earlier
                // values for that name; the indexer removes the name instead if the extracted
                // array is null.
                object[] values = AdsPropertyEntry.ExtractRawValues<object>(propertyEntry, false);
                this[propertyEntry.Name] = values;
            }
        }

        /// <summary>
        /// The object refreshes its own path first, and the new ADsPath is then read back so that
        /// Path matches it.
        /// </summary>
        public void UpdateAdsPath()
        {
            this.admObject.UpdateAdsPath();
            this.Path = new AdsPath(((IADs)this.admObject).ADsPath);
        }
    }
}
