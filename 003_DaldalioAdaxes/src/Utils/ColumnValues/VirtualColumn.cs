using System;
using System.Collections;
using Daldalio.Adaxes.Adsi;
using Daldalio.Adaxes.Directory.Schema;
using Daldalio.Adaxes.Interop.Adsi.DataTypes;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;
using Daldalio.Adaxes.Interop.Adsi.Search;
using Daldalio.Adaxes.Ldap;

namespace Daldalio.Adaxes.Utils.ColumnValues
{
    /// <summary>
    /// This class is used for describing columns that do not really present in Active Directory.
    /// </summary>
    public abstract class VirtualColumn
    {
        /// <summary>
        /// Returns the title of virtual column.
        /// </summary>
        public abstract string ColumnTitle
        { 
            get; 
        }

        /// <summary>
        /// Returns the type of virtual column.
        /// </summary>
        public abstract SyntaxType Syntax
        { 
            get; 
        }

        /// <summary>
        /// Gets the properties to load when fetching the object information.
        /// </summary>
        /// <returns>Array containing the properties to load.</returns>
        public abstract string[] GetPropertiesToLoad();

        /// <summary>
        /// Returns a raw value of the virtual column for the specified search result.
        /// </summary>
        /// <param name="searchResult">The search result to get value for.</param>
        /// <returns>Value of the virtual column for the specified search result.</returns>
        public abstract object GetRawValue(IAdmSearchResult searchResult, IGetColumnRawValueContext context);

        /// <summary>
        /// Gets group for the column value of the specified search result.
        /// </summary>
        /// <param name="value">Value for which to get group.</param>
        /// <param name="objectType">Type of object whose column value requested.</param>
        /// <returns>Value group or null if group is non-determinated.</returns>
        public abstract ColumnValueGroup? GetGroupForValue(object value, string objectType);

        /// <summary>
        /// Returning null means the default schema-based formatting is used.
        /// </summary>
        public virtual string FormatValue(object value)
        {
            return null;
        }

        /// <summary>
        /// Returning null means the schema syntax comparer is used.
        /// </summary>
        public virtual IComparer ValueComparer
        {
            get { return null; }
        }

        #region Internal members

        /// <summary>
        /// Gets the DN of the object from the associated search result.
        /// </summary>
        /// <param name="searchResult">Search result to get column value from.</param>
        /// <returns>DN of the object.</returns>
        internal static string GetDnFromSearchResult(IAdmSearchResult searchResult)
        {
            if (searchResult == null)
            {
                return null;
            }

            // distinguishedName only counts when the search loaded it. If it is missing or empty,
            // the ADsPath is used instead.
            if (searchResult.ContainsProperty("distinguishedName"))
            {
                var values = (object[])searchResult.GetPropertyByName("distinguishedName").Values;
                if (values != null && values.Length > 0)
                {
                    return (string)values[0];
                }
            }

            // Alternatively use ADsPath if distinguishedName is missing
            string ldapPath = searchResult.AdsPath;
            if (!string.IsNullOrEmpty(ldapPath))
            {
                var adsPath = new AdsPath(ldapPath);
                // GUID and SID paths carry no DN, so they give null.
                if (adsPath.PathType == AdsPathType.DN)
                {
                    return adsPath.DN;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets management domain object from search result.
        /// </summary>
        /// <param name="searchResult">Search result to extract domain info from.</param>
        /// <param name="ctx">Service context.</param>
        /// <returns>Found managed domain info object.</returns>
        internal static IAdmManagedDomainInfo GetDomainInfoFromSearchResult(IAdmSearchResult searchResult, IAdmServiceContext ctx)
        {
            string dn = GetDnFromSearchResult(searchResult);
            if (string.IsNullOrEmpty(dn))
            {
                return null;
            }

            // The domain is taken from the DN and matched against the registered managed domains
            // by name, ignoring case. If nothing matches, null is returned.
            string domain = Transform.ExtractDomainNameFromDN(new DN(dn));
            if (string.IsNullOrEmpty(domain))
            {
                return null;
            }

            IAdmManagedDomainsOps domainsOp = 
                (IAdmManagedDomainsOps)ctx.GetServiceObject(ADM_SERVICEOBJECTID_ENUM.ADM_SERVICEOBJECTID_MANAGEDDOMAINSOPS);

            IAdmManagedDomainInfo[] domains = domainsOp.GetRegisteredDomains();
            if (domains == null)
            {
                return null;
            }

            foreach (IAdmManagedDomainInfo info in domains)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(info.Name, domain))
                {
                    return info;
                }
            }

            return null;
        }
        #endregion
    }
}
