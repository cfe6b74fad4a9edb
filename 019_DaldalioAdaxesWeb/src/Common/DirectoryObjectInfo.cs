/*
 * Holds a directory object's properties in a case-insensitive map of value lists, together with
 * the values derived from them: object type, disabled state, icons, display name and path. It is
 * filled from a search result, from a bare path, or by a subclass, which fills the map and then
 * calls Init. Init reads the most specific objectClass, the account-control or adm-Enabled flags
 * and accountExpires to pick the icons, and picks the display name from the configured name
 * properties, falling back to the path. The shared lists of required and name property names are
 * built lazily from configuration and published once without locks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Utils;
using Daldalio.Adaxes.Web.Configuration;
using Daldalio.Adaxes.Web.Utils;

namespace Daldalio.Adaxes.Web.Common
{
    public class DirectoryObjectInfo
    {
        private static ReadOnlyCollection<string> requiredPropertyNames;
        private static ReadOnlyCollection<string> nameProperties;

        private Dictionary<string, System.Collections.IList> properties
            = new Dictionary<string,System.Collections.IList>(StringComparer.OrdinalIgnoreCase);

        private bool disabled;
        private DirectoryObjectIcons icons;
        private String name;
        private AdsPath path;
        private String objectType;

        public static ReadOnlyCollection<string> RequiredPropertyNames
        {
            get {
                // Lazily unions five fixed names with the configured name properties in a
                // case-insensitive set, so duplicates that differ only in case appear once. If
                // threads race, each may build a list, but CompareExchange stores only the first
                // and all of them return that one.
                if (requiredPropertyNames == null)
                {
                    var properties = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    properties.UnionWith(new[]
                    {
                        "objectClass", "name", "userAccountControl", "adm-Enabled", "accountExpires"
                    });
                    properties.UnionWith(NameProperties);
                    Interlocked.CompareExchange(
                        ref requiredPropertyNames, properties.ToList().AsReadOnly(), null);
                }
                return requiredPropertyNames;
            }
        }

        public static ReadOnlyCollection<string> NameProperties
        {
            get
            {
                if (nameProperties == null)
                {
                    // The configured order is kept, and it matters: GetName uses the first
                    // property in this order that has a non-empty value.
                    var list = new List<string>(
                        WebInterfaceSection.ReadOnlyInstance.DisplayNameProperties.Count);
                    foreach (string property in WebInterfaceSection.ReadOnlyInstance.DisplayNameProperties)
                    {
                        list.Add(property);
                    }
                    Interlocked.CompareExchange(ref nameProperties, list.AsReadOnly(), null);
                }
                return nameProperties;
            }
        }

        protected DirectoryObjectInfo()
        {
        }

        public DirectoryObjectInfo(AdmSearchResult searchResult)
        {
            if (searchResult == null)
            {
                throw new ArgumentNullException("searchResult");
            }

            this.path = searchResult.AdsPath;
            foreach (var property in searchResult.Properties)
            {
                // Search-result values are copied into the map first, because Init derives
                // everything else from them.
                this[property.Name] = property.Values;
            }

            this.Init();
        }

        public DirectoryObjectInfo(IAdmSearchResult searchResult)
            : this(ConvertToSearchResultClass(searchResult))
        {
        }

        public DirectoryObjectInfo(AdsPath path)
            : this(path, "top", false)
        {
        }

        /// <summary>
        /// No properties are loaded, so GetName falls back to the path, and the icons are chosen as
        /// not expired.
        /// </summary>
        public DirectoryObjectInfo(AdsPath path, string objectType, bool disabled)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            ExceptionHelper.ThrowIfNullOrEmpty(objectType, "type");

            this.path = path;
            this.objectType = objectType;
            this.disabled = disabled;

            this.name = this.GetName();
            this.icons = GetIcons(this.objectType, this.disabled, false);
        }

        /// <summary>
        /// A missing property reads as null, and assigning null removes the property, so Contains
        /// reports false afterwards.
        /// </summary>
        public System.Collections.IList this[string propertyName]
        {
            get
            {
                System.Collections.IList value;
                if (!this.properties.TryGetValue(propertyName, out value))
                {
                    return null;
                }
                return value;
            }
            set
            {
                if (value == null)
                {
                    this.properties.Remove(propertyName);
                }
                else
                {
                    this.properties[propertyName] = value;
                }
            }
        }

        public bool Disabled
        {
            get { return this.disabled; }
            protected set { this.disabled = value; }
        }

        public DirectoryObjectIcons Icons
        {
            get { return this.icons; }
            protected set { this.icons = value; }
        }

        public String Name
        {
            get { return this.name; }
            protected set { this.name = value; }
        }

        public AdsPath Path
        {
            get { return this.path; }
            protected set { this.path = value; }
        }

        public ICollection<string> PropertyNames
        {
            get { return this.properties.Keys; }
        }

        public string ObjectType
        {
            get { return this.objectType; }
            protected set { this.objectType = value; }
        }

        public bool Contains(string propertyName)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            return this.properties.ContainsKey(propertyName);
        }

        /// <summary>
        /// accountExpires may arrive as a long or as an IADsLargeInteger; any other value type, or
        /// a missing value, counts as not expired.
        /// </summary>
        public bool IsAccountExpired()
        {
            object attrValue = this.GetPropertyValue<object>("accountExpires");
            if (attrValue == null)
            {
                return false;
            }

            long timeValueAsLong;
            if (attrValue.GetType() != typeof(long)) // If attribute is an IADsLargeInteger object
            {
                IADsLargeInteger timeValue = attrValue as IADsLargeInteger;
                if (timeValue == null)
                {
                    return false;
                }
                timeValueAsLong = AdsLargeInteger.ToInt64(timeValue);
            }
            else
            {
                timeValueAsLong = (long)attrValue;
            }

            return AdsiHelper.IsAccountExpired(timeValueAsLong);
        }

        /// <summary>
        /// Returns only the first value; a missing or empty list gives default(T), and a stored
        /// value of another type makes the cast throw.
        /// </summary>
        public T GetPropertyValue<T>(string propertyName)
        {
            System.Collections.IList values = this[propertyName];
            if (values == null)
            {
                return default(T);
            }
            if (values.Count == 0)
            {
                return default(T);
            }
            return (T)values[0];
        }

        /// <summary>
        /// A missing or empty property gives null rather than an empty array.
        /// </summary>
        public T[] GetPropertyValues<T>(string propertyName)
        {
            System.Collections.IList values = this[propertyName];
            if (values == null)
            {
                return null;
            }
            if (values.Count == 0)
            {
                return null;
            }

            var valuesArray = new T[values.Count];
            int i = 0;
            foreach (var value in values)
            {
                valuesArray[i] = (T)value;
                i++;
            }
            return valuesArray;
        }

        public ManagedDomain GetParentDomain(IHttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // A new domain cache is made on every call; the object's domain is worked out from its
            // path and looked up there.
            var cache = new ManagedDomainCache(context);

            String dn = AdsiHelper.GetObjectDomain(this.Path);
            return cache.GetDomain(dn);
        }

        public void SetPropertyValue(string propertyName, object propertyValue)
        {
            ExceptionHelper.ThrowIfNullOrEmpty(propertyName, "propertyName");

            // A single value is wrapped in a one-element array; null removes the property.
            this[propertyName] = propertyValue != null ? new object[] { propertyValue } : null;
        }

        protected void Init()
        {
            System.Collections.IList tmpValues;
            if (this.properties.TryGetValue("objectClass", out tmpValues)
                && tmpValues != null && tmpValues.Count != 0)
            {
                // The last objectClass value is taken as the most specific class; for example,
                // ["top", "person", "organizationalPerson", "user"] gives "user".
                this.objectType = (string)tmpValues[tmpValues.Count - 1];
            }

            if (this.objectType == null)
            {
                this.objectType = "top";
            }

            string adjustedObjectType = this.objectType;
            ADS_USER_FLAG_ENUM userFlags;

            // userAccountControl takes priority; adm-Enabled is only looked at when
            // userAccountControl is absent. Neither branch clears the disabled flag, which keeps
            // its earlier value when the account-disable bit is not set.
            if (this.properties.ContainsKey("userAccountControl"))
            {
                userFlags = this.GetPropertyValue<ADS_USER_FLAG_ENUM>("userAccountControl");
                if ((userFlags & ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE) == ADS_USER_FLAG_ENUM.ADS_UF_ACCOUNTDISABLE)
                {
                    this.disabled = true;
                }
                if (StringComparer.OrdinalIgnoreCase.Equals(this.objectType, "computer")
                    && (userFlags & ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT) == ADS_USER_FLAG_ENUM.ADS_UF_SERVER_TRUST_ACCOUNT)
                {
                    // Only the icons use the domain-controller type; ObjectType stays "computer".
                    adjustedObjectType = "domainController";
                }
            }
            else if (this.properties.TryGetValue("adm-Enabled", out tmpValues)
                     && tmpValues != null && tmpValues.Count > 0)
            {
                this.disabled = !(bool)tmpValues[0];
            }

            bool accountExpired = IsAccountExpired();
            this.icons = GetIcons(adjustedObjectType, this.disabled, accountExpired);

            // The name is set last because GetName reads the name properties and, as a fallback,
            // the path.
            this.name = this.GetName();
        }

        protected static DirectoryObjectIcons GetIcons(string objectType, bool disabled, bool expired)
        {
            var smallIcon = DirectoryObjectTypeIconManager.Instance
                .GetSmallIcon(objectType, disabled, expired);
            // The busy icon depends only on the type; the disabled and expired state change only
            // the small and big icons.
            var smallBusyIcon = DirectoryObjectTypeIconManager.Instance.GetSmallBusyIcon(objectType);
            var bigIcon = DirectoryObjectTypeIconManager.Instance
                .GetBigIcon(objectType, disabled, expired);

            return new DirectoryObjectIcons(smallIcon, smallBusyIcon, bigIcon);
        }

        private String GetName()
        {
            foreach (var namePropertyName in NameProperties)
            {
                object value = this.GetPropertyValue<object>(namePropertyName);
                if (value != null)
                {
                    // Values are trimmed, so a name property holding only spaces is skipped and
                    // the next one is tried.
                    var name = value.ToString().Trim();
                    if (!String.IsNullOrEmpty(name))
                    {
                        return name;
                    }
                }
            }

            if (this.path.PathType == AdsPathType.DN)
            {
                var dn = new DN(this.path.DN);
                // With no usable name property, a DN path gives the object name taken from the DN;
                // any other kind of path is shown as its full string.
                return AdsiHelper.ExtractObjectName(dn);
            }
            return this.path.ToString();
        }

        public String BuildParentDisplayName()
        {
            var parentPath = this.BuildParentAdsPath();
            if (parentPath == null)
            {
                return null;
            }

            if (parentPath.PathType == AdsPathType.DN)
            {
                var parentDN = new DN(parentPath.DN);
                return AdsiHelper.GetObjectFullName(parentDN);
            }

            return null;
        }

        public AdsPath BuildParentAdsPath()
        {
            if (this.Path.PathType != AdsPathType.DN)
            {
                return null;
            }

            var dn = new DN(this.Path.DN);
            // A leaf of type dc marks a domain root, which has no parent here: "DC=example,DC=com"
            // gives null, while "CN=John,OU=Sales,DC=example,DC=com" gives
            // "OU=Sales,DC=example,DC=com" on the same namespace and server.
            if (StringComparer.OrdinalIgnoreCase.Equals("dc", dn.Leaf.Type))
            {
                return null;
            }

            return new AdsPath(this.Path.Namespace, this.Path.Server, dn.Parent.ToString());
        }

        private static AdmSearchResult ConvertToSearchResultClass(IAdmSearchResult searchResult)
        {
            if (searchResult == null)
            {
                throw new ArgumentNullException("searchResult");
            }

            // An object that already is the concrete class is reused as is; anything else is
            // wrapped.
            var asResultClass = searchResult as AdmSearchResult;
            if (asResultClass != null)
            {
                return asResultClass;
            }

            return new AdmSearchResult(searchResult);
        }
    }
}
