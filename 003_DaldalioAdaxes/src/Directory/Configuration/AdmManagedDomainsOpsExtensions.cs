/*
 * Combines the directory types of the registered managed domains into one DirectoryTypes value, as
 * an extension method on IAdmManagedDomainsOps. It fetches the registered domains once. It then
 * ORs in the type of each named domain, or the type of every registered domain when no names are
 * given.
 */
using System;
using Daldalio.Adaxes.Interop.Adsi.PersistentObjects;

namespace Daldalio.Adaxes.Directory.Configuration
{
    public static class AdmManagedDomainsOpsExtensions
    {
        /// <summary>
        /// Gets the directory types contained in the specified domains.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <param name="domainNames">The domain names.</param>
        /// <returns></returns>
        public static DirectoryTypes GetDirectoryTypes(this IAdmManagedDomainsOps instance, string[] domainNames)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var result = DirectoryTypes.None;
            var managedDomainInfos = instance.GetRegisteredDomains();

            // A null array means all registered domains, but an empty array yields
            // DirectoryTypes.None. A name with no registered match adds nothing, and names are
            // matched case-insensitively by ordinal comparison.
            if (domainNames != null)
            {
                foreach (var domainName in domainNames)
                {
                    foreach (var info in managedDomainInfos)
                    {
                        if (StringComparer.OrdinalIgnoreCase.Equals(info.Name, domainName))
                        {
                            // Because OR is idempotent, a name repeated in domainNames sets its
                            // flag only once. For example, {"a.com", "A.COM"} gives the same
                            // result as {"a.com"}.
                            result |= (DirectoryTypes)info.DomainType;
                            break;
                        }
                    }
                }
            }
            else
            {
                foreach (var info in managedDomainInfos)
                {
                    result |= (DirectoryTypes)info.DomainType;
                }
            }

            return result;
        }
    }
}
