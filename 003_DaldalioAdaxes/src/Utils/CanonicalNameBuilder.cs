using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

using Daldalio.Adaxes.Ldap;
using Daldalio.Adaxes.Adsi;


namespace Daldalio.Adaxes.Utils
{
    /// <summary>
    /// Provides functionality to construct canonical object names.
    /// </summary>
    public static class CanonicalNameBuilder
    {
        /// <summary>
        /// Converts a distinguished name to a canonical name.
        /// </summary>
        /// <returns>The canonical name.</returns>
        public static string BuildObjectName(string dn, bool addTrailingSlash)
        {
            // A string that does not parse as a DN is returned unchanged rather than throwing.
            DN dnObj;
            try
            {
                dnObj = new DN(dn);
            }
            catch (InvalidDNException)
            {
                return dn;
            }
            return BuildObjectName(dnObj, addTrailingSlash);
        }

        /// <summary>
        /// Converts a DN to a canonical name.
        /// </summary>
        /// <returns>The canonical name.</returns>
        public static string BuildObjectName(DN dn, bool addTrailingSlash)
        {
            if (dn == null) { throw new ArgumentNullException("dn"); }

            // Walks the RDNs from the root down. Leading dc components are prefixed to form a
            // dotted domain, and the rest are appended with backslashes. For example,
            // "CN=Bob,OU=Sales,DC=corp,DC=com" gives "corp.com\Sales\Bob".
            StringBuilder canonicalName = new StringBuilder();
            bool isDomainNameSection = true;
            for (int i = dn.Rdns.Count - 1; i >= 0; i--)
            {
                // The non-short-circuit & still reads as "dc and still in the domain part". Once
                // isDomainNameSection is false, a later dc component goes into the path like any
                // other RDN.
                if (string.Compare(dn.Rdns[i].Type, "dc", StringComparison.OrdinalIgnoreCase) == 0 & isDomainNameSection)
                {
                    // The root component gets no trailing dot. Each dc inserted in front of it
                    // brings its own dot, so "DC=corp,DC=com" gives "corp.com".
                    string format = (i == dn.Rdns.Count - 1) ? "{0}" : "{0}.";
                    canonicalName.Insert(0, string.Format(CultureInfo.CurrentCulture, format, dn.Rdns[i].Value));
                }
                else
                {
                    if (canonicalName.Length > 0) canonicalName.Append(@"\");
                    canonicalName.Append(dn.Rdns[i].Value);
                    isDomainNameSection = false;
                }
            }
            // A trailing backslash is only added after a non-domain component, so a pure domain
            // name never ends in a slash.
            if (!isDomainNameSection && addTrailingSlash) canonicalName.Append(@"\");
            return canonicalName.ToString();
        }

        /// <summary>
        /// Converts a distinguished name of a configuration object to a canonical name.
        /// </summary>
        /// <returns>The canonical name.</returns>
        public static string BuildConfigurationObjectName(string dn, string backendContainerPath, bool addTrailingSlash)
        {
            // An unparsable container path becomes null, which makes the overload below fall back
            // to a plain canonical name.
            AdsPath backendContainerAdsPath = null;
            try
            {
                backendContainerAdsPath = new AdsPath(backendContainerPath);
            }
            catch (ArgumentException) { }
            catch (FormatException) { }
            return BuildConfigurationObjectName(dn, backendContainerAdsPath, addTrailingSlash);
        }

        /// <summary>
        /// Converts a distinguished name of a configuration object to a canonical name.
        /// </summary>
        /// <returns>The canonical name.</returns>
        public static string BuildConfigurationObjectName(string dn, AdsPath backendContainerPath, bool addTrailingSlash)
        {
            DN dnObj;
            try
            {
                dnObj = new DN(dn);
            }
            catch (InvalidDNException)
            {
                return dn;
            }

            // Without a DN-type container there is nothing to strip, so the full canonical name is
            // built.
            if (backendContainerPath == null || backendContainerPath.PathType != AdsPathType.DN)
            {
                return BuildObjectName(dnObj, addTrailingSlash);
            }

            return BuildConfigurationObjectName(dnObj, backendContainerPath, addTrailingSlash);
        }

        /// <summary>
        /// Converts a DN of a configuration object to a canonical name.
        /// </summary>
        /// <remarks>
        /// Useful for objects belonging to the Configuration naming context.
        /// If the <paramref name="dn"/> is a descendant object of the DN from the <paramref name="backendContainerPath"/>,
        /// this method returns a canonical name, which does not contain rdns from the  <paramref name="backendContainerPath"/>.
        /// </remarks>
        /// <returns>The canonical name.</returns>
        public static string BuildConfigurationObjectName(DN dn, AdsPath backendContainerPath, bool addTrailingSlash)
        {
            if (dn == null) { throw new ArgumentNullException("dn"); }
            if (backendContainerPath == null) { throw new ArgumentNullException("backendContainerPath"); }

            DN backendContainerDN;
            try
            {
                backendContainerDN = new DN(backendContainerPath.DN);
            }
            catch (InvalidDNException)
            {
                return BuildObjectName(dn, addTrailingSlash);
            }

            return BuildConfigurationObjectName(dn, backendContainerDN, addTrailingSlash);
        }

        /// <summary>
        /// Converts a DN of an object located in the Configuration naming context to its full canonical name.
        /// </summary>
        /// <returns>The full canonical name.</returns>
        public static string BuildConfigurationObjectFullName(DN dn, AdsPath backendContainerPath)
        {
            if (dn == null) { throw new ArgumentNullException("dn"); }
            if (backendContainerPath == null) { throw new ArgumentNullException("backendContainerPath"); }

            // Dereferences Leaf and Parent, so dn must have at least one RDN.
            string name = dn.Leaf.Value;
            DN parentDN = dn.Parent;

            if (backendContainerPath.PathType != AdsPathType.DN)
            {
                string parentName = BuildObjectName(parentDN, false);
                return BuildObjectFullName(name, parentName);
            }

            DN backendContainerDN;
            try
            {
                backendContainerDN = new DN(backendContainerPath.DN);
            }
            catch (InvalidDNException)
            {
                string parentName = BuildObjectName(parentDN, false);
                return BuildObjectFullName(name, parentName);
            }

            // The container object itself is named with its full parent path rather than becoming
            // empty.
            if (dn.Equals(backendContainerDN))
            {
                string parentName = BuildObjectName(parentDN, false);
                return BuildObjectFullName(name, parentName);
            }

            // A direct child of the container is shown by its bare RDN value, with no parent part.
            if (parentDN.Equals(backendContainerDN))
            {
                return name;
            }

            {
                // Deeper descendants show their parent relative to the container. For example,
                // "CN=A,CN=B,<container>" gives "A (B)".
                string parentName = BuildConfigurationObjectName(parentDN, backendContainerPath, false);
                return BuildObjectFullName(name, parentName);
            }
        }

        /// <summary>
        /// Converts a distinguished name of a configuration object to a canonical name.
        /// </summary>
        /// <remarks>
        /// Useful for objects belonging to the Configuration naming context.
        /// If the <paramref name="dn"/> is a descendant object of the <paramref name="backendContainerDN"/>,
        /// this method returns a canonical name, which does not contain rdns from the <paramref name="backendContainerDN"/>.
        /// </remarks>
        /// <returns>The canonical name.</returns>
        public static string BuildConfigurationObjectName(DN dn, DN backendContainerDN, bool addTrailingSlash)
        {
            if (dn == null) { throw new ArgumentNullException("dn"); }
            if (backendContainerDN == null) { throw new ArgumentNullException("backendContainerDN"); }

            // Works on a copy, so stripping RDNs never changes the caller's dn.
            DN configurationOnlyDN = new DN(dn);
            // When dn equals the container, stripping would leave nothing, so the full name is
            // returned instead.
            if (configurationOnlyDN.Equals(backendContainerDN))
            {
                return BuildObjectName(dn, addTrailingSlash);
            }

            bool isInConfiguration = true;
            // If DN is a descendant of the naming context backing the configuration,
            // then remove equal components from DN's tail.
            if (configurationOnlyDN.IsDescendantOf(backendContainerDN))
            {
                // Removes the container's RDNs from the copy's root end, comparing the two
                // outermost components each time. Any mismatch keeps the original dn.
                for (int i = backendContainerDN.Rdns.Count - 1; i >= 0; i--)
                {
                    if ((configurationOnlyDN.Rdns.Count - 1 >= 0) &&
                        (backendContainerDN.Rdns[i].Equals(configurationOnlyDN.Rdns[configurationOnlyDN.Rdns.Count - 1])))
                    {
                        ((List<Rdn>)configurationOnlyDN.Rdns).RemoveAt(configurationOnlyDN.Rdns.Count - 1);
                    }
                    else
                    {
                        isInConfiguration = false;
                        break; // DNs have no equal component
                    }
                }
            }
            else
            {
                isInConfiguration = false;
            }

            if (isInConfiguration)
            {
                dn = configurationOnlyDN;
            }

            return BuildObjectName(dn, addTrailingSlash);
        }

        /// <summary>
        /// With an empty parent, only the name is returned, with no empty "()" after it.
        /// </summary>
        private static string BuildObjectFullName(string name, string parentCanonicalName)
        {
            if (string.IsNullOrEmpty(parentCanonicalName))
            {
                return name;
            }
            return string.Format(CultureInfo.CurrentCulture, "{0} ({1})", name, parentCanonicalName);
        }
    }
}
